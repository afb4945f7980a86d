using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace ValsaVik.MongoDb.Serialization.Extensions
{
    static class KnownTypeExtractExtensions
    {
        internal static IEnumerable<Type> ToKnownTypes(this Type type)
        {
            // Only the type's own attributes: a KnownType method lives on the type that declares it.
            var attribs = type.GetAttributes<KnownTypeAttribute>(false);
            var list = new List<Type>();
            foreach(var attrib in attribs)
            {
                if(null != attrib.Type)
                {
                    if(!list.Contains(attrib.Type))
                    {
                        list.Add(attrib.Type);
                    }

                    continue;
                }

                var knownTypes = (IEnumerable<Type>)type.InvokeMember(attrib.MethodName, BindingFlags.Static | BindingFlags.Public |
                                                   BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                                                   null, null, null);

                var uniqueTypes = from t in knownTypes
                                   where !list.Contains(t)
                                   select t;

                foreach (var item in uniqueTypes)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        internal static bool IsKnownTypesRootType(this Type type)
        {
            var baseType = type.BaseType;
            // If base type is decorated with a DataContractAttribute, the current type is not a root type
            if (null != baseType.GetAttribute<DataContractAttribute>())
            {
                return false;
            }

            // If a type is decorated with a KnownTypeAttribute, it is either a root base class of a class hierachy
            // or if it is an ibase type itself, it can never be instantiated itself (abstract base classes) so it does 
            // not need an object id field. 
            return (null != type.GetAttribute<KnownTypeAttribute>());
        }
    }
}
