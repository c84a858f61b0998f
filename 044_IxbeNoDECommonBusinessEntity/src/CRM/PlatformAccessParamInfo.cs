using System;

namespace IxbeNo.DE.Common.BusinessEntity.CRM
{
    /// <summary>
    /// 外卖平台访问的参数信息
    /// </summary>
    public class PlatformAccessParamInfo
    {
        /// <summary>
        /// URL
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 餐饮通平台URL
        /// </summary>
        public string PlatUrl { get; set; }

        /// <summary>
        /// AppId
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// companyId
        /// </summary>
        public string CompanyId { get; set; }

        /// <summary>
        /// companyNo
        /// </summary>
        public string CompanyNo { get; set; }

        /// <summary>
        /// CloudUrl
        /// </summary>
        public string CloudUrl { get; set; }

        /// <summary>
        /// CloudUser
        /// </summary>
        public string CloudUser { get; set; }

        /// <summary>
        /// CloudUserPassWord
        /// </summary>
        public string CloudUserPassWord { get; set; }

        /// <summary>
        /// 是否启动本地pos
        /// </summary>
        public Boolean IsLocalPos { get; set; }
    }
}
