/*
 * Validates the store order-day schedule bill and limits which stores can be picked. Store
 * lookups, whether through the selection dialog or a typed number, are narrowed by GetOrgFilter to
 * the organisations the user has permission for. Save clicks run SaveInValid. It turns the bill's
 * current and future entries into an inline SQL row set and checks them against other audited
 * schedules and audited order-day rules. Any overlap cancels the save and lists the conflicts.
 * Entry toolbar buttons move the selected row up or down.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn.OutStockControl
{
    /// <summary>
    /// 门店订货日排班表单插件
    /// </summary>
    [Description("门店订货日排班插件")]
    public class ApplyDaySetEdit : AbstractBillPlugIn
    {
        #region 重写方法
        /// <summary>
        /// F7过滤，添加组织过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FSTORE":
                    //添加组织过滤
                    e.ListFilterParameter.Filter = DECommon.StringAppendAnd(e.ListFilterParameter.Filter, this.GetOrgFilter(e.Row));
                    break;
            }
        }

        /// <summary>
        /// 编码等F7变化
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case "FSTORE":
                    // Same organisation filter for a store entered by number, so typing a code is
                    // held to the same organisations as the dialog.
                    e.Filter = DECommon.StringAppendAnd(e.Filter, this.GetOrgFilter(e.Row));
                    break;
            }
        }

        /// <summary>
        /// 单据保存时，判断重复性
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSPLITSAVE":
                case "TBSAVE":
                    //保存前，判断重复性
                    StringBuilder sb = new StringBuilder();
                    // SaveInValid returns true when any overlap is found, which cancels the save;
                    // all collected messages are shown together as one error.
                    e.Cancel = this.SaveInValid(ref sb);
                    if (sb.Length > 0)
                    {
                        this.View.ShowErrMessage(sb.ToString(), "");
                    }
                    break;
            }
        }

        #region 分录上下移
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBMOVEUP":
                    // true moves the FEntity row up, false moves it down.
                    DECommon.ExchangeEntryRow(this.View, "FEntity", true);
                    break;
                case "TBMOVEDOWN":
                    DECommon.ExchangeEntryRow(this.View, "FEntity", false);
                    break;
            }
        }
        #endregion

        #region 业务方法
        private bool SaveInValid(ref StringBuilder errMsg)
        {
            // Primary key of the bill being edited; the first query excludes rows with this FID so
            // a saved bill is not reported as overlapping itself.
            long fId = Convert.ToInt64(this.Model.DataObject["id"]);
            
            //订货效期不能比当前日期早
            StringBuilder strSql = new StringBuilder();
            // A constant first row gives the CTE its five columns so each qualifying entry can be
            // appended with Union All, and the SQL stays valid when no entry qualifies.
            strSql.Append("Select 0 FORGID,0 FID,0 FSEQ,GETDATE() FAPPLYDATE,0 FSTORE");

            long fOrgId = Convert.ToInt64(this.Model.DataObject["OrgId_id"]);
            DynamicObjectCollection entryData = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
            foreach (DynamicObject item in entryData)
            {
                int fSeq = CommonExpand.GetDynamicValue<int>(item, "seq", 0);
                DateTime fApplyDate = CommonExpand.GetDynamicValue<DateTime>(item, "APPLYDATE", new DateTime());
                DateTime curDateTime = TimeServiceHelper.GetSystemDateTime(this.Context);
                long fStore = CommonExpand.GetDynamicValue<long>(item, "store_id", 0);
                // Entries are skipped when their order date plus one day is still before server
                // time, e.g. a date two days back. Entries that ObjectUtils reports as having no
                // store are skipped too. Today's and later dates are checked.
                if (fApplyDate.AddDays(1) < curDateTime || ObjectUtils.IsNullOrEmpty(fStore))
                    continue;

                strSql.AppendFormat(" Union All Select {0},{1},{2},'{3}',{4}", fOrgId, fId, fSeq, fApplyDate, fStore);
            }

            //与同组织其他已审核单据数据重叠判断
            string sqlchk = string.Format(@"/*dialect*/WITH T AS({0}) 
            SELECT TSC.FBILLNO,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TOrgL2.FNAME ApplyOrgName
            FROM T_SCMS_ApplyDaySet TSC
            INNER JOIN T_SCMS_ApplyDaySetEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FAPPLYDATE >= CONVERT(varchar(100), GETDATE(), 111)
            INNER JOIN T ON T.FID <> TSC.FID AND T.FORGID = TSC.FORGID AND T.FAPPLYDATE = TSCE.FAPPLYDATE AND T.FSTORE = TSCE.FSTORE
            INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {1}
            LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
            WHERE TSC.FDOCUMENTSTATUS = 'C' ", strSql.ToString(), this.Context.LogLocale.LCID);
            // First check: audited (status 'C') schedules of the same organisation in other bills,
            // whose entry is dated today or later and matches the same order date and store.
            DynamicObjectCollection chkOrderData = DBUtils.ExecuteDynamicObject(this.Context, sqlchk);

            //与规则设置重叠判断 
            sqlchk = string.Format(@"/*dialect*/WITH T AS({0}) 
            SELECT TSC.FBILLNO,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TOrgL2.FNAME ApplyOrgName
            FROM T_SCMS_ApplyRule TSC
            INNER JOIN T_SCMS_ApplyRuleEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111)
            INNER JOIN T_SCMS_ApplyRuleSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID 
            INNER JOIN T ON T.FORGID = TSC.FORGID AND (T.FAPPLYDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE) AND TSCES.FSTORE = T.FSTORE
            INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {1}
            LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
            WHERE TSC.FDOCUMENTSTATUS = 'C' ", strSql.ToString(), this.Context.LogLocale.LCID);
            // Second check: audited rules of the same organisation whose entry has not yet
            // expired, where the order date falls between the effective and expiry dates and the
            // store is listed in the rule's sub-entries.
            DynamicObjectCollection chkRuleData = DBUtils.ExecuteDynamicObject(this.Context, sqlchk);
            // No rows from either check means the save may go ahead with no message.
            if (chkOrderData.Count == 0 && chkRuleData.Count == 0)
                return false;

            if(chkOrderData.Count > 0)
                errMsg.AppendLine("操作数据与已审核本单据数据校验：");
            // Each conflict line names the organisation, this bill's row, the store, the other
            // bill number and its row; the store name comes from a left join and may be empty.
            foreach (DynamicObject item in chkOrderData)
            {
                //组织【】行【】门店【】与编码【】行【】订货日重叠，请确认
                errMsg.AppendFormat("组织【{0}】行【{1}】门店【{2}】与编码【{3}】行【{4}】订货日重叠，请确认！", item["OrgName"].ToString(), item["FSEQ"].ToString(), Convert.ToString(item["ApplyOrgName"]), item["FBILLNO"].ToString(), item["SEQ"].ToString());
                errMsg.AppendLine("");
            }

            if (chkRuleData.Count > 0)
                errMsg.AppendLine("操作数据与门店订货日规则设置数据校验：");
            foreach (DynamicObject item in chkRuleData)
            {
                //组织【】行【】门店【】与编码【】的门店订货日规则行【】有效期重叠，请确认
                errMsg.AppendFormat("组织【{0}】行【{1}】门店【{2}】与编码【{3}】的门店订货日规则行【{4}】有效期重叠，请确认！", item["OrgName"].ToString(), item["FSEQ"].ToString(),
                    Convert.ToString(item["ApplyOrgName"]), item["FBILLNO"].ToString(), item["SEQ"].ToString());
                errMsg.AppendLine("");
            }

            return true;
        }
        #endregion

        #region 过滤
        /// <summary>
        /// 组织过滤
        /// </summary>
        /// <param name="subRowIndex"></param>
        /// <returns></returns>
        private string GetOrgFilter(int subRowIndex)
        {
            // Organisation ids the user may access for this view; the returned filter restricts
            // the store list's FOrgId to them.
            List<long> allowOrg = CommonServiceHelper.GetPermissionOrg(Context, View);
            // With no permitted organisations the filter matches nothing, so no store can be
            // chosen.
            if (allowOrg.Count <= 0) return " 1 = 0";
            return string.Format(" FOrgId IN ({0})", string.Join(",", allowOrg));
        }
        #endregion
        #endregion
    }
}
