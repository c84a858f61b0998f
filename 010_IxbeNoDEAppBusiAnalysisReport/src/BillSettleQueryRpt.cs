/*
 * Builds a settlement-detail report of POS bills, with one row per bill settlement line, for the
 * report framework. Initialize creates a private temporary table. Each query then fills that table
 * with a single INSERT…SELECT, whose WHERE clause combines the custom filter ranges (GetWhere)
 * with the rewritten advanced filter (getAdvancedWhere). SetRptData copies the rows into the
 * framework's output table with a sort sequence and truncates the temporary table for the next
 * query. When the report is opened by drilling down from a parent report, the parent's current row
 * and ranges are first copied into this report's filter.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using IxbeNo.Core.SCM;
using IxbeNo.SCM.App.Core;
using IxbeNo.SCM.Contracts;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS.Core.Report;
using System.Data.SqlClient;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report server plugin. The per-query SQL buffers and settings below are instance state, so
    /// BuilderReportSqlAndTempTable clears or overwrites them on each run before reusing them.
    /// </summary>
    [Description("账单结算明细查询报表服务端插件")]
    public class BillSettleQueryRpt : DiningRptCommon
    {
        #region private member
        /// <summary>
        /// 临时表列表
        /// </summary>
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        /// <summary>
        /// Holds the statements run together by DBUtils.ExecuteBatch; GetFinalRptData adds the
        /// single INSERT statement here.
        /// </summary>
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        /// <summary>
        /// Scratch buffer for the INSERT text; GetFinalRptData clears it after copying it into
        /// lstSql.
        /// </summary>
        private StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// 业务临时表
        /// </summary>
        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;
        /// <summary>
        /// Resolved once per instance and used by DropTable to release the business temporary table
        /// names.
        /// </summary>
        private IDBService service = ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// Filter of the current query, captured after any drill-down values have been merged in.
        /// </summary>
        private DynamicObject custFilter;
        /// <summary>
        /// Sort string from the filter screen; empty means the default ordering is used.
        /// </summary>
        private string orderBy;
        /// <summary>
        /// Sequence expression built from KSQL_SEQ; SetRptData places it in the SELECT list of the
        /// output table.
        /// </summary>
        private string seqSql;
        /// <summary>
        /// Starts at 0 and becomes 1 once the parent report's row has been copied into the filter,
        /// so a later query on the same instance keeps the user's own filter.
        /// </summary>
        private int flag;
        #endregion

        /// <summary>
        /// Sets the report's properties and creates the temporary table. CreateDataTable runs
        /// before base.Initialize, so tmpRptTbl exists for every later query.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = (new LocaleValue(ResManager.LoadKDString("账单结算明细查询", "016003000000092", SubSystemType.BD), base.Context.UserLocale.LCID));
            // Rows are keyed by bill number, the five-character text built in GetFinalRptData.
            base.ReportProperty.PrimaryKeyFieldName = "FBillNumber";
            base.ReportProperty.SimpleAllCols = false;//简化字段 
            // Group summary is turned on so the SUM columns from GetSummaryColumnInfo produce
            // subtotal and total rows; FSUMSORT keeps those rows apart from detail rows.
            base.ReportProperty.IsGroupSummary = true;
            SetDecimalControl();
            CreateDataTable();
            base.Initialize();
        }

        /// <summary>
        /// Builds the header captions that show the active filter. With no organization selected,
        /// no titles are added, matching the empty result that BuilderReportSqlAndTempTable returns
        /// in that case.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles tilte = new ReportTitles();
            //过滤组织为空不查数据
            if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // Convert.ToDateTime on the stored filter value; ToShortDateString formats it in
                // the server's current culture.
                tilte.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                tilte.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                // Shift (MoreCont) bounds are read as Int64; GetTitleScropeInt turns the pair into
                // one caption.
                tilte.AddTitle("FMoreCont", this.GetTitleScropeInt(Convert.ToInt64(customFilter["FBeginMoreCont"]), Convert.ToInt64(customFilter["FEndMoreCont"])));
                tilte.AddTitle("FBillNumber", this.GetTitleScropeStr(Convert.ToString(customFilter["FBeginBillNumber"]), Convert.ToString(customFilter["FEndBillNumber"])));
                // Floor, room and settlement type bounds are base data objects; GetTitleScrope
                // receives them as they are, including null when a bound is not set.
                tilte.AddTitle("FFloorNumber", this.GetTitleScrope((DynamicObject)customFilter["FBeginFloorId"], (DynamicObject)customFilter["FEndFloorId"]));
                tilte.AddTitle("FRoomNumber", this.GetTitleScrope((DynamicObject)customFilter["FBeginRoomId"], (DynamicObject)customFilter["FEndRoomId"]));
                tilte.AddTitle("FSettleTypeNumber", this.GetTitleScrope((DynamicObject)customFilter["FBeginSettleTypeId"], (DynamicObject)customFilter["FEndSettleTypeId"]));
                tilte.AddTitle("FBillStatus", this.GetTitleBillStatus(customFilter["FBillStatus"].ToString()));
            }
            return tilte;
        }

        /// <summary>
        /// Entry point for each query. It merges the drill-down values, builds the sort sequence,
        /// and either produces an empty result (no organization) or runs the INSERT into tmpRptTbl.
        /// It then copies the rows to tableName. The order matters: the batch must finish before
        /// SetRptData reads and truncates tmpRptTbl.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {           
            var parentFilter = filter.GetParentReportFilter();
            // Runs only on the first query of a drill-down instance. Because flag is then set to
            // 1, filter changes the user makes afterwards are not overwritten by the parent row
            // again.
            if (parentFilter != null && flag == 0) //如果有上游单据,需要把上游单据的过滤条件转换到本单据中来.
            {
                var valueDic = filter.GetParentReportCurrentRow();                
                filter.FilterParameter.CustomFilter["FOrgID"] = valueDic["FOrgID"];
                // Both date bounds take the parent row's business date. Both bill number bounds
                // take its bill number. The child report therefore shows that one bill on that one
                // day.
                filter.FilterParameter.CustomFilter["FBeginDate"] = valueDic["FBusinessDate"];
                filter.FilterParameter.CustomFilter["FEndDate"] = valueDic["FBusinessDate"];
                filter.FilterParameter.CustomFilter["FBeginBillNumber"] = valueDic["FBillNumber"];
                filter.FilterParameter.CustomFilter["FEndBillNumber"] = valueDic["FBillNumber"];
                // The remaining ranges come from the parent's filter. A range is copied only when
                // GetDataByKey returns text for it; otherwise it is cleared to null.
                filter.FilterParameter.CustomFilter["FBeginFloorId"] = this.GetDataByKey(parentFilter.CustomFilter, "FBeginFloorId").Length > 0 ? parentFilter.CustomFilter["FBeginFloorId"] : null;
                filter.FilterParameter.CustomFilter["FEndFloorId"] = this.GetDataByKey(parentFilter.CustomFilter, "FEndFloorId").Length > 0 ? parentFilter.CustomFilter["FEndFloorId"] : null;
                filter.FilterParameter.CustomFilter["FBeginRoomId"] = this.GetDataByKey(parentFilter.CustomFilter, "FBeginRoomId").Length > 0 ? parentFilter.CustomFilter["FBeginRoomId"] : null;
                filter.FilterParameter.CustomFilter["FEndRoomId"] = this.GetDataByKey(parentFilter.CustomFilter, "FEndRoomId").Length > 0 ? parentFilter.CustomFilter["FEndRoomId"] : null;
                filter.FilterParameter.CustomFilter["FBillStatus"] = this.GetDataByKey(parentFilter.CustomFilter, "FBillStatus").Length > 0 ? parentFilter.CustomFilter["FBillStatus"] : null;
                filter.FilterParameter.CustomFilter["FBeginMoreCont"] = this.GetDataByKey(parentFilter.CustomFilter, "FBeginMoreCont").Length > 0 ? parentFilter.CustomFilter["FBeginMoreCont"] : null;
                filter.FilterParameter.CustomFilter["FEndMoreCont"] = this.GetDataByKey(parentFilter.CustomFilter, "FEndMoreCont").Length > 0 ? parentFilter.CustomFilter["FEndMoreCont"] : null;
                flag = 1;
            }
            custFilter = filter.FilterParameter.CustomFilter;
            orderBy = filter.FilterParameter.SortString; //排序字段            
            string sequence = string.Empty;
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                // FSUMSORT always leads the sort, so detail rows (0) come before subtotal (100)
                // and total (101) rows whatever sort the user picks. For example, a sort string
                // "FRoomNumber DESC" becomes " FSUMSORT,FRoomNumber DESC ".
                sequence = string.Format(" FSUMSORT,{0} ", orderBy);
            }
            else
            {
                sequence = "  FSUMSORT,FBILLNUMBER,FFLOORNUMBER,FROOMNUMBER";
            }
            seqSql = string.Format(KSQL_SEQ, sequence);
            // With no organization, SetRptData still creates the output table from the empty
            // tmpRptTbl. The report then shows its columns with zero rows, and no bill SQL is run.
            if (custFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(custFilter["FOrgId"].ToString()))
            {
                //未选择组织时不显示任何数据
                SetRptData(tableName);
                return;
            }
            tempSql.Clear();
            lstSql2.Clear();
            // CreateTable comes from the base class and receives the just-cleared lstSql2.
            CreateTable(lstSql2);
            lstSql.Clear();
            sbSql.Clear();
            // Adds the INSERT to lstSql. It is executed as a batch on the next line, and the
            // output table is built only afterwards.
            GetFinalRptData(tableName, filter);
            DBUtils.ExecuteBatch(base.Context, lstSql);
            // Releases the business temporary table names. This is separate from tmpRptTbl, which
            // stays for the life of the instance.
            DropTable();
            SetRptData(tableName);
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// Calls DropTmpTbl before the base close, while the instance still holds tmpRptTbl.
        /// </summary>
        public override void CloseReportInstance()
        {
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 取报表头
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            //判断当前用户有没有查看报表金额的权限
             canViewAmount = IsCanViewAmount("DE_TALNOVEL_BillSettleQueryRpt");
            // Column keys must match the names that GetRptFieldSql copies into the output table.
            // FBillStatusID is carried in the data but gets no header, so only the status name is
            // shown.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", SubSystemType.BD), Context.UserLocale.LCID));
            header.AddChild("FBUSINESSDATE", new LocaleValue(ResManager.LoadKDString("营业日期", "016003000000030", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FMORECONT", new LocaleValue(ResManager.LoadKDString("更次", "016003000000031", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlInt, true);
            header.AddChild("FBILLNUMBER", new LocaleValue(ResManager.LoadKDString("账单编号", "016003000000060", SubSystemType.BD), Context.UserLocale.LCID));
            header.AddChild("FFLOORNUMBER", new LocaleValue(ResManager.LoadKDString("楼层编码", "016003000000061", SubSystemType.BD), Context.UserLocale.LCID));
            header.AddChild("FFLOORNAME", new LocaleValue(ResManager.LoadKDString("楼层名称", "016003000000062", SubSystemType.BD), Context.UserLocale.LCID));
            header.AddChild("FROOMNUMBER", new LocaleValue(ResManager.LoadKDString("房台编码", "016003000000063", SubSystemType.BD), Context.UserLocale.LCID));
            header.AddChild("FROOMNAME", new LocaleValue(ResManager.LoadKDString("房台名称", "016003000000064", SubSystemType.BD), Context.UserLocale.LCID));
            header.AddChild("FBillStatus", new LocaleValue(ResManager.LoadKDString("账单状态", "016003000000065", SubSystemType.BD), Context.UserLocale.LCID));
            // Money columns are declared as SqlDecimal. FPriceDecimal, FAmountDecimal and
            // FQtyDecimal, filled with 2 in the INSERT, travel with each row.
            header.AddChild("FBILLAMOUNT", new LocaleValue(ResManager.LoadKDString("账单金额", "016003000000084", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSETTLETYPENUMBER", new LocaleValue(ResManager.LoadKDString("结算方式编码", "016003000000093", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.Sqlnvarchar, true);
            header.AddChild("FSETTLETYPENAME", new LocaleValue(ResManager.LoadKDString("结算方式名称", "016003000000094", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.Sqlnvarchar, true);
            header.AddChild("FOrgAmt", new LocaleValue(ResManager.LoadKDString("客付金额(原币)", "016003000000095", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FEXCHANGERATE", new LocaleValue(ResManager.LoadKDString("汇率", "016003000000096", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FConversionAmount", new LocaleValue(ResManager.LoadKDString("客付金额(换算)", "016003000000097", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCredit", new LocaleValue(ResManager.LoadKDString("找赎", "016003000000098", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSettleAmount", new LocaleValue(ResManager.LoadKDString("结算金额", "016003000000099", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTAXAMOUNT", new LocaleValue(ResManager.LoadKDString("税额", "016003000000103", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNOTAXBILLAMT", new LocaleValue(ResManager.LoadKDString("不含税账单金额", "016003000000111", SubSystemType.BD), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// 处理高级过滤
        /// </summary>
        /// <returns></returns>
        private string getAdvancedWhere(Kingdee.BOS.Core.Report.IRptParams filter)
        {

            // Turns the framework's advanced filter text into SQL that fits the aliases of the
            // INSERT…SELECT. Each report field name is replaced by its source column or
            // expression, so the filter can be appended directly to the WHERE clause.
            string result = "";
            result = filter.FilterParameter.FilterString.Trim();

            // String.Replace is case-sensitive and works on plain substrings. A field name is
            // rewritten only when its casing in FilterString matches exactly, for example
            // "FBillNumber" but not "FBILLNUMBER".
            result = result.Replace("FOrgNumber", "o.FNUMBER");
            result = result.Replace("FOrgName", "ol.FNAME");
            result = result.Replace("FMoreCont", "bs.MoreCont");
            // The bill number is not a stored column. It is rebuilt from streamID the same way the
            // SELECT builds it, so a filter on it compares the same text.
            result = result.Replace("FBillNumber", "substring(convert(char(6),100000 + bs.streamID),2,5)");
            result = result.Replace("FFloorNumber", "f.FNUMBER");
            result = result.Replace("FFloorName", "fl.FNAME");
            result = result.Replace("FRoomNumber", "r.FNUMBER");
            result = result.Replace("FRoomName", "rl.FNAME");
            result = result.Replace("FBillAmount", "bs.BillAmt");
            // The settlement fields point at the t1 derived table, where ActPay is Debit minus
            // Credit.
            result = result.Replace("FOrgAmt", "t1.OrgAmt");
            result = result.Replace("FEXCHANGERATE", "t1.Rate");
            result = result.Replace("FConversionAmount", "t1.Debit");
            result = result.Replace("FCredit", "t1.Credit");
            result = result.Replace("FSettleAmount", "t1.ActPay");
            result = result.Replace("FSettleTypeNumber", "t1.FSettleTypeNumber");
            result = result.Replace("FSettleTypeName", "t1.FSETTLETYPENAME");
            // An empty filter adds nothing. Otherwise the leading " AND " lets the result follow
            // GetWhere's conditions after "WHERE 1=1".
            if (result != "")
            {
                result = " AND " + result;
            }
            return result;
        }

        /// <summary>
        /// 需要合计项
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Six amount columns are summed in subtotals and totals. FBillAmount and FEXCHANGERATE
            // get no summary entry.
            List<SummaryField> lst = new List<SummaryField>();
            SummaryField summary = new SummaryField("FOrgAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);//客付金额(原币)
            lst.Add(summary);
            summary = new SummaryField("FConversionAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);//客付金额(换算)            
            lst.Add(summary);
            summary = new SummaryField("FCredit", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);//找赎            
            lst.Add(summary);
            summary = new SummaryField("FSettleAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);//结算金额            
            lst.Add(summary);
            summary = new SummaryField("FTAXAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);//税额            
            lst.Add(summary);
            summary = new SummaryField("FNOTAXBILLAMT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);//不含税账单金额
            lst.Add(summary);
            return lst;
        }
        /// <summary>
        /// Builds the single INSERT…SELECT that fills tmpRptTbl and queues it in lstSql; it does
        /// not execute anything itself. Because t1 holds one row per balance line, a bill settled
        /// in two ways gives two rows, and bill-level values such as FBillAmount, FTAXAMOUNT and
        /// FNOTAXBILLAMT appear on each of them.
        /// </summary>
        public void GetFinalRptData(string tableName, IRptParams filter)
        {
            sbSql.AppendLine(string.Format(" INSERT INTO {0} ", this.tmpRptTbl));
            sbSql.AppendLine(" (FGUID,FOrgID,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            sbSql.AppendLine(" FRoomNumber,FRoomName,FBillStatusID,FBillStatus,FBillAmount,FSettleTypeNumber,FSETTLETYPENAME,FOrgAmt,FEXCHANGERATE,FConversionAmount,FCredit,FSETTLEAMOUNT,FTAXAMOUNT,FNOTAXBILLAMT,FPriceDecimal,FAmountDecimal,FQtyDecimal)");
            // NEWID() gives every detail row its own FGUID. FSUMSORT is not in the column list, so
            // it takes its default of 0, which marks a detail row.
            sbSql.AppendLine(" SELECT  NEWID(),");
            sbSql.AppendLine("b.FShopID as FOrgID,ol.FName as FOrgName, --组织");
            sbSql.AppendLine("b.ShopDay as FBusinessDate,  --营业日期");
            sbSql.AppendLine("isnull(bs.MoreCont,0) as FMoreCont, --更次");
            // Produces a zero-padded five-character bill number. For example, streamID 42 gives
            // 100042, cast to "100042", and the substring from position 2 with length 5 is
            // "00042". This keeps text comparisons in numeric order.
            sbSql.AppendLine("substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,  --账单号");
            sbSql.AppendLine("f.FNumber as FFloorNumber,fl.FName as FFloorName,--楼层");
            sbSql.AppendLine("b.RoomNo as FRoomNumber, rl.FName as FRoomName,--房台");
            sbSql.AppendLine("bs.BillState as FBillStatusID , bsd.StateName AS FBillStatus,--账单状态");
            sbSql.AppendLine("bs.BillAmt AS FBillAmount,--账单金额");
            sbSql.AppendLine("t1.FSettleTypeNumber,--结算方式编码");
            sbSql.AppendLine("t1.FSETTLETYPENAME, --结算方式名称 ");
            sbSql.AppendLine("t1.OrgAmt as FOrgAmt,--客付金额(原币) ");
            sbSql.AppendLine("t1.Rate as FEXCHANGERATE,--汇率 ");
            sbSql.AppendLine("t1.Debit as FConversionAmount ,--客付金额(换算) ");
            sbSql.AppendLine("t1.Credit as FCredit , --找赎 ");
            sbSql.AppendLine("t1.ActPay as FSettleAmount , --结算金额");
            // Tax is the bill amount minus the amount without tax, for example 106 − 100 = 6. If
            // either value is null, the subtraction is null and isnull turns it into 0.
            sbSql.AppendLine("isnull(bs.BillAmt-bs.TaxNotBillAmt,0) as FTAXAMOUNT,--税额");
            sbSql.AppendLine("isnull(bs.TaxNotBillAmt,0) as FNOTAXBILLAMT,--不含税账单金额");
            // The three precision fields are always 2 for every row.
            sbSql.AppendLine("2 as FPriceDecimal,2 as FAmountDecimal,2 as FQtyDecimal ");
            // Rows start from POS_BillState, and every other table is left-joined. A state row
            // with no matching bill still produces a row, but b.FShopID is then null, so the
            // organization condition in GetWhere removes it.
            sbSql.AppendLine("FROM POS_BillState bs ");
            sbSql.AppendLine("LEFT JOIN POS_Bill b ON b.BillID = bs.BillID and b.FShopID = bs.FShopID");
            sbSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS o ON o.FORGID=b.FShopID ");
            // Name tables are joined on the user's locale ID, so names appear in the user's
            // language and are null when no translation exists.
            sbSql.AppendLine(string.Format("LEFT JOIN T_ORG_ORGANIZATIONS_L ol ON ol.FORGID=o.FORGID and ol.FlocaleID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT OUTER JOIN T_SEC_USER e ON e.FUserID = b.CashEmpID ");
            sbSql.AppendLine("LEFT JOIN POS_BillStateDef bsd ON bsd.BillState = bs.BillState and bsd.FShopID = b.FShopID ");
            sbSql.AppendLine("LEFT OUTER JOIN POS_Cause c ON bs.CauseID = c.FID and bs.FShopID = c.FUseOrgID");
            sbSql.AppendLine("LEFT OUTER JOIN POS_Rooms r ON b.RoomNo = r.FNumber and b.FShopID = r.FUseOrgID  ");
            sbSql.AppendLine(string.Format("LEFT JOIN  POS_Rooms_L rl on rl.FID=r.FID and rl.FLocaleID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT OUTER JOIN POS_Floor f ON f.FID   = r.FFloorInfo and f.FUseOrgID = r.FUseOrgID");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl ON fl.FID = f.FID and fl.FlocaleID = {0}", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT OUTER JOIN CRM_Guests g ON b.GuestDiscID = g.GuestID ");
            // t1 lists the bill's settlement lines, excluding rows with BlncType 'BAMT'. ActPay is
            // Debit minus Credit; for example, 100 paid with 20 change gives 80.
            sbSql.AppendLine("LEFT OUTER JOIN (SELECT  bb.FSHOPID,BillID,bt.FNumber as FSETTLETYPENUMBER, ");
            sbSql.AppendLine(" btl.FName as FSETTLETYPENAME,bb.OrgAmt, bb.Rate, bb.Debit, bb.Credit, bb.Debit - bb.Credit AS ActPay ");
            sbSql.AppendLine(" FROM POS_BillBalance bb ");
            sbSql.AppendLine(" LEFT JOIN T_BD_SETTLETYPE bt ON bb.BlncType = bt.FNumber ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID and btl.FlocaleID = {0}", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" WHERE bb.BlncType <>'BAMT' ) t1 ON b.BillID = t1.BillID AND b.FSHOPID = t1.FSHOPID ");
            // t2 adds up the absolute total of food lines with a free quantity, per bill.
            sbSql.AppendLine("LEFT OUTER JOIN (SELECT b.BillID, ABS(SUM(bf.TotalAmt)) AS freeamt");
            sbSql.AppendLine("                 FROM POS_Bill b INNER JOIN POS_BillFood bf ON b.BillID = bf.BillID");
            sbSql.AppendLine("                 WHERE (bf.FreeQty > 0) GROUP BY b.BillID) t2 ON b.BillID = t2.BillID ");
            sbSql.AppendLine("LEFT OUTER JOIN POS_CloseFeetTime pcft ON t2.billid = pcft.billid ");
            sbSql.AppendLine("LEFT OUTER JOIN POS_BillInvoice bi ON bi.BillID = b.BillID and bi.FShopID = b.FShopID ");
            sbSql.AppendLine("LEFT OUTER JOIN POS_StationMacIP s ON s .FID = bs.CashStation");
            // "1=1" lets each condition from GetWhere and getAdvancedWhere start with AND.
            sbSql.AppendLine("WHERE 1=1 ");
            sbSql.AppendLine(string.Format(" {0} {1}", this.GetWhere(filter), this.getAdvancedWhere(filter)));
            // The statement has no parameters; every filter value is already written into the SQL
            // text.
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.Clear();
        }
        /// <summary>
        /// Hands the four business temporary table names back to IDBService once the batch has run.
        /// </summary>
        public void DropTable()
        {
            service.DeleteTemporaryTableName(Context, new string[]
            {
                this.tempStatusTable,
                this.tOrderTable,
                this.tFilterOrderTable,
                this.tSummaryTable
            });
        }
        /// <summary>
        /// Turns the custom filter into AND conditions on the aliases used in GetFinalRptData.
        /// Every bound is optional except the organization. Text values have single quotes doubled
        /// before they are placed in quotes.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sb = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            #region 基本过滤

            if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // The organization value is inserted into IN (…) as it is, so it must already be a
                // comma-separated list of numeric IDs.
                sb.AppendLine(string.Format(" AND b.FShopID IN ({0})", customFilter["FOrgId"]));
            }
            else
            {
                // With no organization, the condition can never be true, so the query returns
                // nothing.
                sb.AppendLine(" AND 1<>1");
            }

            // A null value or the text "0" means no start date. The DateTime is written with
            // default ToString, so its text follows the server's current culture.
            if (customFilter["FBeginDate"] != null && customFilter["FBeginDate"].ToString() != "0")
            {
                sb.AppendLine(string.Format(" AND b.SHOPDAY >= '{0}'", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate"))));
            }

            if (customFilter["FEndDate"] != null && customFilter["FEndDate"].ToString() != "0")
            {
                sb.AppendLine(string.Format(" AND b.SHOPDAY <= '{0}'", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate"))));
            }
            //更次 
            if (customFilter["FBeginMoreCont"].ToString() != "0")
            {
                sb.AppendLine(string.Format(" AND bs.MoreCont>='{0}' ", customFilter["FBeginMoreCont"]));
            }

            if (customFilter["FEndMoreCont"].ToString() != "0")
            {
                sb.AppendLine(string.Format(" AND bs.MoreCont<='{0}' ", customFilter["FEndMoreCont"]));
            }
            if (this.GetDataByKey(customFilter, "FBeginBillNumber").Length > 0)
            {
                // Compares against the same zero-padded five-character text built in the SELECT,
                // so "00042" ≤ "00100" matches numeric order.
                sb.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) >= '{0}'", this.GetDataByKey(customFilter, "FBeginBillNumber").Replace("'", "''")));
            }

            if (this.GetDataByKey(customFilter, "FEndBillNumber").Length > 0)
            {
                sb.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) <= '{0}'", this.GetDataByKey(customFilter, "FEndBillNumber").Replace("'", "''")));
            }
            if (this.GetDataByKey(customFilter, "FBeginFloorId").Length > 0)
            {
                // Floor, room and settlement type bounds use the Number property of the chosen
                // base data object, compared as text.
                sb.AppendLine(string.Format(" AND f.FNumber >= '{0}'", Convert.ToString(((DynamicObject)customFilter["FBeginFloorId"])["Number"]).Replace("'", "''")));
            }
            if (this.GetDataByKey(customFilter, "FEndFloorId").Length > 0)
            {
                sb.AppendLine(string.Format(" AND f.FNumber <= '{0}'", Convert.ToString(((DynamicObject)customFilter["FEndFloorId"])["Number"]).Replace("'", "''")));
            }

            if (this.GetDataByKey(customFilter, "FBeginRoomId").Length > 0)
            {
                sb.AppendLine(string.Format(" AND b.RoomNo >= '{0}'", Convert.ToString(((DynamicObject)customFilter["FBeginRoomId"])["Number"]).Replace("'", "''")));
            }
            if (this.GetDataByKey(customFilter, "FEndRoomId").Length > 0)
            {
                sb.AppendLine(string.Format(" AND b.RoomNo <= '{0}'", Convert.ToString(((DynamicObject)customFilter["FEndRoomId"])["Number"]).Replace("'", "''")));
            }
            if (this.GetDataByKey(customFilter, "FBeginSettleTypeId").Length > 0)
            {
                // t1 comes from a left join, but these conditions reject rows where t1 is null.
                // With a settlement type bound set, bills without a matching balance line drop
                // out.
                sb.AppendLine(string.Format(" AND t1.FSETTLETYPENUMBER >= '{0}'", Convert.ToString(((DynamicObject)customFilter["FBeginSettleTypeId"])["Number"]).Replace("'", "''")));
            }
            if (this.GetDataByKey(customFilter, "FEndSettleTypeId").Length > 0)
            {
                sb.AppendLine(string.Format(" AND t1.FSETTLETYPENUMBER <= '{0}'", Convert.ToString(((DynamicObject)customFilter["FEndSettleTypeId"])["Number"]).Replace("'", "''")));
            }
            //账单状态
            if (customFilter["FBillStatus"].ToString() != "")
            {
                this.billStatusEnum = (DiningRptEnums.BillStatusEnum)Convert.ToInt64(customFilter["FBillStatus"]);
                switch (billStatusEnum)
                {
                    case DiningRptEnums.BillStatusEnum.KdBillNormal:
                        sb.AppendLine(" AND bs.BillState=49 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillCancel:
                        sb.AppendLine(" AND bs.BillState=50 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillResupply:
                        sb.AppendLine(" AND bs.BillState=51 ");
                        break;
                    // The "all" choice covers state codes 49, 50 and 51 together. An enum value
                    // not listed here adds no condition.
                    case DiningRptEnums.BillStatusEnum.KdBillALL:
                        sb.AppendLine(" AND bs.BillState in(49,50,51) ");
                        break;
                }
            }
            #endregion
            return sb.ToString();
        }

        /// <summary>
        /// Creates tableName from tmpRptTbl with SELECT … INTO, adding the sequence expression in
        /// seqSql. It then truncates tmpRptTbl, so the next query on this instance starts from an
        /// empty table and cannot mix in old rows.
        /// </summary>
        private void SetRptData(string tableName)
        {
            StringBuilder sb;
            sb = new StringBuilder();
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.GetRptFieldSql());
            sb.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, tmpRptTbl));
            DBUtils.Execute(Context, sb.ToString());
            sb.Clear();
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptTbl));
            DBUtils.Execute(Context, sb.ToString());    
        }

        /// <summary>
        /// Column list copied to the output table. It leaves out FGUID and FSUMSORT, which are used
        /// only inside tmpRptTbl and for the sequence.
        /// </summary>
        protected string GetRptFieldSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" FOrgID,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            sb.AppendLine(" FRoomNumber,FRoomName,FBillStatusID,FBillStatus,FBillAmount,FSettleTypeNumber,FSettleTypeName,");
            sb.AppendLine(" FOrgAmt,FExchangeRate,FConversionAmount,FCredit,FSettleAmount,FPriceDecimal,FAmountDecimal,FQtyDecimal,FTAXAMOUNT,FNOTAXBILLAMT");
            return sb.ToString();
        }

        /// <summary>
        /// Creates tmpRptTbl under a name from IDBService. The CREATE runs in its own RequiresNew
        /// transaction scope and is completed at once, so the table does not depend on any
        /// surrounding transaction.
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = service.CreateTemporaryTableName(Context);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpRptTbl));
            sb.AppendLine("     FGUID varchar(36) null, ");
            sb.AppendLine("     FORGID  int  null default(0), ");
            sb.AppendLine("     FORGNAME  nvarchar(100)  null, ");
            sb.AppendLine("     FBusinessDate   datetime  null,");
            sb.AppendLine("     FMoreCont  int  null default(0), ");
            sb.AppendLine("     FBillNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FFloorNumber nvarchar(100)  null,");
            sb.AppendLine("     FFloorName  nvarchar(100)  null, ");
            sb.AppendLine("     FRoomNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FRoomName  nvarchar(100)  null, ");
            sb.AppendLine("     FBillStatusID  int  null default(0), ");
            sb.AppendLine("     FBillStatus  nvarchar(100)  null, ");
            sb.AppendLine("     FBillAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FSettleTypeNumber nvarchar(100)  null,");
            sb.AppendLine("     FSettleTypeName  nvarchar(100)  null, ");
            sb.AppendLine("     FOrgAmt  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FExchangeRate  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FConversionAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FCredit  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FSettleAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FTAXAMOUNT  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FNOTAXBILLAMT  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            // FSUMSORT defaults to 0, which is the value every detail row from the INSERT gets.
            sb.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" ) ");
            using (var transScope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, sb.ToString());
                transScope.Complete();
            }
        }
    }
}
