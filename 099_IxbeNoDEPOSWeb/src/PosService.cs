/*
 * Receives POS requests, routes each by its action name and writes the posted JSON into POS tables
 * with SQL run through DBUtils. Process takes the second segment of the action name and calls one
 * of two single-row inserts for end-of-shift counts, or AddPosBill. Any exception from these
 * becomes a failed ResponseInfo. AddPosBill walks the bill header, its food lines with their
 * nested package items, and its payments. It takes ids from per-shop maximums through the Get...Id
 * helpers and runs every statement it built as one batch at the end. The Check... helpers are
 * count queries that report whether a matching row exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Log;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.App.Core;

using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm;
using Newtonsoft.Json.Linq;
using Kingdee.BOS.App.Data;
using System.Data;
using System.Globalization;

namespace IxbeNo.DE.POS.Web
{
    public class PosService : IPosService
    {
        private static CommonService common = new CommonService();
        private static NetWorkCtrlService netWorkCtrl = new NetWorkCtrlService();
        private const string NetCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";
        // AddPosBill reads its ids as the shop's maximum plus one before its batch writes them, so
        // bills are added one at a time.
        private static readonly object addPosBillLock = new object();
        #region POS 接口方法
        /// <summary>
        /// Dispatches on the segment after the first '/' of ActionName, lowercased, so
        /// "Pos/AddPosBill" selects "addposbill". An action name with no '/' makes ElementAt(1)
        /// throw, and that exception lands in the general catch below. The response starts with
        /// Result true and is set false only by a failed insert, an unknown action or an exception.
        /// </summary>
        public ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo res = new ResponseInfo { Result = true };

            {
                try
                {
                    bool retsult = false;
                    // The routing runs inside the callback that HandleToken invokes with the
                    // posted data. res and retsult are captured locals, so whatever the callback
                    // sets on res is what this method returns.
                    contactInfo.PostData.HandleToken(filter =>
                    {
                        switch (contactInfo.ActionName.Split('/').ElementAt(1).ToLower())
                        {
                            case "inserttrunendtable":
                                retsult = InsertPOSTrunEndTableCount(ctx, filter);
                                res.ReturnValue = "插入数据成功！";
                                // The insert methods return false both when no row was affected
                                // and when they caught a database error, so either case gets this
                                // same failure message.
                                if (!retsult)
                                {
                                    res.Result = false;
                                    res.ReturnValue = "插入数据失败！请检查数据格式是否正确，是否主键重复！";
                                }
                                break;
                            case "inserttrunenddata":
                                retsult = InsertPOSTrunEndDataCount(ctx, filter);
                                res.ReturnValue = "插入数据成功！";
                                if (!retsult)
                                {
                                    res.Result = false;
                                    res.ReturnValue = "插入数据失败！请检查数据格式是否正确，是否主键重复！";
                                }
                                break;
                            case "addposbill":
                                // An exception thrown by AddPosBill, such as for a duplicate bill
                                // number or an unknown food number, leaves the lock and reaches
                                // the catches below, giving Result false.
                                lock (addPosBillLock)
                                {
                                    res.ReturnValue = AddPosBill(ctx, filter);
                                }
                                break;
                            default:
                                res.ReturnValue = MessageHelper.BuildMessage(303);
                                res.Result = false;
                                break;
                        }
                    });
                }
                catch (CustomerException ex)
                {
                    // A CustomerException carries its own error code, which MessageHelper turns
                    // into the reply text. The whole contactInfo is serialized into the error log
                    // together with the exception.
                    Logger.Error("PosServiceError", KDObjectConverter.SerializeObject(contactInfo), ex);
                    res.Result = false;
                    res.ReturnValue = MessageHelper.BuildMessage(ex.errorCode);
                    
                }
                catch (Exception ex)
                {
                    // Any other exception, including the ones AddPosBill throws with its own
                    // message text, is returned as that message through BuildExceptionMessage.
                    Logger.Error("PosServiceError", KDObjectConverter.SerializeObject(contactInfo), ex);
                    res.Result = false;
                    res.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
                    
                }
            }
            return res;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo GetData(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo res = new ResponseInfo { Result = true };
            return res;
        }

        /// <summary>
        /// 推送数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo PostData(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo res = new ResponseInfo { Result = true };
            return res;
        }

        /// <summary>
        /// 数据库插入POS表POS_TrunEndTableCount
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static bool InsertPOSTrunEndTableCount(Context ctx, JToken filter)
        {
            // Reads eight fields from the filter token and writes them as one
            // POS_TrunEndTableCount row, with every value passed as a typed parameter. FMorecont
            // and FRecordCount go as Int64, and the shop day and operate date go as strings
            // exactly as sent.
            string synLogS = "";
            bool FReturn = true;

            string shopID = filter.GetValue<string>("FShopID");
            string shopDay = filter.GetValue<string>("FShopDay");
            string tablename = filter.GetValue<string>("FTableName");
            long morecont = filter.GetValue<long>("FMorecont");
            string stationNo = filter.GetValue<string>("FStationNo");
            string FIsEndDay = filter.GetValue<string>("FIsEndDay");
            long recordCount = filter.GetValue<long>("FRecordCount");
            string operate = filter.GetValue<string>("FOperateDate");

            StringBuilder sbInsertSql = new StringBuilder();
            sbInsertSql.AppendLine("INSERT INTO POS_TrunEndTableCount");
            sbInsertSql.AppendLine("  (FShopID        --门店ID");
            sbInsertSql.AppendLine("  , FShopDay      --营业日期");
            sbInsertSql.AppendLine("  , FTableName    --表名称");
            sbInsertSql.AppendLine("  , FMorecont     --更次");
            sbInsertSql.AppendLine("  , FStationNo    --工作站编号");
            sbInsertSql.AppendLine("  , FIsEndDay     --是否清机统计");
            sbInsertSql.AppendLine("  , FRecordCount  --记录条数");
            sbInsertSql.AppendLine("  , FOperateDate) --操作日期");
            // The INSERT takes its values from a SELECT of parameters with no FROM, which yields
            // exactly one row, so a successful call affects one row.
            sbInsertSql.AppendLine(" SELECT @FShopID, @FShopDay, @FTableName, @FMorecont, @FStationNo, @FIsEndDay, @FRecordCount, @FOperateDate ");
            List<SqlParam> pars = new List<SqlParam>();
            pars.Add(new SqlParam("@FShopID", DbType.String, shopID));
            pars.Add(new SqlParam("@FShopDay", DbType.String, shopDay));
            pars.Add(new SqlParam("@FTableName", DbType.String, tablename));
            pars.Add(new SqlParam("@FMorecont", DbType.Int64, morecont));
            pars.Add(new SqlParam("@FStationNo", DbType.String, stationNo));
            pars.Add(new SqlParam("@FIsEndDay", DbType.String, FIsEndDay));
            pars.Add(new SqlParam("@FRecordCount", DbType.Int64, recordCount));
            pars.Add(new SqlParam("@FOperateDate", DbType.String, operate));
            try
            {
                // Returns true only when at least one row was written. A database error, such as a
                // duplicate key, is caught below instead of propagating to Process.
                return DBUtils.Execute(ctx, sbInsertSql.ToString(), pars) > 0;
            }
            catch (Exception ex)
            {
                synLogS = "插入失败（POS_TrunEndTableCount）！" + ex.Message;
                Logger.Debug("InsertPOSTrunEndTableCount", synLogS);
                FReturn = false;
            }
            // The final return is reached only through the catch, so on that path it always yields
            // false. The error text goes to the debug log only, not back to the caller.
            return FReturn;
        }

        /// <summary>
        /// 数据库插入POS表POS_TrunEndDataCount(单据相关)
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static bool InsertPOSTrunEndDataCount(Context ctx, JToken filter)
        {
            // Writes one POS_TrunEndDataCount row from the filter. Shop, day, station, end-of-day
            // flag and operate date are string parameters, while the shift count and the five
            // amounts are written as literals into the SQL text.
            bool FReturn = true;
            string shopID = filter.GetValue<string>("FShopID");
            string shopDay = filter.GetValue<string>("FShopDay");
            string stationNo = filter.GetValue<string>("FStationNo");
            long morecont = filter.GetValue<long>("FMorecont");
            string FIsEndDay = filter.GetValue<string>("FIsEndDay");
            decimal billAmt = filter.GetValue<decimal>("FBillAmt");
            decimal serverAmt = filter.GetValue<decimal>("FServerAmt");
            decimal discAmt = filter.GetValue<decimal>("FDiscAmt");
            decimal kindAmt = filter.GetValue<decimal>("FKindAmt");
            decimal payAmt = filter.GetValue<decimal>("FPayAmt");
            string operate = filter.GetValue<string>("FOperateDate");

            StringBuilder sbInsertSql = new StringBuilder();
            sbInsertSql.AppendLine("INSERT INTO POS_TrunEndDataCount");
            // The column order here must match the SELECT list below position for position,
            // because the values are matched to columns by position, not by name.
            sbInsertSql.AppendLine("  (FShopID,FShopDay,FStationNo,FMorecont,FIsEndDay,FBillAmt,FServerAmt,FDiscAmt,FKindAmt,FPayAmt,FOperateDate) ");
            // The numbers are formatted into SQL with string.Format in the invariant culture, so a
            // decimal point is always a dot.
            sbInsertSql.AppendLine(string.Format(CultureInfo.InvariantCulture, " SELECT @FShopID, @FShopDay, @FStationNo, {0}, @FIsEndDay, {1}, {2}, {3}, {4}, {5}, @FOperateDate "
                                                , morecont, billAmt, serverAmt, discAmt, kindAmt, payAmt));
            // Only the five text values are parameters. Under a culture with a comma decimal
            // separator an amount of 12.50 would print as 12,50 and split into two SELECT values,
            // shifting every later column; the invariant formatting prints 12.50.
            List<SqlParam> pars = new List<SqlParam>();
            pars.Add(new SqlParam("@FShopID", DbType.String, shopID));
            pars.Add(new SqlParam("@FShopDay", DbType.String, shopDay));
            pars.Add(new SqlParam("@FStationNo", DbType.String, stationNo));
            pars.Add(new SqlParam("@FIsEndDay", DbType.String, FIsEndDay));
            pars.Add(new SqlParam("@FOperateDate", DbType.String, operate));
            try
            {
                return DBUtils.Execute(ctx, sbInsertSql.ToString(), pars) > 0;
            }
            catch (Exception ex)
            {
                string synLogS = "插入失败（POS_TrunEndDataCount）！" + ex.Message;
                Logger.Debug("POS_TrunEndDataCount", synLogS);
                // As in the table-count insert, failures are logged at debug level and reported
                // only as false.
                FReturn = false;
            }
            return FReturn;
        }

        
        /// <summary>
        /// Builds every insert for one bill into a single SQL text with its parameters and runs it
        /// as one batch at the end, so a validation exception thrown while building writes none of
        /// the bill's rows. billId and billStateId are read once. orderId is read once and counted
        /// up per food row. blncId is read once after the food rows and counted up per payment row.
        /// </summary>
        private ResponseInfo AddPosBill(Context ctx, JToken filter)
        {           
            ResponseInfo res = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            
            // These are method locals rather than lambda locals because the nested HandleToken
            // callbacks assign them and later code reads them, such as shopId and billId in the
            // payment rows.
            string roomNo = string.Empty;
            string shopDay = string.Empty;
            string remark = string.Empty;
            string billNo = string.Empty;
            int shopId = 0;
            int floorId = 0;
            int personNum = 0;
            int billId = 0;
            int billStateId = 0;
            decimal billAmt = 0;
            decimal invoiceAmt = 0;
            decimal saleAmt = 0;
            decimal discAmt = 0;
            decimal servAmt = 0;

            string FoodNo = string.Empty;
            string FoodName = string.Empty;
            string Remark = string.Empty;
            int FoodId = 0;
            int FoodType = 0;
            int Qty = 0;
            int CancelQty = 0;
            int FreeQty = 0;
            int FeelID = 0;
            int RequireID = 0;
            int orderId = 0;
            int blncId = 0;
            decimal Price = 0;
            decimal Amount = 0;
            decimal DiscAmt = 0;
            string BlncType = string.Empty;
            decimal Amt = 0;
            string feelsname = string.Empty;
            string pkfeelsname = string.Empty;
            string Message = "";

            // MainType, IsMain and MainOrderID link package items to their parent line. They are
            // reset for each body line below.
            int MainOrderID = 0; 
            int MainType = 1; 
            int IsMain = 0; 

            // sbSql and sqlParams collect the whole batch. Food and payment parameter names get
            // orderId or blncId as a suffix, so each name stays unique within the single command.
            StringBuilder sbSql = new StringBuilder();
            List<SqlParam> sqlParams = new List<SqlParam>();

            sbSql.Clear();
            filter["BillHeader"].HandleToken(billheader =>
            {
                shopId = billheader.GetValue<int>("ShopId");
                shopDay = billheader.GetValue<string>("ShopDay");
                billNo = billheader.GetValue<string>("BillNo");
                roomNo = billheader.GetValue<string>("RoomNo");
                floorId = billheader.GetValue<int>("FloorId");
                billAmt = billheader.GetValue<decimal>("BillAmt");
                invoiceAmt = billheader.GetValue<decimal>("InvoiceAmt");
                saleAmt = billheader.GetValue<decimal>("SaleAmt");
                discAmt = billheader.GetValue<decimal>("DiscAmt");
                servAmt = billheader.GetValue<decimal>("ServAmt");
                personNum = billheader.GetValue<int>("PersonNum");
                remark = billheader.GetValue<string>("Remark");

                // CheckBill compares the bill number against FNote, which is where the POS_bill
                // insert below stores it. A bill number that is already stored throws here, before
                // any SQL is built for this bill.
                if (CheckBill(ctx, billNo))
                {
                    Message = " 已经存在相同单据号的数据，请检查数据是否正确！ BillNo = '" + billNo + "'";
                    Logger.Error("AddPosBillError", Message);
                    throw new Exception(Message);
                }
                // A room number of "0" is stored as "000"; every other value passes through
                // unchanged.
                if (roomNo == "0")
                {
                    roomNo = "000";
                }
             
                // Both ids are the shop's current maximum plus one, or 1 for a shop with no rows.
                // For example, a shop whose highest BillID is 57 gets 58.
                billId = GetBillId(ctx, shopId);
                billStateId = GetBillstateId(ctx, shopId);

                sqlParams.Add(new SqlParam("@roomNo", DbType.String, roomNo));
                sqlParams.Add(new SqlParam("@shopDay", DbType.String, shopDay));
                sqlParams.Add(new SqlParam("@billNo", DbType.String, billNo));

                // POS_bill keeps the external bill number in FNote. ISENDDAY 1, ComNo 0 and
                // FSwitchFlag 1 are fixed values.
                sbSql.AppendLine(" INSERT INTO POS_bill (FShopID, BillID, BILLSTATEID, ISENDDAY, ComNo, RoomNo, ShopDay,FSwitchFlag,FNote) ");
                sbSql.AppendLine(string.Format(" VALUES ({0}, {1}, {2}, 1, 0, @roomNo, @shopDay, 1, @billNo) ; ", shopId, billId, billStateId));

                // The values map by position: OrderAmt takes SaleAmt, ServAmt takes ServAmt,
                // BillAmt takes BillAmt and AleastAmt takes InvoiceAmt. ActionTime and DoneTime
                // both take ShopDay, and STREAMID repeats billStateId. The remaining columns get
                // fixed values.
                sbSql.AppendLine(" INSERT INTO POS_BillState(BillID, BILLSTATEID, PersonNum,ActionTime,DoneTime,OrderAmt,DiscAmt,DiscCouponAmt,DiscPerAmt,ServAmt,BillAmt,");
                sbSql.AppendLine(" TeaNum,TeaPrice,RoomTotalAmt,RoomAmt,AleastAmt,FoodPlusAmt,FShopID,EMPID,BILLSTATE,MORECONT,DISCTYPE2,FSWITCHFLAG,STREAMID) ");
                sbSql.AppendLine(string.Format(CultureInfo.InvariantCulture, " VALUES ({0}, {1}, {2}, @shopDay, @shopDay, {3}, {4}, 0, 0, {5}, {6}, 0,0,0,0, {7},0, {8}, 0,49,1,0,1,{9}) ; ", billId, billStateId, personNum, saleAmt, discAmt, servAmt, billAmt, invoiceAmt, shopId, billStateId));

                // orderId is read once per bill and then incremented locally for each inserted
                // food row, so the rows of this bill get consecutive ORDERIDs.
                orderId = GetOrderId(ctx, shopId);

                filter["BillBody"].HandleToken(billbody =>
                {
                    FoodId = billbody.GetValue<int>("FoodId");
                    FoodNo = billbody.GetValue<string>("FoodNo");
                    FoodName = billbody.GetValue<string>("FoodName");
                    FoodType = billbody.GetValue<int>("FoodType");
                    Price = billbody.GetValue<decimal>("Price");
                    Qty = billbody.GetValue<int>("Qty");
                    Amount = billbody.GetValue<decimal>("Amount");
                    CancelQty = billbody.GetValue<int>("CancelQty");
                    FreeQty = billbody.GetValue<int>("FreeQty");
                    DiscAmt = billbody.GetValue<decimal>("DiscAmt");
                    Remark = billbody.GetValue<string>("Remark");

                    // A body line whose FoodNo is not defined for this shop throws, which aborts
                    // the whole bill before the batch runs. Package items below are not checked
                    // this way.
                    if (!CheckFoodNo(ctx, shopId, FoodNo))
                    {
                        Message = " 不存在菜品编码，请检查数据是否正确！ FoodNo = '" + FoodNo + "'";
                        Logger.Error("AddPosBillError", Message);
                        throw new Exception(Message);
                    }


                    // feelsname is rebuilt for each line from FeelIDs and then RequireIDs, with
                    // each id followed by a space. FeelIDs 3 and 5 with RequireID 7 give "3 5 7 ",
                    // which is stored in the Feel column.
                    feelsname = "";

                    billbody["FeelIDs"].HandleToken(feelids =>
                    {
                        FeelID = feelids.GetValue<int>("FeelID");
                        feelsname = feelsname + FeelID + " ";

                    });

                    billbody["RequireIDs"].HandleToken(requireids =>
                    {
                        RequireID = requireids.GetValue<int>("RequireID");
                        feelsname = feelsname + RequireID + " ";

                    });

                    // Each line takes MainType from its FoodType. A gift-pack line (FoodType 3)
                    // marks itself IsMain 1, with MainOrderID set to its own orderId. Every other
                    // line gets 0 for both.
                    MainType = FoodType;
                    MainOrderID = 0; 
                    IsMain = 0; 
                    if (FoodType == 3)//礼包
                    {
                        IsMain = 1; 
                        MainOrderID = orderId; 
                    }

                    // The row is built by INSERT ... SELECT from POS_FOODDEF. FoodID, FoodNo, the
                    // name in the user's locale and the kind number come from the shop's catalog
                    // entry matched by FoodNo. The request supplies Qty, Price, CancelQty,
                    // FreeQty, the feel text and Amount, which fills Amt, TotalAmt and FINCOMEAMT.
                    sqlParams.Add(new SqlParam("@FoodNo" + orderId, DbType.String, FoodNo));
                    sbSql.AppendLine(" INSERT INTO POS_billFood (BillID, FoodID, FoodNo, FoodName, KINDNO, Qty, Prise, Amt,CancelQty, FreeQty, TotalAmt, Feel, IsMain, MainType, MainOrderID, FShopID, ORDERID, ORDEREMPID,FINCOMEAMT)");
                    sbSql.AppendLine(string.Format(CultureInfo.InvariantCulture, " SELECT {0}, a.FOODID,a.FNUMBER,al.FNAME,fk.FNUMBER,{1}, {2}, {3},{4}, {5}, {6}, '{7}', {8}, {9}, {10}, {11}, {12}, 0, {13} "
                        , billId, Qty, Price, Amount, CancelQty, FreeQty, Amount, feelsname, IsMain, MainType, MainOrderID, shopId, orderId, Amount));
                    sbSql.AppendLine(" FROM POS_FOODDEF a ");
                    sbSql.AppendLine(string.Format(" LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID AND al.FLOCALEID = {0} ", ctx.UserLocale.LCID));
                    sbSql.AppendLine(" LEFT JOIN POS_FOODKIND fk ON a.KINDNO=fk.FID AND a.FUSEORGID=fk.FUSEORGID ");
                    sbSql.AppendLine(string.Format(" WHERE a.FNUMBER = @FoodNo{0} AND a.FUSEORGID = {1} and a.FOODID > 0 ; ", orderId, shopId));

                    // From here on MainOrderID holds the parent line's orderId, so every package
                    // item row points back at its parent.
                    MainOrderID = orderId;
                    billbody["PackageFoods"].HandleToken(packagefoods =>
                    {
                        FoodId = packagefoods.GetValue<int>("FoodId");
                        FoodNo = packagefoods.GetValue<string>("FoodNo");
                        FoodName = packagefoods.GetValue<string>("FoodName");
                        Price = packagefoods.GetValue<decimal>("Price");
                        Qty = packagefoods.GetValue<int>("Qty");
                        Amount = packagefoods.GetValue<decimal>("Amount");
                        CancelQty = packagefoods.GetValue<int>("CancelQty");
                        FreeQty = packagefoods.GetValue<int>("FreeQty");
                        DiscAmt = packagefoods.GetValue<decimal>("DiscAmt");
                        Remark = packagefoods.GetValue<string>("Remark");
                        
                        pkfeelsname = "";

                        packagefoods["FeelIDs"].HandleToken(pkfeelids =>
                        {
                            FeelID = pkfeelids.GetValue<int>("FeelID");
                            pkfeelsname = pkfeelsname + FeelID + " ";

                        });

                        packagefoods["RequireIDs"].HandleToken(pkrequireids =>
                        {
                            RequireID = pkrequireids.GetValue<int>("RequireID");
                            pkfeelsname = pkfeelsname + RequireID + " ";

                        });
                        // Under a gift-pack parent, package rows get MainType 3 and IsMain 0.
                        // Under other parents they keep the MainType and the IsMain 0 set for the
                        // parent above. The package item's own FoodType is not read.
                        if (FoodType == 3)
                        {
                            MainType = FoodType; 
                            IsMain = 0;
                        }

                        // orderId is advanced before each package row. With a parent at 101, its
                        // package items take 102 and 103, and the next body line starts at 104
                        // through the increment after this loop.
                        orderId++;
                        // A package FoodNo that has no catalog entry for the shop matches no row,
                        // so its INSERT ... SELECT adds nothing rather than failing.
                        sqlParams.Add(new SqlParam("@FoodNo" + orderId, DbType.String, FoodNo));
                        sbSql.AppendLine(" INSERT INTO POS_billFood (BillID, FoodID, FoodNo, FoodName, KINDNO, Qty, Prise, Amt,CancelQty, FreeQty, TotalAmt, Feel, IsMain, MainType, MainOrderID, FShopID, ORDERID, ORDEREMPID,FINCOMEAMT)");
                        sbSql.AppendLine(string.Format(CultureInfo.InvariantCulture, " SELECT {0}, a.FOODID,a.FNUMBER,al.FNAME,fk.FNUMBER, {1}, {2}, {3},{4}, {5}, {6}, '{7}', {8}, {9}, {10}, {11}, {12}, 0, {13} "
                            , billId, Qty, Price, Amount, CancelQty, FreeQty, Amount, pkfeelsname, IsMain, MainType, MainOrderID, shopId, orderId, Amount));
                        sbSql.AppendLine(" FROM POS_FOODDEF a ");
                        sbSql.AppendLine(string.Format(" LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID AND al.FLOCALEID = {0} ", ctx.UserLocale.LCID));
                        sbSql.AppendLine(" LEFT JOIN POS_FOODKIND fk ON a.KINDNO=fk.FID AND a.FUSEORGID=fk.FUSEORGID ");
                        sbSql.AppendLine(string.Format(" WHERE a.FNUMBER = @FoodNo{0} AND a.FUSEORGID = {1} and a.FOODID > 0 ; ", orderId, shopId));
                    });

                    // Moves past the last id this line used, whether or not the line had package
                    // items.
                    orderId++;
                   
                });

                // blncId is read once, after all food rows are queued, and advanced for each
                // payment row below.
                blncId = GetBlncId(ctx, shopId);

                // Each payment produces two POS_BillBalance rows with consecutive BLNCIDs: a
                // 'BAMT' row crediting Amt, and a row of the posted BlncType debiting Amt with
                // OrgAmt equal to Amt. With blncId 40, payments CASH 100 and CARD 20 give 40 BAMT
                // credit 100, 41 CASH debit 100, 42 BAMT credit 20 and 43 CARD debit 20.
                filter["BillPay"].HandleToken(billbody =>
                {

                    BlncType = billbody.GetValue<string>("BlncType");
                    Amt = billbody.GetValue<decimal>("Amt");

                    sbSql.AppendLine("INSERT INTO POS_BillBalance (BillID, BlncType, EmpID, OrgAmt,Credit,Debit,FShopID,BLNCID,RATE,FSWITCHFLAG)");
                    sbSql.AppendLine(string.Format(CultureInfo.InvariantCulture, " VALUES ({0}, 'BAMT', 0, 0, {1}, 0, {2}, {3}, 1, 0 ) ; ", billId, Amt, shopId, blncId));
                    blncId++;

                    // The parameter name uses the blncId already advanced above. That matches
                    // placeholder {4}, which supplies both the parameter suffix and BLNCID in the
                    // row below.
                    sqlParams.Add(new SqlParam("@BlncType" + blncId, DbType.String, BlncType));
                    sbSql.AppendLine("INSERT INTO POS_BillBalance (BillID, BlncType, EmpID, OrgAmt,Credit,Debit,FShopID,BLNCID,RATE,FSWITCHFLAG)");
                    sbSql.AppendLine(string.Format(CultureInfo.InvariantCulture, " VALUES ({0}, @BlncType{4},  0, {1}, 0, {2}, {3}, {4}, 1, 0 ) ; ", billId, Amt, Amt, shopId, blncId));
                    blncId++;
                });

            });

            // All statements and parameters go into one SqlObject, so the bill reaches
            // DBUtils.ExecuteBatch as a single command text.
            List<SqlObject> lstSql = new List<SqlObject>();
            lstSql.Add(new SqlObject(sbSql.ToString(), sqlParams));

            if (lstSql.Count > 0)
            {
                DBUtils.ExecuteBatch(ctx, lstSql);
            }


            // Success is reported only after ExecuteBatch returns. A database error there
            // propagates to Process and becomes a failed response.
            res.Result = true;
            res.ReturnValue = " POS_bill数据插入成功！";
            return res;
        }

        /// <summary>
        /// 获取当前最大的StateId
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public int GetBillstateId(Context ctx, int fshopid)
        {
            // Returns MAX(BILLSTATEID) + 1 for the shop, or 1 when the shop has no POS_BillState
            // rows, because MAX is then NULL. retId stays 0 only if the query returns no row. The
            // shop id goes into the SQL text as an integer.
            int retId = 0;
            string sql = string.Format("select isnull(MAX(BILLSTATEID) + 1,1) from POS_BillState where FSHOPID = {0} ", fshopid);

            List<SqlParam> parameter = new List<SqlParam>();
            DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, parameter.ToArray());
            if (dc.Count > 0)
            {
                retId = Convert.ToInt32(dc[0][0]);
            }
            return retId;
        }

        /// <summary>
        /// 获取当前最大的BillId
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public int GetBillId(Context ctx, int fshopid)
        {
            // Same pattern over POS_BILL: a shop whose highest billid is 57 gets 58, and a shop
            // without bills gets 1.
            int retId = 0;
            string sql = string.Format("select isnull(MAX(billid) + 1,1) from POS_BILL where FSHOPID = {0} ", fshopid);

            List<SqlParam> parameter = new List<SqlParam>();
            DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, parameter.ToArray());
            if (dc.Count > 0)
            {
                retId = Convert.ToInt32(dc[0][0]);
            }
            return retId;
        }

        /// <summary>
        /// 获取当前最大的OrderId
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public int GetOrderId(Context ctx, int fshopid)
        {
            // ORDERID is counted per shop across all of its bills, not per bill. AddPosBill then
            // numbers the new food rows upward from this value.
            int retId = 0;
            string sql = string.Format("select isnull(MAX(ORDERID) + 1,1) from POS_BILLFOOD where FSHOPID = {0} ", fshopid);

            List<SqlParam> parameter = new List<SqlParam>();
            DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, parameter.ToArray());
            if (dc.Count > 0)
            {
                retId = Convert.ToInt32(dc[0][0]);
            }
            return retId;
        }

        /// <summary>
        /// 获取当前最大的blncId
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public int GetBlncId(Context ctx, int fshopid)
        {
            // BLNCID is likewise per shop across all bills. Each payment in AddPosBill consumes
            // two consecutive values starting here.
            int retId = 0;
            string sql = string.Format("select isnull(MAX(BLNCID) + 1,1) from POS_BILLBALANCE where FSHOPID = {0} ", fshopid);

            List<SqlParam> parameter = new List<SqlParam>();
            DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, parameter.ToArray());
            if (dc.Count > 0)
            {
                retId = Convert.ToInt32(dc[0][0]);
            }
            return retId;
        }

        public string GetFeelByID(Context ctx, int shopId,int feelid)
        {
            // Looks up a feel's name in the user's locale. Because the locale test sits in WHERE,
            // a feel with no name row for that locale yields no row, and the method returns "".
            // When several rows match, the last one read wins.
            string ret = "";
            string sbSql = string.Format("  Select b.FNAME FROM POS_Feels a " +
                      "LEFT JOIN POS_FEELS_L b on a.FID = b.FID " +
                      "WHERE a.FUSEORGID = {0} and a.FID = {1} and b.FLOCALEID = {2} ", shopId, feelid, ctx.UserLocale.LCID);

            using (IDataReader dataReader = DBUtils.ExecuteReader(ctx, sbSql))
            {
                while (dataReader.Read())
                {
                    ret = dataReader["FNAME"].ToString();
                }
                dataReader.Close();
            }
            return ret;
        }

        public bool CheckBill(Context ctx,string billno)
        {
            // Counts POS_BILL rows whose FNote, with trailing spaces trimmed, equals the bill
            // number. The query has no shop filter, so the same number stored for any shop counts.
            bool ret = false;
            string sSql = string.Format("SELECT Count(1) FROM POS_BILL WHERE rtrim(FNote) = @billno ");
            List<SqlParam> pars = new List<SqlParam>();
            pars = new List<SqlParam>();
            pars.Add(new SqlParam("@billno", DbType.String, billno));
            int count= DBUtils.ExecuteScalar<int>(
                           ctx,
                           sSql,
                           0, pars.ToArray());
            if (count > 0)
            {
                ret = true;
            }
            return ret;
        }

        public bool CheckFoodNo(Context ctx, int shopId, string foodno)
        {
            // True when POS_FOODDEF has at least one row with that number for the shop, matched
            // through FUSEORGID. Both values are passed as parameters.
            bool ret = false;
            string sSql = string.Format("SELECT Count(1) FROM POS_FOODDEF WHERE FUSEORGID = @shopId and FNUMBER = @foodno ");
            List<SqlParam> pars = new List<SqlParam>();
            pars = new List<SqlParam>();
            pars.Add(new SqlParam("@shopId", DbType.Int32, shopId));
            pars.Add(new SqlParam("@foodno", DbType.String, foodno));
            int count = DBUtils.ExecuteScalar<int>(
                           ctx,
                           sSql,
                           0, pars.ToArray());
            if (count > 0)
            {
                ret = true;
            }
            return ret;
        }

        public bool CheckBlncType(Context ctx, int shopId, string blnctype)
        {
            // True when POS_BLNCTYPE lists the given balance type for the shop. Both values are
            // passed as parameters.
            bool ret = false;
            string sSql = string.Format("SELECT Count(1) FROM POS_BLNCTYPE WHERE FSHOPID = @shopId and BLNCTYPE = @blnctype ");
            List<SqlParam> pars = new List<SqlParam>();
            pars = new List<SqlParam>();
            pars.Add(new SqlParam("@shopId", DbType.Int32, shopId));
            pars.Add(new SqlParam("@blnctype", DbType.String, blnctype));
            int count = DBUtils.ExecuteScalar<int>(
                           ctx,
                           sSql,
                           0, pars.ToArray());
            if (count > 0)
            {
                ret = true;
            }
            return ret;
        }
        #endregion
    }
}
