/*
 * Reflection helpers that fetch custom attributes of a given type from a type or member;
 * DataContractMapper uses them to find the [DataContract], [DataMember], [KnownType] and [Key]
 * markers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ValsaVik.MongoDb.Serialization.Extensions
{
    static class AttributeExtractor
    {
        public static T GetAttribute<T>(this ICustomAttributeProvider provider, bool inherited = true)
            where T : System.Attribute
        {
            var attribs = provider.GetCustomAttributes(typeof(T), inherited);
            // With several matches only the first is returned, and inherited defaults to true, so
            // attributes declared on base classes also count.
            if (0 == attribs.Length)
            {
                return null;
            }
            return attribs[0] as T;
        }

        internal static IEnumerable<T> GetAttributes<T>(this ICustomAttributeProvider provider, bool inherited = true) 
            where T : System.Attribute
        {
            var attribs = provider.GetCustomAttributes(typeof(T), inherited);
            return attribs.Cast<T>();
        }

        public static bool HasAttribute<T>(this ICustomAttributeProvider provider) 
            where T : System.Attribute
        {
            return (null != provider.GetAttribute<T>());
        }
    }
}
