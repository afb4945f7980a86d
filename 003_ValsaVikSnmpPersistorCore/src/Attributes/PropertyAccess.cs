namespace ValsaVik.Snmp.Persistor.Core.Attributes
{

    /// <summary>
    ///     The Property Access type
    /// </summary>
    public enum PropertyAccess
    {
        /// <summary>
        ///     This property is not accesible
        /// </summary>
        NoAccess = 0,

        /// <summary>
        ///     This property is Read Only
        /// </summary>
        ReadOnly = 1,

        /// <summary>
        ///     This property is Read/write
        /// </summary>
        ReadWrite = 2,

        /// <summary>
        ///     This property is write Only
        /// </summary>
        WriteOnly = 3
    }
}
