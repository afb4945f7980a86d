/*
 * Exposes a collection, read from a property or a parameterless method of a host object, as a
 * table of SNMP scalar objects. On each read of Objects it fetches the collection by reflection
 * and copies it into a list of rows. It then turns each row into scalar objects through
 * ScalarWrapper.CreateWrappers, using the class metadata. Nothing is cached, so every read goes
 * back to the live data.
 */
namespace ValsaVik.Snmp.Persistor.Core.Agent.Internal
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using ValsaVik.Snmp.Persistor.Core.MetaData;

    using Lextm.SharpSnmpLib.Pipeline;

    internal class TableWrapper : TableObject
    {
        private readonly AccessorMeta accessor;

        private readonly ClassMeta clzMeta;

        private readonly object instance;

        internal TableWrapper(ClassMeta clzMeta, AccessorMeta accessor, object instance)
        {
            this.clzMeta = clzMeta;
            this.accessor = accessor;
            this.instance = instance;
        }

        protected override IEnumerable<ScalarObject> Objects
        {
            get
            {
                var list = GetDataList(this.accessor, this.instance);
                if (0 == list.Count)
                {
                    // An empty or null collection gives null here, not an empty sequence.
                    return null;
                }

                var retVal = new List<ScalarObject>();
                foreach (var row in list)
                {
                    // Each row adds all of its scalar wrappers in order, so two rows of three
                    // columns give six objects, grouped row by row.
                    retVal.AddRange(ScalarWrapper.CreateWrappers(this.clzMeta, row));
                }

                return retVal;
            }
        }

        /// <summary>
        /// If the accessor is a PropertyInfo its value is read; otherwise it is cast to MethodInfo
        /// and invoked with no arguments, so any other member type fails the cast.
        /// </summary>
        private static object GetData(AccessorMeta accessor, object instance)
        {
            var prop = accessor.Accessor as PropertyInfo;
            if (null != prop)
            {
                return prop.GetValue(instance, null);
            }

            return ((MethodInfo)accessor.Accessor).Invoke(instance, null);
        }

        private static List<object> GetDataList(AccessorMeta accessor, object instance)
        {
            var list = new List<object>();

            var data = GetData(accessor, instance);
            if (null != data)
            {
                // A non-null result must implement IEnumerable or the cast throws; a null result
                // leaves the list empty.
                list.AddRange(((IEnumerable)data).Cast<object>());
            }

            return list;
        }
    }
}
