/*
 * Builds reflection metadata for an [Entity] type: its base OID, the public instance properties
 * carrying [Property], and the table accessors, meaning public properties or parameterless public
 * methods whose type is an IEnumerable<T> of an [Entity] type. EntityAgent and IndexCreator read
 * these lists to lay out scalars, tables and OIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValsaVik.Snmp.Persistor.Core.Attributes;

namespace ValsaVik.Snmp.Persistor.Core.MetaData
{
    public class ClassMeta
    {
        public string BaseOid { get; set; }
        public IList<PropertyMeta> Properties { get; set; }
        public IList<AccessorMeta> Accessors { get; set; }

        public static ClassMeta FromType(Type type)
        {
            var entity = GetEntity(type);
            if (null == entity)
            {
                // Non-entities fail fast; serving a plain object ends here.
                throw new ArgumentException(string.Format("The type = {0} is not decorated with [Entity]", type.Name), "type");
            }

            var publicProperties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            // Properties without [Property] are left out here, though a collection-typed one can
            // still become an accessor below.
            var properties = from property in publicProperties
                             let attribute = (PropertyAttribute)Attribute.GetCustomAttribute(property, typeof(PropertyAttribute))
                             where null != attribute
                             select new PropertyMeta
                                 {
                                     Property = property,
                                     Oid = attribute.Oid,
                                     Access = attribute.Access,
                                     IsIndex = attribute.IsIndex
                                 };

            // A table accessor gives a collection of an [Entity] type: the table's rows.
            var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(method => !method.IsSpecialName && 0 == method.GetParameters().Length);
            // Methods with special names were excluded above, so property getters are not counted
            // twice. Every candidate is kept only when GetRowType finds an entity row type:
            // ToString returns string, an IEnumerable<char>, but char is no entity, so it is
            // dropped.
            var accessors = publicProperties.Select(property => new AccessorMeta { Accessor = property, RowType = GetRowType(property.PropertyType) })
                .Concat(methods.Select(method => new AccessorMeta { Accessor = method, RowType = GetRowType(method.ReturnType) }))
                .Where(accessor => null != accessor.RowType);

            return new ClassMeta
                {
                    BaseOid = entity.BaseOid,
                    Properties = properties.ToList(),
                    Accessors = accessors.ToList()
                };
        }

        /// <summary>
        /// Returns the element type of the first IEnumerable&lt;&gt; among the type's interfaces or
        /// the type itself, only if that element is an [Entity]; otherwise null. List&lt;Port&gt;
        /// and Port[] both give Port.
        /// </summary>
        private static Type GetRowType(Type type)
        {
            var rowType = type.GetInterfaces().Concat(new[] { type })
                .Where(face => face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(face => face.GetGenericArguments()[0])
                .FirstOrDefault();
            return null != rowType && null != GetEntity(rowType) ? rowType : null;
        }

        /// <summary>
        /// Attribute.GetCustomAttribute also searches base types by default, so an inherited
        /// [Entity] counts.
        /// </summary>
        private static EntityAttribute GetEntity(Type type)
        {
            return (EntityAttribute)Attribute.GetCustomAttribute(type, typeof(EntityAttribute));
        }
    }
}
