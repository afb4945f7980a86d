/*
 * Converts a property's value to SharpSnmpLib data chosen by the property's declared type: int to
 * Integer32, uint to Gauge32, string to OctetString.
 */
using System;

namespace ValsaVik.Snmp.Persistor.Core.Persistor.Internal
{
    using ValsaVik.Snmp.Persistor.Core.MetaData;

    using Lextm.SharpSnmpLib;

    internal static class DataConverter
    {
        internal static ISnmpData ConvertToSnmpType(PropertyMeta property, object value)
        {
            var type = property.Property.PropertyType;
            if (type == typeof(int))
            {
                return new Integer32((int)value);
            }
            if (type == typeof(uint))
            {
                return new Gauge32((uint)value);
            }
            if (type == typeof(string))
            {
                return new OctetString((string)value);
            }

            // Any other type, double or int? included, throws NotSupportedException naming the
            // property and its full type name.
            throw new NotSupportedException(string.Format(
                "Cannot convert property = {0} of type = {1} to an SNMP type", property.Property.Name, type.FullName));
        }
    }
}
