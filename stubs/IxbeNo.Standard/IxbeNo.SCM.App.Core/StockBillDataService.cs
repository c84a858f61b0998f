// Stand-in for the platform maker's standard modules: collects the stock bills of the given forms,
// for the stock organisations from their date ranges, into a work table of the stock count scheme's
// filter fields (the columns of T_STK_STKCNTSCHEMEFIELDS the count checks query). The stand-in host
// keeps no stock bill settings (which field of which form is which column), so the table has its
// columns and no rows. The stock data snapshot (GetStockData, GetStockDataInUseOrg) is a work table
// of the stock organisations' on-hand records (T_STK_INVENTORY), each kept and owned by its stock
// organisation, with the other stock dimensions blank; the filters are not regarded (callers join
// the snapshot to their own rows).
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeNo.Core.SCM.STK;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.App.Core
{
    public class StockBillDataService
    {
        private readonly Context ctx;
        private readonly List<OrgDate> orgDates;

        public StockBillDataService(Context ctx, List<OrgDate> orgDates)
        {
            this.ctx = ctx;
            this.orgDates = orgDates;
        }

        /// <summary>For the organisations' date ranges (their stock closing and start dates are not regarded).</summary>
        public StockBillDataService(Context ctx, List<OrgDate> orgDates, Dictionary<long, DateTime> closeDates, Dictionary<long, DateTime> stockDates) : this(ctx, orgDates)
        {
        }

        /// <summary>The snapshot with materials by their master ids.</summary>
        public string GetStockData(GetStockDataParameter parameter, bool isFilter, bool isBackUp)
        {
            return StockData("COALESCE(M.FMASTERID, I.FMATERIALID)");
        }

        /// <summary>The snapshot with materials by the stock organisation's own material ids.</summary>
        public string GetStockDataInUseOrg(GetStockDataParameter parameter, bool isFilter)
        {
            return StockData("I.FMATERIALID");
        }

        private string StockData(string material)
        {
            string table = DBUtils.CreateSessionTemplateTable(ctx, "TM_STK_STOCKDATA", @"(FID VARCHAR(36), FSTOCKORGID BIGINT, FMATERIALID BIGINT, FAUXPROPID BIGINT DEFAULT 0,
                FKEEPERTYPEID VARCHAR(36) DEFAULT 'BD_KeeperOrg', FKEEPERID BIGINT, FOWNERTYPEID VARCHAR(36) DEFAULT 'BD_OwnerOrg', FOWNERID BIGINT, FSTOCKID BIGINT,
                FSTOCKLOCID BIGINT DEFAULT 0, FSTOCKSTATUSID BIGINT DEFAULT 0, FBOMID BIGINT DEFAULT 0, FMTONO VARCHAR(255) DEFAULT ' ', FPROJECTNO VARCHAR(255) DEFAULT ' ',
                FLOT BIGINT DEFAULT 0, FPRODUCEDATE DATETIME NULL, FEXPIRYDATE DATETIME NULL, FBASEQTY DECIMAL(23,10), FSECQTY DECIMAL(23,10) DEFAULT 0)");
            var ps = orgDates.Select((o, i) => new SqlParam("@org" + i, KDDbType.Int64, o.OrgId)).ToArray();
            if (ps.Length == 0) return table;
            DBUtils.Execute(ctx, string.Format(@"INSERT INTO {0} (FID, FSTOCKORGID, FMATERIALID, FKEEPERID, FOWNERID, FSTOCKID, FBASEQTY)
                SELECT I.FID, I.FSTOCKORGID, {1}, I.FSTOCKORGID, I.FSTOCKORGID, I.FSTOCKID, I.FBASEQTY FROM T_STK_INVENTORY I
                LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID = I.FMATERIALID WHERE I.FSTOCKORGID IN ({2})", table, material, string.Join(",", ps.Select(p => p.Name))), ps);
            return table;
        }

        public string BuildStockBillData(List<string> formIds, string filterSetting)
        {
            return DBUtils.CreateSessionTemplateTable(ctx, "TM_STK_STOCKBILL", @"(FFORMID VARCHAR(36), FBILLID BIGINT, FBILLNO VARCHAR(80), FBILLDATE DATETIME,
                FSTOCKORGID BIGINT, FBILLSTATUS VARCHAR(1), FBILLCANCELSTATUS VARCHAR(1), FMATERIALID BIGINT, FOWNERTYPEID VARCHAR(36), FOWNERID BIGINT,
                FKEEPERTYPEID VARCHAR(36), FKEEPERID BIGINT, FSTOCKID BIGINT)");
        }
    }
}
