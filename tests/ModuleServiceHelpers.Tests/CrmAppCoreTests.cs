using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.CRM.ServiceHelper;
using Xunit;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// A plug-in's card number check through 051's helper: 049's map names
    /// IxbeNo.DE.CRM.App.Core.CommonService (047), whose SQL runs on MariaDB against the cards made here.
    /// </summary>
    public class CrmAppCoreTests
    {
        [Fact]
        public void CardNumberCheckReachesTheCrmServiceAndItsTable()
        {
            var ctx = new Context { DBId = "ixbeno_crmcore_test", UserId = 100001 };
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            DBUtils.Execute(ctx, File.ReadAllText("sql/guestcard_tables.sql"));
            DBUtils.Execute(ctx, "REPLACE INTO T_CRM_GUESTCARD (FID, FNUMBER) VALUES (100001, '8800001')");

            Assert.True(CommonServiceHelper.CheckCardNo(ctx, "8800001", 0));
            Assert.False(CommonServiceHelper.CheckCardNo(ctx, "8800001", 100001));
        }
    }

    /// <summary>
    /// Every entry of every ServiceFactory map names a class that loads and implements its contract.
    /// Entries whose assembly no part has built yet (no PART/bin/Debug/ASSEMBLY.dll) are passed over,
    /// and so are the entries of 045's map whose class no part holds and no helper call reaches
    /// (they stay as they are) or whose file is left out of the build (README).
    /// </summary>
    public class ServiceFactoryMapTests
    {
        private static readonly string[] NamedButNeverCalled =
        {
            "StockInvService", "StockInitService", "StockCloseService", "StockLockService", "QuickReceiveService", "StockCountService",
            "OverOrgSettleService", "LotService", "SaleService", "StockCheckService", "SettleListService", "StockBillDataService",
            "RegisterWorkstationService",
        };

        /// <summary>Mapped classes of other parts whose files are left out of the build, or that no helper
        /// calls, or that are called but not written (README).</summary>
        private static readonly string[] LeftOut =
        {
            "IxbeNo.DE.SCM.App.Core.StockCountService", "IxbeNo.DE.SCM.App.Core.SPMatCustService",
            "IxbeNo.DE.TALNOVEL.App.Core.BusinessSettingService",
        };

        [Fact]
        public void EveryBuiltEntryOfEveryMapLoadsAndImplementsItsContract()
        {
            Action[] registers =
            {
                IxbeNo.DE.Contracts.ServiceFactory.RegisterService, IxbeNo.DE.CRM.Contracts.ServiceFactory.RegisterService,
                IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.RegisterService, IxbeNo.DE.SCM.Contracts.ServiceFactory.RegisterService,
                IxbeNo.DE.FIN.HS.Contracts.ServiceFactory.RegisterService, IxbeNo.DE.FIN.Contracts.ServiceFactory.RegisterService,
                IxbeNo.DE.Mobile.Contracts.ServiceFactory.RegisterService, IxbeNo.DE.CentralDistribution.Contracts.ServiceFactory.RegisterService,
                IxbeNo.DE.CentralKitchen.Contracts.ServiceFactory.RegisterService, IxbeNo.DE.GM.Contracts.ServiceFactory.RegisterService,
            };
            foreach (Action register in registers) register();
            var map = (Dictionary<string, string>)typeof(ServicesContainer).GetField("map", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "IxbeNoDE.slnx"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));

            int tried = 0;
            var failures = new List<string>();
            foreach (KeyValuePair<string, string> entry in map.ToList())
            {
                string[] name = entry.Value.Split(new[] { ',' }, 2);
                string file = Directory.GetDirectories(root).Select(d => Path.Combine(d, "bin", "Debug", name[1].Trim() + ".dll")).FirstOrDefault(File.Exists);
                if (file == null || NamedButNeverCalled.Any(c => name[0].Trim() == "IxbeNo.DE.App.Core." + c) || LeftOut.Contains(name[0].Trim())) continue;
                tried++;
                Type impl;
                try { impl = ServicesContainer.ResolveType(entry.Value); }
                catch (FileNotFoundException) { impl = Assembly.LoadFrom(file).GetType(name[0].Trim(), false); }
                Type contract = Type.GetType(entry.Key, false);
                if (impl == null || contract == null || !contract.IsAssignableFrom(impl)) failures.Add(entry.Key.Split(',')[0] + " -> " + entry.Value);
            }
            Assert.True(tried > 0);
            Assert.Empty(failures);
        }

        [Fact]
        public void NetworkControlContractOpensAClientChannel()
        {
            var factory = new ChannelFactory<IxbeNo.DE.Contracts.INetWorkCtrlService>(new BasicHttpBinding(), "http://127.0.0.1/NetWorkCtrlService");

            Assert.Equal(3, factory.Endpoint.Contract.Operations.Count);
        }
    }
}
