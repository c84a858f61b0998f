/*
 * Processes one card transaction request: it validates the posted JSON, changes the balances of
 * one or more accounts on a VIP card and consumes a gift ticket, with every write inside one new
 * transaction. ConsumeCardls passes the posted token's text to k3retailBissiness1, stores that
 * method's returned string in res.ErrorMessage, and logs the elapsed time together with the
 * request. k3retailBissiness1 fills a JObject with Result, Message and Data. It returns an empty
 * string on success, the JSON text of that object when a request is rejected, and the exception
 * text when anything throws. Validation stops at the first failing field, and each account is
 * checked for card status, freeze, validity dates, balance and branch before it is written.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
//餐饮API
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.ExchangeData;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.Workflow.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Common.BusinessEntity;

namespace IxbeNo.DE.App.Core.RETAIL
{
    internal static partial class VIPCardService
    {
        /// <summary>
        /// 消费
        /// </summary>
        internal static ResponseInfo ConsumeCardls(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            // start is taken before the token is handled, so the logged duration covers parsing,
            // validation and every database write.
            DateTime start = DateTime.Now;
            List<long> saleIds = new List<long>();
            string posFlowId = string.Empty;
            // The delegate receives the parsed request. Whatever k3retailBissiness1 returns
            // replaces res.ErrorMessage, so an empty string there means success and JSON or
            // exception text means failure.
            ContactExtension.HandleToken(contactInfo.PostData, delegate (JToken paramData)
            {
                // result gets a fresh JObject before each call, so k3retailBissiness1 writes
                // Result, Message and Data into an empty object.
                result = new JObject();

                string strParams = paramData.ToString();
                res.ErrorMessage= k3retailBissiness1(ctx, strParams, result);
            });
            // Logs the elapsed seconds with two decimals, e.g. 0.4367 seconds is written as
            // "0.44s-", followed by the serialized contactInfo.
            Logger.Info("CY_ConsumeCard", string.Format("{0}s-{1}", (DateTime.Now - start).TotalSeconds.ToString("F"), KDObjectConverter.SerializeObject(contactInfo)));
            return res;
        }
        #region 会员卡
         /// <summary>
         /// result starts with Result false and an empty Message. Each rejection sets Message and
         /// returns result.ToString(). On success it sets Result true and Data to the list of
         /// accounts, then returns an empty string. Any exception is caught and its full text is
         /// returned, so it is never thrown to the caller.
         /// </summary>
         internal static string k3retailBissiness1(Context ctx, string strParams, JObject result)
        {
            try
            {
                string FCardNumber = "";
                string BranchNumber = "";
                long BranchID = 0;
                string sFBillNO = "";
                string FOperType = "";
                string Note = "";
                string AccountId = "";
                string FOption = "";
                string FOperValue = "";
                string sNote = "消费";
                decimal iFOperValue = 0;
                decimal oFOperValue = 0;
                decimal AddValue = 0;
                decimal BalValue = 0;
                string sTicketNo = "", sSettleAmt = "", TicketStatus = "";
                string sSql = "";
                string sTransSerial = "";
                // These defaults make every early return report failure; only the end of the
                // method sets Result to true.
                result["Result"] = false;
                result["Message"] = "";
                JObject jd = JObject.Parse(strParams);
                // The server's system time, not the local clock, drives the validity checks and
                // becomes the business and record date of each action row.
                ITimeService ts = Kingdee.BOS.Contracts.ServiceFactory.GetTimeService(ctx);
                DateTime systemDate = ts.GetSystemDateTime(ctx);
                BranchNumber = Convert.ToString(jd["BranchNumber"]);
                if (string.IsNullOrWhiteSpace(BranchNumber))
                {
                    result["Message"] = "参数【BranchNumber：门店编码】未设置！";
                    return result.ToString();
                }
                // ExecuteScalar with default 0 yields 0 when no branch has this number, and the
                // next check treats that as unknown.
                BranchID = DBUtils.ExecuteScalar<long>(ctx, "select FID from CMK_LS_Branch where FNUMBER = @FNumber", 0, new SqlParam("@FNumber", KDDbType.String, BranchNumber));
                if (BranchID == 0)
                {
                    result["Message"] = "参数【BranchNumber：门店编码】在系统中不存在！";
                    return result.ToString();
                }
                FCardNumber = Convert.ToString(jd["CardNo"]);
                if (string.IsNullOrWhiteSpace(FCardNumber))
                {
                    result["Message"] = "参数【CardNo：卡号】未设置！";
                    return result.ToString();
                }
                sFBillNO = Convert.ToString(jd["BillNo"]);
                if (string.IsNullOrWhiteSpace(sFBillNO))
                {
                    result["Message"] = "参数【BillNo：交易单号】未设置！";
                    return result.ToString();
                }
                FOperType = Convert.ToString(jd["FOperType"]);
                if (string.IsNullOrWhiteSpace(FOperType))
                {
                    result["Message"] = "参数【FOperType：业务类型】未设置！";
                    return result.ToString();
                }
                // Exact string comparison admits only 03, 04, 05, 06, 08 and 09; "07" or "3" is
                // rejected.
                if (FOperType != "03" && FOperType != "04" && FOperType != "05" && FOperType != "06" && FOperType != "08" && FOperType != "09")
                {
                    result["Message"] = "参数【FOperType：业务类型】设置错误！";
                    return result.ToString();
                }
                Note = Convert.ToString(jd["Note"]);
                // When the caller sends no Note, a default text is built with the operation name
                // in brackets, e.g. type 04 appends 【充值】.
                if (string.IsNullOrWhiteSpace(Note))
                {
                    Note = "餐饮内部对接零售卡交易接口生成";
                    switch (FOperType)
                    {
                        case "03":
                            sNote = "消费";
                            break;
                        case "04":
                            sNote = "充值";
                            break;
                        case "05":
                            sNote = "积分返利";
                            break;
                        case "06":
                            sNote = "积分转储值";
                            break;
                        case "08":
                            sNote = "金额调整";
                            break;
                        case "09":
                            sNote = "积分调整";
                            break;
                        default:
                            break;
                    }
                    Note = string.Format("{0}【{1}】", Note, sNote);
                }
                // dataAccts must be a non-empty JSON array. An object or string there gives null
                // from the as cast and is rejected the same way as a missing value.
                JArray accounts = jd["dataAccts"] as JArray;
                if (accounts == null || accounts.Count == 0)
                {
                    result["Message"] = "参数【dataAccts：卡账户数据包】未设置！";
                    return result.ToString();
                }
                sFBillNO = Convert.ToString(jd["BillNo"]);
                if (string.IsNullOrWhiteSpace(sFBillNO))
                {
                    result["Message"] = "参数【BillNo：单据编号】未设置！";
                    return result.ToString();
                }
                Note = Convert.ToString(jd["Note"]);
                if (string.IsNullOrWhiteSpace(Note))
                {
                    Note = "餐饮调用礼券消费接口调用生成";
                }
                sTicketNo = Convert.ToString(jd["TicketNo"]);
                if (string.IsNullOrWhiteSpace(sTicketNo))
                {
                    result["Message"] = "参数【TicketNo：礼券编号】未设置！";
                    return result.ToString();
                }
                decimal iSettleAmt = 0;
                sSettleAmt = Convert.ToString(jd["SettleAmt"]);
                // SettleAmt may be zero but not negative or non-numeric; "-1" and "abc" both fail
                // here.
                if (!decimal.TryParse(sSettleAmt, out iSettleAmt) || iSettleAmt < 0)
                {
                    result["Message"] = "参数【SettleAmt：付款金额】设置错误！";
                    return result.ToString();
                }
                // Only status A lets the ticket be consumed. C, B, O and E each set their own
                // message. Any other status returns with Result false and an empty Message.
                TicketStatus = getTicketStatus(ctx, sTicketNo);
                if (!TicketStatus.Equals("A"))
                {
                    switch (TicketStatus)
                    {
                        case "C":
                            result["Result"] = false;
                            result["Message"] = "礼券消费失败，原因：该礼券已经消费，不允许重复提交！";
                            break;
                        case "B":
                            result["Result"] = false;
                            result["Message"] = "礼券消费失败，原因：该礼券已经回收。";
                            break;
                        case "O":
                            result["Result"] = false;
                            result["Message"] = "礼券消费失败，原因：该礼券已经过期。";
                            break;
                        case "E":
                            result["Result"] = false;
                            result["Message"] = "礼券消费失败，原因：该礼券为未发行。";
                            break;
                    }
                    return result.ToString();
                }
                // infolist gathers one entry per processed account and becomes result Data on
                // success.
                JArray infolist = new JArray();
                // RequiresNew opens a transaction apart from any ambient one. Complete runs only
                // after every account and the ticket are written. An early return inside the loop
                // leaves the scope without it, and as with TransactionScope its work is then not
                // committed.
                using (KDTransactionScope t = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
                {
                    foreach (JToken jt in accounts)
                    {
                        JObject j = (JObject)jt;

                        // Each account entry is validated separately. A bad entry that follows
                        // accounts already written ends the request inside the open transaction.
                        AccountId = Convert.ToString(j["AccountId"]);
                        if (string.IsNullOrWhiteSpace(AccountId))
                        {
                            result["Message"] = "参数【AccountId：卡账户】未设置！";
                            return result.ToString();
                        }
                        FOption = Convert.ToString(j["FOption"]);
                        if (string.IsNullOrWhiteSpace(FOption))
                        {
                            result["Message"] = "参数【FOption：发生方向】未设置！";
                            return result.ToString();
                        }
                        // FOption is compared as a string, so only "1" and "-1" pass; "+1" or
                        // "1.0" are rejected.
                        if (FOption != "1" && FOption != "-1")
                        {
                            result["Message"] = "参数【FOption：发生方向】设置错误，只能为 1 或者 -1 ！";
                            return result.ToString();
                        }
                        FOperValue = Convert.ToString(j["FOperValue"]);
                        if (string.IsNullOrWhiteSpace(FOperValue))
                        {
                            result["Message"] = "参数【FOperValue：发生额】未设置！";
                            return result.ToString();
                        }
                        // The amount must parse and be strictly positive. The direction comes only
                        // from FOption, so a debit is FOption -1 with a positive FOperValue.
                        if (!decimal.TryParse(FOperValue, out oFOperValue) || oFOperValue <= 0)
                        {
                            result["Message"] = "参数【FOperValue：发生额】设置错误，必须大于0 ！";
                            return result.ToString();
                        }

                        // The CASE turns status codes into display text, and the checks below
                        // compare against that text. A card passes only when FCARDSTATUS is A and
                        // FFreezeStatus is anything but B. A status outside the listed codes
                        // becomes NULL, which does not match and is rejected.
                        sSql = @"SELECT TOP 1 t1.FCardId, t1.FValidControl, t1.FDateStart, t1.FDateEnd, t2.FAcctValidCtrl, t2.FAcctDateStart, t2.FAcctDateEnd, t2.FValue, 
                                CASE t1.FCARDSTATUS WHEN 'E' THEN '空卡' WHEN 'A' THEN '正常' WHEN 'G' THEN '挂失' WHEN 'X' THEN '销户' WHEN 'T' THEN '退卡' END AS FCardStatus, 
                                t2.FAcctDateEnd, CASE FFreezeStatus WHEN 'B' THEN '冻结' ELSE '正常' END AS FFreezeStatus 
                            FROM CMK_T_VIP_CARD t1 INNER JOIN CMK_T_VIP_CARDACCTS t2 WITH (UPDLOCK, ROWLOCK) ON t1.FCardId = t2.FCardId WHERE t1.FNumber = @CardNumber AND t2.FAccountId = @AccountId ";
                        DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text,
                            new SqlParam("@CardNumber", KDDbType.String, FCardNumber),
                            new SqlParam("@AccountId", KDDbType.Int64, AccountId));
                        // No row means the card number and this account id do not occur together.
                        if (dc == null || dc.Count == 0)
                        {
                            result["Message"] = "未找到对应的卡号和卡账户信息，不允许交易！";
                            return result.ToString();
                        }
                        DynamicObject d = dc.First();

                        if (Convert.ToString(d["FCardStatus"]) != "正常")
                        {
                            result["Message"] = string.Format("当前卡状态为【{0}】，不允许交易！", Convert.ToString(d["FCardStatus"]));
                            return result.ToString();
                        }
                        if (Convert.ToString(d["FFreezeStatus"]) != "正常")
                        {
                            result["Message"] = "当前卡已冻结，不允许交易！";
                            return result.ToString();
                        }
                        // With FValidControl 1, the card is valid from FDateStart through FDateEnd
                        // inclusive, measured against system time. Any other value skips the
                        // check. The account dates below are checked the same way.
                        if (Convert.ToString(d["FValidControl"]) == "1")
                        {
                            if (Convert.ToDateTime(d["FDateStart"]) > systemDate || Convert.ToDateTime(d["FDateEnd"]) < systemDate)
                            {
                                result["Message"] =string.Format("当前卡不在有效期内，不允许交易！", Convert.ToString(d["FCardStatus"]));
                                return result.ToString();
                            }
                        }
                        if (Convert.ToString(d["FAcctValidCtrl"]) == "1")
                        {
                            if (Convert.ToDateTime(d["FAcctDateStart"]) > systemDate || Convert.ToDateTime(d["FAcctDateEnd"]) < systemDate)
                            {
                                result["Message"] =string.Format("当前账户不在有效期内，不允许交易！", Convert.ToString(d["FCardStatus"]));
                                return result.ToString();
                            }
                        }
                        // Only debits are checked against the balance. With FValue 100 and FOption
                        // -1, an FOperValue of 120 fails, while 100 is allowed and leaves 0.
                        if (FOption == "-1" && oFOperValue > Convert.ToDecimal(d["FValue"]))
                        {
                            result["Message"] = "提交订单失败：积分不足！";
                            return result.ToString();
                        }
                        // The branch check runs once per account, though it depends only on branch
                        // and card. result is passed in, and on false it is returned as it stands.
                        if (!CheckCardUseBranch(ctx, BranchID, FCardNumber, result))
                        {
                            return result.ToString();
                        }
                        long FCardId = Convert.ToInt64(d["FCardId"]);
                        decimal OldValue = Convert.ToDecimal(d["FValue"]);
                        // Example: OldValue 100 and FOperValue 30 give BalValue 130 for FOption 1
                        // and 70 for FOption -1.
                        BalValue = FOption == "1" ? OldValue + oFOperValue : OldValue - oFOperValue;

                        List<SqlParam> sqlParam = new List<SqlParam>();
                        // A credit of operation type 04 to account 2 goes to the recharge
                        // procedure, with the amount passed as both recharge value and total.
                        // Every other combination updates the balance directly and writes an
                        // action row here.
                        if (FOperType == "04" && AccountId == "2" && FOption == "1")
                        {
                            sSql = @"EXEC CMK_PR_POSVIPCardRecharge @UserID, 0, @CardNumber, @CardAccID, @BranchID, @RechargeValue, 0, @RechargeValue, 1, 0, 0, @TransSerial, @Note, 0, 0, 0, @FBillNO ";
                            sqlParam = new List<SqlParam>();
                            sqlParam.Add(new SqlParam("@UserID", KDDbType.Int64, ctx.UserId));
                            sqlParam.Add(new SqlParam("@CardNumber", KDDbType.String, FCardNumber));
                            sqlParam.Add(new SqlParam("@CardAccID", KDDbType.Int64, 2));
                            sqlParam.Add(new SqlParam("@BranchID", KDDbType.Int64, BranchID));
                            sqlParam.Add(new SqlParam("@RechargeValue", KDDbType.Decimal, oFOperValue));
                            sqlParam.Add(new SqlParam("@TransSerial", KDDbType.String, sTransSerial));
                            sqlParam.Add(new SqlParam("@Note", KDDbType.String, Note));
                            sqlParam.Add(new SqlParam("@FBillNO", KDDbType.String, sFBillNO));
                            DBUtils.Execute(ctx, sSql, sqlParam);
                        }
                        else
                        {
                            // This second read has no locking hints. Its FValue is kept in
                            // AddValue and reported as OldGrowthvalue.
                            sSql = @"SELECT TOP 1 t1.FCardId, t1.FValidControl, t1.FDateStart, t1.FDateEnd, t2.FAcctValidCtrl, t2.FAcctDateStart, t2.FAcctDateEnd, t2.FValue, 
                                CASE t1.FCARDSTATUS WHEN 'E' THEN '空卡' WHEN 'A' THEN '正常' WHEN 'G' THEN '挂失' WHEN 'X' THEN '销户' WHEN 'T' THEN '退卡' END AS FCardStatus, 
                                t2.FAcctDateEnd, CASE FFreezeStatus WHEN 'B' THEN '冻结' ELSE '正常' END AS FFreezeStatus 
                            FROM CMK_T_VIP_CARD t1 INNER JOIN CMK_T_VIP_CARDACCTS t2 ON t1.FCardId = t2.FCardId WHERE t1.FNumber = @CardNumber AND t2.FAccountId = @AccountId ";
                            DynamicObjectCollection cardAccounts = DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text,
                                new SqlParam("@CardNumber", KDDbType.String, FCardNumber),
                                new SqlParam("@AccountId", KDDbType.Int64, AccountId));
                            DynamicObject cardAccount = cardAccounts.First();
                            AddValue = Convert.ToDecimal(cardAccount["FValue"]);
                            // This overwrites the balance with the value computed from the earlier
                            // read, rather than adding to it in SQL. That read holds an update lock
                            // on the account row, so no concurrent change can come in between.
                            sSql = @"UPDATE CMK_T_VIP_CARDACCTS SET FValue = @BalValue WHERE FCardId = @FCardId AND FACCOUNTID = @CardAccID ";
                            sqlParam = new List<SqlParam>();
                            sqlParam.Add(new SqlParam("@FCardId", KDDbType.Int64, FCardId));
                            sqlParam.Add(new SqlParam("@CardAccID", KDDbType.Int64, AccountId));
                            sqlParam.Add(new SqlParam("@BalValue", KDDbType.Decimal, BalValue));
                            DBUtils.Execute(ctx, sSql, sqlParam);

                            // The sequence procedure supplies the next id for
                            // CMK_VIP_T_CardAction; the first column of its first row becomes the
                            // new row's FID.
                            sSql = @"EXEC CMK_PR_GetTableSequence @TableName = 'CMK_VIP_T_CardAction', @Count = 1 ";
                            DynamicObjectCollection sequenceRows = DBUtils.ExecuteDynamicObject(ctx, sSql);

                            // INSERT ... SELECT copies the card's level, status, freeze and
                            // validity fields from CMK_T_VIP_CARD into the action row. The log
                            // thus records the card's state at the time of the transaction, beside
                            // the amount, direction and new balance.
                            sSql = @"INSERT INTO CMK_VIP_T_CardAction (FID, FFORMID, FBILLID, FBILLNO, FBIZTYPE, FORGID, FBRANCHID, FCARDID, FMEMBERID, FACCOUNTID, FOPTION, FOPERVALUE, FBALANCE, FBIZDATE, FRECORDDATETIME, 
			                    FCARDLEVELID, FCARDSTATUS, FFREEZESTATUS, FVALIDCONTROL, FDATESTART, FDATEEND, FCONSUMBYPWD, FOPERATIONTYPE, FOPERATORID, FPOSID, FNOTE, FTRANSSERIAL)
			                    SELECT @FID, 'CMK_VIP_CardActionFlow', 0, @FBillNO, '', @OrgID, @BranchID, FCardID, FVIPMEMBERID, @CardAccID, @FOption, @OperValue, @BalValue, 
			                    @Date, @Date, FCARDLEVELID, FCARDSTATUS, FFREEZESTATUS, FVALIDCONTROL, FDATESTART, FDATEEND, '', @OperType, @UserID, 0, @Note, @TransSerial  
		                    FROM CMK_T_VIP_CARD WHERE FCardID = @FCardID ";
                            sqlParam = new List<SqlParam>();
                            sqlParam.Add(new SqlParam("@FID", KDDbType.Int64, sequenceRows.First()[0]));
                            sqlParam.Add(new SqlParam("@FCardId", KDDbType.Int64, FCardId));
                            sqlParam.Add(new SqlParam("@CardAccID", KDDbType.Int64, AccountId));
                            sqlParam.Add(new SqlParam("@UserID", KDDbType.Int64, ctx.UserId));
                            sqlParam.Add(new SqlParam("@OrgID", KDDbType.Int64, ctx.CurrentOrganizationInfo.ID));
                            sqlParam.Add(new SqlParam("@BranchID", KDDbType.Int64, BranchID));
                            sqlParam.Add(new SqlParam("@FOption", KDDbType.String, FOption));
                            sqlParam.Add(new SqlParam("@OperValue", KDDbType.Decimal, oFOperValue));
                            sqlParam.Add(new SqlParam("@BalValue", KDDbType.Decimal, BalValue));
                            sqlParam.Add(new SqlParam("@OperType", KDDbType.String, FOperType));
                            sqlParam.Add(new SqlParam("@Date", KDDbType.DateTime, systemDate));
                            sqlParam.Add(new SqlParam("@FBillNO", KDDbType.String, sFBillNO));
                            sqlParam.Add(new SqlParam("@Note", KDDbType.String, Note));
                            sqlParam.Add(new SqlParam("@TransSerial", KDDbType.String, sTransSerial));
                            DBUtils.Execute(ctx, sSql, sqlParam);
                        }

                        // Each entry reports the account, its balance before and after, and the
                        // AddValue and iFOperValue values held during this pass.
                        JObject info = new JObject();
                        info.Add("AccountId", AccountId);
                        info.Add("OldValue", OldValue);
                        info.Add("BalValue", BalValue);
                        info.Add("OldGrowthvalue", AddValue);
                        info.Add("Growthvalue", iFOperValue);
                        infolist.Add(info);
                    }

                    // The ticket is consumed once per request, after all accounts and inside the
                    // same transaction. An exception from the procedure skips Complete and goes to
                    // the catch below.
                    List<SqlParam> ticketParams = new List<SqlParam>();
                    string ticketSql = @"EXEC CMK_PR_WebTicketConsume @BranchID, @BillNo, @TicketNo, @SettleAmt, 0, 0, 0, @UserID,@TransSerial,@Note ";
                    ticketParams.Add(new SqlParam("@BranchID", KDDbType.String, BranchID));
                    ticketParams.Add(new SqlParam("@BillNo", KDDbType.String, sFBillNO));
                    ticketParams.Add(new SqlParam("@TicketNo", KDDbType.String, sTicketNo));
                    ticketParams.Add(new SqlParam("@SettleAmt", KDDbType.Decimal, iSettleAmt));
                    ticketParams.Add(new SqlParam("@UserID", KDDbType.Int64, ctx.UserId));
                    ticketParams.Add(new SqlParam("@TransSerial", KDDbType.String, sTransSerial));//交易流水号
                    ticketParams.Add(new SqlParam("@Note", KDDbType.String, Note));
                    DBUtils.Execute(ctx, ticketSql, ticketParams.ToArray());

                    // Reached only when every account and the ticket were written without an early
                    // return or exception.
                    t.Complete();
                }
                // These fields are set after the scope is disposed, so success is reported only
                // once the transaction has closed without an exception.
                result["Result"] = true;
                result["Message"] = "交易成功";
                result["Data"] = infolist;

                // An empty string tells ConsumeCardls that no error occurred; the success details
                // are carried only in result.
                return string.Empty;
            }
            catch (Exception ex)
            {
              
                // Any exception, including one raised while the transaction is open, returns its
                // full text, which ends up in res.ErrorMessage.
                return ex.ToString();
            }
        }
        #endregion
    }
}
