// Stand-in for the host platform: marks a service contract whose errors the host's service layer
// passes back as a ServiceFault; here a marker only.
using System;

namespace Kingdee.BOS.Rpc
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class RpcServiceErrorAttribute : Attribute
    {
    }
}
