// Stand-in for the host platform: the import bill view, a bill's form without a client, through which
// services make bills (by name, "Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web": the stand-in
// host resolves Kingdee.BOS.Web to this assembly). Initialize opens the host's form view on the open
// parameter's form with the plug-ins it carries (OnInitialize); LoadData gives it a new bill, or the
// bill of the parameter's key.
using System.Collections.Generic;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;

namespace Kingdee.BOS.Web.Import
{
    public class ImportBillView : HostFormView, IDynamicFormViewService
    {
        public new void Initialize(DynamicFormOpenParameter openParameter, object formServiceProvider)
        {
            FormMetadata meta = openParameter.FormMetaData ?? FormMetadataStore.Find(openParameter.FormId);
            Open(openParameter.Context, meta, openParameter, new HostFormModel(openParameter.Context, meta.BusinessInfo));
            foreach (var p in openParameter.GetCustomParameter(FormConst.PlugIns) as List<AbstractDynamicFormPlugIn> ?? new List<AbstractDynamicFormPlugIn>()) AddPlugIn(p);
            foreach (var p in PlugIns) p.OnInitialize(new InitializeEventArgs(openParameter, openParameter.Context));
        }
    }
}
