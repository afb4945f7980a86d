/*
 * Type-walking helpers: testing whether two types lie on one base-type chain, listing a type's
 * [DataContract] ancestry from the root down, and selecting the members marked [DataMember].
 * DataContractMapper.Register walks that chain in this order, so base classes are registered
 * before the derived type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace ValsaVik.MongoDb.Serialization.Extensions
{
    static class TypeExtensions
    {
        /// <summary>
        /// Returns true if either type is the other or one of its bases, checked in both
        /// directions; unrelated sibling types give false.
        /// </summary>
        internal static bool IsInInheritanceChain(this Type typeToCheck, Type typeToExpand)
        {
            var typeCheck = typeToCheck;
            while (typeCheck != null)
            {
                if (typeCheck.Equals(typeToExpand))
                {
                    return true;
                }

                typeCheck = typeCheck.BaseType;
            }

            typeCheck = typeToExpand;
            while (typeCheck != null)
            {
                if (typeCheck.Equals(typeToCheck))
                {
                    return true;
                }

                typeCheck = typeCheck.BaseType;
            }

            return false;
        }

        internal static IEnumerable<Type> GetDataContractInheritanceChain(this Type type)
        {
            var result = new List<Type>();
            for (var workType = type; workType != null; workType = workType.BaseType)
            {
                // The type itself always stays in the chain, so that registering it checks its [DataContract].
                if (workType != type && null == workType.GetAttribute<DataContractAttribute>())
                {
                    break;
                }

                result.Add(workType);
            }

            // The list is built derived-first. For C : B : A : object with A and B marked, the
            // loop collects C, B and A, stops at object, and after reversing returns A, B, C.
            result.Reverse();
            return result;
        }

        public static IEnumerable<PropertyInfo> ToSerializableProperties(this Type type)
        {
            // DeclaredOnly keeps inherited members out, because each base type in the chain gets
            // its own class map. Properties must be public, while fields may also be non-public.
            return type.GetProperties(BindingFlags.DeclaredOnly | 
                                      BindingFlags.Instance | BindingFlags.Public)
                                      .Where(pinfo => pinfo.HasAttribute<DataMemberAttribute>());
        }

        public static IEnumerable<FieldInfo> ToSerializableFields(this Type type)
        {
            return type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance |
                                      BindingFlags.Public | BindingFlags.NonPublic)
                                      .Where(field => field.HasAttribute<DataMemberAttribute>());
        }
    }
}
