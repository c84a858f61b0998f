/*
 * Receives POS uploads through Process, which picks a handler from the second segment of the
 * action name and always returns a ResponseInfo instead of throwing. For bill uploads it first
 * checks that every bill names the same shop, then claims each OutBillNo in a static in-process
 * set and writes each bill in its own transaction through InsertPosBill. InsertPosBill chains the
 * header, body and payment writers, which share the FID, BILLID and order ids created along the
 * way. After the bills are written, two system options decide whether food sales lists and
 * financial records are generated for the new bills, grouped by shop and shop day. Subscription
 * uploads and daily statistic uploads are upserted element by element, and the lookup helpers
 * resolve codes to ids, returning 0 or an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using System.Data;
using Kingdee.BOS.Contracts;
using IxbeNo.DE.Contracts;
using Newtonsoft.Json.Linq;
using Kingdee.BOS.Log;
using System.Transactions;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// Implements IPosV1Service. One IDBService, cached in a static field, supplies the sequence
    /// numbers for every insert path, so GetServiceInstance must have run before any writer that
    /// uses service; Process does this as its first step.
    /// </summary>
    public class PosV1Service : IPosV1Service
    {
        /// <summary>
        /// Lazily obtains the IDBService with a check, lock and re-check, so concurrent first calls
        /// create it once. Later calls see the stored instance and return it without taking the
        /// lock.
        /// </summary>
        private IDBService GetServiceInstance(Context ctx)
        {
            if (service == null)
            {
                lock (obj)
                {
                    if (service == null)
                    {
                        service = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                    }
                }
            }
            return service;
        }
        private object obj = new object();
        /// <summary>
        /// Shared by all instances. Every writer below that draws sequence ids reads this field
        /// directly, so it must be set before InsertPosBill, HandlerFoodBody or the payment and
        /// error writers run.
        /// </summary>
        private static IDBService service = null;
        /// <summary>
        /// Dispatches on the action name. CustomerException produces a response with the ids saved
        /// so far plus the error code and message. Any other exception is logged and turned into a
        /// built error message. Result stays false in both cases.
        /// </summary>
        public ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            ResponseInfo res = new ResponseInfo() {
                Result = false
            };
            // Assigns the static field before any handler runs, because the header, body, payment
            // and food writers all draw ids through it.
            service = GetServiceInstance(ctx);
            // successIDs and failureIDs collect one anonymous BillNo/ShopId object per bill, or
            // one marker object per statistics element. Error responses report them back to the
            // caller.
            List<object> successIDs = new List<object>();
            List<object> failureIDs = new List<object>();
            // Starts with a failure message about empty food data. That message reaches the
            // response when CreateFoodSalesBill returns false without throwing.
            ResponseInfo foodRes = new ResponseInfo() { Result=false,ReturnValue= "食品销售清单生成失败，食品数据为空(注意食品的类别是否分配了)！" };
            ResponseInfo finRes = new ResponseInfo() { Result = false };
            try
            {
                // Takes the second '/'-separated segment, so an action name of
                // pos/InsertPosBillInfo selects insertposbillinfo after lower-casing. With fewer
                // than two segments ElementAt throws, and the request ends in the generic error
                // branch.
                string actionName = contact.ActionName.Split('/').ElementAt(1);
                switch (actionName.ToLower())
                {
                    case "insertposbillinfo":
                        List<string> allPosIdString = new List<string>();  //记录生成财务记账单时依赖的pos账单单号信息
                        int shopId = 0;
                        Logger.Info("/pos/insertposbillinfo", "request");
                        // Throws when the shop cannot be resolved. Returns false when the bills
                        // name different shops; in that case nothing is written and the else
                        // branch reports the restriction. Only bills actually written in this call
                        // add their FID to allPosIdString. Bills already stored count as successes
                        // but are not added, so they never trigger the generation step below.
                        if (PostDataIsSingleShop(ctx, contact, out shopId))
                        {
                            // Runs the callback for the bill elements of PostData. Each bill's
                            // outcome is recorded separately, so one failing bill does not stop
                            // the others.
                            contact.PostData.HandleToken(filter =>
                            {
                                string outBillNo = "";
                                filter["BillHeader"].HandleToken(billheader =>
                                {
                                    // The bill number read here is only used for the cache key and
                                    // the failure entry. InsertPosBill reads it again and rejects
                                    // a blank value.
                                    outBillNo = billheader.GetValue<string>("OutBillNo");
                                });
                                // Set only when another upload already holds this key. The finally
                                // block then leaves that upload's claim in place instead of
                                // releasing it.
                                bool isKeepCache = false;
                                try
                                {
                                    //检查单号在缓存中是否存在
                                    if (ExistsCahce(outBillNo, shopId))
                                    {
                                        // A bill whose key is already claimed is reported as still
                                        // uploading, and InsertPosBill is not called for it.
                                        failureIDs.Add(new
                                        {
                                            BillNo = outBillNo,
                                            ShopId = shopId,
                                            Message = "账单上传中！"
                                        });
                                        isKeepCache = true;
                                    }
                                    else
                                        successIDs.Add(InsertPosBill(ctx, filter, shopId, ref allPosIdString));
                                }
                                catch (Exception ex)
                                {
                                    // Any exception from InsertPosBill becomes a failure entry
                                    // carrying the exception message. This includes the header's
                                    // validation messages, an unknown payment code and a database
                                    // error.
                                    failureIDs.Add(new {
                                        BillNo = outBillNo,
                                        ShopId=shopId,
                                        Message = ex.Message
                                    });
                                }
                                finally
                                {
                                    // Releases the claim after both success and failure, so a
                                    // later upload of the same bill is accepted. Once a bill has
                                    // been stored, PosBillInfoExistsOutBillNo recognizes it
                                    // instead.
                                    if (!isKeepCache)
                                        RemoveCache(outBillNo, shopId);
                                }
                            });

                            //根据参数检查当前门店账单是否生成食品销售清单或财务记账单
                            Int32 foodRule = 0;
                            Int32 finRule = 0;
                            #region 根据基础资料设置项，判断是否生成食品销售清单、财务记账单
                            {
                                // Reads both switches from SYS_OPTION for organization 1 only,
                                // whatever shop the request is for. A missing row leaves its rule
                                // at 0, which disables that generator.
                                string optionSql = @"SELECT FNUMBER,STRVALUE FROM SYS_OPTION WHERE FNUMBER IN( 'OptIsPosApiToYscwjzd','OptIsPosApiToSpxsqd') AND FUSEORGID = 1";
                                DynamicObjectCollection optionRows = DBUtils.ExecuteDynamicObject(ctx, optionSql);

                                // Each row sets at most one of the two rules, matched by its
                                // option number.
                                foreach (DynamicObject item in optionRows)
                                {
                                    if (item["FNUMBER"].ToString() == "OptIsPosApiToSpxsqd")
                                    {
                                        // STRVALUE must hold integer text. Otherwise
                                        // Convert.ToInt32 throws, and the request ends in the
                                        // generic error branch even though the bills are already
                                        // committed.
                                        foodRule = Convert.ToInt32(item["STRVALUE"]);
                                    }
                                    if (item["FNUMBER"].ToString() == "OptIsPosApiToYscwjzd")
                                    {
                                        finRule = Convert.ToInt32(item["STRVALUE"]);
                                    }
                                }
                            }
                            #endregion
                            #region 生成食品销售清单、财务记账单
                            // Any non-zero rule admits this block, but generation below runs only
                            // for the value 1. At least one bill must also have been newly written
                            // in this call.
                            if ((foodRule != 0 || finRule != 0) && (successIDs.Count() > 0 && allPosIdString.Count()>0))
                            {

                                // Passes the new FIDs as one integer table parameter. For example,
                                // FIDs 501 and 502 become a single parameter holding both values,
                                // which the split function turns into joinable rows.
                                SqlParam[] paramList = new SqlParam[]
                               {
                                    new SqlParam("@FID",KDDbType.udt_inttable,allPosIdString.Select(x => Convert.ToInt64(x)).ToArray())
                               };//传入账单内码

                                // Joins each new POS_Billinfo row to its POS_Bill row by bill id
                                // and shop. This yields the shop, shop day and POS bill id that
                                // drive the grouping.
                                string sqlBill = @"select b.fid,b.fshopid,a.shopday, a.billid posbillid from POS_Bill a with(NOLOCK)
                                                                                    inner join POS_Billinfo b with(NOLOCK) on a.billid=b.billid and a.fshopid=b.fshopid 
                                                                                    INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T ON T.FId = b.fid ";

                                DynamicObjectCollection billobjs = DBUtils.ExecuteDynamicObject(ctx, sqlBill, null, null, CommandType.Text, paramList);//获取账单表头信息
                                // No rows, for example when the joined POS_Bill rows are missing,
                                // means nothing is generated and the messages keep their initial
                                // values.
                                if (billobjs != null && billobjs.Count() > 0)
                                {
                                    var shopGroups = from c in billobjs group c by c["fshopid"].ToString();//根据shopid分组
                                    foreach (var item in shopGroups)
                                    {
                                        // Each generator call below therefore covers exactly one
                                        // shop on one business day.
                                        var shopDayGroups = from a in item group a by a["shopday"].ToString();//根据营业日期分组
                                        foreach (var a in shopDayGroups)
                                        {
                                            String posbillid = "";
                                            // Example: bills 7001 and 7002 on the same day give
                                            // "7001,7002". Bills on a different day of the same
                                            // shop go into a separate call.
                                            posbillid = string.Join(",", a.Select(k => k["posbillid"]));//本次分组下所有账单单号
                                            //根据参数生成食品销售清单
                                            if (foodRule == 1)
                                            {
                                                try
                                                {
                                                    // A new generator is created per group; its result
                                                    // replaces foodRes.Result for every group.
                                                    FoodSalesBillService foodService = new FoodSalesBillService();
                                                    // Each group overwrites foodRes, so the response
                                                    // carries the outcome of the last group processed.
                                                    // The day comes from the first row of the group and
                                                    // is parsed back with Convert.ToDateTime.
                                                    foodRes.Result = foodService.CreateFoodSalesBill(ctx, Convert.ToInt32(item.First()["fshopid"]), Convert.ToDateTime(a.First()["shopday"].ToString()), posbillid);
                                                    if (foodRes.Result)
                                                    {
                                                        foodRes.ReturnValue = "食品销售清单生成成功！";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Generation errors are logged and reported in the
                                                    // message but do not change the bill result or the
                                                    // success list.
                                                    foodRes.ReturnValue = "食品销售清单上生成失败!";
                                                    Logger.Error("PosCreatefoodSaleBill", "食品销售清单生成失败", ex);
                                                }
                                            }
                                            //根据参数生成财务记账单
                                            if (finRule == 1)
                                            {
                                                try
                                                {
                                                    RevenueFinancialService finService = new RevenueFinancialService();
                                                    // finRes is replaced by the generator's own
                                                    // response, so its ReturnValue is whatever that
                                                    // service sets. Like foodRes, it reflects the last
                                                    // group.
                                                    finRes = finService.CreateDataByPosApi(ctx, Convert.ToInt32(item.First()["fshopid"]), Convert.ToDateTime(a.First()["shopday"].ToString()), posbillid);
                                                }
                                                catch (Exception ex)
                                                {
                                                    finRes.ReturnValue = "营收-财务记账单生成失败！";
                                                    Logger.Error("PosCreatefoodSaleBill", "营收-财务记账单生成失败", ex);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                            #endregion

                            // Success requires no failed bill and at least one success entry. An
                            // empty PostData therefore returns Result false with empty id arrays.
                            if (!failureIDs.Any() && successIDs.Count() > 0)
                            {
                                res.Result = true;
                                string message = "POS账单数据上传成功！";
                                // Generation messages are appended only when a bill was newly
                                // written. For example, with foodRule 1 the text becomes the
                                // upload message, a semicolon and the food message.
                                if (allPosIdString.Count() > 0)
                                {
                                    message += foodRule == 1 ? $";{foodRes.ReturnValue}" : "";
                                    message += finRule == 1 ? $";{finRes.ReturnValue}" : "";
                                }
                                res.ReturnValue = message;
                            }
                            else
                            {
                                res.Result = false;
                                // With any failure the response becomes an object listing both id
                                // arrays, replacing the plain message.
                                res.ReturnValue = new
                                {
                                    SuccessIds = successIDs.ToArray(),
                                    FailIDs = failureIDs.ToArray()
                                };
                                // Adds the foodRes and finRes messages according to which rules
                                // equal 1. A rule value other than 0 or 1 matches none of the four
                                // cases, so the plain id object stays.
                                if (successIDs.Count() > 0 && allPosIdString.Count() > 0)
                                {
                                    //食品销售清单生成成功
                                    if (foodRule == 1 && finRule == 1)
                                        res.ReturnValue = new { SuccessIds = successIDs.ToArray(), FailIDs = failureIDs.ToArray(), foodRes = foodRes.ReturnValue, finRes = finRes.ReturnValue };
                                    // Only the financial record message is added.
                                    if (foodRule == 0 && finRule == 1)
                                        res.ReturnValue = new { SuccessIds = successIDs.ToArray(), FailIDs = failureIDs.ToArray(), finRes = finRes.ReturnValue };
                                    // Only the food sales list message is added.
                                    if (foodRule == 1 && finRule == 0)
                                        res.ReturnValue = new { SuccessIds = successIDs.ToArray(), FailIDs = failureIDs.ToArray(), foodRes = foodRes.ReturnValue };
                                    if (foodRule == 0 && finRule == 0)
                                        res.ReturnValue = new { SuccessIds = successIDs.ToArray(), FailIDs = failureIDs.ToArray() };
                                }
                            }
                        }
                        else
                        {
                            res.Result = false;
                            res.ReturnValue = "仅允许上传同一门店数据！";
                        }
                        break;
                    case "insertsubscriptioninfo":
                        // Each subscription element is upserted in turn. The first failure is
                        // rethrown as CustomerException, and the outer handler turns it into a
                        // response listing the subscriptions saved before it.
                        contact.PostData.HandleToken((filter) => {
                            try
                            {
                                successIDs.Add(InsertSubscriptionInfo(ctx, filter));
                                // Set after each element. If a later element fails, the outer
                                // handler resets Result to false.
                                res.Result = true;
                                res.ReturnValue = "数据上传成功！";
                            }
                            catch (Exception ex)
                            {
                                // Wrapping as CustomerException routes the failure to the handler
                                // that reports SuccessIds and the error code, not to the generic
                                // logger.
                                throw new CustomerException(MessageHelper.ERROR_EXCEPTIONOCCUR, ex.Message);
                            }
                        });
                        break;
                    case "updatestaticbilldata":
                        contact.PostData.HandleToken((filter) => {
                            try
                            {
                                // Same pattern as subscriptions: each element is written by
                                // updateStaticBillDataOperate, and the first failure stops the
                                // remaining elements.
                                successIDs.Add(updateStaticBillDataOperate(ctx, filter));
                                res.Result = true;
                                res.ReturnValue = "数据上传成功！";
                            }
                            catch (Exception ex)
                            {
                                throw new CustomerException(MessageHelper.ERROR_EXCEPTIONOCCUR, ex.Message);
                            }
                        });
                        break;
                    default:
                        // Unknown actions leave Result false and return this message without
                        // touching the database.
                        res.ReturnValue = "未找到对应方法。";
                        break;
                }

            }
            catch (CustomerException exc)
            {
                res.Result = false;
                // Reports the ids saved before the failure together with the code and message
                // carried by the CustomerException.
                res.ReturnValue = new { SuccessIds = successIDs.ToArray(), ErrorCode = exc.errorCode, ErrorMessage = exc.errorMsg };
            }
            catch (Exception ex)
            {
                // Any other exception, including one from PostDataIsSingleShop or the option
                // query, is logged and turned into the standard exception message.
                Logger.Error("PosV1Service", "Process", ex);
                res.Result = false;
                res.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
            }
            return res;
        }

        #region Insert Methods
        /// <summary>
        /// Writes one bill and returns its BillNo/ShopId identity. A bill already present for the
        /// same OutBillNo and shop returns the same identity without writing, so a resent bill
        /// counts as a success. The new FID is added to allPosIdString only when rows were actually
        /// written.
        /// </summary>
        private object InsertPosBill(Context ctx, JToken filter, int shopId, ref List<string> allPosIdString)
        {
            long fId = 0;
            long billId = 0;
            string timeOrder = string.Empty;
            int empId = 0;
            int calculateOnServer = 0;
            string outBillNo = string.Empty;
            // Null when BillBody is absent. The cast throws when BillBody is present but not an
            // array, which fails this bill.
            JArray billBody = (JArray)filter["BillBody"];
            filter["BillHeader"].HandleToken((billheader) => {
                calculateOnServer = billheader.GetValue<int>("CalculateOnServer");
                outBillNo = billheader.GetValue<string>("OutBillNo");
            });
            // OutBillNo is the de-duplication key in both the in-process cache and POS_BILLINFO,
            // so a blank value is rejected before any lookup.
            if (string.IsNullOrWhiteSpace(outBillNo))
                throw new Exception("OutBillNo不允许为空");

            // The existence check runs before the transaction. An identity returned here is
            // indistinguishable from a fresh insert in the response.
            if (PosBillInfoExistsOutBillNo(ctx, outBillNo, shopId))
            {
                return new
                {
                    BillNo = outBillNo,
                    ShopId = shopId
                };
            }
            // The header, body and payment writes happen inside one Required scope. Their ambient
            // transaction commits only when Complete is reached.
            TransactionOptions options = new TransactionOptions();
            // ReadUncommitted lets the lookups inside the scope read rows not yet committed by
            // other transactions.
            options.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                try
                {
                    // Must run first. It creates the FID and BILLID that the body and payment rows
                    // reference, and returns the order time and cashier id they reuse.
                    InsertOrUpdateBillHeader(ctx, filter,shopId, out fId, out billId, out timeOrder, out empId);
                    // Body rows are written only when BillBody has at least one element.
                    if (billBody != null && billBody.Count > 0)
                        InsertOrUpdateBillBody(ctx, filter, fId, billId, shopId, timeOrder, empId);
                    // Payments are written only when a BillPay token is present. An unknown
                    // payment code throws, which rolls back the header and body as well.
                    if (filter["BillPay"] != null)
                        InsertOrUpdateBillPay(ctx, filter, fId, billId, shopId, empId);
                    if (!string.IsNullOrWhiteSpace(fId.ToString())) {
                        allPosIdString.Add(fId.ToString());
                    }
                    // Without Complete the scope rolls back when disposed, discarding every row
                    // written for this bill.
                    scope.Complete();
                }
                catch (Exception ex)
                {
                    scope.Dispose();
                    // Rethrows with only the message, which Process records as this bill's failure
                    // message.
                    throw new Exception(ex.Message);
                }
            }
            // Tax calculation runs after the commit and outside the scope. CalculateTaxAmt logs
            // its own errors, so a failing procedure does not undo the stored bill. It runs only
            // when the bill has body lines and CalculateOnServer is 1.
            if (billBody != null && billBody.Count > 0)
            {
                //调用存储过程执行算税
                if (calculateOnServer == 1)
                    CalculateTaxAmt(ctx, billId, shopId);
            }
            return new
            {
                BillNo = outBillNo,
                ShopId = shopId
            };
        }
        /// <summary>
        /// Validates and resolves the header fields, then writes the POS_BILLInfo row, its POS_bill
        /// and POS_BillState rows, and the invoice, source and type rows. It returns FID, BILLID,
        /// order time and cashier id through the out parameters. Validation failures throw before
        /// anything is written.
        /// </summary>
        private void InsertOrUpdateBillHeader(Context ctx, JToken filter,int shopid, out long 
            ofId, out long obillId, out string otimeOrder, out int ocashEmpId)
        {
            string roomNo = string.Empty;
            string shopDay = string.Empty;
            string outBillNo = string.Empty;
            string payType = string.Empty;
            string timeOrder = string.Empty;
            string FguestCardNo = string.Empty;
            string fNote = string.Empty;
            string floorNumber = string.Empty;
            string actionTime = string.Empty;
            string doneTime = string.Empty;
            string guestAccount = string.Empty;
            string cashEmpNo = string.Empty;
            string invNo = string.Empty;
            string column1 = string.Empty;
            string column2 = string.Empty;
            string column3 = string.Empty;
            string column4 = string.Empty;
            string column5 = string.Empty;
            int openStation = 0;
            int floorId = 0;
            int personNum = 0;
            // The state written for the main POS_BillState row. It is never read from the request.
            int billState = 49;
            int streamId = 0;
            int moreCount = 0;
            int prnFlag1Num = 0;
            int prnFlag2Num = 0;
            int discType = 0;
            int discPercent = 0;
            int serverPercent = 0;
            int cashStation = 0;
            int guestId = 0;
            int guestDiscId = 0;
            int guestType = 0;
            long fId = 0;
            long billId = 0;
            int iSTOspxsqd = 0;
            int isTOYscwjzd = 0;
            string outOrderID = "";
            string sourceNO = string.Empty;
            int businessType = 0;
            int isCancelBill = 0;
            int causeId = 0;
            string billTypeNo = string.Empty;
            int takeOutIsBook = 0;
            string takeOutDay = string.Empty;
            decimal billAmt = 0;
            decimal discAmt = 0;
            decimal servAmt = 0;
            decimal changeAmt = 0;
            decimal commissionAmt = 0;
            decimal orderAmt = 0;
            decimal discPerAmt = 0;
            decimal tipAmt = 0;
            decimal taxNotBillAmt = 0;
            decimal taxNotOrderAmt = 0;
            decimal taxNotServeAmt = 0;
            decimal invAmt = 0;
            decimal deliveryFee = 0;
            decimal deliveryFeeDisc = 0;
            decimal takeOutCommissionAmt = 0;
            decimal takeOutFavourableAmt = 0;
            string message = "";
            StringBuilder sbSql = new StringBuilder();
            List<SqlParam> lstSqlParam = new List<SqlParam>();
            sbSql.Clear();
            // Copies the header values into locals before validation. ShopId is not read here,
            // because the caller passes the shop id already resolved by PostDataIsSingleShop.
            filter["BillHeader"].HandleToken((billheader) => {
                outBillNo = billheader.GetValue<string>("OutBillNo");
                shopDay = billheader.GetValue<string>("ShopDay");
                roomNo = billheader.GetValue<string>("RoomNo");
                floorId = billheader.GetValue<int>("FloorId");
                billAmt = billheader.GetValue<decimal>("BillAmt");
                discAmt = billheader.GetValue<decimal>("DiscAmt");
                servAmt = billheader.GetValue<decimal>("ServAmt");
                personNum = billheader.GetValue<int>("PersonNum");
                payType = billheader.GetValue<string>("PayTypeName");
                timeOrder = billheader.GetValue<string>("TimeOrder");
                FguestCardNo = billheader.GetValue<string>("GuestCardNo");
                fNote = billheader.GetValue<string>("FNote");
                floorNumber = billheader.GetValue<string>("FloorNumber");
                actionTime = billheader.GetValue<string>("ActionTime");
                doneTime = billheader.GetValue<string>("DoneTime");
                openStation = billheader.GetValue<int>("OpenStation");
                cashEmpNo = billheader.GetValue<string>("CashEmpNo");
                streamId = billheader.GetValue<int>("StreamId");
                moreCount = billheader.GetValue<int>("MoreCount");
                prnFlag1Num = billheader.GetValue<int>("PrnFlag1Num");
                prnFlag2Num = billheader.GetValue<int>("PrnFlag2Num");
                discType = billheader.GetValue<int>("DiscType");
                discPercent = billheader.GetValue<int>("DiscPercent");
                serverPercent = billheader.GetValue<int>("ServerPercent");
                cashStation = billheader.GetValue<int>("CashStation");
                guestId = billheader.GetValue<int>("GuestId");
                guestDiscId = billheader.GetValue<int>("GuestDiscId");
                guestType = billheader.GetValue<int>("GuestType");
                changeAmt = billheader.GetValue<decimal>("ChangeAmt");
                commissionAmt = billheader.GetValue<decimal>("CommissionAmt");
                orderAmt = billheader.GetValue<decimal>("OrderAmt");
                discPerAmt = billheader.GetValue<decimal>("DiscPerAmt");
                tipAmt = billheader.GetValue<decimal>("TipAmt");
                taxNotBillAmt = billheader.GetValue<decimal>("TaxNotBillAmt");
                taxNotOrderAmt = billheader.GetValue<decimal>("TaxNotOrderAmt");
                taxNotServeAmt = billheader.GetValue<decimal>("TaxNotServeAmt");
                invNo = billheader.GetValue<string>("InvoiceNo");
                invAmt = billheader.GetValue<decimal>("InvoiceAmt");
                iSTOspxsqd = billheader.GetValue<int>("iSTOspxsqd");
                isTOYscwjzd = billheader.GetValue<int>("isTOYscwjzd");
                outOrderID = billheader.GetValue<string>("OutOrderID");
                sourceNO = billheader.GetValue<string>("BillSourceNo");
                billTypeNo = billheader.GetValue<string>("BillTypeNo");
                businessType = billheader.GetValue<int>("BusinessType");
                isCancelBill = billheader.GetValue<int>("IsCancelBill");
                causeId = billheader.GetValue<int>("CauseId");
                takeOutIsBook = billheader.GetValue<int>("TakeOutIsBook");
                takeOutDay = billheader.GetValue<string>("TakeOutDay");
                deliveryFee = billheader.GetValue<decimal>("DeliveryFee");
                deliveryFeeDisc = billheader.GetValue<decimal>("DeliveryFeeDisc");
                takeOutCommissionAmt =billheader.GetValue<decimal>("TakeOutCommissionAmt");
                takeOutFavourableAmt = billheader.GetValue<decimal>("TakeOutFavourableAmt");
                column1 = billheader.GetValue<string>("Column1");
                column2 = billheader.GetValue<string>("Column2");
                column3 = billheader.GetValue<string>("Column3");
                column4 = billheader.GetValue<string>("Column4");
                column5 = billheader.GetValue<string>("Column5");
            });
            // Uses the shop id resolved for the whole request, not any per-bill value.
            int shopId = shopid;
            // ShopDay is required; a blank value rejects the bill before any lookup.
            if (string.IsNullOrWhiteSpace(shopDay))
            {
                message = " 营业日期(ShopDay)不允许为空！";
                throw new Exception(message);
            }
            DateTime dtShopDay;
            // Accepts any text DateTime.TryParse understands under the current culture. The value
            // is normalized to yyyy/MM/dd, then parsed again for the parameters and embedded as
            // text in the invoice row.
            if (DateTime.TryParse(shopDay, out dtShopDay))
            {
                shopDay = dtShopDay.ToString("yyyy/MM/dd");
            }
            else
            {
                message = " 营业日期(ShopDay)不是有效的日期格式！";
                throw new Exception(message);
            }
            int roomId = 0;
            // A blank room or "0" means no room: the number becomes "000" and the room id stays 0.
            // Any other number must exist in POS_Rooms for this shop.
            if (roomNo == "0" || string.IsNullOrWhiteSpace(roomNo))
            {
                roomNo = "000";
            }
            else
            {
                // Zero from CheckRoom means no room with that number in this shop, which fails the
                // bill with a logged message.
                roomId = CheckRoom(ctx, roomNo, shopId);
                if (roomId == 0)
                {
                    message = $" 不存在房台编码，请检查数据是否正确！ RoomNo = '{roomNo}' ShopId = '{shopId}'";
                    Logger.Error("InsertPosBill", message);
                    throw new Exception(message);
                }
            }
            int cashEmpId = 0;
            // The cashier is optional. An unknown number also gives id 0 without an error, and
            // that id is written as cashier, employee and closing employee.
            if (!string.IsNullOrWhiteSpace(cashEmpNo))
            {
                cashEmpId = GetCashEmpId(ctx, cashEmpNo);
            }
            // A blank source falls back to code CY13 with a fixed source entry id. A given code
            // must resolve through GetBillSource, or the bill is rejected.
            if (string.IsNullOrWhiteSpace(sourceNO))
            {
                sourceNO = "CY13";
                guestAccount = "5be178c1cdc7d8"; //默认账单来源
            }
            else
            {
                // An empty string from GetBillSource means the code is unknown.
                guestAccount = GetBillSource(ctx, sourceNO);
                if (string.IsNullOrWhiteSpace(guestAccount))
                {
                    message = "不存在账单来源编码：" + sourceNO;
                    throw new Exception(message);
                }
            }
            //获取账单类型id
            if (string.IsNullOrWhiteSpace(billTypeNo))
            {
                billTypeNo = "CY_TS";
            }
            // A blank bill type falls back to CY_TS. The resolved type id replaces the GuestId
            // read from the request and is used for FPOSBILLTYPEID and the POS_BillTypeID row,
            // while the GUESTID column receives 0.
            guestId = GetBillTypeID(ctx, billTypeNo);
            if (guestId == 0)
            {
                message = "当前门店不存在POS账单类型编码：" + billTypeNo;
                throw new Exception(message);
            }
            //获取外卖账单日期
            if(takeOutIsBook == 0)
            {
                // A takeout date is used only when TakeOutIsBook is non-zero; otherwise it mirrors
                // the already normalized shop day.
                takeOutDay = shopDay;
            }
            else if (DateTime.TryParse(takeOutDay, out dtShopDay))
            {
                // dtShopDay is reused here as the parse target; the shop day text itself was
                // already fixed above.
                takeOutDay = dtShopDay.ToString("yyyy/MM/dd");
            }
            else
            {
                message = "外卖账单日期(takeOutDay)不是有效的日期格式！";
                throw new Exception(message);
            }

            // All header values go in as parameters, so text fields such as the note and guest
            // card number never enter the SQL text directly.
            lstSqlParam.Add(new SqlParam("@OUTBILLNO", KDDbType.String, outBillNo));
            lstSqlParam.Add(new SqlParam("@FSHOPID", KDDbType.Int64, shopId));
            lstSqlParam.Add(new SqlParam("@ROOMNO", KDDbType.String, roomNo));
            lstSqlParam.Add(new SqlParam("@FROOMID", KDDbType.Int64, roomId));
            // The constant parameters below (revoked flag, end-day flag, switch flag and others)
            // are always written with the same values, whatever the request contains.
            lstSqlParam.Add(new SqlParam("@ISREVOKED", KDDbType.Int64, 0));
            lstSqlParam.Add(new SqlParam("@OPENSTATION", KDDbType.Int64, openStation));
            lstSqlParam.Add(new SqlParam("@CASHEMPID", KDDbType.Int64, cashEmpId));
            lstSqlParam.Add(new SqlParam("@SHOPDAY", KDDbType.DateTime, Convert.ToDateTime(shopDay)));
            // ShopDay has been validated, but TimeOrder, ActionTime and DoneTime are converted
            // without checks. A malformed value throws FormatException and fails the bill, while a
            // null string converts to DateTime.MinValue.
            lstSqlParam.Add(new SqlParam("@TIMEORDER", KDDbType.DateTime, Convert.ToDateTime(timeOrder)));
            lstSqlParam.Add(new SqlParam("@CHANGEAMT", KDDbType.Decimal, changeAmt));
            lstSqlParam.Add(new SqlParam("@FREESERVERAMT", KDDbType.Decimal, 0));
            lstSqlParam.Add(new SqlParam("@SERVERPER", KDDbType.Int64, 0));
            lstSqlParam.Add(new SqlParam("@AUTODISC", KDDbType.Int64, 0));
            lstSqlParam.Add(new SqlParam("@ISMEMAMT", KDDbType.String, "0"));
            lstSqlParam.Add(new SqlParam("@GIVEFLAG", KDDbType.Int64, 0));
            lstSqlParam.Add(new SqlParam("@PRNFLAG1NUM", KDDbType.Int32, prnFlag1Num));
            lstSqlParam.Add(new SqlParam("@PRNFLAG2NUM", KDDbType.Int32, prnFlag2Num));
            lstSqlParam.Add(new SqlParam("@FGUESTCARDNO", KDDbType.String, FguestCardNo));
            lstSqlParam.Add(new SqlParam("@FNOTE", KDDbType.String, fNote));
            lstSqlParam.Add(new SqlParam("@FCOMMISSIONAMT", KDDbType.Decimal, commissionAmt));
            lstSqlParam.Add(new SqlParam("@FFloorID", KDDbType.Int64, floorId));
            lstSqlParam.Add(new SqlParam("@FFloorNumber", KDDbType.String, floorNumber));
            lstSqlParam.Add(new SqlParam("@EMPID", KDDbType.Int64, cashEmpId));
            lstSqlParam.Add(new SqlParam("@BILLSTATE", KDDbType.Int32, billState));
            lstSqlParam.Add(new SqlParam("@STREAMID", KDDbType.Int64, streamId));
            // The stream number is the stream id left-padded with zeros to five characters; for
            // example, 42 becomes "00042".
            lstSqlParam.Add(new SqlParam("@STREAMNO", KDDbType.String, streamId.ToString().PadLeft(5,'0')));
            lstSqlParam.Add(new SqlParam("@ACTIONTIME", KDDbType.DateTime, Convert.ToDateTime(actionTime)));
            lstSqlParam.Add(new SqlParam("@DONETIME", KDDbType.DateTime, Convert.ToDateTime(doneTime)));
            lstSqlParam.Add(new SqlParam("@PERSONNUM", KDDbType.Int32, personNum));
            lstSqlParam.Add(new SqlParam("@ORDERAMT", KDDbType.Decimal, orderAmt));
            lstSqlParam.Add(new SqlParam("@DISCAMT", KDDbType.Decimal, discAmt));
            lstSqlParam.Add(new SqlParam("@DISCPERAMT", KDDbType.Decimal, discPerAmt));
            lstSqlParam.Add(new SqlParam("@SERVAMT", KDDbType.Decimal, servAmt));
            lstSqlParam.Add(new SqlParam("@BILLAMT", KDDbType.Decimal, billAmt));
            lstSqlParam.Add(new SqlParam("@TIPAMT", KDDbType.Decimal, tipAmt));
            lstSqlParam.Add(new SqlParam("@DISCTYPE", KDDbType.Int32, discType));
            lstSqlParam.Add(new SqlParam("@DISCPERCENT", KDDbType.Int32, discPercent));
            lstSqlParam.Add(new SqlParam("@SERVPERCENT", KDDbType.Int32, serverPercent));
            lstSqlParam.Add(new SqlParam("@CASHSTATION", KDDbType.Int32, cashStation));
            lstSqlParam.Add(new SqlParam("@MORECONT", KDDbType.Int32, moreCount));
            lstSqlParam.Add(new SqlParam("@PAYTYPE", KDDbType.String, payType));
            lstSqlParam.Add(new SqlParam("@TaxNotBillAmt", KDDbType.Decimal, taxNotBillAmt));
            lstSqlParam.Add(new SqlParam("@TaxNotOrderAmt", KDDbType.Decimal, taxNotOrderAmt));
            lstSqlParam.Add(new SqlParam("@TaxNotServAmt", KDDbType.Decimal, taxNotServeAmt));
            lstSqlParam.Add(new SqlParam("@ISENDDAY", KDDbType.Int32, 1));
            lstSqlParam.Add(new SqlParam("@AddFoodType", KDDbType.Int32, 0));
            lstSqlParam.Add(new SqlParam("@BillType", KDDbType.Int32, 0));
            lstSqlParam.Add(new SqlParam("@ISKINDDISCALL", KDDbType.Int32, 0));
            lstSqlParam.Add(new SqlParam("@FSWITCHFLAG", KDDbType.Int32, 1));
            lstSqlParam.Add(new SqlParam("@DISCTYPE2", KDDbType.Int32, 0));
            lstSqlParam.Add(new SqlParam("@FISGENCLOUDBILL", KDDbType.Int32, 0));
            // GUESTID, GUESTDISCID and GUESTTYPE are written as 0 whatever the request contained.
            lstSqlParam.Add(new SqlParam("@GUESTID", KDDbType.Int64, 0));
            lstSqlParam.Add(new SqlParam("@GUESTDISCID", KDDbType.Int32, 0));
            lstSqlParam.Add(new SqlParam("@GUESTTYPE", KDDbType.Int32, 0));
            lstSqlParam.Add(new SqlParam("@CLOSEEMPID", KDDbType.Int32, cashEmpId));
            lstSqlParam.Add(new SqlParam("@INVAMT", KDDbType.Decimal, invAmt));
            lstSqlParam.Add(new SqlParam("@iSTOspxsqd", KDDbType.Decimal, iSTOspxsqd));
            lstSqlParam.Add(new SqlParam("@ISTOYSCWJZD", KDDbType.Decimal, isTOYscwjzd));
            lstSqlParam.Add(new SqlParam("@OUTORDERID", KDDbType.String, outOrderID));
            lstSqlParam.Add(new SqlParam("@FBILLSOURCEID", KDDbType.String, guestAccount));
            // Carries the bill type id resolved above, not the request's GuestId.
            lstSqlParam.Add(new SqlParam("@FPOSBILLTYPEID", KDDbType.String, guestId));
            lstSqlParam.Add(new SqlParam("@FBUSINESSTYPE", KDDbType.String, businessType));
            lstSqlParam.Add(new SqlParam("@TAKEOUTISBOOK", KDDbType.Int32, takeOutIsBook));
            // Already normalized above, so this conversion cannot fail for a bill that reached
            // this line.
            lstSqlParam.Add(new SqlParam("@TAKEOUTDAY", KDDbType.DateTime, Convert.ToDateTime(takeOutDay)));
            lstSqlParam.Add(new SqlParam("@DELIVERYFEE", KDDbType.Decimal, deliveryFee));
            lstSqlParam.Add(new SqlParam("@DELIVERYFEEDISC", KDDbType.Decimal, deliveryFeeDisc));
            lstSqlParam.Add(new SqlParam("@TakeOutCommissionAmt", KDDbType.Decimal, takeOutCommissionAmt));
            lstSqlParam.Add(new SqlParam("@TakeOutFavourableAmt", KDDbType.Decimal, takeOutFavourableAmt));
            lstSqlParam.Add(new SqlParam("@COLUMN1", KDDbType.String, column1));
            lstSqlParam.Add(new SqlParam("@COLUMN2", KDDbType.String, column2));
            lstSqlParam.Add(new SqlParam("@COLUMN3", KDDbType.String, column3));
            lstSqlParam.Add(new SqlParam("@COLUMN4", KDDbType.String, column4));
            lstSqlParam.Add(new SqlParam("@COLUMN5", KDDbType.String, column5));
            if (fId > 0) // update
            {
                sbSql.AppendLine($"UPDATE POS_BILLInfo SET BILLSTATEID = {billId}, ROOMNO = @ROOMNO, FROOMID = @FROOMID,");
                sbSql.AppendLine("ISREVOKED = @ISREVOKED, OPENSTATION = @OPENSTATION, CASHEMPID = @CASHEMPID, SHOPDAY = @SHOPDAY, TIMEORDER = @TIMEORDER,");
                sbSql.AppendLine("CHANGEAMT = @CHANGEAMT, GUESTID = @GUESTID, GUESTDISCID = @GUESTDISCID, GUESTTYPE = @GUESTTYPE, CLOSEEMPID = @CLOSEEMPID, ");
                sbSql.AppendLine("FREESERVERAMT = @FREESERVERAMT, SERVERPER = @SERVERPER, AUTODISC = @AUTODISC, ISMEMAMT = @ISMEMAMT, GIVEFLAG = @GIVEFLAG, FBILLSOURCEID = @FBILLSOURCEID, ");
                sbSql.AppendLine("PRNFLAG1NUM = @PRNFLAG1NUM, PRNFLAG2NUM = @PRNFLAG2NUM, FGUESTCARDNO = @FGUESTCARDNO, FNOTE = @FNOTE, FInvAmt = @INVAMT, iSTOspxsqd = @iSTOspxsqd, ISTOYSCWJZD = @ISTOYSCWJZD,");
                sbSql.AppendLine("FCOMMISSIONAMT = @FCOMMISSIONAMT, FFloorID = @FFloorID, FFloorNumber = @FFloorNumber, EMPID = @EMPID, BILLSTATE = @BILLSTATE,");
                sbSql.AppendLine("STREAMID = @STREAMID, STREAMNO = @STREAMNO, ACTIONTIME = @ACTIONTIME, DONETIME = @DONETIME, SERVPERCENT = @SERVPERCENT, OUTORDERID = @OUTORDERID, ");
                sbSql.AppendLine("CASHSTATION = @CASHSTATION, MORECONT = @MORECONT, PAYTYPE = @PAYTYPE, PERSONNUM = @PERSONNUM, ORDERAMT = @ORDERAMT, DISCAMT = @DISCAMT,");
                sbSql.AppendLine("DISCPERAMT = @DISCPERAMT, SERVAMT = @SERVAMT, BILLAMT = @BILLAMT, TIPAMT = @TIPAMT, DISCTYPE = @DISCTYPE, DISCPERCENT = @DISCPERCENT, ");
                sbSql.AppendLine("TaxNotBillAmt = @TaxNotBillAmt, TaxNotOrderAmt = @TaxNotOrderAmt, TaxNotServAmt = @TaxNotServAmt, FTAXAMOUNT = (@BILLAMT - @TaxNotBillAmt), FMODIFYDATE = GETDATE()");
                sbSql.AppendLine($"WHERE FID = {fId};");
                DBUtils.Execute(ctx, sbSql.ToString(), lstSqlParam);
            }
            else //insert
            {
                // The new FID comes from the POS_BILLInfo sequence. BILLID, BILLSTATEID and
                // FBILLNO are first written as placeholders and then set by the update below, once
                // billId is known.
                fId = service.GetSequenceInt64(ctx, "POS_BILLInfo", 1).First();
                sbSql.AppendLine("INSERT INTO POS_BILLInfo(FID, BILLID, BILLSTATEID, ROOMNO,FROOMID, FBILLNO, OUTBILLNO, ");
                sbSql.AppendLine("ISREVOKED, OPENSTATION, CASHEMPID, SHOPDAY, TIMEORDER, CHANGEAMT, GUESTID, GUESTDISCID, GUESTTYPE, CLOSEEMPID, ");
                sbSql.AppendLine("FREESERVERAMT, SERVERPER, AUTODISC, ISMEMAMT, GIVEFLAG, OUTORDERID, FBILLSOURCEID, ");
                sbSql.AppendLine("FSHOPID, PRNFLAG1NUM, PRNFLAG2NUM, FGUESTCARDNO, FNOTE, FCOMMISSIONAMT, DELIVERYFEE, DELIVERYFEEDISC, ");
                sbSql.AppendLine("FFloorID, FFloorNumber, EMPID, BILLSTATE, STREAMID, STREAMNO, ACTIONTIME, DONETIME, SERVPERCENT, CASHSTATION, MORECONT, PAYTYPE, ");
                sbSql.AppendLine("PERSONNUM, ORDERAMT, DISCAMT, DISCPERAMT, SERVAMT, BILLAMT, TIPAMT, DISCTYPE, DISCPERCENT, FBUSINESSTYPE, TakeOutIsBook, TakeOutDay, ");
                sbSql.AppendLine("ISENDDAY, AddFoodType, BillType, ISKINDDISCALL, FSWITCHFLAG, DISCTYPE2, FISGENCLOUDBILL, FBILLTYPEID, ");
                sbSql.AppendLine("COLUMN1,COLUMN2,COLUMN3,COLUMN4,COLUMN5, ");
                sbSql.AppendLine("TaxNotBillAmt, TaxNotOrderAmt, TaxNotServAmt, FDocumentStatus, FInvAmt, iSTOspxsqd, ISTOYSCWJZD, FCREATEDATE, FPOSBILLTYPEID, FCREATORID, FAPPROVERID, FAPPROVEDATE)");
                sbSql.AppendLine($"VALUES({fId}, 0, 0, @ROOMNO, @FROOMID, '', @OUTBILLNO, ");
                sbSql.AppendLine("@ISREVOKED, @OPENSTATION, @CASHEMPID, @SHOPDAY, @TIMEORDER, @CHANGEAMT, @GUESTID, @GUESTDISCID, @GUESTTYPE, @CLOSEEMPID, ");
                sbSql.AppendLine("@FREESERVERAMT, @SERVERPER, @AUTODISC, @ISMEMAMT, @GIVEFLAG, @OUTORDERID, @FBILLSOURCEID, ");
                sbSql.AppendLine("@FSHOPID, @PRNFLAG1NUM, @PRNFLAG2NUM, @FGUESTCARDNO, @FNOTE, @FCOMMISSIONAMT, @DELIVERYFEE, @DELIVERYFEEDISC, ");
                sbSql.AppendLine("@FFloorID, @FFloorNumber, @EMPID, @BILLSTATE, @STREAMID, @STREAMNO, @ACTIONTIME, @DONETIME, @SERVPERCENT, @CASHSTATION, @MORECONT, @PAYTYPE, ");
                sbSql.AppendLine("@PERSONNUM, @ORDERAMT, @DISCAMT, @DISCPERAMT, @SERVAMT, @BILLAMT, @TIPAMT, @DISCTYPE, @DISCPERCENT, @FBUSINESSTYPE, @TAKEOUTISBOOK, @TAKEOUTDAY, ");
                // FBILLTYPEID receives a fixed literal, while the POS bill type resolved from
                // BillTypeNo goes to FPOSBILLTYPEID.
                sbSql.AppendLine("@ISENDDAY, @AddFoodType, @BillType, @ISKINDDISCALL, @FSWITCHFLAG, @DISCTYPE2, @FISGENCLOUDBILL, '5adf1943b1f175', ");
                sbSql.AppendLine("@COLUMN1,@COLUMN2,@COLUMN3,@COLUMN4,@COLUMN5,");
                // The status is written as 'C', and the current user is recorded as creator and
                // approver with the current server time.
                sbSql.AppendLine($"@TaxNotBillAmt, @TaxNotOrderAmt, @TaxNotServAmt, 'C', @INVAMT, @iSTOspxsqd, @ISTOYSCWJZD, GETDATE(), @FPOSBILLTYPEID, {ctx.UserId}, {ctx.UserId}, GETDATE());");
                DBUtils.Execute(ctx, sbSql.ToString(), lstSqlParam.ToArray());
                DateTime now = DateTime.Now;
                // BILLID is the six yyMMdd digits of the current time followed by the FID digits.
                // For example, FID 1234 gives those six digits then 1234, and FBILLNO becomes
                // POSZD followed by that number.
                billId = Convert.ToInt64(now.ToString("yyMMdd") + fId.ToString());
                sbSql.Clear();
                // Sets BILLID, BILLSTATEID and FBILLNO together, so the three stay consistent with
                // the number derived above.
                sbSql.AppendLine($"UPDATE POS_BILLINFO SET BILLID = '{billId}', BILLSTATEID = '{billId}', FBILLNO = '{"POSZD" + billId}' WHERE FID = {fId} ;");
                DBUtils.Execute(ctx, sbSql.ToString());
            }

            //insert POS_bill
            sbSql.Clear();
            // Added only now, because billId is known only after the insert. The same parameter
            // list serves the POS_bill, main POS_BillState and cancellation statements.
            lstSqlParam.Add(new SqlParam("@BILLID", KDDbType.Int64, billId));
            sbSql.AppendLine("/*dialect*/");
            // POS_bill and the main POS_BillState row both use BILLID as their state id, which
            // links them to the POS_BILLInfo row.
            sbSql.AppendLine(" INSERT INTO POS_bill (BILLID ,BILLSTATEID ,ROOMNO ,COMNO ,ISREVOKED ,OPENSTATION ,CASHEMPID ,SHOPDAY ,TIMEORDER ,CHANGEAMT ,PRNFLAG1NUM ,PRNFLAG2NUM ,FGUESTCARDNO ,FNOTE ,FFloorID ,FFloorNumber, FSHOPID, OUTORDERID, IsEndDay, FBUSINESSTYPE) ");
            sbSql.AppendLine(" VALUES (@BILLID, @BILLID, @ROOMNO, 0, @ISREVOKED, @OPENSTATION, @CASHEMPID, @SHOPDAY, @TIMEORDER, @CHANGEAMT, @PRNFLAG1NUM, @PRNFLAG2NUM, @FGUESTCARDNO, @FNOTE, @FFloorID, @FFloorNumber, @FSHOPID, @OUTORDERID, @ISENDDAY, @FBUSINESSTYPE) ; ");
            sbSql.AppendLine(" INSERT INTO POS_BillState(BILLSTATEID ,BILLID ,EMPID ,BILLSTATE ,STREAMID ,ACTIONTIME ,DONETIME ,PERSONNUM ,ORDERAMT ,DISCAMT ,DISCPERAMT ,SERVAMT ,");
            sbSql.AppendLine(" BILLAMT ,TIPAMT ,DISCTYPE ,DISCPERCENT ,SERVPERCENT ,CASHSTATION ,MORECONT ,PAYTYPE , ");
            sbSql.AppendLine(" FSHOPID ,ShopDay ,TaxNotBillAmt ,TaxNotOrderAmt ,TaxNotServAmt ,IsEndDay, FSWITCHFLAG , DISCTYPE2, FISGENCLOUDBILL, TakeOutCommissionAmt, TakeOutFavourableAmt) ");
            sbSql.AppendLine(" VALUES (@BILLID, @BILLID, @EMPID, @BILLSTATE, @STREAMID, @ACTIONTIME, @DONETIME, @PERSONNUM, @ORDERAMT, @DISCAMT, @DISCPERAMT, @SERVAMT, ");
            sbSql.AppendLine("@BILLAMT, @TIPAMT, @DISCTYPE, @DISCPERCENT, @SERVPERCENT, @CASHSTATION, @MORECONT, @PAYTYPE, ");
            sbSql.AppendLine("@FSHOPID, @ShopDay, @TaxNotBillAmt, @TaxNotOrderAmt, @TaxNotServAmt, ");
            sbSql.AppendLine("@ISENDDAY, @FSWITCHFLAG, @DISCTYPE2, @FISGENCLOUDBILL, @TakeOutCommissionAmt, @TakeOutFavourableAmt) ; ");
            // A cancelled bill gets two more state rows. Their ids are drawn from the POS_BILLInfo
            // sequence in the same yyMMdd-prefix form.
            if (isCancelBill == 1)
            {
                // Each extra state row draws a separate sequence value, so the two rows never
                // share an id within this bill.
                long fid = service.GetSequenceInt64(ctx, "POS_BILLInfo", 1).First();
                DateTime now = DateTime.Now;
                long cancelAuditId = Convert.ToInt64(now.ToString("yyMMdd") + fid.ToString());

                sbSql.AppendLine(" INSERT INTO POS_BillState(BILLSTATEID ,BILLID ,EMPID ,BILLSTATE ,ACTIONTIME ,DONETIME ,PERSONNUM ,ORDERAMT ,DISCAMT ,DISCPERAMT ,SERVAMT ,");
                sbSql.AppendLine(" BILLAMT ,TIPAMT ,DISCTYPE ,DISCPERCENT ,SERVPERCENT ,CASHSTATION ,MORECONT ,CAUSEID, ");
                sbSql.AppendLine(" FSHOPID ,ShopDay ,TaxNotBillAmt ,TaxNotOrderAmt ,TaxNotServAmt ,IsEndDay, FSWITCHFLAG , DISCTYPE2, FISGENCLOUDBILL) ");
                // State 50 repeats the original amounts and records CauseId; it omits the stream
                // id, pay type and takeout amounts.
                sbSql.AppendLine($" VALUES ({cancelAuditId}, {billId}, @EMPID, 50, @ACTIONTIME, @DONETIME, @PERSONNUM, @ORDERAMT, @DISCAMT, @DISCPERAMT, @SERVAMT, ");
                sbSql.AppendLine($"@BILLAMT, @TIPAMT, @DISCTYPE, @DISCPERCENT, @SERVPERCENT, @CASHSTATION, @MORECONT,{causeId}, ");
                sbSql.AppendLine("@FSHOPID, @ShopDay, @TaxNotBillAmt, @TaxNotOrderAmt, @TaxNotServAmt, ");
                sbSql.AppendLine("@ISENDDAY, @FSWITCHFLAG, @DISCTYPE2, @FISGENCLOUDBILL) ; ");

                // A second sequence value gives the id for the next state row.
                fid = service.GetSequenceInt64(ctx, "POS_BILLInfo", 1).First();
                cancelAuditId = Convert.ToInt64(DateTime.Now.ToString("yyMMdd") + fid.ToString());

                sbSql.AppendLine(" INSERT INTO POS_BillState(BILLSTATEID ,BILLID ,EMPID ,BILLSTATE ,ACTIONTIME ,DONETIME ,PERSONNUM ,ORDERAMT ,DISCAMT ,DISCPERAMT ,SERVAMT ,");
                sbSql.AppendLine(" BILLAMT ,TIPAMT ,DISCTYPE ,DISCPERCENT ,SERVPERCENT ,CASHSTATION ,MORECONT ,CAUSEID, ");
                sbSql.AppendLine(" FSHOPID ,ShopDay ,TaxNotBillAmt ,TaxNotOrderAmt ,TaxNotServAmt ,IsEndDay, FSWITCHFLAG , DISCTYPE2, FISGENCLOUDBILL, TakeOutCommissionAmt, TakeOutFavourableAmt) ");
                // State 51 negates person count, order, discount, discount-percent and bill
                // amounts, while service, tip and tax-free amounts keep their sign. For example, a
                // bill amount of 80 is stored as -80.
                sbSql.AppendLine($" VALUES ({cancelAuditId}, {billId}, @EMPID, 51, @ACTIONTIME, @DONETIME, -@PERSONNUM, -@ORDERAMT, -@DISCAMT, -@DISCPERAMT, @SERVAMT, ");
                sbSql.AppendLine($"-@BILLAMT, @TIPAMT, @DISCTYPE, @DISCPERCENT, @SERVPERCENT, @CASHSTATION, @MORECONT,{causeId}, ");
                sbSql.AppendLine("@FSHOPID, @ShopDay, @TaxNotBillAmt, @TaxNotOrderAmt, @TaxNotServAmt, ");
                sbSql.AppendLine("@ISENDDAY, @FSWITCHFLAG, @DISCTYPE2, @FISGENCLOUDBILL, @TakeOutCommissionAmt, @TakeOutFavourableAmt) ; ");
            }
            // POS_bill, the main state row and any cancellation rows run as one command inside the
            // caller's transaction.
            DBUtils.Execute(ctx, sbSql.ToString(), lstSqlParam);
            ofId = fId;
            obillId = billId;
            otimeOrder = timeOrder;
            // The out values are assigned only after the main writes succeed; on an exception the
            // caller never reads them.
            ocashEmpId = cashEmpId;

            //新增发票信息
            if (invAmt > 0)
                InsertPosBillInvoice(ctx, invNo, invAmt, billId,shopId, cashEmpId, shopDay);
            //账单来源
            InsertPosBillSource(ctx, sourceNO, billId,shopId);
            //账单类型
            InsertPosBillType(ctx, guestId, billId,shopId);


        }

        /// <summary>
        /// Writes every body line and its package items through HandlerFoodBody, executing the
        /// collected statements once per body line. It then records the gathered validation
        /// messages in T_TALNOVEL_POSBILLUPLOADERR. Unknown foods and flavors do not fail the bill;
        /// they go to exception tables and the error table.
        /// </summary>
        private void InsertOrUpdateBillBody(Context ctx, JToken filter, long fId, long billId, int shopId, string timeOrder, int empId)
        {
            // foodId, FoodNo and MainOrderID live outside the loop. HandlerFoodBody updates them
            // whenever a line has FoodType 3, so package items and later lines link to the most
            // recent main food.
            int foodId = 0;
            string FoodNo = string.Empty;
            long MainOrderID = 0;
            List<SqlObject> lstSql = new List<SqlObject>();
            List<SqlParam> lstSqlParam = new List<SqlParam>();
            // Shared bill parameters, which HandlerFoodBody copies into each statement's own list.
            lstSqlParam.Add(new SqlParam("@FID", KDDbType.Int64, fId));
            lstSqlParam.Add(new SqlParam("@BILLID", KDDbType.Int64, billId));
            // The cashier id is passed as a string parameter and reused as ORDEREMPID on every
            // food row.
            lstSqlParam.Add(new SqlParam("@CASHEMPID", KDDbType.String, empId));
            string posBillNo = "POSZD" + billId;

            // Holds at most one message per key. The key is FoodNo, which holds the most recent
            // FoodType 3 food number and is empty before one appears, so later messages under the
            // same key are dropped.
            Dictionary<string, string> foodNo_MessageDic = new Dictionary<string, string>();
            StringBuilder errMessage = new StringBuilder();
            // Body lines are handled in request order, which matters because package items attach
            // to the last main food seen.
            filter["BillBody"].HandleToken(billbody =>
            {
                // Cleared per body line, so each message covers only that line and its package
                // items.
                errMessage.Clear();
                int FoodType = billbody.GetValue<int>("FoodType");
                // The line's own FoodType from the request decides whether it becomes the new main
                // food (type 3).
                HandlerFoodBody(ctx, shopId, timeOrder, FoodType, lstSqlParam, billbody, ref FoodNo, ref foodId, ref MainOrderID, ref errMessage, ref lstSql);

                // Package items of the line are processed right after it, so a main line's own
                // package items see its id and order id.
                billbody["PackageFoods"].HandleToken(packagefoods =>
                {
                    // Package items are always processed as type 31. HandlerFoodBody sends them to
                    // the exception table when no main food has resolved.
                    FoodType = 31;
                    HandlerFoodBody(ctx, shopId, timeOrder, FoodType, lstSqlParam, packagefoods, ref FoodNo, ref foodId, ref MainOrderID, ref errMessage, ref lstSql);
                });

                // Executes the line's statements before the next line, then clears the list so
                // nothing runs twice.
                DBUtils.ExecuteBatch(ctx, lstSql);
                lstSql.Clear();
                // The message is saved after execution, so the line's rows are written whether or
                // not it produced a message.
                if (errMessage.Length > 0 && !foodNo_MessageDic.ContainsKey(FoodNo))
                {
                    foodNo_MessageDic.Add(FoodNo, errMessage.ToString());
                }
            });


            // The error table is written only when at least one line or flavor failed validation.
            if (foodNo_MessageDic.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                List<SqlParam> errSqlParam = new List<SqlParam>();
                int index = 0;
                foreach (var item in foodNo_MessageDic)
                {
                    // Each message row gets its own sequence id, used as both FID and FBILLNO.
                    long id = service.GetSequenceInt64(ctx, "JALMEREN_TALNOVEL_POSBILLUPLOADERR", 1).First();
                    sb.AppendLine("INSERT INTO T_TALNOVEL_POSBILLUPLOADERR(FID, FBILLNO, FORGID, FORDERDATE, FPOSBILLNO, FFOODNO, FMESSAGE) ");
                    // Parameter names carry the loop index; for example, two messages use
                    // @FFOODNO0 and @FFOODNO1. The POS bill number is POSZD plus the bill id, as
                    // set by the header writer.
                    sb.AppendLine($"VALUES({id},'{id}',{shopId},@FORDERDATE{index},'{posBillNo}',@FFOODNO{index},@FMESSAGE{index});");
                    // The order time is stored as the raw request text, or an empty string when
                    // absent.
                    errSqlParam.Add(new SqlParam($"@FORDERDATE{index}", KDDbType.String, timeOrder ?? ""));
                    errSqlParam.Add(new SqlParam($"@FFOODNO{index}", KDDbType.String, item.Key));
                    errSqlParam.Add(new SqlParam($"@FMESSAGE{index}", KDDbType.String, item.Value));
                    index++;
                }
                // All error rows go in one command, inside the caller's transaction.
                DBUtils.Execute(ctx, sb.ToString(), errSqlParam);
                sb.Clear();
            }

        }
        /// <summary>
        /// Writes one POS_BillBalance row per payment and, for PayType WX, ZF or YL, one row in the
        /// matching side table. An unknown settlement code throws and fails the whole bill.
        /// </summary>
        private void InsertOrUpdateBillPay(Context ctx, JToken filter, long fId, long billId, int shopId, int empId)
        {
            StringBuilder sbSql = new StringBuilder();
            string tradeNo = string.Empty;
            string outTradeNo = string.Empty;
            string refNumber = string.Empty;
            string bankName = string.Empty;
            string deviceType = string.Empty;
            string batchNo = string.Empty;
            string businessType = string.Empty;
            string cups = string.Empty;
            string BlncType = string.Empty;
            decimal Amt = 0;
            string Message = "";
            long fEntryID = 0;
            long blncId = 0;

            sbSql.Clear();
            List<SqlParam> lstSqlParam = new List<SqlParam>();
            lstSqlParam.Add(new SqlParam("@FID", KDDbType.Int64, fId));
            lstSqlParam.Add(new SqlParam("@BILLID", KDDbType.Int64, billId));
            lstSqlParam.Add(new SqlParam("@FSHOPID", KDDbType.Int32, shopId));
            lstSqlParam.Add(new SqlParam("@CASHEMPID", KDDbType.String, empId));
            // Payments are processed in request order, and each one is executed before the next is
            // read.
            filter["BillPay"].HandleToken(billPay =>
            {
                // Each payment draws its own entry id. blncId prefixes it with the current yyMMdd
                // digits (for example, entry 88 gives those six digits then 88) and serves as
                // BLNCID and as the side-table FID.
                fEntryID = service.GetSequenceInt64(ctx, "POS_BillBalance_BlncID", 1).First();
                DateTime now = DateTime.Now;
                blncId = Convert.ToInt64(now.ToString("yyMMdd") + fEntryID.ToString());
                BlncType = billPay.GetValue<string>("BlncType");
                // The amount is taken as given; no check against the bill amount is made here.
                Amt = billPay.GetValue<decimal>("Amt");
                tradeNo = billPay.GetValue<string>("TradeNo");
                outTradeNo = billPay.GetValue<string>("OutTradeNo");

                decimal Chg = 0;
                // BlncType must name a row in T_BD_SETTLETYPE; its FID is stored as FBLNCTYPEID.
                int typeId = CheckBlncType(ctx, BlncType);
                if (typeId == 0)
                {
                    // The message includes the code as received, and it becomes the bill's failure
                    // message in Process.
                    Message = " 不存在付款方式编码，请检查数据是否正确！ BlncType = '" + BlncType + "'";
                    Logger.Error("InsertPosBill", Message);
                    throw new Exception(Message);
                }

                // Copies the shared bill parameters and adds this payment's values, so the
                // parameters of one payment never leak into the next.
                List<SqlParam> paySqlParam = new List<SqlParam>(lstSqlParam)
                {
                    new SqlParam("@TRADENO", KDDbType.String, tradeNo ?? ""),
                    new SqlParam("@OUTTRADENO", KDDbType.String, outTradeNo ?? ""),
                    new SqlParam("@BLNCTYPE", KDDbType.String, BlncType ?? "")
                };
                sbSql.AppendLine("INSERT INTO POS_BillBalance (BillID, BlncType, EmpID, OrgAmt,Credit,Debit,FShopID,BLNCID,RATE,FSWITCHFLAG, FID, FENTRYID, FBLNCTYPEID, Ftransaction_no, Fout_trade_no)");
                // The amount fills both OrgAmt and Debit, Credit is 0 and RATE is 1. Amounts and
                // ids are formatted into the SQL text, not passed as parameters.
                sbSql.AppendLine($" VALUES(@BILLID, @BLNCTYPE,  0, {Amt}, {Chg}, {Amt}, {shopId}, {blncId}, 1, 0, @FID, {fEntryID}, {typeId}, @TRADENO, @OUTTRADENO); ");
                DBUtils.Execute(ctx, sbSql.ToString(), paySqlParam);
                sbSql.Clear();
                // Other PayType values, including a missing one, write only the balance row.
                switch (billPay.GetValue<string>("PayType"))
                {
                    case "WX":
                        // Each side table is cleared for the bill and shop before the insert, so a
                        // bill keeps at most one row per side table. A second payment of the same
                        // type replaces the first.
                        sbSql.AppendLine($"DELETE FROM POS_WXPayBill WHERE FBILLID = @BILLID AND FSHOPID = @FSHOPID;");
                        sbSql.AppendLine($"INSERT INTO POS_WXPayBill(FID, FBillId, Ftransaction_id, Fout_trade_no, Ftotal_fee, Fcash_fee,FEmpId, FOperateTime, FOrderState, FshopId)");
                        // The two fee columns receive the amount times 100, computed in SQL; for
                        // example, Amt 12.34 is stored as 1234.
                        sbSql.AppendLine($"VALUES({blncId}, @BILLID, @TRADENO, @OUTTRADENO, {Amt}*100, {Amt}*100, @CASHEMPID, getdate(), 2, @FSHOPID)");
                        break;
                    case "ZF":
                        // Same delete-then-insert rule as above, for POS_AliPayBill_V2.
                        sbSql.AppendLine($"DELETE FROM POS_AliPayBill_V2 WHERE FBILLID = @BILLID AND FSHOPID = @FSHOPID;");
                        sbSql.AppendLine($"INSERT INTO POS_AliPayBill_V2(FID, FBillId,FPayMethod, Ftrade_no, FOut_trade_No, FPayAmt, FState, FStateDes, FShopId, FOperateEmpId)");
                        // The row is stored with state 3 and the amount unscaled.
                        sbSql.AppendLine($"VALUES({blncId}, @BILLID, 1, @TRADENO, @OUTTRADENO, {Amt}, 3, '付款成功', @FSHOPID, @CASHEMPID)");
                        break;
                    case "YL":
                        refNumber = billPay.GetValue<string>("ReferNumber");
                        bankName = billPay.GetValue<string>("BankName");
                        batchNo = billPay.GetValue<string>("BatchNo");
                        deviceType = billPay.GetValue<string>("DeviceType");
                        businessType = billPay.GetValue<string>("BusinessType");
                        cups = billPay.GetValue<string>("Cups");
                        // The YL fields are added to this payment's parameter list only, with null
                        // values replaced by empty strings.
                        paySqlParam.Add(new SqlParam("@REFNUMBER", KDDbType.String, refNumber ?? ""));
                        paySqlParam.Add(new SqlParam("@BANKNAME", KDDbType.String, bankName ?? ""));
                        paySqlParam.Add(new SqlParam("@BATCHNO", KDDbType.String, batchNo ?? ""));
                        paySqlParam.Add(new SqlParam("@DEVICETYPE", KDDbType.String, deviceType ?? ""));
                        paySqlParam.Add(new SqlParam("@BUSINESSTYPE", KDDbType.String, businessType ?? ""));
                        paySqlParam.Add(new SqlParam("@CUPS", KDDbType.String, cups ?? ""));
                        // The bank name from the request is stored in FIISNo.
                        sbSql.AppendLine($"DELETE FROM POS_BankBillPay WHERE FBILLID = @BILLID AND FSHOPID = @FSHOPID;");
                        sbSql.AppendLine($"INSERT INTO POS_BankBillPay(FID, FBillId,FRefernumber,FIISNo,FPayAmt,FShopId,FTradeNo,FBatchNo,FDeviceType,FBusinessType,FCups)");
                        sbSql.AppendLine($"VALUES({blncId}, @BILLID, @REFNUMBER, @BANKNAME, {Amt}, @FSHOPID, @TRADENO, @BATCHNO, @DEVICETYPE, @BUSINESSTYPE, @CUPS)");
                        break;
                }
                // Payments without a side-table branch leave the builder empty and skip this call.
                if (sbSql.Length > 0)
                {
                    DBUtils.Execute(ctx, sbSql.ToString(), paySqlParam);
                    sbSql.Clear();
                }

            });

        }
        /// <summary>
        /// Writes one POS_BILLINVOICE row. The caller already checks the amount, and the repeated
        /// check here keeps the method usable on its own.
        /// </summary>
        private void InsertPosBillInvoice(Context ctx, string invNo, decimal invAmt, long billId, int shopId, int cashEmpId, string shopDay)
        {
            StringBuilder sbSql = new StringBuilder();
            if (invAmt > 0)

            {
                sbSql.AppendLine("/*dialect*/");
                sbSql.AppendLine(" INSERT INTO POS_BILLINVOICE( INVID , BILLID , INVDATE , INVNO , INVAMT , INVFLAG , INVOICEOPER , FSHOPID , FSWITCHFLAG , FTIMESTAMP , ShopDay , IsEndDay )");
                // INVID is one more than the highest INVID already stored for the shop, or 1 when
                // none exist; for example, a maximum of 7 gives 8. The shop day is embedded as
                // yyyy/MM/dd text and IsEndDay as '1'.
                sbSql.AppendLine($" SELECT ISNULL(MAX(INVID), 0)+1, {billId} , GETDATE() , @INVNO , {invAmt} , 0 , {cashEmpId} , {shopId} , 0 , 0 , '{shopDay}' , '1' FROM POS_BILLINVOICE WHERE FSHOPID = {shopId}");
                List<SqlParam> lstSqlParam = new List<SqlParam>()
                {
                    new SqlParam("@INVNO", KDDbType.String, invNo ?? "")
                };
                DBUtils.Execute(ctx, sbSql.ToString(), lstSqlParam);
            }
        }
        /// <summary>
        /// Records the bill's source code, either the request's code or the CY13 default, against
        /// the shop and BILLID.
        /// </summary>
        private void InsertPosBillSource(Context ctx, string sourceNO, long billId,int shopId)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("/*dialect*/");
            sbSql.AppendLine(" INSERT INTO POS_BILLSOURCE( FShopID , FBILLID , FBillSourceNo, FSwitchFlag)");
            sbSql.AppendLine($" VALUES({shopId}, {billId}, @SOURCENO, 0)");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@SOURCENO", KDDbType.String, sourceNO ?? "")
            };
            DBUtils.Execute(ctx, sbSql.ToString(), lstSqlParam);
        }
        /// <summary>
        /// Links the bill to the type id resolved from BillTypeNo. All three values are integers
        /// formatted into the text.
        /// </summary>
        private void InsertPosBillType(Context ctx, int typeId, long billId,int shopId)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("/*dialect*/");
            sbSql.AppendLine(" INSERT INTO POS_BillTypeID( FShopID , BILLID , TypeID, FSwitchFlag)");
            sbSql.AppendLine($" VALUES({shopId}, {billId}, {typeId}, 0)");
            DBUtils.Execute(ctx, sbSql.ToString());
        }
        /// <summary>
        /// Runs CalcFoodDisc for the bill and shop. Failures are logged and swallowed, so the bill
        /// upload still counts as successful.
        /// </summary>
        private void CalculateTaxAmt(Context ctx, long billId, int shopId)
        {
            string sql = $"EXEC CalcFoodDisc {billId}, {shopId}";
            try
            {
                DBUtils.Execute(ctx, sql);
            }catch(Exception ex)
            {
                Logger.Error(this.GetType().ToString(), $"执行CalcFoodDisc存储过程失败：billid={billId}, shopid={shopId}", ex);
            }
        }

        #endregion

        #region Get Methods
        /// <summary>
        /// Returns the room FID for the number in this shop, or 0 when no row matches; the header
        /// writer treats 0 as an invalid room.
        /// </summary>
        private int CheckRoom(Context ctx, string roomNo, int shopId)
        {
            string sql = string.Format("SELECT FID FROM POS_Rooms WHERE FNUMBER = @roomNo AND FUSEORGID = @shopId");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@roomNo",DbType.String, roomNo),
                new SqlParam("@shopId",DbType.Int32, shopId)
            };

            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, lstSqlParam.ToArray());
        }
        /// <summary>
        /// Resolves a shop number to its organization id, considering only organizations with
        /// FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A'. A result of 0 means not found and makes
        /// PostDataIsSingleShop throw.
        /// </summary>
        private int CheckShop(Context ctx, string shopNo)
        {
            string sql = string.Format("SELECT FORGID FROM T_ORG_ORGANIZATIONS WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS='A' AND FNUMBER = @orgNo");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@orgNo",DbType.String,shopNo)
            };

            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, lstSqlParam.ToArray());
        }
        /// <summary>
        /// Upserts one subscription, keyed by a bill number built from the shop and subscription
        /// number, and returns its SubsId and ShopId. Any database failure, or zero affected rows,
        /// throws.
        /// </summary>
        private object InsertSubscriptionInfo(Context ctx, JToken filter)
        {
            long subsId = 0;
            int shopId = 0;
            int operateEmpId = 0;
            int subsFlag = 0;
            int isUseing = 0;
            int moreCount = 0;
            int cancelSubsId = 0;
            string subsNo = string.Empty;
            string signedName = string.Empty;
            string useSubAmtTime = string.Empty;
            string operateTime = string.Empty;
            string shopDate = string.Empty;
            string stationNo = string.Empty;
            string fnote = string.Empty;
            string clientNo = string.Empty;
            string blncType = string.Empty;
            string signPhone = string.Empty;
            decimal subsAmt = 0;
            decimal useSubsAmt = 0;
            decimal cancelSubsAmt = 0;
            int blncId = 0;
            string message = "";
            // Unlike bill uploads, the shop id comes from each element itself and is not checked
            // against the organization table.
            shopId = filter.GetValue<int>("ShopId");
            subsId = filter.GetValue<long>("SubsId");
            subsNo = filter.GetValue<string>("SubsNo");
            signedName = filter.GetValue<string>("SignedName");
            subsAmt = filter.GetValue<decimal>("SubsAmt");
            useSubAmtTime = filter.GetValue<string>("UseSubAmtTime");
            operateTime = filter.GetValue<string>("OperateTime");
            operateEmpId = filter.GetValue<int>("OperateEmpId");
            subsFlag = filter.GetValue<int>("SubsFlag");
            useSubsAmt = filter.GetValue<decimal>("UseSubsAmt");
            isUseing = filter.GetValue<int>("IsUseing");
            shopDate = filter.GetValue<string>("ShopDate");
            stationNo = filter.GetValue<string>("StationNo");
            moreCount = filter.GetValue<int>("MoreCount");
            fnote = filter.GetValue<string>("FNote");
            cancelSubsAmt = filter.GetValue<decimal>("CancelSubsAmt");
            cancelSubsId = filter.GetValue<int>("CancelSubsId");
            clientNo = filter.GetValue<string>("ClientNo");
            blncType = filter.GetValue<string>("BlncType");
            signPhone = filter.GetValue<string>("SignPhone");
            // BlncType is optional. When given it must resolve, and the resolved id, not the code,
            // is stored in FBLNCTYPE.
            if (!string.IsNullOrWhiteSpace(blncType))
            {
                blncId = CheckBlncType(ctx, blncType);
                if (blncId == 0)
                {
                    message = " 不存在付款方式编码，请检查数据是否正确！ BlncType = '" + blncType + "'";
                    Logger.Error("InsertSubscriptionInfo", message);
                    throw new Exception(message);
                }
            }

            // The bill number is POSDJ followed by the shop id and subscription number; for
            // example, shop 12 and number 0005 give POSDJ120005. The same value decides update
            // versus insert. Date fields are passed as the raw request strings.
            List<SqlParam> insParam = new List<SqlParam>()
            {
                new SqlParam("@fbillno", KDDbType.String, "POSDJ" + shopId + subsNo),
                new SqlParam("@fuseorgid", KDDbType.Int32, shopId),
                new SqlParam("@fsubsid", KDDbType.Int64, subsId),
                new SqlParam("@fsubsno", KDDbType.String, subsNo),
                new SqlParam("@fsignedname", KDDbType.String, signedName),
                new SqlParam("@fsubsamt", KDDbType.Decimal, subsAmt),
                new SqlParam("@fusesubamttime", KDDbType.DateTime, useSubAmtTime),
                new SqlParam("@foperatetime", KDDbType.DateTime, operateTime),
                new SqlParam("@fsubsflag", KDDbType.String, subsFlag),
                new SqlParam("@fusesubsamt", KDDbType.Decimal, useSubsAmt),
                new SqlParam("@fisuseing", KDDbType.String, isUseing),
                new SqlParam("@fshopday", KDDbType.DateTime, shopDate),
                new SqlParam("@fstationno", KDDbType.String, stationNo),
                new SqlParam("@fmorecount", KDDbType.Int32, moreCount),
                new SqlParam("@fnote", KDDbType.String, fnote),
                new SqlParam("@fcancelsubsamt", KDDbType.Decimal, cancelSubsAmt),
                new SqlParam("@fcancelsubsid", KDDbType.Int32, cancelSubsId),
                new SqlParam("@fclientno", KDDbType.String, clientNo),
                new SqlParam("@fblnctype", KDDbType.String, blncId),
                new SqlParam("@foperateempid", KDDbType.Int32, operateEmpId),
                new SqlParam("@operateTime", KDDbType.DateTime, DateTime.Now),
                new SqlParam("@signphone", KDDbType.String, signPhone)
            };

            List<SqlParam> lstSqlParam = new List<SqlParam>();
            lstSqlParam.AddRange(insParam);
            // Updates the existing row for the bill number, or inserts it with the operator as
            // creator and approver. The update also sets modifier, modify date and approver from
            // the operator and the current time.
            string sql = $@"/*dialect*/ 
                             IF EXISTS (SELECT 1 FROM T_TALNOVEL_SubscriptionInfo WHERE FBILLNO = @fbillno)
                             UPDATE T_TALNOVEL_SubscriptionInfo SET FSIGNEDNAME = @fsignedname, FSUBSAMT = @fsubsamt, FUSESUBAMTTIME = @fusesubamttime, FOPERATETIME = @foperatetime, FSIGNPHONE = @signphone,
                             FSUBSFLAG = @fsubsflag, FUSESUBSAMT = @fusesubsamt, FISUSEING = @fisuseing, FSHOPDAY = @fshopday, FSTATIONNO = @fstationno, FMORECOUNT = @fmorecount, FNOTE = @fnote, FCANCELSUBSAMT = @fcancelsubsamt,
                             FCANCELSUBSID = @fcancelsubsid, FCLIENTNO = @fclientno, FBLNCTYPE = @fblnctype, FOPERATEEMPID = @foperateempid, FMODIFIERID = @foperateempid, FMODIFYDATE = @operateTime, FAPPROVERID = @foperateempid, FAPPROVEDATE = @operateTime
                             WHERE FBILLNO = @fbillno;
                             ELSE
                             INSERT INTO T_TALNOVEL_SubscriptionInfo(FUSEORGID, FORGID, FBILLNO, FBILLTYPEID, FSUBSID, FSUBSNO, FSIGNEDNAME, FSUBSAMT, FUSESUBAMTTIME, FOPERATETIME, FSUBSFLAG, FUSESUBSAMT, FISUSEING, FSHOPDAY, FSTATIONNO, FMORECOUNT, FNOTE, FCANCELSUBSAMT, FCANCELSUBSID, FCLIENTNO, FBLNCTYPE, FOPERATEEMPID, FDOCUMENTSTATUS, FCREATORID, FCREATEDATE, FAPPROVERID, FAPPROVEDATE, FSIGNPHONE)
                             VALUES(@fuseorgid, @fuseorgid, @fbillno, '5adfef9d113bab', @fsubsid, @fsubsno, @fsignedname, @fsubsamt, @fusesubamttime, @foperatetime, @fsubsflag, @fusesubsamt, @fisuseing, @fshopday, @fstationno, @fmorecount, @fnote, @fcancelsubsamt, @fcancelsubsid, @fclientno, @fblnctype, @foperateempid, 'C', @foperateempid, @operateTime, @foperateempid, @operateTime, @signphone);";
            // A result of zero or less is treated as failure and thrown with the subscription and
            // shop ids.
            if (DBUtils.Execute(ctx, sql, lstSqlParam) <= 0)
            {
                throw new Exception(string.Format("插入表（T_TALNOVEL_SubscriptionInfo）失败！SubsId = {0}, ShopId = {1}", subsId, shopId));
            }
            return new { SubsId = subsId, ShopId = shopId };
        }
        /// <summary>
        /// Upserts five optional groups of daily statistics (BillInfo, BillBalance, DeptKindQty,
        /// ProduceQty and GuestDeposit), each row keyed by FID and FShopID. New rows get FIsUpdate
        /// 1, while updates leave it unchanged. The first failing row throws and stops the
        /// remaining rows; rows already written are not removed by this method.
        /// </summary>
        private object updateStaticBillDataOperate(Context ctx, JToken filter)
        {
            // The shop day and time strings are passed straight into DateTime parameters.
            filter["BillInfo"].HandleToken(BillInfo =>
            {
                long FID = BillInfo.GetValue<long>("FID");
                int FShopID = BillInfo.GetValue<int>("FShopID");
                string FShopDay = BillInfo.GetValue<string>("FShopDay");
                string FBegTime = BillInfo.GetValue<string>("FBegTime");
                string FEndTime = BillInfo.GetValue<string>("FEndTime");
                int FBillQty = BillInfo.GetValue<int>("FBillQty");
                int FCancBillQty = BillInfo.GetValue<int>("FCancBillQty");
                int FPersonQty = BillInfo.GetValue<int>("FPersonQty");
                decimal FOrderAmt = BillInfo.GetValue<decimal>("FOrderAmt");
                decimal FServAmt = BillInfo.GetValue<decimal>("FServAmt");
                decimal FDiscAmt = BillInfo.GetValue<decimal>("FDiscAmt");
                decimal FDiscPerAmt = BillInfo.GetValue<decimal>("FDiscPerAmt");
                decimal FDiscCouponAmt = BillInfo.GetValue<decimal>("FDiscCouponAmt");
                decimal FSchemeDeductedAmt = BillInfo.GetValue<decimal>("FSchemeDeductedAmt");
                decimal FBillAmt = BillInfo.GetValue<decimal>("FBillAmt");
                int FInvoicNum = BillInfo.GetValue<int>("FInvoicNum");
                decimal FInvoicAmt = BillInfo.GetValue<decimal>("FInvoicAmt");

                List<SqlParam> scParam = new List<SqlParam>()
                {
                    new SqlParam("@FID", KDDbType.Int64, FID),
                    new SqlParam("@FShopID", KDDbType.Int32, FShopID),
                    new SqlParam("@FShopDay", KDDbType.DateTime, FShopDay),
                    new SqlParam("@FBegTime", KDDbType.DateTime, FBegTime),
                    new SqlParam("@FEndTime", KDDbType.DateTime, FEndTime),
                    new SqlParam("@FBillQty", KDDbType.Int32, FBillQty),
                    new SqlParam("@FCancBillQty", KDDbType.Int32, FCancBillQty),
                    new SqlParam("@FPersonQty", KDDbType.Int32, FPersonQty),
                    new SqlParam("@FOrderAmt", KDDbType.Decimal, FOrderAmt),
                    new SqlParam("@FServAmt", KDDbType.Decimal, FServAmt),
                    new SqlParam("@FDiscAmt", KDDbType.Decimal, FDiscAmt),
                    new SqlParam("@FDiscPerAmt", KDDbType.Decimal, FDiscPerAmt),
                    new SqlParam("@FDiscCouponAmt", KDDbType.Decimal, FDiscCouponAmt),
                    new SqlParam("@FSchemeDeductedAmt", KDDbType.Decimal, FSchemeDeductedAmt),
                    new SqlParam("@FBillAmt", KDDbType.Decimal, FBillAmt),
                    new SqlParam("@FInvoicNum", KDDbType.Int32, FInvoicNum),
                    new SqlParam("@FInvoicAmt", KDDbType.Decimal, FInvoicAmt)
                };
                List<SqlParam> lstParams = new List<SqlParam>();
                lstParams.AddRange(scParam);
                // Updates when a row with the same FID and shop exists, otherwise inserts.
                string sql = $@"/*dialect*/ 
                             IF EXISTS (SELECT 1 FROM POS_StaticBillInfoTotal WHERE FID = @FID and FShopID = @FShopID)
                             UPDATE POS_StaticBillInfoTotal SET FShopID = @FShopID, FShopDay = @FShopDay, FBegTime = @FBegTime, FEndTime = @FEndTime, FBillQty = @FBillQty,
                             FCancBillQty = @FCancBillQty, FPersonQty = @FPersonQty, FOrderAmt = @FOrderAmt, FServAmt = @FServAmt, FDiscAmt = @FDiscAmt, 
                             FDiscPerAmt = @FDiscPerAmt, FDiscCouponAmt = @FDiscCouponAmt, FSchemeDeductedAmt = @FSchemeDeductedAmt,
                             FBillAmt = @FBillAmt, FInvoicNum = @FInvoicNum, FInvoicAmt = @FInvoicAmt WHERE FID = @FID and FShopID = @FShopID;
                             ELSE
                             INSERT INTO POS_StaticBillInfoTotal(FID, FShopID, FShopDay, FBegTime, FEndTime, FBillQty, FCancBillQty, FPersonQty, FOrderAmt, FServAmt, FDiscAmt, 
                             FDiscPerAmt, FDiscCouponAmt, FSchemeDeductedAmt, FBillAmt, FInvoicNum, FInvoicAmt, FIsUpdate)
                             VALUES(@FID, @FShopID, @FShopDay, @FBegTime, @FEndTime, @FBillQty, @FCancBillQty, @FPersonQty, @FOrderAmt, @FServAmt, @FDiscAmt, 
                             @FDiscPerAmt, @FDiscCouponAmt, @FSchemeDeductedAmt, @FBillAmt, @FInvoicNum, @FInvoicAmt, 1);";
                // Zero affected rows is reported as a failure naming the shop day and shop.
                if (DBUtils.Execute(ctx, sql, lstParams) <= 0)
                {
                    throw new Exception(string.Format("插入表（POS_StaticBillInfoTotal）失败！FShopDay = {0}, FShopID = {1}", FShopDay, FShopID));
                }
            });
            // Payment totals per settlement type, upserted on the same FID and shop key.
            filter["BillBalance"].HandleToken(BillBalance =>
            {
                long FID = BillBalance.GetValue<long>("FID");
                int FShopID = BillBalance.GetValue<int>("FShopID");
                string FShopDay = BillBalance.GetValue<string>("FShopDay");
                string FBlncType = BillBalance.GetValue<string>("FBlncType");
                string FBlncTypeName = BillBalance.GetValue<string>("FBlncTypeName");
                int FPayQty = BillBalance.GetValue<int>("FPayQty");
                decimal FGPayAmt = BillBalance.GetValue<decimal>("FGPayAmt");
                decimal FChgAmt = BillBalance.GetValue<decimal>("FChgAmt");
                decimal FAmt = BillBalance.GetValue<decimal>("FAmt");

                List<SqlParam> scParam = new List<SqlParam>()
                {
                    new SqlParam("@FID", KDDbType.Int64, FID),
                    new SqlParam("@FShopID", KDDbType.Int32, FShopID),
                    new SqlParam("@FShopDay", KDDbType.DateTime, FShopDay),
                    new SqlParam("@FBlncType", KDDbType.String, FBlncType),
                    new SqlParam("@FBlncTypeName", KDDbType.String, FBlncTypeName),
                    new SqlParam("@FPayQty", KDDbType.Int32, FPayQty),
                    new SqlParam("@FGPayAmt", KDDbType.Decimal, FGPayAmt),
                    new SqlParam("@FChgAmt", KDDbType.Decimal, FChgAmt),
                    new SqlParam("@FAmt", KDDbType.Decimal, FAmt)
                };
                List<SqlParam> lstParams = new List<SqlParam>();
                lstParams.AddRange(scParam);
                // Same upsert shape as the bill totals; the code and name of the settlement type
                // are stored as given.
                string sql = $@"/*dialect*/ 
                             IF EXISTS (SELECT 1 FROM POS_StaticBillBalanceTotal WHERE FID = @FID and FShopID = @FShopID)
                             UPDATE POS_StaticBillBalanceTotal SET FShopID = @FShopID, FShopDay = @FShopDay, FBlncType = @FBlncType, FBlncTypeName = @FBlncTypeName, FPayQty = @FPayQty,
                             FGPayAmt = @FGPayAmt, FChgAmt = @FChgAmt, FAmt = @FAmt WHERE FID = @FID and FShopID = @FShopID;
                             ELSE
                             INSERT INTO POS_StaticBillBalanceTotal(FID, FShopID, FShopDay, FBlncType, FBlncTypeName, FPayQty, FGPayAmt, FChgAmt, FAmt, FIsUpdate)
                             VALUES(@FID, @FShopID, @FShopDay, @FBlncType, @FBlncTypeName, @FPayQty, @FGPayAmt, @FChgAmt, @FAmt, 1);";
                if (DBUtils.Execute(ctx, sql, lstParams) <= 0)
                {
                    throw new Exception(string.Format("插入表（POS_StaticBillBalanceTotal）失败！FShopDay = {0}, FShopID = {1}", FShopDay, FShopID));
                }
            });
            // Department or kind totals, where FFlag is stored as received, with no meaning
            // applied here.
            filter["DeptKindQty"].HandleToken(DeptKind =>
            {
                long FID = DeptKind.GetValue<long>("FID");
                int FShopID = DeptKind.GetValue<int>("FShopID");
                string FShopDay = DeptKind.GetValue<string>("FShopDay");
                int FFlag = DeptKind.GetValue<int>("FFlag");
                string FNumberNo = DeptKind.GetValue<string>("FNumberNo");
                string FName = DeptKind.GetValue<string>("FName");
                decimal FOrderQty = DeptKind.GetValue<decimal>("FOrderQty");
                decimal FOrderAmt = DeptKind.GetValue<decimal>("FOrderAmt");
                decimal FCancelQty = DeptKind.GetValue<decimal>("FCancelQty");
                decimal FCancelAmt = DeptKind.GetValue<decimal>("FCancelAmt");
                decimal FFreeQty = DeptKind.GetValue<decimal>("FFreeQty");
                decimal FFreeAmt = DeptKind.GetValue<decimal>("FFreeAmt");
                decimal FSchemeAmt = DeptKind.GetValue<decimal>("FSchemeAmt");
                decimal FFoodDiscAmt = DeptKind.GetValue<decimal>("FFoodDiscAmt");
                decimal FDiscAfterAmt = DeptKind.GetValue<decimal>("FDiscAfterAmt");
                decimal FServAmt = DeptKind.GetValue<decimal>("FServAmt");
                decimal FQty = DeptKind.GetValue<decimal>("FQty");
                decimal FTotalAmt = DeptKind.GetValue<decimal>("FTotalAmt");

                List<SqlParam> scParam = new List<SqlParam>()
                {
                    new SqlParam("@FID", KDDbType.Int64, FID),
                    new SqlParam("@FShopID", KDDbType.Int32, FShopID),
                    new SqlParam("@FShopDay", KDDbType.DateTime, FShopDay),
                    new SqlParam("@FFlag", KDDbType.Int32, FFlag),
                    new SqlParam("@FNumberNo", KDDbType.String, FNumberNo),
                    new SqlParam("@FName", KDDbType.String, FName),
                    new SqlParam("@FOrderQty", KDDbType.Decimal, FOrderQty),
                    new SqlParam("@FOrderAmt", KDDbType.Decimal, FOrderAmt),
                    new SqlParam("@FCancelQty", KDDbType.Decimal, FCancelQty),
                    new SqlParam("@FCancelAmt", KDDbType.Decimal, FCancelAmt),
                    new SqlParam("@FFreeQty", KDDbType.Decimal, FFreeQty),
                    new SqlParam("@FFreeAmt", KDDbType.Decimal, FFreeAmt),
                    new SqlParam("@FSchemeAmt", KDDbType.Decimal, FSchemeAmt),
                    new SqlParam("@FFoodDiscAmt", KDDbType.Decimal, FFoodDiscAmt),
                    new SqlParam("@FDiscAfterAmt", KDDbType.Decimal, FDiscAfterAmt),
                    new SqlParam("@FServAmt", KDDbType.Decimal, FServAmt),
                    new SqlParam("@FQty", KDDbType.Decimal, FQty),
                    new SqlParam("@FTotalAmt", KDDbType.Decimal, FTotalAmt)
                };
                List<SqlParam> lstParams = new List<SqlParam>();
                lstParams.AddRange(scParam);
                // Same upsert shape; quantities are decimals, so fractional values pass through
                // unchanged.
                string sql = $@"/*dialect*/ 
                             IF EXISTS (SELECT 1 FROM POS_StaticDeptKindQtyTotal WHERE FID = @FID and FShopID = @FShopID)
                             UPDATE POS_StaticDeptKindQtyTotal SET FShopID = @FShopID, FShopDay = @FShopDay, FFlag = @FFlag, FNumberNo = @FNumberNo, FName = @FName,
                             FOrderQty = @FOrderQty, FOrderAmt = @FOrderAmt, FCancelQty = @FCancelQty, FCancelAmt = @FCancelAmt, FFreeQty = @FFreeQty, 
                             FFreeAmt = @FFreeAmt, FSchemeAmt = @FSchemeAmt, FFoodDiscAmt = @FFoodDiscAmt,
                             FDiscAfterAmt = @FDiscAfterAmt, FServAmt = @FServAmt, FQty = @FQty, FTotalAmt = @FTotalAmt WHERE FID = @FID and FShopID = @FShopID;
                             ELSE
                             INSERT INTO POS_StaticDeptKindQtyTotal(FID, FShopID, FShopDay, FFlag, FNumberNo, FName, FOrderQty, FOrderAmt, FCancelQty, FCancelAmt, 
                             FFreeQty, FFreeAmt, FSchemeAmt, FFoodDiscAmt, FDiscAfterAmt, FServAmt, FQty, FTotalAmt, FIsUpdate)
                             VALUES(@FID, @FShopID, @FShopDay, @FFlag, @FNumberNo, @FName, @FOrderQty, @FOrderAmt, @FCancelQty, @FCancelAmt, @FFreeQty, 
                             @FFreeAmt, @FSchemeAmt, @FFoodDiscAmt, @FDiscAfterAmt, @FServAmt, @FQty, @FTotalAmt, 1);";
                if (DBUtils.Execute(ctx, sql, lstParams) <= 0)
                {
                    throw new Exception(string.Format("插入表（POS_StaticDeptKindQtyTotal）失败！FShopDay = {0}, FShopID = {1}", FShopDay, FShopID));
                }
            });
            // Per-food production totals, keyed like the other groups by FID and shop, not by food
            // id.
            filter["ProduceQty"].HandleToken(Produce =>
            {
                long FID = Produce.GetValue<long>("FID");
                int FShopID = Produce.GetValue<int>("FShopID");
                string FShopDay = Produce.GetValue<string>("FShopDay");
                int FFoodID = Produce.GetValue<int>("FFoodID");
                string FFoodNo = Produce.GetValue<string>("FFoodNo");
                string FFoodName = Produce.GetValue<string>("FFoodName");
                decimal FOrderQty = Produce.GetValue<decimal>("FOrderQty");
                decimal FOrderAmt = Produce.GetValue<decimal>("FOrderAmt");
                decimal FCancelQty = Produce.GetValue<decimal>("FCancelQty");
                decimal FCancelAmt = Produce.GetValue<decimal>("FCancelAmt");
                decimal FFreeQty = Produce.GetValue<decimal>("FFreeQty");
                decimal FFreeAmt = Produce.GetValue<decimal>("FFreeAmt");
                decimal FSchemeAmt = Produce.GetValue<decimal>("FSchemeAmt");
                decimal FFoodDiscAmt = Produce.GetValue<decimal>("FFoodDiscAmt");
                decimal FDiscAfterAmt = Produce.GetValue<decimal>("FDiscAfterAmt");
                decimal FServAmt = Produce.GetValue<decimal>("FServAmt");
                decimal FQty = Produce.GetValue<decimal>("FQty");
                decimal FTotalAmt = Produce.GetValue<decimal>("FTotalAmt");

                List<SqlParam> scParam = new List<SqlParam>()
                {
                    new SqlParam("@FID", KDDbType.Int64, FID),
                    new SqlParam("@FShopID", KDDbType.Int32, FShopID),
                    new SqlParam("@FShopDay", KDDbType.DateTime, FShopDay),
                    new SqlParam("@FFoodID", KDDbType.Int32, FFoodID),
                    new SqlParam("@FFoodNo", KDDbType.String, FFoodNo),
                    new SqlParam("@FFoodName", KDDbType.String, FFoodName),
                    new SqlParam("@FOrderQty", KDDbType.Decimal, FOrderQty),
                    new SqlParam("@FOrderAmt", KDDbType.Decimal, FOrderAmt),
                    new SqlParam("@FCancelQty", KDDbType.Decimal, FCancelQty),
                    new SqlParam("@FCancelAmt", KDDbType.Decimal, FCancelAmt),
                    new SqlParam("@FFreeQty", KDDbType.Decimal, FFreeQty),
                    new SqlParam("@FFreeAmt", KDDbType.Decimal, FFreeAmt),
                    new SqlParam("@FSchemeAmt", KDDbType.Decimal, FSchemeAmt),
                    new SqlParam("@FFoodDiscAmt", KDDbType.Decimal, FFoodDiscAmt),
                    new SqlParam("@FDiscAfterAmt", KDDbType.Decimal, FDiscAfterAmt),
                    new SqlParam("@FServAmt", KDDbType.Decimal, FServAmt),
                    new SqlParam("@FQty", KDDbType.Decimal, FQty),
                    new SqlParam("@FTotalAmt", KDDbType.Decimal, FTotalAmt)
                };
                List<SqlParam> lstParams = new List<SqlParam>();
                lstParams.AddRange(scParam);
                // The food id, number and name are overwritten on update together with the
                // amounts.
                string sql = $@"/*dialect*/ 
                             IF EXISTS (SELECT 1 FROM POS_StaticProduceQtyTotal WHERE FID = @FID and FShopID = @FShopID)
                             UPDATE POS_StaticProduceQtyTotal SET FShopID = @FShopID, FShopDay = @FShopDay, FFoodID = @FFoodID, FFoodNo = @FFoodNo, FFoodName = @FFoodName,
                             FOrderQty = @FOrderQty, FOrderAmt = @FOrderAmt, FCancelQty = @FCancelQty, FCancelAmt = @FCancelAmt, FFreeQty = @FFreeQty, 
                             FFreeAmt = @FFreeAmt, FSchemeAmt = @FSchemeAmt, FFoodDiscAmt = @FFoodDiscAmt,
                             FDiscAfterAmt = @FDiscAfterAmt, FServAmt = @FServAmt, FQty = @FQty, FTotalAmt = @FTotalAmt WHERE FID = @FID and FShopID = @FShopID;
                             ELSE
                             INSERT INTO POS_StaticProduceQtyTotal(FID, FShopID, FShopDay, FFoodID, FFoodNo, FFoodName, FOrderQty, FOrderAmt, FCancelQty, FCancelAmt, 
                             FFreeQty, FFreeAmt, FSchemeAmt, FFoodDiscAmt, FDiscAfterAmt, FServAmt, FQty, FTotalAmt, FIsUpdate)
                             VALUES(@FID, @FShopID, @FShopDay, @FFoodID, @FFoodNo, @FFoodName, @FOrderQty, @FOrderAmt, @FCancelQty, @FCancelAmt, @FFreeQty, 
                             @FFreeAmt, @FSchemeAmt, @FFoodDiscAmt, @FDiscAfterAmt, @FServAmt, @FQty, @FTotalAmt, 1);";
                if (DBUtils.Execute(ctx, sql, lstParams) <= 0)
                {
                    throw new Exception(string.Format("插入表（POS_StaticProduceQtyTotal）失败！FShopDay = {0}, FShopID = {1}", FShopDay, FShopID));
                }
            });
            // Guest deposit totals per settlement type name.
            filter["GuestDeposit"].HandleToken(GuestDeposit =>
            {
                long FID = GuestDeposit.GetValue<long>("FID");
                int FShopID = GuestDeposit.GetValue<int>("FShopID");
                string FShopDay = GuestDeposit.GetValue<string>("FShopDay");
                string FBlncTypeName = GuestDeposit.GetValue<string>("FBlncTypeName");
                int FNum = GuestDeposit.GetValue<int>("FNum");
                decimal FPrePayAmt = GuestDeposit.GetValue<decimal>("FPrePayAmt");
                decimal FPresentAmt = GuestDeposit.GetValue<decimal>("FPresentAmt");

                List<SqlParam> scParam = new List<SqlParam>()
                {
                    new SqlParam("@FID", KDDbType.Int64, FID),
                    new SqlParam("@FShopID", KDDbType.Int32, FShopID),
                    new SqlParam("@FShopDay", KDDbType.DateTime, FShopDay),
                    new SqlParam("@FBlncTypeName", KDDbType.String, FBlncTypeName),
                    new SqlParam("@FNum", KDDbType.Int32, FNum),
                    new SqlParam("@FPrePayAmt", KDDbType.Decimal, FPrePayAmt),
                    new SqlParam("@FPresentAmt", KDDbType.Decimal, FPresentAmt)
                };
                List<SqlParam> lstParams = new List<SqlParam>();
                lstParams.AddRange(scParam);
                // Same upsert shape as the other four groups.
                string sql = $@"/*dialect*/ 
                             IF EXISTS (SELECT 1 FROM POS_StaticGuestDepositTotal WHERE FID = @FID and FShopID = @FShopID)
                             UPDATE POS_StaticGuestDepositTotal SET FShopID = @FShopID, FShopDay = @FShopDay, FBlncTypeName = @FBlncTypeName, FNum = @FNum,
                             FPrePayAmt = @FPrePayAmt, FPresentAmt = @FPresentAmt WHERE FID = @FID and FShopID = @FShopID;
                             ELSE
                             INSERT INTO POS_StaticGuestDepositTotal(FID, FShopID, FShopDay, FBlncTypeName, FNum, FPrePayAmt, FPresentAmt, FIsUpdate)
                             VALUES(@FID, @FShopID, @FShopDay, @FBlncTypeName, @FNum, @FPrePayAmt, @FPresentAmt, 1);";
                if (DBUtils.Execute(ctx, sql, lstParams) <= 0)
                {
                    throw new Exception(string.Format("插入表（POS_StaticGuestDepositTotal）失败！FShopDay = {0}, FShopID = {1}", FShopDay, FShopID));
                }
            });

            // A fixed marker, which Process adds to successIDs for each processed element.
            return new { isSyncSucceed = 1 };
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Returns every localized name of the flavor number in the shop, each wrapped in
        /// parentheses and concatenated; for example, names A and B give "(A)(B)". An empty result
        /// means the flavor does not exist for the user's locale.
        /// </summary>
        private string GetFeelNameByFeelNo(Context ctx, int shopId, string fnumber)
        {
            string feelname = "";
            // The shop id and locale id are formatted into the text; only the flavor number is a
            // parameter.
            string sql = string.Format(@"  Select b.FNAME FROM POS_Feels a LEFT JOIN POS_FEELS_L b on a.FID = b.FID WHERE a.FUSEORGID = {0} and a.FNUMBER = @fnumber and b.FLOCALEID = {1} ", shopId, ctx.UserLocale.LCID);
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql, new SqlParam("@fnumber", KDDbType.String, fnumber)))
            {
                while (reader.Read())
                {
                    feelname += "(" + reader["FNAME"].ToString() + ")";
                }
                reader.Close();
            }
            return feelname;
        }
        /// <summary>
        /// Returns the FUSERID of the last matching user row, or 0 when the number is unknown; the
        /// search is not scoped to a shop.
        /// </summary>
        private int GetCashEmpId(Context ctx, string fnumber)
        {
            int userid = 0;
            string sql = "SELECT FUSERID FROM T_SEC_user WHERE FNUMBER = @fnumber";
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql, new SqlParam("@fnumber", KDDbType.String, fnumber)))
            {
                while (reader.Read())
                {
                    userid = Convert.ToInt32(reader["FUSERID"]);
                }
                reader.Close();
            }
            return userid;
        }
        /// <summary>
        /// Returns the food id for the number in the shop, or 0 when none matches, which sends the
        /// line to the exception table.
        /// </summary>
        private int CheckFoodNo(Context ctx, int shopId, string foodno)
        {
            string sql = string.Format("SELECT FOODID FROM POS_FOODDEF WHERE FUSEORGID = @shopId and FNUMBER = @foodno ");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@shopId",DbType.Int32, shopId),
                new SqlParam("@foodno",DbType.String, foodno)
            };

            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, lstSqlParam.ToArray());
        }
        /// <summary>
        /// Returns the settlement type FID for the code, or 0 when none matches; the lookup is not
        /// scoped to a shop.
        /// </summary>
        private int CheckBlncType(Context ctx, string blncType)
        {
            string sql = string.Format("SELECT FID FROM T_BD_SETTLETYPE WHERE FNUMBER = @blnctype ");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@blnctype",DbType.String,blncType)
            };

            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, lstSqlParam.ToArray());
        }
        /// <summary>
        /// Returns the assistant-data entry id for the source number under one fixed group id, or
        /// an empty string when none matches.
        /// </summary>
        string GetBillSource(Context ctx, string billSrouceNo)
        {
            string sql = string.Format("SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FNUMBER = @fnumber AND fid = '5b4fffeb224e45'");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@fnumber",DbType.String, billSrouceNo)
            };

            return DBUtils.ExecuteScalar<string>(ctx, sql, "", lstSqlParam.ToArray());
        }

        /// <summary>
        /// Returns the first bill type FID whose FID equals FMasterId and whose status columns are
        /// 'C' and 'A', or 0 when none matches.
        /// </summary>
        int GetBillTypeID(Context ctx, string billTypeNo)
        {
            string sql = string.Format("SELECT TOP 1 FID FROM T_TALNOVEL_POSBillType WHERE FID = FMasterId AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FNUMBER = @fnumber");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@fnumber",DbType.String, billTypeNo)
            };

            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, lstSqlParam.ToArray());
        }
        #endregion

        #region delete
        /// <summary>
        /// Deletes the POS_BILLFOOD rows whose FID belongs to the POS_BILLInfo row with this
        /// OutBillNo and shop.
        /// </summary>
        public void DeleteBillFood(Context ctx, string outBillNo, int fshopID)
        {
            string sql = string.Format("DELETE b FROM POS_BILLFOOD b WHERE EXISTS (SELECT 1 FROM POS_BILLInfo a WHERE a.FID = b.fid and OUTBILLNO = @p1 AND FSHOPID = @p2)");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@p1", DbType.String, outBillNo),
                new SqlParam("@p2", DbType.Int32, fshopID)
            };
            DBUtils.Execute(ctx, sql, lstSqlParam.ToArray());
        }
        /// <summary>
        /// Same as DeleteBillFood, but for POS_BillBalance rows.
        /// </summary>
        public void DeleteBillBalance(Context ctx, string outBillNo, int fshopID)
        {
            string sql = string.Format("DELETE b FROM POS_BillBalance b WHERE EXISTS (SELECT 1 FROM POS_BILLInfo a WHERE a.FID = b.fid and OUTBILLNO = @p1 AND FSHOPID = @p2)");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@p1", DbType.String, outBillNo),
                new SqlParam("@p2", DbType.Int32, fshopID)
            };
            DBUtils.Execute(ctx, sql, lstSqlParam.ToArray());
        }
        #endregion


        /// <summary>
        /// 检查账单数组是否为相同门店Id 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        private bool PostDataIsSingleShop(Context ctx, ContactInfo contact, out int shopId)
        {
            // The first bill decides the key: ShopId, or ShopNo when ShopId is blank or "0". Every
            // later bill is compared on that same key as text.
            int index = 0;
            string shop = string.Empty;
            string key = "ShopId";
            bool result = true;
            shopId = 0;
            // Reads only headers and writes nothing, so a mixed-shop request is rejected before
            // any bill is claimed or stored.
            contact.PostData.HandleToken((filter) =>
            {
                filter["BillHeader"].HandleToken((billheader) =>
                {
                    if (index == 0)
                    {
                        shop = billheader.GetValue<string>(key);
                        if (string.IsNullOrWhiteSpace(shop) || shop == "0")  //当ShopId不存在时读取 ShopNo 对应数据
                        {
                            // ShopNo then stays the key for all later bills, and their ShopId
                            // values are ignored.
                            key = "ShopNo";
                            shop = billheader.GetValue<string>(key);
                        }
                    }
                    else
                    if (string.IsNullOrWhiteSpace(shop) || shop != billheader.GetValue<string>(key))
                    {
                        // A mismatch makes the result false but the loop continues; for example,
                        // ShopIds "5", "5", "6" give false.
                        result = false;
                    }
                    // index counts header tokens across all bills, so only the very first header
                    // serves as the reference.
                    index++;
                });
            });

            // A ShopId is converted directly and not checked against the database; a ShopNo is
            // resolved through CheckShop.
            if (key == "ShopId")
            {
                // Throws FormatException when ShopId is not integer text; Process reports that
                // through its generic error branch.
                shopId = Convert.ToInt32(shop);
            }
            else
            if (!string.IsNullOrWhiteSpace(shop))
            {
                shopId = CheckShop(ctx, shop);
            }
            // Throws even when the bills disagree, so an unresolvable first shop is reported as a
            // missing shop rather than as a mixed-shop request.
            if (shopId == 0)
            {
                throw new Exception("门店不存在!");
            }
            return result;
        }

        /// <summary>
        /// 根据外部账单编码判断是否存在
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="outBillNo">外部账单编码</param>
        /// <param name="fshopID">门店ID</param>
        /// <returns></returns>
        private bool PosBillInfoExistsOutBillNo(Context ctx, string outBillNo, int fshopID)
        {
            // Counts bills with this OutBillNo in the shop; any count above 0 means the bill is
            // already stored.
            string sql = string.Format("SELECT COUNT(1) AS CNT FROM POS_BILLINFO WHERE OUTBILLNO = @p1 AND FSHOPID = @p2");
            List<SqlParam> lstSqlParam = new List<SqlParam>()
            {
                new SqlParam("@p1", DbType.String, outBillNo),
                new SqlParam("@p2", DbType.Int32, fshopID)
            };
            int cnt = DBUtils.ExecuteScalar<int>(ctx, sql, 0, lstSqlParam.ToArray());
            return cnt > 0;
        }
        #region 缓存

        /// <summary>
        /// Static, so claims are shared by all instances and requests in this process. It holds
        /// only the keys of bills currently being inserted.
        /// </summary>
        private static HashSet<string> outBillNoDic = new HashSet<string>();
        private static object dicObj = new object();
        /// <summary>
        /// Claims the key and returns false when it was free; returns true when another upload
        /// holds it. A blank key also returns true.
        /// </summary>
        private bool ExistsCahce(string outBillNo, int fshopID)
        {
            outBillNo = GetCacheKey(outBillNo, fshopID);
            if (!string.IsNullOrWhiteSpace(outBillNo) && !outBillNoDic.Contains(outBillNo))
            {
                lock (dicObj)
                {
                    // The check is repeated under the lock, so two callers that both passed the
                    // first check cannot both claim the key.
                    if (!string.IsNullOrWhiteSpace(outBillNo) && !outBillNoDic.Contains(outBillNo))
                    {
                        // Adding the key is the claim itself; the caller must release it through
                        // RemoveCache unless it found the key already held.
                        outBillNoDic.Add(outBillNo);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Removes the claim; a key that is not present is ignored.
        /// </summary>
        private void RemoveCache(string outBillNo, int fshopID)
        {
            outBillNo = GetCacheKey(outBillNo, fshopID);
            if (!string.IsNullOrWhiteSpace(outBillNo) && outBillNoDic.Contains(outBillNo))
            {
                lock (dicObj)
                {
                    // Re-checked under the lock, mirroring ExistsCahce.
                    if (!string.IsNullOrWhiteSpace(outBillNo) && outBillNoDic.Contains(outBillNo))
                    {
                        outBillNoDic.Remove(outBillNo);
                    }
                }
            }
        }
        /// <summary>
        /// The key is the bill number with the shop id appended; for example, bill A100 in shop 5
        /// gives A1005.
        /// </summary>
        private string GetCacheKey(string outBillNo, int fshopID)
        {
            outBillNo = outBillNo + fshopID.ToString();
            return outBillNo;
        }
        #endregion
        /// <summary>
        /// Builds the SQL for one food line and adds it, followed by the flavor statements from
        /// HandlerFeelNumber, to lstSql; the caller executes the batch. A FoodType 3 line becomes
        /// the main food, whose number, id and order id are referenced by later package items (type
        /// 31).
        /// </summary>
        private void HandlerFoodBody(Context ctx, int shopId, string timeOrder, int FoodType, List<SqlParam> lstSqlParam, JToken foodBody,ref string baseFoodNo,ref int baseFoodId, ref long MainOrderID, ref StringBuilder errMessage, ref List<SqlObject> lstSql)
        {
            // A positive OrderId from the request is kept. The order id also serves as FENTRYID
            // and links the flavor rows and the FEEL update.
            long orderId = foodBody.GetValue<long>("OrderId");
            if (orderId <= 0)
            {
                orderId = service.GetSequenceInt64(ctx, "POS_billFood_OrderId", 1).First();
                // A generated order id is the six yyMMdd digits of the current time followed by
                // the sequence digits; for example, sequence 55 gives those six digits then 55.
                orderId = Convert.ToInt64(DateTime.Now.ToString("yyMMdd") + orderId.ToString());
            }
            string FoodNo = foodBody.GetValue<string>("FoodNo");
            decimal price = foodBody.GetValue<decimal>("Price");
            // Quantities are read as integers and widened to decimal.
            decimal qty = foodBody.GetValue<int>("Qty");
            decimal amt = foodBody.GetValue<decimal>("Amount");
            // A zero amount is derived as price times quantity; for example, price 12.5 and Qty 2
            // give 25.
            amt = amt == 0 ? price * qty : amt;
            decimal totalamt = foodBody.GetValue<decimal>("TotalAmount");
            // IncomeAmt falls back to TotalAmount when it is missing or empty.
            decimal incomeAmt = string.IsNullOrEmpty(foodBody.GetValue<string>("IncomeAmt")) ? totalamt : foodBody.GetValue<decimal>("IncomeAmt");
            decimal cancelqty = foodBody.GetValue<int>("CancelQty");
            decimal freeqty = foodBody.GetValue<int>("FreeQty");
            decimal discfoodamt = foodBody.GetValue<decimal>("DiscFoodAmt");
            decimal foodDiscAmt = foodBody.GetValue<decimal>("FoodDiscAmt");
            long freeCancelId = foodBody.GetValue<long>("FreeCancelId");
            int causeId = foodBody.GetValue<int>("CauseId");
            string feel = foodBody.GetValue<string>("Feel");
            // Only type 3 marks a row as main; package items and other lines keep IsMain 0.
            int isMain = 0;
            if (FoodType == 3)
            {
                isMain = 1;
            }
            StringBuilder sbSql = new StringBuilder();
            // Copies the shared bill parameters and adds this line's food number and flavor text.
            List<SqlParam> foodSqlParam = new List<SqlParam>(lstSqlParam)
            {
                new SqlParam("@FOODNO", KDDbType.String, FoodNo ?? ""),
                new SqlParam("@FEEL", KDDbType.String, feel ?? "")
            };
            // Stays 0 for package items without a main food and for unknown foods, which
            // HandlerFeelNumber treats as an unvalidated food.
            int foodid = 0;
            // A package item whose main food did not resolve, or that has no main food before it,
            // goes to POS_billFoodExc without its own number being looked up.
            if (FoodType == 31 && baseFoodId <= 0)
            {
                sbSql.AppendLine(" INSERT INTO POS_billFoodExc(BillID, FoodNo, Qty, Price, Amt,CancelQty, FreeQty, TotalAmt, IsMain, MainType, MainOrderID, FShopID, ORDERID, ORDEREMPID, FINCOMEAMT, FID, FENTRYID, FDiscFoodAmt, FFoodDiscAmt, FREECANCID, FMAINFOODID, CAUSEID, FEEL)");
                sbSql.AppendLine($" VALUES(@BILLID, @FOODNO, {qty}, {price}, {amt}, {cancelqty}, {freeqty}, {totalamt}, {isMain}, '{FoodType}', {MainOrderID}, {shopId}, {orderId}, @CASHEMPID, {incomeAmt} , @FID, {orderId}, {discfoodamt}, {foodDiscAmt}, {freeCancelId}, {baseFoodId}, {causeId}, @FEEL);");
            }
            else
            {
                 // A number unknown in this shop adds a message and writes the line to
                 // POS_billFoodExc; foodid stays 0.
                 foodid = CheckFoodNo(ctx, shopId, FoodNo);
                if (foodid <= 0)
                {
                    errMessage.Append($"食品编码【{FoodNo}】不存在!");
                    #region 加入异常处理
                    sbSql.AppendLine(" INSERT INTO POS_billFoodExc(BillID, FoodNo, Qty, Price, Amt,CancelQty, FreeQty, TotalAmt, IsMain, MainType, MainOrderID, FShopID, ORDERID, ORDEREMPID, FINCOMEAMT, FID, FENTRYID, FDiscFoodAmt, FFoodDiscAmt, FREECANCID, FMAINFOODID, CAUSEID, FEEL)");
                    sbSql.AppendLine($" VALUES(@BILLID, @FOODNO, {qty}, {price}, {amt}, {cancelqty}, {freeqty}, {totalamt}, {isMain}, '{FoodType}', {MainOrderID}, {shopId}, {orderId}, @CASHEMPID, {incomeAmt} , @FID, {orderId}, {discfoodamt}, {foodDiscAmt}, {freeCancelId}, {baseFoodId}, {causeId}, @FEEL);");
                    #endregion
                }
                else
                {
                    //main food insert
                    sbSql.AppendLine(" INSERT INTO POS_billFood (BillID, FoodID, FoodNo, FoodName, KINDNO, KINDID, FFoodDeptID, Qty, Prise, Amt,CancelQty, FreeQty, TotalAmt, IsMain, MainType, MainOrderID, FShopID, ORDERID, ORDEREMPID, FINCOMEAMT, FID, FENTRYID, ISSEND, ISDISC, FDiscFoodAmt, FFoodDiscAmt, FREECANCID, FMAINFOODID, CAUSEID, FEEL)");
                    // The food name, kind number, kind id and department come from the food
                    // definition and kind tables. Numeric values are formatted into the SQL text.
                    sbSql.AppendLine($" SELECT @BILLID, a.FOODID, a.FNUMBER, al.FNAME, fk.FNUMBER, fk.FID, fk.DEPTID, {qty}, {price}, {amt}, {cancelqty}, {freeqty}, {totalamt}, {isMain}, '{FoodType}', {MainOrderID}, {shopId}, {orderId}, @CASHEMPID, {incomeAmt} , @FID, {orderId}, 1, 0, {discfoodamt}, {foodDiscAmt}, {freeCancelId}, {baseFoodId}, {causeId}, @FEEL");
                    sbSql.AppendLine(" FROM POS_FOODDEF a ");
                    sbSql.AppendLine(" LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID ");
                    sbSql.AppendLine(" LEFT JOIN POS_FOODKIND fk ON a.KINDNO=fk.FID ");
                    sbSql.AppendLine($" WHERE a.FOODID = {foodid} ; ");
                }
            }
            // The food statement is queued before the flavor statements, so the FEEL update in
            // HandlerFeelNumber finds the row inserted here.
            lstSql.Add(new SqlObject(sbSql.ToString(), foodSqlParam));
            sbSql.Clear();
            // Runs for every line, valid or not, using the same order id.
            HandlerFeelNumber(ctx, shopId, foodid, FoodNo, orderId, timeOrder, foodBody, ref errMessage, ref lstSql);

            // The main food values are updated only after this line's SQL is built, so a main line
            // itself links to the previous main food's order id and id.
            if (isMain == 1)
            {
                baseFoodNo = FoodNo;
                baseFoodId = foodid;
                MainOrderID = orderId;
            }
        }
        /// <summary>
        /// Sorts the line's FeelNOs and RequireNOs into valid, unknown and unvalidated groups, and
        /// appends one batch of SQL to lstSql. That batch holds exception rows when the food is
        /// unknown, POS_BillFoodFeel rows plus a FEEL update for known flavors, and exception rows
        /// with error messages for unknown ones.
        /// </summary>
        private void HandlerFeelNumber(Context ctx, int shopId, int foodId, string foodNo, long orderId, string timeOrder, JToken foodBody, ref StringBuilder errMessage, ref List<SqlObject> lstSql)
        {
            string feelNumberIds = string.Empty;
            string feelNumberRequireIds = string.Empty;
            string validedFeelNos = string.Empty;
            string invalidedFeelNos = string.Empty;
            string invalidedRequireNos = string.Empty;
            string feelNames = string.Empty;
            // Flavors are checked against POS_Feels only when the food resolved; otherwise they
            // are recorded without lookup.
            bool isValidFoodId = foodId > 0;
            List<string> validFeelNoList = new List<string>();
            //普通口味信息
            if (foodBody.GetValue<JArray>("FeelNOs") != null)
            {
                foreach (var feelNo in foodBody.GetValue<JArray>("FeelNOs"))
                {
                    // A number counts as valid when ClassifyFeelByType lengthened validedFeelNos.
                    // For example, FeelNOs ["01","02"] with only 01 known give the list ["01"] and
                    // the invalid text "02,".
                    int validedLength = validedFeelNos.Length;
                    ClassifyFeelByType(ctx, shopId, ref feelNumberIds, ref validedFeelNos, ref invalidedFeelNos, ref feelNames, isValidFoodId, feelNo.ToString());
                    if (validedFeelNos.Length > validedLength)
                        validFeelNoList.Add(feelNo.ToString());
                }
            }
            //口味要求
            if (foodBody.GetValue<JArray>("RequireNOs") != null)
            {
                foreach (var requireNOs in foodBody.GetValue<JArray>("RequireNOs"))
                {
                    int validedLength = validedFeelNos.Length;
                    // Requirements share validedFeelNos and feelNames with ordinary flavors, so
                    // known requirements are inserted into POS_BillFoodFeel together with them.
                    ClassifyFeelByType(ctx, shopId, ref feelNumberRequireIds, ref validedFeelNos, ref invalidedRequireNos, ref feelNames, isValidFoodId, requireNOs.ToString());
                    if (validedFeelNos.Length > validedLength)
                        validFeelNoList.Add(requireNOs.ToString());
                }
            }

            //Feel操作
            {
                string number = string.Empty;
                var sbNonvalidSql = new StringBuilder();
                var lstNonvalidParam = new List<SqlParam>();
                // Food number and order time are parameters shared by every statement in this
                // batch.
                lstNonvalidParam.Add(new SqlParam("@FFOODNO", KDDbType.String, foodNo ?? ""));
                lstNonvalidParam.Add(new SqlParam("@FORDERTIME", KDDbType.String, timeOrder ?? ""));
                if (feelNumberIds != string.Empty)
                {
                    // Collected only when the food id is 0. The numbers are stored without the
                    // trailing comma, with FFoodId 0 and FType 1; requirements below use FType 2.
                    number = feelNumberIds.TrimEnd(',');
                    sbNonvalidSql.AppendLine("INSERT INTO POS_BillFoodFeelExc");
                    sbNonvalidSql.AppendLine("(FOrderID,FOrderTime,FShopID,FFoodId,FFoodNo,FFeelNumbers,FType)");
                    sbNonvalidSql.AppendLine($"VALUES({orderId},@FORDERTIME,{shopId}, 0,@FFOODNO,@FEELNUMBERS1,1);");
                    lstNonvalidParam.Add(new SqlParam("@FEELNUMBERS1", KDDbType.String, number));
                }
                if (feelNumberRequireIds != string.Empty)
                {
                    number = feelNumberRequireIds.TrimEnd(',');
                    sbNonvalidSql.AppendLine("INSERT INTO POS_BillFoodFeelExc");
                    sbNonvalidSql.AppendLine("(FOrderID,FOrderTime,FShopID,FFoodId,FFoodNo,FFeelNumbers,FType)");
                    sbNonvalidSql.AppendLine($"VALUES({orderId},@FORDERTIME,{shopId}, 0,@FFOODNO,@FEELNUMBERS2,2);");
                    lstNonvalidParam.Add(new SqlParam("@FEELNUMBERS2", KDDbType.String, number));
                }
                if (validedFeelNos != string.Empty)
                {
                    // Each valid number gets its own parameter (@FEELNO0, @FEELNO1 and so on) for
                    // the IN list. The shop and locale are formatted into the text.
                    List<string> feelNoParamNames = new List<string>();
                    for (int i = 0; i < validFeelNoList.Count; i++)
                    {
                        feelNoParamNames.Add($"@FEELNO{i}");
                        lstNonvalidParam.Add(new SqlParam($"@FEELNO{i}", KDDbType.String, validFeelNoList[i]));
                    }
                    sbNonvalidSql.AppendLine($"INSERT INTO POS_BillFoodFeel");
                    sbNonvalidSql.AppendLine($"(OrderID ,FeelID ,OrderTime ,Qty ,Amt ,CalcType ,HasSubFeel ,FeelName ,MutexGroup ,FeelProp ,PropType ,Scale ,MainFeelID ,FShopID ,FSwitchFlag)");
                    // Copies calculation amount, type, mutex group, property and scale from the
                    // flavor definition, with Qty 0 and an empty main flavor id.
                    sbNonvalidSql.AppendLine($"SELECT {orderId} ,f.FID , @FORDERTIME ,0 ,f.CalcAmt ,f.CalcType ,0 ,fl.FNAME ,f.MutexGroup ,f.FeelProp ,0 ,f.Scale ,'' , {shopId} ,0");
                    sbNonvalidSql.AppendLine($"FROM POS_Feels f");
                    sbNonvalidSql.AppendLine($"INNER JOIN pos_feels_l fl ON f.fid = fl.fid AND fl.FLOCALEID = '{ctx.UserLocale.LCID}'");
                    sbNonvalidSql.AppendLine($"WHERE f.FNUMBER in ({string.Join(",", feelNoParamNames)}) AND f.FUSEORGID = '{shopId}';");
                    // Replaces the line's FEEL with the concatenated names, for example "(A)(B)".
                    // The row is matched by FEntryID, which HandlerFoodBody set to the order id.
                    sbNonvalidSql.AppendLine($"UPDATE POS_billFood SET FEEL = @FEELNAMES WHERE FEntryID = {orderId};");
                    lstNonvalidParam.Add(new SqlParam("@FEELNAMES", KDDbType.String, feelNames));
                }
                // Unknown flavors of a known food add a message for the upload error table and an
                // exception row with the real food id.
                if (invalidedFeelNos != string.Empty)
                {
                    number = invalidedFeelNos.TrimEnd(',');
                    errMessage.Append($"食品【{foodNo}】的口味【{number}】不存在！");
                    sbNonvalidSql.AppendLine("INSERT INTO POS_BillFoodFeelExc");
                    sbNonvalidSql.AppendLine("(FOrderID,FOrderTime,FShopID,FFoodId,FFoodNo,FFeelNumbers,FType)");
                    sbNonvalidSql.AppendLine($"VALUES({orderId},@FORDERTIME,{shopId}, {foodId},@FFOODNO,@FEELNUMBERS3,1);");
                    lstNonvalidParam.Add(new SqlParam("@FEELNUMBERS3", KDDbType.String, number));
                }
                // Same for requirements, stored with FType 2.
                if (invalidedRequireNos != string.Empty)
                {
                    number = invalidedRequireNos.TrimEnd(',');
                    errMessage.Append($"食品【{foodNo}】的要求【{number}】不存在！");
                    sbNonvalidSql.AppendLine("INSERT INTO POS_BillFoodFeelExc");
                    sbNonvalidSql.AppendLine("(FOrderID,FOrderTime,FShopID,FFoodId,FFoodNo,FFeelNumbers,FType)");
                    sbNonvalidSql.AppendLine($"VALUES({orderId},@FORDERTIME,{shopId}, {foodId},@FFOODNO,@FEELNUMBERS4,2);");
                    lstNonvalidParam.Add(new SqlParam("@FEELNUMBERS4", KDDbType.String, number));
                }

                // Nothing is added when the line has no flavors or requirements.
                if (sbNonvalidSql.Length > 0)
                {
                    lstSql.Add(new SqlObject(sbNonvalidSql.ToString(), lstNonvalidParam));
                }
            }
        }
        /// <summary>
        /// Appends the number to one of three comma-separated texts: unvalidated when the food is
        /// unknown, valid (quoted, with its names) when GetFeelNameByFeelNo finds it, otherwise
        /// invalid.
        /// </summary>
        private void ClassifyFeelByType(Context ctx, int shopId, ref string nonvalidedFeelNos, ref string validedFeelNos, ref string invalidedFeelNos, ref string feelNames, bool isValidFoodId, string no)
        {
            if (isValidFoodId)
            {
                string feelname = GetFeelNameByFeelNo(ctx, shopId, no);
                if (feelname != "")
                {
                    // The quoted form such as '01', only marks the text as non-empty and longer.
                    // The SQL uses the separate parameter list instead.
                    validedFeelNos += $"'{no}',";
                    feelNames += feelname;
                }
                else
                {
                    // Unquoted, so after trimming the trailing comma it reads as a plain list such
                    // as 02,03 in the error message.
                    invalidedFeelNos += $"{no},";
                }
            }
            else
            {
                nonvalidedFeelNos += $"{no},";
            }
        }
    }
}
