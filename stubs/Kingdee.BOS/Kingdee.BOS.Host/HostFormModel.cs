// Stand-in for the host platform: the data model of a form the host opened: the header object, its
// entries (collection properties named by entry key; a row's Seq is its place, 1..n), and the values set, in order. A change raises
// ValueChanged. A base data field set by id holds the base data object (Id, Number, Name), a
// multi-select one a row per id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Host
{
    public class HostFormModel : DynamicFormModel, IDynamicFormModel, Kingdee.BOS.Core.Bill.IBillModel, Kingdee.BOS.Core.Report.ISysReportModel, Kingdee.BOS.Core.CommonFilter.ICommonFilterModelService
    {
        private readonly Dictionary<string, int> currentRows = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public HostFormModel(Context ctx, BusinessInfo info)
        {
            context = ctx;
            BusinessInfo = info ?? new BusinessInfo();
            DataObject = new DynamicObject(BusinessInfo.GetDynamicObjectType());
            ValuesSet = new List<string>();
        }

        /// <summary>A model told its form later (a model proxy's SetContext).</summary>
        protected HostFormModel() : this(null, null)
        {
        }

        protected void SetBusinessInfo(BusinessInfo info)
        {
            BusinessInfo = info;
        }

        private readonly Context context;
        public override Context Context { get { return context; } }
        private BusinessInfo businessInfo;

        /// <summary>The form's business info; one put in its place (a plug-in's own) gives the model new data of it.</summary>
        public BusinessInfo BusinessInfo
        {
            get { return businessInfo; }
            set { businessInfo = value; if (DataObject != null) CreateNewData(); }
        }
        public override BusinessInfo BillBusinessInfo { get { return BusinessInfo; } }
        public override DynamicObject DataObject { get; set; }
        public string SubSytemId { get; set; }
        public DynamicFormOpenParameter OpenParameter { get; set; }
        public string CurrGroupId { get; set; }
        /// <summary>The form a filter form's model filters (a filter form's).</summary>
        public string FormId { get; set; }
        /// <summary>The filter of the group chosen in a list's tree.</summary>
        public object TreeViewFilterParameter { get; private set; } = new Kingdee.BOS.Core.List.TreeViewFilterParameter();
        public bool DataChanged { get; set; }

        /// <summary>Puts a bill's saved rows into the model: the header's row by key, and each entry's
        /// rows (the entry table's rows of that header key, by entry key), column by field.</summary>
        public void LoadBill(object pkValue)
        {
            Entity head = BusinessInfo.Entrys[0];
            foreach (Entity entity in BusinessInfo.Entrys)
            {
                bool isHead = entity == head;
                string sql = string.Format("SELECT * FROM {0} WHERE {1} = @pk{2}", entity.TableName, head.EntryPkFieldName, isHead ? string.Empty : " ORDER BY " + entity.EntryPkFieldName);
                foreach (DynamicObject row in DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text, new SqlParam("@pk", KDDbType.String, pkValue.ToString())))
                {
                    DynamicObject target = DataObject;
                    if (!isHead)
                    {
                        CreateNewEntryRow(entity.Key);
                        target = GetEntityDataObject(entity, GetEntryRowCount(entity.Key) - 1);
                    }
                    target[entity.EntryPkFieldName] = Convert.ToInt64(row[entity.EntryPkFieldName]);
                    foreach (Field f in entity.Fields.Where(f => row.DynamicObjectType.Properties.Contains(f.FieldName)))
                    {
                        Put(target, f, f.PropertyName, row[f.FieldName] is DBNull ? null : row[f.FieldName]);
                    }
                    if (isHead) break;
                }
            }
        }

        /// <summary>New, empty data of the business info (its type as it now stands) in place of the data held.</summary>
        public void CreateNewData()
        {
            DataObject = new DynamicObject(BusinessInfo.GetDynamicObjectType());
            currentRows.Clear();
            DataChanged = false;
        }

        /// <summary>The primary key value of the header object.</summary>
        public object GetPKValue()
        {
            return DataObject.PkValue;
        }

        /// <summary>Removes every row of the entry.</summary>
        public void DeleteEntryData(string entryKey)
        {
            GetEntityDataObject(EntityOf(entryKey)).Clear();
        }

        /// <summary>Takes out of every entry the rows whose fields are all empty (null, blank or 0).</summary>
        public void ClearNoDataRow()
        {
            foreach (var entity in BusinessInfo.Entrys.Skip(1))
            {
                var rows = GetEntityDataObject(entity);
                foreach (var r in rows.Where(r => entity.Fields.All(f => IsEmpty(r.DynamicObjectType.Properties.Contains(f.PropertyName) ? r[f.PropertyName] : null))).ToList())
                    rows.Remove(r);
            }
        }

        private static bool IsEmpty(object v)
        {
            return v == null || v is DBNull || (v is string && string.IsNullOrWhiteSpace((string)v))
                || (v is IConvertible && !(v is string) && !(v is bool) && !(v is DateTime) && Convert.ToDecimal(v) == 0m);
        }
        /// <summary>On a report form: the report's description.</summary>
        public Kingdee.BOS.Core.Report.ReportProperty ReportProperty { get; set; } = new Kingdee.BOS.Core.Report.ReportProperty();

        /// <summary>On a report form: the filter the report was built with, its rows and title lines.</summary>
        public Kingdee.BOS.Core.CommonFilter.FilterParameter FilterParameter { get; set; } = new Kingdee.BOS.Core.CommonFilter.FilterParameter();
        public System.Data.DataTable DataSource { get; set; }
        public Kingdee.BOS.Core.Report.ReportTitles ReportTitles { get; set; } = new Kingdee.BOS.Core.Report.ReportTitles();
        public Kingdee.BOS.Core.Report.ReportTitles GetReportTitles() { return ReportTitles; }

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

        public override object GetValue(string key)
        {
            return GetValue(key, -1);
        }

        public override object GetValue(string key, int row)
        {
            string property;
            DynamicObject o = Target(key, row, out property);
            if (o == null || !o.DynamicObjectType.Properties.Contains(property)) return null;
            return o[property];
        }

        public override void SetValue(string key, object value)
        {
            SetValue(key, value, -1);
        }

        public override void SetValue(string key, object value, int row)
        {
            string property;
            DynamicObject o = Target(key, row, out property);
            if (o == null) throw new KDException("Model", string.Format("no row {0} for {1}", row, key));
            string old = Shown(o.DynamicObjectType.Properties.Contains(property) ? o[property] : null);
            object oldValue = o.DynamicObjectType.Properties.Contains(property) ? o[property] : null;
            Field field = FieldOf(key);
            Put(o, field, property, value);
            // A base data field reports the ids it was given, other fields their value as held.
            if (!(field is BaseDataField)) value = o[property];
            ValuesSet.Add(string.Format("{0}{1} = {2}", key, row >= 0 ? "[" + row + "]" : string.Empty, Shown(value)));
            if (old != Shown(value)) DataChanged = true;
            if (ValueChanged != null && initiating == 0 && old != Shown(value)) ValueChanged(key, value, oldValue, row);
        }

        private int initiating;

        public override void BeginIniti()
        {
            initiating++;
        }

        public override void EndIniti()
        {
            if (initiating > 0) initiating--;
        }

        public void SetItemValueByID(string key, object id, int row)
        {
            SetValue(key, id, row);
        }

        public long GetBaseDataID(string key, int row)
        {
            object value = GetValue(key, row);
            var rows = value as DynamicObjectCollection;
            if (rows != null) value = rows.Count == 0 ? null : rows[0][FieldOf(key).PropertyName];
            var o = value as DynamicObject;
            return o == null ? 0 : Convert.ToInt64(o["Id"]);
        }

        /// <summary>Puts a value into a row as the field holds it, raising nothing (as loaded data is put).</summary>
        public void Put(DynamicObject target, Field field, string property, object value)
        {
            var baseData = field as BaseDataField;
            if (field is MulBaseDataField && !(value is DynamicObjectCollection))
            {
                var rows = (DynamicObjectCollection)target[property];
                rows.Clear();
                foreach (object id in Ids(value))
                {
                    var r = new DynamicObject(rows.DynamicCollectionItemPropertyType);
                    r[property] = BaseDataObject(baseData, id);
                    r[property + "_Id"] = ((DynamicObject)r[property])["Id"];
                    rows.Add(r);
                }
                return;
            }
            var declared = target.DynamicObjectType.Properties[property];
            Type type = declared == null ? typeof(object) : Nullable.GetUnderlyingType(declared.PropertyType) ?? declared.PropertyType;
            if (baseData == null && type == typeof(bool) && (value == null || value is string && ((string)value).Length <= 1))
            {
                // A check box: the database's '1' or '0' (nothing: not ticked).
                value = "1".Equals(value);
            }
            else if (baseData == null && value is string && type != typeof(string) && type != typeof(object))
            {
                value = ((string)value).Length == 0 ? null : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            target[property] = baseData == null ? value : BaseDataObject(baseData, value);
            if (baseData != null && target.DynamicObjectType.Properties.Contains(property + "_Id"))
            {
                var chosen = target[property] as DynamicObject;
                // Assistant data (and other base data keyed by text) keeps its id as text.
                target[property + "_Id"] = chosen == null ? 0L : chosen["Id"] is string ? chosen["Id"] : Convert.ToInt64(chosen["Id"]);
            }
        }

        private static IEnumerable<object> Ids(object value)
        {
            if (value == null) return new object[0];
            var text = value as string;
            if (text != null) return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var many = value as IEnumerable;
            return many == null ? new[] { value } : many.Cast<object>();
        }

        /// <summary>A base data field set by number: the id of the lookup table's row whose number it is
        /// (none found: the field is emptied).</summary>
        public void SetItemValueByNumber(string key, string number, int row)
        {
            var field = FieldOf(key) as BaseDataField;
            LookUpObject look = field == null ? null : field.LookUpObject;
            if (look == null || string.IsNullOrEmpty(look.TableName)) throw new KDException("Model", key + " is no base data field with a lookup table");
            string sql = string.Format("SELECT {0} FROM {1} WHERE {2} = @number", look.PkFieldName ?? "FID", look.TableName, look.NumberFieldName);
            DynamicObject found = DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text, new SqlParam("@number", KDDbType.String, number)).FirstOrDefault();
            SetValue(key, found == null ? null : found[0], row);
        }

        /// <summary>The base data object of the id: Id, and Number and Name (and the row's other columns by
        /// their names) from the lookup table's row when the field names one, with the object's entries. An empty id gives null; an
        /// object is kept.</summary>
        private DynamicObject BaseDataObject(BaseDataField field, object id)
        {
            return BaseDataObject(Context, field, id);
        }

        internal static DynamicObject BaseDataObject(Context Context, BaseDataField field, object id)
        {
            if (id is DynamicObject || id == null || id.ToString().Length == 0) return id as DynamicObject;
            long n;
            if (id is string && long.TryParse((string)id, out n)) id = n;
            var o = new DynamicObject(new DynamicObjectType(field.LookUpObjectId));
            o["Id"] = id;
            o["Number"] = null;
            o["Name"] = null;
            LookUpObject look = field.LookUpObject;
            if (look == null || string.IsNullOrEmpty(look.TableName)) return o;
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = @id", look.TableName, look.PkFieldName ?? "FID");
            DynamicObject row = DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text, new SqlParam("@id", KDDbType.String, id.ToString())).FirstOrDefault();
            if (row == null) return o;
            if (row.DynamicObjectType.Properties.Contains(look.NumberFieldName)) o["Number"] = row[look.NumberFieldName];
            if (row.DynamicObjectType.Properties.Contains(look.NameFieldName)) o["Name"] = row[look.NameFieldName];
            foreach (var column in row.DynamicObjectType.Properties.Where(c => !o.DynamicObjectType.Properties.Contains(c.Name))) o[column.Name] = row[column.Name];
            foreach (var sub in look.Entries)
            {
                var rows = DBUtils.ExecuteDynamicObject(Context, sub.Value, null, null, CommandType.Text, new SqlParam("@id", KDDbType.String, id.ToString()));
                var entryRows = new DynamicObjectCollection(rows.DynamicCollectionItemPropertyType, o);
                foreach (DynamicObject r in rows) entryRows.Add(r);
                o[sub.Key] = entryRows;
            }
            return o;
        }

        /// <summary>A value as printed: a base data object by its id, several values comma-separated.</summary>
        public static string Shown(object value)
        {
            var o = value as DynamicObject;
            if (o != null) return o.DynamicObjectType.Properties.Contains("Id") ? Convert.ToString(o["Id"]) : o.DynamicObjectType.Name;
            var rows = value as DynamicObjectCollection;
            if (rows != null) return string.Join(",", rows.Select(r => Shown(r.DynamicObjectType.Properties.Count > 0 ? r[0] : null)));
            if (value is IEnumerable && !(value is string)) return string.Join(",", ((IEnumerable)value).Cast<object>().Select(Shown));
            return Convert.ToString(value);
        }

        private Entity EntityOf(string entryKey)
        {
            Entity e = BusinessInfo.GetEntity(entryKey);
            if (e == null) throw new KDException("Model", "form has no entry " + entryKey);
            return e;
        }

        public override int GetEntryRowCount(string entryKey)
        {
            return GetEntityDataObject(EntityOf(entryKey)).Count;
        }

        public void CreateNewEntryRow(string entryKey)
        {
            Entity e = EntityOf(entryKey);
            var rows = GetEntityDataObject(e);
            var row = new DynamicObject(e.DynamicObjectType) { Parent = DataObject };
            rows.Add(row);
            row["Seq"] = rows.Count;
            currentRows[entryKey] = rows.Count - 1;
        }

        public IOperationResult Save(Kingdee.BOS.Orm.OperateOption option = null)
        {
            return Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Save(Context, BusinessInfo, DataObject, option, "Save");
        }

        /// <summary>Inserts the given row (a new one when null) at the position, which becomes the current row.</summary>
        public override void CreateNewEntryRow(Entity entity, int row)
        {
            CreateNewEntryRow(entity, row, null);
        }

        public void CreateNewEntryRow(Entity entity, int row, DynamicObject rowData)
        {
            var rows = GetEntityDataObject(entity);
            var data = rowData ?? new DynamicObject(entity.DynamicObjectType);
            data.Parent = DataObject;
            int at = row < 0 || row > rows.Count ? rows.Count : row;
            rows.Insert(at, data);
            for (int i = at; i < rows.Count; i++) rows[i]["Seq"] = i + 1;
            currentRows[entity.Key] = at;
        }

        /// <summary>Inserts a new row of a sub entry under the given row of its parent entry.</summary>
        public void CreateNewEntryRow(DynamicObject parentRow, EntryEntity entity, int row)
        {
            var rows = (DynamicObjectCollection)parentRow[entity.Key];
            var data = new DynamicObject(entity.DynamicObjectType) { Parent = parentRow };
            rows.Insert(row < 0 || row > rows.Count ? rows.Count : row, data);
        }

        /// <summary>The field focused in an entry; the host stand-in focuses none.</summary>
        public string GetEntryCurrentFieldKey(string entryKey)
        {
            EntityOf(entryKey);
            return null;
        }

        public void BatchCreateNewEntryRow(string entryKey, int count)
        {
            for (int i = 0; i < count; i++) CreateNewEntryRow(entryKey);
        }

        public override void DeleteEntryRow(string entryKey, int row)
        {
            var rows = GetEntityDataObject(EntityOf(entryKey));
            if (row >= 0 && row < rows.Count) rows.RemoveAt(row);
            for (int i = Math.Max(row, 0); i < rows.Count; i++) rows[i]["Seq"] = i + 1;
        }

        /// <summary>The operation log is the host's log: the entry goes to Kingdee.BOS.Log.Logger.</summary>
        public void WriteLog(Kingdee.BOS.Core.Log.LogObject log)
        {
            Kingdee.BOS.Log.Logger.Info("OperateLog", string.Format("{0} {1}: {2}", log.ObjectTypeId, log.OperateName, log.Description));
        }

        public int GetEntryCurrentRowIndex(string entryKey)
        {
            int r;
            return currentRows.TryGetValue(entryKey, out r) ? r : 0;
        }

        /// <summary>Inserts a new row at the position (after the rows when past the end).</summary>
        public void InsertEntryRow(string entryKey, int row)
        {
            CreateNewEntryRow(EntityOf(entryKey), row, null);
        }

        /// <summary>The entry's current row and its index; false when the entry has no rows.</summary>
        public bool TryGetEntryCurrentRow(string entryKey, out DynamicObject row, out int rowIndex)
        {
            var rows = GetEntityDataObject(EntityOf(entryKey));
            rowIndex = GetEntryCurrentRowIndex(entryKey);
            row = rowIndex >= 0 && rowIndex < rows.Count ? rows[rowIndex] : null;
            return row != null;
        }

        /// <summary>Sets the field's value in the given data row (no DataChanged).</summary>
        public void SetValue(Field field, DynamicObject row, object value)
        {
            Put(row, field, field.PropertyName, value);
            ValuesSet.Add(string.Format("{0}[{1}] = {2}", field.Key, GetEntityDataObject(field.Entity).IndexOf(row), Shown(row[field.PropertyName])));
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
            var entry = entity as EntryEntity;
            return (DynamicObjectCollection)DataObject[entry != null && entry.DynamicProperty != null ? entry.DynamicProperty.Name : entity.Key];
        }

        public DynamicObject GetEntityDataObject(Entity entity, int row)
        {
            var rows = GetEntityDataObject(entity);
            return row >= 0 && row < rows.Count ? rows[row] : null;
        }

        /// <summary>The row's index in its entry (-1 when the entry does not hold it).</summary>
        public int GetRowIndex(Entity entity, DynamicObject row)
        {
            return GetEntityDataObject(entity).IndexOf(row);
        }

        public T GetService<T>()
        {
            if (typeof(T) == typeof(IDBModelService)) return (T)(object)new ModelDBService();
            throw new KDException("Model", "the host stand-in has no model service " + typeof(T).FullName);
        }
    }
}
