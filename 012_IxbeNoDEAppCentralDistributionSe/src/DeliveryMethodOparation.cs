/*
 * Keeps the delivery-method table in step with the FSCMS_DeliveryMethod entries inside the
 * operation transaction. BeginOperationTransaction passes the entry rows to Save. Save reads every
 * current table row through GetEntryData and sorts rows into insert, update and delete sets with
 * GetOpObjs. It then builds one SQL statement per row and runs them all in one batch. ENTITY_NAME
 * is the table name shared by the read and every write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 配送方式设置操作插件
    /// </summary>
    [Description("配送方式设置服务器端插件")]
    public class DeliveryMethodOparation : AbstractOperationServicePlugIn
    {
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            DynamicObject[] dataEntities = e.DataEntitys;
            // Only dataEntities[0] is read, so if one operation carries several entities, only the
            // first one's entries reach Save.
            DynamicObjectCollection dyObjects = dataEntities[0]["FSCMS_DeliveryMethod"] as DynamicObjectCollection;
            Save(this.Context, dyObjects);
        }

        /// <summary>
        /// The read in GetEntryData and the INSERT, UPDATE and DELETE statements in Save all use
        /// this table name.
        /// </summary>
        static string ENTITY_NAME = "T_SCMS_DELIVERYMETHOD";

        /// <summary>
        /// 保存方法
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dyObjects"></param>
        /// <returns></returns>
        public bool Save(Context ctx, DynamicObjectCollection dyObjects)
        {
            // Example: table rows FID 5 and 6 against form rows FID 5 and FID 0 give an UPDATE for
            // 5, a DELETE for 6 and an INSERT for the new row.
            List<string> sqlList = new List<string>();
            StringBuilder sb = new StringBuilder();
            DynamicObjectCollection dyExists = GetEntryData(ctx);
            Hashtable opObjs = GetOpObjs(dyExists, dyObjects);
            DynamicObjectCollection insObjects = opObjs["ins"] as DynamicObjectCollection;
            DynamicObjectCollection updObjects = opObjs["upd"] as DynamicObjectCollection;
            DynamicObjectCollection delObjects = opObjs["del"] as DynamicObjectCollection;
            //执行新增的
            foreach (DynamicObject item in insObjects)
            {
                // 执行新增操作
                sb.AppendLine(string.Format("INSERT INTO {0} (FORGID,FISDELIVERY,FISGIVE) VALUES ({1},'{2}','{3}');",
                    ENTITY_NAME,Convert.ToInt32(item["FORG_ID"]),Convert.ToInt32(item["FISDELIVERY"]),Convert.ToInt32(item["FISGIVE"])));
                // The builder is copied into the list and then cleared, so each list item holds
                // exactly one statement. FISDELIVERY and FISGIVE are converted to int and written
                // as quoted literals, so a value of 1 becomes '1'.
                sqlList.Add(sb.ToString());
                sb.Clear();
            }
            //执行修改
            foreach (DynamicObject item in updObjects)
            {
                sb.AppendLine(string.Format("UPDATE {0} SET FORGID={1},FISDELIVERY='{2}',FISGIVE='{3}' WHERE FID={4};",
                    ENTITY_NAME, Convert.ToInt32(item["FORG_ID"]),Convert.ToInt32(item["FISDELIVERY"]),Convert.ToInt32(item["FISGIVE"]), Convert.ToInt32(item["FID"])));
                sqlList.Add(sb.ToString());
                sb.Clear();
            }
            //执行删除
            foreach (DynamicObject item in delObjects)
            {
                sb.AppendLine(string.Format("DELETE FROM {0} WHERE FID={1};",
                    ENTITY_NAME, Convert.ToInt32(item["FID"])));
                sqlList.Add(sb.ToString());
                sb.Clear();
            }
            // The batch size equals the list length, so every statement goes in one batch. Save
            // returns true whatever the counts were, including when all three sets are empty.
            DBUtils.ExecuteBatch(ctx, sqlList, sqlList.Count);
            return true;
        }

        /// <summary>
        /// 获取分录数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetEntryData(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            // There is no WHERE clause, so the whole table counts as the current set that the form
            // rows are compared against. NOLOCK reads without taking shared locks.
            sb.AppendLine("SELECT DM.FID,DM.FORGID,DM.FISDELIVERY,DM.FISGIVE");
            sb.AppendLine(string.Format(" FROM {0} DM WITH (NOLOCK) ", ENTITY_NAME));
            DynamicObjectCollection dyDatas = DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, CommandType.Text);
            return dyDatas;
        }

        /// <summary>
        /// Nested loops match rows on FID. An existing row with a matching form row puts that form
        /// row into upd; an existing row with no match goes into del. A form row with FID 0 goes
        /// into ins. A form row with a non-zero FID that is absent from the table ends up in none
        /// of the three sets. The work grows with existing rows times form rows.
        /// </summary>
        private Hashtable GetOpObjs(DynamicObjectCollection dyExists, DynamicObjectCollection dyObjects)
        {
            Hashtable result = new Hashtable();
            DynamicObjectCollection insObjects = new DynamicObjectCollection(dyObjects.DynamicCollectionItemPropertyType, null);
            DynamicObjectCollection updObjects = new DynamicObjectCollection(dyObjects.DynamicCollectionItemPropertyType, null);
            // ins and upd use the form rows' item type, and del uses the query rows' type, because
            // each set holds rows from that source.
            DynamicObjectCollection delObjects = new DynamicObjectCollection(dyExists.DynamicCollectionItemPropertyType, null);
            int dyExistsFid, dyObjectsFid;
            bool isUpObjects;
            foreach (DynamicObject dyExist in dyExists)
            {
                dyExistsFid = Convert.ToInt32(dyExist["FID"]);
                isUpObjects = false;
                foreach (DynamicObject dyObject in dyObjects)
                {
                    dyObjectsFid = Convert.ToInt32(dyObject["FID"]);
                    if (dyExistsFid == dyObjectsFid)
                    {
                        isUpObjects = true;
                        updObjects.Add(dyObject);
                        // The loop stops at the first match, so if two form rows share an FID,
                        // only the first is queued for update.
                        break;
                    }
                }
                if (!isUpObjects)
                {
                    delObjects.Add(dyExist);
                }
            }
            foreach (DynamicObject dyObject in dyObjects)
            {
                dyObjectsFid = Convert.ToInt32(dyObject["FID"]);
                if (dyObjectsFid == 0)
                {
                    insObjects.Add(dyObject);
                }
            }
            // Save looks these sets up by the keys "ins", "upd" and "del", so the names here must
            // match its casts.
            result.Add("ins", insObjects);
            result.Add("upd", updObjects);
            result.Add("del", delObjects);
            return result;
        }

    }
}
