using System;
using System.Globalization;
using System.Linq;

namespace ValsaVik.Snmp.Persistor.Core.Persistor.Internal
{
    using ValsaVik.Snmp.Persistor.Core.MetaData;

    using Lextm.SharpSnmpLib;

    internal static class IndexCreator
    {
        /// <summary>
        /// BaseOid.Oid followed by the object's index: the values of its index properties in
        /// declaration order, or 0 (a scalar's instance) when it has none.
        /// </summary>
        internal static ObjectIdentifier CreateIndex(ClassMeta classMeta, PropertyMeta property, object obj)
        {
            var index = classMeta.Properties.Where(meta => meta.IsIndex)
                .Select(meta => Convert.ToString(meta.Property.GetValue(obj, null), CultureInfo.InvariantCulture))
                .ToList();

            return new ObjectIdentifier(string.Format(
                "{0}.{1}.{2}", classMeta.BaseOid, property.Oid, 0 == index.Count ? "0" : string.Join(".", index)));
        }
    }
}
