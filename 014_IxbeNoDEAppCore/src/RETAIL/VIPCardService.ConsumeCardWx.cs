/*
 * Handles a WeChat member card payment, or the reversal of one, for a catering bill: it posts card
 * account changes, notifies a partner service and records coupon use. ConsumeCardwx reads the
 * request through PostData.HandleToken and refuses a second concurrent call with the same flow id.
 * It then branches on FDirectionId, where 1 consumes and 2 reverses. For each receipt item it
 * looks up the card's branch settings and card id, posts deductions, reversals and gift points to
 * the card account service under serials derived from the flow id, calls the partner endpoint
 * chosen by the card number prefix, and adds a before and after snapshot to the returned array.
 * Coupon statements built by BuildCouponUsed then run in one transaction, and the flow id is
 * released in a finally block.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.LanviTro;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Wechat;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Transactions;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.Common;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;

namespace IxbeNo.DE.App.Core.RETAIL
{
    /// <summary>
    /// 餐饮会员卡服务
    /// </summary>
    static partial class VIPCardService
    {
       
        
        /// <summary>
        ///  微信会员卡消费及退款冲正
        /// </summary>
        internal static ResponseInfo ConsumeCardwx(Context ctx, ContactInfo contactInfo)
        {
            // Start time of the whole call; the log entry at the end of the method reports the
            // seconds elapsed since this point.
            DateTime fcreateTime = DateTime.Now;
            // opSourceType keeps this space unless the request carries a non-empty FOpSourceType,
            // in which case it takes that field's first character.
            char opSourceType = ' ';
            // Starts as a failure with an empty return value. Only the direction 1 and 2 branches
            // set Result to true, so any other FDirectionId returns false even though coupons may
            // still be processed.
            ResponseInfo res = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };
            // All the work runs inside this callback on the request's post data. If an exception
            // escapes HandleToken, res is returned to no one and the log line at the end is
            // skipped.
            contactInfo.PostData.HandleToken(filter =>
            {
                //协议参数
                var orgId = filter.GetValue<long>("FOrgId");//支付营业机构ID
                var shopDay = filter.GetValue<DateTime>("FShopDay");
                // Taken once per request; this is the operation time that BuildCouponUsed
                // receives.
                DateTime fOpTime = DateTime.Now;
                var posFlowId = filter.GetValue<string>("FPOSFlowId");//交易流水号
                var fbillid = filter.GetValue<string>("FPOSBillId");//餐厅存储单据id "131231231"
                // The flow id must be present before anything else, because it keys the duplicate
                // guard, every card account serial and the partner order number.
                if (string.IsNullOrEmpty(posFlowId)) throw new CustomerException(MessageHelper.ERROR_FLOWIDISNULL);
                var fbillno = filter.GetValue<string>("FPOSBillNo");//房吧存储单据编号 "123123213232"
                // fposbillamt, like fbillid and fbillno, is read here and used only as an argument
                // to BuildCouponUsed.
                decimal fposbillamt = filter.GetValue<decimal>("FPOSBillAmt");//交易金额
                if (!string.IsNullOrEmpty(filter.GetValue<string>("FOpSourceType")))//POS付款来源类型
                {
                    opSourceType = filter.GetValue<string>("FOpSourceType")[0];
                }
                // The card number drives every lookup: branch settings, card id, member open id
                // and, through its first three characters, the partner endpoint.
                var guestCardNo = filter.GetValue<string>("FGuestCardNo");//卡号
                WechatTemplateMessage wtm = new WechatTemplateMessage();
                // Add returns false when the flow id is already registered, so a second request
                // with the same id is refused while the first is still running. The finally block
                // at the end removes the id again.
                if (!CRMCommonService.ConsumeFlowId.Add(posFlowId)) throw new CustomerException(MessageHelper.ERROR_BILLPROCESSING); //重复提交
                try
                {
                    // These locals are captured by the per-receipt callbacks. With several receipt
                    // items, the values set for one item (rate, BranchNumber, cardid, amt and the
                    // account fields) are still in place when the next item starts.
                    List<long> couponIds = new List<long>();
                    // actions receives the coupon statements. actionsR is checked row for row
                    // inside the transaction at the end, before actions runs.
                    List<SqlObject> actions = new List<SqlObject>();
                    List<SqlObject> actionsR = new List<SqlObject>();
                    List<long> cardActionIds = new List<long>();
                    decimal amt = 0;
                    decimal mst = 0;
                    string AccountId = "";
                    string FOption = "";
                    string FOperType = "";
                    string note = "";

                    string AccountIdD = "";
                    string FOptionD = "";
                    string FOperTypeD = "";
                    string noteD = "";

                    string AccountIdR = "";
                    string FOptionR = "";
                    string FOperTypeR = "";
                    string noteR = "";

                    // gamt is the gift-point amount for pay type 49 and ggamt the one for pay type
                    // 111. RE and DE are read before an item's postings, and rre and dde after
                    // them.
                    decimal ggamt = 0;
                    decimal gamt = 0;
                    string cardid = "";
                    long FID = 0;
                    // rate is the card level's discount rate at this organization as a whole
                    // number. When it is 0 it is not used as a divisor, and gift points then equal
                    // the paid amount.
                    long rate = 0;
                    long RE = 0;
                    long DE = 0;
                    long rre = 0;
                    long dde = 0;
                    // BranchNumber stays empty when no branch row matches, and that empty value is
                    // still sent to the card account service.
                    string BranchNumber = "";



                    // datas collects one snapshot object per processed receipt item and becomes
                    // the ReturnValue in both directions.
                    JArray datas = new JArray();
                    // 1 consumes from the card and 2 reverses an earlier consume. Any other value
                    // skips both branches and goes straight to coupon handling.
                    int fdirectionId = filter.GetValue<int>("FDirectionId");//交易类型 1 储值 2 退储值
                    if (fdirectionId == 1)//储值
                    {
                      
                        // A consume is refused when a card action row already carries this flow id
                        // as its transaction serial. The stored-value deduction below posts under
                        // exactly this bare flow id.
                        string sql = @"/*dialect*/ select FTRANSSERIAL from CMK_VIP_T_CardAction where  FTRANSSERIAL= @FTransSerial;";
                        DynamicObjectCollection existingSerials = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@FTransSerial", KDDbType.String, posFlowId));
                        if (existingSerials.Count != 0)
                        {
                            throw new Exception("账单流水已存在!");
                        }
                        // This check and the one below compare configured fields with fixed
                        // values. They fail the bill before any receipt item is read or any
                        // posting is made.
                        if (dataCenterID != "<data-center-id>")
                        {
                            throw new Exception("账单交易失败：数据中心不一致!");
                        }
                        if (passWord != "<password>")
                        {
                            throw new Exception("账单交易失败：用户登录失败!");
                        }

                        // With no receipt items nothing is posted or synced, yet the branch still
                        // reports success with an empty array.
                        if (filter["FReceiptItems"] != null && filter["FReceiptItems"].Count() > 0)
                        {
                            filter["FReceiptItems"].HandleToken(receiptItem =>
                            {


                                 // Joins the card level to the catering settings, the branch and
                                 // the locale 2052 name rows to find the discount rate, branch
                                 // number and branch id configured for this card's level at orgId.
                                 // orgId is a long, so string.Format inserts a plain number. Only
                                 // the first row is used; with no rows the earlier values are
                                 // kept.
                                 DynamicObjectCollection branchRows = DBUtils.ExecuteDynamicObject(ctx, string.Format(@"/*dialect*/select t2.FCYFDISCOUNTRATE as FDiscountRate,t3.FNUMBER as FNumber,t3.FID as FID 
                    from CMK_T_VIP_CardLevel t1
                    inner join ora_t_Cust_FCatering t2 on t1.FCardLevelID = t2.FCardLevelID
                    inner join CMK_LS_Branch t3 on t2.FCANYISTORE = t3.FID
                    inner join CMK_LS_Branch_L t4 on t3.FID = t4.FID and t4.FLocaleID = 2052
                    inner join CMK_T_VIP_CardLevel_L t5 on t1.FCardLevelID = t5.FCardLevelID and t5.FLocaleID = 2052
                    inner join CMK_T_VIP_CARD t6 on t6.FCARDLEVELID = t1.FCardLevelID 
                    where t6.FNUMBER = @FNumber AND t2.FCANYIORGID = {0}", orgId), null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, guestCardNo));

                                if (branchRows != null && branchRows.Count > 0)
                                {
                                    // Convert.ToInt64 rounds a fractional rate to the nearest
                                    // whole number with ties to even, so a stored 2.5 becomes 2
                                    // and 3.5 becomes 4.
                                    rate = Convert.ToInt64(branchRows.First()["FDiscountRate"]);
                                    BranchNumber = Convert.ToString(branchRows.First()["FNumber"]);
                                    FID = Convert.ToInt64(branchRows.First()["FID"]);
                                }


                                // cardid first holds this query text and is then overwritten by
                                // the card id read back from it.
                                cardid = @"select FCardID  from CMK_T_VIP_CARD  where FNUMBER = @FNumber";
                                DynamicObjectCollection cardIdRows = DBUtils.ExecuteDynamicObject(ctx, cardid, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, guestCardNo));

                                if (cardIdRows == null || cardIdRows.Count == 0)
                                {
                                    // An unknown card number stops the request here, before any
                                    // money or points move.
                                    throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND);
                                }
                                cardid = Convert.ToString(cardIdRows.First()["FCardID"]);
                                // RE and DE keep what FCORED and FCOREQ return for the card before
                                // any posting. The snapshot compares them with the values read
                                // again after the partner sync.
                                RE = FCORED(ctx, cardid);
                                DE = FCOREQ(ctx, cardid);

             
                                string url = "";
                                // The first three characters of the card number select the partner
                                // endpoint. Prefixes 001 and 002 each have one, and any other
                                // prefix fails the bill before any posting. A card number shorter
                                // than three characters makes Substring throw.
                                string agent = guestCardNo.Substring(0, 3);
                                if (agent == "001")
                                {
                                    url = "http://apps.partner-one.example/api/RestaurantCallback/synchronizationVIPCardConsumeData";
                                }
                                else if (agent == "002")
                                {
                                    url = "http://apps.partner-two.example/api/RestaurantCallback/synchronizationVIPCardConsumeData";
                                }
                                else {

                                    throw new System.Exception("交易失败!");
                                }

                                // Each receipt item becomes one ReceiptEntry in a list of its own,
                                // so the loop below runs once per item.
                                List<ReceiptEntry> List = new List<ReceiptEntry>();
                                ReceiptEntry Entry = new ReceiptEntry();
                                Entry.FPayType = receiptItem.GetValue<int>("FPayType");//收款分类	1
                                // Pay type 49 is the stored-value card payment, and IsCardPay
                                // marks it for the sort below.
                                if (Entry.FPayType == 49)
                                {
                                    Entry.IsCardPay = true;
                                }
                                Entry.FReceiptID = receiptItem.GetValue<int>("FReceiptID");//收款单ID	3587
                                // Of these fields, the postings below use FAmt for every pay type
                                // and FScore for pay type 55.
                                Entry.FAmt = receiptItem.GetValue<decimal>("FAmt");//收款金额	99
                                Entry.FPrincipalAmt = receiptItem.GetValue<decimal>("FPrincipalAmt");//本金金额	12
                                Entry.FPresentAmt = receiptItem.GetValue<decimal>("FPresentAmt");//赠金金额	0
                                Entry.FConsumeType = receiptItem.GetValue<string>("FConsumeType");//消费方式	0
                                Entry.FConsumePercent = receiptItem.GetValue<string>("FConsumePercent");//折扣比例	10
                                Entry.FScore = receiptItem.GetValue<decimal>("FScore");//消费积分
                                List.Add(Entry);

                                
                                // OrderBy on a bool puts false before true, so non-card entries
                                // come ahead of card entries. With a single entry per list the
                                // order has no effect.
                                var sortedlist = List.OrderBy(r => r.IsCardPay);
                                foreach (ReceiptEntry entry in sortedlist)
                                {
                                    int FPayType = entry.FPayType;

                                    // 49 sets the stored-value deduction fields: account 2, option
                                    // -1, operation 03. 55 sets the points deduction fields:
                                    // account 1, option -1, operation 09, with the score taken
                                    // from FScore. 0, 20, 90 and 111 set nothing here.
                                    switch (FPayType)
                                    {
                                        case 49:
                                            amt = entry.FAmt;
                                            AccountIdD = "2";
                                            FOptionD = "-1";
                                            FOperTypeD = "03";
                                            noteD = "微信储值消费";
                                            break;
                                        case 55:
                                            mst = entry.FScore;
                                            AccountIdD = "1";
                                            FOptionD = "-1";
                                            FOperTypeD = "09";
                                            noteD = "微信积分消费";
                                            break;
                                        case 0:
                                            break;
                                        case 20:
                                            break;
                                        case 90:
                                            break;
                                        case 111:
                                            break;
                                    }
                                    // From here on amt is the receipt amount for every pay type,
                                    // and it feeds the deduction and both gift-point calculations.
                                    amt = entry.FAmt;
                                    // Stored-value deduction. The card account service is called
                                    // with the bare flow id as both bill number and transaction
                                    // serial.
                                    if (FPayType == 49)
                                    {

                                        //卡储值扣款
                                        JObject json = new JObject();
                                        JObject strParams = new JObject();
                                        // dataAccts carries a single account change built from the
                                        // fields chosen in the switch. FOperValue is the amount as
                                        // text, and FOption is -1 here and 1 in the matching
                                        // reversal.
                                        JArray jarray = new JArray() {new JObject{{"AccountId",AccountIdD},
                                    {"FOption",FOptionD},{"FOperValue",Convert.ToString(amt)}}};
                                        strParams.Add("BranchNumber", BranchNumber);
                                        strParams.Add("CardNo", guestCardNo);
                                        strParams.Add("BillNo", posFlowId);
                                        strParams.Add("TicketNo", "FCouponId");
                                        strParams.Add("FOperType", FOperTypeD);
                                        strParams.Add("Note", noteD);
                                        strParams.Add("dataAccts", jarray);


                                        json.Add("strParams", strParams);//请求参数	N	String	1000		业务请求参数
                                        json.Add("TransSerial", posFlowId);//交易流水号	Y	String	32		固定长度32位纯数字
                                        // HH gives a 24-hour clock, so the stamp has 14 digits.
                                        json.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));//交易变时戳	Y	String	14		格式yyyyMMddhhmmss
                                        json.Add("dataCenterID", dataCenterID);
                                        json.Add("userName", userName);
                                        json.Add("passWord", passWord);
                                        json.Add("userToken","");
                                        json.Add("isEncrypt",false);

                                        // The body is form-style: Params= followed by the raw JSON
                                        // text, without URL encoding.
                                        string postDataStr = "Params=" + json.ToString();
                                        try
                                        {
                                            // The reply is opened and closed without being read.
                                            // The step counts as failed only when creating the
                                            // response or the reader throws, and that exception is
                                            // replaced by a fixed message.
                                            using (HttpWebResponse response = CreateHttpResponse(CardAcctTransActionURL, postDataStr, post, false))
                                            using (StreamReader readers = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                                            {
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new System.Exception("账单扣款失败!");
                                        }
                                    }
                                    #region 赠送积分

                                    // Gift points for a stored-value payment are Math.Floor(amt /
                                    // rate), or the full amount when rate is 0. For example, amt
                                    // 99 and rate 10 give 9.9, floored to 9 points, while amt 99
                                    // with rate 0 gives 99 points.
                                    if (FPayType == 49)
                                    {
                                        if (rate == 0)
                                        {
                                            gamt = amt;
                                        }
                                        else
                                        {
                                            gamt = Math.Floor(amt / rate);
                                        }
                                        AccountId = "1";
                                        FOption = "1";
                                        FOperType = "09";
                                        note = "微信消费赠送积分";



                                        //卡赠送积分
                                        JObject jsons = new JObject();
                                        JObject strParamss = new JObject();
                                        JArray jarraays = new JArray() {new JObject{{"AccountId",AccountId},
                                        {"FOption",FOption},{"FOperValue",Convert.ToString(gamt)}}};
                                        strParamss.Add("BranchNumber", BranchNumber);
                                        strParamss.Add("CardNo", guestCardNo);
                                        // The suffix 00001 gives the gift-point posting its own
                                        // serial, separate from the deduction's bare flow id. The
                                        // reversal path reuses the same suffix.
                                        strParamss.Add("BillNo", posFlowId + "00001");
                                        strParamss.Add("TicketNo", "FCouponId");
                                        strParamss.Add("FOperType", FOperType);
                                        strParamss.Add("Note", note);
                                        strParamss.Add("dataAccts", jarraays);


                                        jsons.Add("strParams", strParamss);//请求参数	N	String	1000		业务请求参数
                                        jsons.Add("TransSerial", posFlowId + "00001");//交易流水号	Y	String	32		固定长度32位纯数字
                                        jsons.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));//交易变时戳	Y	String	14		格式yyyyMMddhhmmss
                                        jsons.Add("dataCenterID", dataCenterID);
                                        jsons.Add("userName", userName);
                                        jsons.Add("passWord", passWord);
                                        jsons.Add("userToken", "");
                                        jsons.Add("isEncrypt",false);

                                        string postDataStrs = "Params=" + jsons.ToString();
                                        try
                                        {
                                            // Uses the same transport rule as the deduction: any
                                            // exception from the request becomes the fixed
                                            // gift-point failure message.
                                            using (HttpWebResponse responses = CreateHttpResponse(CardAcctTransActionURL, postDataStrs, post, false))
                                            using (StreamReader readerss = new StreamReader(responses.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                                            {
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new System.Exception("账单赠送积分失败!");
                                        }
                                    }
                                    #endregion
                                    #region 赠送积分

                                    // Pay type 111 earns gift points by the same formula but posts
                                    // no deduction, and it uses suffix 00002.
                                    if (FPayType == 111)
                                    {
                                        if (rate == 0)
                                        {
                                            ggamt = amt;
                                        }
                                        else
                                        {
                                            ggamt = Math.Floor(amt / rate);
                                        }
                                        AccountIdR = "1";
                                        FOptionR = "1";
                                        FOperTypeR = "09";
                                        noteR = "微信消费赠送积分";



                                        //卡赠送积分
                                        JObject jsonR = new JObject();
                                        JObject strParamsR = new JObject();
                                        JArray jarraaysR = new JArray() {new JObject{{"AccountId",AccountIdR},
                                        {"FOption",FOptionR},{"FOperValue",Convert.ToString(ggamt)}}};
                                        strParamsR.Add("BranchNumber", BranchNumber);
                                        strParamsR.Add("CardNo", guestCardNo);
                                        strParamsR.Add("BillNo", posFlowId + "00002");
                                        strParamsR.Add("TicketNo", "FCouponId");
                                        strParamsR.Add("FOperType", FOperTypeR);
                                        strParamsR.Add("Note", noteR);
                                        strParamsR.Add("dataAccts", jarraaysR);


                                        jsonR.Add("strParams", strParamsR);//请求参数	N	String	1000		业务请求参数
                                        jsonR.Add("TransSerial", posFlowId + "00002");//交易流水号	Y	String	32		固定长度32位纯数字
                                        jsonR.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));//交易变时戳	Y	String	14		格式yyyyMMddhhmmss
                                        jsonR.Add("dataCenterID", dataCenterID);
                                        jsonR.Add("userName", userName);
                                        jsonR.Add("passWord", passWord);
                                        jsonR.Add("userToken", "");
                                        jsonR.Add("isEncrypt", false);

                                        string postDataStrR = "Params=" + jsonR.ToString();
                                        try
                                        {
                                            using (HttpWebResponse response = CreateHttpResponse(CardAcctTransActionURL, postDataStrR, post, false))
                                            using (StreamReader readerR = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                                            {
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new System.Exception("账单赠送积分失败!");
                                        }
                                    }
                                    #endregion
                                    #region 积分扣减

                                    // Points payment: deducts mst, the receipt item's FScore, from
                                    // account 1 under suffix 00003. The reversal later looks this
                                    // serial up to learn how many points to return to the partner.
                                    if (FPayType == 55)
                                    {
                                        //卡积分扣款
                                        JObject jsons = new JObject();
                                        JObject strParamss = new JObject();
                                        JArray jarraays = new JArray() {new JObject{{"AccountId",AccountIdD},
                                    {"FOption",FOptionD},{"FOperValue",Convert.ToString(mst)}}};
                                        strParamss.Add("BranchNumber", BranchNumber);
                                        strParamss.Add("CardNo", guestCardNo);
                                        strParamss.Add("BillNo", posFlowId + "00003");
                                        strParamss.Add("TicketNo", "FCouponId");
                                        strParamss.Add("FOperType", FOperTypeD);
                                        strParamss.Add("Note", noteD);
                                        strParamss.Add("dataAccts", jarraays);


                                        jsons.Add("strParams", strParamss);//请求参数	N	String	1000		业务请求参数
                                        jsons.Add("TransSerial", posFlowId + "00003");//交易流水号	Y	String	32		固定长度32位纯数字
                                        jsons.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));//交易变时戳	Y	String	14		格式yyyyMMddhhmmss
                                        jsons.Add("dataCenterID", dataCenterID);
                                        jsons.Add("userName", userName);
                                        jsons.Add("passWord", passWord);
                                        jsons.Add("userToken", "");
                                        jsons.Add("isEncrypt", false);

                                        string postDataStrs = "Params=" + jsons.ToString();
                                        try
                                        {
                                            // A failure here comes after any deduction and gift
                                            // postings already sent for earlier entries.
                                            using (HttpWebResponse responses = CreateHttpResponse(CardAcctTransActionURL, postDataStrs, post, false))
                                            using (StreamReader readerss = new StreamReader(responses.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                                            {
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new System.Exception("账单积分支付失败!");

                                        }
                                    }
                                    #endregion

                                }


                                // After the card postings for the item, the partner endpoint
                                // chosen by the card prefix receives the card number as plain
                                // JSON. The fourth argument is true here, unlike the Params= calls
                                // to the card account service.
                                JObject cardQuery = new JObject();
                                cardQuery.Add("cardno", guestCardNo);
                                HttpWebResponse providerResponse = CreateHttpResponse(url, cardQuery.ToString(), post, true);
                                StreamReader providerReader = new StreamReader(providerResponse.GetResponseStream(), Encoding.GetEncoding("UTF-8"));//我们的服务器在linux上一般是用UTF-8编码字符串的，还有常用的就是GB2312编码格式，不过在这里不能写gb2312，只能写GBK，要不会出现乱码的
                                JObject resultC = JObject.Parse(providerReader.ReadToEnd());
                                // Only a code whose text is exactly false fails the bill; any
                                // other code value lets the item continue to the snapshot.
                                if (resultC["code"].ToString().Equals("false"))
                                {
                                    throw new System.Exception("交易失败!");
                                }

                                // Reading the card again after the postings and the sync gives the
                                // after values. For example, DE 120 and dde 129 produce an
                                // fconsumescore of 9.
                                rre = FCORED(ctx, cardid);
                                dde = FCOREQ(ctx, cardid);
                                JObject cardAct = new JObject();
                                cardAct.Add("FOrgId", orgId);//支付营业机构ID
                                cardAct.Add("FPOSFlowId", posFlowId);//卡操作流水(交易流水)
                                cardAct.Add("FGuestCardId", cardid);//卡片ID
                                cardAct.Add("FCardNumber", guestCardNo);//卡片号
                                // Current and principal balances both carry the same FCORED value,
                                // and the gift-money balances are fixed at 0.0.
                                cardAct.Add("FDirectionId", 1);//操作方向--传储值或退储值
                                cardAct.Add("FLastCurrentBalance", RE);//交易前余额
                                cardAct.Add("FLastPrincipalBalance", RE);//交易前本金
                                cardAct.Add("FLastPresentBalance", 0.0);//交易前赠金
                                cardAct.Add("FLastAccumulativeTotalScore", DE);//交易前累计积分总额
                                cardAct.Add("FLastUsableTotalScore", DE);//交易前可用积分总额
                                cardAct.Add("FCurrentBalance", rre);//交易后余额
                                cardAct.Add("fprincipalbalance", rre);//交易后本金
                                cardAct.Add("fpresentbalance", 0.0);//交易后赠金
                                cardAct.Add("fconsumescore", dde - DE);//交易后消费积分
                                cardAct.Add("fusabletotalscore", dde);//交易后可用积分总额
                                datas.Add(cardAct);
                                // Ends only this item's callback; any remaining receipt items are
                                // still handled.
                                return;
                            });
                        }

                        // Set after all items are handled, so an exception in any item leaves
                        // Result false.
                        res.Result = true;
                        res.ReturnValue = datas;

                    }//End 储值
                    else if (fdirectionId == 2) //退储值退
                    {


                        // Each receipt item repeats the consume lookups and then reverses its
                        // postings by pay type, contacting the partner before the card account
                        // service at every step.
                        if (filter["FReceiptItems"] != null && filter["FReceiptItems"].Count() > 0)
                        {

                            filter["FReceiptItems"].HandleToken(receiptItem =>
                            {

                                // Same lookup as for a consume, except the branch id is not
                                // selected. FID therefore stays 0 on this path when it reaches
                                // BuildCouponUsed.
                                DynamicObjectCollection branchRows = DBUtils.ExecuteDynamicObject(ctx, string.Format(@"/*dialect*/select t2.FCYFDISCOUNTRATE as FDiscountRate,t3.FNUMBER as FNumber 
                    from CMK_T_VIP_CardLevel t1
                    inner join ora_t_Cust_FCatering t2 on t1.FCardLevelID = t2.FCardLevelID
                    inner join CMK_LS_Branch t3 on t2.FCANYISTORE = t3.FID
                    inner join CMK_LS_Branch_L t4 on t3.FID = t4.FID and t4.FLocaleID = 2052
                    inner join CMK_T_VIP_CardLevel_L t5 on t1.FCardLevelID = t5.FCardLevelID and t5.FLocaleID = 2052
                    inner join CMK_T_VIP_CARD t6 on t6.FCARDLEVELID = t1.FCardLevelID 
                    where t6.FNUMBER = @FNumber AND t2.FCANYIORGID = {0}", orgId), null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, guestCardNo));

                                // As in a consume, a missing branch row leaves rate and
                                // BranchNumber at their earlier values.
                                if (branchRows != null && branchRows.Count > 0)
                                {
                                    rate = Convert.ToInt64(branchRows.First()["FDiscountRate"]);
                                    BranchNumber = Convert.ToString(branchRows.First()["FNumber"]);
                                }


                                cardid = @"select FCardID  from CMK_T_VIP_CARD  where FNUMBER = @FNumber";
                                DynamicObjectCollection cardIdRows = DBUtils.ExecuteDynamicObject(ctx, cardid, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, guestCardNo));

                                if (cardIdRows == null || cardIdRows.Count == 0)
                                {
                                    throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND);
                                }
                                cardid = Convert.ToString(cardIdRows.First()["FCardID"]);
                                RE = FCORED(ctx, cardid);
                                DE = FCOREQ(ctx, cardid);
                                // The partner refund endpoint identifies the member by WeChat open
                                // id, found through the member row linked to this card. No match
                                // fails the item before any reversal.
                                string openIdSql = @"/*dialect*/select t1.FOPENID from  CMK_T_VIP_Member t
                                               inner join CMK_T_VIP_CARD t1 on t1.FVIPMEMBERID = t.FVIPID where t1.FNUMBER= @FNumber";
                                DynamicObjectCollection openIdRows = DBUtils.ExecuteDynamicObject(ctx, openIdSql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, guestCardNo));

                                if (openIdRows == null || openIdRows.Count == 0)
                                {
                                    throw new Exception("查询会员OPPENID失败!");
                                }
                               
                                string FOPENID = Convert.ToString(openIdRows.First()["FOPENID"]);
                             

                                string url = "";
                                

                                List<ReceiptEntry> List = new List<ReceiptEntry>();
                                ReceiptEntry Entry = new ReceiptEntry();
                                Entry.FPayType = receiptItem.GetValue<int>("FPayType");//收款分类	1
                                if (Entry.FPayType == 49)
                                {
                                    Entry.IsCardPay = true;
                                }
                                Entry.FReceiptID = receiptItem.GetValue<int>("FReceiptID");//收款单ID	3587
                                Entry.FAmt = receiptItem.GetValue<decimal>("FAmt");//收款金额	99
                                Entry.FPrincipalAmt = receiptItem.GetValue<decimal>("FPrincipalAmt");//本金金额	12
                                Entry.FPresentAmt = receiptItem.GetValue<decimal>("FPresentAmt");//赠金金额	0
                                Entry.FConsumeType = receiptItem.GetValue<string>("FConsumeType");//消费方式	0
                                Entry.FConsumePercent = receiptItem.GetValue<string>("FConsumePercent");//折扣比例	10
                                Entry.FScore = receiptItem.GetValue<decimal>("FScore");//消费积分
                                List.Add(Entry);

                                var sortedlist = List.OrderBy(r => r.IsCardPay);
                                // Same prefix rule as a consume, but it selects the refund
                                // endpoints and runs after the card and open id lookups.
                                string agent = guestCardNo.Substring(0, 3);
                                if (agent == "001")
                                {
                                    url = "http://apps.partner-one.example/api/RestaurantCallback/returnUserMoney";
                                }
                                else if (agent == "002")
                                {
                                    url = "http://apps.partner-two.example/api/RestaurantCallback/returnUserMoney";
                                }
                                else
                                {
                                    throw new Exception("退款失败!");
                                }
                                foreach (ReceiptEntry entry in sortedlist)
                                {
                                    int FPayType = entry.FPayType;

                                    switch (FPayType)
                                    {
                                        // Same accounts and operations as a consume, with FOption
                                        // flipped to 1, so the reversal posts the opposite of the
                                        // original deduction.
                                        case 49:
                                            amt = entry.FAmt;
                                            AccountIdD = "2";
                                            FOptionD = "1";
                                            FOperTypeD = "03";
                                            noteD = "微信储值消费冲正";
                                            break;
                                        case 55:
                                            mst = entry.FScore;
                                            AccountIdD = "1";
                                            FOptionD = "1";
                                            FOperTypeD = "09";
                                            noteD = "微信积分消费冲正";
                                            break;
                                        case 0:
                                            break;
                                        case 20:
                                            break;
                                        case 90:
                                            break;
                                        case 111:
                                            break;
                                    }
                                    amt = entry.FAmt;
                                    // Stored-value reversal. The partner is first asked to return
                                    // amt as money with type 1, and the card account reversal
                                    // under the bare flow id follows only when the partner's code
                                    // is not false.
                                    if (FPayType == 49)
                                    {

                                        JObject json = new JObject();
                                        json.Add("openid", FOPENID);
                                        json.Add("return_money",amt);
                                        json.Add("order_sn", posFlowId);
                                        json.Add("return_points",0);
                                        json.Add("type", "1");   // 1 储值退款， -1 积分退款		
                                        // Json.NET writes this DateTime as an ISO 8601 string.
                                        json.Add("cancel_time", System.DateTime.Now);
          
                                        HttpWebResponse Responce = CreateHttpResponse(url, json.ToString(), post, true);
                                        StreamReader ReaderF = new StreamReader(Responce.GetResponseStream(), Encoding.GetEncoding("UTF-8"));//我们的服务器在linux上一般是用UTF-8编码字符串的，还有常用的就是GB2312编码格式，不过在这里不能写gb2312，只能写GBK，要不会出现乱码的
                                        JObject result = JObject.Parse(ReaderF.ReadToEnd());
                                        // A partner refusal here stops the item before the card
                                        // account is touched for this pay type.
                                        if (result["code"].ToString().Equals("false"))
                                        {
                                            throw new System.Exception("退款失败!");
                                        }


                                        //卡储值冲正

                                        JObject jsons = new JObject();
                                        JObject strParamss = new JObject();
                                        JArray jarraays = new JArray() {new JObject{{"AccountId",AccountIdD},
                                    {"FOption",FOptionD},{"FOperValue",Convert.ToString(amt)}}};
                                        strParamss.Add("BranchNumber", BranchNumber);
                                        strParamss.Add("CardNo", guestCardNo);
                                        // Bill number and serial match the original deduction's
                                        // bare flow id, which ties the reversal to it.
                                        strParamss.Add("BillNo", posFlowId);
                                        strParamss.Add("TicketNo", "FCouponId");
                                        strParamss.Add("FOperType", FOperTypeD);
                                        strParamss.Add("Note", noteD);
                                        strParamss.Add("dataAccts", jarraays);


                                        jsons.Add("strParams", strParamss);//请求参数	N	String	1000		业务请求参数
                                        jsons.Add("TransSerial", posFlowId);//交易流水号	Y	String	32		固定长度32位纯数字
                                        jsons.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));//交易变时戳	Y	String	14		格式yyyyMMddhhmmss
                                        jsons.Add("dataCenterID", dataCenterID);
                                        jsons.Add("userName", userName);
                                        jsons.Add("passWord", passWord);
                                        jsons.Add("userToken", "");
                                        jsons.Add("isEncrypt", false);

                                        string postDataStrs = "Params=" + jsons.ToString();
                                        try
                                        {
                                            // Reversals go to CardAcctTransURLs, while consumes go
                                            // to CardAcctTransActionURL.
                                            using (HttpWebResponse responses = CreateHttpResponse(CardAcctTransURLs, postDataStrs, post, false))
                                            using (StreamReader readerss = new StreamReader(responses.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                                            {
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new System.Exception("账单交易冲正失败!");
                                        }
                                    }
                                    #region 赠送积分

                                    // Gift points are recomputed from the current amt and rate
                                    // rather than read from the original posting. For amt 99 and
                                    // rate 10, both the partner and the card are told 9 points.
                                    if (FPayType == 49)
                                    {
                                        if (rate == 0)
                                        {
                                            gamt = amt;
                                        }
                                        else
                                        {
                                            gamt = Math.Floor(amt / rate);
                                        }
                                        JObject json = new JObject();
                                        json.Add("openid", FOPENID);
                                        json.Add("return_money", 0);
                                        json.Add("order_sn", posFlowId + "00001");
                                        json.Add("return_points", gamt);
                                        json.Add("type", "-1");   // 1 储值退款， -1 积分退款	
                                        json.Add("cancel_time", System.DateTime.Now);

                                        HttpWebResponse Responce = CreateHttpResponse(url, json.ToString(), post, true);
                                        StreamReader ReaderF = new StreamReader(Responce.GetResponseStream(), Encoding.GetEncoding("UTF-8"));//我们的服务器在linux上一般是用UTF-8编码字符串的，还有常用的就是GB2312编码格式，不过在这里不能写gb2312，只能写GBK，要不会出现乱码的
                                        JObject result = JObject.Parse(ReaderF.ReadToEnd());
                                        if (result["code"].ToString().Equals("false"))
                                        {
                                            throw new System.Exception("退款失败!");
                                        }
                                        AccountId = "1";
                                        // FOption -1 takes back the points that the consume added
                                        // with FOption 1, under the same 00001 serial.
                                        FOption = "-1";
                                        FOperType = "09";
                                        note = "餐饮消费赠送积分冲正";



                                        //卡赠送积分冲正
                                        JObject jsonss = new JObject();
                                        JObject strParamsss = new JObject();
                                        JArray jarraayss = new JArray() {new JObject{{"AccountId",AccountId},
                                        {"FOption",FOption},{"FOperValue",Convert.ToString(gamt)}}};
                                        strParamsss.Add("BranchNumber", BranchNumber);
                                        strParamsss.Add("CardNo", guestCardNo);
                                        strParamsss.Add("BillNo", posFlowId + "00001");
                                        strParamsss.Add("TicketNo", "FCouponId");
                                        strParamsss.Add("FOperType", FOperType);
                                        strParamsss.Add("Note", note);
                                        strParamsss.Add("dataAccts", jarraayss);


                                        jsonss.Add("strParams", strParamsss);//请求参数	N	String	1000		业务请求参数
                                        jsonss.Add("TransSerial", posFlowId + "00001");//交易流水号	Y	String	32		固定长度32位纯数字
                                        jsonss.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));//交易变时戳	Y	String	14		格式yyyyMMddhhmmss
                                        jsonss.Add("dataCenterID", dataCenterID);
                                        jsonss.Add("userName", userName);
                                        jsonss.Add("passWord", passWord);
                                        jsonss.Add("userToken", "");
                                        jsonss.Add("isEncrypt", false);

                                        string postDataStrss = "Params=" + jsonss.ToString();
                                        try
                                        {
                                            using (HttpWebResponse responsess = CreateHttpResponse(CardAcctTransURLs, postDataStrss, post, false))
                                            using (StreamReader readerssS = new StreamReader(responsess.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                                            {
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new System.Exception("账单交易赠送积分冲正失败!");
                                        }
                                    }
                                    #endregion
                                    #region 赠送积分
                                    // Reverses the pay type 111 gift points under suffix 00002,
                                    // partner first and card account second, mirroring the pay
                                    // type 49 gift reversal.
                                    if (FPayType == 111)
                                    {
                                        if (rate == 0)
                                        {
                                            ggamt = amt;
                                        }
                                        else
                                        {
                                            ggamt = Math.Floor(amt / rate);
                                        }
                                        JObject json = new JObject();
                                        json.Add("openid", FOPENID);
                                        json.Add("return_money", 0);
                                        json.Add("order_sn",posFlowId+"00002");
                                        json.Add("return_points", ggamt);
                                        json.Add("type", "-1");   // 1 储值退款， -1 积分退款	
                                        json.Add("cancel_time", System.DateTime.Now);

                                        HttpWebResponse Responce = CreateHttpResponse(url, json.ToString(), post, true);
                                        StreamReader ReaderF = new StreamReader(Responce.GetResponseStream(), Encoding.GetEncoding("UTF-8"));//我们的服务器在linux上一般是用UTF-8编码字符串的，还有常用的就是GB2312编码格式，不过在这里不能写gb2312，只能写GBK，要不会出现乱码的
                                        JObject result = JObject.Parse(ReaderF.ReadToEnd());
                                        if (result["code"].ToString().Equals("false"))
                                        {
                                            throw new System.Exception("退款失败!");
                                        }
                                        AccountIdR = "1";
                                        FOptionR = "-1";
                                        FOperTypeR = "09";
                                        noteR = "微信消费赠送积分冲正";



                                        //卡赠送积分冲正
                                        JObject jsonR = new JObject();
                                        JObject strParamsR = new JObject();
                                        JArray jarraaysR = new JArray() {new JObject{{"AccountId",AccountIdR},
                                        {"FOption",FOptionR},{"FOperValue",Convert.ToString(ggamt)}}};
                                        strParamsR.Add("BranchNumber", BranchNumber);
                                        strParamsR.Add("CardNo", guestCardNo);
                                        strParamsR.Add("BillNo", posFlowId + "00002");
                                        strParamsR.Add("TicketNo", "FCouponId");
                                        strParamsR.Add("FOperType", FOperTypeR);
                                        strParamsR.Add("Note", noteR);
                                        strParamsR.Add("dataAccts", jarraaysR);


                                        jsonR.Add("strParams", strParamsR);//请求参数	N	String	1000		业务请求参数
                                        jsonR.Add("TransSerial", posFlowId+"00002");//交易流水号	Y	String	32		固定长度32位纯数字
                                        jsonR.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));//交易变时戳	Y	String	14		格式yyyyMMddhhmmss
                                        jsonR.Add("dataCenterID", dataCenterID);
                                        jsonR.Add("userName", userName);
                                        jsonR.Add("passWord", passWord);
                                        jsonR.Add("userToken", "");
                                        jsonR.Add("isEncrypt", false);

                                        string postDataStrR = "Params=" + jsonR.ToString();

                                        try
                                        {
                                            using (HttpWebResponse response = CreateHttpResponse(CardAcctTransURLs, postDataStrR, post, false))
                                            using (StreamReader readerR = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                                            {
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new System.Exception("账单交易赠送积分冲正失败!");
                                        }
                                    }
                                    #endregion
                                    #region 积分扣减

                                    if (FPayType == 55)
                                    {
                                        // Reads the point value recorded for the original points
                                        // payment by matching the card id, account 1 and the 00003
                                        // serial. First throws when no such row exists, so
                                        // reversing a points payment that was never posted fails
                                        // here.
                                        String sM = string.Format(@"SELECT TOP 1 FOPERVALUE FROM CMK_VIP_T_CardAction 
                            WHERE FCardID = {0} AND FACCOUNTID = {1} AND FTRANSSERIAL = @FTransSerial ", cardid, AccountIdD);
                                        DynamicObjectCollection queryResufft = DBUtils.ExecuteDynamicObject(ctx, sM, null, null, CommandType.Text, new SqlParam("@FTransSerial", KDDbType.String, posFlowId + "00003"));
                                        decimal score = Convert.ToDecimal(queryResufft.First()["FOPERVALUE"]);

                                        JObject json = new JObject();
                                        json.Add("openid", FOPENID);
                                        json.Add("return_money", 0);
                                        json.Add("order_sn", posFlowId + "00003");
                                        // Math.Round uses banker's rounding by default, so 12.5
                                        // points become 12 and 13.5 become 14.
                                        json.Add("return_points", Math.Round(score));
                                        json.Add("type", "1");   // 1 储值退款， -1 积分退款	
                                        json.Add("cancel_time", System.DateTime.Now);

                                        HttpWebResponse Responce = CreateHttpResponse(url, json.ToString(), post, true);
                                        StreamReader ReaderF = new StreamReader(Responce.GetResponseStream(), Encoding.GetEncoding("UTF-8"));//我们的服务器在linux上一般是用UTF-8编码字符串的，还有常用的就是GB2312编码格式，不过在这里不能写gb2312，只能写GBK，要不会出现乱码的
                                        JObject result = JObject.Parse(ReaderF.ReadToEnd());
                                        if (result["code"].ToString().Equals("false"))
                                        {
                                            throw new System.Exception("退款失败!");
                                        }
                                        //卡积分冲正
                                        JObject jsons = new JObject();
                                        JObject strParamss = new JObject();
                                        // The card reversal adds back mst, the FScore sent in this
                                        // request, while the partner was given the stored value
                                        // read above.
                                        JArray jarraays = new JArray() {new JObject{{"AccountId",AccountIdD},
                                    {"FOption",FOptionD},{"FOperValue",Convert.ToString(mst)}}};
                                        strParamss.Add("BranchNumber", BranchNumber);
                                        strParamss.Add("CardNo", guestCardNo);
                                        strParamss.Add("BillNo", posFlowId + "00003");
                                        strParamss.Add("TicketNo", "FCouponId");
                                        strParamss.Add("FOperType", FOperTypeD);
                                        strParamss.Add("Note", noteD);
                                        strParamss.Add("dataAccts", jarraays);


                                        jsons.Add("strParams", strParamss);//请求参数	N	String	1000		业务请求参数
                                        jsons.Add("TransSerial", posFlowId + "00003");//交易流水号	Y	String	32		固定长度32位纯数字
                                        jsons.Add("TimeStamp", System.DateTime.Now.ToString("yyyyMMddHHmmss"));//交易变时戳	Y	String	14		格式yyyyMMddhhmmss
                                        jsons.Add("dataCenterID", dataCenterID);
                                        jsons.Add("userName", userName);
                                        jsons.Add("passWord", passWord);
                                        jsons.Add("userToken", "");
                                        jsons.Add("isEncrypt", false);

                                        string postDataStrs = "Params=" + jsons.ToString();
                                        try
                                        {
                                            using (HttpWebResponse responses = CreateHttpResponse(CardAcctTransURLs, postDataStrs, post, false))
                                            using (StreamReader readerss = new StreamReader(responses.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                                            {
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new System.Exception("账单交易积分支付冲正失败!");

                                        }
                                    }
                                    #endregion

                                }

                                // Builds the same snapshot as a consume, with the same fixed
                                // FDirectionId and zero gift-money fields.
                                rre = FCORED(ctx, cardid);
                                dde = FCOREQ(ctx, cardid);
                                JObject cardAct = new JObject();
                                cardAct.Add("FOrgId", orgId);//支付营业机构ID
                                cardAct.Add("FPOSFlowId", posFlowId);//卡操作流水(交易流水)
                                cardAct.Add("FGuestCardId", cardid);//卡片ID
                                cardAct.Add("FCardNumber", guestCardNo);//卡片号
                                cardAct.Add("FDirectionId", 1);//操作方向--传储值或退储值
                                cardAct.Add("FLastCurrentBalance", RE);//交易前余额
                                cardAct.Add("FLastPrincipalBalance", RE);//交易前本金
                                cardAct.Add("FLastPresentBalance", 0.0);//交易前赠金
                                cardAct.Add("FLastAccumulativeTotalScore", DE);//交易前累计积分总额
                                cardAct.Add("FLastUsableTotalScore", DE);//交易前可用积分总额
                                cardAct.Add("FCurrentBalance", rre);//交易后余额
                                cardAct.Add("fprincipalbalance", rre);//交易后本金
                                cardAct.Add("fpresentbalance", 0.0);//交易后赠金
                                cardAct.Add("fconsumescore", dde - DE);//交易后消费积分
                                cardAct.Add("fusabletotalscore", dde);//交易后可用积分总额
                                datas.Add(cardAct);
                                return;
                            });
                        }
                        // As in a consume, success is set once all receipt items are done, and
                        // also when there were none.
                        res.Result = true;
                        res.ReturnValue = datas;

                    }//End退储值
                    // Coupons are handled in either direction. BuildCouponUsed receives the
                    // direction, org, branch id FID, current user, operation time and the bill
                    // fields, and the statements it returns join actions.
                    if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
                    {
                        actions.AddRange(BuildCouponUsed(ctx, filter,
                                   fdirectionId,
                           orgId,
                                   FID,
                          (int)ctx.UserId,
                          fOpTime,
                          fbillid,
                          fbillno,
                          fposbillamt));
                    }
                    // Coupon ids are gathered only for a consume.
                    if (fdirectionId == 1 && filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
                    {

                        filter["FCoupons"].HandleToken(coupon =>
                        {
                            couponIds.Add(coupon.GetValue<long>("FCouponId"));
                            return;
                        });
                    }
                    // Runs the collected statements in one KDTransactionScope. Required joins an
                    // ambient transaction if there is one, and nothing commits unless Complete is
                    // reached.
                    using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        // When actionsR holds statements, the count ExecuteBatch returns must
                        // equal their number. Otherwise the account is treated as changed, and the
                        // scope rolls back before actions runs.
                        if (actionsR.Count > 0 && actionsR.Count != DBUtils.ExecuteBatch(ctx, actionsR))
                            throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED);
                        // The coupon statements run after the checked batch, inside the same
                        // scope.
                        DBUtils.ExecuteBatch(ctx, actions);

                        scope.Complete();
                    }
                }
                finally
                {
                    // Runs whether the work succeeded or threw, so the same flow id can be
                    // submitted again once this call ends.
                    CRMCommonService.ConsumeFlowId.Remove(posFlowId);
                }
            });
            // Logs the elapsed seconds with two decimals, followed by the serialized request, for
            // example 1.25s and then the JSON. This line is reached only when HandleToken returns
            // normally.
            Logger.Info("CY_Membership_Consume", string.Format("{0}s-{1}", (DateTime.Now - fcreateTime).TotalSeconds.ToString("F"), KDObjectConverter.SerializeObject(contactInfo)));
            return res;
        }


        
    }
}
