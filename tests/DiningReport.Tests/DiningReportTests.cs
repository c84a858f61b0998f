/*
 * Runs the dining report services against a MariaDB database seeded from a SQL file and checks
 * what they produce. The business status tests pass a filter for one shop and a date range and let
 * the report build until its SQL Server-only SELECT ... INTO fails. They then read the header
 * titles, which hold the summed figures and shares. The stock report test shows the same failure
 * when the context claims SQL Server, and the last test calls the filter string builder directly
 * with lists of keys, columns and field kinds.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using IxbeNo.DE.App.Dining.Report;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Xunit;

namespace DiningReport.Tests
{
    /// <summary>017's report services: the business status report on the data its setup makes, and the
    /// filter conditions the reports build (046's SysReportBaseServiceExt).</summary>
    public class DiningReportTests
    {
        /// <summary>
        /// Assembly-qualified type name that BosHost.Host.Create resolves to the business status
        /// report.
        /// </summary>
        private const string BusinessStatus = "IxbeNo.DE.App.Dining.Report.BusinessStatusReport_New, IxbeNo.DE.App.Dining.Report";

        internal static BosHost.Host NewHost()
        {
            Context ctx = BosHost.Host.ContextFromSettings();
            // The database is created through a bare Context before the one from settings uses it,
            // and IF NOT EXISTS lets every test call this again.
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            var host = new BosHost.Host(ctx);
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "business_status.sql"));
            // The schema is split at every semicolon, so no statement in it may hold a semicolon
            // inside a literal.
            foreach (string stmt in schema.Split(';'))
            {
                // Lines starting with -- are dropped, which turns a chunk holding only comments
                // into blank text that the next line skips.
                string sql = string.Join("\n", stmt.Split('\n').Where(l => !l.TrimStart().StartsWith("--")));
                if (sql.Trim().Length > 0) DBUtils.Execute(ctx, sql);
            }
            return host;
        }

        private static DynamicObject Shop(long id, string number, string name)
        {
            var shop = new DynamicObject(new DynamicObjectType("ORG_Organizations"));
            shop["Id"] = id;
            shop["Number"] = number;
            shop["Name"] = name;
            return shop;
        }

        /// <summary>The filter as the filter form hands it: a row per chosen shop, the dates as dates.</summary>
        private static RptParams Filter(string shopKey, DateTime start, string startKey, DateTime end, params DynamicObject[] shops)
        {
            var custom = new DynamicObject(new DynamicObjectType("Filter"));
            // shopKey names the collection and the key each row holds its shop under, and with _Id
            // appended it names the key of the shop's id.
            var rows = new DynamicObjectCollection(new DynamicObjectType(shopKey));
            foreach (DynamicObject shop in shops)
            {
                var row = new DynamicObject(rows.DynamicCollectionItemPropertyType);
                row[shopKey] = shop;
                row[shopKey + "_Id"] = shop["Id"];
                rows.Add(row);
            }
            custom[shopKey] = rows;
            custom[startKey] = start;
            // The end date always goes under FEndDate, whatever the start key; the filter string
            // test copies it to EndDate itself.
            custom["FEndDate"] = end;
            var filter = new RptParams();
            filter.FilterParameter.CustomFilter = custom;
            return filter;
        }

        private static Dictionary<string, string> BuildThenTitles(BosHost.Host host, RptParams filter)
        {
            var report = (SysReportBaseService)BosHost.Host.Create(BusinessStatus);
            report.Context = host.Context;
            report.Initialize();
            try
            {
                // The header figures are summed on MariaDB; the payment method table is made with
                // SELECT ... INTO, which only SQL Server knows.
                var stop = Assert.ThrowsAny<DbException>(() => report.BuilderReportSqlAndTempTable(filter, report.GetTableName()));
                // The message has to mention into, so any other database error fails the test
                // instead of passing as the expected stop.
                Assert.Contains("into", stop.Message, StringComparison.OrdinalIgnoreCase);
                // ToDictionary throws on a repeated title key, so each key must appear once.
                return report.GetReportTitles(filter).ToDictionary(t => t.TitleKey, t => t.TitleValue);
            }
            finally
            {
                // The session table is dropped whether or not the build fails as expected.
                DBUtils.DropSessionTemplateTable(host.Context, report.GetTableName());
            }
        }

        private static decimal Percent(string text)
        {
            // Shares come as text with a trailing percent sign; without it the test fails before
            // parsing.
            Assert.EndsWith("%", text);
            return decimal.Parse(text.TrimEnd('%'));
        }

        [Fact]
        public void BusinessStatusSumsTheChosenShopsDaysAndStopsAtItsSelectInto()
        {
            var host = NewHost();

            var titles = BuildThenTitles(host, Filter("FOrgId", new DateTime(2024, 3, 1), "FStartDate", new DateTime(2024, 3, 2), Shop(101, "S101", "Riverside")));

            Assert.Equal("Riverside", titles["FOrgId"]);
            Assert.Equal("S101", titles["FORGNUMBER"]);
            Assert.Equal("2024-03-01-2024-03-02", titles["FDate"]);
            Assert.Equal(1000m, decimal.Parse(titles["FTurnover"]));
            Assert.Equal("5", titles["FDealCount"]);
            // 1000 over 5 deals gives 200 per deal; 62.5 per person means 16 people across the two
            // days (1000 / 62.5).
            Assert.Equal(200m, decimal.Parse(titles["FAverageDealAmount"]));
            Assert.Equal(62.5m, decimal.Parse(titles["FPeopleAverageAmount"]));
            // Breakfast and lunch are their own shares; supper is what is left of 100.
            Assert.Equal(25m, Percent(titles["FBreakfastRate"]));
            Assert.Equal(40m, Percent(titles["FLunchRate"]));
            // 35 = 100 - 25 - 40.
            Assert.Equal(35m, Percent(titles["FSupperRate"]));
            Assert.Equal(10m, Percent(titles["FTakeOutRate"]));
            Assert.Equal(90m, Percent(titles["FEatInRate"]));
        }

        [Fact]
        public void BusinessStatusWithoutTakingsHasZeroAveragesAndNoShares()
        {
            var host = NewHost();

            var titles = BuildThenTitles(host, Filter("FOrgId", new DateTime(2024, 4, 1), "FStartDate", new DateTime(2024, 4, 30), Shop(102, "S102", "Station")));

            Assert.Equal(0m, decimal.Parse(titles["FTurnover"]));
            // With no turnover the averages come back as 0.
            Assert.Equal(0m, decimal.Parse(titles["FAverageDealAmount"]));
            Assert.Equal(0m, decimal.Parse(titles["FPeopleAverageAmount"]));
            // With nothing to share out, the rate titles hold null, so Percent can't be used on
            // them.
            Assert.Null(titles["FBreakfastRate"]);
            Assert.Null(titles["FEatInRate"]);
        }

        [Fact]
        public void BusinessStatusGivesAllSupperAndEatInTakingsTheirWholeShare()
        {
            var host = NewHost();

            var titles = BuildThenTitles(host, Filter("FOrgId", new DateTime(2024, 3, 1), "FStartDate", new DateTime(2024, 3, 2), Shop(102, "S102", "Station")));

            // Shop 102's one day in the range is all supper and all eat-in.
            Assert.Equal(0m, Percent(titles["FBreakfastRate"]));
            Assert.Equal(100m, Percent(titles["FSupperRate"]));
            Assert.Equal(100m, Percent(titles["FEatInRate"]));
        }

        [Fact]
        public void BusinessStatusShowsTheReturnAmountOfTheChosenDays()
        {
            var host = NewHost();
            // Every shop-day row of shop 101 gets one return of 30, so the sums show how many of
            // those rows fall in the range.
            DBUtils.Execute(host.Context, "UPDATE POS_BILL_SHOPDAY SET FReturnCount = 1, FReturnAmount = 30 WHERE FShopID = 101");

            var titles = BuildThenTitles(host, Filter("FOrgId", new DateTime(2024, 3, 1), "FStartDate", new DateTime(2024, 3, 2), Shop(101, "S101", "Riverside")));

            // Two of shop 101's three days are in the range.
            Assert.Equal("2", titles["FReturnCount"]);
            // Two days of 30 each: 2 × 30 = 60.
            Assert.Equal(60m, decimal.Parse(titles["FReturnAmount"]));
        }

        [Fact]
        public void ShopStockOnSqlServerBuildsItsTableWithSelectInto()
        {
            var host = NewHost();
            // Only the context's database type changes; the statements still run on MariaDB.
            host.Context.DatabaseType = DatabaseType.MS_SQL_Server;
            var report = (SysReportBaseService)BosHost.Host.Create("IxbeNo.DE.App.Dining.Report.Invent.TALNOVEL_InventRpt, IxbeNo.DE.App.Dining.Report");
            report.Context = host.Context;
            report.Initialize();
            var filter = new RptParams();
            filter.FilterParameter.CustomFilter = new DynamicObject(new DynamicObjectType("Filter"));

            // The table is made with SELECT ... INTO, which only SQL Server knows: MariaDB takes
            // the table for a variable.
            var stop = Assert.ThrowsAny<DbException>(() => report.BuilderReportSqlAndTempTable(filter, report.GetTableName()));
            Assert.Equal("Undeclared variable: " + report.GetTableName(), stop.Message);
        }

        [Fact]
        public void ReportFilterTakesTheChosenShopsBaseDataNumbersTheWholeEndDayAndQuotedText()
        {
            // The lists POSLogRpt hands GetFilterString: filter keys, report columns, kinds.
            var keys = new List<string> { "OrgId", "BeginOperatorID,FNumber", "EndOperatorID,FNumber", "LogType_ID", "BeginDate", "EndDate", "LogText", "HostName", "HostIP" };
            var fields = new List<string> { "FOrgId", "FUSERNO", "FUSERNO", "FLogTypeId", "FLogTime", "FLogTime", "FLogText", "FHostName", "FHostIP" };
            var kinds = new List<FieldType> { FieldType.Enum, FieldType.BaseBegin, FieldType.BaseEnd, FieldType.Enum, FieldType.DateBegin, FieldType.DateEnd, FieldType.Text, FieldType.Text, FieldType.Text };
            RptParams filter = Filter("OrgId", new DateTime(2024, 3, 1), "BeginDate", new DateTime(2024, 3, 2), Shop(101, "S101", "Riverside"), Shop(102, "S102", "Station"));
            DynamicObject custom = filter.FilterParameter.CustomFilter;
            custom["EndDate"] = custom["FEndDate"];
            var user = new DynamicObject(new DynamicObjectType("SEC_User"));
            user["FNumber"] = "U01";
            custom["BeginOperatorID"] = user;
            // A null end operator adds no upper bound, and LogType_ID and HostIP, never set, add
            // nothing.
            custom["EndOperatorID"] = null;
            custom["LogText"] = "void's";
            // A host name of only a space counts as empty and is left out.
            custom["HostName"] = " ";
            var report = (SysReportBaseService)BosHost.Host.Create("IxbeNo.DE.App.Dining.Report.POSLogRpt, IxbeNo.DE.App.Dining.Report");

            string where = report.GetFilterString(filter, keys, fields, kinds, true);

            // The shop rows' ids become an IN list, and the begin operator's number and the start
            // date become lower bounds. The end date 2024-03-02 becomes an exclusive bound on
            // 2024-03-03, so that whole day counts. The log text becomes a LIKE pattern with its
            // apostrophe doubled.
            Assert.Equal(" FOrgId IN (101,102) AND FUSERNO >= 'U01' AND FLogTime >= '2024-03-01' AND FLogTime < '2024-03-03' AND FLogText LIKE '%void''s%' ", where);
            // The two-string overload builds only the shop IN list from the same rows, with the
            // same padding spaces.
            Assert.Equal(" FOrgId IN (101,102) ", report.GetFilterString(filter, "OrgId", "FOrgId"));
        }
    }
}
