// Stand-in for the host platform: a form model without a view, over a data object a service
// plug-in hands it (e.g. a bill a conversion is making): new entry rows go into that object, with
// their default values from the provider's IDefaultValueCalculator; values are set as the host's
// form model sets them (Kingdee.BOS.Host.HostFormModel over the same object).
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.App.Core.PlugInProxy
{
    public class DynamicFormModelProxy : AbstractDynamicFormModel
    {
        private FormServiceProvider provider;

        private Context context;

        public override Context Context { get { return context; } }
        public BusinessInfo BusinessInfo { get; private set; }
        public override BusinessInfo BillBusinessInfo { get { return BusinessInfo; } }
        public override DynamicObject DataObject { get; set; }

        /// <summary>A header value of the data object, by field key or property name.</summary>
        public override object GetValue(string key)
        {
            var field = BusinessInfo.GetField(key);
            return DataObject[field == null ? key : field.PropertyName];
        }

        public void SetContext(Context ctx, BusinessInfo info, FormServiceProvider provider)
        {
            context = ctx;
            BusinessInfo = info;
            this.provider = provider;
        }

        /// <summary>The host's model over the current data object.</summary>
        private HostFormModel Model()
        {
            return new HostFormModel(context, BusinessInfo) { DataObject = DataObject };
        }

        /// <summary>Starts initialisation, on a new data object of the form when none was handed in yet.</summary>
        public void BeginIniti()
        {
            if (DataObject == null) DataObject = new DynamicObject(BusinessInfo.GetDynamicObjectType());
        }

        /// <summary>Ends initialisation (the proxy raises no change events either way).</summary>
        public void EndIniti()
        {
        }

        /// <summary>Sets a field's value in the header or in the entry's row.</summary>
        public void SetValue(string key, object value, int row)
        {
            Model().SetValue(key, value, row);
        }

        public int GetEntryRowCount(string entryKey)
        {
            return Model().GetEntryRowCount(entryKey);
        }

        /// <summary>Takes out of every entry the rows whose fields are all empty.</summary>
        public void ClearNoDataRow()
        {
            Model().ClearNoDataRow();
        }

        /// <summary>Appends a new row to the entry.</summary>
        public void CreateNewEntryRow(string entryKey)
        {
            CreateNewEntryRow(BusinessInfo.GetEntity(entryKey), -1);
        }

        /// <summary>Inserts a new row into the entry at the position.</summary>
        public void InsertEntryRow(string entryKey, int row)
        {
            CreateNewEntryRow(BusinessInfo.GetEntity(entryKey), row);
        }

        /// <summary>Inserts a new row of the entry at the position (appended past the end).</summary>
        public override void CreateNewEntryRow(Entity entity, int row)
        {
            var rows = Model().GetEntityDataObject(entity);
            var data = new DynamicObject(entity.DynamicObjectType) { Parent = DataObject };
            var calculator = provider == null ? null : provider.GetService(typeof(IDefaultValueCalculator)) as IDefaultValueCalculator;
            if (calculator != null) calculator.FillDefaultValues(entity, data);
            rows.Insert(row < 0 || row > rows.Count ? rows.Count : row, data);
        }
    }
}
