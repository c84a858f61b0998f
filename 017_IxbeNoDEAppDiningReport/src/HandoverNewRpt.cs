/*
 * Builds a cashier-shift summary report: one row per shop, business day, shift count and cash
 * station, with one amount column for each payment type found in the filtered bills.
 * BuilderReportSqlAndTempTable drives the work. It first fills dynamicObjs with the payment types.
 * It then creates a session temp table, inserts pivoted bill amounts, merges card top-up and
 * cash-shortage totals, copies everything with a sequence column into the framework table and
 * drops the temp table. Every method that loops over dynamicObjs (headers, summary fields, table
 * schema, pivot lists, precision and sort checks) expects GetBlncType to have run first. This
 * keeps the column set the same across all of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.FIN.App.Core;
using Kingdee.BOS.Orm;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 门店收银状况一览表
    /// </summary>
    [Description("门店收银状况一览表")]
    public class HandoverNewRpt : SysReportBaseService
    {
        /// <summary>
        /// 班表使用监控会话临时报表
        /// </summary>
        private const string HandoverTempTable = "HandoverTempTable";
        /// <summary>
        /// Name of the session temp table created in BuilderReportSqlAndTempTable; it is read by
        /// the insert, merge and copy steps and passed to the drop call.
        /// </summary>
        private string tmpRptTbl = string.Empty;
        /// <summary>
        /// Payment types (BLNCTYPE code plus BLNCTYPENAME) loaded by GetBlncType; each entry
        /// becomes a column named "F" + code in the headers, summaries, temp table, pivot and
        /// allowed sort list, so all of these stay in step only while this collection is unchanged
        /// between calls.
        /// </summary>
        private DynamicObjectCollection dynamicObjs;

        //初始化插件基础属性
        public override void Initialize()
        {
            base.Initialize();
            // Normal detail report with group summaries, so the SUM fields from
            // GetSummaryColumnInfo are totalled.
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.IsGroupSummary = true;
            //首先建立替换列与默认值的关系
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FORGID", "FORGNAME");

        }

        /// <summary>
        /// 重写抬头信息。
        /// </summary>
        /// <param name="filter">过滤条件（界面）</param>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The fixed columns come first, then one decimal column per loaded payment type; this
            // needs dynamicObjs to be filled already.
            return BuildReportHeaders(filter);
        }

        /// <summary>
        ///  构建表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private ReportHeader BuildReportHeaders(IRptParams filter)
        {
            var header = new ReportHeader();
            header.AddChild("FORGID", new LocaleValue("门店"));
            header.AddChild("FSHOPDAY", new LocaleValue("营业日期"), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FISENDDAY", new LocaleValue("转更状态"));
            header.AddChild("FMORECONT", new LocaleValue("更次"));
            header.AddChild("FCASHSTATION", new LocaleValue("机号"));
            header.AddChild("FEMPNAME", new LocaleValue("操作员"));
            header.AddChild("FSTARTTIME", new LocaleValue("起始时间"));
            header.AddChild("FENDTIME", new LocaleValue("结束时间"));
            header.AddChild("FRealFillingAmount", new LocaleValue("现金充值"), SqlStorageType.SqlDecimal, true);
            header.AddChild("FInputAmt", new LocaleValue("现金短缺"), SqlStorageType.SqlDecimal, true);
            foreach (var item in dynamicObjs)
            {
                // The caption uses the payment type name and falls back to the code when the name
                // is null; for example code CASH with name null gives header "CASH" over column
                // FCASH.
                header.AddChild("F" + item["BLNCTYPE"].ToString(), new LocaleValue(Convert.ToString(item["BLNCTYPENAME"] ?? item["BLNCTYPE"])), SqlStorageType.SqlDecimal, true);
            }

            return header;
        }

        /// <summary>
        /// 获取支付方式
        /// </summary>
        /// <param name="customFilter"></param>
        void GetBlncType(DynamicObject customFilter)
        {
            // Collects the distinct payment types that appear in the filtered bills, using the
            // same bill-state, revoked and GetCommonWhere conditions as the main insert, so the
            // dynamic columns match the data that will be pivoted.
            var strSql = new StringBuilder();
            strSql.AppendFormat(" SELECT  DISTINCT");
            strSql.AppendFormat("        bb.BLNCTYPE ,");
            strSql.AppendFormat("        settlel.FNAME AS BLNCTYPENAME");
            strSql.AppendFormat(" FROM    pos_bill b with(nolock) ");
            strSql.AppendFormat("        INNER JOIN POS_BILLSTATE bs with(nolock) ON bs.BILLSTATEID = b.BILLSTATEID AND bs.FSHOPID = b.FSHOPID");
            strSql.AppendFormat("        INNER JOIN POS_BILLBALANCE bb with(nolock) ON bb.BILLID = b.BILLID AND bb.BLNCTYPE <> 'BAMT' AND bb.FSHOPID = b.FSHOPID");
            strSql.AppendFormat("        INNER JOIN T_BD_SETTLETYPE settle with(nolock) ON settle.FNUMBER = bb.BLNCTYPE");
            strSql.AppendFormat("        LEFT JOIN T_BD_SETTLETYPE_L settlel with(nolock)  ON settlel.FID = settle.FID AND settlel.FLOCALEID = 2052");
            strSql.AppendFormat("        INNER JOIN T_ORG_ORGANIZATIONS  org with(nolock) ON org.FORGID = b.FSHOPID");
            // The inner joins to organizations and station records drop payment types whose bills
            // have no matching shop or station row.
            strSql.AppendFormat("        INNER JOIN POS_STATIONMACIP ST with(nolock) ON st.FNUMBER = bs.CASHSTATION");
            strSql.AppendFormat(" WHERE  bs.BILLSTATE = 49 and b.IsRevoked = 0 ");
            // GetCommonWhere writes its conditions against alias b, which here is pos_bill.
            strSql.AppendFormat(this.GetCommonWhere(customFilter));

            strSql.AppendFormat(" order by bb.BLNCTYPE");
            //取班表支付方式
            dynamicObjs = AppServiceContext.DBService.ExecuteDynamicObject(this.Context, strSql.ToString());
            // When no bill matches, a single CASH entry is added so the column lists and the PIVOT
            // IN list are never empty; the report then shows one zero-filled cash column instead
            // of building SQL with empty lists.
            if (dynamicObjs.Count == 0)
            {
                var dy = new DynamicObject(dynamicObjs.DynamicCollectionItemPropertyType);
                dy["BLNCTYPE"] = "CASH";
                dy["BLNCTYPENAME"] = "现金";
                dynamicObjs.Add(dy);
            }

        }

        /// <summary>
        /// 插件获取的列表（报表）的合计列信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Totals go on the top-up and shortage columns and on every dynamic payment column,
            // but not on the text, date or shift columns.
            List<SummaryField> list = new List<SummaryField>();
            list.Add(new SummaryField("FRealFillingAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FInputAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            foreach (var item in dynamicObjs)
            {
                var f = new SummaryField("F" + item["BLNCTYPE"].ToString(), Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(f);
            }
            return list;
        }

        /// <summary>
        /// 使用Sql建立报表基础表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //过滤面板
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // Must run before SetDecimalControl, CreateTmpTbl and InsertTmpTbl, because each of
            // them builds columns from dynamicObjs.
            GetBlncType(customFilter);
            //存放精度表达式：【列名表达式】
            this.SetDecimalControl();

            // The temp table is created, filled, copied into tableName and dropped inside one
            // session scope; the copy has to finish before the drop, since SendDataToSysTbl reads
            // from tmpRptTbl.
            using (new SessionScope())
            {
                //建立临时表
                tmpRptTbl = DBUtils.CreateSessionTemplateTable(this.Context, HandoverTempTable, this.CreateTmpTbl());
                //插入数据
                this.InsertTmpTbl(customFilter);
                SendDataToSysTbl(filter, tableName);
                DBUtils.DropSessionTemplateTable(this.Context, tmpRptTbl);
            }
        }

        /// <summary>
        /// 构建抬头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private ReportTitles BuildRptTitle(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // The start and end dates are cast directly, so both filter fields are expected to
            // hold DateTime values.
            reportTitles.AddTitle("FStartDate", ((DateTime)customFilter["FStartDate"]).ToShortDateString());
            reportTitles.AddTitle("FEndDate", ((DateTime)customFilter["FEndDate"]).ToShortDateString());


            string stationscope = "";
            DynamicObjectCollection stations = filter.FilterParameter.CustomFilter["FWorkstationId"] as DynamicObjectCollection;
            if (stations.Count > 0)
            {
                // Selected stations are listed by name and joined with commas; with no station
                // selected the title reads "全部".
                stationscope = string.Join(",", stations.Select(p => (p["FWorkstationId"] as DynamicObject)["Name"]));
            }
            else
            {
                stationscope = "全部";
            }
            reportTitles.AddTitle("FStationScope", stationscope);

            return reportTitles;
        }
        /// <summary>
        /// 创建临时表
        /// </summary>
        /// <returns></returns>
        private string CreateTmpTbl()
        {
            StringBuilder strSql = new StringBuilder();
            // Returns only the parenthesised column list; DBUtils.CreateSessionTemplateTable
            // receives it as the table definition.
            strSql.AppendLine("    (   ");

            strSql.AppendLine("      FORGID INT NOT NULL ,");
            strSql.AppendLine("      FORGNAME NVARCHAR(50)  ,");
            strSql.AppendLine("      FSHOPDAY DATETIME ,");
            strSql.AppendLine("      FMORECONT INT ,");
            strSql.AppendLine("      FISENDDAY NVARCHAR(3) ,   ");
            strSql.AppendLine("      FEMPNAME NVARCHAR(50)  ,");
            strSql.AppendLine("      FCASHSTATION NVARCHAR(50),  ");
            strSql.AppendLine("      FSTARTTIME DATETIME ,");
            strSql.AppendLine("      FENDTIME DATETIME ,");
            // The top-up and shortage columns default to 0, because the insert does not set them
            // and the later MERGE statements update only matched rows.
            strSql.AppendLine("      FRealFillingAmount DECIMAL(23, 10) DEFAULT 0 ,");
            strSql.AppendLine("      FInputAmt DECIMAL(23, 10) DEFAULT 0 ,");
            foreach (var item in dynamicObjs)
            {
                // Each dynamic column is written with a trailing comma, which is valid only
                // because FAmountDecimal always follows as the last column; for codes CASH and
                // CARD this adds "FCASH DECIMAL(23, 10) DEFAULT 0, FCARD DECIMAL(23, 10) DEFAULT
                // 0, ".
                strSql.AppendFormat("F{0} DECIMAL(23, 10) DEFAULT 0, ",item["BLNCTYPE"].ToString());
            }
            strSql.AppendLine("      FAmountDecimal int  DEFAULT 0          ");
            strSql.AppendLine("    )");

            return strSql.ToString();
        }

        /// <summary>
        /// 设置精度表达式
        /// </summary>
        private void SetDecimalControl()
        {
           // Each amount column, fixed or dynamic, takes its precision from the row's
           // FAmountDecimal value, which InsertTmpTbl sets to 2.
           List<DecimalControlField> decimalcontrollist = new List<DecimalControlField>();//用于控制指定列的精度条件
           DecimalControlField decimalControlField = new DecimalControlField()
            {
                ByDecimalControlFieldName = "FRealFillingAmount",
                DecimalControlFieldName = "FAmountDecimal",
            };
           decimalcontrollist.Add(decimalControlField);
           decimalControlField = new DecimalControlField()
           {
               ByDecimalControlFieldName = "FInputAmt",
               DecimalControlFieldName = "FAmountDecimal",
           };
           decimalcontrollist.Add(decimalControlField);
           foreach (var item in dynamicObjs)
           {
               decimalControlField = new DecimalControlField()
               {
                   ByDecimalControlFieldName = "F" + item["BLNCTYPE"].ToString(),
                   DecimalControlFieldName = "FAmountDecimal",
               };
               decimalcontrollist.Add(decimalControlField);
           }
            // 添加设置到一个全局列表中
            this.ReportProperty.DecimalControlFieldList = decimalcontrollist;
        }

        /// <summary>
        /// 插入临时表
        /// </summary>
        /// <param name="customFilter">过滤条件</param>
        private void InsertTmpTbl(DynamicObject customFilter)
        {
            // The three lists are built from dynamicObjs in the same order, so pivot columns,
            // ISNULL projections and insert targets line up; for codes CASH and CARD they are
            // "[CASH],[CARD]", " ISNULL([CASH],0) as FCASH, ISNULL([CARD],0) as FCARD" and
            // "FCASH,FCARD".
            string pvtSql = CreatePvtSQL();
            string colSql = CreateColumnSQL();
            string colnameSql = CreateColumnNameSQL();

            StringBuilder strSql = new StringBuilder();
            // The dialect marker sends the statement as written, which the PIVOT, FOR XML PATH and
            // with(nolock) syntax below needs.
            strSql.AppendFormat("/*dialect*/INSERT  INTO {0}", tmpRptTbl);
            strSql.AppendFormat("        ( FORGID ,");
            strSql.AppendFormat("          FORGNAME ,");
            strSql.AppendFormat("          FSHOPDAY ,");
            strSql.AppendFormat("          FISENDDAY ,");
            strSql.AppendFormat("          FMORECONT ,");
            strSql.AppendFormat("          FEMPNAME ,");
            strSql.AppendFormat("          FCASHSTATION ,");
            strSql.AppendFormat("          FSTARTTIME ,");
            strSql.AppendFormat("          FENDTIME,");
            strSql.AppendFormat("         FAmountDecimal,");
            strSql.AppendFormat(" {0}", colnameSql);
            strSql.AppendFormat("        )");
            strSql.AppendFormat(" SELECT  src.FSHOPID AS FORGID ,");
            strSql.AppendFormat("        orgl.FNAME AS FORGNAME ,");
            strSql.AppendFormat("        src.SHOPDAY ,");
            // A shift counts as handed over when the day-end flag is '1' or the shift count is
            // above zero; ISENDDAY '0' with MORECONT 2 gives '已转更', and ISENDDAY '0' with MORECONT
            // 0 gives '未转更'.
            strSql.AppendFormat("        case when (src.ISENDDAY='1' or src.MORECONT>0) then '已转更' else '未转更' end as FISENDDAY ,");
            strSql.AppendFormat("        src.MORECONT ,");
            strSql.AppendFormat("        EMPNAME ,");
            strSql.AppendFormat("        src.CASHSTATION ,");
            strSql.AppendFormat("        STARTTIME ,");
            strSql.AppendFormat("        ENDTIME ,");
            // Fixed precision value read by the decimal control entries from SetDecimalControl.
            strSql.AppendFormat("        2 AS FAmountDecimal,");
            strSql.AppendFormat(" {0}", colnameSql);
            strSql.AppendFormat(" FROM    ( SELECT    FSHOPID ,");
            strSql.AppendFormat("                    SHOPDAY ,");
            strSql.AppendFormat("                    ISENDDAY ,");
            strSql.AppendFormat("                    MORECONT ,");
            strSql.AppendFormat("                    CASHSTATION ,");
            strSql.AppendFormat(" {0}", colSql);
            strSql.AppendFormat("          FROM      ( SELECT    b.FSHOPID ,");
            strSql.AppendFormat("                                b.SHOPDAY ,");
            strSql.AppendFormat("                                b.ISENDDAY ,");
            strSql.AppendFormat("                                bs.MORECONT ,");
            strSql.AppendFormat("                                bs.CASHSTATION ,");
            strSql.AppendFormat("                                bb.BLNCTYPE ,");
            // Net amount per balance line, with nulls counted as 0; debit 100 and credit 20 give
            // 80.
            strSql.AppendFormat("                                ISNULL(bb.DEBIT, 0) - ISNULL(bb.CREDIT, 0) AS AMOUNT");
            strSql.AppendFormat("                      FROM      pos_bill b with(nolock) ");
            strSql.AppendFormat("                                INNER JOIN POS_BILLSTATE bs with(nolock) ON bs.BILLSTATEID = b.BILLSTATEID AND bs.FSHOPID = b.FSHOPID");
            strSql.AppendFormat("                                INNER JOIN POS_BILLBALANCE bb with(nolock) ON bb.BILLID = b.BILLID AND bb.BLNCTYPE <> 'BAMT' AND bb.FSHOPID = b.FSHOPID");
            strSql.AppendFormat("                      WHERE     bs.BILLSTATE = 49 and b.IsRevoked = 0 ");
            strSql.AppendFormat(this.GetCommonWhere(customFilter));
            // PIVOT groups by the remaining columns (shop, day, day-end flag, shift count,
            // station) and sums AMOUNT into one column per payment code; two CASH lines of 80 and
            // 20 in one shift become CASH = 100, and codes with no lines stay null until ISNULL
            // turns them into 0.
            strSql.AppendFormat("                    ) p PIVOT");
            strSql.AppendFormat("                      ( SUM(AMOUNT) FOR BLNCTYPE IN ( {0} ) ) AS pvt", pvtSql);
            strSql.AppendFormat("        ) AS src");
            // Inner join keeps only shops that exist as organizations; the left join adds the
            // localized name, which stays null if no name row matches.
            strSql.AppendFormat("        INNER JOIN T_ORG_ORGANIZATIONS org with(nolock)  ON org.FORGID = src.FSHOPID");
            strSql.AppendFormat("        LEFT JOIN T_ORG_ORGANIZATIONS_L orgl with(nolock) ON orgl.FORGID = org.FORGID AND orgl.FLOCALEID = 2052");
            // Rows are kept only when the station number is registered to the same shop through
            // FUSEORGID.
            strSql.AppendFormat("        INNER JOIN POS_STATIONMACIP ST with(nolock) ON st.FNUMBER = src.CASHSTATION and st.FUSEORGID=src.FSHOPID ");
            //区间开始结束时间

            strSql.AppendFormat("        LEFT JOIN ( SELECT  nb.FSHOPID ,");
            strSql.AppendFormat("                                        nb.SHOPDAY ,");
            strSql.AppendFormat("                                        nb.ISENDDAY ,");
            strSql.AppendFormat("                                        nbs.MORECONT ,");
            strSql.AppendFormat("                                        nbs.CASHSTATION, ");
            // STUFF over FOR XML PATH joins the distinct cashier names of the shift into one
            // string; ",A,B" has its leading comma removed to give "A,B".
            strSql.AppendFormat("                                        STUFF(( SELECT DISTINCT ',' + us.FNAME");
            strSql.AppendFormat("                                                FROM    POS_BILL empb with(nolock)");
            strSql.AppendFormat("                                                        INNER JOIN POS_BILLSTATE empbs with(nolock) ON empb.BILLSTATEID = empbs.BILLSTATEID AND empb.FSHOPID = empbs.FSHOPID");
            strSql.AppendFormat("                                                        INNER  JOIN T_SEC_USER us with(nolock) ON us.FUSERID = empb.CASHEMPID");
            strSql.AppendFormat("                                                WHERE   empb.FSHOPID = nb.FSHOPID AND empb.SHOPDAY = nb.SHOPDAY AND empbs.MORECONT = nbs.MORECONT AND empbs.CASHSTATION = nbs.CASHSTATION");
            strSql.AppendFormat("                                              FOR");
            strSql.AppendFormat("                                                XML PATH('')");
            strSql.AppendFormat("                                              ), 1, 1, '') AS EMPNAME ,");
            // Start and end times are the earliest and latest DONETIME among the shift's completed
            // bills.
            strSql.AppendFormat("                                        MIN(nbs.DONETIME) AS STARTTIME ,");
            strSql.AppendFormat("                                        MAX(nbs.DONETIME) AS ENDTIME");
            strSql.AppendFormat("                                FROM    pos_bill nb with(nolock)");
            strSql.AppendFormat("                                        INNER JOIN POS_BILLSTATE nbs with(nolock) ON nbs.BILLSTATEID = nb.BILLSTATEID AND nbs.FSHOPID = nb.FSHOPID");

            // This subquery has no shop, station or date filter; it reaches only the report rows
            // through the join keys below.
            strSql.AppendFormat("                                WHERE   nbs.BILLSTATE = 49 and nb.IsRevoked = 0");
            strSql.AppendFormat("                                GROUP BY nb.FSHOPID ,");
            strSql.AppendFormat("                                        nb.SHOPDAY ,");
            strSql.AppendFormat("                                        nb.ISENDDAY ,");
            strSql.AppendFormat("                                        nbs.MORECONT ,");
            strSql.AppendFormat("                                        nbs.CASHSTATION");
            // A left join, so a shift without a matching group keeps its row with null operator
            // names and times.
            strSql.AppendFormat("                              ) AS n ON n.FSHOPID = src.FSHOPID AND n.SHOPDAY = src.SHOPDAY AND n.ISENDDAY=src.ISENDDAY AND n.MORECONT = src.MORECONT and n.CASHSTATION=src.CASHSTATION");

            DBUtils.ExecuteWithTime(this.Context, strSql.ToString(), null, 300);




            StringBuilder s = new StringBuilder();
            // Adds card top-up totals: confirmed card journal rows of the given bill type, mapped
            // to a station number through the workspace id, summed per shop, day, shift count and
            // station.
            s.AppendFormat("MERGE INTO {0} T ", tmpRptTbl);
            s.AppendLine("USING ( SELECT  b.FSHOPID,b.SHOPDAY,b.MORECONT,b.OPENSTATION,sum(b.FRealFillingAmount) as FRealFillingAmount from ");
            s.AppendFormat(" (select ");
            s.AppendFormat(" FORGID as FShopID,");
            s.AppendFormat(" FSHOPDAY as SHOPDAY,");
            s.AppendFormat(" FMORECOUNT as MORECONT,");
            s.AppendFormat(" st.FNUMBER as OPENSTATION, ");
            s.AppendFormat(" isnull(FRealFillingAmount,0) as FRealFillingAmount ");
            s.AppendFormat(" from T_CRM_CARDJOURNALACCOUNT ca");
            s.AppendFormat(" inner join POS_StationMacIP st on st.FID=ca.FWORKSPACEID");
            s.AppendFormat(" where ca.FDOCUMENTSTATUS='C' and ca.FBILLTYPEID='f3d3e2e688c441abb293c80a83666f76'");
            // The inner query is aliased b so that GetCommonWhere's b.FShopID, b.OPENSTATION and
            // b.SHOPDAY refer to its renamed columns.
            s.AppendFormat(") b where 1=1 ");
            s.AppendFormat(this.GetCommonWhere(customFilter));
            s.AppendFormat(" group by FSHOPID,SHOPDAY,MORECONT,OPENSTATION");
            s.AppendFormat(") src ");
            // The keys must match a report row exactly; top-ups for a shift that has no pivoted
            // bill row are dropped, and unmatched report rows keep the default 0.
            s.AppendLine(" ON src.FSHOPID = t.FORGID AND src.SHOPDAY = t.FSHOPDAY and src.MORECONT = t.FMORECONT and src.OPENSTATION = t.FCASHSTATION ");
            s.AppendLine(" WHEN MATCHED THEN");
            s.AppendLine("    UPDATE SET t.FRealFillingAmount = src.FRealFillingAmount;");
            DBUtils.Execute(this.Context, s.ToString());
            //更新现金短缺
            StringBuilder mergeSql = new StringBuilder();
            // Adds cash-shortage totals from POS_TrunBlncAmt with the same grouping, filtering and
            // matching rules as the top-up merge; StationNo takes the place of the station number.
            mergeSql.AppendFormat("MERGE INTO {0} T ", tmpRptTbl);
            mergeSql.AppendLine(" USING ( SELECT  b.FSHOPID,b.SHOPDAY,b.MORECONT,b.OPENSTATION,sum(b.FInputAmt) as FInputAmt from ");
            mergeSql.AppendFormat(" (select ");
            mergeSql.AppendFormat(" FShopID,");
            mergeSql.AppendFormat(" ShopDay,");
            mergeSql.AppendFormat(" MoreCont,");
            mergeSql.AppendFormat(" StationNo as OPENSTATION, ");
            mergeSql.AppendFormat(" isnull(FInputAmt,0) as FInputAmt ");
            mergeSql.AppendFormat(" from POS_TrunBlncAmt ");
            mergeSql.AppendFormat(" ) b where 1=1 ");
            mergeSql.AppendFormat(this.GetCommonWhere(customFilter));
            mergeSql.AppendFormat(" group by FSHOPID,SHOPDAY,MORECONT,OPENSTATION");
            mergeSql.AppendFormat(" ) src ");
            mergeSql.AppendLine("  ON src.FSHOPID = t.FORGID AND src.SHOPDAY = t.FSHOPDAY and src.MORECONT = t.FMORECONT and src.OPENSTATION = t.FCASHSTATION ");
            mergeSql.AppendLine("  WHEN MATCHED THEN");
            mergeSql.AppendLine("    UPDATE SET t.FInputAmt = src.FInputAmt;");
            DBUtils.Execute(this.Context, mergeSql.ToString());

        }
        /// <summary>
        /// 创建列
        /// </summary>
        /// <returns></returns>
        private string CreateColumnNameSQL()
        {
            // Insert target list, for example "FCASH,FCARD"; the same list is used as the SELECT
            // list of the outer query.
            List<string> list = new List<string>();
            foreach (var item in dynamicObjs)
            {
                list.Add(string.Format("F{0}",item["BLNCTYPE"].ToString()));
            }
            return string.Join(",", list);
        }
        /// <summary>
        /// 创建列
        /// </summary>
        /// <returns></returns>
        private string CreateColumnSQL()
        {
            List<string> list = new List<string>();
            foreach( var item in dynamicObjs)
            {
                // Projects each pivoted code column as its F-prefixed column and turns nulls into
                // 0.
                list.Add(string.Format(" ISNULL([{0}],0) as F{1}", item["BLNCTYPE"].ToString(), item["BLNCTYPE"].ToString()));
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// 创建数据透视SQL
        /// </summary>
        /// <returns></returns>
        private string CreatePvtSQL()
        {
            List<string> list = new List<string>();
            foreach (var item in dynamicObjs)
            {
                // Bracketed codes for the PIVOT IN list, so codes that are not plain identifiers
                // can still be used as column names.
                list.Add(string.Format("[{0}]",item["BLNCTYPE"].ToString()));
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// 返回通用的查询条件
        /// </summary>
        /// <param name="customFilter"></param>
        /// <returns></returns>
        private string GetCommonWhere(DynamicObject customFilter)
        {
            // Builds " and ..." fragments that are added after an existing WHERE; every caller has
            // to alias its source as b and expose FShopID, OPENSTATION and SHOPDAY.
            var sqlBuilder = new StringBuilder();
            // Selected organization Ids are joined with commas into an IN list; with none selected
            // the shop condition is left out.
            string strMsg = string.Join(",", this.GetMuliteBaseDataValues(customFilter, "FOrgId", "Id"));
            if (!string.IsNullOrWhiteSpace(strMsg))
            {
                sqlBuilder.AppendFormat(" and b.FShopID in ({0}) ", strMsg).AppendLine();
            }

            DynamicObjectCollection stations = customFilter["FWorkstationId"] as DynamicObjectCollection;
            if (stations.Count > 0)
            {
                // Station numbers are quoted and any single quote is doubled, so O'K becomes
                // 'O''K'; for example, numbers 01 and 02 produce " and b.OPENSTATION in
                // ('01','02')".
                sqlBuilder.AppendFormat(string.Format(" and b.OPENSTATION in ('{0}')", string.Join("','", stations.Select(p => Convert.ToString((p["FWorkstationId"] as DynamicObject)["Number"]).Replace("'", "''")))));
            }
            DateTime dBeginTime = Convert.ToDateTime(customFilter["FStartDate"]);
            DateTime dEndTime = Convert.ToDateTime(customFilter["FEndDate"]);
            // BETWEEN includes both ends, so the range covers every business day from the start
            // date through the end date.
            sqlBuilder.AppendFormat(" and b.SHOPDAY between '{0}' and '{1}' ", dBeginTime, dEndTime).AppendLine();
            return sqlBuilder.ToString();
        }

        /// <summary>
        /// 将数据插入报表系统表(报表需要使用的中间表)
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        void SendDataToSysTbl(IRptParams filter, string tableName)
        {
            StringBuilder strSqlCreatTable = new StringBuilder();
            // 处理列表中的自定义排序字段 排序字段变更时 以这个字段排序
            string sortString = ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.SortString) ? null : this.GetSortString(filter.FilterParameter.SortString);
            string seqSql;
            if (!string.IsNullOrEmpty(sortString))
            {
                // KSQL_SEQ holds a "{0}" placeholder for the ORDER BY list; it is formatted into a
                // local copy, so the placeholder stays for the next build.
                seqSql = string.Format(KSQL_SEQ, sortString);
            }
            else
            {
                // Default sequence order is shop, business day, handover state, shift count and
                // station.
                seqSql = string.Format(KSQL_SEQ, " FORGID,FSHOPDAY,FISENDDAY,FMORECONT,FCASHSTATION ");
            }
            strSqlCreatTable.AppendLine(" SELECT ");
            // SELECT ... INTO creates tableName from every temp table column plus the sequence
            // column.
            strSqlCreatTable.AppendLine(string.Format(" *,{0}  INTO {1} FROM {2}  ", seqSql, tableName, tmpRptTbl));
            AppServiceContext.DBService.Execute(this.Context, strSqlCreatTable.ToString());
        }

        /// <summary>
        /// 按报表列校验排序字段，返回排序表达式；不是报表列时返回null
        /// </summary>
        /// <param name="sortString"></param>
        /// <returns></returns>
        private string GetSortString(string sortString)
        {
            // Allowed sort columns are the fixed temp table columns plus one F-prefixed column per
            // loaded payment type, compared without regard to case.
            var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "FORGID", "FORGNAME", "FSHOPDAY", "FMORECONT", "FISENDDAY", "FEMPNAME", "FCASHSTATION", "FSTARTTIME", "FENDTIME", "FRealFillingAmount", "FInputAmt", "FAmountDecimal" };
            foreach (var item in dynamicObjs)
            {
                columns.Add("F" + item["BLNCTYPE"].ToString());
            }
            var parts = new List<string>();
            foreach (var part in sortString.Split(','))
            {
                var tokens = part.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Each comma-separated part has to be a column name, optionally followed by ASC or
                // DESC; "FSHOPDAY desc, [FORGID]" gives "FSHOPDAY DESC,FORGID", while "FSHOPDAY
                // DESC X" or an unknown column makes the whole result null.
                if (tokens.Length == 0 || tokens.Length > 2) return null;
                string column = tokens[0].TrimStart('[').TrimEnd(']');
                if (!columns.Contains(column)) return null;
                if (tokens.Length == 2 && !tokens[1].Equals("ASC", StringComparison.OrdinalIgnoreCase) && !tokens[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)) return null;
                parts.Add(tokens.Length == 2 ? column + " " + tokens[1].ToUpperInvariant() : column);
            }
            return string.Join(",", parts);
        }
        /// <summary>
        /// 根据IRptParams参数实例获取基础资料单据体特定字段类型的值.<br/> <br/>
        /// 比如: 获取单据体中的组织字段(orgid), 返回列表为  org["FORGID"].["_Id"] 中的字符串列表.
        /// </summary>
        /// <param name="pRptParams">报表过滤参数集</param>
        /// <param name="fieldKey">字段 Key(orgid)</param>
        /// <param name="propertyKey">需要获取引用属性的字符串(_Id)</param>
        /// <returns></returns>
        protected virtual IList<string> GetMuliteBaseDataValues(IRptParams pRptParams, string fieldKey, string propertyKey)
        {
            // Each entry of the multi-select collection holds the referenced object under the same
            // field key; the given property of each object is returned as a string, and a null or
            // empty collection gives an empty list.
            var fieldValues = pRptParams.FilterParameter.CustomFilter[fieldKey] as DynamicObjectCollection;

            var values = new List<string>();
            if (fieldValues != null && fieldValues.Any())
            {
                values.AddRange(fieldValues
                    .Select(org => org[fieldKey] as DynamicObject)
                    .Select(tmp => tmp[propertyKey].ToString()));
            }
            return values;
        }
        protected virtual IList<string> GetMuliteBaseDataValues(DynamicObject customFilter, string fieldKey, string propertyKey)
        {
            // Same lookup as the IRptParams overload, reading directly from an already extracted
            // custom filter object; GetCommonWhere uses this overload with "FOrgId" and "Id".
            var fieldValues = customFilter[fieldKey] as DynamicObjectCollection;

            var values = new List<string>();
            if (fieldValues != null && fieldValues.Any())
            {
                values.AddRange(fieldValues
                    .Select(org => org[fieldKey] as DynamicObject)
                    .Select(tmp => tmp[propertyKey].ToString()));
            }
            return values;
        }
    }
}
