/*
 * Shared helpers for report services: reading a value from a dynamic object, joining two SQL
 * condition fragments, and dropping the temporary table named in tmpRptTbl. Subclasses must set
 * tmpRptTbl before calling DropTmpTbl, because the drop uses whatever name the field holds.
 */
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Orm.DataEntity;

using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;

using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 报表公共方法
    /// </summary>
    public class DepositConfirmRptCommon : Kingdee.BOS.Contracts.Report.SysReportBaseService
    {
        /// <summary>
        /// 临时表名
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>
        /// 字段排序
        /// </summary>
        public string sumOrderby = string.Empty;

        /// <summary>
        /// 获取动态对象中指定键的值
        /// </summary>
        /// <param name="dy">动态对象</param>
        /// <param name="key">键</param>
        /// <returns>键对应的值，无值时返回空串</returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null object, a missing value or a value that is only whitespace all give the empty
            // string, so callers can test the result with Length > 0.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// 连接sql语句字符串
        /// </summary>
        /// <param name="strWhere">条件的sql</param>
        /// <param name="strAdvance">高级过滤条件的sql</param>
        /// <returns>sql字符串</returns>
        protected string ContactString(string strWhere, string strAdvance)
        {
            string combinSql = "";
            // The two fragments are joined as they stand, with no separator inserted, so any
            // connecting keyword must already be part of strAdvance.
            if (strWhere.Length > 0)
            {
                combinSql = strWhere;
                if (strAdvance.Length > 0)
                {
                    combinSql += strAdvance;
                }
            }
            else
            {
                // With an empty strWhere, strAdvance is returned as it is, which may also be
                // empty.
                combinSql = strAdvance;
            }

            return combinSql;
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // The platform database service is asked to release the table named by tmpRptTbl in
            // the current context.
            dbService.DeleteTemporaryTableName(this.Context, new string[] { this.tmpRptTbl });
        }
    }
}
