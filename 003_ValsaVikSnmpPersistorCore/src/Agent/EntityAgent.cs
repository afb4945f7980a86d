namespace ValsaVik.Snmp.Persistor.Core.Agent
{
    using ValsaVik.Snmp.Persistor.Core.Agent.Internal;
    using ValsaVik.Snmp.Persistor.Core.MetaData;

    using Lextm.SharpSnmpLib.Pipeline;

    public static class EntityAgent
    {
        /// <summary>
        /// Serves an [Entity] object from the agent's object store: its readable properties as
        /// scalars and each table accessor's rows as a table.
        /// </summary>
        public static void Serve(ObjectStore store, object entity)
        {
            var clzMeta = ClassMeta.FromType(entity.GetType());
            foreach (var scalar in ScalarWrapper.CreateWrappers(clzMeta, entity))
            {
                store.Add(scalar);
            }

            foreach (var accessor in clzMeta.Accessors)
            {
                store.Add(new TableWrapper(ClassMeta.FromType(accessor.RowType), accessor, entity));
            }
        }
    }
}
