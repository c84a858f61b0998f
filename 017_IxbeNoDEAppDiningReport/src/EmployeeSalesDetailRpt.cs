/*
 * Builds the server side of a dining employee sales detail report as a subclass of SalesRpt,
 * supplying that base's overridable pieces. QryString lists the selected columns, and
 * DecimalControlList marks which of them take their decimal handling from the FDecimal column.
 * GetFilterString works in two modes: a drill-down from a parent report, which reuses the parent's
 * quick filter plus the clicked row's organization, employee and department, or a standalone run
 * that maps the filter form's range keys onto data columns. GetPayWayStyle, GetReportTitles,
 * GetReportHeaders and GetSummaryColumnInfo then set the pay-way type, the header captions, the
 * visible columns and the summed commission columns.
 */
using Kingdee.BOS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.ServiceHelper;
using System.Text;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Resource;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.App.Dining.Report
{
      /// <summary>
      /// Report plugin with one row per employee, bill and food item; the shared query and paging
      /// behaviour come from SalesRpt.
      /// </summary>
      [Description("员工销售明细报表—服务端插件")]
    public class EmployeeSalesDetailRpt : SalesRpt
    {
        protected override string Caption
        {
            get
            {
                // The caption text comes from the resource table under the given key, so the
                // Chinese literal is only the fallback for that key.
                return ResManager.LoadKDString("员工销售明细报表", "016032000000674", SubSystemType.MFG);
            }
        }

        /// <summary>
        /// 账单id所在字段
        /// </summary>
        protected override string BillKeyFieldName
        {
            // FBillID is one of the columns selected in QryString, so the column named here is
            // always present in the result set.
            get
            {
                return "FBillID";
            }
        }

        /// <summary>
        /// 用于标识小数点是否要做特殊处理的小数作控制字段
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Starts from the base list and appends to it, so any controls the base already
                // defines are kept alongside these.
                List<DecimalControlField> list = base.DecimalControlList;
                DecimalControlField dcf = null;
                // All fourteen names are SqlDecimal columns in GetReportHeaders, and every decimal
                // column shown there appears in this list.
                List<string> dfList = new List<string>{
                    "FPrice",
                    "FQty",
                    "FTotalAmt",
                    "FCancelQty",
                    "FCancelAmt",
                    "FSaleQty",
                    "FSaleAmt",
                    "FFreeQty",
                    "FFreeAmt",
                    "FAbsQty",
                    "FAbsAmt",
                    "FFreeCommissionAmt",
                    "FNoFreeCommissionAmt",
                    "FSchemeDeductedAmt"
                };
                // One DecimalControlField is created per column, so FQty, for example, gets its
                // own entry that points at FDecimal.
                foreach (string str in dfList)
                {
                    dcf = new DecimalControlField();
                    dcf.ByDecimalControlFieldName = str;
                    // Every field uses the same controlling column, FDecimal, which QryString
                    // selects as its final column.
                    dcf.DecimalControlFieldName = "FDecimal";
                    list.Add(dcf);
                }
                return list;
            }
        }

        /// <summary>
        /// 查询主体语句
        /// 查询语句必须要有序列
        /// </summary>
        protected override string QryString
        {
            get
            {
                // The inherited FGOrder goes first without a leading comma, and each later Append
                // supplies its own comma, so the result reads "FGOrder,FOrgID,...,FDecimal".
                StringBuilder sb = new StringBuilder();
                // The query needs an ordering column, and this leading value supplies it.
                sb.Append(FGOrder);
                sb.Append(",FOrgID");
                sb.Append(",FOrgName");
                sb.Append(",FUserID");
                sb.Append(",FUserNO");
                sb.Append(",FUserName");             
                sb.Append(",FUserDeptNo");
                sb.Append(",FUserDeptName");
                sb.Append(",FShopDay");
                sb.Append(",FTimePeriodName");
                // FBillID must stay in this list because BillKeyFieldName names it as the bill key
                // column.
                sb.Append(",FBillID");
                sb.Append(",FBillNO");
                sb.Append(",BILLTYPE");
                sb.Append(",FFloorNo");
                sb.Append(",FFloorName");
                sb.Append(",FRoomNo");
                sb.Append(",FRoomName");
                // Like FGOrder, FOrgID, FUserID, FBillID and BILLTYPE, FoodID is selected here but
                // has no column in GetReportHeaders, so it is fetched without being displayed.
                sb.Append(",FoodID");
                sb.Append(",FoodNO");
                sb.Append(",FoodName");
                sb.Append(",FKindDeptName");                  
                sb.Append(",FFoodKindName");
                sb.Append(",FFoodSubKindName");
                sb.Append(",FPrice");
                sb.Append(",FQty");
                sb.Append(",FTotalAmt");
                sb.Append(",FCancelQty");
                sb.Append(",FCancelAmt");
                sb.Append(",FSaleQty");
                sb.Append(",FSaleAmt");
                sb.Append(",FFreeQty");
                sb.Append(",FFreeAmt");
                sb.Append(",FSchemeDeductedAmt");
                sb.Append(",FAbsQty");
                sb.Append(",FAbsAmt");
                sb.Append(",FFreeCommissionAmt");
                sb.Append(",FNoFreeCommissionAmt");
                // Removing FDecimal would leave every DecimalControlList entry pointing at a
                // column the query does not return.
                sb.Append(",FDecimal");
                return sb.ToString();
            }
        }

        /// <summary>
        /// 获取查询过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string GetFilterString(IRptParams filter)
        {
            // A non-null parent filter with a quick filter string means the report was opened by
            // drilling down from another report.
            FilterParameter parentFilter = filter.GetParentReportFilter();
            if (parentFilter != null && !String.IsNullOrWhiteSpace(parentFilter.QuickFilterString))
            {
                // Holds the parent report row that was clicked; its values narrow the parent's
                // filter to this single employee row.
                var dict = filter.GetParentReportCurrentRow();          

                // Joins the parent's quick filter and three conditions built from the clicked row
                // with "And". With a parent filter F, the result reads "F And <org condition> and
                // <employee condition> and <department condition>", so GetSingleByKey must return
                // a SQL condition fragment.
                string str = string.Format("{0} And {1} and {2} and {3} ",
               parentFilter.QuickFilterString,
               this.GetSingleByKey(dict, "FOrgID"),
               this.GetSingleByKey(dict, "FUserNO"),
               this.GetSingleByKey(dict, "FUserDeptNo"));

                // On the drill-down path the custom parameters are emptied before the combined
                // condition is returned; the standalone path below leaves them as they are.
                filter.CustomParams.Clear();
                return str;
            }

            // objKeys, dataKeys and fromType are parallel lists of 23 entries each and are matched
            // by index. For example, index 7 pairs the form key "FBeginUserId,FNumber" with the
            // data column FUSERNO and the type BeginText. Inserting or removing an entry in one
            // list without the others shifts every later pairing.
            List<string> objKeys = new List<string> {"FOrgId",
                                                     "FBeginDate",
                                                     "FEndDate",
                                                     "FBeginPeriodId,Number",
                                                     "FEndPeriodId,Number",
                                                     "FBeginUserDeptId,Number",
                                                     "FEndUserDeptId,Number",
                                                     "FBeginUserId,FNumber",
                                                     "FEndUserId,FNumber",
                                                     "FBeginBillId",
                                                     "FEndBillId",
                                                     "FBeginFloorId,Number",
                                                     "FEndFloorId,Number",
                                                     "FBeginRoomId,Number",
                                                     "FEndRoomId,Number",
                                                     "FBeginFoodDeptId,Number",
                                                     "FEndFoodDeptId,Number",
                                                     "FBeginFoodKindId,Number",
                                                     "FEndFoodKindId,Number",
                                                     "FBeginFoodGroupId,Number",
                                                     "FEndFoodGroupId,Number",
                                                     "FBeginFoodId,Number",
                                                     "FEndFoodId,Number",
            };
            // Both the begin key and the end key of a range point at the same data column. For
            // example, FBeginDate and FEndDate both map to FShopDay, which gives the lower and
            // upper bound on the business day.
            List<string> dataKeys = new List<string> {
                                                      "FOrgId",
                                                      "FShopDay",
                                                      "FShopDay",
                                                      "FTimePeriodNO",
                                                      "FTimePeriodNO",
                                                      "FUserDeptNO",
                                                      "FUserDeptNO",
                                                      "FUSERNO",
                                                      "FUSERNO",
                                                      "FBillNO",
                                                      "FBillNO",
                                                      "FFloorNO",
                                                      "FFloorNO",
                                                      "FRoomNO",
                                                      "FRoomNO",
                                                      "FKindDeptNO",
                                                      "FKindDeptNO",
                                                      "FFoodKindNO",
                                                      "FFoodKindNO",
                                                      "FFoodSubKindNo",
                                                      "FFoodSubKindNo",
                                                      "FOODNO",
                                                      "FOODNO"
            };
            // The first entry treats the organization as an integer match. The dates use BeginDate
            // and EndDate, and every other pair alternates BeginText and EndText to compare the
            // code columns as text bounds.
            List<FieldType> fromType = new List<FieldType>
            {
                FieldType.INT,
                FieldType.BeginDate,
                FieldType.EndDate,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
                FieldType.BeginText,
                FieldType.EndText,
            };

            // Hands the three aligned lists to the inherited overload, which builds the actual
            // condition string for a standalone run.
            return this.GetFilterString(filter, objKeys, dataKeys, fromType, true);
        }

        /// <summary>
        /// 支付方式样机
        /// </summary>
        protected override void GetPayWayStyle(IRptParams filter)
        {
            // The pay-way type is read from this report's own filter only on a standalone run; on
            // a drill-down PayWayType keeps whatever value it already has.
            FilterParameter parentFilter = filter.GetParentReportFilter();
            if (parentFilter == null)
            {
                // The custom filter must contain a non-null FMulBillType value, because ToString
                // is called on it directly.
                PayWayType = filter.FilterParameter.CustomFilter["FMulBillType"].ToString();
            }
        }


        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Every value used for the titles is read from this custom filter object of the
            // current run.
            Kingdee.BOS.Orm.DataEntity.DynamicObject filterDyObj = filter.FilterParameter.CustomFilter;
            // With no organization selected, the titles are left to the base class.
            if (filterDyObj["FOrgId"] == null || string.IsNullOrWhiteSpace(filterDyObj["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            else
            {
                ReportTitles headerTitles = new ReportTitles();
                // If GetDataByKey returns an empty string for the organization, no titles are
                // added and an empty ReportTitles is returned.
                if (this.GetDataByKey(filterDyObj, "FOrgId").Length > 0)
                {
                    // A blank begin date produces no FBeginDate title, so the date titles appear
                    // only when a date was entered.
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterDyObj, "FBeginDate")))
                    {
                        // The stored value is parsed with Convert.ToDateTime and shown with
                        // ToShortDateString, so the displayed format follows the current culture.
                        headerTitles.AddTitle("FBeginDate", (Convert.ToDateTime(this.GetDataByKey(filterDyObj, "FBeginDate"))).ToShortDateString());
                    }

                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterDyObj, "FEndDate")))
                    {
                        headerTitles.AddTitle("FEndDate", (Convert.ToDateTime(this.GetDataByKey(filterDyObj, "FEndDate"))).ToShortDateString());
                    }

                    // Each range title takes the begin and end objects of one filter pair and
                    // reads the given code property and "Name" from them; the keys match the ones
                    // mapped in GetFilterString.
                    headerTitles.AddTitle("FUserRange", this.GetObjRange(filterDyObj, "FBeginUserId", "FEndUserId", "FNumber", "Name"));
                    headerTitles.AddTitle("FPeriodRange", this.GetObjRange(filterDyObj, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
                    headerTitles.AddTitle("FRoomRange", this.GetObjRange(filterDyObj, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                    headerTitles.AddTitle("FFoodGrpRange", this.GetObjRange(filterDyObj, "FBeginFoodGroupId", "FEndFoodGroupId", "Number", "Name"));
                    // Bills have plain begin and end values rather than base-data objects, so
                    // GetRange is used without code or name properties.
                    headerTitles.AddTitle("FBillRange", this.GetRange(filterDyObj, "FBeginBillId", "FEndBillId"));
                    headerTitles.AddTitle("FFoodDeptRange", this.GetObjRange(filterDyObj, "FBeginFoodDeptId", "FEndFoodDeptId", "Number", "Name"));
                    headerTitles.AddTitle("FFoodRange", this.GetObjRange(filterDyObj, "FBeginFoodId", "FEndFoodId", "Number", "Name"));
                    headerTitles.AddTitle("FUserDeptRange", this.GetObjRange(filterDyObj, "FBeginUserDeptId", "FEndUserDeptId", "Number", "Name"));
                    headerTitles.AddTitle("FFloorRange", this.GetObjRange(filterDyObj, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                    headerTitles.AddTitle("FFoodKindRange", this.GetObjRange(filterDyObj, "FBeginFoodKindId", "FEndFoodKindId", "Number", "Name"));
                }
                return headerTitles;
            }
        }

         
        /// <summary>
        /// 报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>  
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
           
            // Defines only the visible columns. Helper columns that QryString also selects, such
            // as FGOrder, FOrgID, FUserID, FBillID, BILLTYPE, FoodID and FDecimal, are given no
            // header here.
            ReportHeader header = new ReportHeader();
            var columns = filter.FilterParameter.ColumnInfo;
            // Each caption is loaded from the resource table and tagged with the user's locale ID,
            // so the header shows the localized text for that user.
            header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.MFG,new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FUserNO", new LocaleValue(ResManager.LoadKDString("员工编码","016032000000675",SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FUserName", new LocaleValue(ResManager.LoadKDString("员工名称", "016032000000676", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FUserDeptNo", new LocaleValue(ResManager.LoadKDString("部门编码", "016032000000677", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FUserDeptName", new LocaleValue(ResManager.LoadKDString("部门名称", "016032000000678", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            // The business day is declared as smalldatetime, while all other descriptive columns
            // are varchar.
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FTimePeriodName", new LocaleValue(ResManager.LoadKDString("时段", "016032000000626", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FBillNO", new LocaleValue(ResManager.LoadKDString("账单编号", "016032000000627", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FFloorNo", new LocaleValue(ResManager.LoadKDString("楼层编码", "016032000000628", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层名称", "016032000000629", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FRoomNo", new LocaleValue(ResManager.LoadKDString("房台编码", "016032000000630", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称", "016032000000631", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FoodNO", new LocaleValue(ResManager.LoadKDString("食品编码", "016032000000679", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FoodName", new LocaleValue(ResManager.LoadKDString("食品名称", "016032000000680", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FKindDeptName", new LocaleValue(ResManager.LoadKDString("食品部门", "016032000000681", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FFoodKindName", new LocaleValue(ResManager.LoadKDString("食品类别", "016032000000682", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FFoodSubKindName", new LocaleValue(ResManager.LoadKDString("食品组别", "016032000000683", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            // From FPrice onward every column is decimal, and each one is listed in
            // DecimalControlList so that its precision follows FDecimal.
            header.AddChild("FPrice", new LocaleValue(ResManager.LoadKDString("平均单价", "016032000000684", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FQty", new LocaleValue(ResManager.LoadKDString("下单数量", "016032000000685", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTotalAmt", new LocaleValue(ResManager.LoadKDString("下单金额", "016032000000686", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCancelQty", new LocaleValue(ResManager.LoadKDString("取消数量", "016032000000687", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCancelAmt", new LocaleValue(ResManager.LoadKDString("取消金额", "016032000000688", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSaleQty", new LocaleValue(ResManager.LoadKDString("销售数量", "016032000000689", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSaleAmt", new LocaleValue(ResManager.LoadKDString("销售金额", "016032000000690", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFreeQty", new LocaleValue(ResManager.LoadKDString("招待数量", "016032000000691", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFreeAmt", new LocaleValue(ResManager.LoadKDString("招待金额", "016032000000692", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSchemeDeductedAmt", new LocaleValue(ResManager.LoadKDString("分项优惠金额", "016032000000693", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAbsQty", new LocaleValue(ResManager.LoadKDString("净售数量", "016032000000694", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAbsAmt", new LocaleValue(ResManager.LoadKDString("净售金额", "016032000000695", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // Two commission amounts are reported, one including hospitality items and one
            // excluding them; both are summed in GetSummaryColumnInfo.
            header.AddChild("FFreeCommissionAmt", new LocaleValue(ResManager.LoadKDString("提成金额（含招待）", "016032000001066", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNoFreeCommissionAmt", new LocaleValue(ResManager.LoadKDString("提成金额（不含招待）", "016032000001067", SubSystemType.MFG), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Starts from the base summary fields and adds to them, so any totals the base defines
            // are kept.
            List<SummaryField> list = base.GetSummaryColumnInfo(filter);
            string[] arrlst = { "FFreeCommissionAmt", "FNoFreeCommissionAmt" };
            SummaryField sf = null;
            // Adds a SUM summary for each of the two commission columns, so both are totalled in
            // the report's summary rows.
            foreach (string arr in arrlst)
            {
                sf = new SummaryField(arr, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(sf);
            }
            return list;
        }
    }
}
