// Stand-in for the host platform: a form model without a view, over a data object a service
// plug-in hands it (e.g. a bill a conversion is making): the host's form model (HostFormModel) over
// that object; new entry rows get their default values from the provider's IDefaultValueCalculator.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.App.Core.PlugInProxy
{
    public class DynamicFormModelProxy : HostFormModel
    {
        private FormServiceProvider provider;

        private Context context;

        public override Context Context { get { return context; } }

        public void SetContext(Context ctx, BusinessInfo info, FormServiceProvider provider)
        {
            context = ctx;
            SetBusinessInfo(info);
            this.provider = provider;
            DataObject = null;
        }

        /// <summary>Starts initialisation, on a new data object of the form when none was handed in yet.</summary>
        public override void BeginIniti()
        {
            base.BeginIniti();
            if (DataObject == null) DataObject = new DynamicObject(BusinessInfo.GetDynamicObjectType());
        }

        /// <summary>Appends a new row to the entry.</summary>
        public new void CreateNewEntryRow(string entryKey)
        {
            CreateNewEntryRow(BusinessInfo.GetEntity(entryKey), -1);
        }

        /// <summary>Inserts a new row into the entry at the position.</summary>
        public new void InsertEntryRow(string entryKey, int row)
        {
            CreateNewEntryRow(BusinessInfo.GetEntity(entryKey), row);
        }

        /// <summary>Inserts a new row of the entry at the position (appended past the end).</summary>
        public override void CreateNewEntryRow(Entity entity, int row)
        {
            var data = new DynamicObject(entity.DynamicObjectType);
            var calculator = provider == null ? null : provider.GetService(typeof(IDefaultValueCalculator)) as IDefaultValueCalculator;
            if (calculator != null) calculator.FillDefaultValues(entity, data);
            CreateNewEntryRow(entity, row, data);
        }
    }
}
