/*
 * Builds a per-store report that spreads document amounts across one column per material group.
 * Amounts come from T_STK_INSTOCK rows added as they are and T_PUR_MRB rows subtracted, each
 * limited to two listed bill types. BuilderReportSqlAndTempTable turns the filter into a SQL
 * condition, loads the distinct material groups into objCellDirect, and runs one SQL batch. That
 * batch fills two intermediate tables, joins them into the report table and drops them.
 * GetReportHeaders and GetSummaryColumnInfo read objCellDirect afterwards, so their columns
 * reflect the most recent build.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.SCM.App.Core;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
	[Description("门店直拨汇总报表服务端插件")]
	public class ShopDirectSumRpt : ProviderInDirectSumRptCommon
    {

        #region 报表类
        /// <summary>
        /// Reserves the two intermediate table names once per report instance, so every later build
        /// reuses the same names.
        /// </summary>
        public override void Initialize()
        {
            //报表类型
            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            //报表名称                               
            this.ReportProperty.ReportName = new LocaleValue("门店直拨汇总表", base.Context.UserLocale.LCID);
            //创建临时表存储SQL语句
            this.CreateDataTable();
            //基类初始化属性
            base.Initialize();
            
        }
        protected  void CreateDataTable()
        {
            //创建临时表
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // Receives one row per store with a Col<group id> amount column per material group
            // plus FTotal; created and dropped inside the GetRptDataSql batch.
            this.tmpRptTblDirect = dbService.CreateTemporaryTableName(base.Context);
            // Receives only store id and name per store; it is the left side of the final join in
            // GetRptDataSql.
            this.tmpRptTblTotal = dbService.CreateTemporaryTableName(base.Context);

            

        }
        /// <summary>
        /// 获取报表头部
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            ReportTitles titles = new ReportTitles();
            //界面选择的日期
            if (this.GetDataByKey(dyFilter, "FBeginDate").Length > 0 && this.GetDataByKey(dyFilter, "FEndDate").Length > 0)
            {
                titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
            }

            return titles;
        }
        /// <summary>
        /// 表头数据源
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            header.AddChild("FStockOrgName", new LocaleValue("门店", base.Context.UserLocale.LCID));
            // objCellDirect is filled only by BuilderReportSqlAndTempTable, so these columns
            // follow the groups found by the last build.
            if (objCellDirect.Count > 0)
            {
                for (int i = 0; i < objCellDirect.Count; i++)
                {
                    // The key "Col" + group id must equal the alias GetRptDataSql emits: group id
                    // 1005 gives Col1005. The caption is the group name, or '空物料分组' when the group
                    // name is null.
                    header.AddChild("Col" + objCellDirect[i]["FColName"].ToString(), new LocaleValue(objCellDirect[i]["FName"].ToString()), SqlStorageType.SqlDecimal, true);
                }
            }

            // FTotal is shown only when there is at least one group column, the same case in which
            // GetRptDataSql selects FTotal.
            if (objCellDirect.Count > 0)
            {
                header.AddChild("FTotal", new LocaleValue("合计", base.Context.UserLocale.LCID));
            }

            return header;
        }

        /// <summary>
        /// Returns one row per distinct material group in the filtered documents, with FColName and
        /// FNumber both holding the group id. These rows drive the dynamic columns of the header,
        /// the report SQL and the summary fields.
        /// </summary>
        public DynamicObjectCollection GetMaterialGroup(IRptParams filter)
        {
            // Overwrites QuickFilterString with the combined store, date and advanced condition,
            // which the WHERE clause below inlines.
            filter.FilterParameter.QuickFilterString = ContactString(GetWhere(filter), getAdvancedWhere(filter));
            StringBuilder strSQl = new StringBuilder();

            strSQl.AppendLine("select M.FMATERIALGROUP as FColName,M.FMATERIALGROUP as FNumber,isnull(MGL.FNAME,'空物料分组') as FNAME ");
            strSQl.AppendLine(" from (");
            strSQl.AppendLine("select ST.FSTOCKORGID,ST.FDATE,STE.FMATERIALID ");
            strSQl.AppendLine("from T_STK_INSTOCK ST ");
            strSQl.AppendLine("left join T_STK_INSTOCKENTRY STE on ST.FID=STE.FID ");
            // This bill-type list and the one below match the lists in GetRptDataSql, so the
            // columns found here line up with the amounts summed there.
            strSQl.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID in ('a1ff32276cd9469dad3bf2494366fa4f','5fb172652c004717bb08bfa85972982b') ");
            strSQl.AppendLine(" union all ");
            strSQl.AppendLine("select ST.FSTOCKORGID,ST.FDATE,STE.FMATERIALID ");
            strSQl.AppendLine("from T_PUR_MRB ST ");
            strSQl.AppendLine("left join T_PUR_MRBENTRY STE on ST.FID=STE.FID ");
            strSQl.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID in ('583ed26e77664a9d8346e78aa917ce08','e3f4411a35224a0f94de42b352ddf92e') ");
            strSQl.AppendLine(" ) ST");
            // The organization joins add no selected column but are needed because the advanced
            // filter may reference ORG.FNUMBER and ORGL.FNAME.
            strSQl.AppendLine("left join T_ORG_Organizations ORG on ST.FSTOCKORGID=ORG.FORGID ");
            strSQl.AppendLine(string.Format("left join T_ORG_ORGANIZATIONS_L ORGL on ST.FSTOCKORGID=ORGL.FORGID and ORGL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSQl.AppendLine("left join T_BD_MATERIAL M on ST.FMATERIALID=M.FMATERIALID ");
            strSQl.AppendLine("left join T_BD_MATERIALGROUP MG on M.FMATERIALGROUP=MG.FID ");
            strSQl.AppendLine(string.Format("left join T_BD_MATERIALGROUP_L MGL ON M.FMATERIALGROUP=MGL.FID and MGL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            // where 1=1 lets every appended filter fragment begin with AND.
            strSQl.AppendLine("where 1=1 ");
            strSQl.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));
            // Rows whose material has no group share one null-id row, named '空物料分组'.
            strSQl.AppendLine(" group by M.FMATERIALGROUP,MGL.FNAME");
            return DBUtils.ExecuteDynamicObject(this.Context, strSQl.ToString());
        }


        //该方法用于拼接合并条件
        private string GetWhere(IRptParams filter)
        {
            StringBuilder where = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // With no store selected, AND 1<>1 makes the report return no rows rather than every
            // store.
            if (this.GetDataByKey(customFilter, "FStockOrgId").Length > 0)
            {
                where.AppendLine(string.Format(" AND ST.FSTOCKORGID IN ({0})", ToIdList(customFilter["FStockOrgId"].ToString())));
            }
            else
            {
                where.AppendLine(" AND 1<>1"); 
            }

            // A date whose text is "0" counts as not set, so that bound is left open.
            if (customFilter["FBeginDate"] != null && customFilter["FBeginDate"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND ST.FDATE >= {0}", string.Format("'{0}'", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")))));
            }

            if (customFilter["FEndDate"] != null && customFilter["FEndDate"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND ST.FDATE <= {0}", string.Format("'{0}'", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")))));
            }


            return where.ToString();
        }
        /// <summary>
        /// Splits on commas, drops empty parts, and trims each part before parsing it as a long and
        /// rejoining the results. For example, " 12,,7" becomes "12,7". A blank-but-not-empty or
        /// non-numeric part makes long.Parse throw FormatException.
        /// </summary>
        private static string ToIdList(string value)
        {
            return string.Join(",", value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => long.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture))
                .ToArray());
        }
        /// <summary>
        /// Renames the advanced filter's field keys to the SQL aliases used in the report queries
        /// by plain substring replacement.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string strWhere = "";

            //设置高级过滤条件过滤相关
            strWhere = filter.FilterParameter.FilterString.Trim();
            strWhere = strWhere.Replace("FDate", "ST.FDATE");
            strWhere = strWhere.Replace("FStockOrgNo", "ORG.FNUMBER");
            strWhere = strWhere.Replace("FStockOrgName", "ORGL.FNAME");

            // An empty advanced filter adds nothing; otherwise the condition is prefixed with AND
            // to follow where 1=1.
            if (strWhere != "")
            {
                strWhere = " AND " + strWhere;
            }

            return strWhere;
        }
        /// <summary>
        /// The order matters: QuickFilterString must be set and objCellDirect loaded before
        /// SetRptData, because GetRptDataSql reads both.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //处理过滤中的指定过滤
            filter.FilterParameter.QuickFilterString = ContactString(GetWhere(filter), getAdvancedWhere(filter));
            objCellDirect = GetMaterialGroup(filter);
            

            SetRptData(tableName, filter);
        }

        /// <summary>
        /// Sends the whole generated script as a single batch with no parameters.
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> list = new List<SqlObject>();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(this.GetRptDataSql(tableName, filter));
            list.Add(new SqlObject(sql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, list);
        }

        /// <summary>
        /// Produces three statements in one script: a pivot into tmpRptTblDirect, a store list into
        /// tmpRptTblTotal, then their join into tableName, followed by dropping both intermediate
        /// tables.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            StringBuilder sql = new StringBuilder();
            string strSum = string.Empty;
            
            sql.AppendLine("select ");

            // Each group gets one SUM of FAmount limited to rows of that group. strSum joins the
            // same expressions with +, so FTotal equals the sum of the group columns. For example,
            // groups 11 and 12 give Col11, Col12 and FTotal = expression11 + expression12.
            for (int i = 0; i < objCellDirect.Count; i++)
            {
                if (strSum == string.Empty)
                {
                    // The group id is inserted unquoted, as a numeric literal compared with
                    // M.FMATERIALGROUP.
                    strSum = "isnull(sum(case M.FMATERIALGROUP when " + objCellDirect[i]["FNumber"].ToString() + " then " + " FAmount " + " end),0)";
                }
                else
                {
                    strSum = strSum + "+isnull(sum(case M.FMATERIALGROUP when " + objCellDirect[i]["FNumber"].ToString() + " then " + " FAmount " + " end),0)";
                }
                    
                sql.AppendLine("isnull(sum(case M.FMATERIALGROUP when " + objCellDirect[i]["FNumber"].ToString() + " then " + " FAmount " + " end),0) as Col" + objCellDirect[i]["FColName"].ToString() + ", ");
            }
            // With no groups found, no FTotal column is emitted and the select begins directly
            // with the store columns.
            if (strSum != string.Empty)
            {
                sql.AppendLine(strSum + " as FTotal,");
            }
            
            sql.AppendLine("ST.FSTOCKORGID,ORGL.FNAME FSTOCKORGName ");

            // SELECT INTO creates the table, so the name from CreateDataTable must not already
            // exist when this runs.
            sql.AppendLine(string.Format("INTO {0}", this.tmpRptTblDirect));

            sql.AppendLine(" from ( "); 

            //采购入库单
            sql.AppendLine("select ST.FSTOCKORGID,ST.FDATE,STE.FMATERIALID,STEF.FAMOUNT ");
            
            sql.AppendLine("from T_STK_INSTOCK ST ");
            sql.AppendLine("left join T_STK_INSTOCKFIN STF on ST.FID=STF.FID ");
            sql.AppendLine("left join T_STK_INSTOCKENTRY STE on ST.FID=STE.FID ");
            sql.AppendLine("left join T_STK_INSTOCKENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            sql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID in ('a1ff32276cd9469dad3bf2494366fa4f','5fb172652c004717bb08bfa85972982b') ");
            sql.AppendLine(" union all ");

            // T_PUR_MRB amounts are negated, so these rows reduce the store's group sums and
            // FTotal.
            sql.AppendLine("select ST.FSTOCKORGID,ST.FDATE,STE.FMATERIALID,0-STEF.FAMOUNT as FAMOUNT ");

            sql.AppendLine("from T_PUR_MRB ST ");
            sql.AppendLine("left join T_PUR_MRBFIN STF on ST.FID=STF.FID ");
            sql.AppendLine("left join T_PUR_MRBENTRY STE on ST.FID=STE.FID ");
            sql.AppendLine("left join T_PUR_MRBENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            sql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID in ('583ed26e77664a9d8346e78aa917ce08','e3f4411a35224a0f94de42b352ddf92e') ");
            sql.AppendLine(" ) ST ");


            sql.AppendLine("left join T_ORG_Organizations ORG on ST.FSTOCKORGID=ORG.FORGID ");
            sql.AppendLine(string.Format("left join T_ORG_ORGANIZATIONS_L ORGL on ST.FSTOCKORGID=ORGL.FORGID and ORGL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            sql.AppendLine("left join T_BD_MATERIAL M on ST.FMATERIALID=M.FMATERIALID ");
            sql.AppendLine(string.Format("left join T_BD_MATERIAL_L ML on ST.FMATERIALID=ML.FMATERIALID and ML.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            sql.AppendLine("left join T_BD_MATERIALGROUP MG on M.FMATERIALGROUP=MG.FID ");
            sql.AppendLine(string.Format("left join T_BD_MATERIALGROUP_L MGL ON M.FMATERIALGROUP=MGL.FID and MGL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            
            
            sql.AppendLine("where 1=1 ");

            // The same condition as GetMaterialGroup, so the pivot columns and the group list come
            // from the same set of rows.
            sql.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));

            // Yields one row per store id and localized name.
            sql.AppendLine("group by ST.FSTOCKORGID,ORGL.FNAME ");

            // The second statement repeats the document union without amounts or material joins,
            // yielding just the stores that have matching rows.
            sql.AppendLine("select ST.FSTOCKORGID,ORGL.FNAME FSTOCKORGName ");

            sql.AppendLine(string.Format("INTO {0}", this.tmpRptTblTotal));

            sql.AppendLine(" from ( ");

            //采购入库单
            sql.AppendLine("select ST.FSTOCKORGID,ST.FDATE,STE.FMATERIALID ");
            sql.AppendLine("from T_STK_INSTOCK ST ");
            sql.AppendLine("left join T_STK_INSTOCKFIN STF on ST.FID=STF.FID ");
            sql.AppendLine("left join T_STK_INSTOCKENTRY STE on ST.FID=STE.FID ");
            sql.AppendLine("left join T_STK_INSTOCKENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            sql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID in ('a1ff32276cd9469dad3bf2494366fa4f','5fb172652c004717bb08bfa85972982b') ");
            sql.AppendLine(" ");
            sql.AppendLine(" union all ");
            sql.AppendLine(" ");
            
            sql.AppendLine("select ST.FSTOCKORGID,ST.FDATE,STE.FMATERIALID ");
    
            sql.AppendLine("from T_PUR_MRB ST ");
            sql.AppendLine("left join T_PUR_MRBFIN STF on ST.FID=STF.FID ");
            sql.AppendLine("left join T_PUR_MRBENTRY STE on ST.FID=STE.FID ");
            sql.AppendLine("left join T_PUR_MRBENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            sql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID in ('583ed26e77664a9d8346e78aa917ce08','e3f4411a35224a0f94de42b352ddf92e') ");
            sql.AppendLine(" ) ST ");


            sql.AppendLine("left join T_ORG_Organizations ORG on ST.FSTOCKORGID=ORG.FORGID ");
           
            sql.AppendLine(string.Format("left join T_ORG_ORGANIZATIONS_L ORGL on ST.FSTOCKORGID=ORGL.FORGID and ORGL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            
            
            
            sql.AppendLine("where 1=1 ");

            sql.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));

            sql.AppendLine(" group by ST.FSTOCKORGID,ORGL.FNAME ");
            
            // Rows are always ordered by store name first, then by the user's sort string if one
            // is given.
            this.sumOrderby = "a.FSTOCKORGName";
            

            if (filter.FilterParameter.SortString.Length > 0)
            {
                this.sumOrderby = this.sumOrderby + ',' + filter.FilterParameter.SortString;
            }
            // FIDENTITYID numbers the final rows in that order; sort string "Col11 DESC" gives
            // ORDER BY a.FSTOCKORGName,Col11 DESC.
            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);

            sql.AppendLine("select ");

            // Group columns are selected without a table prefix; only tmpRptTblDirect (b) has
            // them.
            for (int i = 0; i < objCellDirect.Count; i++)
            {
                sql.AppendLine("Col" + objCellDirect[i]["FColName"].ToString() + ", ");
            } 

            if(objCellDirect.Count>0)
            {
                // A store with no matching row in b gets FTotal 0, not null.
                sql.AppendLine(" isnull(b.FTotal,0)" + " as FTotal,");
            }

            // Joins store list a to amounts b on store id into tableName, adding the row number
            // column.
            sql.AppendLine(string.Format(" a.*, {0} INTO {1} FROM {2} a left join {3} b on a.FSTOCKORGID=b.FSTOCKORGID ", this.KSQL_SEQ, tableName, this.tmpRptTblTotal, this.tmpRptTblDirect));
            // Both intermediate tables are dropped in the same batch, after tableName has been
            // filled.
            sql.AppendLine(string.Format(" DROP TABLE {0} ", this.tmpRptTblTotal));
            sql.AppendLine(string.Format(" DROP TABLE {0} ", this.tmpRptTblDirect));
            return sql.ToString();
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            // DropTmpTbl runs before the base teardown.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 3.7	GetSummaryColumnInfo，返回汇总列字段信息
        /// </summary>        
        public override System.Collections.Generic.List<Kingdee.BOS.Core.Report.SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Adds a SUM summary for every group column and for FTotal, named as in the header and
            // the SQL. The list is empty when objCellDirect has no rows.
            List<SummaryField> summaryList = new List<SummaryField>();
            SummaryField sf = null;
            for(int i=0;i<objCellDirect.Count;i++)
            {
               sf = new SummaryField("Col" + objCellDirect[i]["FColName"].ToString(),
                Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
               summaryList.Add(sf);
            }
            
            
            if (objCellDirect.Count > 0)
           {
               sf = new SummaryField("FTotal", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
               summaryList.Add(sf);
            
           }
                
            return summaryList;
        }
        /// <summary>
        /// 获取名称范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param> 
        /// <returns></returns>
        private string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Formats a range as "Number(Name)--Number(Name)", leaving an unset side blank. For
            // example, only a from value of 01 / Shop A gives "01(Shop A)--". When neither side is
            // set, the result is '全部'.
            string strWhere = string.Empty;

            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                strWhere = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));                
                strWhere += "--";
                strWhere += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                //名称不为空时,则代表指定范围
                strWhere = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));                
                strWhere += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                //名称不为空时,则代表指定范围
                strWhere = "--";
                strWhere += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                //全部
                strWhere = "全部";
            }

            return strWhere;
        }

        #endregion
    }
}
