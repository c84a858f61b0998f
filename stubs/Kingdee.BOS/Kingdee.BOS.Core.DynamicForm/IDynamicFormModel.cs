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
        Context Context { get; }
        BusinessInfo BusinessInfo { get; }
        BusinessInfo BillBusinessInfo { get; }
        DynamicObject DataObject { get; set; }
        object GetValue(string key);
        object GetValue(string key, int row);
        void SetValue(string key, object value);
        void SetValue(string key, object value, int row);
        void SetItemValueByID(string key, object id, int row);
        void SetItemValueByNumber(string key, string number, int row);
        int GetEntryRowCount(string entryKey);
        void CreateNewEntryRow(string entryKey);
        void BatchCreateNewEntryRow(string entryKey, int count);
        bool TryGetEntryCurrentRow(string entryKey, out DynamicObject rowData, out int rowIndex);
        bool DataChanged { get; set; }
        void CreateNewEntryRow(Entity entity, int row, DynamicObject rowData);
        void DeleteEntryRow(string entryKey, int row);
        void DeleteEntryData(string entryKey);
        int GetEntryCurrentRowIndex(string entryKey);
        void SetEntryCurrentRowIndex(string entryKey, int row);
        DynamicObjectCollection GetEntityDataObject(Entity entity);
        DynamicObject GetEntityDataObject(Entity entity, int row);
        object GetPKValue();
        string SubSytemId { get; }
        T GetService<T>();
        void BeginIniti();
        void EndIniti();
    }
}
