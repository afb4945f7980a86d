/*
 * Chooses the code generator for a generator type and a schema item.
 */
namespace ValsaVik.Snmp.Persistor.Core.CodeGen
{
    using ValsaVik.Snmp.Persistor.Core.Schema;

    public interface ICodeGeneratorFactory
    {
        ICodeGenerator Create(CodeGeneratorTypes type, ISchemaItem item);
    }
}
