using System.Collections.Generic;

namespace IxbeNo.DE.Core
{
    /// <summary>
    /// API接口类
    /// </summary>
    [System.ComponentModel.Description("API接口类")]
    public class ApiModel
    {
    }
#if LEFT_OUT_DUPLICATE
    /// <summary>
    /// Response envelope where errcode and description report the outcome and data carries the
    /// licence details.
    /// </summary>
    public class Apiresult
    {
        public int errcode { get; set; }
        public string description { get; set; }
        public data data { get; set; }
    }
#endif
    /// <summary>
    /// Request body for the licence service; sign is sent alongside appid, timestamp and nonce_str,
    /// so any field change must keep the signing input in step.
    /// </summary>
    public class LincenseApiTo
    {
        public string appid { get; set; }
        public string timestamp { get; set; }
        public string nonce_str { get; set; }
        public string actionName { get; set; }
        /// <summary>
        /// Payload of the action named in actionName.
        /// </summary>
        public LincenseApiToEntry postData { get; set; }
        public string sign { get; set; }
    }

    public class LincenseApiToEntry
    {
        public string clientName { get; set; }
        public string sn { get; set; }
        public string cdkey { get; set; }
        public string cloudappid { get; set; }
    }
    /// <summary>
    /// Licence service reply; returnData shares the data shape used by Apiresult.
    /// </summary>
    public class LincenseApiresult
    {
        public int code { get; set; }
        public string message { get; set; }
        public data returnData { get; set; }
    }
    public class data
    {
        /// <summary>
        /// 到期时间
        /// </summary>
        public string end_time { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string fversion { get; set; }
        /// <summary>
        /// 产品销售编码
        /// </summary>
        public string product_sales_code { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string flicensename { get; set; }
        /// <summary>
        /// 组授权情况
        /// </summary>
        public List<group_datainfo> group_data { get; set; }
    }
#if LEFT_OUT_DUPLICATE
    /// <summary>
    /// Group_num is a string here, so callers must parse it before using it as a count.
    /// </summary>
    public class group_datainfo
    {
        /// <summary>
        /// 组名称
        /// </summary>
        public string group_name { get; set; }
        /// <summary>
        /// 组授权数
        /// </summary>
        public string group_num { get; set; }
        public string icm_gnum { get; set; }
    }
#endif
    /// <summary> 正式环境/测试环境当前地址</summary>
    public class ApiPublicSerUrl
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 服务地址
        /// </summary>
        public string serviceUrl { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string message { get; set; }
    }
    /// <summary>
    /// Counts in OrderInfoDetail are ints, while group counts in group_datainfo are strings.
    /// </summary>
    public class OrderInfo
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public int errcode { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 授权版本
        /// </summary>
        public string fversioncode { get; set; }
        /// <summary>
        /// 授权机台数
        /// </summary>
        public int devicenumber { get; set; }
        /// <summary>
        /// 到期时间
        /// </summary>
        public string end_time { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string fversion { get; set; }
        /// <summary>
        /// 版本标识
        /// </summary>
        public int VersionIdentification { get; set; }
        /// <summary>
        /// Null when the payload does not carry it; callers must check before iterating.
        /// </summary>
        public List<OrderInfoDetail> OrderInfoDetailList { get; set; }

    }
    public class OrderInfoDetail
    {
        public string MODULEID { get; set; }
        public string GROUPCODE { get; set; }
        public int GROUPNUM { get; set; }
        public string FAPPLICATIONTYPE { get; set; }
        public int O2OGROUPNUM { get; set; }
        public int NEDDADDGROUPNUM { get; set; }
        /// <summary>
        /// Array form of FAPPLICATIONTYPE; the two are independent properties and nothing here
        /// keeps them in sync.
        /// </summary>
        public string[] FAPPLICATIONTYPESTR { get; set; }
    }
    public class DeviceDataInfo
    {
        public int shopID { get; set; }
        /// <summary>
        /// 机器编码
        /// </summary>
        public string machineID { get; set; }
        /// <summary>
        /// 机器名称
        /// </summary>
        public string machineName { get; set; }
        /// <summary>
        /// 机器类型
        /// </summary>
        public string machineType { get; set; }
        /// <summary>
        /// 应用类型
        /// </summary>
        public string applicationType { get; set; }
        /// <summary>
        /// 工作站编号
        /// </summary>
        public string workStationNO { get; set; }
        /// <summary>
        /// 工作站名称
        /// </summary>
        public string workStationName { get; set; }
        /// <summary>
        /// 机器地址
        /// </summary>
        public string macAddr { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; }
    }
    /// <summary>
    /// Device summary; licence and used counts for both pools sit beside the machine list and are
    /// not derived from it.
    /// </summary>
    public class ShopMachineInfo
    {

        /// <summary>
        /// 到期时间
        /// </summary>
        public string end_time { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public int machineCount { get; set; }
        public int regCount { get; set; }
        public int unRegCount { get; set; }

        /// <summary>
        /// 授权版本
        /// </summary>
        public string fversion { get; set; }
        /// <summary>
        /// Null when the payload omits it, so machineCount may be the only count available.
        /// </summary>
        public List<DeviceDataInfo> shopMachineList { get; set; }
        public int licensecount { get; set; }
        public int usedcount { get; set; }
        public int ydtlicensecount { get; set; }
        public int ydtusedcount { get; set; }

    }
    public class YddhSnCdkey
    {
        public string sn { get; set; }
        public string cdkey { get; set; }
    }
}
