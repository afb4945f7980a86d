using SharpCompress.Archives;

using SharpCompress.Common;

using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ValsaVik.Snmp.EmbeddableNetSnmp.Internal
{
    // ReSharper disable TooManyChainedReferences
    /// <summary>
    /// Unpacks an assembly resource that contains a 7zipped exe
    /// and extracts that to a file path
    /// </summary>
    internal sealed class AgentExtractor
    {
        /// <summary>
        /// Extracts the mibs from the embedded file into a directory
        /// </summary>
        /// <param name="toMibPath">Directory to extract to</param>
        internal static  void ExtractMibs(string toMibPath)
        {
            // The resource name is the namespace plus ".mibs.7z", so the archive must stay
            // embedded under this namespace.
            using (var sourceStream = typeof(AgentExtractor)
                .Assembly
                .GetManifestResourceStream($"{typeof (AgentExtractor).Namespace}.mibs.7z"))
            {
                using (var archive = ArchiveFactory.Open(sourceStream))
                {
                    // SharpCompress writes only into a directory that exists.
                    Directory.CreateDirectory(toMibPath);
                    foreach (var entry in archive.Entries.Where(entry => !entry.IsDirectory))
                    {
                        // Overwrite replaces files left by an earlier run. ExtractFullPath keeps
                        // the archive's folder layout below toMibPath.
                        entry.WriteToDirectory(toMibPath, new ExtractionOptions { Overwrite = true, ExtractFullPath = true });
                    }
                }
            }
        }

        /// <summary>
        /// Extracts the embedded server to file path into the correct bit version (x86, x64) 
        /// </summary>
        /// <param name="toBinPath">Directory to write the exe to</param>
        /// <returns>Fully qualified path of SNMPD.exe</returns>
        internal static string ExtractServer(string toBinPath)
        {
            // Chooses by the operating system, not the host process, so a 32-bit host on 64-bit
            // Windows still gets the x64 agent.
            var isWin64 = Environment.Is64BitOperatingSystem;
            var qualifier = isWin64 ? "x64" : "x86";
            
            using (var sourceStream = typeof(AgentExtractor)
                .Assembly
                .GetManifestResourceStream($"{typeof (AgentExtractor).Namespace}.{qualifier}.7z"))
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                using (var archive = ArchiveFactory.Open(sourceStream))
                {
                    Directory.CreateDirectory(toBinPath);
                    foreach (var entry in archive.Entries.Where(entry => !entry.IsDirectory))
                    {
                        // Only file entries are written, into toBinPath with their archive folders
                        // kept.
                        entry.WriteToDirectory(toBinPath, new ExtractionOptions { Overwrite = true, ExtractFullPath = true });
                    }
                }
            }

            // Assumes snmpd.exe sits at the archive root. The file's existence is not checked.
            return Path.Combine(toBinPath, "snmpd.exe");
        }
    }
}
