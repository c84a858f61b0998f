/*
 * Narrows the purchase requisition list in the same way as the order list plugin. It also hides
 * requisitions whose bill number already appears as FSRCBILLNO in a purchase order entry. The
 * template names become T_PUR_Requisition and T_PUR_ReqEntry, while the FAPPLICATIONDATE and
 * FAPPLICATIONORGID column names are kept.
 */
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.SCM.Purchase.Business.PlugIn;
using System;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 采购申请单列表
    /// </summary>
    public class DE_PurchaseRequistionList : PurchaseRequisitionList
    {
        /// <summary>
        /// 设置过滤条件
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            //增加申请日期过滤
            string ApplyOrgs = "";
            string SamePeriodDate = "";
            string SqlWhere = String.Empty;
            // applyEntry starts as FID and becomes FENTRYID when a material group join is given,
            // so the filter then compares t1 entry ids instead of header ids.
            string applyEntry = "FID";
            object vApplyOrgs = this.ListView.OpenParameter.GetCustomParameter("ApplyOrgs");
            if (vApplyOrgs != null)
            {
                ApplyOrgs = vApplyOrgs.ToString();
            }
            object vSamePeriodDate = this.ListView.OpenParameter.GetCustomParameter("SamePeriodDate");
            if (vSamePeriodDate != null)
            {
                SamePeriodDate = vSamePeriodDate.ToString();
            }
            // 物料分组范围控制
            object vWhere = this.ListView.OpenParameter.GetCustomParameter("SqlWhereMaterialGroup");
            if (vWhere != null && vWhere.ToString() != "")
            {
                SqlWhere = vWhere.ToString();
                applyEntry = "FENTRYID";
            }
            if (ApplyOrgs != "" && SamePeriodDate != "")
            {
                if (SamePeriodDate == "LastDate")
                {
                    // Here the already-ordered check looks at t0.FBILLNO, the listed bill itself.
                    // The date match keeps requisitions from each listed org dated on the same day
                    // as that org's latest requisition with status 'C'.
                    e.AppendQueryFilter(string.Format(
                    @" NOT EXISTS(SELECT FSRCBILLNO FROM t_PUR_POOrderEntry_R TPR where TPR.FSRCBILLNO = t0.FBILLNO) 
                    and t1.{2} IN (SELECT {2} FROM T_SCMS_ApplyGools A
                    INNER JOIN (SELECT  MAX(FAPPLICATIONDATE) AS LastDate,FAPPLICATIONORGID FROM T_SCMS_ApplyGools A {1} WHERE A.FDOCUMENTSTATUS='C' GROUP BY FAPPLICATIONORGID ) T
                    ON A.FAPPLICATIONORGID=T.FAPPLICATIONORGID AND DATEDIFF(DD,LastDate,A.FAPPLICATIONDATE)=0
                    {1} where A.FAPPLICATIONORGID IN({0}) AND A.FDOCUMENTSTATUS='C') ", ApplyOrgs, SqlWhere, applyEntry).Replace("T_SCMS_ApplyGoolsEntry", "T_PUR_ReqEntry").Replace("T_SCMS_ApplyGools", "T_PUR_Requisition"));
                    return;
                }
                else
                {
                    // Here the ordered check runs inside the subquery on A.FBILLNO. In both forms
                    // T_SCMS_ApplyGoolsEntry is replaced before T_SCMS_ApplyGools; the reverse
                    // order would turn the entry name into T_PUR_RequisitionEntry.
                    e.AppendQueryFilter(string.Format(
                     @" t1.{4} IN ( SELECT {4} FROM T_SCMS_ApplyGools A {3}
                    where NOT EXISTS(SELECT FSRCBILLNO FROM t_PUR_POOrderEntry_R TPR where TPR.FSRCBILLNO = A.FBILLNO) and A.FDOCUMENTSTATUS='C' AND FAPPLICATIONORGID IN({0}) AND FAPPLICATIONDATE >={1} AND FAPPLICATIONDATE <{2}) ",
                        ApplyOrgs, "{ts'" + SamePeriodDate + " 00:00:00'}", "{ts'" + SamePeriodDate + " 23:59:59'}", SqlWhere, applyEntry).Replace("T_SCMS_ApplyGoolsEntry", "T_PUR_ReqEntry").Replace("T_SCMS_ApplyGools", "T_PUR_Requisition"));
                }
            }
        }
    }
}
