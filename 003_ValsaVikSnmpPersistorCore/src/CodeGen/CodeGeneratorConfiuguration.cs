namespace ValsaVik.Snmp.Persistor.Core.CodeGen
{
    /// <summary>
    ///     The settings handed to a code generator's Generate.
    /// </summary>
    public class CodeGeneratorConfiuguration
    {
    }
}
