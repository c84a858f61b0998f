/*
 * Customizes the count scheme bill in two places. When a new bill is opened, a default filter
 * limiting materials to three categories is written into both the filter string field and the
 * filter setting field, the latter as JSON describing the same conditions. On audit, it works out
 * a backup date and refuses the audit if a count input from source 1 already exists for the same
 * stock org in that calendar month.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 盘点方案表单插件
    /// </summary>
    [Description("盘点方案表单插件-样例客户专用")]
    public class StockCountSchemeEditForSELDEFEN : AbstractBillPlugIn
    {
        //数据绑定开始前事件（解决点击新增时，物料类别默认过滤）
        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);

            // Only new bills get the default, so opening an existing bill keeps its saved filter.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                this.LoadCategoryFilter();
            }
        }

        /// <summary>
        /// 加载物料类别默认过滤
        /// </summary>
        private void LoadCategoryFilter()
        {
            // Both fields are set together so the text and the JSON setting agree, and each is
            // then refreshed in the view.
            this.View.Model.BeginIniti();
            this.View.Model.SetValue("FFilterString", "(   FCategoryId = N'原材料'  OR    FCategoryId = N'产成品'  OR    FCategoryId = N'自制半成品'   )");
            this.View.Model.SetValue("FFilterSetting", "[{\"Left\":\"(\",\"FieldName\":\"FCategoryId\",\"Compare\":\"67\",\"Value\":\"原材料\",\"Right\":\"\",\"Logic\":\"OR\",\"LogicName\":\"OR\"},{\"Left\":\"\",\"FieldName\":\"FCategoryId\",\"Compare\":\"67\",\"Value\":\"产成品\",\"Right\":\"\",\"Logic\":\"OR\",\"LogicName\":\"OR\"},{\"Left\":\"\",\"FieldName\":\"FCategoryId\",\"Compare\":\"67\",\"Value\":\"自制半成品\",\"Right\":\")\",\"Logic\":\"AND\",\"LogicName\":\"AND\"}]");
            this.View.Model.EndIniti();
            this.View.UpdateView("FFilterString");
            this.View.UpdateView("FFilterSetting");
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            if (e.Operation.FormOperation.OperationId == FormOperation.Operation_Audit)
            {
                int orgId = Convert.ToInt32((this.View.Model.GetValue("FStockOrgId") as DynamicObject)["Id"]);
                DateTime currentDate=DateTime.Now;
                // Backup type "Inventory" uses the user's current date and time. Any other type
                // uses the bill's own backup date.
                string backUpType=(this.View.Model.GetValue("FBackUpType")).ToString();
                if (backUpType == "Inventory")
                {
                    currentDate = TimeServiceHelper.GetUserDateTime(this.Context);
                }
                else {
                    currentDate = Convert.ToDateTime((this.View.Model.GetValue("FBackUpDATE")).ToString());
                }
                // The org name in the message is read from the same FStockOrgId value whose id was
                // checked.
                if (this.ExistsCountSchemeInCurrentMonth(orgId, currentDate))
                {
                    string msg = string.Format("库存组织【{0}】已存在【{1}】年【{2}】月物料盘点作业，审核不通过！",
                        ((this.View.Model.GetValue("FStockOrgId") as DynamicObject)["Name"]).ToString(),
                        currentDate.Year,
                        currentDate.Month
                    );
                    this.View.ShowWarnningMessage(msg);
                    // Cancelling stops the audit after the warning is shown.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 是否已生成本月盘点方案
        /// </summary>
        /// <param name="orgId">库存组织ID</param>
        /// <param name="backupDate">时点日期</param>
        /// <returns></returns>
        private bool ExistsCountSchemeInCurrentMonth(int orgId, DateTime backupDate)
        {
            // Subtracting (day − 1) days moves to day 1 of the month; for example, a day of 17
            // subtracts 16. Date then drops the time, and adding one month gives an exclusive end,
            // so the query covers the whole calendar month.
            DateTime date = backupDate.AddDays(1-backupDate.Day);
            DateTime startDate = date.Date;
            DateTime endDate = startDate.AddMonths(1);

            // Only count inputs with FSOURCE 1 are counted, so bills from other sources in the
            // same month do not block the audit.
            string sql = string.Format("SELECT FID FROM T_STK_STKCOUNTINPUT WHERE FSOURCE=1 AND "
                +" FSTOCKORGID=@STOCKORGID AND FBACKUPDATE>=@STARTDATE AND FBACKUPDATE<@ENDDATA");

            SqlParam[] parameters = new SqlParam[] { 
                new SqlParam("@STOCKORGID", KDDbType.Int32, orgId),
                new SqlParam("@STARTDATE", KDDbType.DateTime, startDate), 
                new SqlParam("@ENDDATA",KDDbType.DateTime,endDate)
            };
            // The default 0 is returned when no row is found, so the result is true only when an
            // FID greater than zero comes back.
            return DBUtils.ExecuteScalar<long>(base.Context, sql, 0L, parameters) > 0;
        }
    }
}
