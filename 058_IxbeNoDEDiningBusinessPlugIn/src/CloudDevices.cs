/*
 * Plain data holder for a cloud device record with no behaviour: an integer id plus text
 * properties for device id, name, type, note, forbid and cancel status, store service code and
 * name.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper; 
using IxbeNo.DE.Common.BusinessEntity;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    class CloudDevices
    {
        public int FId { get; set; }
        public string FDeviceId { get; set; }
        public string FDeviceName { get; set; }
        public string FDevicType { get; set; }
        public string note { get; set; }
        public string FForbidStatus { get; set; }
        public string FCancelStatus { get; set; }

        public string FStoreServCode { get; set; }
        public string FName { get; set; }
    }
}
