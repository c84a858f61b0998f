/*
 * Plain data shapes for the JSON reply of the cloud license query. Apiresult carries an error
 * code, a message and a Datainfo payload, and Datainfo's group_data array holds one group_datainfo
 * entry per licensed group. getCloudPlatformOrder fills Apiresult through GetJson and reads these
 * fields by name, so the property names must match the reply's keys.
 */
using System.Security.Cryptography;
using Kingdee.BOS;
using Kingdee.BOS.KDHttpUtility;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using System.Security.Cryptography.X509Certificates;
using RestSharp;

namespace IxbeNo.DE.Core
{
    public class Apiresult
    {
        /// <summary>
        /// Nullable, so a reply without errcode leaves this null; null is neither 11020 nor 0, so
        /// getCloudPlatformOrder treats it as a failed reply.
        /// </summary>
        public int? errcode { get; set; }
        public string description { get; set; }
        public Datainfo data { get; set; }

    }
    public class Datainfo
    {
        public string sn { get; set; }
        public string product_sales_code { get; set; }
        public string license_type_name { get; set; }
        public string version { get; set; }
        public string license_method { get; set; }
        public string license_nature { get; set; }
        public string end_time { get; set; }
        /// <summary>
        /// When this contains "cy", getCloudPlatformOrder uses it as the version instead of
        /// fversion; a null value here throws inside that method's try block.
        /// </summary>
        public string flicensename { get; set; }
        public string fversion { get; set; }
        public group_datainfo[] group_data { get; set; }
    }

    public class group_datainfo
    {
        public string group_name { get; set; }
        /// <summary>
        /// Compared with a local GROUPCODE, and group_num is then parsed with int.Parse, so it must
        /// hold plain integer text.
        /// </summary>
        public string icm_gnum { get; set; }
        public string group_num { get; set; }
        public string expiration_date { get; set; }
    }
}
