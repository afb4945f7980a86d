// Stand-in for the #SNMP library's MIB types (namespace Lextm.SharpSnmpLib.Mib), which no registry
// here serves: the types that part 003's schema items build on.
namespace Lextm.SharpSnmpLib.Mib
{
    /// <summary>A MIB entity.</summary>
    public interface IEntity
    {
    }

    /// <summary>A construct of a MIB module.</summary>
    public interface IConstruct
    {
    }

    /// <summary>The kind of a MIB definition.</summary>
    public enum DefinitionType
    {
        Scalar,
        Table,
        Entry
    }
}
