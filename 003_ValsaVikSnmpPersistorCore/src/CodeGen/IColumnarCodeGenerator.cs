/*
 * Column generator that receives the column item together with its entry and table, so its output
 * can depend on the row structure.
 */
namespace ValsaVik.Snmp.Persistor.Core.CodeGen
{
    using System.IO;

    using ValsaVik.Snmp.Persistor.Core.Schema;

    public interface IColumnarCodeGenerator : ICodeGenerator
    {
        void Generate(
            ISchemaItem item, 
            ISchemaItem entry, 
            ISchemaItem table, 
            ICodeGeneratorProfile profile, 
            TextWriter codeStream, 
            CodeGeneratorConfiuguration config);
    }
}
