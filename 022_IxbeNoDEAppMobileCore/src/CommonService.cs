/*
 * Offers a helper that reads a filter dictionary value and another that creates the report temp
 * table the detail classes insert into. The table's first five columns are the ones their INSERT
 * header names. The remaining columns take their defaults when a row is inserted.
 */
using System;
using IxbeNo.DE.Mobile.Contracts;
using System.Collections.Generic;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Log;
using Kingdee.BOS;
using IxbeNo.DE.Mobile.Common.BusinessEntity;
using System.Text;
using System.Transactions;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper.FileServer;
using Kingdee.BOS.FileServer.Core;
using Kingdee.BOS.FileServer.Core.Object;

namespace IxbeNo.DE.App.Mobile.Core
{
    /// <summary>
    /// 移动订货公共服务实现
    /// </summary>
    public class CommonService : ICommonService
    {
        /// <summary>
        /// 通用方法 获取字典值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static String GetDataByKey(Dictionary<string, string> dy, String key)
        {
            // Returns an empty string when the dictionary is null or the value is null or
            // whitespace. A missing key still makes the indexer throw.
            if (dy != null && dy[key] != null && !String.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }

            return String.Empty;
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="tableName"></param>
        public static void CreateDataTable(Context ctx, String tableName)
        {
            StringBuilder sbSql = new StringBuilder();
            // The table name is written into the SQL as given, so it must be a valid name.
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tableName));
            sbSql.AppendLine("     FORGID INT NOT NULL DEFAULT(0),    --组织机构 ");
            sbSql.AppendLine("     FORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),--组织机构NAME ");
            sbSql.AppendLine("     FBUSINESSDATE DATETIME NULL, --营业日期");
            sbSql.AppendLine("     FAMT DECIMAL(23,10) NOT NULL DEFAULT(0), --营业额");
            // One character: 'T' marks turnover rows and 'C' marks cost rows, as the detail
            // queries write them.
            sbSql.AppendLine("     FTURNOVERORCOST VARCHAR(1) NOT NULL DEFAULT(''),--营业额或成本，“T”营业额，“C”成本 ");
            sbSql.AppendLine("     FPriceDecimal int  null default (0),                     --单价精度控制字段  ");
            sbSql.AppendLine("     FAmountDecimal int  null default (0),                    --金额精度控制字段  ");
            sbSql.AppendLine("     FQtyDecimal int  null default (0),                       --数量精度控制字段 ");
            sbSql.AppendLine("     FSUMSORT  INT  default(0)                                --0：明细行，100:小计 101：合计  ");
            sbSql.AppendLine(" ) ");

            // Runs the CREATE TABLE at once on the context's database. If the table already
            // exists, the statement fails.
            DBUtils.Execute(ctx, sbSql.ToString());
        }
    }
}
