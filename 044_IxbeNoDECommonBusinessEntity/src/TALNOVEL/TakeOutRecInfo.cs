using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Reconciliation record header for one organisation, business date and takeaway channel.
    /// </summary>
    [Description("外卖对账记录单实体")]
    public class TakeOutRecInfo
    {
        /// <summary>
        /// 创建组织ID
        /// </summary>
        public int FORGID { get; set; }
        /// <summary>
        /// 创建组织名称
        /// </summary>
        public string FORGNAME { get; set; }
        /// <summary>
        /// 对账日期
        /// </summary>
        public string FSHOPDATE { get; set; }
        /// <summary>
        /// 外卖渠道
        /// </summary>
        public string FTAKEOUTCHANNEL { get; set; }
        /// <summary>
        /// 外卖渠道名称
        /// </summary>
        public string FTAKEOUTCHNNAME { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        string fdocumentstatus = "A";
        /// <summary>
        /// A new record starts in status "A" unless a caller sets it.
        /// </summary>
        public string FDocumentStatus
        {
            get { return fdocumentstatus; }
            set { fdocumentstatus = value; }
        }
        /// <summary>
        /// 是否差异
        /// </summary>
        public string FDIFFERSTATUS { get; set; }
        /// <summary>
        /// 平台账面金额
        /// </summary>
        public decimal FBOOKEDAMT { get; set; }
        /// <summary>
        /// 补差金额合计
        /// </summary>
        public decimal FAUTOAMTSUM { get; set; }
        /// <summary>
        /// 记录单明细表
        /// </summary>
        public List<TakeOutRecEntryInfo> takeRecEntryInfoList { get; set; }
    }
}
