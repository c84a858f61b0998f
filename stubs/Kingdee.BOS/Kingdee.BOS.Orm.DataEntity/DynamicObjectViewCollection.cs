// Stand-in for the host platform: a list of typed views over DynamicObjects.
using System;
using System.Collections.ObjectModel;

namespace Kingdee.BOS.Orm.DataEntity
{
    [Serializable]
    public class DynamicObjectViewCollection<T> : Collection<T>
    {
        public DynamicObjectViewCollection()
        {
        }

        /// <summary>
        /// Views (made by T's constructor taking the DynamicObject) over the rows of the collection;
        /// views added to or removed from this list add or remove their rows in the collection.
        /// </summary>
        public DynamicObjectViewCollection(DynamicObjectCollection rows)
        {
            if (rows == null) return;
            foreach (DynamicObject row in rows)
            {
                base.InsertItem(Count, (T)Activator.CreateInstance(typeof(T), row));
            }
            Rows = rows;
        }

        /// <summary>The rows behind the views, when made over a collection.</summary>
        public DynamicObjectCollection Rows { get; private set; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (Rows != null) Rows.Insert(index, DataEntityOf(item));
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            if (Rows != null) Rows[index] = DataEntityOf(item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            if (Rows != null) Rows.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            if (Rows != null) Rows.Clear();
        }

        private static DynamicObject DataEntityOf(T item)
        {
            return item == null ? null : (DynamicObject)typeof(T).GetProperty("DataEntity").GetValue(item, null);
        }
    }
}
