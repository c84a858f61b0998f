/*
 * Builds a pick-list report for one picking organization, with one quantity column per store
 * grouped under outbound routes. GetWhere turns the filter into a WHERE clause and sets PickOrgId
 * and sortString. GetRptDataSql finds the stores and their routes, fills listOrgName and
 * dicOrgName_Line, creates the temp table, then fills it through a SQL PIVOT over the same
 * FROM/JOIN text. SetRptData copies the rows into the platform result table. BuildRptHeader and
 * the inherited title builder read the fields filled during that build, and the temp table is
 * dropped when the report instance closes.
 */
using IxbeNo.DE.Common;
using IxbeNo.FIN.App.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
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
using System.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 配送拣货查询报表：按拣货组织、门店、出库线路、日期、仓库、物料分组及物料过滤已下达的拣货单明细，
    /// 各门店数量按出库线路分组横向展示，并计算行小计
    /// </summary>
    [Description("配送拣货查询报表服务器端插件"), DisplayName("配送拣货查询报表")]
    public class PickListQueryRpt : PickListQueryRptCommon
    {


        /// <summary>
        /// Group summary and the normal report type are set before base initialization. The
        /// decimal-control list is registered last.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;

            base.Initialize();

            SetDecimalControl();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // All data work goes through SetRptData. tableName is the platform-supplied result
            // table, which a SELECT INTO creates and fills.
            SetRptData(tableName, filter);
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭窗口时，删除临时表
        /// </summary>
        public override void CloseReportInstance()
        {
            // Removes the temp table named by tmpShowTbl before the base instance is closed.
            DropTmpTbl();
            base.CloseReportInstance();
        }


        /// <summary>
        /// 插入数据到临时表
        /// </summary>
        /// <returns></returns>
        protected bool GetRptDataSql(string strWhere)
        {

            // This FROM/JOIN/WHERE text is shared by the distinct-store query below and by the
            // pivot insert, so both work on the same rows. The route subquery keeps only routes of
            // PickOrgId with FDocumentStatus 'C' and FForbidStatus 'A'. Entity rows join only when
            // today's date, with the time stripped by style 23, lies between FValidDate and
            // FInValidDate. Rows are grouped per route and shop, with min(fseq) as seq. Because
            // the join is LEFT, stores without such a route still appear, with NULL route fields.
            StringBuilder tsql = new StringBuilder();
            tsql.Append($@" FROM T_JALMEREN_PickList TKP
            INNER JOIN T_JALMEREN_PickListDetail TKPD ON TKPD.FID = TKP.FID
            INNER JOIN T_ORG_Organizations Org ON Org.FORGID = TKPD.FORGID
            INNER JOIN T_ORG_Organizations_L Org_L ON Org.FORGID=Org_L.FORGID AND Org_L.FLOCALEID = {base.Context.UserLocale.LCID.ToString()} 
            LEFT JOIN t_BD_Stock TBS ON TBS.FSTOCKID = TKPD.FSTOCKID 
            LEFT JOIN t_BD_Stock_L TBS_L ON TBS_L.FSTOCKID = TKPD.FSTOCKID AND TBS_L.FLOCALEID = {base.Context.UserLocale.LCID.ToString()}
            INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TKPD.FMATERIALID 
            INNER JOIN T_BD_MATERIAL_L TBM_L ON TBM_L.FMATERIALID = TBM.FMATERIALID AND TBM_L.FLOCALEID = {base.Context.UserLocale.LCID.ToString()}
            INNER JOIN t_BD_MaterialBase TBMB ON TBM.FMATERIALID= TBMB.FMATERIALID
            INNER JOIN T_BD_MATERIALGROUP TMC ON TBM.FMATERIALGROUP = TMC.FID
            INNER JOIN T_BD_MATERIALGROUP_L TMC_L ON TMC.FID = TMC_L.FID AND TMC_L.FLOCALEID = {base.Context.UserLocale.LCID.ToString()}
            INNER JOIN T_BD_UNIT TBU ON TBU.FUNITID = TKPD.FSTOREUNITID
            INNER JOIN T_BD_UNIT_L TBU_L ON TBU_L.FUNITID = TBU.FUNITID AND TBU_L.FLOCALEID = {base.Context.UserLocale.LCID.ToString()}
            LEFT JOIN (SELECT TSDR.fid,TSDR.fNumber,fshopID,FNAME,min(fseq) seq 
                        FROM t_SCMS_DistributeRoute TSDR 
                        LEFT JOIN t_SCMS_DistributeRoute_L TSDR_L ON TSDR.FID = TSDR_L.FID AND TSDR_L.FLOCALEID = {base.Context.UserLocale.LCID.ToString()}
                        LEFT JOIN t_SCMS_DistributeRouteEntity TSDRE ON TSDR.FID = TSDRE.FID AND CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) >= FValidDate and CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) <= FInValidDate
                        WHERE TSDR.FDISTRIBUTEORGID = {PickOrgId} AND TSDR.FDocumentStatus = 'C' AND TSDR.FForbidStatus  = 'A' 
                        group by TSDR.fid,TSDR.fNumber,fshopID,FNAME) TSDR ON TSDR.FShopId = Org.FORGID 
            {strWhere}");


            StringBuilder slt = new StringBuilder();
            // Stores without a route get an empty OutStockLine. Rows are ordered by route name and
            // then by seq.
            slt.Append(@"/*dialect*/SELECT DISTINCT TKP.FPickOrgId,TKPD.FORGID,TKPD.FORGNAME,ISNULL(TSDR.FNAME,'') OutStockLine,TSDR.seq");
            slt.Append(tsql.ToString());
            slt.Append(" order by OutStockLine,TSDR.seq");

            DynamicObjectCollection objResult = DBUtils.ExecuteDynamicObject(base.Context, slt.ToString());
            // Returning false here makes SetRptData raise the no-data validation error, and no
            // temp table is created.
            if (objResult.Count == 0)
                return false;

            //获得列表对应的属性值
            dicOrgName_Line = objResult.Where(x => !string.IsNullOrEmpty(Common.CommonExpand.GetDynamicValue<String>(x, "FORGNAME", null))).GroupBy(x =>
            {
                // Rows are grouped by store name, and blank names are dropped. A store listed
                // under several routes keeps the route of its first row, which is the lowest route
                // name in sort order. For example, rows ("East",2) and ("West",1) give "East".
                // Keys are names, not ids, so two stores with the same name share one entry.
                return Common.CommonExpand.GetDynamicValue<String>(x, "FORGNAME", null);
            }).ToDictionary(g => g.Key, g => Common.CommonExpand.GetDynamicValue<String>(g.First(), "OutStockLine", null));
            // A store's index i in this list becomes the column suffix FOrgQty{i}. The create,
            // insert, header and final select all rely on this same index.
            listOrgName = dicOrgName_Line.Keys.ToList();

            // Must run after listOrgName is set, because the table gets one column per store.
            CreateShowTable();
            return InsertPickListData(tsql);

        }

        /// <summary>
        /// Builds four parallel fragments from listOrgName. For stores "S1" and "S2" they are: "
        /// ,FOrgQty0 ,FOrgQty1" for the insert column list, ",ISNULL([S1],0),ISNULL([S2],0)" for
        /// the values, ",[S1],[S2]" for the PIVOT list, and " FOrgQty0 + FOrgQty1 +" for the
        /// subtotal.
        /// </summary>
        private bool InsertPickListData(StringBuilder fromSb)
        {

            #region 构造SQL语句

            StringBuilder orgQtyColumns = new StringBuilder();
            StringBuilder pivotSourceColumns = new StringBuilder();
            StringBuilder pivotColumns = new StringBuilder();
            StringBuilder orgQtySum = new StringBuilder();
            for (int i = 0; i < listOrgName.Count; i++)
            {
                // Doubling "]" lets the store name sit inside square brackets as a delimited
                // identifier.
                string orgColumn = (listOrgName[i] ?? string.Empty).Replace("]", "]]");
                orgQtyColumns.AppendFormat(" ,FOrgQty{0}", i);
                pivotSourceColumns.AppendFormat(",ISNULL([{0}],0)", orgColumn);//用于转行
                pivotColumns.AppendFormat(",[{0}]", orgColumn);//行转列，只配置列名
                orgQtySum.AppendFormat(" FOrgQty{0} +", i);
            }


            StringBuilder inserSB = new StringBuilder();
            // The inner select yields one row per detail, with the store name as the pivot key and
            // FOrgQty as the value. PIVOT sums FOrgQty per store name and groups by every other
            // selected column, so details that differ in stock, unit, FInstockQty or FSumQty stay
            // in separate rows. ISNULL turns stores without quantity into 0.
            inserSB.Append($@"/*dialect*/INSERT INTO {tmpShowTbl}
            (FStockId,FStockNO,FStockNAME,
            FMaterialId,FmasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALGROUPID,FMATERIALGROUPNAME,
            FSTOREUNITID,FQtyDecimal,FSTOREUNITNAME,FInStockQty,FSumQty{orgQtyColumns.ToString()})
            SELECT FStockId,FStockNo,FStockName,         
	        FMaterialId,FMasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALGROUPID,FMATERIALGROUPNAME,
            FSTOREUNITID,FPRECISION,FStoreUnitName,FInstockQty,FSumQty{pivotSourceColumns.ToString()}
            FROM(
            SELECT Org_L.FNAME FOrgName,TKPD.FStockId,TBS.FNUMBER FStockNo,TBS_L.FNAME FStockName,             
	        TBM.FMaterialId,TBM.FMasterId,TBM.FNUMBER FMATERIALNO,TBM_L.FNAME FMATERIALNAME,TBM_L.FSPECIFICATION FMATERIALMODEL,TMC.FID FMATERIALGROUPID,TMC_L.FName FMATERIALGROUPNAME,
            TKPD.FSTOREUNITID,TBU.FPRECISION,TBU_L.FNAME FStoreUnitName,TKPD.FInstockQty,TKPD.FSumQty,FOrgQty");
            inserSB.Append(fromSb.ToString());
            // TrimStart removes the leading comma left by the loop.
            inserSB.Append($@") ST PIVOT(SUM(FOrgQty) FOR FOrgName IN({pivotColumns.ToString().TrimStart(',')})) AS T ;");
            // Overwrites FSumQty with the sum of the store columns. Trim('+') drops the trailing
            // plus, so " FOrgQty0 + FOrgQty1 +" becomes " FOrgQty0 + FOrgQty1 ".
            var tempSumSql = $@"update {tmpShowTbl} set FSumQty = {orgQtySum.ToString().Trim('+')};";
            inserSB.Append(tempSumSql);
            #endregion 构造SQL语句


            // Insert and update run as one batch. The method reports success when the batch
            // returns a positive affected-row count.
            return DBUtils.Execute(base.Context, inserSB.ToString()) > 0;

        }

        private void SetRptData(string tableName, IRptParams filter)
        {
            // GetWhere has to run first, because it sets PickOrgId, which the route subquery
            // embeds, and sortString, which the row numbering uses.
            string advance = GetWhere(filter);
            var hasData = GetRptDataSql(advance);
            if (hasData)
            {

                StringBuilder insertFinalSB = new StringBuilder();
                // FIDENTITYID numbers the rows in sortString order.
                KSQL_SEQ = $"ROW_NUMBER() OVER(ORDER BY {sortString}) FIDENTITYID";
                //构建Sql语句
                insertFinalSB.AppendLine(" SELECT FMaterialId,FMATERIALNO,FMATERIALNAME,FMATERIALGROUPNAME,FMATERIALMODEL,FStockName,FSTOREUNITNAME,FQtyDecimal,FInStockQty,FSumQty");
                for (int i = 0; i < listOrgName.Count; i++)
                {
                    insertFinalSB.AppendLine($" ,FOrgQty{i}");
                }

                // SELECT INTO creates and fills the result table. The temp table is then emptied
                // in the same batch, while its structure stays until DropTmpTbl.
                insertFinalSB.AppendLine($",{KSQL_SEQ} INTO {tableName} FROM {tmpShowTbl} ");
                insertFinalSB.AppendLine($" TRUNCATE TABLE {tmpShowTbl} ");
                List<SqlObject> list = new List<SqlObject>();
                list.Add(new SqlObject(insertFinalSB.ToString(), new List<SqlParam>()));
                DBUtils.ExecuteBatch(base.Context, list);
            }
            else
            {
                // Raised when no store rows were found or the pivot insert reported no rows.
                throw new KDExceptionValidate("data", "查询数据", "按当前条件，没有有效数据！");
            }
        }


        /// <summary>
        /// 构建表头：固定列之后按出库线路分组展示各门店数量列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            //定义标题
            Kingdee.BOS.Core.Report.ReportHeader header = new Kingdee.BOS.Core.Report.ReportHeader();
            // Fixed columns come first. Their keys match the columns selected into the result
            // table.
            header.AddChild("FMATERIALNO", new LocaleValue("物料编码", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue("物料名称", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALGROUPNAME", new LocaleValue("物料分组", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALMODEL", new LocaleValue("规格型号", base.Context.UserLocale.LCID));
            header.AddChild("FStockName", new LocaleValue("仓库", base.Context.UserLocale.LCID));
            header.AddChild("FSTOREUNITNAME", new LocaleValue("库存单位", base.Context.UserLocale.LCID));
            header.AddChild("FInStockQty", new LocaleValue("库存数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSumQty", new LocaleValue("行小计", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);


            // Each distinct route name becomes a parent header. Stores without a route fall under
            // a group whose caption is an empty string.
            List<string> headStr = dicOrgName_Line.Values.Distinct().ToList();
            foreach (string list in headStr)
            {
                ListHeader child = header.AddChild();
                child.Caption = new LocaleValue(list, base.Context.UserLocale.LCID);
                for (int i = 0; i < listOrgName.Count; i++)
                {
                    string item = listOrgName[i];
                    // Places store i under its route, using the same FOrgQty{i} key as the temp
                    // table. For example, with listOrgName ["S1","S2"] and both stores on route
                    // "East", the "East" group gets FOrgQty0 and FOrgQty1.
                    if (dicOrgName_Line[item] == list)
                    {
                        child.AddChild($"FOrgQty{i}", new LocaleValue(item, Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                    }
                }
            }

            return header;
        }


        /// <summary>
        /// 创建展示临时表，从各临时表查询得到待展示的报表数据
        /// </summary>
        protected virtual void CreateShowTable()
        {
            // The name comes from the platform temp-table service and is kept in tmpShowTbl so
            // DropTmpTbl can remove it later.
            IDBService service = ServiceHelper.GetService<IDBService>();
            tmpShowTbl = service.CreateTemporaryTableName(base.Context);

            #region 构造Sql
            StringBuilder createShowTbl = new StringBuilder();
            createShowTbl.AppendLine($" CREATE TABLE {tmpShowTbl} ( ");
            createShowTbl.AppendLine(" FStockId INT NULL DEFAULT(0), ");
            createShowTbl.AppendLine(" FStockNO NVARCHAR(100) NULL DEFAULT(''), ");
            createShowTbl.AppendLine(" FStockNAME NVARCHAR(100) NULL DEFAULT(''), ");
            createShowTbl.AppendLine(" FMaterialId INT NOT NULL DEFAULT(0), ");
            createShowTbl.AppendLine(" FMasterId INT NOT NULL DEFAULT(0), ");
            createShowTbl.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            createShowTbl.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            createShowTbl.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            createShowTbl.AppendLine(" FMATERIALGROUPID INT NOT NULL DEFAULT(0), ");
            createShowTbl.AppendLine(" FMATERIALGROUPNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            createShowTbl.AppendLine(" FSTOREUNITID INT NOT NULL DEFAULT(0), ");
            createShowTbl.AppendLine(" FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            // Holds the unit's FPRECISION, which SetDecimalControl uses to set the decimal places
            // of the quantity columns.
            createShowTbl.AppendLine(" FQtyDecimal int  null default (0), ");
            createShowTbl.AppendLine(" FInStockQty DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            createShowTbl.AppendLine(" FSumQty DECIMAL(23,10) NOT NULL DEFAULT(0) ");


            for (int i = 0; i < listOrgName.Count; i++)
            {
                // One nullable decimal column per store, matching the pivot's value order.
                createShowTbl.AppendLine($" ,FOrgQty{i} DECIMAL(23,10) NULL DEFAULT(0) ");
            }

            createShowTbl.AppendLine($" ) ");

            //新增索引
            createShowTbl.AppendLine($"CREATE INDEX IX_{tmpShowTbl} ON {tmpShowTbl} (FMaterialId);");

            // RequiresNew runs the CREATE TABLE and CREATE INDEX in their own transaction,
            // committed independently of any surrounding one.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(base.Context, createShowTbl.ToString());
                scope.Complete();
            }
            #endregion 构造Sql
        }

        /// <summary>
        /// 得到查询字符
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected virtual string GetWhere(IRptParams filter)
        {
            DynamicObject objFilter = filter.FilterParameter.CustomFilter;

            // PickOrgId is embedded directly into both the route subquery and this WHERE clause.
            // It is empty when the filter has no value.
            PickOrgId = GetDataByKey(objFilter, "PickOrgId_Id").ToString();
            sortString = "FMATERIALNO, FStockNO";
            // A report sort string replaces the default only when every comma-separated part is a
            // bare identifier with optional ASC or DESC.
            if (filter.FilterParameter.SortString.Length > 0 && IsColumnSortString(filter.FilterParameter.SortString)) //支持报表排序参数
            {
                sortString = filter.FilterParameter.SortString;
            }

            StringBuilder whereSb = new StringBuilder();
            // Status 'B' means released (已下达). Only details of the chosen picking organization are
            // read.
            whereSb.AppendFormat(" WHERE TKP.FSTATUS = 'B' and TKP.FPickOrgId = {0}", PickOrgId);//#B=已下达

            // Advanced filter text is appended before the custom field conditions.
            getAdvancedWhere(filter.FilterParameter, ref whereSb);


            DynamicObjectCollection lists = objFilter[("OutStockLine")] as DynamicObjectCollection;
            if (lists.Count > 0) //指定出库线路
            {
                // Selected route ids are converted to long and deduplicated. Because NULL fails
                // IN, this also drops stores that have no valid route.
                whereSb.AppendLine($" AND TSDR.FID IN ({string.Join(",", lists.Select(s => Convert.ToInt64(s["OutStockLine_id"])).Distinct().ToList())})");
            }

            //门店
            DynamicObjectCollection dyResult = objFilter[("FOrgIdMul")] as DynamicObjectCollection;
            if (dyResult.Count > 0)// 门店
            {
                whereSb.AppendLine($" AND TKPD.FORGID in ({string.Join(",", dyResult.Select(s => Convert.ToInt64(s["FOrgIdMul_id"])).Distinct().ToList())})");
            }

            //配送日期过滤条件
            if (GetDataByKey(objFilter, ("BeginDate")).Trim() != "")
            {
                this.dtBeginDate = Convert.ToDateTime(GetDataByKey(objFilter, ("BeginDate")));
                // The begin date keeps FDATE values from that day onward.
                whereSb.AppendLine($" AND TKP.FDATE >= '{this.dtBeginDate}'");
            }
            if (GetDataByKey(objFilter, ("EndDate")).Trim() != "")
            {
                this.dtEndDate = Convert.ToDateTime(GetDataByKey(objFilter, ("EndDate")));
                // Adding one day and comparing with < includes the whole end day. An end date of
                // day D keeps FDATE values before the start of day D+1.
                whereSb.AppendLine($" AND TKP.FDATE < DATEADD(DD , 1,'{ this.dtEndDate}')");
            }

            //商品仓库
            if (objFilter[("BeginStockId_id")].ToString() != "0")
            {
                whereSb.Append($" AND TBS.FNumber >= '{EscapeSqlText(((DynamicObject)objFilter[("BeginStockId")])[("Number")].ToString())}'");
            }
            if (objFilter[("EndStockId_id")].ToString() != "0")
            {
                whereSb.Append($" AND TBS.FNumber <= '{EscapeSqlText(((DynamicObject)objFilter[("EndStockId")])[("Number")].ToString())}'");
            }

            //商品分类
            if (objFilter[("MaterialGroup_id")].ToString() != "0")
            {
                // The material-group range uses MaterialGroup as the lower bound and EndGroup as
                // the upper bound, comparing group numbers as text.
                whereSb.AppendLine($" AND TMC.FNumber >= '{EscapeSqlText(((DynamicObject)objFilter[("MaterialGroup")])[("Number")].ToString())}'");
            }
            if (objFilter[("EndGroup_id")].ToString() != "0")
            {
                whereSb.AppendLine($" AND TMC.FNumber <= '{EscapeSqlText(((DynamicObject)objFilter[("EndGroup")])[("Number")].ToString())}'");
            }

            // The material range compares material numbers as text. Each bound is used only when
            // its id is not "0".
            if (objFilter[("BeginMaterialId_id")].ToString() != "0")
            {
                whereSb.AppendLine($" AND TBM.FNumber >= '{EscapeSqlText(((DynamicObject)objFilter[("BeginMaterialId")])[("Number")].ToString())}'");
            }
            if (objFilter[("EndMaterialId_id")].ToString() != "0")
            {
                whereSb.AppendLine($" AND TBM.FNumber <= '{EscapeSqlText(((DynamicObject)objFilter[("EndMaterialId")])[("Number")].ToString())}'");
            }

            return whereSb.ToString();
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal. Null
        /// becomes an empty string.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Every comma-separated part must match the pattern, otherwise the method returns false.
        /// "FMATERIALNO DESC, FStockNO" passes, but "FMATERIALNO;x" fails. \z anchors the match at
        /// the absolute end of each trimmed part.
        /// </summary>
        private static bool IsColumnSortString(string value)
        {
            foreach (string item in value.Split(','))
            {
                if (!Regex.IsMatch(item.Trim(), @"^[A-Za-z_][A-Za-z0-9_]*(\s+(ASC|DESC))?\z", RegexOptions.IgnoreCase))
                    return false;
            }
            return true;
        }



        /// <summary>
        /// Rewrites report field names in the filter string into the aliased columns of the shared
        /// FROM text, using plain text replacement. An empty filter string adds nothing.
        /// </summary>
        protected virtual void getAdvancedWhere(FilterParameter filter, ref StringBuilder sbSqlWhere)
        {
            // 收集过滤框中的参数，转化成SQL并支持组合
            string filterStr = filter.FilterString.Trim();
            if (filterStr == "")
                return;
            filterStr = filterStr.Replace("FBeginDate", "TKP.FDATE").Replace("FOutLineNo", "TSDR.FNUMBER")
                .Replace("FOutLineName", "TSDR.FName").Replace("FOrgNumber", "Org.FNUMBER").Replace("FOrgName", "Org_L.FName")
                .Replace("FMATERIALGROUPNO", "TMC.FNumber").Replace("FMATERIALGROUPNAME", "TMC_L.FNAME")
                .Replace("FMatNumber", "TBM.FNUMBER").Replace("FMatName", "TBM_L.FNAME").Replace("FMatModel", "TBM_L.FSPECIFICATION")
                .Replace("FStockNo", "TBS.FNUMBER").Replace("FStockName", "TBS_L.FNAME")
                ;


            // Appended with AND after the status and picking-organization conditions.
            sbSqlWhere.Append(" AND " + filterStr);
        }

    }
}
