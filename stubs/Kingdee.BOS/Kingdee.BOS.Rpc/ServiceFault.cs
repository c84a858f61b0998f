// Stand-in for the host platform: the fault a service operation replies with when it fails.
using System;
using System.Runtime.Serialization;

namespace Kingdee.BOS.Rpc
{
    [DataContract]
    public class ServiceFault
    {
    }
}
