using ValsaVik.Snmp.EmbeddableNetSnmp.Internal;

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ValsaVik.Snmp.EmbeddableNetSnmp
{
    /// <summary>
    /// Runs the extracted snmpd.exe as a child process: Open starts it and Dispose stops it.
    /// </summary>
    public class EmbeddableSnmpAgent : IDisposable
    {
        private Process process;

        [DllImport("user32.dll")]
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once IdentifierTypo
        private static extern bool ShowWindow(IntPtr wnd, int cmdShow);


        public EmbeddableSnmpAgent()
        {
            ProcessEndTimeout = 3000;
            // By default the binaries, mibs, config and persistent state all go under the temp
            // folder in "embeddednetsnmp".
            ServerPath = Path.Combine(Path.GetTempPath(), "embeddednetsnmp");
            RoCommunity = "public";
            RwCommunity = "private";
        }

        /// <summary>
        /// Gets or set the timeout when waiting for the process  to shutdown
        /// </summary>
        public int ProcessEndTimeout { get; set; }
        /// <summary>
        /// Gets or sets the path to the server
        /// </summary>
        public string ServerPath { get; set; }
        /// <summary>
        /// Gets or sets the read-only community the agent accepts, "public" by default
        /// </summary>
        public string RoCommunity { get; set; }
        /// <summary>
        /// Gets or sets the read-write community the agent accepts, "private" by default; set your own
        /// before Open when others can reach the agent
        /// </summary>
        public string RwCommunity { get; set; }

        /// <summary>
        /// Gets or sets whether the process stderr should be traced to the debugger
        /// </summary>
        public bool TraceStdErr { get; set; }
        /// <summary>
        /// Gets or sets whether the process stdout should be traced to the debugger
        /// </summary>
        public bool TraceStdOut { get; set; }
        
        public static void ExtractMibs(string mibPath)
        {
            AgentExtractor.ExtractMibs(mibPath);
        }

        public void Dispose()
        {
            if (null != this.process)
            {
                try
                {
                    if (!this.process.HasExited)
                    {
                        // 5 (SW_SHOW) restores the window Open hid before asking it to close. If
                        // the close message cannot be sent, the process is killed instead.
                        ShowWindow(this.process.MainWindowHandle, 5);
                        if (!this.process.CloseMainWindow())
                        {
                            this.process.Kill();
                        }

                        // Waits at most ProcessEndTimeout ms. The process is disposed whether or
                        // not it has exited by then.
                        this.process.WaitForExit(this.ProcessEndTimeout); // 3 seconds or so
                    }
                    this.process.Dispose();
                }
                catch (Exception e)
                {
                    // Failures are traced and never rethrown. The field is cleared below, so a
                    // second Dispose does nothing.
                    Trace.TraceWarning($"Got exception when disposing the mongod server process msg = {e.Message}");
                }
                this.process = null;
            }
        }

        public void Open()
        {
            // Stops every process named snmpd on the machine, including ones this instance did not
            // start.
            KillNetSnmpProcesses(this.ProcessEndTimeout);


            var serverPath = this.ExtractServer();

            var configFile = new ConfigFile()
            {
                PersistenceBaseDirectory = this.ServerPath
            };
            configFile.RoCommunities.Add(this.RoCommunity);
            configFile.RwCommunities.Add(this.RwCommunity);

            // Must sit beside the extracted exe, because RenderArguments rebuilds this path from
            // the exe's folder, which is ServerPath.
            configFile.WriteConfig(Path.Combine(this.ServerPath, "snmpd.config"));

            this.process = new Process()
            {
                StartInfo =
                {
                    Arguments = this.RenderArguments(serverPath),
                    UseShellExecute = false,
                    ErrorDialog = false,
                    LoadUserProfile = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = false,
                    RedirectStandardError = true,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = true,
                    FileName = serverPath,
                    WorkingDirectory = Path.GetDirectoryName(serverPath) ?? Environment.CurrentDirectory
                }
            };
            // Handlers are attached before Start. No lines arrive until BeginOutputReadLine and
            // BeginErrorReadLine are called.
            this.process.OutputDataReceived += ProcessOutputDataReceived;
            this.process.ErrorDataReceived += ProcessErrorDataReceived;
            this.process.Start();
            this.process.BeginOutputReadLine();
            this.process.BeginErrorReadLine();

            // Busy-polls until the agent has a main window or has exited. Refresh is needed
            // because Process caches MainWindowHandle.
            while (this.process.MainWindowHandle == IntPtr.Zero && !this.process.HasExited)
            {
                this.process.Refresh();
            }
            // 0 (SW_HIDE) hides the agent's window.
            ShowWindow(this.process.MainWindowHandle, 0);

            // Open returns only after a further second.
            Thread.Sleep(1000);
        }

        private static void KillNetSnmpProcesses(int millisTimeout)
        {
            // Matches by process name without the ".exe" extension.
            var existing = Process.GetProcessesByName("snmpd");

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var snmpd in existing)
            {
                try
                {
                    if (!snmpd.HasExited)
                    {
                        ShowWindow(snmpd.MainWindowHandle, 5);
                        if (!snmpd.CloseMainWindow())
                        {
                            snmpd.Kill();
                        }
                        snmpd.WaitForExit(millisTimeout); // 3 second or so
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceWarning($"Got exception when killing mongod.exe msg = {e.Message}");
                }
                snmpd.Dispose();
            }
        }

        /// <summary>
        /// Extracts the server.
        /// </summary>
        /// <returns>A path to the server</returns>
        private string ExtractServer()
        {
            // always extract the mibs - they are the same for every platform
            var mibPath = Path.Combine(this.ServerPath, "mibs");

            AgentExtractor.ExtractMibs(mibPath);

            return AgentExtractor.ExtractServer(this.ServerPath);
        }


        // ReSharper disable UnusedParameter.Local
        private void ProcessErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // The flag is read for each line, so tracing can be switched while the agent runs.
            if (!this.TraceStdErr)
            {
                return;
            }
            if (!string.IsNullOrEmpty(e.Data))
            {
                Trace.WriteLine($"Err - {e.Data}");
            }
        }

        private void ProcessOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Same per-line check as for stderr. Empty lines, including the final null, are not
            // traced.
            if (!this.TraceStdOut)
            {
                return;
            }
            if (!string.IsNullOrEmpty(e.Data))
            {
                Trace.WriteLine($"Ouput - {e.Data}");
            }
        }

        // ReSharper restore UnusedParameter.Local

        /// <summary>
        /// Renders the arguments used to start the NetSNMP server process
        /// </summary>
        /// <returns>The arguments</returns>
        private string RenderArguments(string serverPath)
        {
            // fix the mibs and config file paths so that they are at the 
            // the same place as the server.
            var parentDir = Path.GetDirectoryName(serverPath);
            // With ServerPath "C:\Temp\embeddednetsnmp" this gives "C:/Temp/embeddednetsnmp/mibs".
            // The config path is built the same way.
            var mibpath = string.IsNullOrEmpty(parentDir) ? "mibs" : Path.Combine(parentDir, "mibs").Replace(Path.DirectorySeparatorChar, '/');
            var config = string.IsNullOrEmpty(parentDir) ? "snmpd.config" : Path.Combine(parentDir, "snmpd.config").Replace(Path.DirectorySeparatorChar, '/');

            // netsnmp seems to be strict about colons. 
            var renderedArgs = string.IsNullOrEmpty(parentDir)
           ? $@"-Mmibs -csnmpd.config"
           : $@"""-M{mibpath}"" ""-c{config}""";

            // Example: "-MC:/Temp/embeddednetsnmp/mibs" "-cC:/Temp/embeddednetsnmp/snmpd.config",
            // with no space after -M or -c, each argument quoted so that a space in a path stays in it.
            return renderedArgs;
        }
    }
}
