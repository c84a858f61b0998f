// Stand-in for the host platform: the base of bill form plug-ins: the form events plus the bill's
// own.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;

namespace Kingdee.BOS.Core.Bill.PlugIn
{
    [Serializable]
    public abstract class AbstractBillPlugIn : AbstractDynamicFormPlugIn
    {
        public new IBillView View { get { return base.View as IBillView; } }

        public virtual void OnBillInitialize(BillInitializeEventArgs e) { }
        public virtual void OnGetConvertRule(GetConvertRuleEventArgs e) { }
        public virtual void OnShowConvertOpForm(ShowConvertOpFormEventArgs e) { }
        public virtual void LoadData(LoadDataEventArgs e) { }
        public virtual void AfterLoadData(EventArgs e) { }
        public virtual void CopyData(CopyDataEventArgs e) { }
        public virtual void AfterCopyData(CopyDataEventArgs e) { }
        public virtual void BeforeSave(BeforeSaveEventArgs e) { }
        public virtual void AfterSave(AfterSaveEventArgs e) { }
        public virtual void SaveBillFailed(SaveBillFailedEventArgs e) { }
        public virtual void BeforeSubmit(BeforeSubmitEventArgs e) { }
        public virtual void AfterSubmit(AfterSubmitEventArgs e) { }
        public virtual void BeforeSetStatus(BeforeSetStatusEventArgs e) { }
        public virtual void AfterSetStatus(AfterSetStatusEventArgs e) { }
    }
}
