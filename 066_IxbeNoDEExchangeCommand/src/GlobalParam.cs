/*
 * Loads process-wide settings from the application's appSettings once, in the static constructor,
 * and exposes them as read-only properties beside fixed row-count bounds and a certificate file
 * name. Each setting falls back to a default when its key is missing or its value does not parse.
 */
using System;
using System.Configuration;

namespace IxbeNo.DE.Exchange.Command
{
    public static class GlobalParam
    {
        public static readonly int MinRowCount = 1000;
        public static readonly int MaxRowCount = 4000;
        public static readonly string X509CAFileName = "x509loginauth.pfx";

        private static bool dbConnetionType = false;
        private static bool recordExLog = false;
        public static int maxMQWaitProcessNumber = 100;

        static GlobalParam()
        {
            try
            {
                // A missing key becomes "false"; an unparsable value also ends as false, because
                // bool.TryParse writes false to the out field when it fails.
                string tmpType = ConfigurationManager.AppSettings["dbConnetionType"] == null ? "false" : ConfigurationManager.AppSettings["dbConnetionType"].ToString();
                bool.TryParse(tmpType, out dbConnetionType);


                string tmpMaxMQWaitProcessNumber = ConfigurationManager.AppSettings["MaxMQWaitProcessNumber"] == null ? "100" : ConfigurationManager.AppSettings["MaxMQWaitProcessNumber"].ToString();
                // TryParse sets the field to 0 when parsing fails, e.g. for "abc", so the default
                // of 100 has to be restored here.
                if (!int.TryParse(tmpMaxMQWaitProcessNumber, out maxMQWaitProcessNumber))
                {
                    maxMQWaitProcessNumber = 100;
                }

                string tmpRecordExLog = ConfigurationManager.AppSettings["RecordExLog"] == null ? "false" : ConfigurationManager.AppSettings["RecordExLog"].ToString();
                if (!bool.TryParse(tmpRecordExLog, out recordExLog))
                {
                    recordExLog = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static bool DBConnetionType
        {
            get { return dbConnetionType; }
        }

        public static bool RecordExLog
        {
            get { return recordExLog; }
        }

        public static int MaxMQWaitProcessNumber
        {
            get { return maxMQWaitProcessNumber; }
        }
    }
}
