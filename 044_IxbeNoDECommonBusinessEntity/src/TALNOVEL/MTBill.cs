/*
 * Groups MTBillEntity lines under one organisation and document date, in the same shape as
 * ELMBill; FEntityList has no initialiser and stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
     [System.ComponentModel.Description("美团账单列表信息")]
    public class MTBill
    {
        /// <summary>
        /// 组织
        /// </summary>
        public Int64 FOrgID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime FDate { get; set; }

        /// <summary>
        /// 对账记录明细列表
        /// </summary>
        public List<MTBillEntity> FEntityList { get; set; }
    }
}
