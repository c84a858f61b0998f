using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Response body of the receipt printer service; errcode 0 means success, any other value is a
    /// failure described by description.
    /// </summary>
    public class DeviceResult
    {
        //成功：返回0

        //失败：返回非0

        public int errcode { get; set; }

        //错误信息、提示信息 

        public string description { get; set; }

        //返回载荷信息
        public Dateinfo data { get; set; }
        //数量
        public int count { get; set; }

    }

    public class Dateinfo
    {
        //数量
        public int count { get; set; }
        //设备信息列表
        public List<DeviceInfo> member { get; set; }
    }
    public class RegistedeviceInfo
    {
        //设备号
        public string device_code { get; set; }
        //设备名称
        public string name { get; set; }
        //设备类型
        public int type { get; set; }
        //注册备注
        public string remark { get; set; }

    }
    //设备信息列表
    public class DeviceInfo
    {
        /// <summary>
        /// Property names are lower case to match the service's JSON fields, since no JsonProperty
        /// names are given.
        /// </summary>
        public string id { get; set; }
        //设备号
        public string device_code { get; set; }
        //设备名称
        public string name { get; set; }
        //设备类型
        public int type { get; set; }
        //注册备注
        public string remark { get; set; }
        //设备状态: 1.吐纸 | 2.待检纸 | 3.更换纸卷 | 4.故障
        public int status { get; set; }
        //标记位 0 : 正常 非0: 不能被查询，比如逻辑删除
        public int deleteflag { get; set; }
        //设备所属门店编码
        public string store_id { get; set; }
        //打印机注册收款码
        public string icm_gnum { get; set; }
        //对应门店名称
        public string store { get; set; }
        //注册时间：时间戳格式
        public int ctime { get; set; }

    }
}
