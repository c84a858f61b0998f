// Stand-in for the host platform: marks a service contract whose errors the host's RPC layer turns
// into ServiceFault replies.
using System;

namespace Kingdee.BOS.Rpc
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false)]
    public class RpcServiceErrorAttribute : Attribute
    {
    }
}
