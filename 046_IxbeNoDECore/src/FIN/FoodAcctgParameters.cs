/*
 * Carries the settings of one accounting run as plain settable properties: accounting system,
 * finance organization, policy, year and period, book, date range and flags. Nothing here checks
 * or links the values, so callers must fill them consistently.
 */
using Kingdee.BOS.Orm.DataEntity;
using System;

namespace IxbeNo.DE.Core.FIN
{
    public class FoodAcctgParameters
    {

        /// <summary>
        /// 会计核算体系Id
        /// </summary>
        public long AcctSystemID { get; set; }

        /// <summary>
        /// Stored separately from AcctSystemID; setting one does not change the other.
        /// </summary>
        public long DefaultAcctSystem
        { get; set; }
        /// <summary>
        /// 财务组织
        /// </summary>
        public long FinOrgID { get; set; }

        /// <summary>
        /// 准则
        /// </summary>
        public long AcctPolicyId { get; set; }
        /// <summary>
        /// 是否默认核算政策
        /// </summary>

        public bool IsDefaultAcctPolicy { get; set; }

        /// <summary>
        /// Kept apart from AcctPolicyId and IsDefaultAcctPolicy; nothing keeps the three in step.
        /// </summary>
        public long DefaultAcctPolicyId { get; set; }
        /// <summary>
        /// 年
        /// </summary>
        public int CurYear { get; set; }
        /// <summary>
        /// 期间
        /// </summary>
        public int CurPeriod { get; set; }
        /// <summary>
        /// 会计账簿
        /// </summary>
        public int AcctgId { get; set; }


        /// <summary>
        /// 是否生成历史账簿
        /// </summary>
        public bool IsHistory { get; set; }

        public string AcctBillType { get; set; }

        /// <summary>
        /// Independent of PeriodEndDate, CurYear and CurPeriod; no check that the start comes
        /// before the end.
        /// </summary>
        public DateTime PeriodStartDate { get; set; }

        public DateTime PeriodEndDate { get; set; }

        public string FinOrgNumber { get; set; }
        public string AcctPolicyNumber { get; set; }

        
        /// <summary>
        /// 生成凭证时是否将0金额设置入账状态·【贴面版】
        /// </summary>
        public bool SetZeroPrice { get; set; }

     


    }
}
