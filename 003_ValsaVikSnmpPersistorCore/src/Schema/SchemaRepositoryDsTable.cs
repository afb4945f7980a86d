/*
 * Builds a table description from an MIB schema item, splitting a dotted fully qualified name into
 * namespace and name and collecting columns. An entry contributes all of its children, a scalar
 * contributes only children of Table type, and any other item type yields no columns. A protected
 * parameterless constructor yields "Empty" placeholders, which back the shared EmptyTable. Clone
 * copies the column references into a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Mib;

namespace ValsaVik.Snmp.Persistor.Core.Schema
{
    public class SchemaRepositoryDsTable : ICloneable
    {
        protected IList<ISchemaItem> MyColumns = new List<ISchemaItem>();
        private string _name;
        private string _namespace;
        public virtual IList<ISchemaItem> Columns
        {
            get { return MyColumns; }
        }
        /// <summary>
        /// A single shared placeholder instance whose Name and Namespace are both "Empty" and which
        /// has no columns.
        /// </summary>
        internal static readonly SchemaRepositoryDsTable EmptyTable = new SchemaRepositoryDsTable();
        public string Name
        {
            get { return _name; }
            protected set { _name = value; }
        }
        public string Namespace
        {
            get { return _namespace; }
            protected set { _namespace = value; }
        }

        public SchemaRepositoryDsTable(string fqName, ISchemaItem item)
        {
            // "IF-MIB.ifTable.ifEntry" gives Namespace "IF-MIB.ifTable" and Name "ifEntry"; a name
            // without a dot gives pos -1, and Substring(0, -1) throws ArgumentOutOfRangeException.
            var pos = fqName.LastIndexOf('.');
            Namespace = fqName.Substring(0, pos);
            Name = fqName.Substring(pos + 1);
            // For an entry, the columns are its children.
            if (item.Type == DefinitionType.Entry)
            {
                foreach (var column in item.Children)
                {
                    MyColumns.Add(column);
                }
            }
            if (item.Type == DefinitionType.Scalar)
            {
                foreach (var child in item.Children)
                {
                    if (child.Type == DefinitionType.Table)
                    {
                        MyColumns.Add(child);
                    }
                }
            }
        }
        protected SchemaRepositoryDsTable()
        {
            Name = "Empty";
            Namespace = "Empty";
        }

        #region ICloneable Members
        /// <summary>
        /// Always returns a plain SchemaRepositoryDsTable, even for a subclass, and reads MyColumns
        /// directly rather than the virtual Columns; the list is new but the ISchemaItem objects
        /// are shared.
        /// </summary>
        public object Clone()
        {
            var answer = new SchemaRepositoryDsTable();
            foreach (var column in MyColumns)
            {
                answer.MyColumns.Add(column);
            }
            answer.Name = Name;
            answer.Namespace = Namespace;
            return answer;
        }
        #endregion
    }
}
