/*
 * Two operation plugins toggle the disabled state of recharge preference scheme detail rows in
 * T_CRM_RechPrefSchemeDetail. Forbid sets FDISABLESTATUS to 1 and records the disabler and the
 * disable date. UnForbid sets the status back to 0, the disabler to 0 and the date to NULL. Each
 * builds one parameterized UPDATE per entity, matched on FID from the entity's Id, and runs all of
 * them in one batch at the end of the operation transaction.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using System.Text;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.RechargeScheme
{
    /// <summary>
    /// 储值优惠方案失效
    /// </summary>
    [Description("储值优惠方案失效时操作插件")]
    public class Forbid : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 结束操作事务处理
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            List<SqlObject> sqlList = new List<SqlObject>();
            // A fresh builder is created for each entity, so every SqlObject holds exactly one
            // UPDATE statement with its own parameter list.
            StringBuilder sbsql = null;
            e.DataEntitys.ToList().ForEach(h =>
            {
                sbsql = new StringBuilder();
                long schemeDetailId = Convert.ToInt32(h["Id"]);
                long forbiderId = Convert.ToInt32(h["FForbidderId_Id"]);
                // Only the date part is stored, so a forbid time of 14:30 on a given day is
                // written as midnight of that day.
                DateTime forbidDate = Convert.ToDateTime(h["FForbidDate"]).Date;
                sbsql.AppendLine("UPDATE T_CRM_RechPrefSchemeDetail SET FDISABLESTATUS=1,FDISABLERID = @FDISABLERID,FDISABLEDATE = @FDISABLEDATE WHERE FID=@FID");
                List<SqlParam> paramList = new List<SqlParam>
                {
                    new SqlParam("@FDISABLERID", KDDbType.Int64, forbiderId),
                    new SqlParam("@FDISABLEDATE", KDDbType.DateTime, forbidDate),
                    new SqlParam("@FID", KDDbType.Int64, schemeDetailId)
                };
                sqlList.Add(new SqlObject(sbsql.ToString(), paramList));
            });
            DBUtils.ExecuteBatch(Context, sqlList);
        }
    }


    /// <summary>
    /// 储值优惠方案反失效
    /// </summary>
    [Description("储值优惠方案失效时操作插件")]
    public class UnForbid : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 结束操作事务处理
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            List<SqlObject> sqlList = new List<SqlObject>();
            StringBuilder sbsql = null;
            e.DataEntitys.ToList().ForEach(h =>
            {
                sbsql = new StringBuilder();
                long schemeDetailId = Convert.ToInt32(h["Id"]);
                // The disabler is reset to 0 rather than NULL, while the disable date is cleared
                // to NULL.
                sbsql.AppendLine("UPDATE T_CRM_RechPrefSchemeDetail SET FDISABLESTATUS = 0,FDISABLERID = 0,FDISABLEDATE = NULL WHERE FID=@FID");
                List<SqlParam> paramList = new List<SqlParam>
                {
                    new SqlParam("@FID", KDDbType.Int64, schemeDetailId)
                };
                sqlList.Add(new SqlObject(sbsql.ToString(), paramList));
            });
            DBUtils.ExecuteBatch(Context, sqlList);
        }
    }
}
