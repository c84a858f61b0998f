/*
 * Keeps a table of default stock and delivery organization per organization and pushes those
 * values onto material records. Two readers return that table joined with organization names in
 * the user's locale, and the stock ids that match a number across given organizations. Save
 * replaces the whole table from a form's entry collection by loading a scratch table and running
 * one MERGE that updates, inserts and deletes. UpdateMatl then copies stock and delivery
 * organization into material rows that still have none. Each write method puts a fresh result
 * collection in the shared field and returns it.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public class UpdateOrgMatlInfoService : IUpdateOrgMatlInfoService
    {
        /// <summary>
        /// Replaced at the start of each Save and UpdateMatl call and returned by that call.
        /// </summary>
        private OperateResultCollection opResultCol;
        public DataTable GetJALMERENUpdateOrgMatlInfo(Context ctx)
        {
            // The inner joins drop table rows whose organization, or whose organization name in
            // the user's locale, is missing.
            var sql = string.Format($@"select m.FORGID, FStock, FDeliveryOrg, o.FFORBIDSTATUS as orgForbidStatus, o.fnumber as orgNumber, L.FNAME AS orgName from T_JALMEREN_UpdateOrgMatlInfo m
INNER JOIN T_ORG_ORGANIZATIONS o ON m.FORGID = o.FORGID
INNER JOIN dbo.T_ORG_ORGANIZATIONS_L L ON O.FORGID = L.FORGID AND l.FLOCALEID = {ctx.UserLocale.LCID}");
            var res = DBUtils.ExecuteDataSet(ctx, sql);
            if (res == null || res.Tables.Count <= 0)
            {
                return null;
            }
            return res.Tables[0];
        }
        public DataTable GetBDStock(Context ctx, string stockNo, List<int> orgIds)
        {
            // Single quotes are doubled before the number goes into the string literal, and null
            // becomes an empty string.
            var safeStockNo = (stockNo ?? string.Empty).Replace("'", "''");
            var sql = $@"SELECT FSTOCKID, FUSEORGID FROM t_BD_Stock where FNumber = '{safeStockNo}' and FUSEORGID in ({string.Join(",",orgIds)})";
            var res = DBUtils.ExecuteDataSet(ctx, sql);
            if (res == null || res.Tables.Count <= 0)
            {
                return null;
            }
            return res.Tables[0];
        }
        public OperateResultCollection Save(Context ctx, DynamicObject dy)
        {
            opResultCol = new OperateResultCollection();
            var updateInfo = dy["JALMEREN_OrgStockInfo"] as DynamicObjectCollection;
            List<SqlObject> sqlList = new List<SqlObject>();
            OperateResult orMsg = new OperateResult(); orMsg.PKValue = "save";
            var tabName = "TEMP_JALMEREN_OrgStockInfo";
            // A leftover scratch table is dropped and then recreated, so each save starts from an
            // empty table.
            var sql = string.Format($@"IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{tabName}')
DROP TABLE {tabName}
CREATE TABLE {tabName}(FORGID INT,FStock INT,FDeliveryOrg INT)");
            sqlList.Add(new SqlObject(sql, new List<SqlParam>()));
            // Each entry row becomes one parameterized insert, using the _Id values of its
            // organization, stock and delivery organization references.
            foreach (var item in updateInfo)
            {
                var insertSql = string.Format($" INSERT INTO {tabName}(FORGID,FStock,FDeliveryOrg) VALUES(@FORGID,@FStock,@FDeliveryOrg) ");
                sqlList.Add(new SqlObject(insertSql, new List<SqlParam>
                {
                    new SqlParam("@FORGID",KDDbType.Int32,item["FOrgId_Id"]),
                    new SqlParam("@FStock",KDDbType.Int32,item["FStock_Id"]),
                    new SqlParam("@FDeliveryOrg",KDDbType.Int32,item["FDeliveryOrg_Id"]),
                }));
            }
            try
            {
                DBUtils.ExecuteBatch(ctx, sqlList);
                // WHEN NOT MATCHED BY SOURCE deletes target rows that are absent from the saved
                // entries, so the table ends up mirroring the form; an empty entry list empties
                // the table.
                var updateSql = string.Format($@"/*dialect*/ MERGE INTO T_JALMEREN_UpdateOrgMatlInfo T
USING {tabName} s ON t.FORGID = s.FORGID
WHEN MATCHED THEN
UPDATE SET FStock = s.FStock,
FDeliveryOrg = s.FDeliveryOrg
WHEN NOT MATCHED THEN
INSERT VALUES(s.FORGID,s.FStock,s.FDeliveryOrg)
WHEN NOT MATCHED BY SOURCE THEN
DELETE;");
                DBUtils.Execute(ctx, updateSql);

                // The scratch table is dropped only on success; after a failure it stays until the
                // next Save drops it.
                sql = string.Format($@"IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{tabName}')
DROP TABLE {tabName}");
                DBUtils.Execute(ctx, sql);
            }
            catch(Exception ex)
            {
                // Any failure is returned as an unsuccessful result carrying the exception
                // message, not rethrown.
                orMsg.Message = ex.Message;
                orMsg.Name = "保存失败";
                orMsg.SuccessStatus = false;
                opResultCol.Add(orMsg);
                return opResultCol;
            }
            orMsg.Message = "";
            orMsg.Name = "保存成功";
            orMsg.SuccessStatus = true;
            opResultCol.Add(orMsg);
            return opResultCol;
        }

        public OperateResultCollection UpdateMatl(Context ctx)
        {
            opResultCol = new OperateResultCollection();
            OperateResult orMsg = new OperateResult(); orMsg.PKValue = "UpdateMatl";
            // Fills FSTOCKID only where it is zero or below, and only for materials used by an
            // organization in the table that also have a T_DEBD_MaterialDining row.
            var sql = $@"/*dialect*/UPDATE ms SET ms.FSTOCKID=a.FStock from T_JALMEREN_UpdateOrgMatlInfo A
INNER JOIN T_BD_MATERIAL m ON a.forgid = m.fuseorgid
INNER JOIN  t_BD_MaterialStock ms  ON   m.FMATERIALID = ms.FMATERIALID
INNER JOIN  T_DEBD_MaterialDining md  ON   m.FMATERIALID = md.FMATERIALID
WHERE ms.FSTOCKID<=0";
            int rows = DBUtils.Execute(ctx, sql);
            sql = $@"/*dialect*/UPDATE md SET md.FCDOrgId=a.FDeliveryOrg from T_JALMEREN_UpdateOrgMatlInfo A
INNER JOIN T_BD_MATERIAL m ON a.forgid = m.fuseorgid
INNER JOIN  T_DEBD_MaterialDining md  ON   m.FMATERIALID = md.FMATERIALID
WHERE md.FCDOrgId<=0";
            // The row counts of both updates are summed; a total of zero means nothing needed
            // filling and is still reported as success.
            rows += DBUtils.Execute(ctx, sql);
            if (rows <= 0)
            {
                orMsg.Message = "";
                orMsg.Name = "无数据需要更新！";
            }
            else
            {
                orMsg.Message = "";
                orMsg.Name = "更新成功！";
            }
            orMsg.SuccessStatus = true;
            opResultCol.Add(orMsg);
            return opResultCol;
        }
    }
}
