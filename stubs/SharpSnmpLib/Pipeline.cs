// Stand-in for the #SNMP library's agent engine (namespace Lextm.SharpSnmpLib.Pipeline), which no
// registry here serves: only the object store that an agent answers gets from.
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>An object of the store that may answer a get for an object id.</summary>
    public interface ISnmpObject
    {
        /// <summary>The scalar for the object id, or null when this object holds none.</summary>
        ScalarObject MatchGet(ObjectIdentifier id);
    }

    public abstract class ScalarObject : ISnmpObject
    {
        protected ScalarObject(ObjectIdentifier id)
        {
            this.Id = id;
        }

        public ObjectIdentifier Id { get; private set; }

        public abstract ISnmpData Data { get; }

        public ScalarObject MatchGet(ObjectIdentifier id)
        {
            return this.Id.Equals(id) ? this : null;
        }
    }

    public abstract class TableObject : ISnmpObject
    {
        /// <summary>The table's column objects; null when it has none.</summary>
        protected abstract IEnumerable<ScalarObject> Objects { get; }

        public ScalarObject MatchGet(ObjectIdentifier id)
        {
            var objects = this.Objects;
            return null == objects ? null : objects.FirstOrDefault(obj => null != obj.MatchGet(id));
        }
    }

    public sealed class ObjectStore
    {
        private readonly List<ISnmpObject> objects = new List<ISnmpObject>();

        public void Add(ISnmpObject obj)
        {
            this.objects.Add(obj);
        }

        public ScalarObject GetObject(ObjectIdentifier id)
        {
            return this.objects.Select(obj => obj.MatchGet(id)).FirstOrDefault(found => null != found);
        }
    }
}
