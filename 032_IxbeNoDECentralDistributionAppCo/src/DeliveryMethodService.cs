/*
 * Keeps the T_SCMS_DELIVERYMETHOD table, one row per organization with two integer flags, in step
 * with rows edited in a grid. GetEntryData reads the whole table. Save reads it again and lets
 * GetOpObjs split the incoming rows against it by FID into inserts, updates and deletes. It turns
 * each of those into literal SQL text and runs them all in one batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 休息日送货
    /// </summary>
    class DeliveryMethodService : IDeliveryMethodService
    {
        /// <summary>
        /// Table name formatted into every query and statement below.
        /// </summary>
        string ENTITY_NAME = "T_SCMS_DELIVERYMETHOD";


        public DynamicObjectCollection GetEntryData(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT DM.FID,DM.FORGID,DM.FISDELIVERY,DM.FISGIVE");
            // NOLOCK reads without taking shared locks, so uncommitted rows from other sessions
            // can appear in the result.
            sb.AppendLine(string.Format(" FROM {0} DM WITH (NOLOCK) ", ENTITY_NAME));

            DynamicObjectCollection objCollect = DBUtils.ExecuteDynamicObject(
                ctx, sb.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            return objCollect;
        }

        /// <summary>
        /// Save always returns true; a failure in the batch surfaces as an exception, not as false.
        /// </summary>
        public bool Save(Context ctx, DynamicObjectCollection dyObjects)
        {
            List<string> sqls = new List<string>();
            StringBuilder strSql = new StringBuilder();

            // The stored rows are read again here so the diff compares against the table as it is
            // now, not as the grid first loaded it.
            DynamicObjectCollection dyExists = GetEntryData(ctx);
            Hashtable hashObjs = GetOpObjs(dyExists, dyObjects);

            //新增的数据
            DynamicObjectCollection dyIns = hashObjs["ins"] as DynamicObjectCollection;

            //修改的数据
            DynamicObjectCollection dyUpd = hashObjs["upd"] as DynamicObjectCollection;

            //删除的数据
            DynamicObjectCollection dyDel = hashObjs["del"] as DynamicObjectCollection;

            foreach (DynamicObject dy in dyIns)
            {
                // Incoming rows carry the organization under FORG_ID, not FORGID, and every value
                // passes through Convert.ToInt32, so a non-numeric value throws before any SQL
                // runs; the flags are written as quoted integers such as '1'.
                strSql.AppendLine(string.Format("INSERT INTO {0} (FORGID,FISDELIVERY,FISGIVE) VALUES ({1},'{2}','{3}');", ENTITY_NAME,
                    Convert.ToInt32(dy["FORG_ID"]),
                    Convert.ToInt32(dy["FISDELIVERY"]),
                    Convert.ToInt32(dy["FISGIVE"])));
                sqls.Add(strSql.ToString());
                // Clearing the builder keeps exactly one statement in each list entry.
                strSql.Clear();
            }

            foreach (DynamicObject dy in dyUpd)
            {
                strSql.AppendLine(string.Format("UPDATE {0} SET FORGID={1},FISDELIVERY='{2}',FISGIVE='{3}' WHERE FID={4};",ENTITY_NAME,
                    Convert.ToInt32(dy["FORG_ID"]),
                    Convert.ToInt32(dy["FISDELIVERY"]),
                    Convert.ToInt32(dy["FISGIVE"]),
                    Convert.ToInt32(dy["FID"])));
                sqls.Add(strSql.ToString());
                strSql.Clear();
            }

            foreach (DynamicObject dy in dyDel)
            {
                strSql.AppendLine(string.Format("DELETE FROM {0} WHERE FID={1};", ENTITY_NAME,
                    Convert.ToInt32(dy["FID"])));
                sqls.Add(strSql.ToString());
                strSql.Clear();
            }

            // All statements run together in one batch, inserts first, then updates, then deletes.
            DBUtils.ExecuteBatch(ctx, sqls, sqls.Count);
            return true;
        }

        /// <summary>
        /// 分析界面传过来的结果集，分为新增、修改、删除三种类型
        /// </summary>
        /// <param name="dyExists">原始列表数据</param>
        /// <param name="dyObjects">界面传过来的表格数据</param>
        /// <returns></returns>
        private Hashtable GetOpObjs(DynamicObjectCollection dyExists, DynamicObjectCollection dyObjects)

        {
            Hashtable hObjs = new Hashtable();

            // The insert and update sets take the incoming rows' item type and the delete set the
            // stored rows' type, since each holds objects from that collection.
            DynamicObjectCollection dyIns = new DynamicObjectCollection(dyObjects.DynamicCollectionItemPropertyType, null);
            DynamicObjectCollection dyUpd = new DynamicObjectCollection(dyObjects.DynamicCollectionItemPropertyType, null);
            DynamicObjectCollection dyDel = new DynamicObjectCollection(dyExists.DynamicCollectionItemPropertyType, null);

            int iFID;
            bool isUpdated;
            int iFID2;

            //第一步，把界面数据集和原始数据集进行对比
            foreach (DynamicObject dyExist in dyExists)
            {
                // Each stored row is matched to the first incoming row with the same FID. A match
                // becomes an update; a stored row with no match becomes a delete. Example: stored
                // FIDs 1 and 2 with incoming 1, 0 and 5 give update 1, delete 2 and insert the row
                // with 0, while FID 5 lands in no set.
                iFID = Convert.ToInt32(dyExist["FID"]);
                isUpdated = false;
                foreach (DynamicObject dyObject in dyObjects)
                {
                    iFID2 = Convert.ToInt32(dyObject["FID"]);

                    //2.1，如果存在，则为修改动作
                    if (iFID == iFID2)
                    {
                        isUpdated = true;
                        dyUpd.Add(dyObject);
                        break;
                    }
                }

                //2.2，如果不存在，则为删除动作
                if (!isUpdated)
                {
                    dyDel.Add(dyExist);
                }
            }

            //第二步，把界面数据集的FID为0的，加入到新增动作集
            foreach (DynamicObject dyObject in dyObjects)
            {
                // New rows are recognized only by FID 0, independently of the matching pass above.
                iFID = Convert.ToInt32(dyObject["FID"]);

                //FID为0，则为新增动作
                if (iFID == 0)
                {
                    dyIns.Add(dyObject);
                }
            }

            //第三步，分析结果
            hObjs.Add("ins", dyIns);
            hObjs.Add("upd", dyUpd);
            hObjs.Add("del", dyDel);

            return hObjs;
        }
    }
}
