// Stand-in for the host platform: the outcome of taking a network control lock.
using System;

namespace Kingdee.BOS.Core.NetworkCtrl
{
    [Serializable]
    public class NetworkCtrlResult
    {
        public bool StartSuccess { get; set; }
        public string RecordId { get; set; }
        /// <summary>The id of the business object locked.</summary>
        public string InterID { get; set; }
        public string Message { get; set; }
    }
}
