/*
 * Naming and structure policy that code generators consult. It supplies the generator factory and
 * derives class, namespace, property, field and type names for schema items. It also decides
 * whether a property is automatic, and whether a column is an index or a foreign key within its
 * entry and table.
 */
namespace ValsaVik.Snmp.Persistor.Core.CodeGen
{
    using ValsaVik.Snmp.Persistor.Core.Schema;

    public interface ICodeGeneratorProfile
    {
        ICodeGeneratorFactory CodeGeneratorFactory { get; }

        string GenerateClassName(ISchemaItem item, ICodeGenerator codeGenerator);

        string GenerateFieldName(ISchemaItem item);

        string GenerateNamespace(ISchemaItem item, ICodeGenerator codeGenerator);

        string GeneratePropertyName(ISchemaItem item, ICodeGenerator codeGenerator);

        string GeneratePropertyTypeName(ISchemaItem item, ICodeGenerator codeGenerator);

        bool IsAutoProperty(ISchemaItem item, ICodeGenerator codeGenerator);

        bool IsForeignKey(
            ISchemaItem item, ISchemaItem entry, ISchemaItem table, ICodeGenerator codeGenerator);

        bool IsIndexColumn(
            ISchemaItem item, ISchemaItem entry, ISchemaItem table, ICodeGenerator codeGenerator);
    }
}
