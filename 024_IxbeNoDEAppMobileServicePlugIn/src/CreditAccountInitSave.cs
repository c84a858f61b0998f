/*
 * Saves the credit account initialization entries of a bill straight into the
 * T_SCMS_CREDITACCOUNTINIT table, inside the save operation's transaction.
 * BeginOperationTransaction takes the entry collection of the first data entity and hands it to
 * Save. Save loads the table's rows whose FSTATUS is 0 and uses GetOpObjs to sort the incoming
 * rows into inserts, updates and deletes. It then runs all resulting statements as one batch. New
 * rows get their keys from a database sequence named after the table before their INSERT is built.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using System.Text;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn
{
    [Description("信用账户初始化服务器端插件")]
    public class CreditAccountInitSave : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Table that every statement here reads or writes; the same string is also the sequence
        /// name used in GenIds.
        /// </summary>
        private static string ENTITY_NAME = "T_SCMS_CREDITACCOUNTINIT";

        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            DynamicObject[] objs = e.DataEntitys;
            // Only the entry collection of the first data entity is saved; entities after index 0
            // are not read.
            DynamicObjectCollection dyObjects = objs[0]["FSCMS_CreditAccountInit"] as DynamicObjectCollection;
            this.Save(this.Context, dyObjects);

        }

        /// <summary>
        /// 保存所有条目
        /// </summary>
        /// <param name="dyObjects"></param>
        public bool Save(Context ctx, DynamicObjectCollection dyObjects)
        {
            List<string> sqls = new List<string>();
            StringBuilder sbSQLs = new StringBuilder();

            // Only rows with FSTATUS 0 are loaded, so rows already set to 1 in the table are never
            // updated or deleted here.
            DynamicObjectCollection dyExists = GetEntryData(ctx);

            //便利打上标签
            Hashtable hs = this.GetOpObjs(dyExists, dyObjects);
            DynamicObjectCollection insObjs = hs["ins"] as DynamicObjectCollection;
            DynamicObjectCollection updObjs = hs["upd"] as DynamicObjectCollection;
            DynamicObjectCollection delObjs = hs["del"] as DynamicObjectCollection;
            if (insObjs.Count > 0)
            {
                int index = 0;
                // One sequence value is requested per new row, so ids[index] lines up with the
                // order of insObjs.
                List<long> ids = GenIds(ctx, insObjs.Count);
                foreach (var obj in insObjs)
                {
                    // Writes the generated key back into the entry object, so the in-memory entry
                    // carries the same FID as the inserted row.
                    obj["FID"] = ids[index];
                    // FDATE is placed inside quotes using the value's string form; org and
                    // department ids are converted to int and amounts to decimal.
                    sbSQLs.AppendLine(string.Format("INSERT INTO {0} (FID,FORGID,FDEPTID,FCREDITAMOUNT,FREMAININGAMOUNT,FDATE) VALUES ({1},{2},{3},{4},{5},'{6}');", ENTITY_NAME, ids[index], Convert.ToInt32(obj["FORG_ID"]), Convert.ToInt32(obj["FDEPT_ID"]), Convert.ToDecimal(obj["FCREDITAMOUNT"]), Convert.ToDecimal(obj["FREMAININGAMOUNT"]), obj["FDATE"]));
                    sqls.Add(sbSQLs.ToString());
                    // The builder is cleared after each statement, so every list item holds
                    // exactly one statement.
                    sbSQLs.Clear();
                    index++;
                }
            }
            foreach (var obj in updObjs)
            {
                sbSQLs.AppendLine(string.Format("UPDATE {0} SET FORGID={1},FDEPTID={2},FCREDITAMOUNT={3},FREMAININGAMOUNT={4},FDATE='{5}' WHERE FID={6};", ENTITY_NAME, Convert.ToInt32(obj["FORG_ID"]), Convert.ToInt32(obj["FDEPT_ID"]), Convert.ToDecimal(obj["FCREDITAMOUNT"]), Convert.ToDecimal(obj["FREMAININGAMOUNT"]), obj["FDATE"], Convert.ToInt32(obj["FID"])));
                sqls.Add(sbSQLs.ToString());
                sbSQLs.Clear();
            }
            foreach (var obj in delObjs)
            {
                sbSQLs.AppendLine(string.Format("DELETE FROM {0} WHERE FID={1};", ENTITY_NAME, Convert.ToInt32(obj["FID"])));
                sqls.Add(sbSQLs.ToString());
                sbSQLs.Clear();
            }
            // All inserts, updates and deletes go to the database in one batch, with the batch
            // size equal to the statement count.
            DBUtils.ExecuteBatch(ctx, sqls, sqls.Count);

            // The result is always true.
            return true;
        }
        /// <summary>
        /// 获取自增ID
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<long> GenIds(Context ctx, int count)
        {
            IDBService dbobj = ServiceFactory.GetService<IDBService>(ctx);
            // Reserves count values from the sequence named after the table and returns them as a
            // list.
            return dbobj.GetSequenceInt64(ctx, ENTITY_NAME, count).ToList();
        }

        public DynamicObjectCollection GetEntryData(Context ctx)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine("SELECT FID,FORGID,FDEPTID,FCREDITAMOUNT,FREMAININGAMOUNT,FDATE,FSTATUS ");
            strSQL.AppendLine(string.Format(" FROM {0} ", ENTITY_NAME));
            strSQL.AppendLine("WHERE FSTATUS=0 ");
            return DBUtils.ExecuteDynamicObject(ctx, strSQL.ToString());
        }

        /// <summary>
        /// Returns a Hashtable with the keys "ins", "upd" and "del", matching rows by FID. Example:
        /// the table holds FID 10 and 11, and the bill has FID 10 with FSTATUS 0 plus a new row
        /// whose FID matches no table row. Row 10 goes to upd. Row 11 goes to del because no
        /// incoming row has its FID. The new row goes to ins. Incoming rows with FSTATUS 1 are
        /// never inserted or updated, but a match with one still keeps its table row from being
        /// deleted.
        /// </summary>
        private Hashtable GetOpObjs(DynamicObjectCollection dyExists, DynamicObjectCollection dyObjects)
        {
            Hashtable hs = new Hashtable();

            DynamicObjectCollection insObjs = new DynamicObjectCollection(dyObjects.DynamicCollectionItemPropertyType);
            DynamicObjectCollection updObjs = new DynamicObjectCollection(dyObjects.DynamicCollectionItemPropertyType);
            // The delete collection holds table rows, so it uses the item type of the query result
            // rather than the entry type.
            DynamicObjectCollection delObjs = new DynamicObjectCollection(dyExists.DynamicCollectionItemPropertyType);

            foreach (var item in dyExists)
            {
                int iD = Convert.ToInt32(item["FID"]);
                //之前存在的条目，可能会是被修改过的
                bool boolAny = false;
                foreach (var itemObj in dyObjects)
                {
                    int oID = Convert.ToInt32(itemObj["FID"]);
                    // FID values are compared as int after Convert.ToInt32.
                    if (iD == oID)
                    {
                        boolAny = true;
                        int fSTATUS = Convert.ToInt32(itemObj["FSTATUS"]);
                        if (fSTATUS != 1)
                        {
                            updObjs.Add(itemObj);
                            // Stops at the first matching row that can be updated; a matching row
                            // with FSTATUS 1 does not stop the search.
                            break;
                        }
                    }
                }
                // A table row whose FID appears on no incoming row has been removed from the bill,
                // so its table row is deleted.
                if (!boolAny)
                {
                    delObjs.Add(item);
                }
            }
            foreach (var itemObj in dyObjects)
            {
                //之前不存在的条目，标记为rowState为append
                bool boolAny = true;
                int fSTATUS = Convert.ToInt32(itemObj["FSTATUS"]);
                // Rows with FSTATUS 1 are skipped entirely here.
                if (fSTATUS != 1)
                {
                    int oID = Convert.ToInt32(itemObj["FID"]);
                    foreach (var item in dyExists)
                    {
                        int iD = Convert.ToInt32(item["FID"]);
                        if (iD == oID)
                        {
                            boolAny = false;
                        }
                    }
                    // Only rows whose FID matches no loaded table row are inserted.
                    if (boolAny)
                    {
                        insObjs.Add(itemObj);
                    }
                }
            }
            hs.Add("ins", insObjs);
            hs.Add("upd", updObjs);
            hs.Add("del", delObjs);
            return hs;
        }
    }

}
