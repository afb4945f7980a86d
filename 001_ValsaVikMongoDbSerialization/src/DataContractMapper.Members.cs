/*
 * Turns one [DataMember] property or field into a member of a BsonClassMap: element name, required
 * flag, default omission, order, id role with its generator, a should-serialize callback, then
 * default alterations and any type-converter representation. The caller says whether the member is
 * the key and passes its ShouldSerialize method or null.
 */
using System.Reflection;
using System.Runtime.Serialization;
using ValsaVik.MongoDb.Serialization.Extensions;
using MongoDB.Bson.Serialization;

namespace ValsaVik.MongoDb.Serialization
{
    public partial class DataContractMapper<T>
    {
        /// <summary>
        /// Maps one [DataMember] property or field to the class map, unless its base declaration
        /// is already a DataMember: the base type's class map maps that one.
        /// </summary>
        static void MapMemberInfo(MemberInfo member, BsonClassMap<T> cm, bool isKey, MethodInfo shouldSerializeMethod)
        {
            // A member whose base declaration is already a DataMember is left to the base type's
            // map, so an override such as Circle.X is not mapped twice.
            if (member.HasBaseTypeAttribute<DataMemberAttribute>())
            {
                return;
            }

            var dataMember = member.GetAttribute<DataMemberAttribute>();
            var cmMember = cm.MapMember(member);
            // An empty Name falls back to the CLR name, so a plain [DataMember] on Age keeps
            // "Age".
            cmMember.SetElementName(string.IsNullOrEmpty(dataMember.Name) ? member.Name : dataMember.Name);
            cmMember.SetIsRequired(dataMember.IsRequired);
            cmMember.SetIgnoreIfDefault(!dataMember.EmitDefaultValue);
            // DataMember.Order defaults to -1, so only an explicitly set order is passed on.
            if (dataMember.Order >= 0)
            {
                cmMember.SetOrder(dataMember.Order);
            }

            if (isKey)
            {
                cm.SetIdMember(cmMember);
                cmMember.SetIdGenerator(member.GetIdGenerator());
            }

            if (null != shouldSerializeMethod)
            {
                cmMember.SetShouldSerializeMethod(obj => (bool)shouldSerializeMethod.Invoke(obj, null));
            }

            DefaultMappingAlterations(cmMember, member);
            var representation = member.TypeConverterToBsonRepresentation();
            if (0 != representation)
            {
                cmMember.SetRepresentation(representation);
            }
        }
    }
}
