/*
 * Builds a per-organisation, per-food sales summary from POS bill data and writes it into the
 * table the reporting framework supplies. The framework calls Initialize, then the header and
 * title methods, then BuilderReportSqlAndTempTable, which turns the custom filter into a WHERE
 * fragment through GetWhere and then runs SetRptData. SetRptData runs one SQL batch from
 * GetRptDataSql. That batch fills three intermediate temporary tables in sequence, then copies the
 * last one into the framework table and adds a row-number column. The temporary table names pass
 * from GetRptDataSql to SetRptData through the tmpTblNames field, and SetRptData releases them
 * once the batch has run. GetSummaryColumnInfo lists the columns the framework totals.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    ///<summary>
    ///套餐销售汇总报表服务端插件
    ///</summary>
    [System.ComponentModel.Description("套餐销售汇总报表服务端插件")]
    public class DE_TALNOVEL_SetMealSaleSummary : DE_TALNOVEL_SetMealSaleSummaryCommon
    {
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        private string orderBy;
        /// <summary>
        /// Holds the three temporary table names reserved by the latest GetRptDataSql call. It is
        /// null when no names are waiting to be released.
        /// </summary>
        private string[] tmpTblNames;
        /// <summary>
        /// Sets up a normal list report whose drill-down target is the
        /// DE_TALNOVEL_SetMealSaleDetail report, with grouped summaries enabled. SetDecimalControl
        /// runs before base.Initialize.
        /// </summary>
        public override void Initialize()
        {
            //报表类型(通用列表)
            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            //清单报表ID
            this.ReportProperty.DetailReportId = "DE_TALNOVEL_SetMealSaleDetail";
            //清单报表类型
            this.ReportProperty.DetailReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品销售汇总报表", "016003000000305", Kingdee.BOS.Resource.SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID);
            this.ReportProperty.SimpleAllCols = false;
            this.ReportProperty.IsGroupSummary = true;
            SetDecimalControl();
            base.Initialize();
        }
        public override Kingdee.BOS.Core.Report.ReportTitles GetReportTitles(IRptParams filter)
        {
            // Title building is handed to BuildRptTitle with the same filter.
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 重新定义报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override Kingdee.BOS.Core.Report.ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The keys added by BuildRptHeader must match the column names that the final SELECT
            // in GetRptDataSql writes into the report table.
            return BuildRptHeader(filter);
        }
        /// <summary>
        /// 创建临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Stores the GetWhere fragment on the filter. That fragment uses the aliases b, bf and
            // T of the query built later. GetRptDataSql calls GetWhere again itself and does not
            // read this property back.
            filter.FilterParameter.QuickFilterString = this.GetWhere(filter);

            // Fills tableName, then releases the intermediate temporary tables.
            SetRptData(tableName, filter);
        }
        #region 基类重载方法
        //报表关闭事件
        public override void CloseReport()
        {
            base.CloseReport();
        }

        //关闭报表实例
        public override void CloseReportInstance()
        {
            base.CloseReportInstance();
        }


        #endregion
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Text columns are added with the default storage type. Every figure column is
            // declared as SqlDecimal.
            ReportHeader reportHeader = new ReportHeader();
            reportHeader.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", Kingdee.BOS.Resource.SubSystemType.DE, new object[0]), this.Context.UserLocale.LCID));
            reportHeader.AddChild("FFoodNumber", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000066", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])));
            reportHeader.AddChild("FFoodName", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])));
            reportHeader.AddChild("FFoodDept", new LocaleValue(ResManager.LoadKDString("食品部门", "016003000000306", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])));
            reportHeader.AddChild("FFoodKind", new LocaleValue(ResManager.LoadKDString("食品类别", "016003000000307", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])));
            reportHeader.AddChild("FFoodGroup", new LocaleValue(ResManager.LoadKDString("食品组别", "016003000000308", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])));
            reportHeader.AddChild("FAvgPrice", new LocaleValue(ResManager.LoadKDString("平均单价", "016003000000309", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            // FNetAvgPrice has no counterpart in the third SQL statement. It is computed only in
            // the final SELECT, from the net amount and the net quantity.
            reportHeader.AddChild("FNetAvgPrice", new LocaleValue(ResManager.LoadKDString("净售平均单价", "016003000000309", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FQty", new LocaleValue(ResManager.LoadKDString("下单数量", "016003000000070", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FAmt", new LocaleValue(ResManager.LoadKDString("下单金额", "016003000000310", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FCancelQty", new LocaleValue(ResManager.LoadKDString("取消数量", "016003000000072", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FCancelAmt", new LocaleValue(ResManager.LoadKDString("取消金额", "016003000000311", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FSalesQty", new LocaleValue(ResManager.LoadKDString("销售数量", "016003000000312", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FSalesAmt", new LocaleValue(ResManager.LoadKDString("销售金额", "016003000000073", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FFreeQty", new LocaleValue(ResManager.LoadKDString("招待数量", "016003000000071", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FFreeAmt", new LocaleValue(ResManager.LoadKDString("招待金额", "016003000000313", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FSchemeDeductedAmt", new LocaleValue(ResManager.LoadKDString("优惠金额", "016003000000314", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FNetSalesQty", new LocaleValue(ResManager.LoadKDString("净售数量", "016003000000315", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FNetSalesAmt", new LocaleValue(ResManager.LoadKDString("净售金额", "016003000000316", Kingdee.BOS.Resource.SubSystemType.DE, new object[0])), SqlStorageType.SqlDecimal, true);
            // These two captions are passed as literal text instead of being loaded through
            // ResManager like the others.
            reportHeader.AddChild("FDiscAmt", new LocaleValue("折扣金额"), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FAfterDiscAmt", new LocaleValue("折后金额"), SqlStorageType.SqlDecimal, true);
            return reportHeader;
        }

        #region private method
        /// <summary>
        /// The whole report is built by a single unparameterised SqlObject. Every filter value is
        /// already embedded as text by GetWhere and getAdvancedWhere.
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(GetRptDataSql(tableName, filter));
            lstSql.Add(new SqlObject(sql.ToString(), new List<SqlParam>()));
            // The batch has to finish before any name is released, because each statement after
            // the first reads a temporary table created by an earlier statement.
            DBUtils.ExecuteBatch(Context, lstSql);
            // GetRptDataSql sets tmpTblNames at its end. Resetting the field to null after release
            // means a later call cannot release the same names a second time.
            if (tmpTblNames != null)
            {
                service.DeleteTemporaryTableName(Context, tmpTblNames);
                tmpTblNames = null;
            }
        }
        /// <summary>
        /// Only assigns a fresh temporary table name to tmpRptTbl. GetRptDataSql also assigns its
        /// own new name to that field.
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(Context);
        }
        /// <summary>
        /// 取得查询报表的SQL
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            // Only names are reserved here. The SELECT ... INTO statements below create the
            // tables, so those statements must keep their order: billFoodTbl first, then
            // cancelFreeTbl, then tmpRptTbl.
            string cancelFreeTbl = service.CreateTemporaryTableName(Context);
            string billFoodTbl = service.CreateTemporaryTableName(Context);
            tmpRptTbl = service.CreateTemporaryTableName(Context);

            var customParam = filter.FilterParameter.CustomFilter;

            StringBuilder str = new StringBuilder();

            #region 取POS_BILLFOOD，累加套餐明细的金额，同时排除不是套餐的其他食品
            // Copies into billFoodTbl every POS_BILLFOOD row whose food has a non-null FOODTYPE
            // other than 1. TotalAmt and FFoodDiscAmt are each raised by the sums of the matching
            // component rows. Components are the POS_FOODCOMBINE entries (FOGNO) for that food,
            // found in the same shop and bill with the same cancel flag and MAINORDERID. Example:
            // a meal row with TotalAmt 0 and components of 30 and 20 becomes 50. The INNER JOIN
            // drops rows that fail the FOODTYPE test. When no component row matches, the SUM is
            // NULL, so the added total is NULL too.
            str.AppendLine($@"SELECT  bf.ORDERID,
                                            bf.FSHOPID,
		                                    bf.BILLID,
		                                    FOODNAME,
		                                    KINDNO,
		                                    bf.FOODID,
		                                    bf.foodno,
		                                    ISCANCELED,
		                                    bf.QTY,
		                                    FreeCancID,
		                                    cancelqty,
		                                    isnull(bf.TotalAmt,0) + a.TotalAmt as TotalAmt,
		                                    freeqty,
		                                    isnull(bf.FFoodDiscAmt,0) + a.FFoodDiscAmt as FFoodDiscAmt,
		                                    bf.FSCHEMEDEDUCTEDAMT,
                                            bf.FFoodGroupID,
                                            bf.FFoodDeptID,
                                            bf.FFoodDeptNumber,
                                            bf.FFoodGroupNumber
                                    INTO    {billFoodTbl}
                                    FROM    POS_BILLFOOD bf
                                            INNER JOIN ( SELECT bf.ORDERID ,
                                                                bf.FSHOPID ,
                                                                bf.BILLID ,
                                                                bf.FOODID ,
                                                                SUM(pbf.TotalAmt) AS TotalAmt ,
                                                                SUM(pbf.FFoodDiscAmt) AS FFoodDiscAmt
                                                         FROM   dbo.pos_billfood bf
                                                                LEFT JOIN POS_FOODCOMBINE pfc ON bf.FOODID = pfc.FOODID
                                                                LEFT JOIN pos_billfood pbf ON pbf.FOODID = pfc.FOGNO
                                                                                              AND bf.FSHOPID = pbf.FSHOPID
                                                                                              AND pbf.BILLID = bf.BILLID
                                                                                              AND bf.ISCANCELED = pbf.ISCANCELED
                                                                                              AND bf.MAINORDERID = pbf.MAINORDERID
                                                         WHERE  bf.FOODID IN ( SELECT   FOODID
                                                                               FROM     dbo.POS_FOODDEF
                                                                               WHERE    FOODTYPE <> 1
                                                                                        AND FOODTYPE IS NOT NULL )
                                                         GROUP BY bf.FSHOPID ,
                                                                bf.BILLID ,
                                                                bf.FOODID ,
                                                                bf.ORDERID
                                                       ) AS a ON bf.BILLID = a.BILLID
                                                                 AND bf.FOODID = a.FOODID
                                                                 AND bf.FSHOPID = a.FSHOPID
                                                                 AND bf.ORDERID = a.ORDERID
                                ");
            #endregion

            #region 取取消和招待的金额
            // Works from the offsetting rows in billFoodTbl, meaning those with FreeCancID > 0 and
            // a negative qty. Grouped by shop and FreeCancID, their absolute amounts are summed
            // into CancelAmt when cancelqty > 0 and into FreeAmt when freeqty > 0. Example: a -20
            // cancel row and a -15 free row, both pointing at order 7, give CancelAmt 20 and
            // FreeAmt 15 for FreeCancID 7.
            str.AppendLine("SELECT FShopID, FreeCancID, SUM(CASE WHEN cancelqty > 0 THEN ABS(TotalAmt) ELSE 0 END) AS CancelAmt, ");
            str.AppendLine("SUM(CASE WHEN freeqty > 0 THEN ABS(TotalAmt) ELSE 0 END) AS FreeAmt ");
            str.AppendLine($"INTO {cancelFreeTbl} ");
            str.AppendLine($"FROM {billFoodTbl} WHERE FreeCancID > 0 and  qty < 0 ");
            str.AppendLine("GROUP BY FShopID, FreeCancID ");
            #endregion

            #region 取套餐数据
            // Aggregates billFoodTbl per shop and food into tmpRptTbl. FAvgPrice is
            // SUM(totalamt)/SUM(qty), so 90 over 3 gives 30. The WHERE clause keeps only rows with
            // qty > 0, so the divisor is positive. Sales amount is the absolute total minus the
            // cancel amount. Net amount also subtracts the free and scheme-deducted amounts.
            // FDiscAmt is the net amount minus the food and feel discount sums, and FAfterDiscAmt
            // is that discount sum itself. The decimal-place columns are fixed at 2, and FSUMSORT
            // is 0 on every row.
            str.AppendLine($@" SELECT b.FShopID as FOrgID , orgl.FNAME  AS  FOrgName ,--组织名称    
 bf.FoodID AS FFoodID,--食品ID
 bf.foodno AS FFoodNumber,--食品编号
 bf.foodname AS  FFoodName,--食品名称
 dl.FNAME  AS FFoodDept,-- 食品部门
 fkl.FNAME AS FFoodKind,--  食品类别
 fgl.FNAME AS FFoodGroup,--食品组别
 SUM(bf.totalamt)/SUM(bf.qty) AS  FAvgPrice,--平均单价
 SUM(bf.qty) AS FQty,--下单数量
 SUM(bf.TotalAmt) AS FAmt,-- 下单金额
 SUM(abs(bf.CancelQty)) FCancelQty,--取消数量
 SUM(ISNULL(tmp.CancelAmt,0)) AS FCancelAmt,--取消金额
 SUM(abs(bf.qty+bf.CancelQty)) AS FSalesQty,--销售数量
 SUM(abs(bf.TotalAmt) - ISNULL(tmp.CancelAmt,0)) AS  FSalesAmt,--销售总额
 SUM(abs(bf.FreeQty)) AS FFreeQty,--招待数量
 SUM(ISNULL(tmp.FreeAmt,0)) AS FFreeAmt,--招待金额
 SUM(ISNULL(bf.FSCHEMEDEDUCTEDAMT,0)) AS FSCHEMEDEDUCTEDAMT,--优惠金额
 SUM(bf.qty+bf.CancelQty+bf.FreeQty) AS FNetSalesQty,--净售数量
 SUM(abs(bf.TotalAmt) - ISNULL(tmp.CancelAmt,0) - ISNULL(tmp.FreeAmt,0) - ISNULL(bf.FSCHEMEDEDUCTEDAMT,0)) AS  FNetSalesAmt,--净售金额
 SUM(abs(bf.TotalAmt) - ISNULL(tmp.CancelAmt,0) - ISNULL(tmp.FreeAmt,0) - ISNULL(bf.FSCHEMEDEDUCTEDAMT,0))-(SUM(bf.FFoodDiscAmt) + ISNULL(SUM(bff.FFeelDiscAmt),0)) AS FDiscAmt,--折扣金额
 SUM(bf.FFoodDiscAmt) + ISNULL(SUM(bff.FFeelDiscAmt),0) AS FAfterDiscAmt,--折后金额
  2 AS FPriceDecimal, 
  2 AS FAmountDecimal, 
  2 AS FQtyDecimal, 
  0 AS FSUMSORT, 
  FFoodDeptNumber, 
  FFoodGroupNumber");
            str.AppendLine($"INTO {tmpRptTbl}");
            str.AppendLine($" FROM  {billFoodTbl} bf ");
            str.AppendLine(" INNER JOIN POS_Bill b ON  bf.fshopid = b.fshopid and  bf.BillID = b.BillID    ");
            str.AppendLine(" INNER JOIN POS_BillState bs ON  b.fshopid = bs.fshopid and  b.BillStateID = bs.BillStateID ");
            // Feel discounts are summed per order and shop first, so each bill-food row meets at
            // most one bff row and its amounts are not repeated.
            str.AppendLine(" LEFT JOIN (SELECT ORDERID,FSHOPID,SUM(FFeelDiscAmt) AS FFeelDiscAmt FROM POS_BillFoodFeel GROUP BY ORDERID,FSHOPID) bff ON bff.OrderID = bf.OrderID  and bf.FShopID = bff.FShopID ");
            // org supplies org.FNUMBER, which getAdvancedWhere substitutes for FOrgNumber.
            str.AppendLine(" LEFT JOIN T_ORG_ORGANIZATIONS org with (nolock) ON org.FORGID=b.FShopID ");
            str.AppendLine($" LEFT JOIN T_ORG_ORGANIZATIONS_L orgl ON orgl.FORGID =b.FShopID and orgl.FLocaleID={Context.UserLocale.LCID.ToString()} ");
            // Links a bill to shop periods of the same shop. The period window is moved forward by
            // the whole days between BeginTime and bs.DoneTime, and it matches when DoneTime falls
            // inside the moved window. T is read only by the period range conditions in GetWhere.
            str.AppendLine(" LEFT JOIN POS_ShopPeriod T ON bs.DoneTime BETWEEN dateadd(d,Datediff(d,T.BeginTime,bs.DoneTime),T.BeginTime) AND dateadd(y,Datediff(d,T.BeginTime,bs.DoneTime),T.endtime)");
            str.AppendLine("  AND bs.FShopID=T.FUseOrgId");
            str.AppendLine(" LEFT JOIN POS_FoodKind fk ON bf.KindNo = fk.FNUMBER  AND bf.FShopID = fk.FUSEORGID   ");
            str.AppendLine($" LEFT JOIN POS_FOODKIND_L fkl ON fkl.FID =fk.FID and fkl.FLocaleID = {Context.UserLocale.LCID.ToString()}");
            // The room and floor joins give getAdvancedWhere its rml, f and fl aliases. f is
            // reached through the bill's room, while fl is joined directly on the bill's FFloorID.
            str.AppendLine(" LEFT JOIN POS_Rooms Rm ON b.RoomNO = Rm.FNUMBER  and b.fshopid = rm.FUSEORGID ");
            str.AppendLine($" LEFT JOIN POS_Rooms_L Rml ON Rml.FID = Rm.FID and Rml.FLocaleID={Context.UserLocale.LCID.ToString()}");
            str.AppendLine(" LEFT JOIN POS_Floor f ON f.FID = Rm.FFloorInfo  and f.FUseOrgID = rm.FUseOrgID ");
            str.AppendLine($" LEFT JOIN POS_Floor_L fl ON fl.FID = b.FFloorID and fl.FLocaleID={Context.UserLocale.LCID.ToString()} ");
            str.AppendLine(" LEFT JOIN pos_fooddef fd ON bf.foodid = fd.foodid and bf.fshopid = fd.FUSEORGID  ");
            str.AppendLine($" LEFT JOIN T_TALNOVEL_FoodGroup_L fgl ON fgl.FID =  bf.FFoodGroupID and fgl.FLocaleID={Context.UserLocale.LCID.ToString()}");
            str.AppendLine($@" LEFT JOIN T_BD_DEPARTMENT_L dl ON dl.FDEPTID = bf.FFoodDeptID and dl.FLocaleID={Context.UserLocale.LCID.ToString()}   ");
            // FreeCancID is matched to OrderID, so the amounts from the second statement land on
            // the original order row and not on the offsetting rows.
            str.AppendLine($" LEFT JOIN {cancelFreeTbl} tmp ON tmp.FShopID = bf.FShopID and tmp.FreeCancID = bf.OrderID");
            #endregion

            #region where条件
            // Fixed conditions: the bill is not revoked, has CAShEmpID > 0 and has bill state 49.
            // Only positive-quantity rows are kept, so offsetting rows affect the totals only
            // through the cancelFreeTbl amounts.
            str.AppendLine($" WHERE (b.IsRevoked = 0) and (B.CAShEmpID > 0) and (bs.BillState = 49) and (bf.qty > 0) ");
            // GetWhere always returns at least the organisation condition. Each of its parts, and
            // any non-empty advanced filter, starts with " AND ", so both can follow the fixed
            // conditions directly.
            str.AppendLine($" {GetWhere(filter)} {getAdvancedWhere(filter)}");
            // Localised names are part of the grouping. A shop and food therefore give one row
            // only while each of those lookups yields a single value.
            str.AppendLine("GROUP BY b.FShopID ,orgl.FNAME,fkl.FNAME,fgl.FNAME,dl.FNAME,bf.FoodID,bf.foodno,bf.foodname, bf.FFoodDeptNumber, bf.FFoodGroupNumber ");
            #endregion

            #region 进行排序
            // FSUMSORT is 0 on every row, so this leading key never separates rows and the user's
            // sort string decides the order. Example: a SortString of "FQty DESC" gives "
            // FSUMSORT,FQty DESC".
            sumOrderby = " FSUMSORT";
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = sumOrderby + "," + filter.FilterParameter.SortString;
            }
            // KSQL_SEQ becomes the FIDENTITYID column expression in the final SELECT, numbering
            // rows in the chosen order.
            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);
            #endregion

            #region 查询语句
            // Copies tmpRptTbl into the framework's tableName and adds FNetAvgPrice =
            // ROUND(FNetSalesAmt / FNetSalesQty, 2), or 0 when the net quantity is 0. Example: 100
            // over 3 gives 33.33.
            str.AppendLine($@"  SELECT FOrgID,FOrgName,FFoodDept,FFoodKind,FFoodGroup,FFoodID,FFoodNumber,FFoodName,FAvgPrice,FQty,FAmt,FCancelQty,FCancelAmt,FSalesQty,FSalesAmt,FFreeQty, ");
            str.AppendLine($@"  FFreeAmt,FSCHEMEDEDUCTEDAMT,FNetSalesQty,FNetSalesAmt,ROUND((CASE WHEN FNetSalesQty = 0 THEN 0 ELSE (FNetSalesAmt/FNetSalesQty) END),2) AS FNetAvgPrice,FDiscAmt,FAfterDiscAmt,FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT, FFoodDeptNumber, FFoodGroupNumber");
            str.AppendLine($" , {KSQL_SEQ} INTO {tableName} FROM {tmpRptTbl}");
            str.AppendLine($" {orderBy}");
            // Recorded so that SetRptData can release all three names after the batch has run.
            tmpTblNames = new string[] { cancelFreeTbl, billFoodTbl, tmpRptTbl };
            #endregion
            // Four statements are returned as one string and run as a single batch.
            return str.ToString();
        }


        /// <summary>
        /// 动态拼接where语句
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // Each condition added here starts with " AND " and is appended after the fixed WHERE
            // conditions of the third statement.
            StringBuilder strb = new StringBuilder();
            var customParam = filter.FilterParameter.CustomFilter;

            #region 自定义参数查询
            //组织
            //事实表通用过滤字段拼接方式
            if (GetDataByKey(customParam, "FOrgId").Length > 0)
            {
                // The organisation filter is required. A non-empty selection is reduced to numeric
                // IDs by ToIdList. An empty one adds "1<>1", which makes the report return no
                // rows.
                strb.Append($" AND b.FShopID IN ({ToIdList(customParam["FOrgId"].ToString())})");
            }
            else
            {
                strb.Append($"  AND 1<>1");
            }

            //开始日期
            if (GetDataByKey(customParam, "FBeginDate").Length > 0 && customParam["FBeginDate"].ToString() != "0")
            {
                // A value of "0" counts as no date. The bound is inclusive on b.SHOPDAY and is
                // written as the DateTime's ToString text inside quotes.
                strb.Append($" AND b.SHOPDAY >= '{Convert.ToDateTime(GetDataByKey(customParam, "FBeginDate"))}'");
            }
            //结束日期
            if (GetDataByKey(customParam, "FEndDate").Length > 0 && customParam["FEndDate"].ToString() != "0")
            {
                strb.Append($" AND b.SHOPDAY <= '{Convert.ToDateTime(GetDataByKey(customParam, "FEndDate"))}'");
            }
            //期间
            if (GetDataByKey(customParam, "FBeginPeriodId").Length > 0)
            {
                // Each range bound reads the Number property of the chosen base-data object and
                // has its quotes doubled by ToSqlText. Both bounds are inclusive and independent,
                // so either end works alone. The comparison is on text, so "10" sorts before "9".
                strb.Append($" AND T.FNUMBER >= '{ToSqlText(((DynamicObject)customParam["FBeginPeriodId"])["Number"])}'");
            }
            if (GetDataByKey(customParam, "FEndPeriodId").Length > 0)
            {
                strb.Append($" AND T.FNUMBER <= '{ToSqlText(((DynamicObject)customParam["FEndPeriodId"])["Number"])}'");
            }
            //楼层
            if (GetDataByKey(customParam, "FBeginFloorId").Length > 0)
            {
                // Floor bounds apply to the floor number stored on the bill itself, not to the
                // joined floor tables.
                strb.Append($" AND b.FFloorNUMBER >= '{ToSqlText(((DynamicObject)customParam["FBeginFloorId"])["Number"])}'");
            }
            if (GetDataByKey(customParam, "FEndFloorId").Length > 0)
            {
                strb.Append($" AND b.FFloorNUMBER <= '{ToSqlText(((DynamicObject)customParam["FEndFloorId"])["Number"])}'");
            }
            //房间
            if (GetDataByKey(customParam, "FBeginRoomId").Length > 0)
            {
                // Room bounds compare the bill's RoomNo text.
                strb.Append($" AND b.RoomNo >= '{ToSqlText(((DynamicObject)customParam["FBeginRoomId"])["Number"])}'");
            }
            if (GetDataByKey(customParam, "FEndRoomId").Length > 0)
            {
                strb.Append($" AND b.RoomNo <= '{ToSqlText(((DynamicObject)customParam["FEndRoomId"])["Number"])}'");
            }
            //食品部门
            if (GetDataByKey(customParam, "FBeginFoodDeptId").Length > 0)
            {
                // FFoodDeptNumber comes from billFoodTbl, which copied it from POS_BILLFOOD in the
                // first statement.
                strb.Append($" AND bf.FFoodDeptNumber >= '{ToSqlText(((DynamicObject)customParam["FBeginFoodDeptId"])["Number"])}'");
            }
            if (GetDataByKey(customParam, "FEndFoodDeptId").Length > 0)
            {
                strb.Append($" AND bf.FFoodDeptNumber <= '{ToSqlText(((DynamicObject)customParam["FEndFoodDeptId"])["Number"])}'");
            }
            //食品分类
            if (GetDataByKey(customParam, "FBeginFoodKindId").Length > 0)
            {
                // Kind bounds compare KINDNO, the same value the POS_FoodKind join matches on
                // FNUMBER.
                strb.Append($" AND bf.KINDNO >= '{ToSqlText(((DynamicObject)customParam["FBeginFoodKindId"])["Number"])}'");
            }
            if (GetDataByKey(customParam, "FEndFoodKindId").Length > 0)
            {
                strb.Append($" AND bf.KINDNO <= '{ToSqlText(((DynamicObject)customParam["FEndFoodKindId"])["Number"])}'");
            }
            //食品组别
            if (GetDataByKey(customParam, "FBeginFoodGroupId").Length > 0)
            {
                // Group bounds use FFoodGroupNumber carried in billFoodTbl.
                strb.Append($" AND bf.FFoodGroupNumber >= '{ToSqlText(((DynamicObject)customParam["FBeginFoodGroupId"])["Number"])}'");
            }
            if (GetDataByKey(customParam, "FEndFoodGroupId").Length > 0)
            {
                strb.Append($" AND bf.FFoodGroupNumber <= '{ToSqlText(((DynamicObject)customParam["FEndFoodGroupId"])["Number"])}'");
            }
            //食品编码
            if (GetDataByKey(customParam, "FBeginFoodId").Length > 0)
            {
                // Food code bounds compare FOODNO, the same value output as FFoodNumber.
                strb.Append($" AND bf.FOODNO >= '{ToSqlText(((DynamicObject)customParam["FBeginFoodId"])["Number"])}'");
            }
            if (GetDataByKey(customParam, "FEndFoodId").Length > 0)
            {
                strb.Append($" AND bf.FOODNO <= '{ToSqlText(((DynamicObject)customParam["FEndFoodId"])["Number"])}'");
            }
            #endregion
            // The result is never empty, because the organisation branch always appends a
            // condition.
            return strb.ToString();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string ToSqlText(object value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal. Example:
            // O'Brien becomes O''Brien.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 只保留数字ID
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private string ToIdList(string ids)
        {
            // Splits on commas and keeps only parts that parse as long, rendered again from the
            // parsed value. Example: "101, x ,202" gives "101,202".
            List<string> lstId = new List<string>();
            foreach (string id in ids.Split(','))
            {
                long value;
                if (long.TryParse(id.Trim(), out value))
                {
                    lstId.Add(value.ToString());
                }
            }
            // When nothing parses, the method returns "0", so the caller's IN (...) list is still
            // syntactically complete.
            return lstId.Count > 0 ? string.Join(",", lstId) : "0";
        }

        /// <summary>
        /// 高级过滤条件 替换
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            // Converts the framework's advanced filter from report field keys to the query's
            // columns and aliases.
            string advancedWhere = "";
            advancedWhere = filter.FilterParameter.FilterString.Trim();
            // These are plain, case-sensitive substring replacements applied in this order. Any
            // text in the filter containing a key is rewritten, including text inside literal
            // values.
            advancedWhere = advancedWhere.Replace("FOrgNumber", "org.FNUMBER");
            advancedWhere = advancedWhere.Replace("FOrgName", "orgl.FNAME");
            advancedWhere = advancedWhere.Replace("FFloorNumber", "f.FNUMBER");
            advancedWhere = advancedWhere.Replace("FFloorName", "fl.FNAME");
            advancedWhere = advancedWhere.Replace("FRoomNumber", "b.RoomNO");
            advancedWhere = advancedWhere.Replace("FRoomName", "rml.FNAME");
            advancedWhere = advancedWhere.Replace("FFoodDeptNumber", "bf.FFoodDeptNumber");
            advancedWhere = advancedWhere.Replace("FFoodDeptName", "dl.FNAME");
            advancedWhere = advancedWhere.Replace("FFoodKindNumber", "bf.KINDNO");
            advancedWhere = advancedWhere.Replace("FFoodKindName", "fkl.FNAME");
            advancedWhere = advancedWhere.Replace("FFoodNumber", "bf.foodno");
            advancedWhere = advancedWhere.Replace("FFoodName", "bf.foodname");
            // Prefixes " AND " only when a filter remains. Example: "FFoodName like '%rice%'"
            // becomes " AND bf.foodname like '%rice%'".
            if (advancedWhere != "")
            {
                advancedWhere = " AND " + advancedWhere;
            }
            return advancedWhere;
        }

        #endregion

        /// <summary>
        /// 分页查询合计行
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The totals row sums these columns. FAvgPrice and FNetAvgPrice are not in the list,
            // so they get no total.
            List<SummaryField> list = new List<SummaryField>();
            SummaryField item = new SummaryField("FQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCancelQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCancelAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FSalesQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FSalesAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FFreeQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FFreeAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FSchemeDeductedAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FNetSalesQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FNetSalesAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FAfterDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            return list;
        }

        #region Sql语句

        #region 排序使用
        /// <summary>
        /// GetRptDataSql builds this from FSUMSORT plus the user sort string and uses it for the
        /// ROW_NUMBER ordering.
        /// </summary>
        private string sumOrderby = string.Empty;

        #endregion

        #region 表、临时表、Sql以及参数、临时Sql
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// Obtained when the instance is constructed. SetRptData uses it to release the temporary
        /// table names.
        /// </summary>
        IDBService service = ServiceHelper.GetService<IDBService>();
        #endregion

        #region 查询参数
        private List<string> lstFilter = new List<string>();
        private Dictionary<string, string> dctFilter = new Dictionary<string, string>();
        #endregion
        #endregion
    }
}
