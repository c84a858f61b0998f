/*
 * Base type for the report detail classes that fill a temp table with per-organization daily
 * amounts. Initial stores the table name, and GetInsertStr builds an INSERT header for that table
 * with five columns. A subclass overrides GetBillData to add SqlObjects that start with this
 * header and continue with a matching SELECT. The base GetBillData does nothing.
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
    /// 门店移动版BOSS报表数据抽象类
    /// </summary>
    public class AbstractBossGetData
    {
        protected List<SqlObject> listSqlObj;
        /// <summary>
        /// Set by Initial. GetInsertStr writes it straight into the SQL, so Initial must run first
        /// or the INSERT names no table.
        /// </summary>
        protected string sTempTableName;

        /// <summary>
        /// 初始化物理临时表名
        /// </summary>
        /// <param name="fullTblName"></param>
        public virtual void Initial(string fullTblName)
        {
            sTempTableName = fullTblName;
        }

        /// <summary>
        /// 插入临时表语句
        /// </summary>
        /// <returns></returns>
        protected String GetInsertStr()
        {
            StringBuilder sbInfo = new StringBuilder();

            // The columns are matched by position, so a SELECT appended after this header must
            // return org id, org name, business date, amount and the T/C flag, in that order.
            sbInfo.AppendLine(string.Format(" INSERT INTO {0}", sTempTableName));
            sbInfo.AppendLine(" ( ");
            sbInfo.AppendLine(" FORGID, ");
            sbInfo.AppendLine(" FORGNAME, ");
            sbInfo.AppendLine(" FBUSINESSDATE, ");
            sbInfo.AppendLine(" FAMT, ");
            sbInfo.AppendLine(" FTURNOVERORCOST ");
            sbInfo.AppendLine(" ) ");

            return sbInfo.ToString();
        }


        /// <summary>
        /// 根据过滤条件，构建数据获取SQL并填充到temp表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <param name="listSqlObj"></param>
        public virtual void GetBillData(Context ctx, Dictionary<string, string> filter, List<SqlObject> listSqlObj)
        {

        }
    }
}
