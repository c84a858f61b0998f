// Stand-in for the host platform: the fault a service hands back to its caller, named in the
// contracts' FaultContract attributes.
using System.Runtime.Serialization;

namespace Kingdee.BOS.Rpc
{
    [DataContract]
    public class ServiceFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
