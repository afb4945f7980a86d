using System;
using Lextm.SharpSnmpLib;
using ValsaVik.Snmp.Persistor.Core.MetaData;
using Xunit;

namespace ValsaVik.Snmp.Persistor.Core.Tests
{
    public class ConnectionMetaTests
    {
        [Fact]
        public void FromUrlReadsEveryPart()
        {
            var meta = ConnectionMeta.FromUrl("snmp://agent.local:16161/v2c/write/private");
            Assert.Equal("agent.local", meta.Host);
            Assert.Equal(16161, meta.Port);
            // "v2c" maps to VersionCode.V2.
            Assert.Equal(VersionCode.V2, meta.Version);
            Assert.Equal(ConnectionType.Write, meta.ConnectionType);
            Assert.Equal("private", meta.SecurityString);

            meta = ConnectionMeta.FromUrl("snmp://localhost/v1/notify/public");
            // Without a port the SNMP default 161 is used.
            Assert.Equal(161, meta.Port);
            Assert.Equal(VersionCode.V1, meta.Version);
            Assert.Equal(ConnectionType.Notify, meta.ConnectionType);
        }

        [Fact]
        public void FromUrlRefusesUnknownVersionAccessAndPort()
        {
            // Unknown version and access words raise ArgumentException naming the parameter; a
            // non-numeric port raises FormatException.
            Assert.Equal("version", Assert.Throws<ArgumentException>(() => ConnectionMeta.FromUrl("snmp://h/v9/read/public")).ParamName);
            Assert.Equal("connectionType", Assert.Throws<ArgumentException>(() => ConnectionMeta.FromUrl("snmp://h/v3/erase/public")).ParamName);
            Assert.Throws<FormatException>(() => ConnectionMeta.FromUrl("snmp://h:port/v2c/read/public"));
        }
    }
}
