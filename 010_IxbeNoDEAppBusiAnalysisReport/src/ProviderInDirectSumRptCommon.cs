/*
 * Base class for a purchase in-stock and direct-delivery summary report. It holds three temp table
 * names and two cell collections for the subclass, and provides a filter-value reader, a helper
 * that joins two WHERE fragments, and cleanup that drops all three temp tables.
 */
using IxbeNo.DE.Common;
using IxbeNo.FIN.App.Core;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using System.Transactions;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 物流采购入库汇总表通用类
    /// </summary>
    public class ProviderInDirectSumRptCommon : Kingdee.BOS.Contracts.Report.SysReportBaseService
    {
        #region 全局变量
        #region 中间临时表
        /// <summary>
        /// 入库成本汇总表 临时表
        /// </summary>
        protected string tmpRptTblInstock = string.Empty;
        /// <summary>
        /// 直送成本汇总表 临时表
        /// </summary>
        protected string tmpRptTblDirect = string.Empty;
        /// <summary>
        /// 总计
        /// </summary> 
        protected string tmpRptTblTotal = string.Empty;
        #endregion 中间临时表


        public DynamicObjectCollection objCellInstock;

        public DynamicObjectCollection objCellDirect;


        #endregion


        #region 公用方法区

        /// <summary>
        /// Returns an empty string for a null object, a null value or whitespace-only text.
        /// Otherwise it returns the value's text.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            return (null != dy && null != dy[key] && !string.IsNullOrWhiteSpace(dy[key].ToString())) ? dy[key].ToString() : string.Empty;
        }

        /// <summary>
        /// Concatenates the two fragments with no separator, so strAdvance must carry its own
        /// connector. For example, " WHERE A" plus " AND B" gives " WHERE A AND B". An empty
        /// strWhere returns strAdvance unchanged.
        /// </summary>
        protected string ContactString(string strWhere, string strAdvance)
        {
            string tempStr = "";
            if (strWhere.Length > 0)
            {
                tempStr = strWhere;
                if (strAdvance.Length > 0)
                {
                    tempStr += strAdvance;
                }
            }
            else
            {
                tempStr = strAdvance;
            }
            return tempStr;
        }



        /// <summary>
        /// 关闭窗口时，删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();

            // All three temp table names are passed in one call.
            service.DeleteTemporaryTableName(base.Context, new string[] { this.tmpRptTblInstock, this.tmpRptTblDirect, tmpRptTblTotal });

        }




        #endregion 公用方法区

        public string sumOrderby = string.Empty;
    }
}
