namespace ValsaVik.Snmp.Persistor.Core.CodeGen
{
    /// <summary>
    ///     The code generator type enum
    /// </summary>
    public enum CodeGeneratorTypes
    {
        /// <summary>
        ///     Unknown, or not supported (calls should handle this gracefully)
        /// </summary>
        Unknown, 

        /// <summary>
        ///     The scalar code generator
        /// </summary>
        Scalar, 

        /// <summary>
        ///     The table code gen type
        /// </summary>
        Table, 

        /// <summary>
        ///     The columnar code gen type
        /// </summary>
        Columnar
    }
}
