/*
 * Exercises DataContractMapper<T>.Register on small [DataContract] types: element naming and
 * default omission, key and ShouldSerialize handling, unsigned and type-converter representations,
 * known-type hierarchies, and registration of referenced types. Tests register through the mapper,
 * then inspect the class map or the raw BSON document and often deserialize back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.IdGenerators;
using Xunit;

namespace ValsaVik.MongoDb.Serialization.Tests
{
    [DataContract]
    public class Person
    {
        /// <summary>
        /// Name = "nm" renames the element; the round-trip test expects "nm", not "Name".
        /// </summary>
        [DataMember(Name = "nm")] public string Name { get; set; }
        [DataMember] public int Age;
        /// <summary>
        /// Left null in the test and EmitDefaultValue = false, so it is absent from the document.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public string Nick { get; set; }
        /// <summary>
        /// Without [DataMember] it is never mapped: dropped on write and null after reading back.
        /// </summary>
        public string NotMapped { get; set; }
    }

    [DataContract]
    public class Keyed
    {
        /// <summary>
        /// [Key] makes this the id member, stored as _id with a StringObjectIdGenerator.
        /// </summary>
        [Key, DataMember] public string Id { get; set; }
        [DataMember] public string Secret { get; set; }
        /// <summary>
        /// Secret is written only when this returns true; the test checks both outcomes.
        /// </summary>
        public bool ShouldSerializeSecret() { return Secret != "hide"; }
    }

    [DataContract]
    public class Numbers
    {
        /// <summary>
        /// Stored as Int64, since uint.MaxValue exceeds the Int32 range.
        /// </summary>
        [DataMember] public uint Small { get; set; }
        /// <summary>
        /// Stored as a decimal string, since ulong.MaxValue exceeds Int64.
        /// </summary>
        [DataMember] public ulong Big { get; set; }
        /// <summary>
        /// StringConverter makes the int travel as its text, so 7 becomes "7".
        /// </summary>
        [DataMember, TypeConverter(typeof(StringConverter))] public int AsText { get; set; }
        /// <summary>
        /// TimeSpanConverter stores 90 minutes as "01:30:00".
        /// </summary>
        [DataMember, TypeConverter(typeof(TimeSpanConverter))] public TimeSpan Span { get; set; }
    }

    /// <summary>
    /// KnownType by type lists Circle as a subtype registered together with Shape.
    /// </summary>
    [DataContract, KnownType(typeof(Circle))]
    public class Shape { [DataMember] public virtual int X { get; set; } }
    [DataContract]
    public class Circle : Shape
    {
        [DataMember] public int R { get; set; }
        [DataMember] public override int X { get; set; }
    }

    /// <summary>
    /// KnownType by method name: the static Types method supplies the subtypes, here Bike.
    /// </summary>
    [DataContract, KnownType("Types")]
    public class Vehicle
    {
        [DataMember] public int Wheels { get; set; }
        static IEnumerable<Type> Types() { return new[] { typeof(Bike) }; }
    }
    [DataContract] public class Bike : Vehicle { [DataMember] public bool Bell { get; set; } }

    /// <summary>
    /// Owner references Address, so registering Owner registers Address too.
    /// </summary>
    [DataContract] public class Owner { [DataMember] public Address Home { get; set; } }
    [DataContract] public class Address { [DataMember] public string Street { get; set; } }

    /// <summary>
    /// Lacks [DataContract]; the mapper throws when asked to register it.
    /// </summary>
    public class Plain { public int A { get; set; } }

    public class DataContractMapperTests
    {
        /// <summary>
        /// Serializes with the registered class map and reads the bytes back as a generic document,
        /// exposing raw element names and BSON types.
        /// </summary>
        static BsonDocument ToDocument<T>(T obj)
        {
            return BsonSerializer.Deserialize<BsonDocument>(obj.ToBson());
        }

        [Fact]
        public void RegisteredTypeRoundTripsUnderDataMemberNames()
        {
            // Register returns the types it newly registered, here only Person.
            Assert.Equal(new[] { typeof(Person) }, new DataContractMapper<Person>().Register());
            Assert.True(DataContractMapper<Person>.IsRegistered);

            var doc = ToDocument(new Person { Name = "Ann", Age = 30, NotMapped = "x" });
            // Exact order: Name as "nm", then Age; Nick (null) and NotMapped are absent.
            Assert.Equal(new[] { "nm", "Age" }, doc.Names.ToArray());

            var back = BsonSerializer.Deserialize<Person>(doc.ToBson());
            Assert.Equal("Ann", back.Name);
            Assert.Equal(30, back.Age);
            Assert.Null(back.NotMapped);
        }

        [Fact]
        public void KeyIsIdWithGeneratorAndShouldSerializeIsHonoured()
        {
            new DataContractMapper<Keyed>().Register();
            var idMap = BsonClassMap.LookupClassMap(typeof(Keyed)).IdMemberMap;
            Assert.Equal("Id", idMap.MemberName);
            Assert.IsType<StringObjectIdGenerator>(idMap.IdGenerator);

            Assert.True(ToDocument(new Keyed { Id = "1", Secret = "show" }).Contains("Secret"));
            var hidden = ToDocument(new Keyed { Id = "1", Secret = "hide" });
            // The given id is kept under _id; the generator does not replace a set value.
            Assert.Equal("1", hidden["_id"].AsString);
            Assert.False(hidden.Contains("Secret"));
        }

        [Fact]
        public void UnsignedAndTypeConverterRepresentations()
        {
            new DataContractMapper<Numbers>().Register();
            var doc = ToDocument(new Numbers { Small = uint.MaxValue, Big = ulong.MaxValue, AsText = 7, Span = TimeSpan.FromMinutes(90) });
            Assert.Equal(BsonType.Int64, doc["Small"].BsonType);
            Assert.Equal(ulong.MaxValue.ToString(), doc["Big"].AsString);
            Assert.Equal("7", doc["AsText"].AsString);
            Assert.Equal("01:30:00", doc["Span"].AsString);

            var back = BsonSerializer.Deserialize<Numbers>(doc.ToBson());
            Assert.Equal(ulong.MaxValue, back.Big);
            Assert.Equal(7, back.AsText);
            Assert.Equal(TimeSpan.FromMinutes(90), back.Span);
        }

        [Fact]
        public void KnownTypeRootDeserializesDerivedThroughBase()
        {
            // Registering the root returns it first, then its known subtype.
            Assert.Equal(new[] { typeof(Shape), typeof(Circle) }, new DataContractMapper<Shape>().Register());
            // Serialized through the Shape type, yet deserializing as Shape yields a Circle with
            // both its own and the base member.
            var shape = BsonSerializer.Deserialize<Shape>(((Shape)new Circle { X = 1, R = 2 }).ToBson());
            Assert.Equal(2, Assert.IsType<Circle>(shape).R);
            Assert.Equal(1, shape.X);

            Assert.Equal(new[] { typeof(Vehicle), typeof(Bike) }, new DataContractMapper<Vehicle>().Register());
            var vehicle = BsonSerializer.Deserialize<Vehicle>(((Vehicle)new Bike { Wheels = 2, Bell = true }).ToBson());
            Assert.True(Assert.IsType<Bike>(vehicle).Bell);
        }

        [Fact]
        public void ReferencedTypesAreRegisteredOnceAndPlainTypesThrow()
        {
            Assert.Equal(new[] { typeof(Owner), typeof(Address) }, new DataContractMapper<Owner>().Register());
            Assert.True(DataContractMapper<Address>.IsRegistered);
            // A second Register finds both types already mapped and returns nothing.
            Assert.Empty(new DataContractMapper<Owner>().Register());

            // Assert.Throws demands exactly System.Exception, not a subclass.
            Assert.Throws<Exception>(() => new DataContractMapper<Plain>().Register());
        }
    }
}
