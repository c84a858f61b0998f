// Stand-in for the host platform: the data model behind a form: the header object and its entries.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IDynamicFormModel
    {
        /// <summary>The filter of the group chosen in a list's tree.</summary>
        object TreeViewFilterParameter { get; }
        /// <summary>The filter chosen for the form (a list: its columns, ColumnInfo).</summary>
        Kingdee.BOS.Core.CommonFilter.FilterParameter FilterParameter { get; }
        Context Context { get; }
        BusinessInfo BusinessInfo { get; }
        BusinessInfo BillBusinessInfo { get; }
        DynamicObject DataObject { get; set; }
        object GetValue(string key);
        object GetValue(string key, int row);
        void SetValue(string key, object value);
        void SetValue(string key, object value, int row);
        /// <summary>Sets a base data field to the object of the number.</summary>
        void SetItemValueByNumber(string key, string number, int row);
        void SetItemValueByID(string key, object id, int row);
        /// <summary>Values set between BeginIniti and EndIniti raise no DataChanged.</summary>
        /// <summary>New, empty data of the form's business info in place of the data held.</summary>
        void CreateNewData();
        void BeginIniti();
        void EndIniti();
        /// <summary>The id of a base data field's object (of its first row when several); 0 when empty.</summary>
        long GetBaseDataID(string key, int row);
        int GetEntryRowCount(string entryKey);
        void CreateNewEntryRow(string entryKey);
        void CreateNewEntryRow(Entity entity, int row, DynamicObject rowData);
        void CreateNewEntryRow(Entity entity, int row);
        void CreateNewEntryRow(DynamicObject parentRow, EntryEntity entity, int row);
        void DeleteEntryRow(string entryKey, int row);
        void DeleteEntryData(string entryKey);
        /// <summary>Takes the rows without data out of the entries.</summary>
        void ClearNoDataRow();
        string GetEntryCurrentFieldKey(string entryKey);
        void BatchCreateNewEntryRow(string entryKey, int count);
        int GetEntryCurrentRowIndex(string entryKey);
        void SetEntryCurrentRowIndex(string entryKey, int row);
        bool TryGetEntryCurrentRow(string entryKey, out DynamicObject row, out int rowIndex);
        void SetValue(Kingdee.BOS.Core.Metadata.FieldElement.Field field, DynamicObject row, object value);
        void InsertEntryRow(string entryKey, int row);
        DynamicObjectCollection GetEntityDataObject(Entity entity);
        DynamicObject GetEntityDataObject(Entity entity, int row);
        int GetRowIndex(Entity entity, DynamicObject row);
        string SubSytemId { get; }
        DynamicFormOpenParameter OpenParameter { get; }
        /// <summary>The id of the group tree element the list is grouped by.</summary>
        string CurrGroupId { get; set; }
        /// <summary>Whether the data was changed since it was loaded or saved.</summary>
        bool DataChanged { get; set; }
        object GetPKValue();
        /// <summary>Saves the form's data (the Save operation without its plug-ins' events).</summary>
        IOperationResult Save(Kingdee.BOS.Orm.OperateOption option = null);
        /// <summary>Writes an entry to the operation log.</summary>
        void WriteLog(Kingdee.BOS.Core.Log.LogObject log);
        T GetService<T>();
    }
}
