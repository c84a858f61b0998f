/*
 * Request envelope for remote calls: an action name, a user token, the post time, the posted data,
 * an application id and two signature strings.
 */
using System;

namespace IxbeNo.DE.Contracts
{
    public class ContactInfo
    {
        public ContactInfo()
        {
            // Every string starts empty rather than null, and PostDate starts at the local time of
            // construction, not UTC; only PostData is left null.
            this.ActionName = string.Empty;
            this.UserToken = string.Empty;
            this.PostDate = DateTime.Now;
            this.PostData = null;
            this.AppId = string.Empty;
            this.AppSign = string.Empty;
            this.md5Sign = string.Empty;
        }

        /// <summary>
        /// 客户端动作名词
        /// </summary>
        public string ActionName { get; set; }

        /// <summary> 
        /// 远程调用唯一代码 
        /// </summary>
        public string UserToken { get; set; }

        /// <summary>
        /// 请求发送当前时间
        /// </summary>
        public DateTime PostDate { get; set; }

        /// <summary>
        /// post 发送数据
        /// </summary>
        public object PostData { get; set; }

        public string AppId { get; set; }//应用程序Id
        public string AppSign { get; set; }//签名
        public string md5Sign { get; set; }//签名
    }
}
