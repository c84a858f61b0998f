/*
 * Blocks auditing of stock count schemes chosen in the list when they would produce more than one
 * count per stock organization and calendar month. BeforeDoOperation loads the selected schemes
 * and hands them to CheckExistCountScheme. That method reduces each scheme to an organization and
 * a month, then flags months that are repeated within the selection. It also asks
 * ExistsCountSchemeInCurrentMonth whether T_STK_STKCOUNTINPUT already holds a matching row for
 * that organization and month. Any conflict shows a single warning built from all the messages and
 * cancels the audit.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.SCM.Business;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Data;
using System.Linq;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 盘点方案列表插件-客户专用
    /// </summary>
    [Description("盘点方案列表插件-示例客户专用")]
    public class StockCountSchemeListForSELDEFEN : AbstractListPlugIn
    {
        /// <summary>
        /// 列表头工具栏按钮点击预处理
        /// </summary>
        /// <param name="e"></param>
        /// <remarks></remarks>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // Only the audit operation is checked; every other operation passes through untouched.
            if (e.Operation.FormOperation.OperationId == FormOperation.Operation_Audit)
            {
                //校验当前库存组织内是否存在多笔相同库存组织的盘点方案
                ListSelectedRowCollection collection = this.ListView.SelectedRowsInfo;
                // An audit with no selected rows is cancelled without any message.
                if (collection.Count <= 0)
                {
                    e.Cancel = true;
                    return;
                }
                string[] priKeyValues = collection.GetPrimaryKeyValues();
                // Loads the complete scheme objects for the selected primary keys, so fields such
                // as the document status, backup type and organization can be read.
                Kingdee.BOS.Core.Metadata.FormMetadata meta = (Kingdee.BOS.Core.Metadata.FormMetadata)MetaDataServiceHelper.GetFormMetaData(this.Context, "STK_StockCountScheme");
                Kingdee.BOS.Orm.DataEntity.DynamicObject[] entryBs = BusinessDataServiceHelper.Load(this.Context, priKeyValues, meta.BusinessInfo.GetDynamicObjectType());
                string message = string.Empty;
                // The check returns true on any conflict and has already appended one line of text
                // to message for each conflict found.
                if (CheckExistCountScheme(entryBs, ref message))
                {
                    message = Kingdee.BOS.Resource.ResManager.LoadKDString(message, "003183000009588", Kingdee.BOS.Resource.SubSystemType.INV, new object[0]);
                    this.View.ShowWarnningMessage(message);
                    // Cancelling the operation stops the audit for all selected rows, not just the
                    // rows in conflict.
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// 校验当前库存组织内是否存在多笔相同库存组织的盘点方案
        /// </summary>
        /// <param name="listDatas"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        private bool CheckExistCountScheme(Kingdee.BOS.Orm.DataEntity.DynamicObject[] listDatas, ref string message)
        {
            bool hasConflict = false;
            // The user's current date is used as the month for schemes whose backup type is
            // "Inventory".
            DateTime dateTime = TimeServiceHelper.GetUserDateTime(this.Context);
            //traversal data of schemes;
            DateTime month;
            DataTable dt = new DataTable();
            dt.Columns.Add("orgId", typeof(Int32));
            dt.Columns.Add("name", typeof(String));
            dt.Columns.Add("month", typeof(DateTime));

            DataRow dr = dt.NewRow();
            foreach (DynamicObject d in listDatas)
            {
                // Schemes whose status is "C" (compared case-insensitively) are skipped, so they
                // count neither toward duplicates nor toward the database lookup.
                if (!d["DocumentStatus"].ToString().ToUpper().Equals("C"))
                {
                    Int32 orgId;
                    String name;
                    String type;
                    orgId = Convert.ToInt32((d["StockOrgId"] as DynamicObject)["Id"]);
                    name = (d["StockOrgId"] as DynamicObject)["name"].ToString();
                    type = d["BackUpType"].ToString();
                    if (type == "Inventory")
                    {
                        month = dateTime;
                    }
                    else
                    {
                        // Any other backup type takes its month from the BackUpDATE field, which
                        // is parsed from its string form.
                        month = Convert.ToDateTime(d["BackUpDATE"].ToString());
                    }
                    dr = dt.NewRow();
                    dr["orgId"] = orgId;
                    dr["name"] = name;
                    // Moves the date back to the first day of its month at midnight, for example
                    // the 17th becomes AddDays(1-17), which is the 1st. Schemes from the same
                    // month therefore group together.
                    dr["month"] = month.AddDays(1 - month.Day).Date;
                    dt.Rows.Add(dr);
                }
            }
            {
                // Groups the rows by organization id, organization name and month start, and
                // counts the schemes in each group.
                var result = from t in dt.AsEnumerable()
                             group t by new { orgId = t.Field<Int32>("orgId"), name = t.Field<String>("name"), month = t.Field<DateTime>("month") }
                                 into m
                                 select new
                                 {
                                     orgId = m.Key.orgId,
                                     name = m.Key.name,
                                     month = m.Key.month,
                                     count = m.Count()
                                 };
                var duplicates = from p in result where p.count > 1 select p;
                // Each group with a count above 1 adds its own line to message.
                foreach (var item in duplicates)
                {
                    // 筛选盘点方案中，库存组织【{0}】存在多笔【{1}】年【{2}】月物料盘点方案，审核不通过！
                    message = string.Format((message + Environment.NewLine + "筛选盘点方案中，库存组织【{0}】存在多笔【{1}】年【{2}】月物料盘点方案，审核不通过！"), item.name, item.month.Year, item.month.Month);
                    hasConflict = true;
                }
                // Every group is checked, including ones with a single scheme, because a count may
                // already exist in the database.
                foreach (var item in result)
                {
                    if (ExistsCountSchemeInCurrentMonth(item.orgId, item.month))
                    {
                        message = string.Format((message + Environment.NewLine + "库存组织【{0}】已存在【{1}】年【{2}】月物料盘点作业，审核不通过！"), item.name, item.month.Year, item.month.Month);
                        hasConflict = true;
                    }
                }
                return hasConflict;
            }
        }
        /// <summary>
        /// 检查当前月份是否存在盘点作业
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="backupDate"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        private bool ExistsCountSchemeInCurrentMonth(Int32 orgId, DateTime backupDate)
        {
            // The window runs from the first of the month up to, but not including, the first of
            // the next month, which matches the >= and < in the SQL.
            DateTime monthStartDate = backupDate.AddDays(1 - backupDate.Day);
            DateTime monthEndDate = monthStartDate.Date.AddMonths(1);
            string sql = @"SELECT FID FROM T_STK_STKCOUNTINPUT WHERE FSOURCE=1 AND  FSTOCKORGID=@STOCKORGID AND FBACKUPDATE>=@STARTDATE AND FBACKUPDATE<@ENDDATA";
            SqlParam[] pars = new SqlParam[] { 
             new SqlParam("@STOCKORGID", KDDbType.Int32, orgId),
             new SqlParam("@STARTDATE", KDDbType.DateTime, monthStartDate.Date),
             new SqlParam("@ENDDATA", KDDbType.DateTime, monthEndDate.Date) 
             };
            // ExecuteScalar returns the first FID, or the default 0 when no row matches. Any
            // positive id therefore means a matching count already exists.
            return DBUtils.ExecuteScalar<long>(this.Context, sql, 0, pars) > 0;
        }
    }
}
