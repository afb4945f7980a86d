using System;
using Lextm.SharpSnmpLib;

namespace ValsaVik.Snmp.Persistor.Core.MetaData
{
    public class ConnectionMeta
    {
        public ConnectionType ConnectionType { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string SecurityString { get; set; }
        public int Timeout { get; set; }
        public VersionCode Version { get; set; }

        public static ConnectionMeta FromUrl(string url)
        {
            // snmp://localhost:161/v2c/read/public
            var parts = url.Split('/');
            var host = parts[2];
            var versionCode = VersionCodeFromString(parts[3]);
            var securitystring = parts[5];
            // The version segment is parsed before the type segment, so a URL with both segments
            // invalid reports the version error.
            var connectionType = FromString(parts[4]);

            int port;
            var colon = host.IndexOf(':');
            // With no colon, the standard SNMP port 161 is used; "localhost:1161" gives port 1161
            // and host "localhost", and a non-numeric port makes int.Parse throw FormatException.
            if(-1 == colon)
            {
                port = 161;
            }
            else
            {
                port = int.Parse(host.Substring(colon + 1));
                host = host.Substring(0, colon);
            }


            return new ConnectionMeta
                {
                    Host = host,
                    Port = port,
                    Version = versionCode,
                    SecurityString = securitystring,
                    ConnectionType = connectionType
                };
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Read" or "READ" falls to the default and
        /// throws ArgumentException.
        /// </summary>
        private static ConnectionType FromString(string connectionType)
        {
            switch (connectionType)
            {
                case "read":
                    return ConnectionType.Read;
                case "write":
                    return ConnectionType.Write;
                case "notify":
                    return ConnectionType.Notify;
                default:
                    throw new ArgumentException(
                        string.Format("Cannot handle connection type = {0} only read, write or notify is available.", connectionType),
                        "connectionType");
            }

        }

        private static VersionCode VersionCodeFromString(string version)
        {
            switch (version)
            {
                case "v1":
                    return VersionCode.V1;
                case "v2c":
                    // The URL spelling "v2c" maps to VersionCode.V2.
                    return VersionCode.V2;
                case "v3":
                    return VersionCode.V3;
                default:
                    throw new ArgumentException(string.Format("Version = '{0}' not recognized", version), "version");
            }
        }
    }
}
