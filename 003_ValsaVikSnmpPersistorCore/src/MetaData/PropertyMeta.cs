/*
 * Holds the [Property] attribute's OID, access and index flag next to the reflected property they
 * describe.
 */
using System.Reflection;
using ValsaVik.Snmp.Persistor.Core.Attributes;

namespace ValsaVik.Snmp.Persistor.Core.MetaData
{
    public class PropertyMeta
    {
        public PropertyInfo Property { get; set; }
        public string Oid { get; set; }
        public PropertyAccess Access { get; set; }
        public bool IsIndex { get; set; }
    }
}
