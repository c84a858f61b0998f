using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.DE.Dining.Business.PlugIn.Forecast;
using Xunit;

namespace Dining.Tests
{
    /// <summary>058's custom usage list: the filter it adds to the list of the bills' headers, run on
    /// the bills a shop uses.</summary>
    public class CustomWYUsageListTests
    {
        [Fact]
        public void ABillForAllStoresShowsToTheShopUsingIt()
        {
            var host = TestHost.New("custwy_usage.sql");
            var e = new FilterArgs { FilterString = string.Empty, SelectedEntities = new List<FilterEntity> { new FilterEntity { Key = "FBillHead", Selected = true } } };
            new CustomWYUsageList().PrepareFilterParameter(e);

            var shown = DBUtils.ExecuteDynamicObject(host.Context, "SELECT t0.FID FROM T_SCMS_CustWYUsage t0 WHERE " + e.FilterString + " ORDER BY t0.FID");
            Assert.Equal(new[] { 1L, 3L }, shown.Select(r => Convert.ToInt64(r["FID"])).ToArray());
        }
    }
}
