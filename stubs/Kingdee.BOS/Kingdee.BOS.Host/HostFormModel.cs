// Stand-in for the host platform: the data model of a form the host opened: the header object, its
// entries (collection properties named by entry key), and the values set, in order. A change raises
// ValueChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Host
{
    public class HostFormModel : IDynamicFormModel
    {
        private readonly Dictionary<string, int> currentRows = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public HostFormModel(Context ctx, BusinessInfo info)
        {
            Context = ctx;
            BusinessInfo = info ?? new BusinessInfo();
            DataObject = new DynamicObject(BusinessInfo.GetDynamicObjectType());
            ValuesSet = new List<string>();
        }

        public Context Context { get; private set; }
        public BusinessInfo BusinessInfo { get; private set; }
        public BusinessInfo BillBusinessInfo { get { return BusinessInfo; } }
        public DynamicObject DataObject { get; set; }
        public string SubSytemId { get; set; }

        /// <summary>Each value set, as "key[row] = value".</summary>
        public List<string> ValuesSet { get; private set; }

        /// <summary>Raised after a value changed: key, new value, old value, row.</summary>
        public event Action<string, object, object, int> ValueChanged;

        private Field FieldOf(string key)
        {
            return BusinessInfo.GetField(key);
        }

        private bool InEntry(Field f)
        {
            return f != null && f.Entity != null && BusinessInfo.Entrys.IndexOf(f.Entity) > 0;
        }

        private DynamicObject Target(string key, int row, out string property)
        {
            Field f = FieldOf(key);
            property = f == null ? key : f.PropertyName;
            if (!InEntry(f)) return DataObject;
            if (row < 0) row = GetEntryCurrentRowIndex(f.Entity.Key);
            var rows = GetEntityDataObject(f.Entity);
            return row >= 0 && row < rows.Count ? rows[row] : null;
        }

        public object GetValue(string key)
        {
            return GetValue(key, -1);
        }

        public object GetValue(string key, int row)
        {
            string property;
            DynamicObject o = Target(key, row, out property);
            if (o == null || !o.DynamicObjectType.Properties.Contains(property)) return null;
            return o[property];
        }

        public void SetValue(string key, object value)
        {
            SetValue(key, value, -1);
        }

        public void SetValue(string key, object value, int row)
        {
            string property;
            DynamicObject o = Target(key, row, out property);
            if (o == null) throw new KDException("Model", string.Format("no row {0} for {1}", row, key));
            object old = o.DynamicObjectType.Properties.Contains(property) ? o[property] : null;
            o[property] = value;
            ValuesSet.Add(string.Format("{0}{1} = {2}", key, row >= 0 ? "[" + row + "]" : string.Empty, value));
            if (ValueChanged != null && !Equals(old, value)) ValueChanged(key, value, old, row);
        }

        public void SetItemValueByID(string key, object id, int row)
        {
            SetValue(key, id, row);
        }

        private Entity EntityOf(string entryKey)
        {
            Entity e = BusinessInfo.GetEntity(entryKey);
            if (e == null) throw new KDException("Model", "form has no entry " + entryKey);
            return e;
        }

        public int GetEntryRowCount(string entryKey)
        {
            return GetEntityDataObject(EntityOf(entryKey)).Count;
        }

        public void CreateNewEntryRow(string entryKey)
        {
            Entity e = EntityOf(entryKey);
            var rows = GetEntityDataObject(e);
            var row = new DynamicObject(e.DynamicObjectType) { Parent = DataObject };
            rows.Add(row);
            currentRows[entryKey] = rows.Count - 1;
        }

        /// <summary>Inserts the given row (a new one when null) at the position, which becomes the current row.</summary>
        public void CreateNewEntryRow(Entity entity, int row, DynamicObject rowData)
        {
            var rows = GetEntityDataObject(entity);
            var data = rowData ?? new DynamicObject(entity.DynamicObjectType);
            data.Parent = DataObject;
            int at = row < 0 || row > rows.Count ? rows.Count : row;
            rows.Insert(at, data);
            currentRows[entity.Key] = at;
        }

        public void DeleteEntryRow(string entryKey, int row)
        {
            var rows = GetEntityDataObject(EntityOf(entryKey));
            if (row >= 0 && row < rows.Count) rows.RemoveAt(row);
        }

        public int GetEntryCurrentRowIndex(string entryKey)
        {
            int r;
            return currentRows.TryGetValue(entryKey, out r) ? r : 0;
        }

        public void SetEntryCurrentRowIndex(string entryKey, int row)
        {
            currentRows[entryKey] = row;
        }

        public DynamicObjectCollection GetEntityDataObject(Entity entity)
        {
            if (BusinessInfo.Entrys.IndexOf(entity) <= 0)
            {
                var single = new DynamicObjectCollection(DataObject.DynamicObjectType);
                single.Add(DataObject);
                return single;
            }
            return (DynamicObjectCollection)DataObject[entity.Key];
        }

        public DynamicObject GetEntityDataObject(Entity entity, int row)
        {
            var rows = GetEntityDataObject(entity);
            return row >= 0 && row < rows.Count ? rows[row] : null;
        }

        public T GetService<T>()
        {
            if (typeof(T) == typeof(IDBModelService)) return (T)(object)new ModelDBService();
            throw new KDException("Model", "the host stand-in has no model service " + typeof(T).FullName);
        }
    }
}
