// Stand-in for the host platform: a text message for the platform's cloud SMS service, and its
// receivers.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.BusinessEntity.CloudPlatform
{
    [Serializable]
    public class CloudSMSInfo
    {
        public string SMSMessage { get; set; }
        public List<PhoneInfo> PhoneInfos { get; set; } = new List<PhoneInfo>();
    }

    [Serializable]
    public class PhoneInfo
    {
        public string Phone { get; set; }
        public long ReceiverUser { get; set; }
        public string ReceiverName { get; set; }
    }
}
