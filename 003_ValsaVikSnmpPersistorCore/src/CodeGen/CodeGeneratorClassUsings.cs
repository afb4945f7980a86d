namespace ValsaVik.Snmp.Persistor.Core.CodeGen
{
    using System.Collections.Generic;

    /// <summary>
    ///     Class designed to store Class, with comments namespaces it will use
    /// </summary>
    /// <remarks>
    ///     <para>
    ///     This is a simple class that allows us to store a class name along with
    ///     a list of namespaces it uses.
    ///     </para>
    /// </remarks>
    public class CodeGeneratorClassUsings
    {
        // fq class name
        // list of namespaces
        /// <summary>
        ///     The fully Qualified Name for the class
        /// </summary>
        private string fqClassName;

        /// <summary>
        ///     Namespaces used by the class
        /// </summary>
        private readonly HashSet<string> usings = new HashSet<string>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="CodeGeneratorClassUsings" /> class.
        /// </summary>
        /// <param name="fullyQualifiedClassName">The fully qualified class name.</param>
        public CodeGeneratorClassUsings(string fullyQualifiedClassName)
        {
            this.FqClassName = fullyQualifiedClassName;
        }

        /// <summary>
        ///     Fully Qualified Class Name
        /// </summary>
        public string FqClassName
        {
            get
            {
                return this.fqClassName;
            }

            set
            {
                this.fqClassName = value;
            }
        }

        /// <summary>
        ///     Namespaces used by the class
        /// </summary>
        public HashSet<string> Usings
        {
            get
            {
                return this.usings;
            }
        }
    }
}
