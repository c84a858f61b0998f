/*
 * Sets up and checks the filter dialog of a department material group summary report. On load, the
 * FBILLTYPE combo is filled with bill types read from the database, captioned in the user's
 * language. A tree node click re-runs the base class's organization setup for FSTOCKORGID.
 * Pressing OK runs OkValidate on FBeginDate and FEndDate; a failure shows the collected message
 * and cancels the click, so the filter is not accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 部门物料分组汇总报表过滤客户端插件
    /// </summary>
    [Description("部门物料分组汇总报表过滤客户端插件")]
    public class DE_CD_DeptMaterialGroupSummaryFilter_YH : DiningFilterCommon
    {
        protected Dictionary<long, string> dctAllBillType = new Dictionary<long, string>();

        public override void OnLoad(EventArgs e)
        {
            // The base load runs first, so the view and its field editors exist before the combo
            // is filled.
            base.OnLoad(e);
            //按单据类型过滤报表数据
            ComboFieldEditor ctrlBillType = this.View.GetFieldEditor<ComboFieldEditor>("FBILLTYPE", 0);
            // The combo's items are replaced with the query result on every load; each item's
            // value is a bill type number, not its internal id.
            ctrlBillType.SetComboItems(this.GetBillType());
        }

        /// <summary>
        /// 设置要货组织的数据范围
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Runs after the base handler, passing an empty first key and FSTOCKORGID as the
            // second key to the base organization setup.
            base.InitOrgId("", "FSTOCKORGID");

        }

        #region 过滤条件校验
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string result;
            // Keys are compared upper-cased, so the OK button matches whatever case its key was
            // declared in.
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    result = string.Empty;//校验错误消息

                    // OkValidate fills result with every failed rule, one per line, and returns
                    // false if any rule failed.
                    if (!OkValidate(out result))
                    {
                        this.View.ShowMessage(result, MessageBoxOptions.OK, "部门物料分组汇总报表，过滤条件校验不通过！", MessageBoxType.Notice);
                        // Cancelling the event stops the default OK action, so the dialog stays
                        // open for the user to correct the dates.
                        e.Cancel = true;//取消默认事件 
                    }
                    break;
            }
        }

        /// <summary>
        /// 包装自定义按单据类型分录过滤
        /// </summary>
        /// <returns></returns>
        private List<EnumItem> GetBillType()
        {
            StringBuilder sbSql = new StringBuilder();
            // Each row yields the bill type number as FBILLTYPE and a caption in FNAME, built from
            // a prefix chosen by FBILLFORMID and the localized bill type name.
            sbSql.AppendLine(" select a.FNUMBER FBILLTYPE,");
            sbSql.AppendLine("     case when a.FBILLFORMID='STK_InStock' then convert(nvarchar,'采购入库单-') + b.FNAME");
            sbSql.AppendLine("     else case when a.FBILLFORMID='PUR_MRB' then convert(nvarchar,'采购退料单-') + b.FNAME");
            sbSql.AppendLine("     else case when a.FBILLFORMID='DE_SCMS_ALLOTRECEIPT' then convert(nvarchar,'门店收货单-') + b.FNAME");
            sbSql.AppendLine("     else case when a.FBILLFORMID='DE_SCMS_DRB' then convert(nvarchar,'门店退货单-') + b.FNAME");
            sbSql.AppendLine("     else case when a.FBILLFORMID='SAL_OUTSTOCK' then convert(nvarchar,'销售出库单-') + b.FNAME ");
            sbSql.AppendLine("     else case when a.FBILLFORMID='SAL_RETURNSTOCK' then convert(nvarchar,'销售退货单-') + b.FNAME end end end end end end FNAME");
            sbSql.AppendLine(" from T_BAS_BILLTYPE a ");
            sbSql.AppendLine(" inner join T_BAS_BILLTYPE_L b ");
            // The {0} placeholder is filled with the user's locale id, so only the name row in the
            // user's language is joined.
            sbSql.AppendLine(" on a.FBILLTYPEID=b.FBILLTYPEID and b.FLOCALEID={0}");
            // Rows are kept when their form id is one of the four listed or their number is one of
            // the four listed numbers.
            sbSql.AppendLine(" where FBILLFORMID IN ('STK_InStock','DE_SCMS_ALLOTRECEIPT','PUR_MRB','DE_SCMS_DRB')");
            sbSql.AppendLine(" OR FNUMBER IN ('BZWGZBD','PSCKD','ZBTH','PSTHD')");
            sbSql.AppendLine(" ORDER BY FBILLFORMID");            

            List<EnumItem> lst_enum = new List<EnumItem>();
            // The query returns a single result set, so only its first table is read.
            DataTable dtBillType = DBServiceHelper.ExecuteDataSet(this.Context, string.Format(sbSql.ToString(), this.Context.UserLocale.LCID)).Tables[0];
            EnumItem eitm;
            foreach (DataRow drBillType in dtBillType.Rows)
            {
                eitm = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                // EnumId and Value both hold the bill type number, so the selected filter value is
                // that number.
                eitm.EnumId = drBillType["FBILLTYPE"].ToString();
                eitm.Value = drBillType["FBILLTYPE"].ToString();
                // The caption is tagged with the user's locale id, matching the language the name
                // was read in.
                eitm.Caption = new LocaleValue(drBillType["FNAME"].ToString(), this.Context.UserLocale.LCID);
                lst_enum.Add(eitm);
            }
            return lst_enum;
        }

        /// <summary>
        /// 过滤条件输入正确性验证
        /// </summary>
        /// <param name="errMsg">输出为string</param>
        /// <returns>bool</returns>
        private bool OkValidate(out string errMsg)
        {
            bool result = true;
            StringBuilder strError = new StringBuilder();

            //1.起始日期、截止日期变化形式。需要一致
            DateTime beginDate = System.DateTime.Now;
            // A missing or blank begin date falls back to the current date and time, set just
            // above; the end date below works the same way.
            var beginDateValue = this.View.Model.GetValue("FBeginDate");
            if (beginDateValue != null && beginDateValue.ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(beginDateValue);
            }

            DateTime endDate = System.DateTime.Now;
            var endDateValue = this.View.Model.GetValue("FEndDate");
            if (endDateValue != null && endDateValue.ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(endDateValue);
            }

            // The checks form an else-if chain, so at most one message is added; for example, a
            // begin date on the 28th and an end date on the 2nd of the next month fail here,
            // although they are only a few days apart.
            if (beginDate.Month != endDate.Month)
            {
                strError.AppendLine(ResManager.LoadKDString("截止日期和起始日期必须为同一月份范围内。。", "004024030000919", SubSystemType.SCM));
                result = false;
            }
            else if (beginDate.CompareTo(endDate) > 0)
            {
                // Reached only when both dates share a month number; CompareTo includes the time
                // of day, so equal days with a later begin time also fail.
                strError.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", SubSystemType.SCM));
                result = false;
            }
            else if ((endDate - beginDate).Days > 31)
            {
                // Days counts whole elapsed days; for example, the 1st to the 31st gives 30 and
                // passes.
                strError.AppendLine(ResManager.LoadKDString("起止日期间隔不能超过31天。", "004024030000919", SubSystemType.SCM));
                result = false;
            }

            // Every appended message ends with a line break, so a failure gives one message per
            // line and a pass gives an empty string.
            errMsg = strError.ToString();
            return result;
        }
        #endregion 过滤条件校验
    }
}
