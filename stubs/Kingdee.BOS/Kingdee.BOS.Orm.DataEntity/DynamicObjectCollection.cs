// Stand-in for the host platform: a list of DynamicObject rows of one item type (a query
// result or an entry of a bill).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Orm.DataEntity
{
    [Serializable]
    public class DynamicObjectCollection : Collection<DynamicObject>
    {
        public DynamicObjectCollection(DynamicObjectType dynamicItemPropertyType, object parent = null)
        {
            DynamicCollectionItemPropertyType = dynamicItemPropertyType ?? new DynamicObjectType();
            Parent = parent;
        }

        public DynamicObjectCollection(DynamicObjectType dynamicItemPropertyType, object parent, IEnumerable<DynamicObject> items)
            : this(dynamicItemPropertyType, parent)
        {
            foreach (DynamicObject o in items) Add(o);
        }

        public DynamicObjectType DynamicCollectionItemPropertyType { get; private set; }
        public object Parent { get; private set; }

        /// <summary>The rows removed from the collection since it was loaded.</summary>
        public List<DynamicObject> DeleteRows { get; private set; } = new List<DynamicObject>();

        /// <summary>A row added without a parent gets the collection's (an entry row: its bill).</summary>
        protected override void InsertItem(int index, DynamicObject item)
        {
            if (item != null && item.Parent == null) item.Parent = Parent;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            DeleteRows.Add(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            DeleteRows.AddRange(this);
            base.ClearItems();
        }

        /// <summary>Puts the rows in the order of their keys (the comparer's, or the keys' own).</summary>
        public void Sort<TKey>(Func<DynamicObject, TKey> keySelector, IComparer<TKey> comparer)
        {
            var sorted = this.OrderBy(keySelector, comparer ?? Comparer<TKey>.Default).ToList();
            Items.Clear();
            foreach (var row in sorted) Items.Add(row);
        }
    }
}
