/*
 * Holds a fixed key of stock organization, owner type and owner. It is set once through the
 * constructor and afterwards only read through the three properties, since no member changes the
 * fields.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Enums;
using System.ComponentModel;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 账套分页基础
    /// </summary>
    [DisplayName("账套分页基础"), Description("账套分页基础")]
    public class SendReceiveRptPager
    {
        /// <summary>
        /// 库存组织
        /// </summary>
        private long _stockOrgId = 0;
        /// <summary>
        /// 所有者类型
        /// </summary>
        private string _ownerType;
        /// <summary>
        /// 所有者
        /// </summary>
        private long _ownerId = 0;
        /// <summary>
        /// ISE账套信息
        /// </summary>
        /// <param name="stockOrgId">产权库存组织</param>
        /// <param name="ownerType">所有者类型</param>
        /// <param name="ownerId">所有者</param>
        public SendReceiveRptPager(long stockOrgId,string ownerType,long ownerId)
        {
            // Values are stored as given and nothing checks them, so a null owner type stays null
            // and a zero id stays zero.
            _stockOrgId = stockOrgId;
            _ownerType = ownerType;
            _ownerId = ownerId;
        }
        /// <summary>
        /// 库存组织
        /// </summary>
        public long StockOrgId
        {
            // Returns the organization passed to the constructor, because the constructor always
            // overwrites the field's initial 0.
            get { return _stockOrgId; }
        }
        /// <summary>
        /// 所有者类型
        /// </summary>
        public string OwnerType
        {
            get { return _ownerType; }
        }
        /// <summary>
        /// 所有者
        /// </summary>
        public long OwnerId
        {
            get { return _ownerId; }
        }
    }
}
