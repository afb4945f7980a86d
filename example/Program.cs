using System;
using System.IO;
using System.Runtime.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using ValsaVik.MongoDb.Serialization;
using ValsaVik.Snmp.EmbeddableNetSnmp;

namespace Example
{
    [DataContract, KnownType(typeof(Dog))]
    public class Animal
    {
        [DataMember(Name = "n")] public string Name;
    }

    [DataContract]
    public class Dog : Animal
    {
        [DataMember(Name = "legs")] public int Legs { get; set; }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // Part 001: map a [DataContract] hierarchy to BSON.
            foreach (var type in new DataContractMapper<Animal>().Register())
            {
                Console.WriteLine("001 registered: " + type.Name);
            }
            var bson = ((Animal)new Dog { Name = "Rex", Legs = 4 }).ToBson();
            Console.WriteLine("001 BSON as JSON: " + BsonSerializer.Deserialize<BsonDocument>(bson).ToJson());
            var back = BsonSerializer.Deserialize<Animal>(bson);
            Console.WriteLine("001 deserialized: " + back.GetType().Name + " " + back.Name + " legs " + ((Dog)back).Legs);

            // Part 002: render an snmpd config and extract the embedded MIB files.
            var config = new ConfigFile { PersistenceBaseDirectory = Path.Combine(Path.GetTempPath(), "valsavik-example") };
            config.RoCommunities.Add("public");
            config.RwCommunities.Add("private");
            Console.Write("002 config:\n" + config.RenderConfig());
            var mibDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            EmbeddableSnmpAgent.ExtractMibs(mibDir);
            Console.WriteLine("002 MIB files extracted: " + Directory.GetFiles(mibDir, "*", SearchOption.AllDirectories).Length);
        }
    }
}
