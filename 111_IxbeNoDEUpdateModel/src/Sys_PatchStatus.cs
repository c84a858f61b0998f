using System;

namespace IxbeNo.DE.Update.Model
{
    /// <summary>
    /// Rollout status of one patch at one store; both DateTime fields default to DateTime.MinValue
    /// when unset.
    /// </summary>
    public   class Sys_PatchStatus
    {
        /// <summary>
        /// 补丁号
        /// </summary>
        public string patchNo = null;
        /// <summary>
        /// 门店Id
        /// </summary>
        public int shopID = 0;
        /// <summary>
        /// 门店名
        /// </summary>
        public string shopName = null;
        /// <summary>
        /// 发布日期
        /// </summary>
        public DateTime implementTime;
        /// <summary>
        /// 状态更新时间
        /// </summary>
        public DateTime curstatusTime;
        /// <summary>
        /// 当前升级状态
        /// </summary>
        public byte curStatus = 0;
        /// <summary>
        /// 当前升级状态描述
        /// </summary>
        public string curStatuInfo = null;
        /// <summary>
        /// 升级执行状态
        /// </summary>
        public int executestatus = 0;
    }
}
