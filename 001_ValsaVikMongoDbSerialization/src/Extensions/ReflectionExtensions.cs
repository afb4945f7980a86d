/*
 * Reflection helpers for DataContractMapper: reading a member's declared type, checking an
 * overridden property's base declaration for an attribute, collecting ShouldSerializeX methods,
 * and registering a type known only at run time. RegisterType builds a DataContractMapper<T> for a
 * runtime Type and calls its Register, so nested and base data contract types get registered
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using ValsaVik.MongoDb.Serialization.Utils;
using MongoDB.Bson.Serialization;

namespace ValsaVik.MongoDb.Serialization.Extensions
{
    static class ReflectionExtensions
    {
        internal static Type ExtractType(this MemberInfo member)
        {
            // Any member that is not a PropertyInfo is cast to FieldInfo, so other member kinds
            // throw InvalidCastException.
            return (member is PropertyInfo) ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
        }

        internal static bool HasBaseTypeAttribute<T>(this MemberInfo member)
            where T : System.Attribute
        {
            if (member is PropertyInfo)
            {
                var myProp = (PropertyInfo)member;
                // GetBaseDefinition walks to the first declaration of a virtual getter. If that
                // declaration is on this same type, the property is not an override.
                var baseGetMeth = myProp.GetGetMethod().GetBaseDefinition();
                if (baseGetMeth.DeclaringType == member.DeclaringType)
                {
                    return false; // There is no base type -- this is me!
                }
                var baseProp = baseGetMeth.DeclaringType.GetProperty(
                        member.Name,
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                return baseProp.HasAttribute<T>();
            }

            return false;
        }

        internal static IEnumerable<ShouldSerializeMethodAndName> ToShouldSerializeMethods(this Type type)
        {
            // Substring(15) strips the 15-character "ShouldSerialize" prefix, so
            // ShouldSerializeAge() is paired with a member named Age.
            return type.GetMethods(BindingFlags.Instance | BindingFlags.Public).
                Where(meth => meth.Name.StartsWith("ShouldSerialize") && meth.ReturnType.Equals(typeof(bool)) &&
                              0 == meth.GetParameters().Length).
                        Select(meth => new ShouldSerializeMethodAndName { Method = meth, PropertyName = meth.Name.Substring(15) }).ToArray();
        }

        internal class ShouldSerializeMethodAndName
        {
            internal MethodInfo Method;
            internal string PropertyName;
        }

        internal static IEnumerable<Type> RegisterType(this Type type)
        {
            // If it has a classmap - ignore it
            if (BsonClassMap.IsClassMapRegistered(type))
            {
                return StaticDefaults.EmptyTypeEnumerable;
            }

            // Create is private, so it is found with NonPublic binding and then closed over the
            // runtime type.
            var obj = typeof(ReflectionExtensions).
                    GetMethod("Create", BindingFlags.Static | BindingFlags.NonPublic).
                    MakeGenericMethod(type).Invoke(null, null);

            return obj.GetType().GetMethod("Register", BindingFlags.Instance | BindingFlags.Public).
                    Invoke(obj, null) as IEnumerable<Type>;
        }

        static DataContractMapper<T> Create<T>()
        {
            return new DataContractMapper<T>();
        }
    }
}
