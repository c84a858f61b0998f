/*
 * Stamps the user and time on delivery fee calculation rule records after the Effective operation.
 * Once the operation's transaction has run, and only when the operation code is EFFECTIVE, one
 * UPDATE per processed record writes the current user id and server time into FENTRYFORBIDERID and
 * FENTRYFORBIDDATE. All the updates then run in a single batch.
 */
using Kingdee.BOS.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("配送费计算规则服务器端插件")]
    public class DeliveryCalcRuleOparation : AbstractOperationServicePlugIn
    {
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            // With no entities there is nothing to update.
            if (e.DataEntitys == null)
            {
                return;
            }
            // The operation code is compared in upper case, so any casing of EFFECTIVE matches.
            if (base.FormOperation.Operation.ToUpper() == "EFFECTIVE")
            {
                // 更新失效人和失效日期
                SetEffectiveInfo(e);
            }
        }

        /// <summary>
        /// 更新失效人和失效日期
        /// </summary>
        private void SetEffectiveInfo(AfterExecuteOperationTransaction e)
        {
            List<Kingdee.BOS.App.Data.SqlObject> sqlObjList = new List<Kingdee.BOS.App.Data.SqlObject>();
            StringBuilder sqlBuilder = new StringBuilder();

            foreach (var item in e.DataEntitys)
            {
                // The builder is cleared each time, so every record gets its own single statement
                // and not a growing list.
                sqlBuilder.Clear();
                sqlBuilder.AppendLine("UPDATE T_SCMS_DELIVERYCALCRULE SET FENTRYFORBIDERID = @UserId, FENTRYFORBIDDATE=@ForbidDate WHERE FID = @FID;");

                // DateTime.Now is read once per record, so the stamped times can differ slightly;
                // the record ID is converted to Int32.
                List<SqlParam> sqlParams = new List<SqlParam>
                {
                    new SqlParam("@UserId", KDDbType.Int64, this.Context.UserId),
                    new SqlParam("@ForbidDate", KDDbType.DateTime, DateTime.Now),
                    new SqlParam("@FID", KDDbType.Int32, Convert.ToInt32(item["ID"]))
                };
                Kingdee.BOS.App.Data.SqlObject sqlObject = new Kingdee.BOS.App.Data.SqlObject(sqlBuilder.ToString(), sqlParams);
                sqlObjList.Add(sqlObject);
            }

            // ExecuteBatch is called only when at least one statement was built.
            if (sqlObjList.Count > 0)
            {
                Kingdee.BOS.App.Data.DBUtils.ExecuteBatch(this.Context, sqlObjList);
            }
        }

    }
}
