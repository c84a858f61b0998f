/*
 * Runs after each save transaction and handles food group entries whose food has been replaced.
 * For each saved entity, it reads the entries whose current food differs from the recorded old
 * food. Entries with a non-zero old food get a row in the delete-tracking table, which is inserted
 * or has its modify date refreshed. Then every changed entry gets its old food set to the current
 * food, so the same entries are not picked up again by a later save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    /// <summary>
    /// POS中菜谱对应的食品插件
    /// </summary>
    [Description("食品子类服务插件")]
    public class PosFoodGroupPlugin : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 操作事物提交后
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // Every saved entity in the same operation is processed in turn.
            if (e.DataEntitys != null && e.DataEntitys.Length > 0)
            foreach (DynamicObject obj in e.DataEntitys)
            {
                DynamicObjectCollection changeCol = GetPosFoodGroupChangeFoodCol(obj["Number"].ToString());
                // An empty result skips the entity, which also keeps the IN list below from being
                // empty.
                if (changeCol.Count <= 0)
                    continue;
                string sql = string.Empty;
                List<SqlObject> sqlList = new List<SqlObject>();
                List<long> pkIds = new List<long>();
                foreach (DynamicObject changeItem in changeCol)
                {
                    // An old food id of zero writes no tracking row, but the entry is still
                    // collected for the sync below.
                    if (changeItem["FOLDFOODID"].ToString() != "0")  //原食品不为0
                    {
                        // The entry id is stored in the tracking table's FID column. An existing
                        // row only gets its modify date refreshed, so repeated changes keep one
                        // row per entry.
                        sql = string.Format(@"IF NOT EXISTS(SELECT 1 FROM POS_FOODGROUPFOOD_DEL WHERE FID = {0})
INSERT INTO POS_FoodGroupFood_Del ( FGuiID , FID , FMODIFYDATE , FShopID , FSWITCHFLAG )
VALUES ( NEWID() , {0} , GETDATE() , {1} , 0 )
ELSE
UPDATE POS_FoodGroupFood_Del SET FMODIFYDATE = GETDATE() WHERE FID = {0}", changeItem["FENTRYID"], changeItem["FUSEORGID"]);
                        sqlList.Add(new SqlObject(sql, new List<SqlParam>()));
                    }
                    pkIds.Add(Convert.ToInt64(changeItem["FENTRYID"]));
                }
                // Rows changed in this save are marked as synced; for example, entries 11 and 12
                // give "IN (11,12)".
                sqlList.Add(new SqlObject(string.Format("UPDATE POS_FoodGroupFood SET FOLDFOODID = FOODID WHERE FENTRYID IN ({0})",
                    string.Join(",", pkIds)), new List<SqlParam>()));
                // One batch per saved entity runs the tracking statements and the sync together.
                DBUtils.ExecuteBatch(Context, sqlList);
            }
        }

        /// <summary>
        /// 返回菜谱中更换食品的信息
        /// </summary>
        /// <param name="foodNumber"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetPosFoodGroupChangeFoodCol(string foodNumber)
        {
            // The join condition keeps only entries whose food differs from the old food. The
            // group number is passed as a parameter.
            string sql = @"SELECT FG.FUSEORGID, FGF.FENTRYID, FGF.FOODID, FGF.FOLDFOODID FROM POS_FoodGroup fg
INNER JOIN POS_FoodGroupFood fgf ON fg.fid = fgf.FID AND fgf.FOODID <> fgf.foldfoodid
WHERE fg.FNUMBER = @FNumber";
            return DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, foodNumber));
        }

    }
}
