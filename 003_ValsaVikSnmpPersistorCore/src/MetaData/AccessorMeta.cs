using System;
using System.Reflection;

namespace ValsaVik.Snmp.Persistor.Core.MetaData
{
    /// <summary>
    /// A table accessor of an entity: a property or parameterless method giving the table's rows.
    /// </summary>
    public class AccessorMeta
    {
        public MemberInfo Accessor { get; set; }
        public Type RowType { get; set; }
    }
}
