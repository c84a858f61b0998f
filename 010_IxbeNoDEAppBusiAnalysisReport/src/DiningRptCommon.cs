/*
 * Base for report plug-ins: it turns the report's custom filter into protected fields, creates and
 * releases a temporary result table, maps numeric columns to their precision columns, and builds
 * header text. SetFilter copies filter values into fields such as orgId, beginDate and
 * billStatusEnum, using DateTime.MinValue or "0" when a value is blank. CreateDataTable or
 * CreateSummaryDataTable stores a platform-issued temporary table name in tmpRptTbl, and
 * DropTmpTbl later releases whatever name tmpRptTbl holds, so a create call must come first.
 * BuildRptTitle and the GetTitleScrope helpers all read values through GetDataByKey, which turns
 * null, blank or failing lookups into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using System.Transactions;
using Kingdee.BOS.App;
using IxbeNo.FIN.HS.App.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    ///  公共部分字段处理：单价、数量、金额精度
    ///  说明：报表插件的基类
    /// </summary>
    public class DiningRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Empty until CreateDataTable or CreateSummaryDataTable runs. Each of them overwrites it,
        /// so if both are called only the second name reaches DropTmpTbl.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected StringBuilder comSql = new StringBuilder();

        /// <summary>
        /// Set by SetFilter to the trimmed FilterString of the filter parameter.
        /// </summary>
        protected String moreFilter = string.Empty;
        /// <summary>
        /// Kept as text. SetFilter stores "0" when the FOrgId filter value is blank.
        /// </summary>
        protected String orgId = string.Empty;
        protected String purchaseOrgId = string.Empty;
        protected long currencyId;
        /// <summary>
        /// SetFilter sets both dates to DateTime.MinValue when the matching filter value is blank.
        /// </summary>
        protected DateTime beginDate;
        protected DateTime endDate;
        protected string beginBillNo;
        protected string endBillNo;
        protected long beginMoreCont;
        protected long endMoreCont;
        protected long beginFloorId;
        protected long endFloorId;
        protected long beginRoomId;
        protected long endRoomId;

        protected long beginCahsierId;
        protected long endCahsierId;
        protected long beginStationId;
        protected long endStationId;

        protected long beginSettleTypeId;
        protected long endSettleTypeId;


        protected long beginFoodID;
        protected long endFoodID;

        protected long beginCauseID;
        protected long endCauseID;

        protected long beginOrderEmpID;
        protected long endOrderEmpID;
        #region 增加报表过滤条件,20181213,添加供应商、仓库、物料
        protected string BeginSupplierId;//供应商开始
        protected string EndSupplierId;//供应商结束
        protected string BeginStock;//开始仓库
        protected string EndStock;//结束仓库
        protected string BeginCategoryID;
        protected string EndCategoryID;
        #endregion
        /// <summary>
        /// Starting values. SetFilter does not change businessTypeEnum or lineStatusEnum.
        /// </summary>
        protected DiningRptEnums.BusinessTypeEnum businessTypeEnum = DiningRptEnums.BusinessTypeEnum.KdPurType;
        protected DiningRptEnums.LineStatusEnum lineStatusEnum = DiningRptEnums.LineStatusEnum.KdLineNoStatus;
        /// <summary>
        /// Assigned only when the FBillStatus filter value is above zero. Otherwise it keeps its
        /// current value, which is the enum's zero value on a new instance.
        /// </summary>
        protected DiningRptEnums.BillStatusEnum billStatusEnum;
        protected string currencyTempTble = string.Empty;
        /// <summary>
        /// Defaults to true. Nothing in this class reads or assigns it after that.
        /// </summary>
        protected Boolean canViewAmount = true;

        #region 设置精度
        /// <summary>
        /// Builds a list of pairs. Each pair names a report column (ByDecimalControlFieldName) and
        /// the row column that holds its number of decimals: FPriceDecimal for prices, FQtyDecimal
        /// for quantities, FAmountDecimal for amounts. For example, a row with FAmountDecimal = 2
        /// shows FORDERAMOUNT with two decimals. Those three int columns exist in both temporary
        /// tables, each defaulting to 0.
        /// </summary>
        public void SetDecimalControl()
        {
            // A single list object is used the whole way through. Every Add below goes into this
            // same instance.
            List<DecimalControlField> list = new List<DecimalControlField>();
            DecimalControlField item;
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FAVGPRICE";
            item.DecimalControlFieldName = "FPriceDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FTAXPRICE";
            item.DecimalControlFieldName = "FPriceDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FORDERQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FORDERAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FRECEIVEQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FRECEIVEAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FREMAINQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FREMAINAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FIMPORTQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FIMPORTAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FREMAINIMPORTQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FREMAINIMPOTAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FRETURNQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FRETURNAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            //new支出汇总表 金额
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FSUMMARYAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();         
            item.ByDecimalControlFieldName = "FQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FFREEQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FCANCELQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);

            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FTOTALQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FTOTALAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FDISCAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FAFTERDISCAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            // The exchange rate column takes the amount precision, not the price precision.
            item.ByDecimalControlFieldName = "FEXCHANGERATE";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FBILLAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FCredit";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FOrgAmt";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FSETTLEAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FConversionAmount";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            // Assigns the list built so far to the report property. The code after this keeps
            // appending to the same list object and assigns it again several times.
            base.ReportProperty.DecimalControlFieldList = list;

            //数量
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            base.ReportProperty.DecimalControlFieldList = list;
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FFREEQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            base.ReportProperty.DecimalControlFieldList = list;
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FCANCELQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            base.ReportProperty.DecimalControlFieldList = list;
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FTOTALQTY";
            item.DecimalControlFieldName = "FQtyDecimal";
            list.Add(item);
            base.ReportProperty.DecimalControlFieldList = list;

            //金额
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FTOTALAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            base.ReportProperty.DecimalControlFieldList = list;

            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FDISCAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            base.ReportProperty.DecimalControlFieldList = list;
            //账单金额  
            item = new DecimalControlField();
            // The names from here on use mixed case, such as FBillAmt and FTotalAmt, unlike the
            // upper-case names above.
            item.ByDecimalControlFieldName = "FBillAmt";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FFoodAmt";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FTotalAmt";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FTotalAmtCap";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FDISCRATEAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FInvAmt";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FSERVICEEXPENSE";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FDISCPRICE";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FDiscCoupon";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);

            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FDiscCouponAmt";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FTAXAMOUNT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FNOTAXSALEAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FNOTAXBILLAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FNOTAXFOODAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            list.Add(item);
            item = new DecimalControlField();
            item.ByDecimalControlFieldName = "FNOTAXSERVAMT";
            item.DecimalControlFieldName = "FAmountDecimal";
            // This is the last Add. It comes after the final assignment to
            // DecimalControlFieldList.
            list.Add(item);
        }
        #endregion

        /// <summary>
        /// 报表抬头赋值
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            // The custom filter object holds the values entered on the filter form. Every title
            // value below is read from it.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;//获取报表进入是输入一堆的参数

            #region 报表筛选座位
            ReportTitles title = new ReportTitles();
            // GetDataByKey never returns null, so Length > 0 means FOrgId has a non-blank value.
            // When FOrgId is blank, no titles are added and an empty ReportTitles is returned.
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)//条件组织ID
            {
                // Reads OrderStartDate and OrderEndDate, not the FBeginDate and FEndDate keys that
                // SetFilter reads. Non-blank values are parsed with Convert.ToDateTime and shown
                // as short dates in the current culture. Blank values give an empty title.
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "OrderStartDate")))//如果开始时间有值的话传递带客户端
                {
                    title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "OrderStartDate")).ToShortDateString());
                }
                else
                {
                    title.AddTitle("FBeginDate", "");//前端开始时间就是空的哦
                }

                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "OrderEndDate")))
                {
                    title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "OrderEndDate")).ToShortDateString());
                }
                else
                {
                    title.AddTitle("FEndDate", "");
                }

                // Each range title reads a pair of base-data objects. A null object counts as an
                // unset end, because GetDataByKey returns an empty string for a null object. If
                // both ends are unset, the title shows the localized "全部".
                title.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));
                title.AddTitle("FPurchaserScope", GetTitleScrope((DynamicObject)customFilter["BeginPurchaser"], (DynamicObject)customFilter["EndPurchaser"]));
                // The two key names passed here are not used. GetBillTitleScrope always reads
                // FBeginBillNumber and FEndBillNumber.
                title.AddTitle("FBillNumberScope", GetBillTitleScrope(customFilter,"BeginBillNumber", "EndBillNumber"));
                title.AddTitle("FSupplierScope", GetTitleScrope((DynamicObject)customFilter["BeginSupplierId"], (DynamicObject)customFilter["EndSupplierId"]));
            }
            return title;
            #endregion
        }

        /// <summary>
        /// 报表参数
        /// </summary>
        /// <param name="filter"></param>
        protected void SetFilter(IRptParams filter)
        {
            // Copies filter values into the protected fields. It must run before any code that
            // reads those fields.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            moreFilter = filter.FilterParameter.FilterString.Trim();

            // GetDataByKey already returns an empty string for whitespace, so the Trim check only
            // catches blank values. For example, a blank value gives "0" and "101" stays "101".
            orgId = GetDataByKey(customFilter, "FOrgId").Trim() == "" ? "0" : GetDataByKey(customFilter, "FOrgId");


            // Convert.ToDateTime throws when a non-blank value is not a parseable date.
            // DateTime.MinValue marks a missing bound.
            beginDate = GetDataByKey(customFilter, "FBeginDate").Trim() == string.Empty ? DateTime.MinValue : Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate"));
            endDate = GetDataByKey(customFilter, "FEndDate").Trim() == string.Empty ? DateTime.MinValue : Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate"));

            //单据编号
            beginBillNo = GetDataByKey(customFilter, "FBeginBillNumber");
            // Both bill numbers stay empty strings when unset. They are not trimmed.
            endBillNo = GetDataByKey(customFilter, "FEndBillNumber");
            // 单据状态
            if (Convert.ToInt64(customFilter["FBillStatus"]) > 0)
            {
                // Convert.ToInt64 turns a null FBillStatus into 0, so a missing status leaves
                // billStatusEnum unassigned. For example, a value of 50 becomes the enum member
                // with value 50.
                billStatusEnum = (DiningRptEnums.BillStatusEnum)Convert.ToInt64(customFilter["FBillStatus"]);
            }

        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDataTable()
        {
            // Asks the platform for a unique temporary table name and keeps it in tmpRptTbl, where
            // DropTmpTbl finds it later. Then it builds a CREATE TABLE statement for the detail
            // layout.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(base.Context);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            sb.AppendLine("     FGUID varchar(36) null, ");
            
            // Id and amount columns default to 0. Code and name columns stay null unless they are
            // filled.
            sb.AppendLine("     FORGID  int  null default(0), ");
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
            sb.AppendLine("     FStatusID  int  null default(0), ");
            sb.AppendLine("     FStatusName  nvarchar(100)  null, ");
            // The amount columns use decimal(23,10), which keeps 10 decimals in storage. Display
            // rounding comes from the precision columns below, through SetDecimalControl.
            sb.AppendLine("     FDiscPrice  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FDiscRateAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FDiscRate  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FServiceExpense  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FBillAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FReceiptAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FIsEndDay  int  null default(0), ");
            sb.AppendLine("     FDiscGuestID  int  null default(0), ");
            sb.AppendLine("     FDiscGuestNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FDiscGuestName  nvarchar(100)  null, ");
            sb.AppendLine("     FCheckoutTime    datetime  null,");
            sb.AppendLine("     FPayTime    datetime  null,");
            sb.AppendLine("    FCashierID  int  null default(0), ");
            sb.AppendLine("     FCashierNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FCashierName  nvarchar(100)  null, ");
            sb.AppendLine("    FStationID  int  null default(0), ");
            sb.AppendLine("     FStationNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FStationName  nvarchar(100)  null, ");            
            // These three columns are the targets named in SetDecimalControl. Each row carries its
            // own precision values, which default to 0 decimals.
            sb.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            
            #region 20181123-增加客户端显示字段使用
            sb.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
	        #endregion
            sb.AppendLine(" ) ");

            // RequiresNew asks for a transaction separate from any the caller has open. Complete
            // is reached only if Execute returns without throwing.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, sb.ToString());

                scope.Complete();
            }
        }
        /// <summary>
        /// 针对于销售汇总表独立创建临时表
        /// </summary>
        protected void CreateSummaryDataTable()
        {
            // Same flow as CreateDataTable: it gets a new temporary name, overwrites tmpRptTbl and
            // creates the table in its own RequiresNew scope. The columns differ: purchasing
            // organization, material, supplier and currency keys, with order, receive, remaining,
            // import and return quantities and amounts. Most of these column names appear in
            // SetDecimalControl.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(base.Context);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            sb.AppendLine("     FID INT null ,");
            // FORDERBY and FISSUM hold a sort key and a summary flag for each row. Both default to
            // 0.
            sb.AppendLine("     FORDERBY INT　null default(0), --用来排序汇总");
            sb.AppendLine("     FISSUM INT null default(0),");
            sb.AppendLine("     FPURCHASEORGID  int  null , ");
            sb.AppendLine("     FPURCHASEORGNAME  nvarchar(100)  null, ");
            sb.AppendLine("     FMATERIALTYPEID int  null , ");
            sb.AppendLine("     FMATERIALTYPENAME  nvarchar(100)  null, ");
            sb.AppendLine("     FMATERIALID  int  null , ");
            sb.AppendLine("     FMATERIALNUMBER  nvarchar(100)  null, ");
            sb.AppendLine("     FMATERIALNAME  nvarchar(100)  null, ");
            sb.AppendLine("     FMATERIALMODEL  nvarchar(100)  null, ");
            sb.AppendLine("     FSUPPLIERID  int  null  , ");
            sb.AppendLine("     FSUPPLIERNAME  nvarchar(100)  null, ");
            sb.AppendLine("     FCURRENCYID  int  null  , ");
            sb.AppendLine("     FCURRENCYNAME  nvarchar(100)  null, ");
            sb.AppendLine("     FUNIT  int  null default(0), ");
            sb.AppendLine("     FUNITNAME  nvarchar(100)  null, ");
            sb.AppendLine("     FAVGPRICE   decimal(23,10)  null , ");
            sb.AppendLine("     FORDERQTY  decimal(23,10)  null , ");
            sb.AppendLine("     FORDERAMOUNT  decimal(23,10)  null , ");
            sb.AppendLine("     FRECEIVEQTY  decimal(23,10)  null, ");
            sb.AppendLine("     FRECEIVEAMOUNT  decimal(23,10)  null , ");
            sb.AppendLine("     FREMAINQTY  decimal(23,10)  null , ");
            sb.AppendLine("     FREMAINAMOUNT  decimal(23,10) , ");
            sb.AppendLine("     FIMPORTQTY  decimal(23,10)  null , ");
            sb.AppendLine("     FIMPORTAMOUNT  decimal(23,10)  null , ");
            sb.AppendLine("     FREMAINIMPORTQTY  decimal(23,10)  null , ");
            sb.AppendLine("     FREMAINIMPOTAMOUNT  decimal(23,10)  null , ");
            sb.AppendLine("     FRETURNQTY  decimal(23,10)  null , ");
            sb.AppendLine("     FRETURNAMOUNT  decimal(23,10)  null ,");
            // The precision columns here are upper-case (FPRICEDECIMAL and the others).
            // SetDecimalControl refers to them as FPriceDecimal, FAmountDecimal and FQtyDecimal.
            sb.AppendLine("     FPRICEDECIMAL int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("     FAMOUNTDECIMAL int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("     FQTYDECIMAL int  null default (0)   --数量精度控制字段");
            sb.AppendLine(" ) ");
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, sb.ToString());

                scope.Complete();
            }
        }

        /// <summary>
        /// 获得KSQL日期时间串
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Wraps the value in the KSQL timestamp escape {ts '...'}. The format has a 24-hour
            // clock and whole seconds, so any milliseconds are dropped from the literal.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 获得参数对象属性值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns an empty string when the object is null, the value is null, or the value is
            // blank. Any exception from the lookup is also caught and gives an empty string, for
            // example when the key does not exist on the object.
            string result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = dy[key].ToString();
                    //重新定义班次的值
                    //班次0 是默认值
                    if (key == "FBeginMoreCont")
                    {
                        switch (result)
                        {
                            case "0":
                                result = "全部";
                                break;
                            default:
                                result = string.Format("{0}班", result);
                                break;
                        }
                    }
                }
                //班次特殊单独处理，因为是long型
                if (key.ToLower() == "fbeginmorecont")
                {
                    result = string.Format("{0}班", result);
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// 字符
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetBillTitleScrope(DynamicObject dy,string from, string to)
        {
            // The from and to parameters are not read. Results: both numbers set gives "B--E",
            // only the begin number gives "B--", only the end number gives "--E", and neither
            // gives the localized "全部". A null dy counts as neither.
            string result = string.Empty;
            if (GetDataByKey(dy, "FBeginBillNumber").Length > 0 && GetDataByKey(dy, "FEndBillNumber").Length > 0)
            {
                result = string.Format("{0}", GetDataByKey(dy, "FBeginBillNumber"));
                result += "--";
                result += string.Format("{0}", GetDataByKey(dy, "FEndBillNumber"));
            }
            else if (GetDataByKey(dy, "FBeginBillNumber").Length > 0)
            {
                result = string.Format("{0}", GetDataByKey(dy, "FBeginBillNumber"));
                result += "--";
            }
            else if (GetDataByKey(dy, "FEndBillNumber").Length > 0)
            {
                result = "--";
                result += string.Format("{0}", GetDataByKey(dy, "FEndBillNumber"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.MRP);
            }
            return result;
        }
        /// <summary>
        /// 关系数据包获得值串
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Builds "Number(Name)" for each end from base-data objects. For example, Number "01"
            // and Name "A" with Number "09" and Name "B" give "01(A)--09(B)". Only Number decides
            // whether an end counts as set. A blank Name gives "01()".
            string result = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.MRP);
            }
            return result;
        }

        /// <summary>
        /// 关系数据包获得值串
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScropeUser(DynamicObject from, DynamicObject to)
        {
            // Same range layout as GetTitleScrope, but the code is read from the FNumber property
            // and the label from Name.
            string result = string.Empty;
            if (GetDataByKey(from, "FNumber").Length > 0 && GetDataByKey(to, "FNumber").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "FNumber"), GetDataByKey(from, "Name"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "FNumber"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "FNumber").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "FNumber"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "FNumber").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "FNumber"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.MRP);
            }
            return result;
        }

        /// <summary>
        /// Same range layout as GetTitleScrope, but the label is read from the Fname property. Only
        /// Number decides whether an end is set, so an object with Number "01" and no Fname gives
        /// "01()".
        /// </summary>
        protected string GetTitleScropeFname(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Fname"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Fname"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Fname"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Fname"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.MRP);
            }
            return result;
        }
        /// <summary>
        /// 关系数据包获得值串
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScropeInt(long from, long to)
        {
            // Zero or a negative value counts as unset. For example, (5, 0) gives "5--", (0, 7)
            // gives "--7", and (0, 0) gives the localized "全部".
            string result = string.Empty;
            if (from > 0 && to > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
                result += string.Format("{0}", to);
            }
            else if (from > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
            }
            else if (to > 0)
            {
                result = "--";
                result += string.Format("{0}", to);
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.MRP);
            }
            return result;
        }

        /// <summary>
        /// 关系数据包获得值串
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>

        protected string GetTitleScropeStr(string from, string to)
        {
            // Both arguments must be non-null, because Length is read directly and a null throws
            // NullReferenceException. An empty string counts as unset. For example, ("A1", "")
            // gives "A1--".
            string result = string.Empty;
            if (from.Length > 0 && to.Length > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
                result += string.Format("{0}", to);
            }
            else if (from.Length > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
            }
            else if (to.Length > 0)
            {
                result = "--";
                result += string.Format("{0}", to);
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.MRP);
            }
            return result;
        }
        /// <summary>
        /// 获得单据状态
        /// </summary>
        /// <param name="selItem"></param>
        /// <returns></returns>
        protected string GetTitleBillStatus(string selItem)
        {
            // Maps the status code text to a localized label in the user's locale: "49" is 正常单,
            // "50" is 消单, and "51" is 补单. Any other string, including null, goes to default and
            // gives "全部".
            string result = string.Empty;
            switch (selItem)
            {
                case "49":
                    result = (string)new LocaleValue(ResManager.LoadKDString("正常单", "016003000000237", SubSystemType.MRP),
                        base.Context.UserLocale.LCID);
                    break;
                case "50":
                    result = (string)new LocaleValue(ResManager.LoadKDString("消单", "016003000000238", SubSystemType.MRP),
                        base.Context.UserLocale.LCID);
                    break;
                case "51":
                    result = (string)new LocaleValue(ResManager.LoadKDString("补单", "016003000000239", SubSystemType.MRP),
                        base.Context.UserLocale.LCID);
                    break;

                default:
                    result = (string)new LocaleValue(ResManager.LoadKDString("全部", "016053000000042", SubSystemType.MRP),
                         base.Context.UserLocale.LCID);
                    break;

            }
            return result;
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Releases the name held in tmpRptTbl. That name is set only after CreateDataTable or
            // CreateSummaryDataTable has run.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(Context, new string[] { tmpRptTbl });
        }

        /// <summary>
        /// 查看成本价相关数据权限
        /// </summary>
        /// <param name="fromId"></param>
        /// <returns></returns>
        protected Boolean IsCanViewAmount(string fromId)
        {
            // Asks the permission service whether the current context passes a function-permission
            // check. The check is for a fixed permission item on the business object whose Id is
            // fromId. The service is closed before the result is read, and the method returns only
            // the Passed flag.
            IPermissionService permissionService = ServiceFactory.GetPermissionService(Context);
            Kingdee.BOS.Core.Permission.BusinessObject businessObject = new Kingdee.BOS.Core.Permission.BusinessObject() { Id = fromId };
            Kingdee.BOS.Core.Permission.PermissionAuthResult authResult = permissionService.FuncPermissionAuth(Context, businessObject, "1ff7fbd3148440809820b8f039a228a9");
            ServiceFactory.CloseService(permissionService);

            return authResult.Passed;
        }

        #region 增加方法执行SQLObject对象
        public void CreateTable(List<SqlObject> tempTbl)
        {
            // Runs all the SqlObject statements in one ExecuteBatch call inside a RequiresNew
            // scope. Complete is reached only if the batch returns without throwing.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.ExecuteBatch(Context, tempTbl);

                scope.Complete();
            }
        }
        #endregion
    }


}
