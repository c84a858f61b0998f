/*
 * Reverses a card transaction for one POS flow. It finds the guest card by its number, then reads
 * the openid bound to that card, a discount rate and a branch number. It then walks the card's
 * receipt items and, for each pay type it handles, sends a request to an endpoint chosen by the
 * card-number prefix, followed by a matching account transaction posted to CardAcctTransURLs. All
 * lookups and the endpoint choice come before any remote call, so missing data fails before
 * anything is sent. FCORED and FCOREQ are read before and after the loop, and their values become
 * the last and current figures of one record appended to datas.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace IxbeNo.DE.App.Core.RETAIL
{
    internal static partial class VIPCardService
    {
        /// <summary>
        /// posFlowId becomes order_sn and TransSerial, with a suffix for every leg except the money
        /// leg. posBillNo becomes BillNo. orgId filters the rate query and is copied to the output.
        /// card supplies FGuestCardID and FReceiptItems, and datas receives exactly one record when
        /// the method returns normally.
        /// </summary>
        private static void ReverseCard(Context ctx, string posFlowId, int orgId, string posBillNo, JToken card, JArray datas)
        {
            // The card number drives every lookup below and is sent as CardNo in each account
            // transaction.
            string guestCardNo = card.GetValue<string>("FGuestCardID");
            string cardid = "select FCardID  from CMK_T_VIP_CARD  where FNUMBER = @FNumber";
            // If several cards share the number, only the first returned row is used.
            DynamicObjectCollection guestIDs = DBUtils.ExecuteDynamicObject(ctx, cardid, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, guestCardNo));
            if (guestIDs == null || guestIDs.Count == 0)
            {
                // Thrown before any remote call, so nothing has been changed when the card is
                // unknown.
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
            }
            // From here on, cardid holds the card's ID, not the query text. FCORED, FCOREQ and the
            // output record all use this ID.
            cardid = Convert.ToString(guestIDs.First()["FCardID"]);
            // Snapshot taken before any reversal. It is reported as the "last" balance and score,
            // and lastScore is the base for fconsumescore at the end.
            decimal lastBalance = VIPCardService.FCORED(ctx, cardid);
            decimal lastScore = VIPCardService.FCOREQ(ctx, cardid);
            string openid = @"/*dialect*/select t1.FOPENID from  CMK_T_VIP_Member t
                                               inner join CMK_T_VIP_CARD t1 on t1.FVIPMEMBERID = t.FVIPID where t1.FNUMBER= @FNumber";
            // The join needs both the card row and a member row linked through FVIPMEMBERID. A
            // card without a linked member fails here the same way as an unbound one.
            DynamicObjectCollection oIDs = DBUtils.ExecuteDynamicObject(ctx, openid, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, guestCardNo));
            if (oIDs == null || oIDs.Count == 0)
            {
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "卡没有绑定微信,请确认");
            }
            // The openid identifies the user in every provider request built in the loop.
            openid = Convert.ToString(oIDs.First()["FOPENID"]);
            string ratesql = @"/*dialect*/select t2.FCYFDISCOUNTRATE as FDiscountRate,t3.FNUMBER as FNumber 
                    from CMK_T_VIP_CardLevel t1
                    inner join ora_t_Cust_FCatering t2 on t1.FCardLevelID = t2.FCardLevelID
                    inner join CMK_LS_Branch t3 on t2.FCANYISTORE = t3.FID
                    inner join CMK_LS_Branch_L t4 on t3.FID = t4.FID and t4.FLocaleID = 2052
                    inner join CMK_T_VIP_CardLevel_L t5 on t1.FCardLevelID = t5.FCardLevelID and t5.FLocaleID = 2052
                    inner join CMK_T_VIP_CARD t6 on t6.FCARDLEVELID = t1.FCardLevelID 
                    where t6.FNUMBER = @FNumber AND t2.FCANYIORGID = @FOrgId";
            // The inner joins require localized rows (locale 2052) for both branch and card level.
            // A level or branch missing those rows yields no result, and the method throws 401
            // below.
            DynamicObjectCollection rates = DBUtils.ExecuteDynamicObject(ctx, ratesql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, guestCardNo), new SqlParam("@FOrgId", KDDbType.Int32, orgId));
            long rate;
            string BranchNumber;
            if (rates != null && rates.Count > 0)
            {
                // Convert.ToInt64 rounds a fractional rate to the nearest whole number, with
                // halves going to the even one: 9.5 becomes 10 and 8.5 becomes 8. Only the first
                // row is used if several match.
                rate = Convert.ToInt64(rates.First()["FDiscountRate"]);
                // BranchNumber is sent with every account transaction below.
                BranchNumber = Convert.ToString(rates.First()["FNumber"]);
            }
            else
            {
                throw new CustomerException(401, "没有折率信息,请确认");
            }
            string url;
            // Substring throws if the card number has fewer than three characters. Only the two
            // prefixes below are accepted.
            string prefix = guestCardNo.Substring(0, 3);
            if (prefix == "001")
            {
                url = "http://apps.dining-one.example/api/RestaurantCallback/returnUserMoney";
            }
            else if (prefix == "002")
            {
                url = "http://apps.dining-two.example/api/RestaurantCallback/returnUserMoney";
            }
            else
            {
                // An unknown prefix fails with 411 before any request is sent.
                throw new CustomerException(411, "");
            }
            List<ReceiptEntry> res = new List<ReceiptEntry>();
            // Each receipt item is copied into a ReceiptEntry. The loop below works on this list,
            // not on the JSON.
            card["FReceiptItems"].HandleToken(delegate (JToken receiptItem)
            {
                var item = new ReceiptEntry
                {
                    FPayType = receiptItem.GetValue<int>("FPayType"),
                    FReceiptID = receiptItem.GetValue<int>("FReceiptID"),
                    FAmt = receiptItem.GetValue<decimal>("FAmt"),
                    FPrincipalAmt = receiptItem.GetValue<decimal>("FPrincipalAmt"),
                    FPresentAmt = receiptItem.GetValue<decimal>("FPresentAmt"),
                    FConsumeType = receiptItem.GetValue<string>("FConsumeType"),
                    FConsumePercent = receiptItem.GetValue<string>("FConsumePercent"),
                    FScore = receiptItem.GetValue<decimal>("FScore")
                };
                // Only pay type 49 is flagged as card pay. Other items keep the default that
                // ReceiptEntry gives IsCardPay.
                if (item.FPayType == 49)
                {
                    item.IsCardPay = true;
                }
                res.Add(item);
            });
            // OrderBy on IsCardPay puts items with false first and card-pay items last, and keeps
            // the original order within each group because LINQ ordering is stable.
            var compare = from r in res
                          orderby r.IsCardPay
                          select r;
            // Per item, type 49 sends two legs (money returned, then points taken back), type 0
            // sends one points leg, and type 55 sends one points-return leg. Other types send
            // nothing. Calls already made for earlier items stay made if a later one throws.
            foreach (var item in compare)
            {
                int type = item.FPayType;
                decimal amt;
                string AccountIdD = null;
                string FOptionD = null;
                string FOperTypeD = null;
                string noteD = null;
                // The account fields set here are used only by the type 49 money leg and the type
                // 55 leg. The default branch leaves them null.
                switch (type)
                {
                    case 49:
                        amt = item.FAmt;
                        AccountIdD = "2";
                        FOptionD = "1";
                        FOperTypeD = "03";
                        noteD = "餐饮储值消费冲正";
                        break;
                    case 55:
                        amt = item.FScore;
                        AccountIdD = "1";
                        FOptionD = "1";
                        FOperTypeD = "09";
                        noteD = "餐饮积分消费冲正";
                        break;
                    default:
                        amt = item.FAmt;
                        break;
                }
                // This keeps the switch result: FScore for type 55 and FAmt for every other type.
                amt = type == 55 ? item.FScore : item.FAmt;
                if (type == 49)
                {
                    // The money leg uses posFlowId without a suffix and returns no points. Its
                    // provider type is "1".
                    JObject data = new JObject();
                    data.Add("openid", openid);
                    data.Add("return_money", amt);
                    data.Add("order_sn", posFlowId);
                    data.Add("return_points", 0);
                    data.Add("type", "1");
                    data.Add("cancel_time", DateTime.Now);
                    // The provider is called first. The account transaction is posted only if the
                    // provider reply passes the check below.
                    HttpWebResponse providerResponse = VIPCardService.CreateHttpResponse(url, data.ToString(), VIPCardService.post, true);
                    var providerReader = new StreamReader(providerResponse.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                    JObject providerReply = JObject.Parse(providerReader.ReadToEnd());
                    // Only a code that renders exactly as the text false stops the reversal. Any
                    // other value lets it continue, and a reply with no code member throws while
                    // reading it.
                    if (providerReply["code"].ToString().Equals("false"))
                    {
                        throw new CustomerException(403, "");
                    }
                    JObject jsonData = new JObject();
                    JObject strParams = new JObject();
                    // A single account entry carries the values from the switch: account "2",
                    // option "1", amount amt.
                    JArray dataAccts = new JArray
                    {
                        new JObject
                        {
                            {
                                "AccountId",
                                AccountIdD
                            },
                            {
                                "FOption",
                                FOptionD
                            },
                            {
                                "FOperValue",
                                Convert.ToString(amt)
                            }
                        }
                    };
                    strParams.Add("BranchNumber", BranchNumber);
                    strParams.Add("CardNo", guestCardNo);
                    strParams.Add("BillNo", posBillNo);
                    strParams.Add("TicketNo", "FCouponId");
                    strParams.Add("FOperType", FOperTypeD);
                    strParams.Add("Note", noteD);
                    strParams.Add("dataAccts", dataAccts);
                    // The transaction parameters are nested under strParams. The serial, timestamp
                    // and the service's dataCenterID, userName and passWord sit at the top level.
                    jsonData.Add("strParams", strParams);
                    jsonData.Add("TransSerial", posFlowId);
                    // Local time as 14 digits, from year down to second.
                    jsonData.Add("TimeStamp", DateTime.Now.ToString("yyyyMMddHHmmss"));
                    jsonData.Add("dataCenterID", VIPCardService.dataCenterID);
                    jsonData.Add("userName", VIPCardService.userName);
                    jsonData.Add("passWord", VIPCardService.passWord);
                    jsonData.Add("userToken", "");
                    jsonData.Add("isEncrypt", false);
                    // The body is the text "Params=" followed by the JSON. No encoding is applied
                    // here.
                    string sendData = "Params=" + jsonData.ToString();
                    try
                    {
                        using (HttpWebResponse responses = VIPCardService.CreateHttpResponse(VIPCardService.CardAcctTransURLs, sendData, VIPCardService.post, false))
                        using (var reader = new StreamReader(responses.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                        {
                            // The reply body is read and not inspected. Only an exception counts
                            // as failure for this call.
                            string ret = reader.ReadToEnd();
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from the account call is replaced by one with a fixed
                        // message, and the original exception is not kept.
                        throw new Exception("账单交易冲正失败!");
                    }
                }
                decimal gamt;
                if (type == 49)
                {
                    // A rate of 0 takes back points equal to the amount, which avoids dividing by
                    // zero.
                    if (rate == 0)
                    {
                        gamt = amt;
                    }
                    else
                    {
                        // Points are the amount divided by the rate, rounded down. With amt 105
                        // and rate 10, 10.5 becomes 10. Math.Floor rounds negatives down too, so
                        // -10.5 becomes -11.
                        gamt = Math.Floor(amt / rate);
                    }
                    JObject data = new JObject();
                    data.Add("openid", openid);
                    data.Add("return_money", 0);
                    // The suffix "00009" gives this leg its own order_sn, BillNo and TransSerial,
                    // separate from the money leg of the same item.
                    data.Add("order_sn", posFlowId + "00009");
                    data.Add("return_points", gamt);
                    // Provider type "-1" and account option "-1" mark this leg as taking points
                    // away, where the money leg and the type 55 leg use "1".
                    data.Add("type", "-1");
                    data.Add("cancel_time", DateTime.Now);
                    HttpWebResponse providerResponse = VIPCardService.CreateHttpResponse(url, data.ToString(), VIPCardService.post, true);
                    var providerReader = new StreamReader(providerResponse.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                    JObject providerReply = JObject.Parse(providerReader.ReadToEnd());
                    if (providerReply["code"].ToString().Equals("false"))
                    {
                        throw new CustomerException(403, "");
                    }
                    // This leg uses its own fixed account values, not the ones from the switch.
                    string AccountId = "1";
                    string FOption = "-1";
                    string FOperType = "09";
                    string note = "餐饮消费赠送积分冲正";
                    JObject jsonData = new JObject();
                    JObject strParams = new JObject();
                    JArray dataAccts = new JArray
                    {
                        new JObject
                        {
                            {
                                "AccountId",
                                AccountId
                            },
                            {
                                "FOption",
                                FOption
                            },
                            {
                                "FOperValue",
                                Convert.ToString(gamt)
                            }
                        }
                    };
                    strParams.Add("BranchNumber", BranchNumber);
                    strParams.Add("CardNo", guestCardNo);
                    strParams.Add("BillNo", posBillNo + "00009");
                    strParams.Add("TicketNo", "FCouponId");
                    strParams.Add("FOperType", FOperType);
                    strParams.Add("Note", note);
                    strParams.Add("dataAccts", dataAccts);
                    jsonData.Add("strParams", strParams);
                    jsonData.Add("TransSerial", posFlowId + "00009");
                    jsonData.Add("TimeStamp", DateTime.Now.ToString("yyyyMMddHHmmss"));
                    jsonData.Add("dataCenterID", VIPCardService.dataCenterID);
                    jsonData.Add("userName", VIPCardService.userName);
                    jsonData.Add("passWord", VIPCardService.passWord);
                    jsonData.Add("userToken", "");
                    jsonData.Add("isEncrypt", false);
                    string sendData = "Params=" + jsonData.ToString();
                    try
                    {
                        using (HttpWebResponse responses = VIPCardService.CreateHttpResponse(VIPCardService.CardAcctTransURLs, sendData, VIPCardService.post, false))
                        using (var reader = new StreamReader(responses.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                        {
                            string ret = reader.ReadToEnd();
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception("账单交易赠送积分冲正失败!");
                    }
                }
                // Type 0 sends the same points-removal leg as the second leg of type 49, with the
                // same rate rule, but uses the suffix "00008".
                if (type == 0)
                {
                    if (rate == 0)
                    {
                        gamt = amt;
                    }
                    else
                    {
                        // Same rounding as the card-pay leg: with amt 57 and rate 5, 11.4 becomes
                        // 11 points.
                        gamt = Math.Floor(amt / rate);
                    }
                    JObject data = new JObject();
                    data.Add("openid", openid);
                    data.Add("return_money", 0);
                    // The distinct suffix keeps this serial apart from the "00009" leg if a bill
                    // has both types.
                    data.Add("order_sn", posFlowId + "00008");
                    data.Add("return_points", gamt);
                    data.Add("type", "-1");
                    data.Add("cancel_time", DateTime.Now);
                    HttpWebResponse providerResponse = VIPCardService.CreateHttpResponse(url, data.ToString(), VIPCardService.post, true);
                    var providerReader = new StreamReader(providerResponse.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                    JObject providerReply = JObject.Parse(providerReader.ReadToEnd());
                    if (providerReply["code"].ToString().Equals("false"))
                    {
                        throw new CustomerException(403, "");
                    }
                    string AccountId = "1";
                    string FOption = "-1";
                    string FOperType = "09";
                    string note = "餐饮消费赠送积分冲正";
                    JObject jsonData = new JObject();
                    JObject strParams = new JObject();
                    JArray dataAccts = new JArray
                    {
                        new JObject
                        {
                            {
                                "AccountId",
                                AccountId
                            },
                            {
                                "FOption",
                                FOption
                            },
                            {
                                "FOperValue",
                                Convert.ToString(gamt)
                            }
                        }
                    };
                    strParams.Add("BranchNumber", BranchNumber);
                    strParams.Add("CardNo", guestCardNo);
                    strParams.Add("BillNo", posBillNo + "00008");
                    strParams.Add("TicketNo", "FCouponId");
                    strParams.Add("FOperType", FOperType);
                    strParams.Add("Note", note);
                    strParams.Add("dataAccts", dataAccts);
                    jsonData.Add("strParams", strParams);
                    jsonData.Add("TransSerial", posFlowId + "00008");
                    jsonData.Add("TimeStamp", DateTime.Now.ToString("yyyyMMddHHmmss"));
                    jsonData.Add("dataCenterID", VIPCardService.dataCenterID);
                    jsonData.Add("userName", VIPCardService.userName);
                    jsonData.Add("passWord", VIPCardService.passWord);
                    jsonData.Add("userToken", "");
                    jsonData.Add("isEncrypt", false);
                    string sendData = "Params=" + jsonData.ToString();
                    try
                    {
                        using (HttpWebResponse responses = VIPCardService.CreateHttpResponse(VIPCardService.CardAcctTransURLs, sendData, VIPCardService.post, false))
                        using (var reader = new StreamReader(responses.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                        {
                            string ret = reader.ReadToEnd();
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception("账单交易赠送积分冲正失败!");
                    }
                }
                // Points spent as payment (type 55) are given back with the suffix "00005". The
                // amount sent is amt, which holds FScore for this type.
                if (type == 55)
                {
                    JObject data = new JObject();
                    data.Add("openid", openid);
                    data.Add("return_money", 0);
                    data.Add("order_sn", posFlowId + "00005");
                    data.Add("return_points", amt);
                    data.Add("type", "1");
                    data.Add("cancel_time", DateTime.Now);
                    HttpWebResponse providerResponse = VIPCardService.CreateHttpResponse(url, data.ToString(), VIPCardService.post, true);
                    var providerReader = new StreamReader(providerResponse.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                    JObject providerReply = JObject.Parse(providerReader.ReadToEnd());
                    if (providerReply["code"].ToString().Equals("false"))
                    {
                        throw new CustomerException(403, "");
                    }
                    JObject jsonData = new JObject();
                    JObject strParams = new JObject();
                    // Reuses the switch values for type 55: account "1", option "1", operation
                    // type "09", and the note set there.
                    JArray dataAccts = new JArray
                    {
                        new JObject
                        {
                            {
                                "AccountId",
                                AccountIdD
                            },
                            {
                                "FOption",
                                FOptionD
                            },
                            {
                                "FOperValue",
                                Convert.ToString(amt)
                            }
                        }
                    };
                    strParams.Add("BranchNumber", BranchNumber);
                    strParams.Add("CardNo", guestCardNo);
                    strParams.Add("BillNo", posBillNo + "00005");
                    strParams.Add("TicketNo", "FCouponId");
                    strParams.Add("FOperType", FOperTypeD);
                    strParams.Add("Note", noteD);
                    strParams.Add("dataAccts", dataAccts);
                    jsonData.Add("strParams", strParams);
                    jsonData.Add("TransSerial", posFlowId + "00005");
                    jsonData.Add("TimeStamp", DateTime.Now.ToString("yyyyMMddHHmmss"));
                    jsonData.Add("dataCenterID", VIPCardService.dataCenterID);
                    jsonData.Add("userName", VIPCardService.userName);
                    jsonData.Add("passWord", VIPCardService.passWord);
                    jsonData.Add("userToken", "");
                    jsonData.Add("isEncrypt", false);
                    string sendData = "Params=" + jsonData.ToString();
                    try
                    {
                        using (HttpWebResponse responses = VIPCardService.CreateHttpResponse(VIPCardService.CardAcctTransURLs, sendData, VIPCardService.post, false))
                        using (var reader = new StreamReader(responses.GetResponseStream(), Encoding.GetEncoding("UTF-8")))
                        {
                            string ret = reader.ReadToEnd();
                        }
                    }
                    catch (Exception)
                    {
                        // Same wrapping as the other legs: the fixed message replaces the original
                        // exception.
                        throw new Exception("账单交易积分支付冲正失败!");
                    }
                }
            }
            // Read again after all legs, so the record below can compare the figures before and
            // after the reversal.
            var rre = VIPCardService.FCORED(ctx, cardid);
            var dde = VIPCardService.FCOREQ(ctx, cardid);
            // Principal balance is reported equal to the current balance, and present balance is
            // fixed at 0, both before and after.
            datas.Add(new JObject
            {
                {
                    "FOrgId",
                    orgId
                },
                {
                    "FPOSFlowId",
                    posFlowId
                },
                {
                    "FGuestCardId",
                    cardid
                },
                {
                    "FCardNumber",
                    guestCardNo
                },
                {
                    "FDirectionId",
                    1
                },
                {
                    "FLastCurrentBalance",
                    lastBalance
                },
                {
                    "FLastPrincipalBalance",
                    lastBalance
                },
                {
                    "FLastPresentBalance",
                    0d
                },
                {
                    "FLastAccumulativeTotalScore",
                    lastScore
                },
                {
                    "FLastUsableTotalScore",
                    lastScore
                },
                {
                    "FCurrentBalance",
                    rre
                },
                {
                    "fprincipalbalance",
                    rre
                },
                {
                    "fpresentbalance",
                    0d
                },
                {
                    "fconsumescore",
                    dde - lastScore
                },
                {
                    "fusabletotalscore",
                    dde
                }
            });
        }

        /// <summary>
        /// Runs each statement with DBUtils.Execute in list order and adds up the counts it
        /// returns. An empty list gives 0. If a statement throws, the loop stops and the statements
        /// before it have already run.
        /// </summary>
        private static int ExecuteSqlObjects(Context ctx, List<SqlObject> sqlObjects)
        {
            // Captured by the delegate below, so each Execute result adds to this total.
            int returnVal = 0;
            sqlObjects.ForEach(delegate (SqlObject item)
            {
                // Each SqlObject supplies its own SQL text and parameters. For example, statements
                // returning 2, 0 and 3 give 5.
                returnVal += DBUtils.Execute(ctx, item.Sql, item.Param);
            });
            // The sum of the counts, not the number of statements: three statements can return 0.
            return returnVal;
        }
    }
}
