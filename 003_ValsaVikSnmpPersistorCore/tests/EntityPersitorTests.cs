/*
 * Integration tests that save entities into a live snmpd and read them back with snmpget.
 * SnmpdFixture writes a config with a read-only and a read-write community into a temporary
 * directory, finds a free UDP port, starts snmpd in the foreground, polls until it answers and
 * kills it on dispose; xUnit shares one fixture across the test class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ValsaVik.Snmp.EmbeddableNetSnmp;
using ValsaVik.Snmp.Persistor.Core.Attributes;
using ValsaVik.Snmp.Persistor.Core.MetaData;
using ValsaVik.Snmp.Persistor.Core.Persistor.Internal;
using Xunit;

namespace ValsaVik.Snmp.Persistor.Core.Tests
{
    [Entity(BaseOid = "1.3.6.1.2.1.1")]
    public class SystemGroup
    {
        [Property(Oid = "5", Access = PropertyAccess.ReadWrite)] public string SysName { get; set; }
    }

    /// <summary>
    /// Same base OID as SystemGroup but property Oid 1; the test expects the agent to refuse
    /// setting it.
    /// </summary>
    [Entity(BaseOid = "1.3.6.1.2.1.1")]
    public class SystemDescription
    {
        [Property(Oid = "1", Access = PropertyAccess.ReadWrite)] public string SysDescr { get; set; }
    }

    /// <summary>Debian's snmpd on 127.0.0.1 and a free port, ended by its id when the tests are done.</summary>
    public sealed class SnmpdFixture : IDisposable
    {
        private readonly Process snmpd;

        public SnmpdFixture()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var config = new ConfigFile { PersistenceBaseDirectory = dir };
            config.RoCommunities.Add("public");
            config.RwCommunities.Add("private");
            var configPath = Path.Combine(dir, "snmpd.conf");
            config.WriteConfig(configPath);

            using (var probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Binding to port 0 lets the OS choose a free port, whose number becomes the agent
                // address.
                probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                this.Agent = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndPoint).Port;
            }

            // -f keeps snmpd in the foreground so Kill ends it, -Lo logs to stdout, -C skips other
            // config files, -c loads the one just written; the last argument is the listen
            // address.
            this.snmpd = Start("snmpd", "-f -Lo -C -c " + configPath + " udp:" + this.Agent);
            // Reading both redirected streams asynchronously keeps snmpd from blocking on a full
            // pipe.
            this.snmpd.BeginOutputReadLine();
            this.snmpd.BeginErrorReadLine();
            // Polls sysName up to 50 times, 200 ms apart, so about ten seconds plus each snmpget's
            // one-second timeout, and goes on even if snmpd never answered.
            for (var tries = 0; tries < 50 && !this.Get("1.3.6.1.2.1.1.5.0", out _); tries++)
            {
                System.Threading.Thread.Sleep(200);
            }
        }

        public string Agent { get; private set; }

        public bool Get(string oid, out string value)
        {
            // -Oqv prints only the value, -t 1 -r 0 makes one try with a one-second timeout.
            using (var snmpget = Start("snmpget", "-v2c -c public -Oqv -t 1 -r 0 " + this.Agent + " " + oid))
            {
                // Output is read to the end before waiting, and quotes around string values are
                // trimmed.
                value = snmpget.StandardOutput.ReadToEnd().Trim().Trim('"');
                snmpget.WaitForExit();
                // Exit code 0 means the get succeeded.
                return 0 == snmpget.ExitCode;
            }
        }

        private static Process Start(string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo(program, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });
        }

        public void Dispose()
        {
            // Kill then WaitForExit, so the process has ended before its handle is disposed.
            this.snmpd.Kill();
            this.snmpd.WaitForExit();
            this.snmpd.Dispose();
        }
    }

    public class EntityPersitorTests : IClassFixture<SnmpdFixture>
    {
        private readonly SnmpdFixture agent;

        public EntityPersitorTests(SnmpdFixture agent)
        {
            this.agent = agent;
        }

        private ConnectionMeta Connection()
        {
            // Write access with the private community, which the fixture made read-write.
            var connection = ConnectionMeta.FromUrl("snmp://" + this.agent.Agent + "/v2c/write/private");
            connection.Timeout = 5000;
            return connection;
        }

        [Fact]
        public void SaveSetsTheAgentsValues()
        {
            var meta = ClassMeta.FromType(typeof(SystemGroup));
            EntityPersitor.Save(meta, Connection(), new SystemGroup { SysName = "single" });
            string value;
            Assert.True(this.agent.Get("1.3.6.1.2.1.1.5.0", out value));
            Assert.Equal("single", value);

            IEnumerable<SystemGroup> list = new[] { new SystemGroup { SysName = "first" }, new SystemGroup { SysName = "last" } };
            // Saving a sequence leaves the agent with the last item's value, "last".
            EntityPersitor.Save(meta, Connection(), list);
            Assert.True(this.agent.Get("1.3.6.1.2.1.1.5.0", out value));
            Assert.Equal("last", value);
        }

        [Fact]
        public void SaveThrowsWhenTheAgentRefuses()
        {
            var meta = ClassMeta.FromType(typeof(SystemDescription));
            // Assert.Throws requires exactly System.Exception when the agent refuses.
            Assert.Throws<Exception>(() => EntityPersitor.Save(meta, Connection(), new SystemDescription { SysDescr = "x" }));
        }
    }
}
