// Stand-in for the host platform: what a network control lock is taken for (bill, operation, record).
using System;

namespace Kingdee.BOS.Core.NetworkCtrl
{
    [Serializable]
    public class NetWorkRunTimeParam
    {
        public LocaleValue BillName { get; set; }
        public LocaleValue OperationName { get; set; }
        public string FuncDeatilID { get; set; }
        public string InterID { get; set; }
        public string OperationDesc { get; set; }
    }
}
