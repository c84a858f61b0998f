// Stand-in for the platform maker's standard modules: the cost accounting's configuration of an
// in-stock bill: its form and tables, as the host keeps them in T_HS_INSTOCKBILLCONFIG
// (FBILLFORMID, FHEADTABLE, FHEADFINTABLE, FENTRYTABLE, FENTRYFINTABLE, FENTRYEXPTABLE).
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.FIN.HS.App.Core.StorageAccount.MutiPushCalIn.Object.InStockConfig
{
    public class InStockBillConfig
    {
        public FormConfig formConfig { get; set; }
        public string HeadTable { get; set; }
        public string HeadFinTable { get; set; }
        public string MaterialEntryTable { get; set; }
        public string MaterialEntryFinTable { get; set; }
        public string ExpenseEntryTable { get; set; }

        public static List<InStockBillConfig> Load(Context ctx)
        {
            return DBUtils.ExecuteDynamicObject(ctx, "SELECT * FROM T_HS_INSTOCKBILLCONFIG").Select(r => new InStockBillConfig
            {
                formConfig = new FormConfig { BillFromId = (string)r["FBILLFORMID"] },
                HeadTable = (string)r["FHEADTABLE"],
                HeadFinTable = (string)r["FHEADFINTABLE"],
                MaterialEntryTable = (string)r["FENTRYTABLE"],
                MaterialEntryFinTable = (string)r["FENTRYFINTABLE"],
                ExpenseEntryTable = (string)r["FENTRYEXPTABLE"],
            }).ToList();
        }
    }
}
