/*
 * Contract for a generator that writes code for one schema item to a text writer, guided by a
 * profile and a configuration.
 */
namespace ValsaVik.Snmp.Persistor.Core.CodeGen
{
    using System.IO;

    using ValsaVik.Snmp.Persistor.Core.Schema;

    public interface ICodeGenerator
    {
        CodeGeneratorTypes Type { get; }

        void Generate(
            ISchemaItem item, ICodeGeneratorProfile profile, TextWriter codeStream, CodeGeneratorConfiuguration config);
    }
}
