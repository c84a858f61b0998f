// Stand-in for the host platform: raised when a conversion rule is chosen.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    /// <summary>
    /// Carries the two form ids given at construction; SelectedRows stays null until set.
    /// </summary>
    public class GetConvertRuleEventArgs : EventArgs
    {
        public GetConvertRuleEventArgs(string sourceFormId, string targetFormId)
        {
            SourceFormId = sourceFormId;
            TargetFormId = targetFormId;
        }

        public string SourceFormId { get; set; }
        public string TargetFormId { get; set; }
        public ListSelectedRow[] SelectedRows { get; set; }
    }
}
