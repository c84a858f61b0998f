// Stand-in for the host platform: one line of an operation's result.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    [Serializable]
    public class OperateResult
    {
        public string Name { get; set; }
        public object PKValue { get; set; }
        public bool SuccessStatus { get; set; }
        public string Message { get; set; }
        public int RowIndex { get; set; }
        /// <summary>The bill's place among those operated on (from 0).</summary>
        public int DataEntityIndex { get; set; }
        public MessageType MessageType { get; set; }
            public string Number { get; set; }
    }
}
