using System.Reflection;

namespace ValsaVik.Snmp.Persistor.Core.MetaData
{
    /// <summary>
    /// A table accessor of an entity: a property or parameterless method giving the table's row.
    /// </summary>
    public class AccessorMeta
    {
        public MemberInfo Accessor { get; set; }
    }
}
