// Stand-in for the host platform: the operation being run, by its code and id.
using System;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class FormOperation
    {
        public string Operation { get; set; }
        public string OperationId { get; set; }
        public string OperationName { get; set; }
        public string Id { get; set; }
    }
}
