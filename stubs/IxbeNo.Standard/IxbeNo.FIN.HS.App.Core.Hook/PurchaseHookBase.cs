// Stand-in for the platform maker's standard modules: the cost accounting's purchase hook. It hooks
// payable entries (SrcData) to the stock bill entries they pay for (DesData) and writes the hook log
// (T_HS_PURHOOKLOG, entries in T_HS_PURHOOKLOGENTRY). A hook for a kind of stock bill relates the
// payable entries in strPayBillTempTable (FBillTypeID, FID) to stock bill entries in
// TempRelationTable (GetRelationTableData) and reads each related pair (GetInvoiceRelateData); each
// payable entry's amount is spread over its stock bill entries by quantity. In-stock bills are
// configured in T_HS_INSTOCKBILLCONFIG (InStockBillConfig).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.HS.App.Core.StorageAccount.MutiPushCalIn.Object.InStockConfig;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.FIN.HS.App.Core.Hook
{
    public abstract class PurchaseHookBase
    {
        protected Context Contex;
        protected long DefaultExpenseId;
        protected string AutoHookStockFormID;
        protected string TempRelationTable;
        protected string strPayBillTempTable;
        /// <summary>The stock bill entry's amount column the hook compares with.</summary>
        protected string StockBillAmountField = "FAMOUNT";
        /// <summary>The stock bill forms the hook reads related pairs of.</summary>
        protected Dictionary<string, bool> StockBillFormDict = new Dictionary<string, bool>();
        protected List<InStockBillConfig> _instockConfigList;

        protected PurchaseHookBase(Context ctx)
        {
            Contex = ctx;
            ErrInfo = new List<string>();
            _instockConfigList = InStockBillConfig.Load(ctx);
            MaterialExpID = Convert.ToInt64(new HookService().GetSystemParaData(ctx, 0, 0, SystemParaKeyConst.HS_MATERIALEXPID, "HS_SystemParameter") ?? 0L);
        }

        /// <summary>0 purchase, 3 expense.</summary>
        public long HookType { get; set; }
        protected long MaterialExpID { get; private set; }
        public List<string> ErrInfo { get; set; }
        public List<Invoice> SrcData { get; set; }
        public List<StockBill> DesData { get; set; }
        public long HookBillID { get; private set; }
        public string HookBillNo { get; private set; }

        /// <summary>Relates the payable entries (para "invoiceInterIDs": rows with FBillTypeID,
        /// FInvoiceEntryID, FSourceType) to their stock bill entries and checks the hook.</summary>
        public virtual bool AutoHookCheck(Context ctx, JSONObject para)
        {
            var payables = (IEnumerable<DynamicObject>)para.Get("invoiceInterIDs");
            if (!GetHookPayBillTempData(payables))
            {
                DeleteHookPayBillToHooTempTable();
                return false;
            }
            AutoHookStockFormID = Convert.ToString(payables.First()["FSourceType"]);
            TempRelationTable = DBUtils.CreateSessionTemplateTable(Contex, "TM_HS_HOOKRELATION", "(FSrcBillTypeID varchar(36), FSrcEntryID bigint, FDesBillTypeID varchar(36), FDesEntryID bigint, FFlag int)");
            try
            {
                GetRelationTableData();
                SrcData = new List<Invoice>();
                DesData = new List<StockBill>();
                foreach (string formId in StockBillFormDict.Keys.ToList())
                {
                    ReadRelateData(GetInvoiceRelateData(formId));
                }
                return HookCheck(ctx);
            }
            finally
            {
                DBUtils.DropSessionTemplateTable(Contex, TempRelationTable);
                DeleteHookPayBillToHooTempTable();
            }
        }

        protected virtual void GetRelationTableData()
        {
        }

        protected virtual DataSet GetInvoiceRelateData(string strFormID)
        {
            return new DataSet();
        }

        /// <summary>The configured tables of an in-stock bill form: Head, HeadFin, Entry, EntryFin,
        /// EntryFin_Exp (none when the form is not configured).</summary>
        protected Dictionary<string, string> GetTableNameByFormId(string formId)
        {
            var tables = new Dictionary<string, string>();
            InStockBillConfig c = _instockConfigList.FirstOrDefault(p => p.formConfig.BillFromId == formId);
            if (c == null) return tables;
            tables["Head"] = c.HeadTable;
            tables["HeadFin"] = c.HeadFinTable;
            tables["Entry"] = c.MaterialEntryTable;
            tables["EntryFin"] = c.MaterialEntryFinTable;
            tables["EntryFin_Exp"] = c.ExpenseEntryTable;
            return tables;
        }

        /// <summary>Puts the payable entries in a new strPayBillTempTable; false when there are none.</summary>
        protected bool GetHookPayBillTempData(IEnumerable<DynamicObject> payables)
        {
            var rows = payables == null ? new List<DynamicObject>() : payables.ToList();
            strPayBillTempTable = DBUtils.CreateSessionTemplateTable(Contex, "TM_HS_HOOKPAYBILL", "(FBillTypeID varchar(36), FID bigint)");
            foreach (DynamicObject r in rows)
            {
                DBUtils.Execute(Contex, "INSERT INTO " + strPayBillTempTable + " (FBillTypeID, FID) VALUES (@BillType, @EntryId)", new[]
                {
                    new SqlParam("@BillType", KDDbType.String, r["FBillTypeID"]), new SqlParam("@EntryId", KDDbType.Int64, r["FInvoiceEntryID"])
                });
            }
            if (rows.Count == 0) ErrInfo.Add("no payable entry to hook");
            return rows.Count > 0;
        }

        protected void DeleteHookPayBillToHooTempTable()
        {
            DBUtils.DropSessionTemplateTable(Contex, strPayBillTempTable);
        }

        /// <summary>Every payable entry has stock bill entries taking its whole amount.</summary>
        protected bool HookCheck(Context ctx)
        {
            if (SrcData == null || SrcData.Count == 0) ErrInfo.Add("no payable entry relates to a stock bill");
            foreach (Invoice inv in SrcData ?? new List<Invoice>())
            {
                var des = (DesData ?? new List<StockBill>()).Where(d => d.SrcEntryID == inv.EntryID).ToList();
                if (des.Count == 0) ErrInfo.Add(string.Format("payable entry {0} relates to no stock bill entry", inv.EntryID));
                else if (des.Sum(d => d.SrcHookAmount) != inv.HookAmount) ErrInfo.Add(string.Format("payable entry {0}: {1} hooked of {2}", inv.EntryID, des.Sum(d => d.SrcHookAmount), inv.HookAmount));
            }
            return ErrInfo.Count == 0;
        }

        /// <summary>Writes the hook log of DesData; its id and number are HookBillID and HookBillNo.</summary>
        public bool HookBill()
        {
            if (DesData == null || DesData.Count == 0)
            {
                ErrInfo.Add("nothing to hook");
                return false;
            }
            long id = DBUtils.ExecuteScalar<long>(Contex, "SELECT COALESCE(MAX(FID), 0) + 1 FROM T_HS_PURHOOKLOG", 1L);
            string billNo = "HK" + id.ToString("D6");
            var sql = new List<SqlObject>
            {
                new SqlObject("INSERT INTO T_HS_PURHOOKLOG (FID, FBILLNO, FHOOKTYPE, FDATE) VALUES (@FID, @FBILLNO, @FHOOKTYPE, @FDATE)", new List<SqlParam>
                {
                    new SqlParam("@FID", KDDbType.Int64, id), new SqlParam("@FBILLNO", KDDbType.String, billNo),
                    new SqlParam("@FHOOKTYPE", KDDbType.Int64, HookType), new SqlParam("@FDATE", KDDbType.DateTime, DateTime.Now)
                })
            };
            foreach (StockBill d in DesData)
            {
                sql.Add(new SqlObject(@"INSERT INTO T_HS_PURHOOKLOGENTRY (FID, FBILLTYPEID, FHOOKEDBILLID, FHOOKEDENTRYID, FSRCENTRYID, FEXPENSEID, FHOOKQTY, FHOOKAMOUNT)
                    VALUES (@FID, @FBILLTYPEID, @FHOOKEDBILLID, @FHOOKEDENTRYID, @FSRCENTRYID, @FEXPENSEID, @FHOOKQTY, @FHOOKAMOUNT)", new List<SqlParam>
                {
                    new SqlParam("@FID", KDDbType.Int64, id), new SqlParam("@FBILLTYPEID", KDDbType.String, d.BillType),
                    new SqlParam("@FHOOKEDBILLID", KDDbType.Int64, d.InterID), new SqlParam("@FHOOKEDENTRYID", KDDbType.Int64, d.EntryID),
                    new SqlParam("@FSRCENTRYID", KDDbType.Int64, d.SrcEntryID), new SqlParam("@FEXPENSEID", KDDbType.Int64, d.ExpenseId),
                    new SqlParam("@FHOOKQTY", KDDbType.String, d.HookQty), new SqlParam("@FHOOKAMOUNT", KDDbType.String, d.SrcHookAmount)
                }));
            }
            DBUtils.ExecuteBatch(Contex, sql);
            HookBillID = id;
            HookBillNo = billNo;
            return true;
        }

        /// <summary>One Invoice per payable entry (and tax detail) of the rows, its amount spread over
        /// the rows' stock bill entries by quantity (the rest on the last).</summary>
        private void ReadRelateData(DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0) return;
            foreach (var g in ds.Tables[0].Rows.Cast<DataRow>().GroupBy(r => new { Entry = Convert.ToInt64(r["FSRCENTRYID"]), Detail = Convert.ToInt64(r["FSrcDetailID"]) }))
            {
                DataRow first = g.First();
                var inv = new Invoice
                {
                    SettleOrg = Convert.ToInt64(first["FSRCORGID"]), BillType = Convert.ToString(first["FSRCBILLTYPEID"]), InterID = Convert.ToInt64(first["FSRCID"]),
                    EntryID = g.Key.Entry, HookQty = Convert.ToDecimal(first["FSRCQTY"]), HookAmount = Convert.ToDecimal(first["FSRCAMOUNT"]),
                    HookAPAllAmount = Convert.ToDecimal(first["FAllAmountFor"]), ExpenseId = first.IsNull("FEXPENSEID") ? DefaultExpenseId : Convert.ToInt64(first["FEXPENSEID"]),
                    CurrencyId = Convert.ToInt64(first["FSRCCURRENCYID"]), ExchangeRate = Convert.ToDecimal(first["FSRCEXCHANGERATE"]), ExchangeRateType = Convert.ToInt64(first["FSRCEXCHANGERATETYPE"])
                };
                SrcData.Add(inv);
                decimal qty = g.Sum(r => Convert.ToDecimal(r["FDESQTY"]));
                decimal left = inv.HookAmount, leftAll = inv.HookAPAllAmount;
                int i = 0, n = g.Count();
                foreach (DataRow r in g)
                {
                    decimal share = qty == 0 ? 1m / n : Convert.ToDecimal(r["FDESQTY"]) / qty;
                    decimal amount = ++i == n ? left : Math.Round(inv.HookAmount * share, 2, MidpointRounding.AwayFromZero);
                    decimal all = i == n ? leftAll : Math.Round(inv.HookAPAllAmount * share, 2, MidpointRounding.AwayFromZero);
                    left -= amount;
                    leftAll -= all;
                    DesData.Add(new StockBill
                    {
                        ExpenseId = inv.ExpenseId, SettleOrg = inv.SettleOrg, BillType = Convert.ToString(r["FDESBILLTYPEID"]), InterID = Convert.ToInt64(r["FDESID"]),
                        EntryID = Convert.ToInt64(r["FDESENTRYID"]), HookQty = Convert.ToDecimal(r["FDESQTY"]), CostFactors = string.Empty,
                        SrcExchangeRate = inv.ExchangeRate, SrcExchangeRateType = inv.ExchangeRateType, SrcCurrencyID = inv.CurrencyId,
                        SrcEntryID = inv.EntryID, SrcHookAmount = amount, SrcHookAPAllAmount = all
                    });
                }
            }
        }
    }
}
