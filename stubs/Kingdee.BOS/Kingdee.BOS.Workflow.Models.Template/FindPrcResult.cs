// Stand-in for the host platform: the workflow template found for one bill.
using System;
using Kingdee.BOS.Workflow.Models.EnumStatus;

namespace Kingdee.BOS.Workflow.Models.Template
{
    [Serializable]
    public class FindPrcResult
    {
        public object KeyValue { get; set; }
        public TemplateResultType Result { get; set; }
    }
}
