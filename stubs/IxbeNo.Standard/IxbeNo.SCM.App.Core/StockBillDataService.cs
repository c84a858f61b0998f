// Stand-in for the platform maker's standard modules: collects the stock bills of the given forms,
// for the stock organisations from their date ranges, into a work table of the stock count scheme's
// filter fields (the columns of T_STK_STKCNTSCHEMEFIELDS the count checks query). The stand-in host
// keeps no stock bill settings (which field of which form is which column), so the table has its
// columns and no rows.
using System;
using System.Collections.Generic;
using IxbeNo.Core.SCM.STK;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.App.Core
{
    public class StockBillDataService
    {
        private readonly Context ctx;

        public StockBillDataService(Context ctx, List<OrgDate> orgDates)
        {
            this.ctx = ctx;
        }

        public string BuildStockBillData(List<string> formIds, string filterSetting)
        {
            return DBUtils.CreateSessionTemplateTable(ctx, "TM_STK_STOCKBILL", @"(FFORMID VARCHAR(36), FBILLID BIGINT, FBILLNO VARCHAR(80), FBILLDATE DATETIME,
                FSTOCKORGID BIGINT, FBILLSTATUS VARCHAR(1), FBILLCANCELSTATUS VARCHAR(1), FMATERIALID BIGINT, FOWNERTYPEID VARCHAR(36), FOWNERID BIGINT,
                FKEEPERTYPEID VARCHAR(36), FKEEPERID BIGINT, FSTOCKID BIGINT)");
        }
    }
}
