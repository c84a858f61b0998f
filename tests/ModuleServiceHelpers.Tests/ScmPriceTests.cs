using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.SCM.App.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// 100's PriceService (the mobile web API's prices): the dispatch price of a shop's material through 108's
    /// price helper and 045's map (014's PriceService), on 033's ask-goods data (database ixbeno_price_test).
    /// </summary>
    public class ScmPriceTests
    {
        private static Context Ctx()
        {
            var ctx = new Context { DBId = "ixbeno_price_test", UserId = 100001 };
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            foreach (string f in new[] { "ask_goods.sql", "delivery_price.sql" }) DBUtils.Execute(ctx, File.ReadAllText("sql/" + f));
            return ctx;
        }

        private static string DeliveryPrice(Context ctx, string date)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-CA");
            try
            {
                return new PriceService().GetDeliveryPrice("{\"OrgId\":1,\"DeliveryOrgId\":2,\"Date\":\"" + date + "\",\"Materials\":[{\"MaterialId\":3001,\"MasterId\":3001,\"LotNumber\":\"\"}]}", ctx).ToString();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AShopsDispatchPriceListIsFoundThroughThePriceHelper()
        {
            var ctx = Ctx();

            // Out of price list 501's dates: no list, no price.
            Assert.Contains("\"FPrice\":0", DeliveryPrice(ctx, "2025-03-15"));
            // In them: the list is read, then its lot-related materials query (T-SQL table function) stops on MariaDB.
            var stop = Assert.Throws<MySqlException>(() => DeliveryPrice(ctx, "2024-03-15"));
            Assert.Contains("fn_StrSplit", stop.Message);
        }

        [Fact]
        public void AMaterialWithoutAPriceReportsItsOwnMasterId()
        {
            var ctx = Ctx();

            // Out of price list 501's dates neither material gets a price row.
            string prices = new PriceService().GetDeliveryPrice("{\"OrgId\":1,\"DeliveryOrgId\":2,\"Date\":\"2025-03-15\",\"Materials\":[{\"MaterialId\":3001,\"MasterId\":3001,\"LotNumber\":\"\"},{\"MaterialId\":3002,\"MasterId\":3002,\"LotNumber\":\"\"}]}", ctx).ToString();

            Assert.Contains("\"FMasterId\":3002", prices);
        }
    }
}
