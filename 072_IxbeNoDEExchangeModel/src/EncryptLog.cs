/*
 * Holds a shop ID, a device code and name, and a login time.
 */
using System;

namespace IxbeNo.DE.Exchange.Model
{
    public class EncryptLog
    {
        public Int32 FshopID;
        public string FDeviceCode;
        public string FDeviceName;
        public DateTime FLoginTime;
    }
}
