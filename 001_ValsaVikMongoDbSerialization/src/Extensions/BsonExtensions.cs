/*
 * Helpers that feed BSON class-map settings: adding a known type to a class map, choosing an id
 * generator from the id member's type, and turning a [TypeConverter] attribute into a BSON
 * representation.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ValsaVik.MongoDb.Serialization.Extensions
{
    static class BsonExtensions
    {
        internal static void AddKnownType<T>(this BsonClassMap<T> cm, Type type)
        {
            // This relies on KnownTypes being a List<Type> underneath; if it were another
            // collection type, the as-cast would give null and Add would throw.
            var list = cm.KnownTypes as System.Collections.Generic.List<Type>;
            list.Add(type);
        }

        internal static IIdGenerator GetIdGenerator(this System.Reflection.MemberInfo member)
        {
            // Only string, BsonObjectId, Guid and ObjectId members get a generator. For example, a
            // Guid id gets GuidGenerator, while an int id falls through to the exception.
            var type = member.ExtractType();
            if (type.Equals(typeof(string)))
            {
                return StringObjectIdGenerator.Instance;
            }
            if (type.Equals(typeof(BsonObjectId)))
            {
                return BsonObjectIdGenerator.Instance;
            }
            if (type.Equals(typeof(Guid)))
            {
                return GuidGenerator.Instance;
            }
            if (type.Equals(typeof(ObjectId)))
            {
                return ObjectIdGenerator.Instance;
            }

            throw new Exception(string.Format("Cannot handle id generator for Id member = {0} on type = {1}", member.Name, member.DeclaringType.FullName));
        }

        internal static BsonType TypeConverterToBsonRepresentation(this System.Reflection.MemberInfo member)
        {
            var typeConv = member.GetAttribute<TypeConverterAttribute>();
            if (null == typeConv)
            {
                // 0 is BsonType.EndOfDocument and serves as the "no representation" result here,
                // as it does when the converter cannot be loaded or is not in the table below.
                return 0;
            }

            // Type.GetType returns null when the converter name cannot be resolved; that case is
            // traced and treated as having no representation.
            var converterType = Type.GetType(typeConv.ConverterTypeName);
            if (null == converterType)
            {
                Trace.TraceError("Could not get typeconverter for = " + typeConv);
                return 0;
            }

            if (converterType.Equals(typeof(Int32Converter)))
            {
                return BsonType.Int32;
            }
            if (converterType.Equals(typeof(BooleanConverter)))
            {
                return BsonType.Boolean;
            }
            if (converterType.Equals(typeof(DateTimeConverter)))
            {
                return BsonType.DateTime;
            }
            if (converterType.Equals(typeof(DoubleConverter)))
            {
                return BsonType.Double;
            }
            if(converterType.Equals(typeof(Int64Converter)))
            {
                return BsonType.Int64;
            }
            if (converterType.Equals(typeof(StringConverter)))
            {
                return BsonType.String;
            }
            // TimeSpanConverter maps to a string representation, the same as StringConverter.
            if (converterType.Equals(typeof(TimeSpanConverter)))
            {
                return BsonType.String;
            }

            return 0;
        }
    }
}
