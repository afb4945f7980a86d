using System;

namespace ValsaVik.Snmp.Persistor.Core.Attributes
{
    /// <summary>
    /// Only one per property, giving it an OID under its entity's base OID, its access and
    /// whether it is an index column of the entity's table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyAttribute : Attribute
    {
        String oid;
        public String Oid { get { return oid; } set { oid = value; } }
        PropertyAccess access;
        public PropertyAccess Access { get { return access; } set { access = value; } }
        bool isIndex;
        public bool IsIndex { get { return isIndex; } set { isIndex = value; } }
    }
}
