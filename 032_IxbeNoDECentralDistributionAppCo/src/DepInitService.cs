/*
 * Loads and saves two setup tables, T_SCMS_DepInit and T_SCMS_UserDepMap, using SQL text run
 * through DBUtils. Both save methods sort the incoming rows the same way. A dirty row with a
 * nonzero FID becomes an UPDATE, and a row whose FID is zero becomes an INSERT. The statements
 * then run as one batch. GetDepInitData and IsDepInit read distinct FOrgId/FDepId pairs from
 * T_SCMS_DepInit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CentralDistribution.Contracts;
using Kingdee.BOS.App.Data;
using System.Data;
using IxbeNo.DE.Common.BusinessEntity.CD;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public class DepInitService : IDepInitService
    {
        /// <summary>
        /// Returns every T_SCMS_DepInit row, all columns, ordered by FSeq ascending.
        /// </summary>
        public DynamicObjectCollection GetEntryDataDepInit(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select * from T_SCMS_DepInit order by FSeq asc ");
            DynamicObjectCollection dyObjs = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            return dyObjs;
        }

        /// <summary>
        /// Builds one statement per changed or new row and runs them together. Rows that are
        /// neither dirty nor new produce no SQL, and rows missing from the list are never deleted.
        /// </summary>
        public void SaveDepInit(Context ctx, List<DynamicObject> dyObjects)
        {
            StringBuilder sb = new StringBuilder();
            List<int> lstInsertRow = new List<int>();
            List<int> lstUpdateRow = new List<int>();
            List<string> lstSql = new List<string>();
            //判断添加或编辑
            for (int i = 0; i < dyObjects.Count; i++)
            {
                // A row with FID zero is inserted whether or not it is marked dirty. A clean row
                // with a nonzero FID is skipped.
                if (dyObjects[i].DataEntityState.DataEntityDirty && Convert.ToInt64(dyObjects[i]["FID"]) != 0)
                {
                    //编辑
                    lstUpdateRow.Add(i);
                }
                else if (Convert.ToInt64(dyObjects[i]["FID"]) == 0)
                {
                    //增加
                    lstInsertRow.Add(i);
                }
            }

            for (int i = 0; i < lstUpdateRow.Count; i++)
            {
                int rd = lstUpdateRow[i];
                // Updated rows are found by FOrgId and FDepId rather than FID. FDataType is always
                // set to 2, and single quotes in FStartDate are doubled inside its literal.
                sb.Append(string.Format(@"update T_SCMS_DepInit set FSeq={0},FStartDate='{1}', FDataType={2} where FOrgId={3} and FDepId={4} ", Convert.ToInt64(dyObjects[rd]["Seq"]), Convert.ToString(dyObjects[rd]["FStartDate"]).Replace("'", "''"), "2", Convert.ToInt64(dyObjects[rd]["FOrgId_Id"]), Convert.ToInt64(dyObjects[rd]["FDepId_Id"])));
                lstSql.Add(sb.ToString());
                sb.Clear();
            }

            for (int i = 0; i < lstInsertRow.Count; i++)
            {
                int rd = lstInsertRow[i];
                sb.Append("insert into T_SCMS_DepInit (FSeq, FOrgId, FDepId, FStartDate, FDataType) ");
                // FID is not in the column list, so its value comes from the table. FDataType is
                // written as the quoted text '2'.
                sb.AppendLine(string.Format(" values ({0},{1}, {2},'{3}','{4}')", Convert.ToInt64(dyObjects[rd]["Seq"]), Convert.ToInt64(dyObjects[rd]["FOrgId_Id"]), Convert.ToInt64(dyObjects[rd]["FDepId_Id"]), Convert.ToString(dyObjects[rd]["FStartDate"]).Replace("'", "''"), "2"));
                lstSql.Add(sb.ToString());
                sb.Clear();
            }

            // All updates run before the inserts because of the order in which lstSql was filled.
            DBUtils.ExecuteBatch(ctx, lstSql, lstSql.Count);
        }

        /// <summary>
        /// True as soon as T_SCMS_DepInit holds any row at all, for any organization.
        /// </summary>
        public bool IsDepInit(Context ctx)
        {
            DynamicObjectCollection dyObjs = DBUtils.ExecuteDynamicObject(ctx, string.Format(@"select distinct FOrgId,FDepId from T_SCMS_DepInit "));
            return dyObjs != null && dyObjs.Count > 0;
        }

        /// <summary>
        /// Returns one DepInitEditEntity per organization that has rows, carrying the list of its
        /// department ids.
        /// </summary>
        public List<DepInitEditEntity> GetDepInitData(Context ctx, List<long> ForgIds)
        {
            List<DepInitEditEntity> lstRet = new List<DepInitEditEntity>();
            Dictionary<long, List<long>> dicDate = new Dictionary<long, List<long>>();
            StringBuilder sb = new StringBuilder();
            // The ids are joined with commas into the IN list.
            sb.AppendLine(string.Format(@"select distinct FOrgId,FDepId from T_SCMS_DepInit where FOrgId in ({0}) ", string.Join<long>(",", ForgIds)));
            DynamicObjectCollection dyObjs = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            if (dyObjs != null)
            {
                foreach (DynamicObject dy in dyObjs)
                {
                    // Groups by org, and because the query is distinct, each org/department pair
                    // shows up only once in its list.
                    if (dicDate.Keys.Contains(Convert.ToInt64(dy["FOrgId"])))
                    {
                        dicDate[Convert.ToInt64(dy["FOrgId"])].Add(Convert.ToInt64(dy["FDepId"]));
                    }
                    else
                    {
                        dicDate.Add(Convert.ToInt64(dy["FOrgId"]), new List<long> { Convert.ToInt64(dy["FDepId"]) });
                    }
                }
            }
            // The output order follows the dictionary's enumeration order.
            foreach (KeyValuePair<long, List<long>> kv in dicDate)
            {
                DepInitEditEntity mode = new DepInitEditEntity();
                mode.FOrgId = kv.Key;
                mode.FDeptIds = kv.Value;
                lstRet.Add(mode);
            }
            return lstRet;
        }

        #region 员工仓库
        /// <summary>
        /// Returns every T_SCMS_UserDepMap row ordered by FSeq.
        /// </summary>
        public DynamicObjectCollection GetEntryDataUserDepMap(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select * from T_SCMS_UserDepMap order by FSeq asc");
            DynamicObjectCollection dyObjs = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            return dyObjs;
        }

        public void SaveUserDepMap(Context ctx, DynamicObjectCollection dyObjects, List<string> lstDelFid)
        {
            // Only a null collection returns early; an empty one still runs the deletions in
            // lstDelFid.
            if (dyObjects == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            List<int> lstInsertRow = new List<int>();
            List<int> lstUpdateRow = new List<int>();
            List<string> lstSql = new List<string>();
            //判断添加或编辑
            for (int i = 0; i < dyObjects.Count; i++)
            {
                if (dyObjects[i].DataEntityState.DataEntityDirty && Convert.ToInt64(dyObjects[i]["FID"]) != 0)
                {
                    //编辑
                    lstUpdateRow.Add(i);
                }
                else if (Convert.ToInt64(dyObjects[i]["FID"]) == 0)
                {
                    //增加
                    lstInsertRow.Add(i);
                }
            }

            for (int i = 0; i < lstUpdateRow.Count; i++)
            {
                int rd = lstUpdateRow[i];
                // Unlike SaveDepInit, updates here match on FID, and all five mapped columns are
                // rewritten.
                sb.Append(string.Format(@"update T_SCMS_UserDepMap set FSeq={0},FOrgId={1}, FDepId={2},FUserId={3}, FStockId={4} where FID={5} ", Convert.ToInt64(dyObjects[rd]["Seq"]), Convert.ToInt64(dyObjects[rd]["FOrgId_Id"]), Convert.ToInt64(dyObjects[rd]["FDepId_Id"]), Convert.ToInt64(dyObjects[rd]["FUserId_Id"]), Convert.ToInt64(dyObjects[rd]["FStockId_Id"]), Convert.ToInt64(dyObjects[rd]["FID"])));
                lstSql.Add(sb.ToString());
                sb.Clear();
            }

            for (int i = 0; i < lstInsertRow.Count; i++)
            {
                int rd = lstInsertRow[i];
                sb.Append("insert into T_SCMS_UserDepMap (FSeq,FOrgId, FDepId, FUserId, FStockId) ");
                sb.AppendLine(string.Format(" values ({0}, {1}, {2}, {3}, {4})", Convert.ToInt64(dyObjects[rd]["Seq"]), Convert.ToInt64(dyObjects[rd]["FOrgId_Id"]), Convert.ToInt64(dyObjects[rd]["FDepId_Id"]), Convert.ToInt64(dyObjects[rd]["FUserId_Id"]), Convert.ToInt64(dyObjects[rd]["FStockId_Id"])));
                lstSql.Add(sb.ToString());
                sb.Clear();
            }

            // Inserts and updates run first; the deletes follow in a separate call.
            DBUtils.ExecuteBatch(ctx, lstSql, lstSql.Count);

            // Each FID is quoted with single quotes doubled, and null entries become empty
            // strings, before they are joined into the IN list.
            DBUtils.Execute(ctx, string.Format(@"/*dialect*/ delete [T_SCMS_UserDepMap] where FID in ('{0}')", string.Join("','", lstDelFid.Select(f => (f ?? string.Empty).Replace("'", "''")))));
        }
        #endregion
    }
}
