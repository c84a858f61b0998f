/*
 * Builds and maintains a daily income reconciliation bill for one business date, keyed by a bill
 * code made from that date. POS settlement rows for the day are first staged in a session temp
 * table and then aggregated into a header row (POS_BILL_IncomeChk), one detail row per shop and
 * payment type (POS_BILL_IncomeChk_Dtl) and one serial row per POS bill line
 * (POS_BILL_IncomeChk_serial). Received amounts are then filled in on serial rows, either by
 * allocating remote cash pay orders in sequence (CalculateBalance, which records each allocation
 * in POS_BILL_IncomeChk_balance) or by matching payment-service transaction lists per settle
 * category, and are rolled up serial to detail to header. Public entry points wrap this work in a
 * KDTransactionScope. CreateCheckBill depends on CalculateBalance having filled
 * CurrentCheckingCashPayOrder before it reports those order ids back to the remote API.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// One instance holds a Context, optional remote settings and the cash pay orders fetched by
    /// its latest GetCashPayOrder call, so state carries over between method calls on the same
    /// instance.
    /// </summary>
    public class IncomeCheckHelper
    {
        /// <summary>
        /// Passed to every DBUtils call; its user locale LCID also selects the settle-type name row
        /// in CreateCheckBill.
        /// </summary>
        private Context Context;

        /// <summary>
        /// Supplies the platform and pay-service URLs, their secrets and the company id for the
        /// remote calls. It stays null when the constructor gets initSettings = false, so any path
        /// that reaches GetCashPayOrder, GetCompanyPaySerialData or BackChangeCashDataStatus needs
        /// it loaded.
        /// </summary>
        private IncomeSettings settings;

        /// <summary>
        /// Remote orders from the last GetCashPayOrder call, excluding locally carried unmatched
        /// balances; CreateCheckBill reports their ids back once the bill is built. It is null
        /// until GetCashPayOrder has run.
        /// </summary>
        List<Dictionary<string, object>> CurrentCheckingCashPayOrder;

        /// <summary>
        /// initSettings defaults to true; pass false only when the caller will use the paths that
        /// touch the database alone, such as SaveCheckBill or SaveReceivedDay.
        /// </summary>
        public IncomeCheckHelper(Context context, bool initSettings = true)
        {
            Context = context;
            if (initSettings)
                settings = new IncomeSettings(context);
        }


        /// <summary>
        /// Defines the staging table that holds one row per POS bill balance line for the day; the
        /// insert in CreateCheckBill leaves FSerial and FBnkDepositor unset, so they keep their ''
        /// defaults.
        /// </summary>
        String CreateSerialTmpTbl()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("    (");
            builder.AppendLine("FShopDate datetime NOT NULL,");
            builder.AppendLine("FPosBillId int NOT NULL,");
            builder.AppendLine("FShopName VARCHAR(100) DEFAULT '',");
            builder.AppendLine("FShopId int DEFAULT 0,");
            builder.AppendLine("FSTREAMID int DEFAULT 0,");
            builder.AppendLine("FSettleCategory VARCHAR(10) DEFAULT '',");
            builder.AppendLine("FPaymentID VARCHAR(100) DEFAULT '',");
            builder.AppendLine("FPaymentName VARCHAR(100) DEFAULT '',");
            builder.AppendLine("FBillAmt decimal(23, 10) NOT NULL DEFAULT 0,");
            builder.AppendLine("FSerial VARCHAR(100) DEFAULT '',");
            builder.AppendLine("FBnkDepositor VARCHAR(100) DEFAULT ''");
            builder.AppendLine("    )");

            // CreateSessionTemplateTable returns the generated physical table name, which callers
            // interpolate into SQL and must later drop with DeleteTbl.
            return DBUtils.CreateSessionTemplateTable(Context, "CheckBillDetailSerial", builder.ToString());
        }

        /// <summary>
        /// Drops a table by the name it is given; CreateCheckBill uses it for its staging table
        /// once every insert that reads from that table has run.
        /// </summary>
        void DeleteTbl(string tempTbl)
        {
            var sql = $@"
                                       drop table {tempTbl} 
                                       ";

            DBUtils.Execute(Context, sql);
        }


        /// <summary>
        /// Builds the whole bill for one date: stage POS rows, write detail, serial and header
        /// rows, fill received amounts per category, roll them up, drop the staging table and
        /// report the consumed remote orders. It does not clear earlier rows for the same date;
        /// RefreshCheckBill calls ClearCheckBill first for that.
        /// </summary>
        void CreateCheckBill(DateTime busDate)
        {


            // shopDate (yyyy-MM-dd) is used as a SQL date literal, while billCode (yyyyMMdd, from
            // GetBillCode) is the key shared by the header, detail, serial and balance tables.
            var shopDate = busDate.ToString("yyyy-MM-dd");
            var billCode = GetBillCode(busDate);
            var serialTmpTbl = CreateSerialTmpTbl();
            // Stages one row per balance line of the day's bills that are not revoked and have
            // bill state 49. The amount is Debit minus Credit with nulls as 0, so a line with
            // Debit 50 and Credit null gives 50. The inner joins drop lines whose BLNCTYPE has no
            // T_BD_SETTLETYPE number or whose shop has no organization row. The settle-type name
            // is a left join, so it can be null.
            var sql = $@"/*dialect*/insert into {serialTmpTbl}(FPosBillId,FShopDate,FShopID,FShopName,FPaymentID,FSettleCategory,FPaymentName,FBillAmt,FSTREAMID)
                                   SELECT
                                        b.BILLID AS FPosBillId,
                                    	b.SHOPDAY AS FShopDate,
                                    	tool.FORGID AS FShopID,
                                    	tool.FNAME AS FShopName,
                                    	tbs.FNUMBER AS FPaymentID,
                                        tbs.FSettleCategory as FSettleCategory,
                                    	tbsl.FNAME AS FPaymentName,
                                    	ISNULL(bb.Debit, 0) - ISNULL(bb.Credit, 0) FBillAmt,
                                        bs.STREAMID
                                    FROM POS_Bill b
                                    INNER JOIN POS_BillState bs
                                    	ON b.FSHOPID = bs.FSHOPID AND b.BILLSTATEID = bs.BILLSTATEID
                                    INNER JOIN POS_BillBalance bb
                                    	ON b.FSHOPID = bb.FSHOPID AND b.BILLID = bb.BILLID
                                    INNER JOIN T_BD_SETTLETYPE tbs on tbs.FNUMBER=bb.BLNCTYPE
                                         LEFT JOIN T_BD_SETTLETYPE_L tbsl on tbsl.fid=tbs.fid and tbsl.FLOCALEID = {Context.UserLocale.LCID}
                                         INNER JOIN T_ORG_ORGANIZATIONS too on too.FORGID =b.FSHOPID
                                         INNER Join T_ORG_ORGANIZATIONS_L tool on too.FORGID =tool.FORGID
                                    WHERE b.SHOPDAY = '{shopDate}' AND b.ISREVOKED = 0 AND bs.BILLSTATE = 49
                                     ";

            // Must run before the three inserts below, which all read from the staging table.
            DBUtils.Execute(Context, sql);

            // Aggregates the staged rows into one detail per shop, payment type and date.
            // FCheckCode joins the shop id, the payment number and the date in style 112
            // (yyyymmdd), so shop 1001 with payment "JS05" gives "1001JS05" followed by the eight
            // date digits. Because the code includes the date, later joins on FCheckCode alone
            // only hit that day's rows. Received amounts start at 0.
            sql = $@"/*dialect*/insert into POS_BILL_IncomeChk_Dtl(FBillCode,FBusDate,FCheckCode,FShopName,FShopId,FIncomeType,FIncomeTypeName,FSettleCategory,FShopDayIncome,FShopDayTakedIn,FRemark)
                                    select '{billCode}','{shopDate}', convert(varchar(20),a.FShopID)+a.FPaymentID+CONVERT(varchar(20), a.FShopDate, 112),
                                    a.FShopName,a.FShopID,a.FPaymentID,a.FPaymentName,a.FSettleCategory,sum(a.FBillAmt),0,''
                                          from {serialTmpTbl} a
                                          GROUP BY 
                                          	 a.FShopDate,
                                             a.FShopID,
                                          	 a.FShopName,
                                             a.FPaymentID,
                                          	 a.FSettleCategory,
                                          	 a.FPaymentName
                                     ";

            DBUtils.Execute(Context, sql);

            // Copies each staged row unaggregated, keeping the POS bill id and stream id, and uses
            // the same FCheckCode formula so serial rows can later be summed into their detail
            // row.
            sql = $@"/*dialect*/insert into POS_BILL_IncomeChk_serial(FPosBillId,FBillCode,FBusDate,FCheckCode,FShopName,FShopId,FIncomeType,FIncomeTypeName,FSettleCategory,FShopDayIncome,FShopDayTakedIn,FRemark,FSTREAMID)
                                          select FPosBillId,'{billCode}','{shopDate}',convert(varchar(20),a.FShopID)+a.FPaymentID+CONVERT(varchar(20), a.FShopDate, 112),
                                          a.FShopName,a.FShopID,a.FPaymentID,a.FPaymentName,a.FSettleCategory,a.FBillAmt,0,'',a.FSTREAMID
                                          from {serialTmpTbl} a
                                     ";

            DBUtils.Execute(Context, sql);

            // Header income is the total of all staged amounts; the outer isnull makes it 0 when
            // the day has no rows. FCreateTime is DateTime.Now rendered as text by the current
            // culture.
            sql = $@"/*dialect*/insert into POS_BILL_IncomeChk(FBillCode,FBusDate,FBusIncome,FBusTakedIn,FCreateTime)
                    Values('{billCode}','{shopDate}',
                    (select isnull(sum(isnull(FBillAmt,0)),0) from {serialTmpTbl})
                    ,0,'{DateTime.Now}')";
            DBUtils.Execute(Context, sql);

            // CalculateBalance runs first because it fetches the cash pay orders into
            // CurrentCheckingCashPayOrder and rolls up its own categories. The three channel
            // calculations then fill serial rows for categories 113, 111 and 110, and
            // UpdateDataAmt finally rolls those three categories up to detail and header.
            CalculateBalance(busDate);
            CalculateBankAmt(busDate);
            CalculateWxAmt(busDate);
            CalculateAliPayAmt(busDate);
            UpdateDataAmt(busDate);

            // None of the calculation steps read the staging table, but it is dropped only after
            // all of them so it is never left behind when they succeed.
            DeleteTbl(serialTmpTbl);

            // If BackChangeCashDataStatus throws, the caller's scope never reaches Complete, so
            // every database write made above is rolled back with it.
            List<int> orders = CurrentCheckingCashPayOrder.Select(s => Convert.ToInt32(s["FCashPayOrderId"].ToString())).ToList();
            BackChangeCashDataStatus(orders);
        }


        /// <summary>
        /// Clear and rebuild run in one transaction. ClearCheckBill resets IsMatch to 0 on this
        /// date's balance rows, and GetCashPayOrder (inside CreateCheckBill) then reloads those
        /// rows as unmatched amounts and deletes them, so earlier allocations for the date go back
        /// into the pool before matching runs again.
        /// </summary>
        public void RefreshCheckBill(DateTime busDate)
        {
            using (var tranScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                ClearCheckBill(busDate);
                CreateCheckBill(busDate);
                tranScope.Complete();
            }
        }

        /// <summary>
        /// Builds the bill without clearing first, so it expects that no bill rows exist yet for
        /// this date.
        /// </summary>
        public void InsertCheckBill(DateTime busDate)
        {
            using (var tranScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                CreateCheckBill(busDate);
                tranScope.Complete();
            }
        }

        /// <summary>
        /// Applies amounts and remarks entered by hand to the detail rows and recomputes the header
        /// total, all inside one transaction.
        /// </summary>
        public void SaveCheckBill(List<DynamicObject> saveData, DateTime busDate)
        {
            using (var tranScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                string billCode = GetBillCode(busDate);
                UpdateCheckBill(billCode, saveData);
                tranScope.Complete();
            }
        }


        /// <summary>
        /// Recomputes received amounts only for the given detail rows, inside one transaction; the
        /// rows must carry FCheckCode, FShopId and FSettleCategory.
        /// </summary>
        public void RefreshNotCheckData(List<DynamicObject> rows, DateTime busDate)
        {
            using (var tranScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                RefreshCheckDetails(rows, busDate);
                tranScope.Complete();
            }
        }

        /// <summary>
        /// Stages the edits in a session temp table, then updates details by check code and resets
        /// the header's FBusTakedIn to the sum of all its details. Every item in saveData must have
        /// FCheckCode, FShopDayTakedIn and FRemark, or the DynamicObject indexer throws.
        /// </summary>
        void UpdateCheckBill(string billCode, List<DynamicObject> saveData)
        {
            var tblDetailChangeData = CreateDetailChangeDataTempTable();
            // The DataTable is named after the temp table, so BulkInserts writes the rows into
            // that temp table and not into a real one.
            var detailChangeData = CreateDtailChangeDataTable(tblDetailChangeData);
            foreach (DynamicObject item in saveData)
            {
                var row = detailChangeData.NewRow();
                row["FCheckCode"] = item["FCheckCode"];
                row["FShopDayTakedIn"] = item["FShopDayTakedIn"];
                row["FRemark"] = item["FRemark"];
                detailChangeData.Rows.Add(row);
            }
            // Must complete before the update below joins on the staged rows.
            DBUtils.BulkInserts(Context, detailChangeData);


            // The first statement copies each staged amount and remark onto the detail row with
            // the same FCheckCode. The second sums every detail of billCode, not only the edited
            // ones, so a bill whose details hold 100 and 40 after the edit gets a header of 140.
            var sql = $@"/*dialect*/update a 
                                  set a.FShopDayTakedIn=b.FShopDayTakedIn,a.FRemark=b.FRemark
                                  from POS_BILL_IncomeChk_Dtl a
                                  inner join {tblDetailChangeData} b
                                  on a.FCheckCode=b.FCheckCode;
                                  Update a set a.FBusTakedIn=b.FShopDayTakedIn
                                  from  POS_BILL_IncomeChk a
                                  inner join 
                                  (
                                  select a.FBillCode,sum(b.FShopDayTakedIn) as FShopDayTakedIn from  POS_BILL_IncomeChk a
                                  inner join POS_BILL_IncomeChk_Dtl b on a.FBillCode=b.FBillCode
                                  where a.FBillCode='{billCode}'
                                  group by a.FBillCode
                                  ) b on b.FBillCode=a.FBillCode
                                  where a.FBillCode='{billCode}'
                                  ";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Transaction wrapper around UpdateReceivedDay.
        /// </summary>
        public void SaveReceivedDay(List<DynamicObject> saveData)
        {
            using (var tranScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                UpdateReceivedDay(saveData);
                tranScope.Complete();
            }
        }

        /// <summary>
        /// Replaces the POS_BILL_IncomeChk_ReceiveDay rows for the distinct FID values found in
        /// saveData. An empty list returns before anything is deleted or inserted. Each FID must
        /// convert to an int.
        /// </summary>
        public void UpdateReceivedDay(List<DynamicObject> saveData)
        {
            var ids = saveData.Select(s => Convert.ToInt32(s["FID"])).Distinct().ToList();
            if (ids.Count <= 0) return;
            // Deletes every existing row for those ids before the bulk insert, so duplicates of
            // earlier rows are not kept.
            var sqlDel = $@"/*dialect*/delete POS_BILL_IncomeChk_ReceiveDay where FID in ({string.Join(",", ids)})";
            DBUtils.Execute(Context, sqlDel);

            // This DataTable is named after the real POS_BILL_IncomeChk_ReceiveDay table, so
            // BulkInserts writes BlncType and DayCount straight into it.
            var tblDetailChangeData = CreateReceivedDayTable();
            foreach (DynamicObject item in saveData)
            {
                var row = tblDetailChangeData.NewRow();
                row["BlncType"] = item["BlncType"];
                row["DayCount"] = item["DayCount"];
                tblDetailChangeData.Rows.Add(row);
            }
            DBUtils.BulkInserts(Context, tblDetailChangeData);

        }

        /// <summary>
        /// Removes the header, detail and serial rows for the date. Balance rows are not deleted;
        /// setting ismatch=0 turns them back into unmatched amounts, which the next GetCashPayOrder
        /// picks up as carried-over orders.
        /// </summary>
        void ClearCheckBill(DateTime busDate)
        {
            var billCode = GetBillCode(busDate);
            var sql = $@"/*dialect*/delete POS_BILL_IncomeChk where FBillCode='{billCode}';
                                       delete POS_BILL_IncomeChk_Dtl where FBillCode='{billCode}';
                                       delete POS_BILL_IncomeChk_serial where FBillCode='{billCode}';
                                       Update POS_BILL_IncomeChk_balance set ismatch=0
                                       where FBillCode='{billCode}';
                                       ";

            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Resets the received amount and serial text on serial rows for the given check codes, so
        /// a refresh starts each row from zero. Single quotes are doubled and null codes become ''.
        /// </summary>
        void ClearCheckDetailsAmt(List<DynamicObject> details)
        {
            var checkCodes = details.Select(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "FCheckCode")).ToList();

            var sql = $@"/*dialect*/Update a set a.FShopDayTakedIn=0,a.FSerial=''
            from  POS_BILL_IncomeChk_serial a
            where a.FCheckCode in ('{string.Join("','", checkCodes.Select(c => (c ?? "").Replace("'", "''")))}')";

            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Partial refresh for chosen detail rows. Serial rows are zeroed, then refilled only by
        /// the three channel calculations. CalculateBalance is not rerun here, so serial rows in
        /// other categories keep the zero set by ClearCheckDetailsAmt. The totals are then rolled
        /// up for these check codes and for the whole bill of busDate.
        /// </summary>
        void RefreshCheckDetails(List<DynamicObject> rows, DateTime busDate)
        {
            ClearCheckDetailsAmt(rows);
            //获取下门店对应的参数
            var shops = GetCheckMappingShopIds(rows);
            //微信查询
            CalculateWxAmt(busDate, shops.Where(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<int>(s, "FSettleCategory") == 111 && IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "STRVALUE", "") != "").ToList());
            //支付宝刷新
            CalculateAliPayAmt(busDate, shops.Where(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<int>(s, "FSettleCategory") == 110 && IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "STRVALUE", "") != "").ToList());
            //食神pos收款账户刷新
            CalculateBankAmt(busDate, shops.Where(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<int>(s, "FSettleCategory") == 113 && IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "STRVALUE", "") != "").ToList());

            //重新计算
            UpdateDetailsTakedIn(new HashSet<string>(rows.Select(s => s["FCheckCode"].ToString())));
            // Recomputes the header of busDate from all its details, including the ones just
            // changed above.
            UpdateBillsTakedIn(busDate);

        }

        /// <summary>
        /// Two phases per shop. The positive phase spreads positive order amounts over outstanding
        /// category-1 serial rows, oldest bill first, and stores the unused remainder as unmatched
        /// balance rows. The refund phase offsets negative orders against existing balance rows,
        /// newest first, and stores any remainder as an unmatched negative row. Each phase
        /// bulk-inserts its balance rows and then rolls totals up.
        /// </summary>
        void CalculateBalance(DateTime busDate)
        {
            //抵扣数值由按序的数据往后补充，食神云座位消费的流水会在前端校验，所以支付服务也应该按走序来处理，否则会余下小数
            var CashPayOrders = GetCashPayOrder();

            // Shop ids are grouped as strings because local rows carry the database value and
            // remote rows carry text; ToString gives both the same key.
            var CashPayOrdersByShopId = CashPayOrders.GroupBy(s => s["FShopId"].ToString());

            // These three sets collect the serial ids, check codes and bill codes touched in each
            // phase, so that only those rows are rolled up afterwards.
            var DetailIdSerials = new HashSet<string>();
            var DetailCodes = new HashSet<string>();
            var BillCodes = new HashSet<string>();

            // Named after the real POS_BILL_IncomeChk_balance table, so the BulkInserts below
            // writes into it directly.
            var BalanceSerialData = CreateSerialBalabceTable();

            //分门店处理
            foreach (var item in CashPayOrdersByShopId)
            {
                var shopId = item.Key;
                // Only orders with a positive amount take part here, in list order, so locally
                // carried balances are used before remote orders. FCashAmount is then lowered in
                // place as it is spent.
                var currentShopPayOrders = item.Where(s => Convert.ToDecimal(s["FCashAmount"].ToString()) > 0).Select(s => new CashPayOrderAmtBalanceData()
                {
                    FCashPayOrderId = Convert.ToInt32(s["FCashPayOrderId"].ToString()),
                    FSerials = (s["FSerialNumber"] == null ? "" : s["FSerialNumber"]).ToString(),
                    FCashAmount = Convert.ToDecimal(s["FCashAmount"].ToString()),
                }).ToList();

                // Outstanding category-1 serial rows of unsettled bills for this shop. Because the
                // bill code is yyyyMMdd, ordering by it as text processes earlier days first, then
                // by check code and stream id within a day.
                var sql = $@"/*dialect*/select * from POS_BILL_IncomeChk_serial a
                inner join POS_BILL_IncomeChk b on a.FBillCode=b.FBillCode          
                where b.IsSettle=0 and a.FShopId=@FShopId and a.FShopDayIncome-a.FShopDayTakedIn>0 and a.FSettleCategory=1 order by a.FBillCode,a.FCheckCode,a.FStreamId";
                var shopParames = new List<SqlParam>();
                shopParames.Add(new SqlParam("@FShopId", KDDbType.Int32, Convert.ToInt32(shopId.ToString())));
                //抵用记录
                //台位消费验证，正常来说线上数据已经足够抵扣了，但可能存在修改金额等问题，会造成扣减的数据倒挂
                //所以按顺序一次抵扣往后给
                int startIndex = 0;
                using (var dr = DBUtils.ExecuteReader(Context, sql, shopParames))
                {
                    while (dr.Read())
                    {
                        //该收款
                        var actualDisDecount = Convert.ToDecimal(dr["FShopDayIncome"]) - Convert.ToDecimal(dr["FShopDayTakedIn"]);
                        // Example: a row needing 30 with orders [20, 15]. Order 0 pays 20 (the
                        // else branch), leaving 10 and moving to order 1. Order 1 pays 10 and
                        // keeps 5, and the index stays at 1, so the next serial row starts from
                        // those 5.
                        while (actualDisDecount > 0 && startIndex < currentShopPayOrders.Count)
                        {
                            var newRow = BalanceSerialData.NewRow();
                            newRow["FFromSerialNumber"] = currentShopPayOrders[startIndex].FSerials;
                            newRow["FFromCashPayOrderId"] = currentShopPayOrders[startIndex].FCashPayOrderId;

                            newRow["FCheckSerialId"] = dr["FID"];
                            newRow["IsMatch"] = 1;
                            newRow["FCreateTime"] = DateTime.Now;
                            newRow["FBillCode"] = dr["FBillCode"];
                            newRow["FCheckCode"] = dr["FCheckCode"];
                            newRow["FShopId"] = Convert.ToInt32(shopId.ToString());

                            var actualSysPayAmt = currentShopPayOrders[startIndex].FCashAmount;
                            // The order covers the remaining need, so the row is settled and the
                            // order keeps the difference.
                            if (actualSysPayAmt >= actualDisDecount)
                            {
                                newRow["FBalanceAmt"] = actualDisDecount;
                                currentShopPayOrders[startIndex].FCashAmount = actualSysPayAmt - actualDisDecount;
                                actualDisDecount = 0;
                                // The index only moves on when the order is spent exactly;
                                // otherwise its remainder is kept for the next serial row.
                                if (currentShopPayOrders[startIndex].FCashAmount == 0)
                                {
                                    startIndex++;
                                }
                            }
                            else
                            {
                                // The order is smaller than the need, so all of it goes to this
                                // row and the loop moves to the next order.
                                newRow["FBalanceAmt"] = actualSysPayAmt;
                                currentShopPayOrders[startIndex].FCashAmount = 0;
                                actualDisDecount -= actualSysPayAmt;
                                startIndex++;

                            }
                            BalanceSerialData.Rows.Add(newRow);
                        }

                        // Added even when no order reached this row; UpdateDetailIdSerials uses an
                        // inner join to balance rows, so such a row is left unchanged.
                        DetailIdSerials.Add(dr["FID"].ToString());
                        DetailCodes.Add(dr["FCheckCode"].ToString());
                        BillCodes.Add(dr["FBillCode"].ToString());

                        // Once every order is spent, the remaining outstanding rows are left for
                        // later orders rather than being read.
                        if (startIndex >= currentShopPayOrders.Count)
                        {
                            break;
                        }
                    }
                    // Whatever is left, including the partial remainder of the current order (5 in
                    // the example above), is stored as an IsMatch=0 row with serial id 0 and empty
                    // codes. The next GetCashPayOrder reloads it as a carried-over order.
                    if (startIndex < currentShopPayOrders.Count)
                    {
                        for (; startIndex < currentShopPayOrders.Count; startIndex++)
                        {
                            var newRow = BalanceSerialData.NewRow();
                            newRow["FCheckSerialId"] = 0;
                            newRow["FBalanceAmt"] = currentShopPayOrders[startIndex].FCashAmount;
                            newRow["FFromSerialNumber"] = currentShopPayOrders[startIndex].FSerials;
                            newRow["FFromCashPayOrderId"] = currentShopPayOrders[startIndex].FCashPayOrderId;
                            newRow["IsMatch"] = 0;
                            newRow["FCreateTime"] = DateTime.Now;
                            newRow["FBillCode"] = "";
                            newRow["FCheckCode"] = "";
                            newRow["FShopId"] = Convert.ToInt32(shopId.ToString());
                            BalanceSerialData.Rows.Add(newRow);
                        }

                    }

                }
            }

            // Positive-phase rows must be in the table before the roll-ups, which read the balance
            // table, and before the refund query, which reads the unmatched rows just written.
            DBUtils.BulkInserts(Context, BalanceSerialData);


            // Order matters: serial totals come from balance rows, detail totals from serial rows,
            // header totals from detail rows.
            UpdateDetailIdSerials(DetailIdSerials);
            UpdateDetailsTakedIn(DetailCodes);
            UpdateBillsTakedIn(BillCodes);

            // The sets are emptied so the refund phase rolls up only what it touches itself.
            DetailIdSerials.Clear();
            DetailCodes.Clear();
            BillCodes.Clear();

            #region 退款挂账
            // A fresh DataTable so that rows already inserted by the positive phase are not
            // inserted a second time.
            BalanceSerialData = CreateSerialBalabceTable();
            //分门店处理
            foreach (var item in CashPayOrdersByShopId)
            {
                var shopId = item.Key;
                // Only negative (refund) orders here. The same grouping is enumerated again, and
                // because the positive phase built new objects, its changes to FCashAmount do not
                // affect these values.
                var currentShopPayOrders = item.Where(s => Convert.ToDecimal(s["FCashAmount"].ToString()) < 0).Select(s => new CashPayOrderAmtBalanceData()
                {
                    FCashPayOrderId = Convert.ToInt32(s["FCashPayOrderId"].ToString()),
                    FSerials = (s["FSerialNumber"] == null ? "" : s["FSerialNumber"]).ToString(),
                    FCashAmount = Convert.ToDecimal(s["FCashAmount"].ToString()),
                }).ToList();


                //获取下负数的结账记录，即为退款记录
                var sql = $@"/*dialect*/select a.FFromCashPayOrderId,a.FShopId,a.FBillCode,a.FCheckCode,a.FCheckSerialId,a.FFromSerialNumber,a.FBalanceAmt,a.IsMatch,a.FCreateTime
                    from POS_BILL_IncomeChk_balance a
                    where a.FShopId=@FShopId and a.ismatch=0
                    union all
                    select a.FFromCashPayOrderId,a.FShopId,a.FBillCode,a.FCheckCode,a.FCheckSerialId,a.FFromSerialNumber,a.FBalanceAmt,a.IsMatch,a.FCreateTime
                    from POS_BILL_IncomeChk_balance a
                    inner join POS_BILL_IncomeChk b on a.FBillCode=b.FBillCode
                    where b.IsSettle=0 and a.FShopId=@FShopId and a.ismatch=1
                    order by ismatch,FCreateTime desc,FCheckCode desc";
                //抵用记录
                var parames = new List<SqlParam>();
                parames.Add(new SqlParam("@FShopId", KDDbType.Int32, Convert.ToInt32(shopId.ToString())));

                //台位消费验证，正常来说线上数据肯定已经抵用完了，
                //但可能存在修改金额等问题，会造成扣减的数据倒挂
                //所以按顺序一次抵扣往后给
                using (var dr = DBUtils.ExecuteReader(Context, sql, parames))
                {
                    foreach (var cashOrder in currentShopPayOrders)
                    {
                        // Keeps taking candidates while the refund is still negative and rows
                        // remain; when the rows run out, the code below records what is left.
                        while (cashOrder.FCashAmount < 0 && dr.Read())
                        {
                            //如果已经不足以要等于0
                            if (cashOrder.FCashAmount >= 0) break;

                            // The offset row copies the candidate's serial id, codes, origin order
                            // and IsMatch, so the negative amount lands on the same serial and
                            // bill as the amount it cancels.
                            var newRow = BalanceSerialData.NewRow();
                            newRow["FFromSerialNumber"] = dr["FFromSerialNumber"];
                            newRow["FFromCashPayOrderId"] = dr["FFromCashPayOrderId"];

                            newRow["FCheckSerialId"] = dr["FCheckSerialId"];
                            newRow["IsMatch"] = dr["IsMatch"];
                            newRow["FCreateTime"] = DateTime.Now;
                            newRow["FBillCode"] = dr["FBillCode"];
                            newRow["FCheckCode"] = dr["FCheckCode"];
                            newRow["FShopId"] = dr["FShopId"];

                            // Example: a refund of -30 against a candidate of 20 gives -30 + 20 =
                            // -10 ≤ 0, so the row records -20 and the refund becomes -10. A next
                            // candidate of 25 gives 15 > 0, so the row records -10 and the loop
                            // ends.
                            var actualSysPayAmt = Convert.ToDecimal(dr["FBalanceAmt"]);//退款

                            //如已【消费的-退款<=0】则抵扣退款，否则用判定出来的值即可
                            if ((cashOrder.FCashAmount + actualSysPayAmt) <= 0)
                            {
                                newRow["FBalanceAmt"] = -actualSysPayAmt;
                            }
                            else
                            {
                                newRow["FBalanceAmt"] = cashOrder.FCashAmount;
                            }

                            // For unmatched candidates this adds serial id 0, which matches no
                            // serial row in UpdateDetailIdSerials.
                            DetailIdSerials.Add(newRow["FCheckSerialId"].ToString());
                            DetailCodes.Add(dr["FCheckCode"].ToString());
                            BillCodes.Add(dr["FBillCode"].ToString());

                            BalanceSerialData.Rows.Add(newRow);

                            //扣掉此次退款
                            cashOrder.FCashAmount = cashOrder.FCashAmount + actualSysPayAmt;
                        }

                        //已经没有支付记录了但查询里面还是不够
                        if (cashOrder.FCashAmount < 0)
                        {
                            var newRow = BalanceSerialData.NewRow();
                            newRow["FCheckSerialId"] = 0;
                            newRow["FBalanceAmt"] = cashOrder.FCashAmount;
                            newRow["FFromSerialNumber"] = cashOrder.FSerials;
                            newRow["FFromCashPayOrderId"] = cashOrder.FCashPayOrderId;
                            newRow["IsMatch"] = 0;
                            newRow["FCreateTime"] = DateTime.Now;
                            newRow["FBillCode"] = "";
                            newRow["FCheckCode"] = "";
                            newRow["FShopId"] = Convert.ToInt32(shopId.ToString());
                            BalanceSerialData.Rows.Add(newRow);
                        }
                    }
                }
            }
            // The refund rows must be stored before the roll-ups below read them from the balance
            // table.
            DBUtils.BulkInserts(Context, BalanceSerialData);

            UpdateDetailIdSerials(DetailIdSerials);
            UpdateDetailsTakedIn(DetailCodes);
            UpdateBillsTakedIn(BillCodes);
            #endregion
        }

        /// <summary>
        /// Sets each serial row's received amount to the sum of every balance row linked to it,
        /// positive and negative; rows 20 and -5 give 15. The ids are joined unquoted as numbers,
        /// and an empty set returns early.
        /// </summary>
        void UpdateDetailIdSerials(HashSet<string> DetailIdSerials)
        {
            if (DetailIdSerials.Count <= 0) return;
            var sql = $@"/*dialect*/Update a set a.FShopDayTakedIn=b.FBalanceAmt
            from  POS_BILL_IncomeChk_serial a
            inner join 
            (
            select a.FID FID,sum(b.FBalanceAmt) as FBalanceAmt from  POS_BILL_IncomeChk_serial a
            inner join POS_BILL_IncomeChk_balance b on a.FID=b.FCheckSerialId
            where a.FID in ({string.Join(",", DetailIdSerials)})
            group by a.FID
            ) b on b.FID=a.FID
            where a.FID in ({string.Join(",", DetailIdSerials)})
            ";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Sets each detail row's received amount to the sum of its serial rows; serial rows of 15
        /// and 10 give 25. Codes are quote-escaped, then joined by commas, and each comma is then
        /// replaced by ',' to build the quoted IN list.
        /// </summary>
        void UpdateDetailsTakedIn(HashSet<string> DetailCodes)
        {
            if (DetailCodes.Count <= 0) return;
            var sql = $@"/*dialect*/Update a set a.FShopDayTakedIn=b.FShopDayTakedIn
            from  POS_BILL_IncomeChk_Dtl a
            inner join 
            (
            select a.FCheckCode,sum(b.FShopDayTakedIn) as FShopDayTakedIn from  POS_BILL_IncomeChk_Dtl a
            inner join POS_BILL_IncomeChk_serial b on a.FCheckCode=b.FCheckCode
            where a.FCheckCode in ('{string.Join(",", DetailCodes.Select(c => (c ?? "").Replace("'", "''"))).Replace(",", "','")}')
            group by a.FCheckCode
            ) b on b.FCheckCode=a.FCheckCode
            where a.FCheckCode in ('{string.Join(",", DetailCodes.Select(c => (c ?? "").Replace("'", "''"))).Replace(",", "','")}')
            ";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Sets each listed header to the sum of its detail rows; an empty set returns without
        /// touching the database.
        /// </summary>
        void UpdateBillsTakedIn(HashSet<string> BillCodes)
        {
            if (BillCodes.Count <= 0) return;
            var sql = $@"/*dialect*/Update a set a.FBusTakedIn=b.FShopDayTakedIn
            from  POS_BILL_IncomeChk a
            inner join 
            (
            select a.FBillCode,sum(b.FShopDayTakedIn) as FShopDayTakedIn from  POS_BILL_IncomeChk a
            inner join POS_BILL_IncomeChk_Dtl b on a.FBillCode=b.FBillCode
            where a.FBillCode in ('{string.Join(",", BillCodes).Replace(",", "','")}')
            group by a.FBillCode
            ) b on b.FBillCode=a.FBillCode
            where a.FBillCode in ('{string.Join(",", BillCodes).Replace(",", "','")}')
            ";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Same header roll-up for the single bill code built from busDate.
        /// </summary>
        void UpdateBillsTakedIn(DateTime busDate)
        {
            string billCode = GetBillCode(busDate);
            var sql = $@"/*dialect*/Update a set a.FBusTakedIn=b.FShopDayTakedIn
            from  POS_BILL_IncomeChk a
            inner join 
            (
            select a.FBillCode,sum(b.FShopDayTakedIn) as FShopDayTakedIn from  POS_BILL_IncomeChk a
            inner join POS_BILL_IncomeChk_Dtl b on a.FBillCode=b.FBillCode
            where a.FBillCode = '{billCode}'
            group by a.FBillCode
            ) b on b.FBillCode=a.FBillCode
            where a.FBillCode = '{billCode}'
            ";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// 食神pos银行挂账计算
        /// </summary>
        /// <param name="busDate"></param>
        void CalculateBankAmt(DateTime busDate)
        {

            // Datatype 3 selects the bank transaction list for the whole company;
            // GetCompanyPaySerialData reads it page by page.
            var ds = GetCompanyPaySerialData(busDate, 3);

            string billCode = GetBillCode(busDate);

            // The transactions are loaded into a session temp table; the SQL below drops that
            // table itself.
            string tblSerial = CreateCheckSerialAndData(ds);
            // #serialdata holds one row per serial row, bank pay record and matched transaction,
            // with amount 0 where nothing matches. The update then gives each category-113 serial
            // row the sum of those amounts and comma-joined reference numbers and depositors.
            // STUFF(..., 1, 1, '') strips the leading comma, so ",A,B" becomes "A,B". The update
            // joins on the POS bill id, and its WHERE clause limits it to this bill and category.
            var sql = $@"/*dialect*/select * into #serialdata
                                              from (select a.fposbillid,a.fshopid,pb.FRefernumber,isnull(cs.FSerialAmt,0) as amt,cs.FBnkDepositor from POS_BILL_IncomeChk_serial a
                                              left join POS_BankBillPay pb on pb.fbillid=a.fposbillid
                                              left join  {tblSerial} cs on pb.FRefernumber=cs.FSerialNumber
                                              where a.FSettleCategory=113 and a.FBillCode='{billCode}') a;
                                              
                                              
                                              update a set a.FShopDayTakedIn=b.famt,a.FSerial=b.fserialnumber,a.FBnkDepositor=b.FBnkDepositor
                                              from POS_BILL_IncomeChk_serial a
                                              inner join
                                              (
                                              select a.fposbillid,a.fshopid,
                                              stuff((select ',' + t.FRefernumber from #serialdata as t where a.fposbillid = t.fposbillid and  a.fshopid = t.fshopid 
                                              for xml path('')), 1, 1, '') as fserialnumber,
                                              stuff((select ',' + t.FBnkDepositor from #serialdata as t where a.fposbillid = t.fposbillid and  a.fshopid = t.fshopid 
                                              for xml path('')), 1, 1, '') as FBnkDepositor,
                                              sum(a.amt) as famt
                                              from
                                              #serialdata a
                                              group by a.fposbillid,a.fshopid
                                              )
                                              b on b.fposbillid=a.fposbillid 
                                              where a.FSettleCategory=113 and a.FBillCode='{billCode}';
                                              
                                              drop table {tblSerial};
                                              drop table #serialdata;";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Variant used by RefreshCheckDetails that asks the pay service once per mapped shop value
        /// and limits both the select and the update to the given check codes.
        /// </summary>
        void CalculateBankAmt(DateTime busDate, List<DynamicObject> details)
        {
            if (details.Count < 0) throw new Exception("无明细数据");
            // STRVALUE is the shop's option value from GetCheckMappingShopIds; it is sent to the
            // pay service as its shopid.
            var shopIds = details.Select(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "STRVALUE")).ToList();
            var ds = GetCompanyPaySerialData(busDate, shopIds, 3);

            string billCode = GetBillCode(busDate);

            string tblSerial = CreateCheckSerialAndData(ds);

            var detailCodes = details.Select(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "FCheckCode")).ToList();

            // Appended to both the select into #serialdata and the update, so serial rows outside
            // the chosen details are left unchanged.
            var checkCodeCondition = $"and a.FCheckCode in ('{string.Join("','", detailCodes.Select(c => (c ?? "").Replace("'", "''")))}')";

            var sql = $@"/*dialect*/select * into #serialdata
                                              from (select a.fposbillid,a.fshopid,pb.FRefernumber,isnull(cs.FSerialAmt,0) as amt,cs.FBnkDepositor from POS_BILL_IncomeChk_serial a
                                              left join POS_BankBillPay pb on pb.fbillid=a.fposbillid
                                              left join  {tblSerial} cs on pb.FRefernumber=cs.FSerialNumber
                                              where a.FSettleCategory=113 and a.FBillCode='{billCode}' {checkCodeCondition}) a;
                                              
                                              
                                              update a set a.FShopDayTakedIn=b.famt,a.FSerial=b.fserialnumber,a.FBnkDepositor=b.FBnkDepositor
                                              from POS_BILL_IncomeChk_serial a
                                              inner join
                                              (
                                              select a.fposbillid,a.fshopid,
                                              stuff((select ',' + t.FRefernumber from #serialdata as t where a.fposbillid = t.fposbillid and  a.fshopid = t.fshopid 
                                              for xml path('')), 1, 1, '') as fserialnumber,
                                              stuff((select ',' + t.FBnkDepositor from #serialdata as t where a.fposbillid = t.fposbillid and  a.fshopid = t.fshopid 
                                              for xml path('')), 1, 1, '') as FBnkDepositor,
                                              sum(a.amt) as famt
                                              from
                                              #serialdata a
                                              group by a.fposbillid,a.fshopid
                                              )
                                              b on b.fposbillid=a.fposbillid 
                                              where a.FSettleCategory=113 and a.FBillCode='{billCode}' {checkCodeCondition};
                                              
                                              drop table {tblSerial};
                                              drop table #serialdata;";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// 微信挂账计算
        /// </summary>
        void CalculateWxAmt(DateTime busDate)
        {

            // Datatype 1 selects the list matched here against POS_WXPayBill transaction ids for
            // category 111.
            var ds = GetCompanyPaySerialData(busDate, 1);
            string billCode = GetBillCode(busDate);

            string tblSerial = CreateCheckSerialAndData(ds);
            // Only POS_WXPayBill rows with FOrderState = 2 are joined. A serial row without such a
            // row still appears with a null serial number and amount 0. The update writes the
            // received amount and the comma-joined transaction ids but not FBnkDepositor.
            var sql = $@"/*dialect*/select * into #serialdata
                                  from (select a.fposbillid,a.fshopid,pw.Ftransaction_id FSerialNumber,isnull(cs.FSerialAmt,0) as amt from POS_BILL_IncomeChk_serial a
                                  left join POS_WXPayBill pw on pw.fbillid=a.fposbillid and pw.FOrderState = 2
                                  left join  {tblSerial} cs on pw.Ftransaction_id=cs.FSerialNumber
                                  where a.FSettleCategory=111 and a.FBillCode='{billCode}') a;
                                  
                                  
                                  update a set a.FShopDayTakedIn=b.famt,a.FSerial=b.fserialnumber
                                  from POS_BILL_IncomeChk_serial a
                                  inner join(select a.fposbillid,a.fshopid,
                                  stuff((select ',' + t.FSerialNumber from #serialdata as t where a.fposbillid = t.fposbillid and  a.fshopid = t.fshopid 
                                  for xml path('')), 1, 1, '') as fserialnumber,sum(a.amt) as famt
                                  from
                                  #serialdata a
                                  group by a.fposbillid,a.fshopid) b on b.fposbillid=a.fposbillid 
                                  where a.FSettleCategory=111 and a.FBillCode='{billCode}';
                                  
                                  drop table {tblSerial};
                                  drop table #serialdata;";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Per-shop, per-check-code variant of CalculateWxAmt used by RefreshCheckDetails.
        /// </summary>
        void CalculateWxAmt(DateTime busDate, List<DynamicObject> details)
        {
            if (details.Count < 0) throw new Exception("无明细数据");

            var shopIds = details.Select(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "STRVALUE")).ToList();
            // One pay-service request per shop value, each asking for the whole list in a single
            // page.
            var ds = GetCompanyPaySerialData(busDate, shopIds, 1);

            string billCode = GetBillCode(busDate);

            string tblSerial = CreateCheckSerialAndData(ds);

            var detailCodes = details.Select(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "FCheckCode")).ToList();

            // The same filter is applied to the select and to the update.
            var checkCodeCondition = $"and a.FCheckCode in ('{string.Join("','", detailCodes.Select(c => (c ?? "").Replace("'", "''")))}')";

            var sql = $@"/*dialect*/select * into #serialdata
                                  from (select a.fposbillid,a.fshopid,pw.Ftransaction_id FSerialNumber,isnull(cs.FSerialAmt,0) as amt from POS_BILL_IncomeChk_serial a
                                  left join POS_WXPayBill pw on pw.fbillid=a.fposbillid and pw.FOrderState = 2
                                  left join  {tblSerial} cs on pw.Ftransaction_id=cs.FSerialNumber
                                  where a.FSettleCategory=111 and a.FBillCode='{billCode}' {checkCodeCondition}) a;
                                  
                                  update a set a.FShopDayTakedIn=b.famt,a.FSerial=b.fserialnumber
                                  from POS_BILL_IncomeChk_serial a
                                  inner join(select a.fposbillid,a.fshopid,
                                  stuff((select ',' + t.FSerialNumber from #serialdata as t where a.fposbillid = t.fposbillid and  a.fshopid = t.fshopid 
                                  for xml path('')), 1, 1, '') as fserialnumber,sum(a.amt) as famt
                                  from
                                  #serialdata a
                                  group by a.fposbillid,a.fshopid) b on b.fposbillid=a.fposbillid 
                                  where a.FSettleCategory=111 and a.FBillCode='{billCode}' {checkCodeCondition};
                                  
                                  drop table {tblSerial};
                                  drop table #serialdata;";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// 支付宝挂账计算
        /// </summary>
        void CalculateAliPayAmt(DateTime busDate)
        {

            // Datatype 2 selects the list matched here against POS_AliPayBill_V2 trade numbers for
            // category 110.
            var ds = GetCompanyPaySerialData(busDate, 2);
            string billCode = GetBillCode(busDate);

            string tblSerial = CreateCheckSerialAndData(ds);

            // Only POS_AliPayBill_V2 rows with FState = 3 are joined. The rest follows
            // CalculateWxAmt: the amount is summed per POS bill and shop, the trade numbers are
            // comma-joined, and both temp tables are dropped at the end.
            var sql = $@"/*dialect*/select * into #serialdata
                                  from (select a.fposbillid,a.fshopid,pa.FTrade_no FSerialNumber,isnull(cs.FserialAmt,0) as amt from POS_BILL_IncomeChk_serial a
                                  left join POS_AliPayBill_V2 pa on pa.fbillid=a.fposbillid and pa.FState = 3
                                  left join  {tblSerial} cs on pa.FTrade_no=cs.FSerialNumber
                                  where a.FSettleCategory=110 and a.FBillCode='{billCode}') a;
                                  
                                  
                                  update a set a.FShopDayTakedIn=b.famt,a.FSerial=b.fserialnumber
                                  from POS_BILL_IncomeChk_serial a
                                  inner join(select a.fposbillid,a.fshopid,
                                  stuff((select ',' + t.fserialnumber from #serialdata as t where a.fposbillid = t.fposbillid and  a.fshopid = t.fshopid 
                                  for xml path('')), 1, 1, '') as fserialnumber,sum(a.amt) as famt
                                  from
                                  #serialdata a
                                  group by a.fposbillid,a.fshopid) b on b.fposbillid=a.fposbillid 
                                  where a.FSettleCategory=110 and a.FBillCode='{billCode}';
                                  
                                  drop table {tblSerial};
                                  drop table #serialdata;";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Per-shop, per-check-code variant of CalculateAliPayAmt used by RefreshCheckDetails.
        /// </summary>
        void CalculateAliPayAmt(DateTime busDate, List<DynamicObject> details)
        {
            if (details.Count < 0) throw new Exception("无明细数据");
            var shopIds = details.Select(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "STRVALUE")).ToList();
            // One pay-service request per shop value, as in the other per-shop variants.
            var ds = GetCompanyPaySerialData(busDate, shopIds, 2);

            string billCode = GetBillCode(busDate);

            string tblSerial = CreateCheckSerialAndData(ds);

            var detailCodes = details.Select(s => IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(s, "FCheckCode")).ToList();

            // The same filter is applied to the select and to the update.
            var checkCodeCondition = $"and a.FCheckCode in ('{string.Join("','", detailCodes.Select(c => (c ?? "").Replace("'", "''")))}')";
            var sql = $@"/*dialect*/select * into #serialdata
                                  from (select a.fposbillid,a.fshopid,pa.FTrade_no FSerialNumber,isnull(cs.FserialAmt,0) as amt from POS_BILL_IncomeChk_serial a
                                  left join POS_AliPayBill_V2 pa on pa.fbillid=a.fposbillid and pa.FState = 3
                                  left join  {tblSerial} cs on pa.FTrade_no=cs.FSerialNumber
                                  where a.FSettleCategory=110 and a.FBillCode='{billCode}' {checkCodeCondition}) a;
                                  
                                  update a set a.FShopDayTakedIn=b.famt,a.FSerial=b.fserialnumber
                                  from POS_BILL_IncomeChk_serial a
                                  inner join(select a.fposbillid,a.fshopid,
                                  stuff((select ',' + t.fserialnumber from #serialdata as t where a.fposbillid = t.fposbillid and  a.fshopid = t.fshopid 
                                  for xml path('')), 1, 1, '') as fserialnumber,sum(a.amt) as famt
                                  from
                                  #serialdata a
                                  group by a.fposbillid,a.fshopid) b on b.fposbillid=a.fposbillid 
                                  where a.FSettleCategory=110 and a.FBillCode='{billCode}' {checkCodeCondition};
                                  
                                  drop table {tblSerial};
                                  drop table #serialdata;";
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// Sends the consumed remote order ids to the platform API. An empty list returns without a
        /// request, and any response code other than "1" throws.
        /// </summary>
        void BackChangeCashDataStatus(List<int> orders)
        {
            if (orders.Count <= 0) return;

            string resultData;
            var helper = new ShopIncomeApiHelper();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string apiPath = $"Income/DepositOpen/BackChangeCashDataStatus";
            // Built from the platform base URL in settings, so settings must be loaded.
            var url = $"{settings.FPlatformOpenUrl}/{apiPath}";

            dic["companyid"] = settings.FCompanyId;
            // A new GUID is sent as nonce_str on each request, so no two requests reuse the same
            // nonce.
            dic["nonce_str"] = Guid.NewGuid().ToString();
            // Ids are sent comma-joined, e.g. [12, 15] becomes "12,15".
            dic["orders"] = string.Join(",", orders);

            // The platform secret goes to the helper together with the parameters; the raw
            // response text is parsed as JSON below.
            resultData = helper.GetOpenApiData(url, dic, settings.FPlatformSecret, OpenApiHttpMethod.Post);

            JObject posDatas = JsonConvert.DeserializeObject<JObject>(resultData);
            if (posDatas["code"].ToString() != "1") { throw new Exception("回传数据失败"); }
        }

        /// <summary>
        /// Rolls up only the channel categories 110, 111 and 113 from serial to detail, because
        /// CalculateBalance has already rolled up the rows it touched. It then recomputes the
        /// header from all details of the bill.
        /// </summary>
        void UpdateDataAmt(DateTime busDate)
        {
            string billCode = GetBillCode(busDate);

            var sql = $@"/*dialect*/Update a set a.FShopDayTakedIn=b.FShopDayTakedIn
            from  POS_BILL_IncomeChk_Dtl a
            inner join 
            (
            select a.FCheckCode,sum(b.FShopDayTakedIn) as FShopDayTakedIn from  POS_BILL_IncomeChk_Dtl a
            inner join POS_BILL_IncomeChk_serial b on a.FCheckCode=b.FCheckCode
            where a.FSettleCategory in (110,111,113) and a.FBillCode='{billCode}'
            group by a.FCheckCode
            ) b on b.FCheckCode=a.FCheckCode
            where a.FSettleCategory in (110,111,113) and a.FBillCode='{billCode}'
            ";
            // Must run before the header update, which sums the detail amounts written here.
            DBUtils.Execute(Context, sql);

            sql = $@"/*dialect*/Update a set a.FBusTakedIn=b.FShopDayTakedIn
            from  POS_BILL_IncomeChk a
            inner join 
            (
            select a.FBillCode,sum(b.FShopDayTakedIn) as FShopDayTakedIn from  POS_BILL_IncomeChk a
            inner join POS_BILL_IncomeChk_Dtl b on a.FBillCode=b.FBillCode
            where a.FBillCode='{billCode}'
            group by a.FBillCode
            ) b on b.FBillCode=a.FBillCode
            where a.FBillCode='{billCode}'
            ";
            DBUtils.Execute(Context, sql);
        }


        /// <summary>
        /// Returns the orders to allocate: first the local unmatched balance rows, which are read
        /// and then deleted, then every order from the platform API. Because the local rows come
        /// first, CalculateBalance spends carried-over amounts before new ones. Deleting them is
        /// safe only inside the surrounding transaction, since CalculateBalance writes any unspent
        /// remainder back.
        /// </summary>
        List<Dictionary<string, object>> GetCashPayOrder()
        {
            List<Dictionary<string, object>> ds = new List<Dictionary<string, object>>();
            // Reset on each call so that only the orders fetched now are reported back later.
            CurrentCheckingCashPayOrder = new List<Dictionary<string, object>>();
            string resultData;
            var helper = new ShopIncomeApiHelper();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string apiPath = $"Income/DepositOpen/GetAllCheckCashOrders";

            var url = $"{settings.FPlatformOpenUrl}/{apiPath}";

            dic["companyid"] = settings.FCompanyId;

            dic["shopid"] = "";
            dic["nonce_str"] = Guid.NewGuid().ToString();
            resultData = helper.GetOpenApiData(url, dic, settings.FPlatformSecret, OpenApiHttpMethod.Post);

            JObject responseJson = JsonConvert.DeserializeObject<JObject>(resultData);
            // A response code other than "1" throws with the remote msg text, before any local
            // rows are read or deleted.
            if (responseJson["code"].ToString() != "1") { throw new Exception($"食神云访问错误,{((JObject)responseJson)["msg"].ToString()},请确认参数设置正确！系统管理->集成平台->金蝶食神云参数配置"); }
            var datas = responseJson["result"];

            //本地的
            var sqlLoc = $@"/*dialect*/select a.FShopId,a.FFromSerialNumber,a.FBalanceAmt as FBalanceAmt,a.FFromCashPayOrderId from POS_BILL_IncomeChk_balance a 
                                where a.IsMatch=0";

            // Read before the delete below, so these amounts survive in memory as orders.
            DynamicObjectCollection balanceList = DBUtils.ExecuteDynamicObject(Context, sqlLoc);

            //都先删除未匹配到的数据
            sqlLoc = $@"/*dialect*/delete POS_BILL_IncomeChk_balance
                                where IsMatch=0";
            DBUtils.Execute(Context, sqlLoc);

            foreach (var item in balanceList)
            {
                Dictionary<string, object> currentOrder = new Dictionary<string, object>();
                currentOrder["FShopId"] = item["FShopId"];
                currentOrder["FCashPayOrderId"] = item["FFromCashPayOrderId"];
                currentOrder["FSerialNumber"] = item["FFromSerialNumber"];
                // Local amounts are stored as decimals and remote ones as strings;
                // CalculateBalance converts both through ToString.
                currentOrder["FCashAmount"] = Convert.ToDecimal(item["FBalanceAmt"]);
                ds.Add(currentOrder);
            }
            //从在线获取获取

            if (datas.HasValues)
            {
                foreach (var item in datas)
                {
                    var currentData = new Dictionary<string, object>();
                    //单据信息
                    currentData["FCashPayOrderId"] = item["FID"];
                    // FShopId is kept as text so it groups with local rows under the same string
                    // key in CalculateBalance.
                    currentData["FShopId"] = ((JObject)item)["FShopId"].ToString();
                    currentData["FSerialNumber"] = ((JObject)item)["FSerialNumber"].ToString();
                    currentData["FCashAmount"] = ((JObject)item)["FCashAmount"].ToString();
                    ds.Add(currentData);
                    // Only remote orders are added here, so only their ids are reported back by
                    // CreateCheckBill.
                    CurrentCheckingCashPayOrder.Add(currentData);
                }
            }



            return ds;
        }

        /// <summary>
        /// Fetches all transactions of one type for the whole company on a date, 1000 per page.
        /// Each call returns rows with FSerialNumber, FSerialAmt and an empty FBnkDepositor.
        /// </summary>
        List<Dictionary<string, object>> GetCompanyPaySerialData(DateTime busDate, int datatype = 0)
        {
            List<Dictionary<string, object>> ds = new List<Dictionary<string, object>>();

            Dictionary<string, string> dic = new Dictionary<string, string>();

            ShopIncomeApiHelper helper = new ShopIncomeApiHelper();
            string apiPath = "pubController/getCompanyPayList.action";
            int pageSize = 1000;

            var url = $"{settings.FPayServiceOpenUrl}/{apiPath}";

            string resultData;
            dic["companyid"] = settings.FCompanyId;
            dic["date"] = busDate.ToString("yyyy-MM-dd");
            dic["datatype"] = datatype.ToString();
            dic["pagesize"] = pageSize.ToString();
            dic["shopid"] = "";
            int pageno = 1;
            // Paging stops at the first page with fewer than 1000 rows. 2500 rows take three
            // requests (1000, 1000, 500). Exactly 2000 rows take a fourth request that returns 0.
            while (true)
            {
                dic["pageno"] = pageno.ToString();
                dic["nonce_str"] = Guid.NewGuid().ToString();
                resultData = helper.GetOpenApiData(url, dic, settings.FPayServiceSecret, OpenApiHttpMethod.Post);

                JObject responseJson = JsonConvert.DeserializeObject<JObject>(resultData);
                // A response code other than "1" throws with the remote message, which discards
                // the pages already read.
                if (responseJson["code"].ToString() != "1") { throw new Exception($"支付服务访问错误,{((JObject)responseJson)["message"].ToString()},请确认参数设置正确！系统管理->集成平台->金蝶食神云参数配置"); }
                var datas = responseJson["payDataList"];
                foreach (var item in datas)
                {
                    var currentData = new Dictionary<string, object>();
                    currentData["FSerialNumber"] = item["Ftrade_no"].ToString();
                    // Amounts are converted to decimal here; the per-shop overload instead keeps
                    // the raw token and leaves the conversion to CreateCheckSerialAndData.
                    currentData["FSerialAmt"] = Convert.ToDecimal(item["Ftotal_amt"].ToString());
                    currentData["FBnkDepositor"] = "";
                    ds.Add(currentData);
                }

                if (datas.Count() < pageSize)
                {
                    break;
                }

                pageno++;
            }

            return ds;
        }


        /// <summary>
        /// Stages the rows' shop id, check code and category in a temp table and left-joins each
        /// shop's 'OptWXDeviceInfo' option. STRVALUE is '' when a shop has none, and
        /// RefreshCheckDetails skips those rows in every channel.
        /// </summary>
        List<DynamicObject> GetCheckMappingShopIds(List<DynamicObject> rows)
        {
            var tblShopId = CreateShopIdTempTable();
            var tblShopIdData = CreateCheckShopIdTable(tblShopId);
            foreach (var item in rows)
            {
                var row = tblShopIdData.NewRow();
                row["FShopId"] = IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<int>(item, "FShopId");
                row["FCheckCode"] = IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(item, "FCheckCode");
                // FSettleCategory is stored as text here; RefreshCheckDetails reads it back as an
                // int to choose the channel.
                row["FSettleCategory"] = IxbeNo.Core.MFG.EntityHelper.DataEntityExtend.GetDynamicValue<string>(item, "FSettleCategory");
                tblShopIdData.Rows.Add(row);
            }
            // Must be in place before the select below joins on it.
            DBUtils.BulkInserts(Context, tblShopIdData);
            var sql = $@"select s.FShopId,s.FCheckCode,s.FSettleCategory,isnull(o.STRVALUE,'') as STRVALUE
            from {tblShopId} s 
            left join SYS_OPTION o on o.FUSEORGID = s.FShopId and o.FNUMBER = 'OptWXDeviceInfo'
            ";

            return DBUtils.ExecuteDynamicObject(Context, sql).ToList();
        }

        /// <summary>
        /// Per-shop fetch: one request for each entry in shopids, each asking for a single page of
        /// up to 10000000 rows, so no paging loop is used. Raw tokens are stored and converted
        /// later in CreateCheckSerialAndData.
        /// </summary>
        List<Dictionary<string, object>> GetCompanyPaySerialData(DateTime busDate, List<string> shopids, int datatype = 0)
        {
            List<Dictionary<string, object>> ds = new List<Dictionary<string, object>>();

            Dictionary<string, string> dic = new Dictionary<string, string>();

            ShopIncomeApiHelper helper = new ShopIncomeApiHelper();
            string apiPath = "pubController/getCompanyPayList.action";
            var url = $"{settings.FPayServiceOpenUrl}/{apiPath}";

            string resultData;
            dic["companyid"] = settings.FCompanyId;
            dic["date"] = busDate.ToString("yyyy-MM-dd");
            dic["datatype"] = datatype.ToString();
            dic["pagesize"] = "10000000";

            foreach (var shopid in shopids)
            {
                dic["pageno"] = "1";
                dic["shopid"] = shopid;
                dic["nonce_str"] = Guid.NewGuid().ToString();
                resultData = helper.GetOpenApiData(url, dic, settings.FPayServiceSecret, OpenApiHttpMethod.Post);

                JObject responseJson = JsonConvert.DeserializeObject<JObject>(resultData);
                // A response code other than "1" throws with the remote message.
                if (responseJson["code"].ToString() != "1") { throw new Exception($"支付服务访问错误,{((JObject)responseJson)["message"].ToString()},请确认参数设置正确！系统管理->集成平台->金蝶食神云参数配置"); }
                var datas = responseJson["payDataList"];
                // An empty list for a shop adds nothing, and the next shop is fetched.
                if (datas.HasValues)
                {
                    foreach (var item in datas)
                    {
                        var currentData = new Dictionary<string, object>();
                        currentData["FSerialNumber"] = item["Ftrade_no"];
                        currentData["FSerialAmt"] = item["Ftotal_amt"];
                        ds.Add(currentData);
                    }
                }

            }
            return ds;
        }

        /// <summary>
        /// Columns match CreateShopIdTempTable, and the table is named after it so BulkInserts
        /// fills that temp table.
        /// </summary>
        DataTable CreateCheckShopIdTable(string tbl)
        {
            DataTable table = new DataTable(tbl);
            DataColumn colInt = new DataColumn("FShopId", typeof(int));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FSettleCategory", typeof(string));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FCheckCode", typeof(string));
            table.Columns.Add(colInt);
            return table;
        }

        /// <summary>
        /// Columns match CreateDetailChangeDataTempTable; the DataTable takes the temp table's name
        /// so BulkInserts targets it.
        /// </summary>
        DataTable CreateDtailChangeDataTable(string tbl)
        {
            DataTable table = new DataTable(tbl);
            DataColumn colInt = new DataColumn("FCheckCode", typeof(string));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FShopDayTakedIn", typeof(decimal));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FRemark", typeof(string));
            table.Columns.Add(colInt);
            return table;
        }

        /// <summary>
        /// Named after the real POS_BILL_IncomeChk_ReceiveDay table and holds only the two columns
        /// that UpdateReceivedDay fills.
        /// </summary>
        DataTable CreateReceivedDayTable()
        {
            DataTable table = new DataTable("POS_BILL_IncomeChk_ReceiveDay");
            DataColumn colInt = new DataColumn("BlncType", typeof(string));
            table.Columns.Add(colInt);
            colInt = new DataColumn("DayCount", typeof(int));
            table.Columns.Add(colInt);
            return table;
        }

        /// <summary>
        /// Named after the real balance table so BulkInserts writes allocation rows into it.
        /// FCheckSerialId 0 with IsMatch 0 marks an amount not yet tied to any serial row.
        /// </summary>
        DataTable CreateSerialBalabceTable()
        {
            DataTable table = new DataTable("POS_BILL_IncomeChk_balance");
            DataColumn colInt = new DataColumn("FCheckSerialId", typeof(int));
            table.Columns.Add(colInt);
            colInt = new DataColumn("IsMatch", typeof(int));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FBalanceAmt", typeof(decimal));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FShopId", typeof(int));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FBillCode", typeof(string));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FCheckCode", typeof(string));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FFromSerialNumber", typeof(string));
            table.Columns.Add(colInt);

            colInt = new DataColumn("FFromCashPayOrderId", typeof(int));
            table.Columns.Add(colInt);

            colInt = new DataColumn("FCreateTime", typeof(DateTime));
            table.Columns.Add(colInt);

            return table;
        }

        /// <summary>
        /// Columns match CreateCheckSerialTempTable; the name passed in is the generated temp table
        /// name.
        /// </summary>
        DataTable CreateSerialDataTempTable(string serialTempTableName)
        {
            DataTable table = new DataTable(serialTempTableName);
            DataColumn colInt = null;
            colInt = new DataColumn("FSerialNumber", typeof(string));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FSerialAmt", typeof(decimal));
            table.Columns.Add(colInt);
            colInt = new DataColumn("FBnkDepositor", typeof(string));
            table.Columns.Add(colInt);
            return table;
        }

        /// <summary>
        /// 创建门店参数体系临时表
        /// </summary>
        /// <returns></returns>
        string CreateShopIdTempTable()
        {
            // The columns match CreateCheckShopIdTable, and all three are NOT NULL, so every
            // staged row needs a shop id, category and check code.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("    (");
            builder.AppendLine("FShopId int NOT NULL,");
            builder.AppendLine("FSettleCategory VARCHAR(10) NOT NULL,");
            builder.AppendLine("FCheckCode VARCHAR(100) NOT NULL");
            builder.AppendLine("    )");

            return DBUtils.CreateSessionTemplateTable(Context, "FShopIdTable", builder.ToString());
        }

        /// <summary>
        /// FSerialNumber and FSerialAmt are NOT NULL, so every transaction row written into it
        /// needs both values.
        /// </summary>
        string CreateCheckSerialTempTable()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("    (");
            builder.AppendLine("FSerialNumber VARCHAR(100) NOT NULL,");
            builder.AppendLine("FSerialAmt decimal(23, 10) NOT NULL,");
            builder.AppendLine("FBnkDepositor VARCHAR(100) DEFAULT ''");
            builder.AppendLine("    )");

            return DBUtils.CreateSessionTemplateTable(Context, "CheckSerial", builder.ToString());
        }

        /// <summary>
        /// Holds the hand-entered amounts and remarks that UpdateCheckBill applies by check code.
        /// </summary>
        string CreateDetailChangeDataTempTable()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("    (");
            builder.AppendLine("FCheckCode VARCHAR(100) DEFAULT '',");
            builder.AppendLine("FShopDayTakedIn decimal(23, 10) NOT NULL DEFAULT (0),");
            builder.AppendLine("FRemark VARCHAR(100) DEFAULT ''");
            builder.AppendLine("    )");

            return DBUtils.CreateSessionTemplateTable(Context, "DetailChangeData", builder.ToString());
        }

        /// <summary>
        /// Creates the transaction temp table, fills it from the fetched list and returns its name;
        /// the calling SQL drops it. Amounts go through ToString and Convert.ToDecimal, which
        /// handles both decimal values and raw JSON tokens. FBnkDepositor is always written as ''.
        /// </summary>
        string CreateCheckSerialAndData(List<Dictionary<string, object>> list)
        {
            var serialTempTableName = CreateCheckSerialTempTable();

            var table = CreateSerialDataTempTable(serialTempTableName);
            foreach (var dict in list)
            {
                var row = table.NewRow();
                row["FSerialNumber"] = dict["FSerialNumber"].ToString();
                row["FSerialAmt"] = Convert.ToDecimal(dict["FSerialAmt"].ToString());
                row["FBnkDepositor"] = "";
                table.Rows.Add(row);
            }
            // The rows must be stored before the caller's SQL joins on them.
            DBUtils.BulkInserts(Context, table);

            return serialTempTableName;
        }

        /// <summary>
        /// One bill per business day: the code is the date as yyyyMMdd, so codes sort as text in
        /// date order, which the ordering in CalculateBalance relies on.
        /// </summary>
        string GetBillCode(DateTime busDate)
        {
            return busDate.ToString("yyyyMMdd"); ;
        }
    }
}
