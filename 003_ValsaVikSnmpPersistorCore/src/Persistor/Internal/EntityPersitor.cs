/*
 * Writes objects back to an SNMP agent. Each object becomes one SET request holding every writable
 * property from the class metadata, each addressed by an index built from the property and the
 * object. The request is sent to the host and port in the connection metadata. A collection is
 * saved one object at a time, so a failure stops the loop after earlier objects are already
 * written.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValsaVik.Snmp.Persistor.Core.Persistor.Internal
{
    using System;

    using ValsaVik.Snmp.Persistor.Core.Extensions;
    using ValsaVik.Snmp.Persistor.Core.MetaData;

    using Lextm.SharpSnmpLib;
    using Lextm.SharpSnmpLib.Messaging;

    public static class EntityPersitor
    {
        public static void Save<T>(ClassMeta classMeta, ConnectionMeta connectionMeta, IEnumerable<T> objects)
        {
            foreach (var obj in objects)
            {
                Save(classMeta, connectionMeta, obj);
            }
        }

        public static void Save<T>(ClassMeta classMeta, ConnectionMeta connectionMeta, T obj)
        {
            // Only ReadWrite and WriteOnly properties are sent; ReadOnly and NoAccess ones are
            // skipped.
            var properties = classMeta.Properties.Where(property => property.Access == Attributes.PropertyAccess.ReadWrite || property.Access == Attributes.PropertyAccess.WriteOnly);

            var variables = properties.Select(
                                              property =>
                                              new Variable(IndexCreator.CreateIndex(classMeta, property, obj), CreateData(property, obj))).ToList();

            // The request uses the connection's SNMP version and its security string as the
            // community string.
            var message = new SetRequestMessage(Messenger.NextRequestId, connectionMeta.Version, new OctetString(connectionMeta.SecurityString), variables);
            
            var endPoint = new System.Net.IPEndPoint(connectionMeta.Host.ToIpAddress(), connectionMeta.Port);
            ISnmpMessage response = message.GetResponse(connectionMeta.Timeout, endPoint);
            // Any nonzero error status in the response PDU raises a generic exception.
            if (response.Scope.Pdu.ErrorStatus.ToInt32() != 0)
            {
                throw new Exception("Error while setting");
            }
        }

        /// <summary>
        /// Reads the property value by reflection and converts it to an SNMP data type through
        /// DataConverter, using the property metadata.
        /// </summary>
        internal static ISnmpData CreateData(PropertyMeta property, object instance)
        {
            var value = property.Property.GetValue(instance, null);

            return DataConverter.ConvertToSnmpType(property, value);
        }
    }
}
