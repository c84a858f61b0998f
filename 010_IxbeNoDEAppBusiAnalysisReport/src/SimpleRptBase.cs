/*
 * Abstract base for simple reports that read from a single view. Subclasses supply the caption,
 * key field, view name and select list, and may override the filter. Initialize copies these into
 * the report properties. On SQL Server, BuilderReportSqlAndTempTable first fills the temporary
 * table with a SELECT INTO carrying a ROW_NUMBER column; in every case the base build then runs.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.App.Data;

using Kingdee.BOS.SQL;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public abstract class SimpleRptBase : SysReportBaseService
    {
        #region 抽象
        protected abstract string Caption { get; }
        protected abstract string BillKeyFieldName { get; }
        protected abstract string ViewTable { get; }
        protected abstract string QryString { get; }
        /// <summary>
        /// The default condition matches every row of the view; override to narrow it.
        /// </summary>
        protected virtual string GetFilterString(IRptParams filter)
        {
            return "1=1";
        }
        #endregion

        #region 基类
        /// <summary>
        /// 尾差处理
        /// </summary>
        protected virtual List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Returns a new empty list on each read, so no rounding-difference fields apply
                // unless a subclass overrides this.
                return new List<DecimalControlField>();
            }

        }

        /// <summary>
        /// 初始化：用于指定一些基本的报表属性。譬如:报表是否启用二次排序
        /// </summary>
        public override void Initialize()
        {

            //报表类型
            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            //报表名称                               
            this.ReportProperty.ReportName = new LocaleValue(this.Caption, base.Context.UserLocale.LCID);
            //单据主键
            this.ReportProperty.BillKeyFieldName = this.BillKeyFieldName;            
            //是否启用二次排序
            this.ReportProperty.SimpleAllCols = false;
            //尾差
            this.ReportProperty.DecimalControlFieldList = DecimalControlList;
            //基类初始化属性
            base.Initialize();
        }


        /// <summary>
        /// 3.1 绘制表头是报表中必须存在的内容，如果不实现此方法，表头将是一片空白
        ///表头有二部分组成：标题及过滤条件描述。过滤条件描述的布局用户无法控制。标题需要如何写入根据自己的需求而定。如下是一个表头的写入格式示例：   
        ///</summary>        
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return base.GetReportTitles(filter);
        }
        /// <summary>
        /// 3.3 构建sql语句与临时报表表
        /// </summary>        
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The temporary table is prefilled here only on SQL Server; other databases rely
            // entirely on the base build.
            bool bReCreateTempData = Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (bReCreateTempData)
            {
                FilterParameter _filterParam = filter.FilterParameter;

                string sql = "SELECT {0},{1} into {2} FROM {3} Where {4}";
                // The filter's sort string wins; otherwise rows are numbered by BillKeyFieldName.
                string orderbySQL = string.Format("order by {0}", _filterParam.SortString.Length > 0 ? _filterParam.SortString : this.BillKeyFieldName);
                this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", orderbySQL);
                // For example, QryString "FID,FNumber", view V_X and key FID give SELECT
                // FID,FNumber,ROW_NUMBER() OVER(order by FID) FIDENTITYID into <table> FROM V_X
                // Where 1=1.
                sql = string.Format(sql, this.QryString, this.KSQL_SEQ, tableName, this.ViewTable, this.GetFilterString(filter));

                #region 转换MsSql 2008 For K/3 Cloud 7，因为SqlBuilder不起作用
                sql = string.Format("/*dialect*/ {0}", TransUtil.Translate(sql, (int)this.Context.DatabaseType));
                #endregion
                DBUtils.Execute(this.Context, sql);
            }

            // The base build runs after the SQL Server prefill as well, not instead of it.
            base.BuilderReportSqlAndTempTable(filter, tableName);


 
        }
        #endregion


    }
}
