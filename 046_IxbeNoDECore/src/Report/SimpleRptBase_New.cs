/*
 * Same build flow as SimpleRptBase, except the subclass supplies the whole temp-table statement:
 * ViewTable receives the temp table name and returns the SQL that creates and fills it.
 * BuilderReportSqlAndTempTable runs the Getfilter hook, adopts a parent report's filter once,
 * computes OrgFilterString and the KSQL_SEQ row-number expression, then on SQL Server runs
 * ViewTable's result through BuildSQLArray before calling the platform base method.
 */
using System;
using System.Collections.Generic;

using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;

namespace IxbeNo.DE.Core.Report
{
    /// <summary>
    /// 大页面报表
    /// 仅需要查询自身字段，不需要添加中间结果集
    /// </summary>
    public abstract class SimpleRptBase_New : SysReportBaseService
    {
        /// <summary>
        /// 视图
        /// </summary>
        protected abstract string ViewTable(string tableName);
        /// <summary>
        /// 报表标题
        /// </summary> 
        protected virtual string Caption { get { throw new NotImplementedException("Caption必须在应用类中实现"); } }

        /// <summary>
        /// 主键
        /// </summary>
        protected virtual string BillKeyFieldName { get { throw new NotImplementedException("KeyFieldName必须在应用类中实现"); } }
        /// <summary>
        /// 查询字符
        /// </summary>
        protected virtual string QryString { get { throw new NotImplementedException("QueryString必须在应用类中实现"); } }
        /// <summary>
        /// 基础字段过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected virtual string GetFilterString(IRptParams filter)
        {
            return "1=1";
        }

        protected virtual string GetOrgFilterString(IRptParams filter)
        {
            return "1=1";
        }

        protected virtual void Getfilter(IRptParams filter)
        {
            
        }

        protected string OrgFilterString { get; private set; }

        /// <summary>
        /// 新增虚拟字段（排序用）
        /// </summary>
        public const string ROWID = "FROWID";


        /// <summary>
        /// 默认排序的字符串
        /// </summary>
        protected virtual string DefaultOrder { get { return BillKeyFieldName; } set { throw new NotImplementedException("DefaultOrder必须在应用类中实现"); } }

        /// <summary>
        /// 是否第一次整理自定义排序
        /// </summary>
        protected bool IsPostBack = false;

        /// <summary>
        /// 精度控制字段
        /// </summary>
        protected virtual List<DecimalControlField> DecimalControlList
        {
            // A new empty list on each read unless overridden.
            get { return new List<DecimalControlField>(); }
        }

        public override void Initialize()
        {
            base.ReportProperty.ReportType = ReportType.REPORT_NORMAL;        //报表类型
            // Throws here when Caption is not overridden; BillKeyFieldName on the next line
            // behaves the same way.
            base.ReportProperty.ReportName = new LocaleValue(Caption, base.Context.UserLocale.LCID);
            base.ReportProperty.BillKeyFieldName = BillKeyFieldName;        //物料主键
            base.ReportProperty.SimpleAllCols = false;
            base.ReportProperty.DecimalControlFieldList = this.DecimalControlList;
            base.Initialize();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return base.GetReportTitles(filter); ;
        }

        protected virtual string GroupByString { get { return string.Empty; } }

        protected virtual void GetPayWayStyle(IRptParams filter)
        {
        }
        protected virtual void GetPayWayFilterString(IRptParams filter)
        {
        }

        protected virtual string AdvGroupByString { get; set; }

        /// <summary>
        /// 构建SQL序列
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        protected virtual List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            List<string> sqls = new List<string>();

            // A blank statement from ViewTable gives an empty batch unless an override adds
            // statements.
            if (!String.IsNullOrWhiteSpace(sql))
            {
                sqls.Add(sql);
            }

            return sqls;
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            var parentFilter = filter.GetParentReportFilter();
            
            Getfilter(filter);
             
            // Only on the first build with a parent filter: its parameters replace the current
            // ones while the current sort string is kept, and IsPostBack stops a repeat.
            if (parentFilter != null && !this.IsPostBack)
            {
                string sortStr = filter.FilterParameter.SortString;
                filter.FilterParameter = parentFilter;
                filter.FilterParameter.SortString = sortStr;
                this.IsPostBack = true;
            }

            // Set before ViewTable is called, so the override can use it.
            OrgFilterString = GetOrgFilterString(filter);
            if (base.Context.DatabaseType == DatabaseType.MS_SQL_Server)
            {
                var par = filter.FilterParameter;
                AdvGroupByString = par.GroupbyString;

                GetPayWayStyle(filter);
                var orderStr = String.Format("order by {0}", par.SortString.Length > 0 ? par.SortString : this.DefaultOrder);
                // Set before ViewTable is called, so the override can embed it; sort string "FDate
                // desc" gives "ROW_NUMBER() OVER(order by FDate desc) FIDENTITYID".
                KSQL_SEQ = String.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", orderStr);

                // Runs as returned, so it must create and fill the tableName passed in.
                var sql_old = ViewTable(tableName);
                DBUtils.ExecuteBatchWithTime(base.Context, BuildSQLArray(filter, tableName, sql_old),1,600);
            }
            

            // Runs on every database type, after the temp table is filled on SQL Server.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }
    }
}
