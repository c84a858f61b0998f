// Stand-in for the host platform: raised after the write-back added a target row's amount to a
// source bill's field: the field, the source bill and the link row holding the amount.
using System;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class AfterCommitAmountEventArgs : EventArgs
    {
        public Field SourceCommitField { get; set; }
        public DynamicObject SourceDataObject { get; set; }
        public object WriteBackSourceRow { get; set; }
    }
}
