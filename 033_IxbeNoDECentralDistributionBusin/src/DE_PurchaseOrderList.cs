/*
 * Narrows the purchase order list by custom parameters passed when the list is opened, and adds a
 * toolbar button that opens the electronic scale data list. PrepareFilterParameter runs the base
 * filter first. It then reads an org list, a day value and an optional material group clause, and
 * appends one subquery. The subquery is written against T_SCMS_ApplyGools, and Replace rewrites
 * those names to t_PUR_POOrder, FDATE and FPURCHASEORGID. A separate BillType parameter adds a
 * bill type filter and retitles the form.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Purchase.Business.PlugIn;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 采购订单列表
    /// </summary>
    public class DE_PurchaseOrderList : PurchaseOrderList
    {
        /// <summary>
        /// 设置过滤条件
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            // All three values default to empty, so a missing parameter turns off the filter that
            // needs it; applyEntry chooses whether header ids or entry ids are matched.
            string ApplyOrgs = "";
            string SamePeriodDate = "";
            string SqlWhere = String.Empty;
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
            // The material group text is spliced between the aliased table and WHERE, so it has to
            // be join text; once it is given, matching moves to FENTRYID so only the joined
            // entries pass, not their whole orders.
            if (vWhere != null && vWhere.ToString() != "")
            {
                SqlWhere = vWhere.ToString();
                applyEntry = "FENTRYID";
            }
            // Both the org list and the day are required, or no date filter is added. ApplyOrgs
            // goes into IN(...) as is, so it must already be a comma separated id list such as
            // 1,2.
            if (ApplyOrgs != "" && SamePeriodDate != "")
            {
                // For LastDate the inner query finds, per purchase org, the latest FDATE among
                // orders with status 'C'. It keeps orders of the listed orgs that fall on that
                // same day, since DATEDIFF in days ignores the time part.
                if (SamePeriodDate == "LastDate")
                {
                    e.AppendQueryFilter(string.Format(
                    @" t3.{2} IN (SELECT {2} FROM T_SCMS_ApplyGools A
                    INNER JOIN (SELECT  MAX(FAPPLICATIONDATE) AS LastDate,FAPPLICATIONORGID FROM T_SCMS_ApplyGools A {1}  WHERE A.FDOCUMENTSTATUS='C' GROUP BY FAPPLICATIONORGID )T
                    ON A.FAPPLICATIONORGID=T.FAPPLICATIONORGID AND DATEDIFF(DD,LastDate,A.FAPPLICATIONDATE)=0
                    {1} where A.FAPPLICATIONORGID IN({0}) AND A.FDOCUMENTSTATUS='C') ", ApplyOrgs, SqlWhere, applyEntry).Replace("T_SCMS_ApplyGools", "t_PUR_POOrder").Replace("FAPPLICATIONDATE", "FDATE").Replace("FAPPLICATIONORGID", "FPURCHASEORGID"));
                }
                else
                {
                    // Any other value is taken as a day D, giving FDATE >= {ts'D 00:00:00'} and <
                    // {ts'D 23:59:59'}. The Replace calls also rewrite matching names inside the
                    // spliced material group text.
                    e.AppendQueryFilter(string.Format(
                     @" t3.{4} IN ( SELECT {4} FROM T_SCMS_ApplyGools A {3}
                    where A.FDOCUMENTSTATUS='C' AND FAPPLICATIONORGID IN({0}) AND FAPPLICATIONDATE >={1} AND FAPPLICATIONDATE <{2}) ",
                        ApplyOrgs, "{ts'" + SamePeriodDate + " 00:00:00'}", "{ts'" + SamePeriodDate + " 23:59:59'}", SqlWhere, applyEntry).Replace("T_SCMS_ApplyGools", "t_PUR_POOrder").Replace("FAPPLICATIONDATE", "FDATE").Replace("FAPPLICATIONORGID", "FPURCHASEORGID"));
                }
            }
            object customBillType = this.View.OpenParameter.GetCustomParameter("BillType");
            // Only the exact value MDZCDD_JALMEREN adds the fixed bill type filter and sets both
            // the form title and the inner title.
            if (customBillType != null && customBillType.ToString() == "MDZCDD_JALMEREN")
            {
                e.AppendQueryFilter($" FBILLTYPEID = '{"604ad16362b7e1"}' ");
                this.View.SetFormTitle(new LocaleValue("门店自采订单列表"));
                this.View.SetInnerTitle(new LocaleValue("门店自采订单列表"));
            }

        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // The key is upper-cased, so the toolbar key matches whatever its case.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBELECSCALEDATA":
                    QueryElecScaleData();
                    break;
            }
        }

        /// <summary>
        /// 查询满足条件的可下推合同微信推送单号
        /// </summary>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private List<int> GetPushWechatOrderIds(string[] selectIds)
        {
            string strSql = string.Format("SELECT FID FROM t_PUR_POOrder WHERE FPROVIDERCONTACTID > 0 and fid IN ({0})", string.Join(",", selectIds));
            return DBUtils.ExecuteDynamicObject(this.Context, strSql, null, null).Select(x => Convert.ToInt32(x["FID"])).ToList();
        }

        private void QueryElecScaleData()
        {
            var listParam = new ListShowParameter();
            listParam.FormId = "JALMEREN_ElectronicScaleData";
            // The opened list gets the purchase order and inbound stock form ids as source and
            // target parameters; the open style comes from the shared helper.
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(View, listParam);
            listParam.CustomParams.Add("SourceBillId", "PUR_PurchaseOrder");
            listParam.CustomParams.Add("TargetBillId", "STK_InStock");
            View.ShowForm(listParam);
        }
    }
}
