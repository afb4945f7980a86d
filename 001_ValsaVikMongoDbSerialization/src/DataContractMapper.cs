using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using ValsaVik.MongoDb.Serialization.Extensions;
using ValsaVik.MongoDb.Serialization.Utils;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace ValsaVik.MongoDb.Serialization
{
    /// <summary>
    /// This is the main mapping class for mapping a DataContract decorated  POCO
    /// to mongodb serialization/deerialization. It is based on mongodbs default BsonDefaultSerializer
    /// and mongodbs default bit mapping code internals.
    /// </summary>
    /// <remarks>
    /// Every type T should only be registered once in the mongodb serializer. 
    /// Subsequent calls to Register() should not have any effect at all.
    /// </remarks>
    /// <typeparam name="T">Type for which serialization/deserialization is to be registered.</typeparam>
    public partial class DataContractMapper<T>
    {
        /// <summary>
        /// Returns true if mapping for this type is already registered.
        /// </summary>
        public static bool IsRegistered
        {
            get
            {
                return BsonClassMap.IsClassMapRegistered(typeof(T));
            }
        }

        /// <summary>
        /// Register is used to initialize the type mappings in the mongodb serializer mechanism.
        /// If there are multiple types (POCOs) involved, it will be called multiple times for
        /// each type in the scoup or hierarchy. The return value can be used for extending the
        /// Register hierachy.
        /// </summary>
        /// <returns>IEnumerable containing all the new types that were registered</returns>
        public IEnumerable<Type> Register()
        {
            if (IsRegistered)
            {
                return StaticDefaults.EmptyTypeEnumerable;
            }

            var registeredList = new List<Type>();
            var types = typeof(T).GetDataContractInheritanceChain();
            var ordered = from type in types
                          where !BsonClassMap.IsClassMapRegistered(type)
                          select type;

            foreach (var type in ordered)
            {
                if (type.Equals(typeof(T)))
                {
                    registeredList.Add(typeof(T));
                    var needsRegister = InternalRegister();
                    foreach (var needReg in needsRegister)
                    {
                        var nextRegister = needReg.RegisterType();
                        var regOrdered = from regType in nextRegister
                                         where !registeredList.Contains(regType)
                                         select regType;

                        foreach (var reg in regOrdered)
                        {
                            registeredList.Add(reg);
                        }
                    }

                    continue;
                }

                var registeredTypes = type.RegisterType();
                var regThoseOrdered = from item in registeredTypes
                                      where !registeredList.Contains(item)
                                      select item;

                foreach (var item in regThoseOrdered)
                {
                    registeredList.Add(item);
                }
            }

            return registeredList;
        }

        static IEnumerable<Type> InternalRegister()
        {
            var myType = typeof(T);
            var dataContract = myType.GetAttribute<DataContractAttribute>();
            if (null == dataContract)
            {
                throw new Exception(String.Format("The type = {0} is not decorated with [DataContract]", myType.Name));
            }

            // This will hold the list of all additional types that needs to be registered.
            var needsRegister = new List<Type>();
            BsonClassMap.RegisterClassMap<T>(cm =>
            {
                if (!string.IsNullOrEmpty(dataContract.Name))
                {
                    cm.SetDiscriminator(dataContract.Name);
                }

                // Get all known types and set special handling for root class and discriminators
                // Also map them all to the class map
                var knownTypes = MapKnownTypes(cm);
                needsRegister.AddRange(from item in knownTypes
                                       where !BsonClassMap.IsClassMapRegistered(item)
                                       select item);

                var methods = myType.ToShouldSerializeMethods();

                // Process all known DataMembers
                foreach (var pinfo in myType.ToSerializableProperties())
                {
                    MapMemberInfo(pinfo, cm, pinfo.HasAttribute<KeyAttribute>(), 
                        methods.Where(meth => meth.PropertyName == pinfo.Name).Select(meth => meth.Method).FirstOrDefault());

                    AddNeedsRegister(pinfo.PropertyType, needsRegister);
                }


                foreach (var field in myType.ToSerializableFields())
                {
                    MapMemberInfo(field, cm, field.HasAttribute<KeyAttribute>(), 
                        methods.Where(meth => meth.PropertyName == field.Name).Select(meth => meth.Method).FirstOrDefault());

                    AddNeedsRegister(field.FieldType, needsRegister);
                }
            });

            return (from item in needsRegister
                    where !BsonClassMap.IsClassMapRegistered(item)
                    select item).ToArray();
        }

        static void AddNeedsRegister(Type type, List<Type> needsRegister)
        {
            // We don't care builtin .net types or types not marked as DataContracts
            if (null == type.GetAttribute<DataContractAttribute>())
            {
                return;
            }

            if (!needsRegister.Contains(type) && !BsonClassMap.IsClassMapRegistered(type))
            {
                needsRegister.Add(type);
            }
        }

        static void DefaultMappingAlterations(BsonMemberMap cmMember, System.Reflection.MemberInfo member)
        {
            // BSON int64 is signed max 63 bits, so uint is stored as int64 and ulong,
            // which does not fit into int64, is stored as a BsonString.
            var memberType = member.ExtractType();
            if (memberType.Equals(typeof(uint)))
            {
                cmMember.SetRepresentation(BsonType.Int64);
            }
            if (memberType.Equals(typeof(ulong)))
            {
                cmMember.SetRepresentation(BsonType.String);
            }
        }

        static IEnumerable<Type> MapKnownTypes(BsonClassMap<T> cm)
        {
            var myType = typeof(T);
            var isRootType = myType.IsKnownTypesRootType();

            var knownTypes = myType.ToKnownTypes().ToList();
            var intersections = knownTypes.Where(type => !type.IsInInheritanceChain(myType)).ToList();
            foreach (var intersect in intersections)
            {
                knownTypes.Remove(intersect);
            }

            if (knownTypes.Count > 0 && isRootType)
            {
                cm.SetIsRootClass(true);
                cm.SetDiscriminatorIsRequired(true);
            }

            if (!isRootType)
            {
                return StaticDefaults.EmptyTypeEnumerable;
            }

            foreach (var type in knownTypes)
            {
                cm.AddKnownType(type);
            }

            knownTypes.AddRange(intersections);

            return knownTypes;
        }
    }
}
