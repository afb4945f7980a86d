/*
 * Runs the three libraries from a console: maps a [DataContract] Animal hierarchy and round-trips
 * a Dog through BSON, renders and writes an snmpd configuration and extracts embedded MIB files,
 * then parses an agent URL, tries to save sysName to that agent, serves a Device entity into an
 * ObjectStore and reads back one scalar and one table cell, and builds a schema table description.
 * Each output line starts with its part number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Mib;
using Lextm.SharpSnmpLib.Pipeline;
using System.Runtime.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using ValsaVik.MongoDb.Serialization;
using ValsaVik.Snmp.EmbeddableNetSnmp;
using ValsaVik.Snmp.Persistor.Core.Agent;
using ValsaVik.Snmp.Persistor.Core.Attributes;
using ValsaVik.Snmp.Persistor.Core.MetaData;
using ValsaVik.Snmp.Persistor.Core.Persistor.Internal;
using ValsaVik.Snmp.Persistor.Core.Schema;

namespace Example
{
    /// <summary>
    /// KnownType lists Dog, so registering Animal also maps Dog and a Dog can be read back through
    /// Animal.
    /// </summary>
    [DataContract, KnownType(typeof(Dog))]
    public class Animal
    {
        /// <summary>
        /// A public field, mapped as element "n".
        /// </summary>
        [DataMember(Name = "n")] public string Name;
    }

    [DataContract]
    public class Dog : Animal
    {
        [DataMember(Name = "legs")] public int Legs { get; set; }
    }

    [Entity(BaseOid = "1.3.6.1.2.1.1")]
    public class SystemGroup
    {
        [Property(Oid = "5", Access = PropertyAccess.ReadWrite)] public string SysName { get; set; }
    }

    [Entity(BaseOid = "1.3.6.1.4.1.4242.1")]
    public class Device
    {
        [Property(Oid = "1", Access = PropertyAccess.ReadOnly)] public string Name { get; set; }
        /// <summary>
        /// A parameterless public method returning Port[], an IEnumerable&lt;Port&gt;, so it is
        /// taken as a table accessor; it builds a new array on each call.
        /// </summary>
        public Port[] Uplinks() { return new[] { new Port { Number = 3, Speed = 1000 } }; }
    }

    [Entity(BaseOid = "1.3.6.1.4.1.4242.2.1")]
    public class Port
    {
        /// <summary>
        /// The only index property, so Number 3 makes each column OID end in .3.
        /// </summary>
        [Property(Oid = "1", Access = PropertyAccess.ReadOnly, IsIndex = true)] public int Number { get; set; }
        [Property(Oid = "2", Access = PropertyAccess.ReadOnly)] public uint Speed { get; set; }
    }

    /// <summary>A MIB schema item as a caller of the library describes it.</summary>
    public class SchemaItem : ISchemaItem
    {
        public IEnumerable<ISchemaItem> Children { get; set; }
        public string NameSpace { get; set; }
        public ObjectIdentifier Oid { get; set; }
        public ISchemaItem ParentItem { get; set; }
        public DefinitionType Type { get; set; }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // Part 001: map a [DataContract] hierarchy to BSON.
            foreach (var type in new DataContractMapper<Animal>().Register())
            {
                // Prints Animal, then Dog: the root before its known type.
                Console.WriteLine("001 registered: " + type.Name);
            }
            // Serialized through the Animal type; deserializing as Animal below still yields a
            // Dog.
            var bson = ((Animal)new Dog { Name = "Rex", Legs = 4 }).ToBson();
            Console.WriteLine("001 BSON as JSON: " + BsonSerializer.Deserialize<BsonDocument>(bson).ToJson());
            var back = BsonSerializer.Deserialize<Animal>(bson);
            // The cast to Dog holds because the round trip restored the derived type.
            Console.WriteLine("001 deserialized: " + back.GetType().Name + " " + back.Name + " legs " + ((Dog)back).Legs);

            // Part 002: render an snmpd config and extract the embedded MIB files.
            var config = new ConfigFile { PersistenceBaseDirectory = Path.Combine(Path.GetTempPath(), "valsavik-example") };
            config.RoCommunities.Add("public");
            config.RwCommunities.Add("private");
            Console.Write("002 config:\n" + config.RenderConfig());
            Directory.CreateDirectory(config.PersistenceBaseDirectory);
            var configPath = Path.Combine(config.PersistenceBaseDirectory, "snmpd.conf");
            config.WriteConfig(configPath);
            Console.WriteLine("002 config written to " + configPath);
            // A fresh random directory on each run for the extracted MIB files.
            var mibDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            EmbeddableSnmpAgent.ExtractMibs(mibDir);
            Console.WriteLine("002 MIB files extracted: " + Directory.GetFiles(mibDir, "*", SearchOption.AllDirectories).Length);

            // Part 003: parse an agent URL, save an entity to the agent, serve one, describe a MIB table.
            var url = args.Length > 0 ? args[0] : "snmp://127.0.0.1:16161/v2c/write/private";
            // Without an argument the URL targets a local agent on port 16161, v2c, write access,
            // community private.
            var connection = ConnectionMeta.FromUrl(url);
            connection.Timeout = 3000;
            Console.WriteLine("003 URL: host " + connection.Host + ", port " + connection.Port + ", version " + connection.Version +
                              ", access " + connection.ConnectionType + ", community " + connection.SecurityString);
            // A missing or refusing agent only prints the error, so the later steps still run.
            try
            {
                EntityPersitor.Save(ClassMeta.FromType(typeof(SystemGroup)), connection, new SystemGroup { SysName = "valsavik-example" });
                Console.WriteLine("003 saved sysName = valsavik-example to " + connection.Host + ":" + connection.Port);
            }
            catch (Exception e)
            {
                Console.WriteLine("003 save failed: " + e.Message);
            }

            var store = new ObjectStore();
            EntityAgent.Serve(store, new Device { Name = "router" });
            // Scalar OID is Device's BaseOid, Name's Oid 1, then 0 because Device has no index
            // property.
            Console.WriteLine("003 served scalar 1.3.6.1.4.1.4242.1.1.0 = " + store.GetObject(new ObjectIdentifier("1.3.6.1.4.1.4242.1.1.0")).Data);
            // Column OID is Port's BaseOid, Speed's Oid 2, then the index 3; the value is a
            // Gauge32 of 1000.
            Console.WriteLine("003 served column 1.3.6.1.4.1.4242.2.1.2.3 = " + store.GetObject(new ObjectIdentifier("1.3.6.1.4.1.4242.2.1.2.3")).Data);

            var columns = new ISchemaItem[] { new SchemaItem { NameSpace = "IfIndex" }, new SchemaItem { NameSpace = "IfDescr" } };
            var entry = new SchemaItem { Type = DefinitionType.Entry, Children = columns };
            // The name splits at its last dot into namespace Mibs.IfMib and name IfEntry; the
            // Entry item's two children become the columns.
            var table = new SchemaRepositoryDsTable("Mibs.IfMib.IfEntry", entry);
            Console.WriteLine("003 table: namespace " + table.Namespace + ", name " + table.Name + ", columns " + table.Columns.Count);
        }
    }
}
