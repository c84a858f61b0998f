/*
 * Runs inside delete and save operations to record removed or changed detail rows in tables. For
 * food definitions, it also keeps the combo sub-item default selections in step. In
 * BeginOperationTransaction, food entities are compared with their stored combine rows. Entry ids
 * to select, unselect or log as deleted are collected into instance lists, and every other entity
 * goes to the deleted-record helper. CheckFoodCombSelectDel also pulls in child entries linked by
 * FMasterId when that column exists. EndOperationTransaction then turns the lists into SQL and
 * runs it in one batch, so the Begin step must run first on the same plug-in instance.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 明细删除的记录（替代触发器）
    /// </summary>
    [Description("明细删除的记录（替代触发器）")]
    public class DeletedDetialsRecord : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Each entity is handled on its own. Food definitions fill the lists through
        /// CheckFoodCombSelectDel, and everything else is written by DeletedRecordServiceHelper.
        /// </summary>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);

            if (e.DataEntitys != null)
            {
                // Every entity in the operation is examined and logged.
                foreach (var dataEntity in e.DataEntitys)
                try
                {
                    // The data entity type's string form picks the branch; only the exact name
                    // POS_FoodDEF takes the food path.
                    var entityName = dataEntity.GetDataEntityType().ToString();
                    switch (entityName)
                    {
                        case "POS_FoodDEF":
                            CheckFoodCombSelectDel(dataEntity);
                            break;
                        default:
                            DeletedRecordServiceHelper.InsertDeletedRecord(Context, dataEntity, BusinessInfo);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The operation is cancelled and a new exception carrying only the message is
                    // thrown, which also stops the loop before any remaining entities.
                    e.CancelOperation = true;
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Only the first entity's type decides whether the collected food lists are written. All
        /// food entities of the operation are therefore flushed together in one batch here.
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            if (e.DataEntitys != null)
            {
                try
                {
                    // An empty entity array makes this index throw, and the catch below rethrows
                    // it as a plain exception.
                    DynamicObject dataEntity = e.DataEntitys[0];
                    var entityName = dataEntity.GetDataEntityType().ToString();
                    switch (entityName)
                    {
                        case "POS_FoodDEF":
                            InsertFoodCombSelectDel();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 套餐子菜品默认选中 删除的记录
        /// </summary>
        List<string> delEntryIdList = new List<string>();
        /// <summary>
        /// The lists without the m_ prefix hold entry ids to mark default, mark non-default, or log
        /// as deleted. The m_ lists hold only the child entries found for those ids through
        /// FMasterId. All six are filled in Begin and read in End, and nothing here clears them.
        /// </summary>
        List<string> selectEntryIdList = new List<string>();
        List<string> unSelectEntryIdList = new List<string>();
        List<string> m_delEntryIdList = new List<string>();
        List<string> m_selectEntryIdList = new List<string>();
        List<string> m_unSelectEntryIdList = new List<string>();
        /// <summary>
        /// Compares the food's combine entries in memory with the rows stored for this food before
        /// the save. The default-flag transitions it finds are sorted into the instance lists.
        /// </summary>
        private void CheckFoodCombSelectDel(DynamicObject dataEntity)
        {
            var foodCombEntrys = (DynamicObjectCollection)dataEntity["FoodCombineEntry"];
            // A food with no current combine rows returns here, before its DeleteRows are read.
            if (foodCombEntrys.Count <= 0) return;
            var deleteRows = foodCombEntrys.DeleteRows;
            var foodId = dataEntity["Id"].ToString();
            // FOLDDEFAULT in the stored rows serves as each entry's previous default flag, and
            // MUTEXGROUP as its previous mutex group.
            var sql = string.Format(@"select FENTRYID, MUTEXGROUP, FOLDDEFAULT from pos_foodcombine where foodid = {0}", foodId);
            var oldDBFoodComb = DBUtils.ExecuteDynamicObject(Context, sql);

            foreach (var item in deleteRows)
            {
                var oldRowItem = oldDBFoodComb.FirstOrDefault(x => x["FENTRYID"].ToString() == item["Id"].ToString());
                //如果是删除的当前分录行具有默认选中状态，则直接进行插入
                if (oldRowItem != null && Convert.ToInt32(oldRowItem["FOLDDEFAULT"]) == 1)
                    delEntryIdList.Add(item["Id"].ToString());
            }
            // Example: a stored row with FOLDDEFAULT 1 that is now unchecked goes to both the
            // unselect and delete lists. A newly added checked row has no stored match, so it
            // counts as not previously default and goes to the select list.
            foreach (var foodCombRow in foodCombEntrys)
            {
                var entityRowId = foodCombRow["Id"].ToString();
                var oldRowItem = oldDBFoodComb.FirstOrDefault(x => x["FENTRYID"].ToString() == entityRowId);
                var isDefaultFood = Convert.ToBoolean(foodCombRow["FIsDefaultFood"]);
                var isOldDefaulFood = oldRowItem != null && Convert.ToInt32(oldRowItem["FOLDDEFAULT"]) == 1;
                var mutexGroup = Convert.ToInt32(foodCombRow["FMutexGroup"]);

                //非默认->默认 选中
                if (isDefaultFood && !isOldDefaulFood)
                {
                    selectEntryIdList.Add(entityRowId);
                    continue;
                }
                //默认->非默认
                if (!isDefaultFood && isOldDefaulFood)
                {
                    unSelectEntryIdList.Add(entityRowId);
                    delEntryIdList.Add(entityRowId);
                    continue;
                }
                //状态未改变
                if (isDefaultFood)
                {
                    //互斥组改变
                    if (isOldDefaulFood && mutexGroup != Convert.ToInt32(oldRowItem["MUTEXGROUP"]))
                        delEntryIdList.Add(entityRowId);//之前选中的也进行删除
                    continue;
                }
            }

            // Each list is widened with its child entries, and the children are also kept
            // separately in the matching m_ list.
            SetFoodCombineSelectAllocate(selectEntryIdList, m_selectEntryIdList);
            SetFoodCombineSelectAllocate(unSelectEntryIdList, m_unSelectEntryIdList);
            SetFoodCombineSelectAllocate(delEntryIdList, m_delEntryIdList);
        }
        /// <summary>
        /// Looks up entries whose FMasterId is one of the given entry ids. Each one is appended
        /// both to the given list, so it is processed like its parent, and to the target list.
        /// </summary>
        private void SetFoodCombineSelectAllocate(List<string> masterIDList, List<string> targetList)
        {
            if (masterIDList.Count == 0) return;
            // Reads the SQL Server catalog to see whether POS_FoodCombine has an FMasterId column;
            // if it does not, neither list changes.
            string select = "/*dialect*/ select COUNT(1) from SysColumns where name='FMasterId' and ID=Object_ID('POS_FoodCombine')";
            var columnCount = DBUtils.ExecuteScalar(Context, select, 0);
            if (columnCount <= 0) return;

            select = string.Format(@"SELECT FENTRYID FROM POS_FOODCOMBINE WHERE FMasterId IN ({0})", string.Join(",", masterIDList));
            var re = DBUtils.ExecuteDynamicObject(Context, select);
            foreach (var item in re)
            {
                var entryId = item["FENTRYID"].ToString();
                // Example: with masterIDList [10] and rows 21 and 22 having FMasterId 10,
                // masterIDList becomes [10,21,22] and targetList gets [21,22].
                masterIDList.Add(entryId);
                targetList.Add(entryId);
            }
        }
        /// <summary>
        /// Builds every statement into one list and executes it once at the end. The existence
        /// checks for the deletion log, however, run immediately against the database.
        /// </summary>
        public void InsertFoodCombSelectDel()
        {
            StringBuilder strSql = new StringBuilder();
            List<SqlObject> list = new List<SqlObject>();
            //删除
            if (delEntryIdList.Count > 0)
            {
                // Distinct keeps one deletion-log statement per entry id, even when an id was
                // added by more than one rule.
                foreach (var entry in delEntryIdList.Distinct())
                {
                    strSql.Clear();
                    // An entry already in the deletion log only has its modify date refreshed.
                    if (DBUtils.ExecuteScalar<int>(Context, "SELECT 1 FROM POS_FoodCombSelect_Del WHERE FID = " + entry, 0) > 0)
                    {
                        strSql.AppendLine("UPDATE POS_FoodCombSelect_Del SET FMODIFYDATE = GETDATE() WHERE FID = " + entry);
                        list.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    }
                    else
                    {
                        // A new log row takes the entry id and uses the food definition's use
                        // organization as the shop.
                        strSql.AppendLine($@"INSERT POS_FoodCombSelect_Del(FGUID,FID,FMODIFYDATE,FSHOPID)
                SELECT NEWID(), FENTRYID, GETDATE(), HA.FUSEORGID FROM POS_FoodCombine D
                INNER JOIN POS_FOODDEF HA ON HA.FOODID = D.FOODID
                WHERE D.FENTRYID = " + entry);
                        list.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    }
                }
                // These statements run only when child entries were found. They are issued once
                // per id in delEntryIdList, duplicates included.
                if (m_delEntryIdList.Count > 0)
                {
                    foreach (var entry in delEntryIdList)
                    {
                        strSql.Clear();
                        strSql.AppendLine(string.Format("UPDATE POS_FOODCOMBINE SET FISDEFAULTFOOD = FISDEFAULTFOOD WHERE FENTRYID IN ({0})", $"{entry}"));
                        list.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    }
                }
            }
            if (selectEntryIdList.Count > 0)
            {
                strSql.Clear();
                // FOLDDEFAULT is written together with FISDEFAULTFOOD, so the next save's
                // comparison, which reads FOLDDEFAULT as the old state, sees the current state.
                strSql.AppendLine(string.Format("UPDATE POS_FoodCombine SET FISDEFAULTFOOD = 1, FOLDDEFAULT = 1 WHERE FENTRYID IN ({0})", string.Join(",", selectEntryIdList)));
                list.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            if (unSelectEntryIdList.Count > 0)
            {
                strSql.Clear();
                strSql.AppendLine(string.Format("UPDATE POS_FoodCombine SET FISDEFAULTFOOD = 0, FOLDDEFAULT = 0 WHERE FENTRYID IN ({0})", string.Join(",", unSelectEntryIdList)));
                list.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            //主菜品设为默认 将相同互斥组的默认选中批量插入到删除表
            if (m_selectEntryIdList.Count > 0)
            {
                strSql.Clear();
                // For each selected child entry, other rows of the same food and mutex group that
                // are still default are inserted into the deletion log, or have their date
                // refreshed if already logged. The log key is entry id and shop.
                strSql.Append(string.Format(@"/*dialect*/ MERGE POS_FoodCombSelect_Del T
USING (SELECT  NEWID() FGUID ,
            A.FENTRYID ,
            GETDATE() FMODIFYDATE ,
            FD.FUSEORGID,
            0 FSWITCHFLAG
    FROM    POS_FOODCOMBINE A
            INNER JOIN POS_FOODDEF FD ON A.FOODID = FD.FOODID
            INNER JOIN ( SELECT FC.FENTRYID ,
                                FC.MUTEXGROUP ,
                                FC.FOODID
                         FROM   POS_FOODCOMBINE FC
                         WHERE  FC.FENTRYID IN ({0})
                       ) B ON A.FENTRYID <> B.FENTRYID--同互斥组除了Max(FentryID)的其他数据
                              AND A.FOODID = B.FOODID
                              AND A.MUTEXGROUP = B.MUTEXGROUP
    WHERE   A.FISDEFAULTFOOD = 1) S
ON T.FID = S.FENTRYID
    AND T.FShopID = S.FUSEORGID
WHEN MATCHED THEN
    UPDATE SET T.FMODIFYDATE = GETDATE()
WHEN NOT MATCHED THEN
    INSERT ( FGUID ,
             FID ,
             FMODIFYDATE ,
             FShopID ,
             FSWITCHFLAG
           )
    VALUES ( S.FGUID ,
             S.FENTRYID ,
             S.FMODIFYDATE ,
             S.FUSEORGID ,
             S.FSWITCHFLAG
            );", string.Join(",", m_selectEntryIdList)));
                // In the same command, those same other rows are then made non-default. The
                // selected rows themselves are excluded by the FENTRYID inequality.
                strSql.Append(string.Format(@"    UPDATE A SET FISDEFAULTFOOD = 0, FOLDDEFAULT = 0
    FROM    POS_FOODCOMBINE A
            INNER JOIN ( SELECT FC.FENTRYID ,
                                FC.MUTEXGROUP ,
                                FC.FOODID
                         FROM   POS_FOODCOMBINE FC
                         WHERE  FC.FENTRYID IN ({0})
                       ) B ON A.FENTRYID <> B.FENTRYID--同互斥组除了Max(FentryID)的其他数据
                              AND A.FOODID = B.FOODID
                              AND A.MUTEXGROUP = B.MUTEXGROUP
    WHERE   A.FISDEFAULTFOOD = 1", string.Join(",", m_selectEntryIdList)));
                list.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            //主菜品取消默认 将其下的子菜品选项全部默认删除状态
            if (m_unSelectEntryIdList.Count > 0)
            {
                strSql.Clear();
                // For each food and mutex group of an unselected child entry where no row remains
                // default, the row with the largest entry id has both flags written as 0.
                strSql.Append(string.Format(@"UPDATE POS_FOODCOMBINE SET FISDEFAULTFOOD = 0, FOLDDEFAULT = 0
WHERE FENTRYID IN (
    SELECT  MAX(FENTRYID) FENTRYID
    FROM    POS_FOODCOMBINE C
            INNER JOIN ( SELECT FC.MUTEXGROUP ,
                                FC.FOODID
                         FROM   POS_FOODCOMBINE FC
                         WHERE  FC.FENTRYID IN ({0})
                       ) B ON C.FOODID = B.FOODID
                              AND C.MUTEXGROUP = B.MUTEXGROUP
    GROUP BY C.MUTEXGROUP ,
            C.FOODID
    HAVING  SUM(CONVERT(INT, C.FISDEFAULTFOOD)) = 0)", string.Join(",", m_unSelectEntryIdList)));
                list.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            // Nothing is executed when no statement was queued.
            if (list.Count > 0) DBUtils.ExecuteBatch(Context, list);
        }
    }
}
