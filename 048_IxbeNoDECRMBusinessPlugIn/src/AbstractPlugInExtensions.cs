/*
 * Extension methods that check, before a marketing scheme is invalidated from a list or a bill,
 * whether scheme calendars in T_CRM_SchemeCalendar still reference the scheme's rows, and show an
 * error listing them if so. Both methods fill a SQL template with three things: the caller's table
 * name, the column of T_CRM_SchemeCalendarEntry that points into that table, and the ids to check.
 * They run it through DBUtils and return true only when at least one referencing calendar was
 * found and the error message has been shown.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 列表、单据、过滤界面、报表的扩展
    /// </summary>
    public static class AbstractPlugInExtensions
    {

        /// <summary>
        /// 列表执行失效时，验证该方案是否被下游方案引用，如果引用则提示错误信息
        /// </summary>
        /// <param name="listPlugin"></param>
        /// <param name="tableName">当前业务所在的表名</param>
        /// <param name="joinField">当前业务所在的行关联字段
        /// 如：单身业务，需要传入上一层FENTRYID</param>
        /// <param name="title">营销方案名称，如：会员营销方案</param>
        /// <returns></returns>
        public static bool ValidateSchemaInList(this AbstractListPlugIn listPlugin, string tableName, string joinField, string title)
        {
            // {0} is the scheme table and {0}_L its localized table, {1} the entry column holding
            // the scheme id, {2} the user's locale id (used only for the organization name) and
            // {3} the comma-separated ids. Only calendars with FDOCUMENTSTATUS 'C' and
            // FFORBIDSTATUS 'A' are counted.
            string sql = @"SELECT ORG.FNAME ORGNAME, SC.FNUMBER, SCL.FNAME, T.FNUMBER SCHNUMBER, TL.FNAME SCHNAME FROM T_CRM_SchemeCalendarEntry SCE INNER JOIN  T_CRM_SchemeCalendar SC ON SCE.FID = SC.FID AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS = 'A'
INNER JOIN T_CRM_SchemeCalendar_L SCL ON SC.FID = SCL.FID
INNER JOIN {0} T ON T.FID = SCE.{1}
INNER JOIN {0}_L TL ON T.FID = TL.FID
LEFT JOIN T_ORG_ORGANIZATIONS_L ORG ON ORG.FORGID = T.FUSEORGID AND ORG.FLOCALEID = {2}
WHERE T.FID IN({3})";
            var selectedRows = listPlugin.ListView.SelectedRowsInfo;
            // With no rows selected nothing is queried and the method returns false.
            if (selectedRows.Count > 0)
            {
                var fids = string.Empty;
                // Builds the IN list: keys 101 and 102 give "101,102," and the TrimEnd below turns
                // it into "101,102".
                for (var i = 0; i < selectedRows.Count; i++)
                {
                    fids += selectedRows[i].PrimaryKeyValue + ",";
                }
                sql = string.Format(sql, tableName, joinField, listPlugin.Context.UserLocale.LCID, fids.TrimEnd(','));
                var dyns = DBUtils.ExecuteDynamicObject(listPlugin.Context, sql);
                if (dyns != null && dyns.Count > 0)
                {
                    string message = string.Empty;
                    foreach (DynamicObject dyn in dyns)
                    {
                        // Adds one line per referencing row, naming the using organization, the
                        // calendar number and name, and the scheme number and name. The LEFT JOIN
                        // leaves the organization empty when it has no name in the user's locale.
                        message += string.Format(ResManager.LoadKDString("当前使用组织【{0}】,使用的营销方案日历【{1}】【{2}】,使用了【{3}】【{4}】{5}\n", "016028000000555", Kingdee.BOS.Resource.SubSystemType.IN),
                            dyn["ORGNAME"], dyn["FNUMBER"], dyn["FNAME"], dyn["SCHNUMBER"], dyn["SCHNAME"], title);
                    }
                    message += "以上方案无法失效，如果需要失效请先禁用对应的下游营销方案日历";
                    listPlugin.View.ShowErrMessage(message);
                    // True tells the caller that references were found and the error has already
                    // been shown to the user.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 单据执行失效时，验证该方案是否被下游方案引用，如果引用则提示错误信息
        /// </summary>
        /// <param name="billPlugin"></param>
        /// <param name="tableName">当前业务所在的表名</param>
        /// <param name="joinField">当前业务所在的行关联字段
        /// 如：单身业务，需要传入上一层FENTRYID</param>
        /// <param name="title">营销方案名称，如：会员营销方案</param>
        /// <returns></returns>
        public static bool ValidateSchemaInBill(this AbstractBillPlugIn billPlugin, string tableName, string joinField, string title)
        {
            string sql = @"SELECT SC.FNUMBER, SCL.FNAME, T.FNUMBER SCHNUMBER, TL.FNAME SCHNAME FROM T_CRM_SchemeCalendarEntry SCE INNER JOIN  T_CRM_SchemeCalendar SC ON SCE.FID = SC.FID AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS = 'A'
INNER JOIN T_CRM_SchemeCalendar_L SCL ON SC.FID = SCL.FID
INNER JOIN {0} T ON T.FID = SCE.{1}
INNER JOIN {0}_L TL ON T.FID = TL.FID
WHERE T.FID = {2}";
            // Checks only the bill currently open, using its Id as the single value in the WHERE
            // clause; no organization column is read here.
            sql = string.Format(sql, tableName, joinField, billPlugin.View.Model.DataObject["Id"]);
            var dyns = DBUtils.ExecuteDynamicObject(billPlugin.Context, sql);
            if (dyns != null && dyns.Count > 0)
            {
                string message = string.Empty;
                foreach (DynamicObject dyn in dyns)
                {
                    message += string.Format(ResManager.LoadKDString("营销方案日历【{0}】【{1}】，使用了当前{2}\n", "016028000000555", Kingdee.BOS.Resource.SubSystemType.IN),
                          dyn["FNUMBER"], dyn["FNAME"], title);
                }
                message += "该方案无法失效，如果需要失效请先禁用对应的下游营销方案日历";
                billPlugin.View.ShowErrMessage(message);
                return true;
            }
            return false;
        }
    }

}
