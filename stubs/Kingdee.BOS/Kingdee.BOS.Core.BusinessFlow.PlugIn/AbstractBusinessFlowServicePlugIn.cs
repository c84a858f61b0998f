// Stand-in for the host platform: the base of business flow (write-back) service plug-ins. The
// host makes one for a flow's write-back rule and raises these events, in this order, while it
// writes a target bill's amounts back to its source rows. Each does nothing here.
using Kingdee.BOS.Core.BusinessFlow.PlugIn.Args;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn
{
    public abstract class AbstractBusinessFlowServicePlugIn
    {
        public Context Context { get; set; }
        /// <summary>The operation writing back (Save, Audit, Delete ...).</summary>
        public string OperationNumber { get; set; }

        public virtual void BeforeTrackBusinessFlow(BeforeTrackBusinessFlowEventArgs e) { }
        public virtual void BeforeCreateArticulationRow(BeforeCreateArticulationRowEventArgs e) { }
        public virtual void BeforeWriteBack(BeforeWriteBackEventArgs e) { }
        public virtual void AfterCustomReadFields(AfterCustomReadFieldsEventArgs e) { }
        public virtual void AfterCommitAmount(AfterCommitAmountEventArgs e) { }
        public virtual void BeforeCloseRow(BeforeCloseRowEventArgs e) { }
        public virtual void AfterCloseRow(AfterCloseRowEventArgs e) { }
        public virtual void BeforeCheckHighLimit(BeforeCheckHighLimitEventArgs e) { }
        public virtual void AfterCheckHighLimit(AfterCheckHighLimitEventArgs e) { }
        public virtual void BeforeSaveWriteBackData(BeforeSaveWriteBackDataEventArgs e) { }
        public virtual void AfterSaveWriteBackData(AfterSaveWriteBackDataEventArgs e) { }
        public virtual void FinishWriteBack(FinishWriteBackEventArgs e) { }
    }
}
