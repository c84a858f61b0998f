/*
 * Builds a per-employee dining sales summary as a server-side report plugin on top of SalesRpt.
 * Each member overrides a SalesRpt hook. Together they supply the aggregate select list, the
 * matching GROUP BY clause, the organization key field, decimal precision bindings, the mapping
 * from filter-form fields to query columns, the report titles, the column headers and the extra
 * total columns. The column aliases in QryString are shared by GroupByString, DecimalControlList,
 * GetReportHeaders and GetSummaryColumnInfo, so renaming a column means changing it in each of
 * those places.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Resource;
namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// Summarizes sales per organization, employee, employee department, bill type and precision,
    /// and drills down to the sales detail report.
    /// </summary>
    [Description("员工销售汇总报表—服务端插件")]
    public class EmployeeSalesSummaryRpt : SalesRpt
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // Both drill-down properties are assigned before base.Initialize() runs, so the base
            // initialization already sees the detail report id and its query report type.
            this.ReportProperty.DetailReportId = "DE_DA_SalesDetailRpt";
            this.ReportProperty.DetailReportType = Kingdee.BOS.Core.Report.ReportType.REPORT_QUERY;

            base.Initialize();
        }

        protected override string Caption
        {
            get
            {
                // The caption text comes from the resource key under the FIN subsystem; the
                // Chinese string is the default text for that key.
                return ResManager.LoadKDString("员工销售汇总报表", "016032000000696", SubSystemType.FIN);
            }
        }

        protected override string BillKeyFieldName
        {
            get
            {
                // The key field is the organization column rather than a document id, because rows
                // here are grouped summaries and not single bills.
                return "FOrgID";
            }
        }

        protected override string GroupByString
        {
            get
            {
                // Every column that QryString selects without sum() must appear here, otherwise
                // the database rejects the aggregate query. The constant FGOrder column is the
                // only exception. BILLTYPE and FDecimal are grouped too, so one employee can
                // produce several rows when bill types or precisions differ.
                return "Group by FOrgID,FOrgName,FUserID,FUserNO,FUserName,FUserDeptNo,FUserDeptName,BILLTYPE,FDecimal";//列表只含非计量单位类型字段
            }
        }

        /// <summary>
        /// 动态报表查询SQL
        /// 需要报表组织整理结构单据数据
        /// </summary>
        protected override string QryString
        {
            get
            {
                StringBuilder sbColumns = new StringBuilder();

                // Every row gets the literal 0 in the column named by FGOrder, so that column
                // needs no grouping.
                sbColumns.AppendFormat("0 {0}", FGOrder);
                sbColumns.Append(",FOrgID");
                sbColumns.Append(",FOrgName");
                sbColumns.Append(",FUserID");
                sbColumns.Append(",FUserNO");
                sbColumns.Append(",BILLTYPE");
                sbColumns.Append(",FUserName");
                sbColumns.Append(",FUserDeptNo");
                sbColumns.Append(",FUserDeptName");
                // Each measure is summed per group and aliased back to its own name.
                // GetReportHeaders, DecimalControlList and GetSummaryColumnInfo find the column by
                // that alias.
                sbColumns.Append(",sum(FQty) FQty");                               //数据
                sbColumns.Append(",sum(FTotalAmt) FTotalAmt");                     //数据
                sbColumns.Append(",sum(FCancelQty) FCancelQty");                   //数据
                sbColumns.Append(",sum(FCancelAmt) FCancelAmt");                   //数据
                sbColumns.Append(",sum(FSaleQty) FSaleQty");                       //数据
                sbColumns.Append(",sum(FSaleAmt) FSaleAmt");                       //数据
                sbColumns.Append(",sum(FFreeQty) FFreeQty");                       //数据
                sbColumns.Append(",sum(FFreeAmt) FFreeAmt");                       //数据
                sbColumns.Append(",sum(FAbsQty) FAbsQty");                         //数据
                sbColumns.Append(",sum(FAbsAmt) FAbsAmt");        
                sbColumns.Append(",sum(FFreeCommissionAmt) FFreeCommissionAmt");   //数据
                sbColumns.Append(",sum(FNoFreeCommissionAmt) FNoFreeCommissionAmt");//数据
                sbColumns.Append(",sum(FSchemeDeductedAmt) FSchemeDeductedAmt");    //数据
                // FDecimal is not aggregated and is listed in GroupByString. As a result, each
                // output row carries one precision value that the decimal bindings below can read.
                sbColumns.Append(",FDecimal");                                     //用于比较的精度字段
                return sbColumns.ToString();
            }
        }

        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // The base list is extended rather than replaced, so any precision rules SalesRpt
                // defines stay in force.
                List<DecimalControlField> decimalControlList = base.DecimalControlList;

                DecimalControlField decimalControlField;
                // These 13 names match the 13 summed aliases in QryString; a measure missing here
                // would not be tied to FDecimal.
                List<string> decimalControlFields = new List<string>
                {
                    "FQty",//下单数量
                    "FTotalAmt",//下单金额
                    "FCancelQty",//取消数量
                    "FCancelAmt",//取消金额
                    "FSaleQty",//销售数量
                    "FSaleAmt",//销售金额
                    "FFreeQty",//招待数量
                    "FFreeAmt",//招待金额
                    "FAbsQty",//净售数量
                    "FAbsAmt",//净售金额
                    "FFreeCommissionAmt",//提成金额（含招待）
                    "FNoFreeCommissionAmt",//提成金额（不含招待）
                    "FSchemeDeductedAmt"//分项优惠金额
                };

                // Each measure is bound to the FDecimal value on its own row. A row whose FDecimal
                // is 2 formats all 13 amounts and quantities with that precision.
                foreach (string _field in decimalControlFields)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = _field;
                    decimalControlField.DecimalControlFieldName = "FDecimal";

                    decimalControlList.Add(decimalControlField);
                }

                return decimalControlList;
            }
        }

        /// <summary>
        /// 过滤条件业务解析
        /// 注意：SQL语句中查询字段和过滤字段，可以不一致
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string GetFilterString(IRptParams filter)
        {          
            //Sql语句所对应的字段
            List<string> queryFields = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FBeginPeriodId,Number", "FEndPeriodId,Number",
                "FBeginUserDeptId,Number", "FEndUserDeptId,Number", "FBeginUserId,FNumber", "FEndUserId,FNumber",
                "FBeginFloorId,Number", "FEndFloorId,Number",
                "FBeginRoomId,Number", "FEndRoomId,Number",
                "FBeginFoodDeptId,Number", "FEndFoodDeptId,Number",
                "FBeginFoodKindId,Number", "FEndFoodKindId,Number",
                "FBeginFoodGroupId,Number", "FEndFoodGroupId,Number",
                "FBeginFoodId,Number", "FEndFoodId,Number"};
            //参照动态表单中的过滤字段
            List<string> filterFields = new List<string>() { "FOrgId", "FShopDay", "FShopDay", "FTimePeriodNO", "FTimePeriodNO",
                "FUserDeptNO", "FUserDeptNO", "FUSERNO", "FUSERNO",
                "FFloorNO", "FFloorNO",
                "FRoomNO", "FRoomNO",
                "FKindDeptNO", "FKindDeptNO",
                "FFoodKindNO", "FFoodKindNO", 
                "FFoodSubKindNo", "FFoodSubKindNo",
                "FOODNO", "FOODNO"};

            // queryFields, filterFields and queryFiledTypes are parallel lists of 21 entries each,
            // and index i of each list describes one condition. For example, index 1 maps
            // FBeginDate to FShopDay as a BeginDate, and index 2 maps FEndDate to the same
            // FShopDay column as an EndDate. Together these two entries form the lower and upper
            // bound of one date range. Adding a condition means appending to all three lists at
            // the same position. The user range reads its code from FNumber, while the other
            // ranges read Number.
            List<FieldType> queryFiledTypes = new List<FieldType>()
            {
                FieldType.List, 
                FieldType.BeginDate, FieldType.EndDate, 
                FieldType.Begin,FieldType.End,
                FieldType.Begin, FieldType.End, 
                FieldType.Begin,FieldType.End, 
                FieldType.Begin,FieldType.End, 
                FieldType.Begin, FieldType.End,
                FieldType.Begin, FieldType.End,
                FieldType.Begin, FieldType.End,
                FieldType.Begin,FieldType.End,
                FieldType.Begin, FieldType.End};

            // The three parallel lists are passed to the base overload together with the true
            // flag, and its result becomes the WHERE text.
            return this.GetFilterString(filter, queryFields, filterFields, queryFiledTypes, true);
        }

        protected override void GetPayWayStyle(IRptParams filter)
        {
            // PayWayType is read from this report's own FMulBillType only when there is no parent
            // report filter. Otherwise the property keeps whatever value it already holds.
            FilterParameter sysfilter = filter.GetParentReportFilter();

            if (sysfilter == null)
            {
                this.PayWayType = filter.FilterParameter.CustomFilter["FMulBillType"].ToString();
            }
        }


        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dynamicObj = filter.FilterParameter.CustomFilter;
            object oValue = dynamicObj["FOrgId"];

            // With no organization chosen, the base class titles are returned unchanged.
            if (oValue == null || string.IsNullOrWhiteSpace(oValue.ToString()))
            {
                return base.GetReportTitles(filter);
            }

            // The second organization test goes through GetDataByKey rather than the raw value. If
            // that returns an empty string, an empty ReportTitles is returned and there is no
            // fallback to the base titles.
            ReportTitles reportTitle = new ReportTitles();
            //加载报表标题
            if (this.GetDataByKey(dynamicObj, "FOrgId").Length > 0)
            {
                //分析期间
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynamicObj, "FBeginDate")))
                {
                    // A date title is added only when its value is non-blank. ToShortDateString
                    // formats the date with the current thread culture.
                    reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dynamicObj, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynamicObj, "FEndDate")))
                {
                    reportTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dynamicObj, "FEndDate")).ToShortDateString());
                }
               
                //业务键使用编码名称值
                reportTitle.AddTitle("FUserRange", this.GetObjRange(dynamicObj, "FBeginUserId", "FEndUserId", "FNumber", "Name"));
                // Each range title reads the begin and end base-data objects with a code property
                // and Name. The code property names (Number, or FNumber for users) match those
                // used in GetFilterString.
                reportTitle.AddTitle("FPeriodRange", this.GetObjRange(dynamicObj, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
                reportTitle.AddTitle("FRoomRange", this.GetObjRange(dynamicObj, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                reportTitle.AddTitle("FFoodGrpRange", this.GetObjRange(dynamicObj, "FBeginFoodGroupId", "FEndFoodGroupId", "Number", "Name"));
                reportTitle.AddTitle("FFoodDeptRange", this.GetObjRange(dynamicObj, "FBeginFoodDeptId", "FEndFoodDeptId", "Number", "Name"));
                reportTitle.AddTitle("FFoodRange", this.GetObjRange(dynamicObj, "FBeginFoodId", "FEndFoodId", "Number", "Name"));
                reportTitle.AddTitle("FUserDeptRange", this.GetObjRange(dynamicObj, "FBeginUserDeptId", "FEndUserDeptId", "Number", "Name"));
                reportTitle.AddTitle("FFloorRange", this.GetObjRange(dynamicObj, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                reportTitle.AddTitle("FFoodKindRange", this.GetObjRange(dynamicObj, "FBeginFoodKindId", "FEndFoodKindId", "Number", "Name"));
            }

            return reportTitle;
        }

        /// <summary>
        /// 表头列设置
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            var columnInfo = filter.FilterParameter.ColumnInfo;

            // Headers are added in display order. Text columns use Sqlvarchar and measures use
            // SqlDecimal. FOrgID, FUserID, BILLTYPE and FDecimal are selected but get no header
            // column here.
            header.AddChild("FOrgName",
                new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("组织", "016032000000623",
                SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FUserNO", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("员工编码", "016032000000675"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FUserName", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("员工名称", "016032000000676"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FUserDeptNo", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("部门编码", "016032000000677"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FUserDeptName", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("部门名称", "016032000000678"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            // Each header key must equal a QryString alias, or the column has no data to show.
            header.AddChild("FQty", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单数量", "016032000000685"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTotalAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单金额", "016032000000686"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCancelQty", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消数量", "016032000000687"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCancelAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消金额", "016032000000688"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSaleQty", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("销售数量", "016032000000689"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSaleAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("销售金额", "016032000000690"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFreeQty", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("招待数量", "016032000000691"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFreeAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("招待金额", "016032000000692"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // FSchemeDeductedAmt is placed between the free and net columns in the header,
            // although QryString selects it last.
            header.AddChild("FSchemeDeductedAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("分项优惠金额", "016032000000693"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAbsQty", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("净售数量", "016032000000694"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAbsAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("净售金额", "016032000000695"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFreeCommissionAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("提成金额（含招待）", "016032000001066"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNoFreeCommissionAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("提成金额（不含招待）", "016032000001067"
                , SubSystemType.FIN, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }

        /// <summary>
        /// 合计栏目设置
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The list returned by the base class is extended, so any totals it already defines
            // are kept, and the two commission columns are appended.
            List<SummaryField> SummaryList = base.GetSummaryColumnInfo(filter);

            string[] _sumFields =
                {
                    "FFreeCommissionAmt",// "提成金额（含招待）"
                    "FNoFreeCommissionAmt"//"提成金额（不含招待）"
                };

            SummaryField summaryField;
            foreach (var _field in _sumFields)
            {
                // Each commission column gets a SUM total over all report rows.
                summaryField = new SummaryField(_field, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                SummaryList.Add(summaryField);
            }

            return SummaryList;
        }
    }
}
