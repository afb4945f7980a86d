/*
 * Serves a Device entity with a table of Port rows through EntityAgent into a SharpSnmpLib
 * ObjectStore and looks values up by OID. The tests check scalar and column OIDs, that reads
 * reflect later changes to the objects, which properties are left unserved, and the errors for
 * unsupported types and non-entities.
 */
using System;
using System.Collections.Generic;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Pipeline;
using ValsaVik.Snmp.Persistor.Core.Agent;
using ValsaVik.Snmp.Persistor.Core.Attributes;
using Xunit;

namespace ValsaVik.Snmp.Persistor.Core.Tests
{
    [Entity(BaseOid = "1.3.6.1.4.1.4242.1")]
    public class Device
    {
        [Property(Oid = "1", Access = PropertyAccess.ReadOnly)] public string Name { get; set; }
        [Property(Oid = "2", Access = PropertyAccess.ReadWrite)] public uint Uptime { get; set; }
        /// <summary>
        /// WriteOnly and NoAccess properties get no scalar, so their OIDs look up to null.
        /// </summary>
        [Property(Oid = "3", Access = PropertyAccess.WriteOnly)] public string Secret { get; set; }
        [Property(Oid = "4", Access = PropertyAccess.NoAccess)] public int Hidden { get; set; }
        /// <summary>
        /// double has no SNMP conversion: it is served, but reading its Data throws.
        /// </summary>
        [Property(Oid = "5", Access = PropertyAccess.ReadOnly)] public double Load { get; set; }
        /// <summary>
        /// No [Property], but a List of an [Entity] type, so it becomes a table accessor with Port
        /// rows.
        /// </summary>
        public List<Port> Ports { get; set; }
    }

    [Entity(BaseOid = "1.3.6.1.4.1.4242.2.1")]
    public class Port
    {
        /// <summary>
        /// Both index properties form the row index: Slot 2 and Number 9 give the suffix 2.9.
        /// </summary>
        [Property(Oid = "1", Access = PropertyAccess.ReadOnly, IsIndex = true)] public int Slot { get; set; }
        [Property(Oid = "2", Access = PropertyAccess.ReadOnly, IsIndex = true)] public uint Number { get; set; }
        [Property(Oid = "3", Access = PropertyAccess.ReadWrite)] public int Speed { get; set; }
    }

    public class AgentTests
    {
        private static ScalarObject Get(ObjectStore store, string oid)
        {
            return store.GetObject(new ObjectIdentifier(oid));
        }

        [Fact]
        public void ServedEntityAnswersScalarsAndTableColumnsWithCurrentValues()
        {
            var device = new Device { Name = "router", Uptime = 7,
                Ports = new List<Port> { new Port { Slot = 2, Number = 9, Speed = 100 }, new Port { Slot = 2, Number = 10, Speed = 10 } } };
            var store = new ObjectStore();
            EntityAgent.Serve(store, device);

            // Scalar OID is Device's BaseOid, the property's Oid, then 0 because Device has no
            // index property.
            Assert.Equal("router", Get(store, "1.3.6.1.4.1.4242.1.1.0").Data.ToString());
            Assert.Equal("7", Get(store, "1.3.6.1.4.1.4242.1.2.0").Data.ToString());
            // Column OID is Port's BaseOid, Speed's Oid 3, then the row index 2.9.
            Assert.Equal(100, ((Integer32)Get(store, "1.3.6.1.4.1.4242.2.1.3.2.9").Data).ToInt32());
            Assert.Equal(10, ((Integer32)Get(store, "1.3.6.1.4.1.4242.2.1.3.2.10").Data).ToInt32());

            device.Name = "switch";
            device.Ports[0].Speed = 1000;
            // Read again after the changes: the store answers with current values.
            Assert.Equal("switch", Get(store, "1.3.6.1.4.1.4242.1.1.0").Data.ToString());
            Assert.Equal(1000, ((Integer32)Get(store, "1.3.6.1.4.1.4242.2.1.3.2.9").Data).ToInt32());
        }

        [Fact]
        public void NullRowsAndUnreadablePropertiesAreNotServed()
        {
            var store = new ObjectStore();
            EntityAgent.Serve(store, new Device());

            // Ports is null on a new Device; the test expects no column served.
            Assert.Null(Get(store, "1.3.6.1.4.1.4242.2.1.3.0.0"));
            Assert.Null(Get(store, "1.3.6.1.4.1.4242.1.3.0"));
            Assert.Null(Get(store, "1.3.6.1.4.1.4242.1.4.0"));
        }

        [Fact]
        public void UnsupportedTypesAndNonEntitiesThrow()
        {
            var store = new ObjectStore();
            EntityAgent.Serve(store, new Device());
            var load = Get(store, "1.3.6.1.4.1.4242.1.5.0");
            // The message carries the full type name, System.Double.
            Assert.Contains("System.Double", Assert.Throws<NotSupportedException>(() => load.Data).Message);

            // object has no [Entity], so ClassMeta.FromType throws ArgumentException.
            Assert.Throws<ArgumentException>(() => EntityAgent.Serve(store, new object()));
        }
    }
}
