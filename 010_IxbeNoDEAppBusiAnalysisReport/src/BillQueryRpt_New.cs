/*
 * Builds a dining bill query report: each row is one bill state record with its shop, floor, room,
 * cashier, station, discount, service, food, tax and invoice amounts. Initialize creates a work
 * table, and BuilderReportSqlAndTempTable fills it for the chosen filters. GetFinalRptData and
 * GetWhere write a single INSERT…SELECT over date-split bill tables into that work table.
 * SetRptData then copies the rows, with a sort expression, into the table the platform asked for
 * and empties the work table. The same work table is reused across queries until
 * CloseReportInstance drops it.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.List;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Core.Enums;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{    
    /// <summary>
    /// Report plugin built on DiningRptCommon; the work table name, SQL buffers and the last filter
    /// and sort string are instance state shared between the build steps below.
    /// </summary>
    [Description("账单查询报表服务端插件（新）")]
    public class BillQueryRpt_New : DiningRptCommon
    {
        /// <summary>
        /// Custom filter of the most recent build, reassigned on every BuilderReportSqlAndTempTable
        /// call.
        /// </summary>
        DynamicObject custFilter;
        /// <summary>
        /// Sort string picked in the report UI for the most recent build; empty when the user chose
        /// none.
        /// </summary>
        string orderBy;
        /// <summary>
        /// Sets report properties, including a drill-down detail report and FBillNumber as primary
        /// key, then creates the work table before base.Initialize runs, so tmpRptTbl already
        /// exists for every later build.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.ReportType =Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.DetailReportId = "JALMEREN_DE_TALNOVEL_BillFoodQueryRpt_New";
            base.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("账单查询", "016003000000028", SubSystemType.POS), base.Context.UserLocale.LCID);
            base.ReportProperty.PrimaryKeyFieldName = "FBillNumber";
            base.ReportProperty.SimpleAllCols = false;
            base.ReportProperty.IsGroupSummary = true;

            SetDecimalControl();
            CreateDataTable();
            base.Initialize();
        }      

        #region 返回表头信息
        /// <summary>
        /// Returns header titles only when an organization is selected; with no organization the
        /// titles collection stays empty.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitles = new ReportTitles();
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // Dates are shown in short form; GetDataByKey output is parsed back into DateTime
                // first.
                reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                reportTitles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                reportTitles.AddTitle("FMoreContT", GetDataByKey(customFilter, "FBeginMoreCont"));
                reportTitles.AddTitle("FBillNumberT", GetDataByKey(customFilter, "FBeginBillNumber"));
                reportTitles.AddTitle("FFloorNumberT", this.GetMulFilterString(filter, "FBeginFloorId"));
                reportTitles.AddTitle("FRoomNumberT", this.GetMulFilterString(filter, "FBeginRoomId"));
                reportTitles.AddTitle("FCashierNumberT", this.GetMulFilterString(filter, "FBeginCashierId"));
                reportTitles.AddTitle("FStationNumberT", this.GetMulFilterString(filter, "FBeginStationId"));
                reportTitles.AddTitle("FBillStatus", this.GetTitleBillStatus(customFilter["FBillStatus"].ToString()));
            }

            return reportTitles;
        }
        #endregion

        #region 构建报表json和临时表
        /// <summary>
        /// 构建报表数据临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //打开清单的情况下使用条件过滤
            FilterParameter filterParameter = filter.GetParentReportFilter();
            // No parent report filter means the report was opened from a list, so the filter
            // arrives as a comma-separated string in the open parameters instead.
            if (filterParameter == null)
            {
                // The expected shape is orgId,billNumber,businessDate; begin and end are set to
                // the same bill number and date so exactly one bill on one day is selected.
                var openParameter = filter.CustomParams["OpenParameter"] as Dictionary<string, Object>;
                var param = openParameter["sysreportfilterparameter"];
                string strValue = (param as ListRegularFilterParameter).Filter;
                string[] strValues = strValue.Split(',');
                if (strValues.Count()>1)
                {
                    filter.FilterParameter.CustomFilter["FOrgID"] = strValues[0];
                    filter.FilterParameter.CustomFilter["FBeginBillNumber"] = strValues[1];
                    filter.FilterParameter.CustomFilter["FEndBillNumber"] = strValues[1];
                    filter.FilterParameter.CustomFilter["FBeginDate"] = Convert.ToDateTime(strValues[2]);
                    filter.FilterParameter.CustomFilter["FEndDate"] = Convert.ToDateTime(strValues[2]);
                }
            }

            // Copies the (possibly drill-down) filter into base state before the custom filter and
            // sort string are captured.
            this.SetFilter(filter);
            custFilter = filter.FilterParameter.CustomFilter;
            orderBy = filter.FilterParameter.SortString;
  
            // FSUMSORT always leads the ordering so detail rows sort before subtotal and total
            // rows, whichever user sort follows.
            string strRecordSort = string.Empty;

            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                //如果在界面有选择排序，采用界面的选择，同时把FSUMSORT放到第一位排序，为了把合计小计放到最后，这里强制放到第一位
               strRecordSort = string.Format(" FSUMSORT,{0} ",orderBy);
            }
            else
            {
                //常规情况兼容旧的排序，如果在界面点击了顶部导航，采用之前排序规则，优化排序性能
                strRecordSort = "  FSUMSORT,FCASHIERNUMBER,FBILLNUMBER,FFLOORNUMBER,FROOMNUMBER,FSTATIONNUMBER";
            }
            //设置order by排序优先级
            seqSql = string.Format(KSQL_SEQ, strRecordSort);

            // With no organization, no query runs: this class only fills tmpRptTbl in
            // GetFinalRptData, and SetRptData truncates it after every copy, so the result table
            // is created but holds no rows.
            if (custFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(custFilter["FOrgId"].ToString()))
            {
                SetRptData(tableName, filter);
                return;
            }
            // Buffers are cleared before use because they are instance fields kept from any
            // earlier build on the same report instance.
            tempSql.Clear();
            lstSql2.Clear();          
            CreateTable(lstSql2);
            lstSql.Clear();
            sbSql.Clear();
            // GetFinalRptData only queues the INSERT in lstSql; nothing reaches the database until
            // the batch call on the next line.
            GetFinalRptData(tableName, filter);
            DBUtils.ExecuteBatch(base.Context, lstSql);
            DropTable();
            SetRptData(tableName, filter);
        }
        #endregion

        #region 关闭报表
        /// <summary>
        /// Adds no behaviour of its own; closing just defers to the base class.
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }
        /// <summary>
        /// Drops the temporary tables before the base instance is closed.
        /// </summary>
        public override void CloseReportInstance()
        {
            DropTmpTbl();
            base.CloseReportInstance();
        }
        #endregion
        #region 获取最终临时表数据
        /// <summary>
        /// Queues one INSERT…SELECT that loads tmpRptTbl with one row per bill state record
        /// matching the filters. The date range picks the split bill tables, GetWhere adds the
        /// inner conditions and getAdvancedWhere filters the outer result.
        /// </summary>
        public void GetFinalRptData(string tableName, IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Dates are formatted as yyyy-MM-dd because that is the form passed to the split-table
            // helper.
            DateTime begindate = Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate"));
            string startDate = begindate.ToString("yyyy-MM-dd");
            string endDate = Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToString("yyyy-MM-dd");

            //分表后
            string billSql = SysReportBaseServiceExt.GetSplitTableSQL(base.Context, "POS_Bill", startDate, endDate);
            // Each helper call returns a table source for the given base table that covers the
            // business-date range, used wherever bs, b and bf sources appear below.
            string billstateSQL = SysReportBaseServiceExt.GetSplitTableSQL(base.Context, "POS_BillState", startDate, endDate);
            string billfoodSql = SysReportBaseServiceExt.GetSplitTableSQL(base.Context, "POS_BillFood", startDate, endDate);


            // The dialect marker sends the statement through as native SQL, which the NEWID,
            // isnull, convert and with (nolock) syntax below need.
            sbSql.AppendLine(string.Format("/*dialect*/ INSERT INTO {0} ", this.tmpRptTbl));
            sbSql.AppendLine(" (FGUID,FOrgID,FOrgNumber,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            sbSql.AppendLine(" FRoomNumber,FRoomName,FPersonQty,FBillStatusID,FBillStatusName,FDiscPrice,FDiscRate,FDiscRateAmount,");
            sbSql.AppendLine(" FServiceExpense,FFoodAmt,FTotalAmt,FTotalAmtCap,FBillAmt,FInvAmt,FIsEndDay,FDiscGuestNumber,FDiscGuestName,FActionTime,FCheckoutTime,");
            sbSql.AppendLine(" FPayTime,FCashierNumber,FCashierName,FStationNumber");
            sbSql.AppendLine(" ,FPriceDecimal,FAmountDecimal,FQtyDecimal,FTAXAMOUNT,FNOTAXBILLAMT,FNOTAXFOODAMT,FNOTAXSERVAMT,FDISCUserName)");
            // SELECT * from the derived table T means the inner column list must match the INSERT
            // column list position for position. Wrapping also lets the advanced filter refer to
            // output names such as FBillNumber instead of source columns.
            sbSql.AppendLine(" SELECT  * from (");
            sbSql.AppendLine(" SELECT  NEWID() as FGUID,");
            sbSql.AppendLine("b.FShopID as FOrgID,o.FNumber as FOrgNumber,ol.FName as FOrgName, --组织");
            sbSql.AppendLine("b.ShopDay as FBusinessDate,  --营业日期");
            sbSql.AppendLine("isnull(bs.MoreCont,0) as FMoreCont, --更次");
            // Zero-pads the stream ID to five digits: streamID 42 gives 100042, then characters
            // 2–6 give "00042".
            sbSql.AppendLine("substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,  --账单号");
            sbSql.AppendLine("f.FNumber as FFloorNumber,fl.FName as FFloorName,--楼层");
            sbSql.AppendLine("b.RoomNo as FRoomNumber, rl.FName as FRoomName,--房台");
            sbSql.AppendLine("isnull(bs.PersonNum,0) as FPersonQty,--人数");
            sbSql.AppendLine("bs.BillState as FBillStatusID , bsd.StateName AS FBillStatusName,--账单状态");
            sbSql.AppendLine("(isnull(bs.DiscAmt,0)+isnull(bs.DiscPerAmt,0)) AS FDiscPrice,--折扣价，折扣率金额");
            sbSql.AppendLine("isnull(bs.DiscPercent,0) AS FDiscRate,--折扣率");
            sbSql.AppendLine("isnull(bs.DiscPerAmt,0) AS FDiscRateAmount,--单折扣");
            sbSql.AppendLine("isnull(bs.ServAmt,0) AS FServiceExpense,--服务费");
            sbSql.AppendLine("isnull(bs.orderamt,0) AS FFoodAmt,--食品费");
            // Net food sales depend on bill state. With gross 100, cancelled 5 and free 10, state
            // 51 gives -100, state 50 gives 100 and any other state gives 100 - 5 - 10 = 85.
            sbSql.AppendLine("isnull(case bs.BillState when 51 then  0-bf.TotalAmt else (case bs.billstate when 50 then bf.TotalAmt else bf.totalamt - bf.cancelamt-bf.freeamt end) end,0) AS FTotalAmt,--食品净售金额");
            // Rounding difference between the stored order amount and the net food sales above;
            // with orderamt 86 and a net of 85 it is 1.
            sbSql.AppendLine("isnull(bs.orderamt,0) - isnull(case bs.BillState when 51 then  0-bf.TotalAmt else (case bs.billstate when 50 then bf.TotalAmt else bf.totalamt - bf.cancelamt-bf.freeamt end) end,0) AS FTotalAmtCap,--食品进位差");
            sbSql.AppendLine("isnull(bs.BillAmt,0) AS FBillAmt,isnull(bi.InvAmt,0) as FInvAmt,--账单金额，发票金额");
            // End-of-day flag becomes localized yes/no text.
            sbSql.AppendLine(string.Format("case b.IsEndDay when 1 then '{0} 'else '{1}'end AS FIsEndDay,",ResManager.LoadKDString("是", "016003000000397", SubSystemType.POS),ResManager.LoadKDString("否", "016003000000398", SubSystemType.POS)));
            sbSql.AppendLine("g.GuestNo as FDiscGuestNumber,g.Name AS FDiscGuestName,--折扣会员");
            sbSql.AppendLine("bs.ActionTime as FActionTime,bs.DoneTime as FCheckoutTime, bs.DoneTime as FPayTime,--开台时间，结账时间，付款时间");
            sbSql.AppendLine("e.FNumber as FCashierNumber,e.FName as FCashierName,--收银员");
            sbSql.AppendLine("isnull(s.FNumber,'' ) as FStationNumber,--工作站编号,");
            // Price, amount and quantity precision columns are fixed at 2 for every row rather
            // than read from data.
            sbSql.AppendLine("2  as FPriceDecimal,--单价精度,");
            sbSql.AppendLine("2  as FAmountDecimal,--金额精度,");
            sbSql.AppendLine("2  as FQtyDecimal,--数量精度");
            sbSql.AppendLine("isnull(bs.BillAmt-bs.TaxNotBillAmt,0) as FTAXAMOUNT,--税额");
            sbSql.AppendLine("isnull(bs.TaxNotBillAmt,0) as FNOTAXBILLAMT,--不含税账单金额");
            sbSql.AppendLine("isnull(bs.TaxNotOrderAmt,0) as FNOTAXFOODAMT,--不含税食品费");
            sbSql.AppendLine("isnull(bs.TaxNotServAmt,0) as FNOTAXSERVAMT,--不含税服务费");
            sbSql.Append("U1.FDISCUserName ");
            // Bill state is the driving table; every other source is a LEFT JOIN, so a state row
            // is kept even when a floor, room, guest or invoice match is missing.
            sbSql.AppendLine(string.Format("FROM {0} bs ", billstateSQL));
            sbSql.AppendLine(string.Format("LEFT JOIN {0} b ON b.BillID = bs.BillID and b.FShopID = bs.FShopID ", billSql));
            sbSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS o with (nolock) ON o.FORGID=b.FShopID ");
            sbSql.AppendLine(string.Format("LEFT JOIN T_ORG_ORGANIZATIONS_L ol with (nolock) ON ol.FORGID=o.FORGID and ol.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN T_SEC_USER e with (nolock) ON e.FUserID = b.CashEmpID ");
            sbSql.AppendLine("LEFT JOIN POS_BillStateDef bsd with (nolock) ON bsd.BillState = bs.BillState  and bsd.FShopID=b.FShopID ");
            sbSql.AppendLine("LEFT JOIN POS_Rooms r with (nolock) ON b.RoomNo = r.FNumber  and r.FUseOrgID = b.FShopID  ");
            sbSql.AppendLine(string.Format("LEFT JOIN  POS_Rooms_L rl with (nolock) on rl.FID=r.FID and rl.FlocaleID = {0} ",base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN POS_Floor f with (nolock) ON f.FID   = r.FFloorInfo and r.FUseOrgID = f.FUseOrgID ");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl with (nolock) ON fl.FID = f.FID and fl.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN CRM_Guests g with (nolock) ON b.GuestDiscID = g.GuestID ");
            // Per-bill food totals: three grouped selects for qty > 0, freeqty > 0 and cancelqty >
            // 0, each filling one of the three amounts with zeros in the others. They are then
            // summed again by bill and shop, so each bill joins at most one bf row.
            sbSql.AppendLine("LEFT JOIN ( select billid,fshopid,sum(totalamt) as totalamt,sum(cancelamt) as cancelamt, sum(freeamt) as freeamt");
            sbSql.AppendLine(" from (SELECT b.BillID,b.FShopID,sum(bf.totalamt) as totalamt,0 as cancelamt,0 as freeamt ");
            sbSql.AppendLine(string.Format(" FROM {0} b INNER JOIN {1} bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID", billSql, billfoodSql));
            sbSql.AppendLine("  where  qty > 0  GROUP BY b.BillID,b.FShopID  ");
            sbSql.AppendLine(" union all ");
            sbSql.AppendLine(" SELECT b.BillID,b.FShopID,0 as totalamt,0 as cancelamt,abs(sum(bf.totalamt)) as freeamt ");
            sbSql.AppendLine(string.Format("    FROM {0} b INNER JOIN {1} bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID ", billSql, billfoodSql));
            sbSql.AppendLine("   where freeqty > 0 GROUP BY b.BillID,b.FShopID");
            sbSql.AppendLine(" union all ");
            sbSql.AppendLine(" SELECT b.BillID,b.FShopID,0 as totalamt,abs(sum(bf.totalamt)) as cancelamt,0 as freeamt ");
            sbSql.AppendLine(string.Format("    FROM {0} b INNER JOIN {1} bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID ", billSql, billfoodSql));
            sbSql.AppendLine("   where cancelqty > 0 GROUP BY b.BillID,b.FShopID) r group by billid,fshopid ) bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID ");
            sbSql.AppendLine("LEFT JOIN POS_BillInvoice bi with (nolock) ON bi.BillID = b.BillID and bi.FShopID = b.FShopID ");
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s with (nolock) ON s.FNumber = bs.CashStation and s.FUseOrgID = bs.FShopID");
            // Joins the user named by DISCPEREMPID to get the discount operator name.
            sbSql.Append("\tLEFT JOIN (SELECT FUSERID,FNUMBER FDISCUSERNO,FNAME FDISCUserName FROM T_SEC_USER) U1 ON U1.FUserID = b.DISCPEREMPID ");
            // Revoked bills are excluded before any filter from GetWhere is applied.
            sbSql.AppendLine("where b.isrevoked = 0 ");
            // GetWhere output starts with AND, so it extends the isrevoked condition; the advanced
            // filter begins with its own where and applies to T.
            sbSql.AppendLine(string.Format(" {0} ) T {1} ", GetWhere(filter), getAdvancedWhere(filter)));
            // Queued with no parameters; the caller runs lstSql in one batch.
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>(0)));

            // Emptied so a later call does not append to this statement.
            sbSql.Clear();
        }
        #endregion
        #region 清理临时表
        /// <summary>
        /// Asks the database service to release the four temporary table names held in this class's
        /// fields.
        /// </summary>
        public void DropTable()
        {
            service.DeleteTemporaryTableName(base.Context, new string[] { this.tempStatusTable, this.tOrderTable, this.tFilterOrderTable, this.tSummaryTable });
        }
        #endregion

        #region 查询条件where组装

        /// <summary>
        /// 组装查询条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // Every condition starts with AND so it can follow the fixed isrevoked predicate in
            // GetFinalRptData.
            StringBuilder sbWhere = new StringBuilder();
            DynamicObject dyObj = filter.FilterParameter.CustomFilter;
            // Organization IDs are normalized to an integer list; an empty selection yields an
            // empty string.
            string orgIdList = GetDataByKey(dyObj, "FOrgId").Length > 0 ? GetOrgIdList(dyObj["FOrgId"].ToString()) : string.Empty;
            if (orgIdList.Length > 0)
            {
                sbWhere.AppendLine(string.Format(" AND b.FShopID IN ({0})", orgIdList));//营业机构
            }
            else
            {
                // Appends a predicate that is never true, so the query returns no rows when no
                // organization is selected.
                sbWhere.AppendLine(" AND 1<>1"); //默认不显示旧数据
            }

            //楼层
            if (GetDataByKey(dyObj, "FBeginFloorId").Length > 0)
            {
                // GetNumberByKey builds the IN-list from the chosen base data, read through the
                // given property name; an empty result adds no floor condition.
                string floorStr = this.GetNumberByKey(dyObj, "FBeginFloorId", "number");
                if (floorStr != "")
                {
                    sbWhere.AppendLine(string.Format(" AND f.FNumber in ({0})", floorStr));
                }
            }
            //房台
            if (GetDataByKey(dyObj, "FBeginRoomId").Length > 0)
            {
                string romStr = this.GetNumberByKey(dyObj, "FBeginRoomId", "number");
                if (romStr != "")
                {
                    sbWhere.AppendLine(string.Format(" AND b.RoomNo in ({0})", romStr));
                }
            }

            //收银员
            if (GetDataByKey(dyObj, "FBeginCashierId").Length > 0)
            {
                // Cashier numbers are read through "fnumber", unlike the floor, room and station
                // lookups that use "number".
                string str = this.GetNumberByKey(dyObj, "FBeginCashierId", "fnumber");
                if (str != "")
                {
                    sbWhere.AppendLine(string.Format(" AND e.FNumber in ({0})", str));
                }
            }

            //C段工作站

            if (GetDataByKey(dyObj, "FBeginStationId").Length > 0)
            {
                string str = this.GetNumberByKey(dyObj, "FBeginStationId", "number");
                if (str != "")
                {
                    sbWhere.AppendLine(string.Format(" AND s.FNUMBER in ({0})", str));
                }
            }

            //营业日期
            if (dyObj["FBeginDate"] != null && dyObj["FBeginDate"].ToString() != "0")
            {
                // Both date bounds are inclusive, and a stored "0" counts as no date.
                sbWhere.AppendLine(string.Format(" AND b.SHOPDAY >= '{0}'", Convert.ToDateTime(GetDataByKey(dyObj, "FBeginDate")))); //开始日期
            }
            if (dyObj["FEndDate"] != null && dyObj["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(" AND b.SHOPDAY <= '{0}'", Convert.ToDateTime(GetDataByKey(dyObj, "FEndDate"))));//结束日期
            }
            //账单号
            if (GetDataByKey(dyObj, "FBeginBillNumber").Length > 0)
            {
                // Compares against the same five-digit form built for FBillNumber; single quotes
                // are doubled before the value is placed in the literal.
                sbWhere.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) in ('{0}')", GetDataByKey(dyObj, "FBeginBillNumber").ToString().Replace("'", "''")));
            }

            //更次
            if (dyObj["FBeginMoreCont"].ToString() != "0")
            {
                // A MoreCont of "0" means no shift filter.
                sbWhere.AppendLine(string.Format(" AND bs.MoreCont in ('{0}') ", dyObj["FBeginMoreCont"].ToString().Replace("'", "''")));
            }

            //账单状态
            if (dyObj["FBillStatus"].ToString() != "")
            {
                // Stores the parsed status in the inherited billStatusEnum, then maps it to state
                // codes: 49, 50, 51, or all three. Any other enum value adds no status condition.
                billStatusEnum = (DiningRptEnums.BillStatusEnum)Convert.ToInt64(dyObj["FBillStatus"]);
                switch (billStatusEnum)
                {
                    case DiningRptEnums.BillStatusEnum.KdBillNormal: //正常
                        sbWhere.AppendLine(" AND bs.BillState=49 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillCancel: //撤单
                        sbWhere.AppendLine(" AND bs.BillState=50 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillResupply: //反结
                        sbWhere.AppendLine(" AND bs.BillState=51 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillALL: //全部
                        sbWhere.AppendLine(" AND bs.BillState in(49,50,51) ");
                        break;
                }
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// Splits a comma list, skips empty parts and round-trips each part through Int64, so "
        /// 101, 102,,103" becomes "101,102,103". A non-numeric part makes Convert.ToInt64 throw
        /// FormatException.
        /// </summary>
        private static string GetOrgIdList(string orgIds)
        {
            List<string> ids = new List<string>();
            foreach (string part in orgIds.Split(','))
            {
                string id = part.Trim();
                if (id.Length == 0)
                {
                    continue;
                }
                ids.Add(Convert.ToInt64(id).ToString());
            }
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// Turns the trimmed platform filter string into a where clause for the outer derived
        /// table, or an empty string when there is none.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string advancedWhere = "";
            advancedWhere = filter.FilterParameter.FilterString.Trim();
            if (advancedWhere != "")
            {
                advancedWhere = " where " + advancedWhere;
            }
            return advancedWhere;
        }

           
        #endregion

        #region SetRptData
        /// <summary>
        /// 设置报表数据
        /// </summary>
        /// <returns></returns>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // Copies the work table into the platform's result table with the sort expression
            // attached, then truncates the work table so the next build starts empty.
            StringBuilder sbReport = new StringBuilder();

            sbReport.AppendLine(" SELECT ");
            sbReport.AppendLine(GetRptFieldSql());
            // SELECT … INTO creates tableName, so it must not already exist when this runs.
            sbReport.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, this.tmpRptTbl)); //按字段排序
            DBUtils.Execute(base.Context, sbReport.ToString());

            sbReport.Clear();
            // Truncation must follow the copy; otherwise the next build would add its rows to
            // these.
            sbReport.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptTbl)); //清理原 tmpRptTbl中间表
            DBUtils.Execute(base.Context, sbReport.ToString());
        }
        /// <summary>
        /// 获取报表返回单据字明细段段
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {
            
            // Field list copied to the result table; FGUID, the ID columns, FStationName and
            // FSUMSORT are left out, and the sort expression is appended by the caller.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" FOrgID,FOrgNumber,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            sb.AppendLine(" FRoomNumber,FRoomName,FPersonQty,FBillStatusID,FBillStatusName,FDiscPrice,FDiscRateAmount,FDiscRate,");
            sb.AppendLine(" FServiceExpense,FFoodAmt,FTotalAmt,FTotalAmtCap,FBillAmt,FInvAmt,FIsEndDay,FDiscGuestNumber,FDiscGuestName,FActionTime,FCheckoutTime,");
            sb.AppendLine(" FPayTime,FCashierNumber,FCashierName,FStationNumber,FQtyDecimal,FPriceDecimal,FAmountDecimal,FTAXAMOUNT,FNOTAXBILLAMT,FNOTAXFOODAMT,FNOTAXSERVAMT,FDISCUserName");
            return sb.ToString();
        }
        #endregion
        /// <summary>
        /// 账单查询增加合计字段
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Sums thirteen quantity and amount columns for subtotal and total rows; FDiscRate and
            // the precision columns are not summed.
            List<SummaryField> lstSum = new List<SummaryField>();
            SummaryField sumFd = new SummaryField("FPersonQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FFoodAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FTotalAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FTotalAmtCap", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FDISCPRICE", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FDISCRATEAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FInvAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            
            sumFd = new SummaryField("FSERVICEEXPENSE", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FTAXAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FNOTAXBILLAMT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FNOTAXFOODAMT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            sumFd = new SummaryField("FNOTAXSERVAMT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSum.Add(sumFd);
            return lstSum;
        }
        /// <summary>
        ///  创建临时表
        /// </summary>
        protected void CreateDataTable()
        {

            // Creates the work table under a name from the database service and stores that name
            // in tmpRptTbl for every later INSERT, copy, truncate and drop.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(base.Context);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format(" CREATE TABLE {0} ( ", this.tmpRptTbl));
            sb.AppendLine("     FGUID varchar(36) null, ");
            sb.AppendLine("     FORGID  int  null default(0), ");
            sb.AppendLine("     FOrgNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FORGNAME  nvarchar(100)  null, ");
            sb.AppendLine("     FBusinessDate   datetime  null,");
            sb.AppendLine("     FMoreCont  int  null default(0), ");
            sb.AppendLine("     FBillNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FFloorID  int  null default(0), ");
            sb.AppendLine("     FFloorNumber nvarchar(100)  null,");
            sb.AppendLine("     FFloorName  nvarchar(100)  null, ");
            sb.AppendLine("     FRoomID  int  null default(0), ");
            sb.AppendLine("     FRoomNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FRoomName  nvarchar(100)  null, ");
            sb.AppendLine("     FPersonQty  int  null default(0), ");
            sb.AppendLine("     FBillStatusID  int  null default(0), ");
            sb.AppendLine("     FBillStatusName  nvarchar(100)  null, ");
            sb.AppendLine("     FDiscPrice  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FDiscRateAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FDiscRate  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FServiceExpense  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FFoodAmt  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FTotalAmt  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FTotalAmtCap  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FBillAmt  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FInvAmt  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FIsEndDay   nvarchar(100)  null, ");
            sb.AppendLine("     FDiscGuestID  int  null default(0), ");
            sb.AppendLine("     FDiscGuestNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FDiscGuestName  nvarchar(100)  null, ");
            sb.AppendLine("     FActionTime    datetime  null,");
            sb.AppendLine("     FCheckoutTime    datetime  null,");
            sb.AppendLine("     FPayTime    datetime  null,");
            sb.AppendLine("     FCashierID  int  null default(0), ");
            sb.AppendLine("     FCashierNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FCashierName  nvarchar(100)  null, ");
            sb.AppendLine("     FStationID  int  null default(0), ");
            sb.AppendLine("     FStationNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FStationName  nvarchar(100)  null, ");
            sb.AppendLine("     FTAXAMOUNT  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FNOTAXBILLAMT  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FNOTAXFOODAMT  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FNOTAXSERVAMT  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FDISCUserName  nvarchar(100)  null, ");
            sb.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            // Defaults to 0, so every row inserted by GetFinalRptData counts as a detail row.
            sb.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" ) ");
            
            // RequiresNew runs the CREATE TABLE in its own transaction and commits it
            // independently of any ambient transaction.
            using (var scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(base.Context, sb.ToString());
                scope.Complete();
            }
        }

        /// <summary>
        /// Names passed to DropTable; they start as empty strings.
        /// </summary>
        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;
        /// <summary>
        /// Sort expression from KSQL_SEQ with the chosen ordering substituted; it is rebuilt on
        /// each build before SetRptData reads it.
        /// </summary>
        private string seqSql;
        /// <summary>
        /// Statement list passed to CreateTable and cleared before each build.
        /// </summary>
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        /// <summary>
        /// Statements run together by ExecuteBatch; GetFinalRptData adds the single INSERT.
        /// </summary>
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// Database service resolved once per instance and used by DropTable.
        /// </summary>
        private IDBService service = ServiceHelper.GetService<IDBService>();
    }
}
