/*
 * Exercises the shared report base's helpers that turn a filter record into SQL conditions and
 * title strings, and the lookup of month-split tables. Filter builds a RptParams whose custom
 * filter holds the given pairs, BaseData makes a record with Number and Name, and V shortens the
 * pairs. The condition test passes parallel lists of filter keys, columns and field types, which
 * must line up by index.
 */
using System.Collections.Generic;
using IxbeNo.DE.App.BusiAnalysis.Report;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Xunit;

namespace BusiAnalysisReport.Tests
{
    /// <summary>How the reports turn their filter into conditions and titles (046's SysReportBaseServiceExt).</summary>
    public class FilterRuleTests
    {
        /// <summary>
        /// Gives a base data value the Number and Name properties that the title and range helpers
        /// below read.
        /// </summary>
        private static DynamicObject BaseData(string number, string name)
        {
            var o = new DynamicObject(new DynamicObjectType("BaseData"));
            o["Number"] = number;
            o["Name"] = name;
            return o;
        }

        private static RptParams Filter(params KeyValuePair<string, object>[] values)
        {
            var filter = new RptParams();
            filter.FilterParameter.CustomFilter = new DynamicObject(new DynamicObjectType("Filter"));
            // Values may be null, empty strings or collections, so the tests can check how the
            // helpers handle blanks and multi-selections.
            foreach (var kv in values) filter.FilterParameter.CustomFilter[kv.Key] = kv.Value;
            return filter;
        }

        private static KeyValuePair<string, object> V(string key, object value)
        {
            return new KeyValuePair<string, object>(key, value);
        }

        [Fact]
        public void FilterFieldsBecomeConditionsByTheirType()
        {
            var rpt = new CashierSummaryRpt_New();
            RptParams filter = Filter(V("FOrgId", "100001,100002"), V("FBeginDate", "2024-03-01"), V("FEndDate", "2024-03-31"),
                V("FActionTimeTimeFrom", "2024-03-01 08:30:00"), V("FBeginFloorId", BaseData("F1", "一楼")), V("FInvState", ""),
                V("FDept", "D01,D'02"), V("FUser", "O'Brien"));

            // The three lists pair up by position, such as FOrgId with FShopID as BaseData.
            // "FBeginFloorId,Number" reads the Number of the stored base data record.
            string where = rpt.GetFilterString(filter,
                new List<string> { "FOrgId", "FBeginDate", "FEndDate", "FActionTimeTimeFrom", "FBeginFloorId,Number", "FInvState", "FDept", "FUser" },
                new List<string> { "FShopID", "FShopDay", "FShopDay", "FActionTime", "FFloorNo", "FInvState", "FFoodDeptNo", "FUserName" },
                new List<FieldType> { FieldType.BaseData, FieldType.StartDate, FieldType.DateTo, FieldType.TimeFrom, FieldType.BaseDataNumberFrom, FieldType.FTComboBox, FieldType.Number, FieldType.String },
                true);

            // Traced: the organisation ids become an IN list, and the end date is compared with <
            // on the following day. The time-from value keeps only its time part. The empty combo
            // box adds nothing. Number splits on commas and quotes each part, and single quotes
            // are doubled in both the Number and String cases.
            Assert.Equal(" FShopID IN (100001,100002) AND FShopDay >= '2024-03-01' AND FShopDay < '2024-04-01' AND FActionTime >= '08:30:00'"
                + " AND FFloorNo >= 'F1' AND FFoodDeptNo IN ('D01','D''02') AND FUserName = 'O''Brien' ", where);
            // An empty value with EmunRange yields no condition, so the result is the bare " 1=1
            // ".
            Assert.Equal(" 1=1 ", rpt.GetFilterString(filter, new List<string> { "FInvState" }, new List<string> { "FInvState" }, new List<FieldType> { FieldType.EmunRange }, true));
        }

        [Fact]
        public void TitlesNameTheChosenBaseDataOrAll()
        {
            var rpt = new CashierSummaryRpt_New();
            var floors = new DynamicObjectCollection(new DynamicObjectType("Floors"));
            foreach (var floor in new[] { BaseData("F1", "一楼"), BaseData("F2", "二楼") })
            {
                var row = new DynamicObject(new DynamicObjectType("FloorRow"));
                row["FBeginFloorId"] = floor;
                floors.Add(row);
            }
            RptParams filter = Filter(V("FBeginFloorId", floors), V("FBeginRoomId", new DynamicObjectCollection(new DynamicObjectType("Rooms"))),
                V("FBeginPeriodId", BaseData("P1", "午市")), V("FEndPeriodId", null), V("FBeginBillId", ""), V("FEndBillId", "00042"));
            DynamicObject custom = filter.FilterParameter.CustomFilter;

            // Names of the rows in a collection are joined with ';', and an empty collection
            // titles as '全部'.
            Assert.Equal("一楼;二楼", rpt.GetMulFilterString(filter, "FBeginFloorId"));
            Assert.Equal("全部", rpt.GetMulFilterString(filter, "FBeginRoomId"));
            // GetObjRange prints the begin record's Number and Name and leaves a null end blank.
            // GetRange joins two text ends with '--', so an empty begin leaves "--00042".
            Assert.Equal("P1 午市 -", rpt.GetObjRange(custom, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
            Assert.Equal("--00042", rpt.GetRange(custom, "FBeginBillId", "FEndBillId"));
            // Each row's number is quoted and joined with commas, ready for an IN list.
            Assert.Equal("'F1','F2'", rpt.GetNumberByKey(custom, "FBeginFloorId", "number"));
        }

        [Fact]
        public void SplitBillTablesOfTheRangesMonthsAreReadWithTheTable()
        {
            var host = ReportJobTests.NewHost();
            Context ctx = host.Context;
            // The tables are dropped first so reruns start clean. The month-suffixed table is the
            // only split table that exists.
            DBUtils.Execute(ctx, "DROP TABLE IF EXISTS POS_BillSplitTest, POS_BillSplitTest_202403");
            DBUtils.Execute(ctx, "CREATE TABLE POS_BillSplitTest (BILLID INT)");
            DBUtils.Execute(ctx, "CREATE TABLE POS_BillSplitTest_202403 (BILLID INT)");

            // A range reaching the suffixed table's month unions that table with the base table. A
            // range that matches no existing suffixed table returns the base table name alone.
            Assert.Equal("(SELECT * FROM POS_BillSplitTest UNION ALL SELECT * FROM POS_BillSplitTest_202403)",
                SysReportBaseServiceExt.GetSplitTableSQL(ctx, "POS_BillSplitTest", "2024-02-15", "2024-03-10"));
            Assert.Equal("POS_BillSplitTest", SysReportBaseServiceExt.GetSplitTableSQL(ctx, "POS_BillSplitTest", "2024-04-01", "2024-05-31"));
        }
    }
}
