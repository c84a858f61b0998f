/*
 * Filter dialog for the store cash deposit report. A change to FORGID stores the new value in the
 * base class's selOrgId. Outside multi-organization contexts, FOrgId is disabled. On OK,
 * OkValidate checks that the begin date is not after the end date. It also checks that each
 * organization in selOrgId has a T_DepositInventory row dated the day before the begin date. All
 * failures are joined into one message, and any failure cancels the OK click.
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
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 门店现金存款表过滤条件框插件
    /// </summary>
    [Description("门店现金存款表过滤条件框插件")]
    public class DepositConfirmFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        /// <summary>
        /// 值改变后事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGID":
                    // selOrgId holds the organization ids as one comma-separated string, which
                    // OkValidate later splits to check each store.
                    selOrgId = Convert.ToString(e.NewValue);
                    base.SetDctSelOrgId();
                    break;
            }
        }
        public override void BeforeFilterGridF7Select(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //非多组织不允许选择
            if (!Context.IsMultiOrg)
            {
                // Passing null as the row targets the header field FOrgId rather than an entry
                // row.
                this.View.StyleManager.SetEnabled("FOrgId", null, false);
            }
        }

        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            // The base handler runs first, then the parameterless InitOrgId reloads the
            // organization controls.
            base.TreeNodeClick(e);
            //加载组织控制
            InitOrgId();

        }
        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string result;
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    result = string.Empty;//校验错误消息

                    // On failure, the message lists every store that failed, and setting e.Cancel
                    // keeps the dialog open.
                    if (!OkValidate(out result))
                    {
                        this.View.ShowMessage(result, MessageBoxOptions.OK, "门店现金存款表，过滤条件校验不通过！", MessageBoxType.Notice);
                        e.Cancel = true;//取消默认事件 
                    }
                    break;
            }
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

            //1.起始日期不能大于截止日期
            DateTime beginDate = System.DateTime.Now;
            // Missing or blank begin and end dates fall back to the current date and time.
            var beginDateValue = this.View.Model.GetValue("FBeginDate");
            if (beginDateValue != null)
            {
                if (beginDateValue.ToString().Trim().Length > 0)
                {
                    beginDate = Convert.ToDateTime(beginDateValue);
                }
            }
            DateTime endDate = System.DateTime.Now;
            var endDateValue = this.View.Model.GetValue("FEndDate");
            if (endDateValue != null)
            {
                if (endDateValue.ToString().Trim().Length > 0)
                {
                    endDate = Convert.ToDateTime(endDateValue);
                }
            }
            // CompareTo compares full date and time values, so a later begin time on the same day
            // also fails.
            if (beginDate.CompareTo(endDate) > 0)
            {
                strError.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", SubSystemType.SCM));
                result = false;
            }


            //2.检查不能存在起始日期的 前一天数据没有进行结账的

            // The second check uses the begin date resolved above, including the blank fallback.
            DateTime dt = beginDate;
            // The previous day is formatted with the current culture's short date pattern and put
            // into the SQL as a string literal; for example, a begin date on the 1st gives the
            // last day of the previous month.
            var before = dt.AddDays(-1).ToShortDateString();
            // Empty entries are dropped, so an empty id list or stray commas add no stores, and
            // the loop then checks nothing.
            List<string> OrgList = new List<string>( selOrgId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));

           
            StringBuilder sb = new StringBuilder();
            foreach (var item in OrgList)
            {
                // The builder is reused, so it is cleared first to keep each query to a single
                // store.
                sb.Clear();

                long orgId;
                // A value that fails to parse leaves orgId at 0, and the query then runs for
                // organization 0.
                long.TryParse(item, out orgId);
                sb.AppendLine(string.Format(@" select * from T_DepositInventory where FOrgID={0} and FDate='{1}' ", orgId, before));
                // Only the row count matters: zero rows means no cash carry-over was recorded for
                // that store on that day.
                var count = DBServiceHelper.ExecuteDataSet(this.Context, sb.ToString()).Tables[0].Rows.Count;
                if (count == 0)
                {
                    var orgName = GetOrgName(item);
                    strError.AppendLine(string.Format("【{0}】门店的起始日期前一天【{1}】没有进行应存现金结转！请到【门店数据管理】->【门店现金存款管理】->【门店应存现金结转】去结转！",
                        orgName, before));
                    // The loop goes on after a failure, so every store missing a carry-over gets
                    // its own line.
                    result = false;
                }
                
            }

            


            errMsg = strError.ToString();
            return result;
        }

        private string GetOrgName(string orgID)
        {
           StringBuilder sb = new StringBuilder();
            long orgId;
            long.TryParse(orgID, out orgId);
            sb.AppendLine(string.Format(@" SELECT b.fname FROM T_ORG_ORGANIZATIONS a inner join T_ORG_ORGANIZATIONS_L b on a.FOrgID=b.FOrgID where a.FORGID={0}", orgId));
            // The name comes from the first row the join returns for the organization id; the join
            // does not filter by locale.
            return DBServiceHelper.ExecuteDataSet(this.Context, sb.ToString()).Tables[0].Rows[0]["fname"].ToString();
        }
    }
}
