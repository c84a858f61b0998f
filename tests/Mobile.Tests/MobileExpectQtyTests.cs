using System;
using System.IO;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Web.API.MobileApiFactory;
using IxbeNo.DE.Mobile.Web.API.MobileApiInterface;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mobile.Tests
{
    /// <summary>
    /// 096's GetExpectQty action (100's GetExpectQtyService on the expected quantity query), its helper made by
    /// ApiServiceFactory as the business handler makes it, on a database of its own (100's sql/expect_qty.sql).
    /// </summary>
    public class MobileExpectQtyTests : IDisposable
    {
        private readonly Context ctx = new Context { DBId = "ixbeno_expqty_" + Guid.NewGuid().ToString("N").Substring(0, 12) };

        public MobileExpectQtyTests()
        {
            DBUtils.Execute(new Context(), "CREATE DATABASE " + ctx.DBId);
            DBUtils.Execute(ctx, File.ReadAllText("sql/expect_qty.sql"));
        }

        public void Dispose()
        {
            DBUtils.Execute(new Context(), "DROP DATABASE IF EXISTS " + ctx.DBId);
        }

        private JObject Run(string posData)
        {
            IApiServiceExecute helper = ApiServiceFactory.CreateInstance<IApiServiceExecute>("IxbeNo.DE.Mobile.Web.API.Helper.GetExpectQty", "IxbeNo.DE.Mobile.Web.API");
            return JObject.Parse(KDObjectConverter.SerializeObject(helper.Execute("", posData, ctx, null)));
        }

        [Fact]
        public void GetExpectQtyAnswersEachLinesStockWithItsAuxPropertyCombination()
        {
            JObject answer = Run(@"[{""Row"":1,""StockOrgId"":1,""MaterialId"":4001,""AuxProp"":{""F100001"":""GREEN""}},
                {""Row"":2,""StockOrgId"":1,""MaterialId"":4001,""StockId"":12,""AuxProp"":{""F100001"":""BLUE""}}]");

            Assert.Equal(0, (int)answer["code"]);
            // all of organisation 1's warehouses, then warehouse 12; an unsaved combination gives 80000
            Assert.Equal(15.5m, (decimal)answer["data"][0]["ExpectQty"]);
            Assert.Equal(100502, (long)answer["data"][0]["AuxPropId"]);
            Assert.Equal(3.5m, (decimal)answer["data"][1]["ExpectQty"]);
            Assert.Equal(80000, (long)answer["data"][1]["AuxPropId"]);

            // posData that is no list of lines: the service's own error answer
            JObject bad = Run(@"{""Row"":1}");
            Assert.Equal(999, (int)bad["code"]);
            Assert.StartsWith("服务端处理异常:", (string)bad["msg"]);
        }
    }
}
