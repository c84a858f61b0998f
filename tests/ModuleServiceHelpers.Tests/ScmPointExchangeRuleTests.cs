/*
 * Checks that, when two point exchange rules cover the same organisation and department, the
 * service takes its points from the rule whose dates include today rather than the one starting
 * later. The test builds its own three rule tables, calls the service with a JSON array of one
 * organisation and department, and searches the returned text.
 */
using System.Globalization;
using System.Threading;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.SCM.App.Core;
using Xunit;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// 100's PointExchangeRuleService (the mobile web API's point exchange rule of a store), on rule tables of
    /// its own (database ixbeno_poirule_test).
    /// </summary>
    public class ScmPointExchangeRuleTests
    {
        [Fact]
        public void AnOlderRuleInForceIsFoundBesideANewerOneNotYetInForce()
        {
            var ctx = new Context { DBId = "ixbeno_poirule_test", UserId = 100001 };
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            // The dates are relative to CURDATE, so rule 1 always spans today (10 days back to 10
            // days ahead) and rule 2 always starts 20 days out. Dropping the tables first leaves
            // only these rows.
            DBUtils.Execute(ctx, @"DROP TABLE IF EXISTS T_SCMS_POIEXCRULE, T_SCMS_POIEXCRULEREG, T_SCMS_POIEXCRULED;
CREATE TABLE T_SCMS_POIEXCRULE (FID BIGINT NOT NULL PRIMARY KEY, FBEGINDATE DATETIME, FENDDATE DATETIME);
CREATE TABLE T_SCMS_POIEXCRULEREG (FENTRYID BIGINT NOT NULL PRIMARY KEY, FID BIGINT, FENTITYORGID BIGINT, FENTITYDEPTID BIGINT);
CREATE TABLE T_SCMS_POIEXCRULED (FENTRYID BIGINT NOT NULL PRIMARY KEY, FID BIGINT, FUSEPOINT INT, FEXCHANGEAMOUNT DECIMAL(23,10));
INSERT INTO T_SCMS_POIEXCRULE VALUES (1, CURDATE() - INTERVAL 10 DAY, CURDATE() + INTERVAL 10 DAY), (2, CURDATE() + INTERVAL 20 DAY, CURDATE() + INTERVAL 40 DAY);
INSERT INTO T_SCMS_POIEXCRULEREG VALUES (11, 1, 1, 2), (21, 2, 1, 2);
INSERT INTO T_SCMS_POIEXCRULED VALUES (12, 1, 100, 1), (22, 2, 50, 1);");

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Pins the thread culture for the call so culture-dependent formatting in the service
            // is the same on every machine. The finally block restores it for other tests.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-CA");
            try
            {
                string rule = new PointExchangeRuleService().ExecuteService("[{\"FOrgId\":1,\"FDeptId\":2}]", ctx).ToString();

                // Rule 1 uses 100 points and rule 2 uses 50, so 100 shows the rule in force was
                // picked.
                Assert.Contains("\"FPoint\":100", rule);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
