/*
 * Builds SchemaRepositoryDsTable from hand-made ISchemaItem trees. The tests check that a dotted
 * name splits at its last dot into namespace and name, that an Entry item's children become the
 * columns, that Clone gives an independent column list, and that a Scalar item contributes only
 * its Table-typed children.
 */
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Mib;
using ValsaVik.Snmp.Persistor.Core.Schema;
using Xunit;

namespace ValsaVik.Snmp.Persistor.Core.Tests
{
    public class Item : ISchemaItem
    {
        /// <summary>
        /// params lets tests nest children inline; with none, Children is an empty array.
        /// </summary>
        public Item(DefinitionType type, params ISchemaItem[] children)
        {
            Type = type;
            Children = children;
        }

        public IEnumerable<ISchemaItem> Children { get; set; }
        public string NameSpace { get; set; }
        public ObjectIdentifier Oid { get; set; }
        public ISchemaItem ParentItem { get; set; }
        public DefinitionType Type { get; set; }
    }

    public class SchemaRepositoryDsTableTests
    {
        [Fact]
        public void EntryTakesItsChildrenAsColumns()
        {
            var columns = new[] { new Item(DefinitionType.Scalar, new Item(DefinitionType.Scalar)), new Item(DefinitionType.Scalar) };
            var table = new SchemaRepositoryDsTable("Mibs.Net.ifEntry", new Item(DefinitionType.Entry, columns));

            Assert.Equal("Mibs.Net", table.Namespace);
            Assert.Equal("ifEntry", table.Name);
            Assert.Equal(columns, table.Columns);

            var clone = (SchemaRepositoryDsTable)table.Clone();
            Assert.Equal("ifEntry", clone.Name);
            Assert.Equal(columns, clone.Columns);
            // Clearing the clone's columns leaves the original's two: the lists are separate.
            clone.Columns.Clear();
            Assert.Equal(2, table.Columns.Count);
        }

        [Fact]
        public void ScalarTakesOnlyItsTableChildren()
        {
            var tableChild = new Item(DefinitionType.Table);
            var table = new SchemaRepositoryDsTable("A.sys",
                new Item(DefinitionType.Scalar, new Item(DefinitionType.Scalar), tableChild, new Item(DefinitionType.Entry)));

            // Of three children only the Table-typed one is taken.
            Assert.Same(tableChild, table.Columns.Single());
        }
    }
}
