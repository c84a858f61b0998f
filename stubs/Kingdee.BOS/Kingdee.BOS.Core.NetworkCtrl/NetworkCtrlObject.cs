// Stand-in for the host platform: a network control object (which form and operation it guards);
// kept in T_BAS_NETWORKCTRLOBJECT by the stand-in's network control service.
using System;

namespace Kingdee.BOS.Core.NetworkCtrl
{
    [Serializable]
    public class NetworkCtrlObject
    {
        public string Id { get; set; }
        public LocaleValue NetCtrlName { get; set; }
        public NetworkCtrlType Type { get; set; }
        public string NetCtrlNumber { get; set; }
        public string OperationId { get; set; }
        public LocaleValue Description { get; set; }
        public bool IsDefault { get; set; }
        public bool Start { get; set; }
        public string MetaObjectId { get; set; }
    }
}
