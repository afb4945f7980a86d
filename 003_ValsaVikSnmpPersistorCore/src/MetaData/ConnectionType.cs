/*
 * Kinds of SNMP connection: read, write, notification, or unknown.
 */
namespace ValsaVik.Snmp.Persistor.Core.MetaData
{
    public enum ConnectionType
    {
        Unknown,
        Read,
        Write,
        Notify
    }
}
