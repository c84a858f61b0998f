// Stand-in for the host platform: a form model without a view, over a data object a service
// plug-in hands it (e.g. a bill a conversion is making): new entry rows go into that object, with
// their default values from the provider's IDefaultValueCalculator.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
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

        /// <summary>Starts the model on a new data object of the form (until a caller hands it another).</summary>
        public void BeginIniti()
        {
            DataObject = new DynamicObject(BusinessInfo.GetDynamicObjectType());
        }

        /// <summary>Inserts a new row of the entry at the position (appended past the end).</summary>
        public override void CreateNewEntryRow(Entity entity, int row)
        {
            var rows = (DynamicObjectCollection)DataObject[entity.Key];
            var data = new DynamicObject(entity.DynamicObjectType) { Parent = DataObject };
            var calculator = provider == null ? null : provider.GetService(typeof(IDefaultValueCalculator)) as IDefaultValueCalculator;
            if (calculator != null) calculator.FillDefaultValues(entity, data);
            rows.Insert(row < 0 || row > rows.Count ? rows.Count : row, data);
        }
    }
}
