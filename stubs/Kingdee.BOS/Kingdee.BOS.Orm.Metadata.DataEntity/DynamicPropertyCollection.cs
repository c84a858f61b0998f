// Stand-in for the host platform: the properties of a DynamicObjectType, found by name
// without regard to case (as the host's database columns are).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    [Serializable]
    public class DynamicPropertyCollection : IEnumerable<DynamicProperty>
    {
        private readonly List<DynamicProperty> list = new List<DynamicProperty>();
        private readonly Dictionary<string, DynamicProperty> byName = new Dictionary<string, DynamicProperty>(StringComparer.OrdinalIgnoreCase);

        public int Count { get { return list.Count; } }

        public DynamicProperty this[int index] { get { return list[index]; } }

        public DynamicProperty this[string name]
        {
            get
            {
                DynamicProperty p;
                return byName.TryGetValue(name ?? string.Empty, out p) ? p : null;
            }
        }

        internal void Add(DynamicProperty p)
        {
            DynamicProperty old;
            if (byName.TryGetValue(p.Name, out old))
            {
                // registered again under the same name: the later registration takes the place
                p.Ordinal = old.Ordinal;
                list[list.IndexOf(old)] = p;
                byName[p.Name] = p;
                return;
            }
            list.Add(p);
            byName[p.Name] = p;
        }

        public bool Contains(string name)
        {
            return name != null && byName.ContainsKey(name);
        }

        public bool ContainsKey(string name)
        {
            return Contains(name);
        }

        public IEnumerator<DynamicProperty> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
