namespace ValsaVik.Snmp.Persistor.Core.Schema
{
    using System.Collections;
    using System.Collections.Generic;

    using Lextm.SharpSnmpLib;
    using Lextm.SharpSnmpLib.Mib;

    /// <summary>
    ///     Interface for MIB Schema items
    /// </summary>
    public interface ISchemaItem : IEntity, IConstruct
    {
        /// <summary>
        ///     SubObjects this item contains
        /// </summary>
        IEnumerable<ISchemaItem> Children { get; set; }

        /// <summary>
        ///     The namespace of the mib item to generate
        /// </summary>
        string NameSpace { get; }

        /// <summary>
        ///     Object Identifier for the Mib Item
        /// </summary>
        ObjectIdentifier Oid { get; }

        /// <summary>
        ///     The Parent of this Schema Item
        /// </summary>
        ISchemaItem ParentItem { get; }

        /// <summary>
        ///     Type of the Schema Item
        /// </summary>
        DefinitionType Type { get; }
    }
}
