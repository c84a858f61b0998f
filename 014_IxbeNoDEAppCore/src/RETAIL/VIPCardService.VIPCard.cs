/*
 * Charges a member card for a POS bill through a remote card-account service, awards points on
 * card and cash payments, and appends before/after account figures to the caller's result array.
 * For each card token, it resolves the card id and store discount settings from the database, then
 * picks a callback endpoint from the card number prefix. It orders the receipt lines so card
 * payments come last and posts one or two account transactions per line. It then notifies the
 * callback endpoint and re-reads the card values to build the returned record. Variables declared
 * before the callback are shared by every card token the callback receives.
 */
using System;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.App.Core.RETAIL;
using Kingdee.BOS.Core;
using IxbeNo.SCM.Common.BusinessEntity;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.App;
using IxbeNo.DE.App.Core.Entry;
using System.Text;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using System.Net.Security;
using IxbeNo.DE.Common;
using IxbeNo.DE.LanviTro;
using IxbeNo.DE.Contracts;


namespace IxbeNo.DE.App.Core.RETAIL
{
    internal static partial class VIPCardService
    {

        /// <summary>
        /// 餐饮会员卡账扣账，并按折算比例赠送积分。
        /// </summary>
        /// <param name="UpdatePosPayInfo">POS支付信息</param>
        /// <param name="ctx">上下文对象</param>
        /// <param name="posFlowId">交易流水号</param>
        /// <param name="datas">返回的交易数据</param>
        public static void VIPCard(Newtonsoft.Json.Linq.JArray UpdatePosPayInfo, Kingdee.BOS.Context ctx, string posFlowId, ref Newtonsoft.Json.Linq.JArray datas)
        {
            // resultDatas is the same array object as the caller's datas, so each record added at
            // the end of the callback is visible to the caller.
            JArray resultDatas = datas;
            long orgId = ctx.CurrentOrganizationInfo.ID;
            string posBillNo = posFlowId;
            // These variables live outside the callback, so they keep their values from one card
            // token to the next; if the discount query finds no row, rate and BranchNumber keep
            // whatever the previous card set, or 0 and null for the first card.
            long rate = 0;
            string BranchNumber = null;
            long FID = 0;
            decimal amt = 0;
            decimal gamt;
            decimal ggamt;
            string AccountIdD = null;
            string FOptionD = null;
            string FOperTypeD = null;
            string noteD = null;
            string AccountId, FOption, FOperType, note;
            string AccountIdR, FOptionR, FOperTypeR, noteR;

            // The callback receives one card token from the POS payload and does all of the work
            // for that card.
            UpdatePosPayInfo.HandleToken(card =>
            {
                string guestCardNo = card.GetValue<string>("FGuestCardID");

                // FNUMBER is the card number typed at the POS; the query maps it to the internal
                // FCardID that FCORED and FCOREQ take.
                string cardid = "select FCardID  from CMK_T_VIP_CARD  where FNUMBER = @FNUMBER";

                var ccard = DBUtils.ExecuteDynamicObject(ctx, cardid, null, null, CommandType.Text, new SqlParam("@FNUMBER", KDDbType.String, guestCardNo));
                // An unknown card number stops everything before any remote call is made.
                if (ccard == null || ccard.Count == 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
                }
                cardid = Convert.ToString(ccard.First()["FCardID"]);
                // RE and DE are read before any transaction is posted, so they become the "before"
                // values in the returned record; the same two calls are repeated after posting to
                // get the "after" values.
                long RE = FCORED(ctx, cardid);
                long DE = FCOREQ(ctx, cardid);



                // Joins the card's level to the catering settings for the current organization.
                // When several rows match, only the first row's rate, branch number and FID are
                // used.
                var dataset = DBUtils.ExecuteDynamicObject(ctx, string.Format(@"/*dialect*/select t2.FCYFDISCOUNTRATE as FDiscountRate,t3.FNUMBER as FNumber,t3.FID AS FID
                    from CMK_T_VIP_CardLevel t1
                    inner join ora_t_Cust_FCatering t2 on t1.FCardLevelID = t2.FCardLevelID
                    inner join CMK_LS_Branch t3 on t2.FCANYISTORE = t3.FID
                    inner join CMK_LS_Branch_L t4 on t3.FID = t4.FID and t4.FLocaleID = 2052
                    inner join CMK_T_VIP_CardLevel_L t5 on t1.FCardLevelID = t5.FCardLevelID and t5.FLocaleID = 2052
                    inner join CMK_T_VIP_CARD t6 on t6.FCARDLEVELID = t1.FCardLevelID 
                    where t6.FNUMBER = @FNUMBER AND t2.FCANYIORGID = {0}", orgId), null, null, CommandType.Text, new SqlParam("@FNUMBER", KDDbType.String, guestCardNo));

                if (dataset != null && dataset.Count > 0)
                {
                    // Convert.ToInt64 on a decimal rounds to the nearest whole number, with ties
                    // going to the even value, so a stored rate of 2.5 becomes 2 and 3.5 becomes
                    // 4.
                    rate = Convert.ToInt64(dataset.First()["FDiscountRate"]);
                    BranchNumber = Convert.ToString(dataset.First()["FNumber"]);
                    FID = Convert.ToInt64(dataset.First()["FID"]);
                }

                string path = "";
                // Substring(0, 3) throws ArgumentOutOfRangeException for card numbers shorter than
                // three characters.
                string cardPrefix = guestCardNo.Substring(0, 3);

                // The three-character prefix selects which callback endpoint is notified after
                // posting; any prefix other than the two handled ones aborts the card before any
                // transaction is sent.
                if (cardPrefix == "001")
                {
                    path = "http://apps.brand-one.example/api/RestaurantCallback/synchronizationVIPCardConsumeData";
                }
                else if (cardPrefix == "002")
                {
                    path = "http://apps.brand-two.example/api/RestaurantCallback/synchronizationVIPCardConsumeData";
                }
                else
                {
                    throw new Exception("交易失败!");
                }

                //得到receipt单
                List<ReceiptEntry> receiptEntryList = new List<ReceiptEntry>();
                // Each receipt line is copied into a ReceiptEntry; a line with pay type 49 is
                // flagged as a card payment so it can be sorted.
                card["FReceiptItems"].HandleToken(receiptItem =>
                {
                    ReceiptEntry data = new ReceiptEntry();
                    data.FPayType = receiptItem.GetValue<int>("FPayType");
                    if (data.FPayType == 49)
                    {
                        data.IsCardPay = true;
                    }
                    data.FReceiptID = receiptItem.GetValue<int>("FReceiptID");
                    data.FAmt = receiptItem.GetValue<decimal>("FAmt");
                    data.FPrincipalAmt = receiptItem.GetValue<decimal>("FPrincipalAmt");
                    data.FPresentAmt = receiptItem.GetValue<decimal>("FPresentAmt");
                    data.FConsumeType = receiptItem.GetValue<string>("FConsumeType");
                    data.FConsumePercent = receiptItem.GetValue<string>("FConsumePercent");
                    data.FScore = receiptItem.GetValue<decimal>("FScore");

                    receiptEntryList.Add(data);
                });
                // OrderBy puts false before true and keeps the original order among equal keys, so
                // lines [49, 0, 55] are processed as [0, 55, 49].
                var sortReceipt = receiptEntryList.OrderBy(r => r.IsCardPay);

                


                // Transactions are posted line by line, and the first failure throws, so the lines
                // after it and the final callback are not processed.
                foreach (ReceiptEntry Receipt in sortReceipt)
                {
                    int FPayType = Receipt.FPayType;
                    // Only pay types 49 and 55 set the debit fields; the other listed types fall
                    // through with those fields unchanged from an earlier line or card.
                    switch (FPayType)
                    {
                        case 49:   // 会员卡支付
                            amt = Receipt.FAmt;
                            AccountIdD = "2";
                            FOptionD = "-1";
                            FOperTypeD = "03";
                            noteD = "餐饮储值消费";
                            break;

                        case 55:   //积分全额抵扣
                            amt = Receipt.FScore;
                            AccountIdD = "1";
                            FOptionD = "-1";
                            FOperTypeD = "09";
                            noteD = "餐饮积分消费";
                            break;

                        case 0:   //现金交易
                            break;

                        case 20:     //银行卡交易
                            break;

                        case 90:     //积分混合抵扣
                            break;

                        case 111:  //微信支付宝
                            break;
                    }
                    // For type 49 this repeats the value the switch set, and for cash it supplies
                    // the amount used for points. Only type 55 keeps FScore, so a line with FAmt
                    // 80 and FScore 500 sends 500 as a points debit.
                    if (FPayType != 55)
                    {
                        amt = Receipt.FAmt;
                    }

                    //判断是否是会员卡支付
                    if (FPayType == 49)  //会员卡支付
                    {
                        // Builds the debit request: account "2", option "-1" and operation "03",
                        // with the line amount as the value and the POS flow id as both bill
                        // number and transaction serial.
                        var jobject = new JObject();
                        var parameter = new JObject();
                        var jDatasD = new JArray { new JObject { { "AccountId", AccountIdD }, { "FOption", FOptionD }, { "FOperValue", Convert.ToString(amt) } } };
                        parameter.Add("BranchNumber", BranchNumber);
                        parameter.Add("CardNo", guestCardNo);
                        parameter.Add("BillNo", posBillNo);
                        // TicketNo is always the literal text "FCouponId", not a value read from
                        // the receipt.
                        parameter.Add("TicketNo", "FCouponId");
                        parameter.Add("FOperType", FOperTypeD);
                        parameter.Add("Note", noteD);
                        parameter.Add("dataAccts", jDatasD);

                        jobject.Add("strParams", parameter);
                        jobject.Add("TransSerial", posFlowId);
                        // The timestamp comes from the server's local clock in yyyyMMddHHmmss
                        // form, for example 20240105143000.
                        jobject.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
                        jobject.Add("dataCenterID", dataCenterID);
                        jobject.Add("userName", userName);
                        jobject.Add("passWord", passWord);
                        jobject.Add("userToken", "");
                        jobject.Add("isEncrypt", false);

                        // The request body is the text "Params=" followed by the serialized JSON
                        // object.
                        var parameterjson = "Params=" + jobject.ToString();
                        try
                        {
                            //调用者向HttpResponse发送请求实例
                            using (HttpWebResponse response = CreateHttpResponse(CardAcctTransActionURL, parameterjson, post, false))
                            //初始化流对响应的读取，
                            using (StreamReader sreader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                            {
                                // The response body is read so that the stream is consumed; its
                                // content is not inspected, so only an exception marks the call as
                                // failed.
                                var resContent = sreader.ReadToEnd();
                            }
                        }
                        catch (Exception)
                        {
                            // Any error from the request or the read, including a non-success HTTP
                            // status if CreateHttpResponse throws for one, is replaced by this
                            // generic message, and the original exception is discarded.
                            throw new Exception("账单扣款失败!");
                        }

                    }


                   //判断是否赠送积分
                    if (FPayType == 49)
                    {
                        // Points are the amount divided by the card level's rate, rounded down:
                        // with amt 259.5 and rate 10, 25.95 becomes 25. A rate of 0 awards one
                        // point per unit of amount and avoids dividing by zero.
                        if (rate == 0)
                        {
                            gamt = amt;
                        }
                        else
                            gamt = Math.Floor(amt / rate);

                         

                        AccountId = "1";
                        FOption = "1";
                        FOperType = "09";
                        note = "餐饮消费赠送积分";

                        var jobject = new JObject();
                        var parameter = new JObject();
                        var jDatas = new JArray { new JObject { { "AccountId", AccountId }, { "FOption", FOption }, { "FOperValue", Convert.ToString(gamt) } } };
                        parameter.Add("BranchNumber", BranchNumber);
                        parameter.Add("CardNo", guestCardNo);
                        // The suffix gives the points award its own bill number and serial,
                        // separate from the debit that used the bare flow id.
                        parameter.Add("BillNo", posBillNo + "00009");
                        parameter.Add("TicketNo", "FCouponId");
                        parameter.Add("FOperType", FOperType);
                        parameter.Add("Note", note);
                        parameter.Add("dataAccts", jDatas);

                        jobject.Add("strParams", parameter);
                        jobject.Add("TransSerial", posFlowId + "00009");
                        jobject.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
                        jobject.Add("dataCenterID", dataCenterID);
                        jobject.Add("userName", userName);
                        jobject.Add("passWord", passWord);
                        jobject.Add("userToken", "");
                        jobject.Add("isEncrypt", false);

                        var parameterjson = "Params=" + jobject.ToString();
                        try
                        {
                            //调用者向HttpResponse发送请求实例
                            using (HttpWebResponse response = CreateHttpResponse(CardAcctTransActionURL, parameterjson, post, false))
                            //初始化流对响应的读取，
                            using (StreamReader sreader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                            {
                                var resContent = sreader.ReadToEnd();

                            }
                        }
                        catch (Exception)
                        {
                            throw new Exception("账单赠送积分失败!");
                        }

                    }

                    // Cash lines earn points by the same rule as card lines but are not debited,
                    // and their request uses the suffix "00008".
                    if (FPayType == 0)
                    {
                        if (rate == 0)
                        {
                            ggamt = amt;
                        }
                        else
                            ggamt = Math.Floor(amt / rate);
                            
                        AccountIdR = "1";
                        FOptionR = "1";
                        FOperTypeR = "09";
                        noteR = "餐饮消费赠送积分";

                        var jobject = new JObject();
                        var parameter = new JObject();
                        var jDatas = new JArray { new JObject { { "AccountId", AccountIdR }, { "FOption", FOptionR }, { "FOperValue", Convert.ToString(ggamt) } } };
                        parameter.Add("BranchNumber", BranchNumber);
                        parameter.Add("CardNo", guestCardNo);
                        // Because posBillNo is fixed for the whole call, two cash lines on one
                        // bill send the same bill number and serial.
                        parameter.Add("BillNo", posBillNo + "00008");
                        parameter.Add("TicketNo", "FCouponId");
                        parameter.Add("FOperType", FOperTypeR);
                        parameter.Add("Note", noteR);
                        parameter.Add("dataAccts", jDatas);

                        jobject.Add("strParams", parameter);
                        jobject.Add("TransSerial", posFlowId + "00008");
                        jobject.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
                        jobject.Add("dataCenterID", dataCenterID);
                        jobject.Add("userName", userName);
                        jobject.Add("passWord", passWord);
                        jobject.Add("userToken", "");
                        jobject.Add("isEncrypt", false);

                        var parameterjson = "Params=" + jobject.ToString();
                        try
                        {
                            //调用者向HttpResponse发送请求实例
                            using (HttpWebResponse response = CreateHttpResponse(CardAcctTransActionURL, parameterjson, post, false))
                            //初始化流对响应的读取，
                            using (StreamReader sreader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                            {

                                var resContent = sreader.ReadToEnd();

                            }
                        }
                        catch (Exception)
                        {
                            throw new Exception("账单赠送积分失败!");
                        }

                    }   
          

                    // A full points payment posts a single points debit and earns no points back.
                    if (FPayType == 55)
                    {

                        var jobject = new JObject();
                        var parameter = new JObject();
                        // AccountIdD, FOptionD, FOperTypeD and noteD were set by the case 55
                        // branch for this same line, so this request debits account "1" with
                        // operation "09".
                        var jDatasD = new JArray { new JObject { { "AccountId", AccountIdD }, { "FOption", FOptionD }, { "FOperValue", Convert.ToString(amt) } } };

                        parameter.Add("BranchNumber", BranchNumber);
                        parameter.Add("CardNo", guestCardNo);
                        parameter.Add("BillNo", posBillNo + "00005");
                        parameter.Add("TicketNo", "FCouponId");
                        parameter.Add("FOperType", FOperTypeD);
                        parameter.Add("Note", noteD);
                        parameter.Add("dataAccts", jDatasD);

                        jobject.Add("strParams", parameter);
                        jobject.Add("TransSerial", posFlowId + "00005");
                        jobject.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
                        jobject.Add("dataCenterID", dataCenterID);
                        jobject.Add("userName", userName);
                        jobject.Add("passWord", passWord);
                        jobject.Add("userToken", "");
                        jobject.Add("isEncrypt", false);

                        var parameterjson = "Params=" + jobject.ToString();
                        try
                        {
                            //调用者向HttpResponse发送请求实例
                            using (HttpWebResponse response = CreateHttpResponse(CardAcctTransActionURL, parameterjson, post, false))
                            //初始化流对响应的读取，
                            using (StreamReader sreader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                            {
                                var resContent = sreader.ReadToEnd();

                            }
                        }
                        catch (Exception)
                        {
                            throw new Exception("账单积分支付失败!");
                        }

                    }
                }



                // This call runs only after every receipt line has posted without an exception.
                // Unlike the card-account calls, it sends plain JSON with no "Params=" prefix and
                // passes true as the last argument.
                var obj = new JObject();
                obj.Add("cardno", guestCardNo);

                //调用者向HttpResponse发送请求实例
                HttpWebResponse providerResponse = CreateHttpResponse(path, obj.ToString(), post, true);
                //初始化流对响应的读取，
                StreamReader providerReader = new StreamReader(providerResponse.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                // The provider reply must be JSON; a body that is not JSON makes JObject.Parse
                // throw.
                var resData = JObject.Parse(providerReader.ReadToEnd());

                // Only a "code" value whose text is exactly "false" is treated as a rejection. The
                // transactions already posted for this card are not reversed here.
                if (resData["code"].ToString().Equals("false"))
                {
                    throw new Exception("交易失败!");
                }




                // These values are re-read after posting so that the record can show the change
                // made by this bill.
                var rre = FCORED(ctx, cardid);
                var dde = FCOREQ(ctx, cardid);

                // The record fills both total and principal fields with the same value and fixes
                // the present-balance fields at 0, before and after.
                var cardRecord = new JObject();
                cardRecord.Add("FOrgId", orgId);// 门店ID
                cardRecord.Add("FPOSFlowId", posFlowId);// 交易子流水号
                cardRecord.Add("FGuestCardId", cardid);// 会员卡id
                cardRecord.Add("FCardNumber", guestCardNo);//会员卡号
                cardRecord.Add("FDirectionId", 1);// 交易方向枚举
                cardRecord.Add("FLastCurrentBalance", RE);//交易前会员卡总金额
                cardRecord.Add("FLastPrincipalBalance", RE);//交易前本金余额
                cardRecord.Add("FLastPresentBalance", 0d);//交易前赠送金额金额
                cardRecord.Add("FLastAccumulativeTotalScore", DE);//交易前总积分
                cardRecord.Add("FLastUsableTotalScore", DE);//交易前可用积分
                cardRecord.Add("FCurrentBalance", rre);//交易成功后会员卡账户总金额  //传入rre
                cardRecord.Add("fprincipalbalance", rre); //交易成功后本金余额   //传入rre
                cardRecord.Add("fpresentbalance", 0d); //交易成功后赠送余额
                // The score field is the after value minus the before value: DE 100 and dde 125
                // give 25. A net decrease, such as from a points payment, gives a negative number.
                cardRecord.Add("fconsumescore", dde - DE);//本次消费积分
                cardRecord.Add("fusabletotalscore", dde);//交易成功后可用积分
                // One record is added per card token, appended to the array the caller passed by
                // reference.
                resultDatas.Add(cardRecord);

            });

        }
    }
}
