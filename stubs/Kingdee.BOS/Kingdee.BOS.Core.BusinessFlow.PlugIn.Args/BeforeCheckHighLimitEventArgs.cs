// Stand-in for the host platform: raised before the write-back checks a source row against its
// upper limit; Cancel skips the check.
using System;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class BeforeCheckHighLimitEventArgs : EventArgs
    {
        public WriteBackRuleElement Rule { get; set; }
        public BusinessInfo SourceBusinessInfo { get; set; }
        public DynamicObject SourceDataObject { get; set; }
        public DynamicObject SourceActiveRow { get; set; }
        public bool Cancel { get; set; }
    }
}
