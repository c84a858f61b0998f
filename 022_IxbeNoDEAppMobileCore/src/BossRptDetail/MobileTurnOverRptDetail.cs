/*
 * Builds one INSERT ... SELECT that adds up settled bill amounts per store and shop day and writes
 * them to the report temp table with the flag 'T'. The SQL and its parameters are added to the
 * caller's list as one SqlObject and are not run here. The filter rules are the same as in the
 * cost detail.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Log;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Resource;
namespace IxbeNo.DE.App.Mobile.Core.BossRptDetail
{
    /// <summary>
    /// 手机端BOSS销售额明细数据
    /// </summary>
    public class MobileTurnOverRptDetail : AbstractBossGetData
    {
        public override void GetBillData(Context ctx, Dictionary<string, string> filter, List<SqlObject> listSqlObj)
        {
            base.GetBillData(ctx, filter, listSqlObj);

            IxbeNo.SCM.App.ServiceHelper.GetService<IDBService>();

            //界面条件处理
            GetRptDataSql(ctx, filter, listSqlObj);
        }

        /// <summary>
        /// 根据过滤条件,构建SQL并填充到temp表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="listSqlObj"></param>
        protected void GetRptDataSql(Context ctx, Dictionary<string, string> filter, List<SqlObject> listSqlObj)
        {
            //POS销售&小票支付
            StringBuilder sql = new StringBuilder();
            List<SqlParam> paramList = new List<SqlParam>();
            // The SELECT below fills the five header columns by position, with SHOPDAY in
            // FBUSINESSDATE and the summed amount in FAMT.
            sql.AppendLine(GetInsertStr());
            sql.AppendLine(" SELECT PB.FSHOPID, TORGL.FNAME AS FORGNAME, PB.SHOPDAY, SUM(PBS.BILLAMT) AS FBILLAMT, 'T' AS FTURNOVERORCOST ");
            sql.AppendLine(" FROM POS_BILL PB ");
            // This is a left join, but the WHERE test on PBS.BILLSTATE removes bills without a
            // state row.
            sql.AppendLine(" LEFT JOIN POS_BILLSTATE PBS ON PB.BILLSTATEID = PBS.BILLSTATEID AND PB.FSHOPID = PBS.FSHOPID ");
            // Moves the period's begin and end times onto the calendar day of DONETIME before
            // comparing. A period that begins at 10:00 is tested as 10:00 on the day the bill was
            // done.
            sql.AppendLine(" LEFT JOIN POS_SHOPPERIOD PSP ON PBS.DONETIME BETWEEN DATEADD(D, DATEDIFF(D, PSP.BEGINTIME, PBS.DONETIME), PSP.BEGINTIME) AND DATEADD(D, DATEDIFF(D, PSP.BEGINTIME, PBS.DONETIME), PSP.ENDTIME) AND PBS.FSHOPID = PSP.FUSEORGID ");
            // The name join is limited to the user's locale so each org contributes one name row.
            sql.AppendLine(" LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL ON PB.FSHOPID = TORGL.FORGID AND TORGL.FLOCALEID = @FLocaleId");
            // The user's locale id is passed as an Int32 parameter, so names follow the caller's
            // language.
            paramList.Add(new SqlParam("@FLocaleId", KDDbType.Int32, ctx.UserLocale.LCID));
            sql.AppendLine(" WHERE PBS.BILLSTATE = 49 AND PB.CASHEMPID IS NOT NULL ");
            // Adds the optional name and date conditions after the fixed WHERE clause.
            sql.AppendLine(string.Format(" {0}",BuildFilter(filter, paramList)));
            // One row per store, name and shop day, so each row carries that day's total bill
            // amount.
            sql.AppendLine(" GROUP BY PB.FSHOPID, TORGL.FNAME, PB.SHOPDAY ");

            listSqlObj.Add(new SqlObject(sql.ToString(), paramList));
        }

        /// <summary>
        /// 1、获取查询条件
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        private String BuildFilter(Dictionary<string, string> dyFilter, List<SqlParam> paramList)
        {
            // As in the cost detail, all three keys must be present with non-null values, and a
            // null dictionary adds no condition.
            StringBuilder sbInfo = new StringBuilder();

            if (dyFilter != null)
            {
                if (dyFilter["FOrgID"].Length > 0)
                {
                    // The value of FOrgID is used as a name fragment matched with LIKE.
                    sbInfo.AppendLine(" AND TORGL.FNAME LIKE '%' + @FOrgName + '%'");
                    paramList.Add(new SqlParam("@FOrgName", KDDbType.String, dyFilter["FOrgID"].ToString()));
                }
                if (dyFilter["FBDate"].Length > 0)
                {
                    sbInfo.AppendLine(" AND PB.SHOPDAY >= @FBDate");
                    paramList.Add(new SqlParam("@FBDate", KDDbType.String, dyFilter["FBDate"].ToString()));
                }
                if (dyFilter["FEDate"].Length > 0)
                {
                    sbInfo.AppendLine(" AND PB.SHOPDAY < @FEDate");
                    paramList.Add(new SqlParam("@FEDate", KDDbType.String, dyFilter["FEDate"].ToString()));
                }
            }

            return sbInfo.ToString();
        }
    }
}
