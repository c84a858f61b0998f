/*
 * Extension method for operation service plug-ins that sets a status column on rows of one
 * entity's table directly in the database. UpdateRowStatus joins the pkMap values of the given
 * entities into a quoted, escaped list and runs one UPDATE through DBUtils.Execute in the
 * plug-in's context.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Core.PlugIn
{
    public static class AbstractOperationServicePlugInExt
    {
        private const string UPSROWSTATUSFORMAT = "UPDATE {0} SET {1}='{2}' where FID in ({3})";


        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="entitys">单据体</param>
        /// <param name="status">状态</param>
        /// <param name="rowStatusFieldName">对应 数据库字段</param>
        public static void UpdateRowStatus(this AbstractOperationServicePlugIn plugIn, DynamicObject[] entitys, string entryKey = "FEntity", string rowStatusFieldName ="FROWAUDITSTATUS",string status = "A", string pkMap ="ID")
        {
            // Entities with ID 100001 and 100002 give '100001','100002', and these are matched
            // against the FID column of the entity's table.
            var ids = string.Join(",", entitys.Select(entity => string.Format("'{0}'", EscapeSqlValue(entity[pkMap]))));
            DBUtils.Execute(plugIn.Context, string.Format(UPSROWSTATUSFORMAT, plugIn.BusinessInfo.GetEntity(entryKey).TableName, rowStatusFieldName, EscapeSqlValue(status), ids));
        }

        private static string EscapeSqlValue(object value)
        {
            // Doubling single quotes keeps the value inside its SQL string literal. A null value
            // becomes an empty string through Convert.ToString.
            return Convert.ToString(value).Replace("'", "''");
        }

    }
}
