// Stand-in for the host platform's web layer: the import bill view, a bill view with no page that a service or
// plug-in makes by its class name to fill a bill in code. It is the host stand-in's form view, opened by Initialize
// from the open parameter: the form's metadata, the plug-ins the caller put on it (FormConst.PlugIns), OnInitialize,
// then its data: the bill of PkValue, or new data (CreateNewData, AfterCreateNewData).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;

namespace Kingdee.BOS.Web.Import
{
    public class ImportBillView : HostFormView
    {
        public override void Initialize(DynamicFormOpenParameter openParameter, object formServiceProvider)
        {
            Context ctx = openParameter.Context;
            var model = new HostFormModel(ctx, openParameter.FormMetaData.BusinessInfo);
            Open(ctx, openParameter.FormMetaData, openParameter, model);
            foreach (var p in openParameter.GetCustomParameter(FormConst.PlugIns) as List<AbstractDynamicFormPlugIn> ?? new List<AbstractDynamicFormPlugIn>()) AddPlugIn(p);
            foreach (var p in PlugIns) p.OnInitialize(new InitializeEventArgs(openParameter, ctx));
            if (openParameter.PkValue != null)
            {
                model.LoadBill(openParameter.PkValue);
                return;
            }
            var create = new BizDataEventArgs { BizDataObject = model.DataObject };
            foreach (var p in PlugIns) p.CreateNewData(create);
            if (create.BizDataObject != null) model.DataObject = create.BizDataObject;
            foreach (var p in PlugIns) p.AfterCreateNewData(EventArgs.Empty);
        }
    }
}
