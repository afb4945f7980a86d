/*
 * Exposes each readable property of one entity instance as a SharpSnmpLib scalar. CreateWrappers
 * keeps properties with ReadOnly or ReadWrite access and gives each the OID from IndexCreator;
 * Data asks EntityPersitor.CreateData for the value on every get, so changes made to the instance
 * after serving are seen.
 */
namespace ValsaVik.Snmp.Persistor.Core.Agent.Internal
{
    using System.Collections.Generic;
    using System.Linq;

    using ValsaVik.Snmp.Persistor.Core.Attributes;
    using ValsaVik.Snmp.Persistor.Core.MetaData;
    using ValsaVik.Snmp.Persistor.Core.Persistor.Internal;

    using Lextm.SharpSnmpLib;
    using Lextm.SharpSnmpLib.Pipeline;

    internal class ScalarWrapper : ScalarObject
    {
        /// <summary>
        /// The served object itself, read at each get.
        /// </summary>
        private readonly object instance;

        private readonly PropertyMeta property;

        private ScalarWrapper(ObjectIdentifier id, PropertyMeta property, object instance)
            : base(id)
        {
            this.property = property;
            this.instance = instance;
        }

        /// <summary>
        /// The property's current value, read at each get.
        /// </summary>
        public override ISnmpData Data
        {
            get
            {
                return EntityPersitor.CreateData(this.property, this.instance);
            }
        }

        internal static IEnumerable<ScalarObject> CreateWrappers(ClassMeta clzMeta, object instance)
        {
            // ToList builds the wrappers once, so each OID keeps the index values read at that
            // moment.
            return clzMeta.Properties
                .Where(property => property.Access == PropertyAccess.ReadOnly || property.Access == PropertyAccess.ReadWrite)
                .Select(property => new ScalarWrapper(IndexCreator.CreateIndex(clzMeta, property, instance), property, instance))
                .ToList();
        }
    }
}
