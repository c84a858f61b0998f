/*
 * Sends audited payable bills to the purchase hook service and fails the audit if that service
 * reports errors. BeginOperationTransaction collects the bill IDs and, inside a session scope,
 * BatchHook fills a session temp table with the qualifying bills. It then reads back their
 * distinct grouping keys and their entry rows, and drops the table. Each group of rows that share
 * all ten key columns goes through CalHook. CalHook calls ICYHookService.PurchaseHook and turns
 * the returned JSON into a message, and any non-empty message raises a KDException.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.FIN.HS.Contracts;
using IxbeNo.FIN.App.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.FIN.ServicePlugIn.PayableBill
{
    /// <summary>
    /// 应付单审核：创建钩稽日志(门店收货单）
    /// </summary>
    [Description("应付单审核：创建钩稽日志(门店收货单）")]
    public class AuditForAllotReceiptHook : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// The base call runs first, so the hook call comes after the framework's own
        /// begin-transaction work. An exception from CalHook propagates out of this override and
        /// stops the operation.
        /// </summary>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            ExcuteHook(e);
        }

        private void ExcuteHook(BeginOperationTransactionArgs e)
        {
            // Each audited entity's Id becomes a string here; InsertInvoiceToTempTable parses
            // these strings back to long.
            List<string> fids = e.DataEntitys.Select(p => p["Id"].ToString()).ToList();
            // The session temp table is created and dropped entirely within this scope.
            using (new SessionScope())
            {
                BatchHook(fids);
            }
        }

        private void BatchHook(List<string> fids)
        {
            if (fids == null || fids.Count == 0)
            {
                return;
            }
            // This variable is passed by value and stays empty; the real table name is produced
            // and used inside BatchPurHookInsert.
            string tempTable = string.Empty;
            DynamicObjectCollection invoiceColl;
            DynamicObjectCollection groups = BatchPurHookInsert(tempTable, fids, out invoiceColl);
            // Nothing is sent to the hook service when no bill passed the SQL filter.
            if (groups == null || groups.Count == 0 || invoiceColl == null || invoiceColl.Count == 0)
            {
                return;
            }
            foreach (DynamicObject group in groups)
            {
                // Rows are matched to a group by comparing all ten key columns as strings. For
                // example, two bills with the same supplier and currency but exchange rates 6.5
                // and 7.0 fall into separate groups and are sent in separate PurchaseHook calls.
                IEnumerable<DynamicObject> lstInv = invoiceColl.Where(p =>
                    p["FBillTypeID"].ToString() == group["FBillTypeID"].ToString()
                    && p["FBusinessType"].ToString() == group["FBusinessType"].ToString()
                    && p["FINSTOCKBUSTYPE"].ToString() == group["FINSTOCKBUSTYPE"].ToString()
                    && p["FMRBBUSTYPE"].ToString() == group["FMRBBUSTYPE"].ToString()
                    && p["FSourceType"].ToString() == group["FSourceType"].ToString()
                    && p["FSUPPLIERID"].ToString() == group["FSUPPLIERID"].ToString()
                    && p["FSettleOrgID"].ToString() == group["FSettleOrgID"].ToString()
                    && p["FCurrencyId"].ToString() == group["FCurrencyId"].ToString()
                    && p["FExchangeType"].ToString() == group["FExchangeType"].ToString()
                    && p["FExchangeRate"].ToString() == group["FExchangeRate"].ToString());
                CalHook(lstInv);
            }
        }

        /// <summary>
        /// Runs two reads against the temp table: the distinct ten-column keys, which are returned,
        /// and one row per bill entry, which goes out through invoiceColl. Both results are in
        /// memory before the table is truncated and dropped.
        /// </summary>
        private DynamicObjectCollection BatchPurHookInsert(string tempTable, List<string> fids, out DynamicObjectCollection invoiceColl)
        {
            long mainAcctSystemId = CommonFunction.GetDefaultAccountSystemID(this.Context);
            InsertInvoiceToTempTable(out tempTable, fids, mainAcctSystemId);
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(" SELECT FBusinessType,FINSTOCKBUSTYPE,FMRBBUSTYPE,FBillTypeID,FSourceType,FSUPPLIERID,FSettleOrgID,FCurrencyId,FExchangeType,FExchangeRate ");
            sql.AppendFormat(" FROM {0} \n", tempTable);
            sql.AppendLine(" GROUP BY FBusinessType,FINSTOCKBUSTYPE,FMRBBUSTYPE,FBillTypeID,FSourceType,FSUPPLIERID,FSettleOrgID,FCurrencyId,FExchangeType,FExchangeRate ");
            sql.AppendLine("");
            DynamicObjectCollection groups = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());

            sql.Clear();
            // Each temp row is joined to every entry of its bill, and DISTINCT removes exact
            // repeats. The result therefore has at least one row per entry, with FInvoiceEntryID
            // identifying it.
            sql.AppendLine(" SELECT distinct t0.FInvoiceID,t1.FEntryID as FInvoiceEntryID,t1.FSourceType,t0.FBusinessType,t0.FINSTOCKBUSTYPE,t0.FMRBBUSTYPE,t0.FBillTypeID,t0.FSUPPLIERID,t0.FSettleOrgID,t0.FCurrencyId,t0.FExchangeType,t0.FExchangeRate ");
            sql.AppendFormat(" FROM {0} t0 \n", tempTable);
            sql.AppendFormat(" INNER JOIN {0} t1 on t1.FID=t0.FInvoiceID ", "T_AP_PAYABLEENTRY");
            invoiceColl = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());

            // The table is cleared and dropped before returning, so no later method can query it.
            DBUtils.Execute(this.Context, "truncate table " + tempTable);
            DBUtils.DropSessionTemplateTable(this.Context, tempTable);
            return groups;
        }

        /// <summary>
        /// The out parameter receives the generated table name. The INSERT selects from
        /// T_AP_PAYABLE joined to its FIN and entry tables, restricted to the given IDs.
        /// </summary>
        private void InsertInvoiceToTempTable(out string tempTable, List<string> fids, long mainAcctSystemId)
        {
            StringBuilder sql = new StringBuilder();
            string tableDefine = @"
                                (
                                    FInvoiceID int not null default(0),
                                    FBillTypeID varchar(36) not null default(' '),
                                    FSourceType varchar(50) not null default(' '),
                                    FBusinessType varchar(30) not null default(' '),
                                    FINSTOCKBUSTYPE varchar(30) not null default(' '),
                                    FMRBBUSTYPE varchar(30) not null default(' '),
                                    FSUPPLIERID int not null default(0),
                                    FSettleOrgID int not null default(0),
                                    FCurrencyId int not null default(0),
                                    FExchangeType int not null default(0),
                                    FExchangeRate decimal(23,10) not null default(0)
                                )
                                ";
            // CreateSessionTemplateTable builds a session table from the "TM_AP_PayablePurHook"
            // prefix and returns its actual name, which every later statement uses.
            tempTable = DBUtils.CreateSessionTemplateTable(this.Context, "TM_AP_PayablePurHook", tableDefine);
            DBUtils.CreateSessionTemplateTableIndex(this.Context, "CREATE INDEX IDX_TM_AP_Hook_FInvID ON " + tempTable + " (FInvoiceID)");

            // Convert.ToInt64 throws on a non-numeric ID. Distinct keeps a bill audited twice in
            // one batch from being inserted twice.
            List<long> ids = fids.Select(p => Convert.ToInt64(p)).Distinct().ToList();
            sql.AppendFormat(" INSERT INTO {0}(FInvoiceID,FBusinessType,FINSTOCKBUSTYPE,FMRBBUSTYPE,FBillTypeID,FSourceType,FSUPPLIERID,FSettleOrgID,FCurrencyId,FExchangeType,FExchangeRate) \n", tempTable);
            sql.AppendLine(" SELECT distinct T2.FID,T2.FBusinessType,T2.FINSTOCKBUSTYPE,T2.FMRBBUSTYPE,T2.FBillTypeID,T4.FSourceType,T2.FSUPPLIERID,T2.FSettleOrgID,T2.FCurrencyId,T3.FExchangeType,T3.FExchangeRate ");
            sql.AppendFormat(" FROM {0} T2 \n", "T_AP_PAYABLE");
            sql.AppendFormat(" INNER JOIN {0} T3 ON T3.FID=T2.FID \n", "T_AP_PAYABLEFIN");
            sql.AppendFormat(" INNER JOIN {0} T4 ON T4.FID=T2.FID \n", "T_AP_PAYABLEENTRY");
            // The IDs arrive as the @FID table parameter and are split by fn_StrSplit. The
            // cardinality hint passes the ID count as the expected row count.
            sql.AppendFormat(" INNER JOIN (select /*+ cardinality(b {0})*/ FID from TABLE(fn_StrSplit(@FID, ',',1)) b) fids ON fids.FID=T2.FID \n", ids.Count);
            // AND binds tighter than OR, so a row qualifies in one of two ways. The first is CG
            // with in-stock type PS, the main account system, and an entry source of
            // DE_SCMS_ALLOTRECEIPT or DE_SCMS_DRB. The second is any FY bill regardless of account
            // system. In both cases the entry source must not be AP_Payable.
            sql.AppendFormat(" WHERE ((T2.FAccountSystem=@FAccountSystem AND T2.FBusinessType='{0}' ", "CG");
            sql.Append(" AND T2.FINSTOCKBUSTYPE in ('PS') ");
            sql.Append(" and T4.FSOURCETYPE in ('DE_SCMS_ALLOTRECEIPT','DE_SCMS_DRB')");
            sql.Append(" or T2.FBusinessType='FY' )");
            sql.Append(" and T4.FSOURCETYPE<>'AP_Payable' ");
            sql.Append(" )");

            List<SqlParam> paras = new List<SqlParam>();
            // The long array is bound as udt_inttable; @FAccountSystem carries the default account
            // system ID read in BatchPurHookInsert.
            paras.Add(new SqlParam("@FID", KDDbType.udt_inttable, ids.ToArray()));
            paras.Add(new SqlParam("@FAccountSystem", KDDbType.Int64, mainAcctSystemId));
            DBUtils.Execute(this.Context, sql.ToString(), paras);
        }

        private void CalHook(IEnumerable<DynamicObject> lstInv)
        {
            // With a null list the result stays null, GetHookCalResult returns an empty string,
            // and nothing is thrown.
            JSONObject result = null;
            if (lstInv != null)
            {
                result = HookInvoice(lstInv);
            }
            string message = GetHookCalResult(result);
            // AppendLine adds a line break to every part it appends, so any reported header or
            // error makes the length at least 2 and triggers the exception.
            if (message.Length > 1)
            {
                throw new KDException("???", message);
            }
        }

        private JSONObject HookInvoice(IEnumerable<DynamicObject> lstInv)
        {
            JSONObject para = new JSONObject();
            JSONObject result = new JSONObject();
            // The matched DynamicObject rows themselves are passed under "invoiceInterIDs", not a
            // list of IDs.
            para.Add("invoiceInterIDs", lstInv);
            // If at least one row in the group is an FY expense bill, both allocation flags are
            // set to true; otherwise neither key is added.
            DynamicObject expenseInvoice = lstInv.Where(r => r["FBusinessType"].ToString() == "FY").FirstOrDefault();
            if (expenseInvoice != null)
            {
                para.Add("AutoExpenseAllocation", true);
                para.Add("HandExpenseAllocation", true);
            }
            ICYHookService hookService = ServiceFactory.GetService<ICYHookService>(this.Context);
            result = hookService.PurchaseHook(this.Context, para);
            return result;
        }

        /// <summary>
        /// Both success flags default to true. bool.TryParse sets its out value to false on
        /// failure, so a flag whose text does not parse counts as a failure. The HookErrorInfo
        /// value must be a List&lt;string&gt;, because the direct cast throws for any other type.
        /// </summary>
        private string GetHookCalResult(JSONObject obj)
        {
            if (obj == null)
            {
                return "";
            }
            StringBuilder message = new StringBuilder();
            object value;
            bool hookSucceed = true;
            bool calSucceed = true;
            obj.TryGetValue("bHookSucceed", out value);
            if (value != null)
            {
                bool.TryParse(value.ToString(), out hookSucceed);
            }
            obj.TryGetValue("bCalSucceed", out value);
            if (value != null)
            {
                bool.TryParse(value.ToString(), out calSucceed);
            }
            obj.TryGetValue("HookErrorInfo", out value);
            List<string> errorInfos = null;
            if (value != null)
            {
                errorInfos = (List<string>)value;
            }
            // Headers are added only when a flag is false and errors exist, while error lines are
            // appended whatever the flags say. For example, bHookSucceed "false" with two errors
            // gives the hook-error header plus both lines. Flags "true" with one error still give
            // that line, so the audit fails.
            if (errorInfos != null)
            {
                if (!hookSucceed && errorInfos.Count > 0)
                {
                    message.AppendLine(ResManager.LoadKDString("钩稽时出现错误！", "003175000002413", SubSystemType.FIN));
                }
                if (!calSucceed && errorInfos.Count > 0)
                {
                    message.AppendLine(ResManager.LoadKDString("入库核算时出现错误！", "003175000002416", SubSystemType.FIN));
                }
                foreach (string errorInfo in errorInfos)
                {
                    message.AppendLine(errorInfo);
                }
            }
            return message.ToString();
        }
    }
}
