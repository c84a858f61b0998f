/*
 * Runs online payments for DE_SCMS_ApplyGools source bills and stored-value recharge bills. It
 * opens each payment with the provider object that OnlinePayFactory returns, records the attempt,
 * and later confirms the outcome by querying the provider before it writes a payment entry and
 * audits the bill. Source-bill payments are tracked in JALMEREN_Mobile_OnlinePayDetail records
 * keyed by their serial number. Recharges keep their serial number in FMerOrderId on
 * T_MOB_RechargeBill. Confirmation comes from three places that share the same steps: a client
 * status query, a provider callback and a batch sweep over unpaid rows from the last seven days.
 * Most entries first store their Context, and where given their HttpContext, in instance fields
 * that every private helper reads.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Common;
using IxbeNo.DE.SCM.App.Core.OnlinePay;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using IxbeNo.DE.SCM.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Web;

namespace IxbeNo.DE.SCM.App.Core {
    /// <summary>
    /// Implements IOnlinePayService. One instance keeps ctx and httpContext from the latest entry
    /// call, and the private query, save and audit helpers read those fields instead of taking them
    /// as parameters.
    /// </summary>
    [HotUpdate]
    public class OnlinePayService : IOnlinePayService {
        /// <summary>
        /// Form identifier of the recharge bill, used to save, submit, load and audit recharge
        /// bills; Recharge also writes the same literal into payParm.FormId.
        /// </summary>
        private static string FormRecharge = "JALMEREN_Mobile_RechargeBill";
        /// <summary>
        /// Log category passed to every Logger.Error call in this class.
        /// </summary>
        private static string LogSystem = "OnlinePayService";
        /// <summary>
        /// Status code that marks a successful payment in provider results and in stored records;
        /// unpaid rows are written and filtered as "00".
        /// </summary>
        private static string PaySuccess = "01";
        /// <summary>
        /// Lifetime in seconds of the two cache entries written by SetCallBackParam: 180 seconds,
        /// which TimeSpan.FromSeconds turns into three minutes.
        /// </summary>
        private static double CacheExpire = 180;
        /// <summary>
        /// Context of the current call. GetApplyGools, AuditBill, UpdateTransStatus and the other
        /// helpers read it, so each entry assigns it before any helper runs.
        /// </summary>
        private Context ctx;
        /// <summary>
        /// Request of the current call. SetCallBackParam builds the notify URL from its
        /// Request.Url, so it must be set before that helper runs; only the four entries that take
        /// an HttpContext assign it.
        /// </summary>
        private HttpContext httpContext;

        /// <summary>
        /// 在线支付
        /// </summary>
        /// <param name="posData">发起支付请求参数</param>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        public JSONObject OnlinePay(string posData, Context ctx, HttpContext httpContext) {
            // Both fields are set first because the account lookup, the record save and the
            // callback setup below all read them.
            this.ctx = ctx;
            this.httpContext = httpContext;
            PayParameter payParm = null;
            // A malformed body is logged together with the raw posData and answered with a wrapped
            // error, so no record is created.
            try {
                payParm = KDObjectConverter.DeserializeObject<PayParameter>(posData);
            } catch (Exception ex) {
                Logger.Error(LogSystem, $"请求参数错误，反序列化异常,请求数据为{posData}", ex);
                return MobileCommonService.WrapError($"请求参数错误，反序列化异常。");
            }

            // 创建支付对象
            AbstractPay pay = OnlinePayFactory.CreateOnlinePay(ctx, (PayType)payParm.PayType, payParm.SettleTypeId);
            // 验证总部账户设置
            HQReceiptAccountService hqService = new HQReceiptAccountService();
            // The receipt account is found by organization and settle type and is validated by the
            // chosen provider before anything is written. A validation exception becomes an error
            // response that carries its message.
            DynamicObject hqAccount = hqService.LoadHQReceiptAccount(ctx, payParm.OrgId, payParm.SettleTypeId);
            try {
                pay.ValidateHQReceiptAccount(hqAccount);
            } catch (Exception ex) {
                string errMsg = $"总部收款账户设置错误，{ex.Message}";
                return MobileCommonService.WrapError(errMsg);
            }
            // 获取门店要货申请单
            DynamicObject applyGools = GetApplyGools(payParm.SrcBillId);
            if (applyGools == null)
                return MobileCommonService.WrapError($"找不到内码为{payParm.SrcBillId}的门店要货申请单");
            string storeSrcBillNo = applyGools["FBillNo"].ToString();
            long currencyId = Convert.ToInt64(applyGools["FCurrencyId"]);
            // 保存在线支付记录
            long receiptAccountId = Convert.ToInt64(hqAccount["FID"]);
            int receiptOrgId = Convert.ToInt32(hqAccount["FRECEIPTORGID"]);
            // saveOnlinePayDetail writes an unpaid ("00") record and returns its new serial
            // number. That number becomes MerOrderId, and QueryOrder, the callback and the sweep
            // all find the record again by matching it in FTranSerialNo.
            string tranSerialNo = saveOnlinePayDetail(payParm, storeSrcBillNo, receiptAccountId, receiptOrgId, currencyId);
            payParm.MerOrderId = tranSerialNo;
            payParm.ReceiptAccountId = Convert.ToInt32(hqAccount["FId"]);
            // 获取回调参数
            SetCallBackParam(payParm.FormId, Convert.ToString(hqAccount["FPayId"]), Convert.ToString(hqAccount["FPaySecret"]),
                out string noticefyUrl, out string attach);
            // NotifyUrl and Attach come from SetCallBackParam just above, which also caches ctx
            // for three minutes under the key carried in Attach.
            payParm.NotifyUrl = noticefyUrl;
            payParm.Attach = attach;
            // The provider is called last, after the record exists, so any later status check has
            // a row to match. The provider result is wrapped into the mobile JSON shape.
            PayResult result = pay.Pay(ctx, payParm, httpContext);
            return OnlinePayWrapResult.WrapPayResult(result);
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="posData"></param>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        public JSONObject Recharge(string posData, Context ctx, HttpContext httpContext) {
            this.ctx = ctx;
            this.httpContext = httpContext;
            PayParameter payParm = new PayParameter();
            // Request fields come from the Model object. FRechargeAmount arrives as a string:
            // "50.00" converts to 50.00m, and a value that cannot be parsed throws here. The same
            // whole posData is later handed to the save service to build the bill.
            JSONObject jData = JSONObject.Parse(posData).GetJSONObject("Model");

            // FRechargeOrgId is an object whose FOrgId holds the organization id.
            payParm.OrgId = jData.GetJSONObject("FRechargeOrgId").GetLong("FOrgId");
            payParm.PayType = jData.GetInt("PayType");
            payParm.PayAmount = Convert.ToDecimal(jData.GetString("FRechargeAmount"));
            payParm.OperateSystem = jData.GetString("FOperateSystem");
            payParm.MobileAppType = jData.GetInt("FMobileAppType");
            payParm.SettleTypeId = jData.GetInt("SettleTypeId");
            payParm.OrderName = jData.GetString("OrderName");

            // 创建支付对象
            AbstractPay pay = OnlinePayFactory.CreateOnlinePay(ctx, (PayType)payParm.PayType, payParm.SettleTypeId);
            // 验证总部账户设置
            HQReceiptAccountService hqService = new HQReceiptAccountService();
            // As in OnlinePay, the account is validated before the recharge bill is created, so a
            // bad account setup leaves no bill behind.
            DynamicObject hqAccount = hqService.LoadHQReceiptAccount(ctx, payParm.OrgId, payParm.SettleTypeId);
            try {
                pay.ValidateHQReceiptAccount(hqAccount);
            } catch (Exception ex) {
                string errMsg = $"总部收款账户设置错误，{ex.Message}";
                return MobileCommonService.WrapError(errMsg);
            }
            // 创建充值单
            JSONObject createRechargeBillRes = createRechargeBill(posData);
            if (createRechargeBillRes.GetInt("code") != 0)
                return createRechargeBillRes;
            long billId = createRechargeBillRes.GetLong("data");
            // 生成支付流水号并更新充值单
            string merOrderId = OnlinePayHelper.GetPaySerialNo("CZD");
            // The generated serial number (prefix "CZD") is written into FMerOrderId.
            // GetRechargeBill, the recharge callback and the recharge sweep find the bill by this
            // value.
            string updSql = $"update T_MOB_RechargeBill set FMerOrderId = '{merOrderId}' where FId = {billId}";
            DBUtils.Execute(this.ctx, updSql);
            // 设置在线支付参数
            payParm.MerOrderId = merOrderId;
            // The recharge form id ends up in Attach through SetCallBackParam, next to the cached
            // context key.
            payParm.FormId = "JALMEREN_Mobile_RechargeBill";
            payParm.SrcBillId = billId;
            payParm.ReceiptAccountId = Convert.ToInt32(hqAccount["FID"]);
            // 获取回调参数
            SetCallBackParam(payParm.FormId, Convert.ToString(hqAccount["FPayId"]), Convert.ToString(hqAccount["FPaySecret"]),
                out string noticefyUrl, out string attach);
            payParm.NotifyUrl = noticefyUrl;
            payParm.Attach = attach;
            // 请求在线支付
            PayResult result = pay.Pay(ctx, payParm, httpContext);
            return OnlinePayWrapResult.WrapPayResult(result);
        }

        /// <summary>
        /// 查询支付状态
        /// </summary>
        /// <param name="posData">查询支付状态请求参数</param>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        public JSONObject QueryOrder(string posData, Context ctx, HttpContext httpContext) {
            this.ctx = ctx;
            this.httpContext = httpContext;
            // Unlike OnlinePay, this deserialization has no try block, so an exception from a
            // malformed body propagates to the caller.
            QueryOrderParameter queryOrderParm = KDObjectConverter.DeserializeObject<QueryOrderParameter>(posData);
            // MerOrderId from the request is matched against the record's FTranSerialNo, which is
            // the serial number OnlinePay generated.
            DynamicObject onlinePayBill = getOnlinePayDetail(queryOrderParm.MerOrderId);
            if (onlinePayBill == null)
                return MobileCommonService.WrapError("在线支付单不存在，请重新支付");
            //已完成，无需再处理
            if (Convert.ToBoolean(onlinePayBill["FIsFinish"])) {
                // A finished record is answered from its stored PayStatus and PayAmount without
                // contacting the provider, so polls after success make no provider call.
                JSONObject queryOrderRes = new JSONObject();
                queryOrderRes.Add("kdTransStatus", onlinePayBill["PayStatus"].ToString());
                queryOrderRes.Add("merOrderId", queryOrderParm.MerOrderId);
                queryOrderRes.Add("transAmt", Convert.ToDecimal(onlinePayBill["PayAmount"]));
                return MobileCommonService.WrapSuccess(queryOrderRes);
            }
            // 创建支付对象
            int settlePayTypeId = Convert.ToInt32(onlinePayBill["FSettleTypeId_Id"]);
            // Provider type, settle type and receipt account are taken from the stored record
            // rather than from the request, so the query goes to the same provider and account
            // that took the payment.
            int payType = Convert.ToInt32(onlinePayBill["PayMode"]);
            int receiptAccountId = Convert.ToInt32(onlinePayBill["FReceiptAccountId_Id"]);
            AbstractPay pay = OnlinePayFactory.CreateOnlinePay(ctx, (PayType)payType, settlePayTypeId);
            // 获取参数
            queryOrderParm.ReceiptAccountId = receiptAccountId;
            queryOrderParm.PayType = payType;
            queryOrderParm.SettleTypeId = settlePayTypeId;
            // Asks the provider for the current status of this merchant order id.
            QueryOrderResult result = pay.QueryOrder(ctx, queryOrderParm, httpContext);
            //支付成功保存源单付款记录
            if (result.IsSuccess && result.TransStatus == PaySuccess) {
                // On status "01" the payment entry is added to the source bill and the record is
                // marked finished in one transaction, and then the source bill is audited. An
                // audit failure is only logged, and the caller still gets the successful query
                // result.
                SaveApplyGoolsPayment(onlinePayBill);
                // 审核源单
                JSONObject auditRes = AuditBill("DE_SCMS_ApplyGools", Convert.ToInt64(onlinePayBill["SourceBillId"]));
                if (auditRes.GetInt("code") != 0)
                    Logger.Error(LogSystem, $"查询订单接口-支付成功，但门店要货申请单{onlinePayBill["SourceBillNo"]}审核失败：{auditRes["msg"]}");
            }
            return OnlinePayWrapResult.WrapQueryOrderResult(result);
        }

        /// <summary>
        /// 查询充值支付状态
        /// </summary>
        /// <param name="posData">查询支付状态请求参数</param>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        public JSONObject QueryRechargeOrder(string posData, Context ctx, HttpContext httpContext) {
            this.ctx = ctx;
            this.httpContext = httpContext;
            JSONObject jData = new JSONObject();
            // The order id is read from the MerOrderIds key as one string and matched exactly
            // against FMerOrderId.
            string merOrderId = JSONObject.Parse(posData).GetString("MerOrderIds");
            DynamicObject onlinePayBill = GetRechargeBill(merOrderId);
            if (onlinePayBill == null)
                return MobileCommonService.WrapError("订单不存在，请重新进行充值操作");
            // A bill counts as finished only when document status is "C" and transaction status is
            // "01"; if either differs, the request goes on to the provider.
            string documentStatus = onlinePayBill["FDocumentStatus"].ToString();
            string transStatus = onlinePayBill["FTransStatus"].ToString();
            //已完成，无需再处理
            if (documentStatus == "C" && transStatus == PaySuccess) {
                jData.Add("kdTransStatus", onlinePayBill["FTransStatus"].ToString());
                jData.Add("merOrderId", merOrderId);
                jData.Add("transAmt", Convert.ToDecimal(onlinePayBill["FRechargeAmount"]));
                // For a finished bill the balance is reported as read from the joined account row,
                // with no recharge amount added, unlike the success branch below.
                jData.Add("availableAmount", Convert.ToDecimal(onlinePayBill["FCurrentBalance"]));

                jData = MobileCommonService.WrapSuccess(jData);
                return jData;
            }
            // 创建支付对象
            int settlePayTypeId = Convert.ToInt32(onlinePayBill["FSETTLETYPEID"]);
            // Provider and settle type come from the bill's FPAYMODE and FSETTLETYPEID columns.
            // The receipt account id comes from the joined T_MOB_HQReceiptAccount row.
            int payType = Convert.ToInt32(onlinePayBill["FPAYMODE"]);
            AbstractPay pay = OnlinePayFactory.CreateOnlinePay(ctx, (PayType)payType, settlePayTypeId);
            // 获取参数
            QueryOrderParameter queryOrderParm = new QueryOrderParameter() {
                OrgId = Convert.ToInt64(onlinePayBill["FRechargeOrgId"]),
                MerOrderId = merOrderId,
                ReceiptAccountId = Convert.ToInt32(onlinePayBill["FReceiptAccountId"]),
                PayType = payType,
                SettleTypeId = settlePayTypeId
            };
            QueryOrderResult result = pay.QueryOrder(ctx, queryOrderParm, httpContext);
            jData = OnlinePayWrapResult.WrapQueryOrderResult(result);
            // Example: with FCurrentBalance 100 and FRechargeAmount 50, availableAmount is
            // reported as 150. The sum uses the values read before the status update, because the
            // balance row is not reloaded.
            if (result.IsSuccess && result.TransStatus == PaySuccess) {
                // 充值成功时电子钱包余额增加
                jData.GetJSONObject("data").Add("availableAmount", Convert.ToDecimal(onlinePayBill["FCurrentBalance"]) + Convert.ToDecimal(onlinePayBill["FRechargeAmount"]));
                // FTransStatus becomes "01" before the audit, so the bill drops out of the sweep's
                // "00" filter. If auditing fails, the document status is still not "C", so a later
                // query goes to the provider again and repeats the update and the audit.
                UpdateTransStatus(merOrderId, PaySuccess);
                // 审核充值单
                JSONObject submitRes = AuditBill(FormRecharge, Convert.ToInt64(onlinePayBill["FId"]));
                // An audit failure is logged only; the response still reports the provider's
                // success.
                if (submitRes.GetInt("code") != 0)
                    Logger.Error(LogSystem, $"查询订单接口-支付成功，但充值单{onlinePayBill["FBillNo"].ToString()}提交、审核失败：{submitRes["msg"]}");
            }
            return jData;
        }

        /// <summary>
        /// 申请退款
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="refundParameter">退款请求参数</param>
        /// <returns></returns>
        public JSONObject ApplyRefund(Context ctx, RefundParameter refundParameter) {
            // The refund is delegated to the provider for PayType and SettleTypeId. This method
            // assigns neither ctx nor httpContext and passes the httpContext field as it stands.
            AbstractPay pay = OnlinePayFactory.CreateOnlinePay(ctx, (PayType)refundParameter.PayType, refundParameter.SettleTypeId);
            RefundResult result = pay.Refund(ctx, refundParameter, httpContext);
            return OnlinePayWrapResult.WrapRefundResult(result);
        }

        /// <summary>
        /// 查询支付状态
        /// </summary>
        /// <param name="queryOrderParm">查询请求参数</param>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        public JSONObject QueryOrder(Context ctx, QueryOrderParameter queryOrderParm) {
            // Used by both callbacks and both sweeps. It sets only ctx, queries the provider with
            // the given parameters and wraps the result, so callers can read code and
            // data.kdTransStatus.
            this.ctx = ctx;
            AbstractPay pay = OnlinePayFactory.CreateOnlinePay(ctx, (PayType)queryOrderParm.PayType, queryOrderParm.SettleTypeId);
            QueryOrderResult result = pay.QueryOrder(ctx, queryOrderParm, httpContext);
            return OnlinePayWrapResult.WrapQueryOrderResult(result);
        }

        /// <summary>
        /// 查询退款状态
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="queryRefundParm">查询退款状态请求参数</param>
        /// <returns></returns>
        public JSONObject QueryRefund(Context ctx, QueryRefundParameter queryRefundParm) {
            // Sets only ctx, then passes the refund query to the provider picked by PayType and
            // SettleTypeId and wraps its result.
            this.ctx = ctx;
            AbstractPay pay = OnlinePayFactory.CreateOnlinePay(ctx, (PayType)queryRefundParm.PayType, queryRefundParm.SettleTypeId);
            QueryRefundResult result = pay.QueryRefund(ctx, queryRefundParm, httpContext);
            return OnlinePayWrapResult.WrapQueryRefundResult(result);
        }

        /// <summary>
        /// 固定回调接收url
        /// 回调成功返回一个JSON {"code":0,"message":"remark"}
        /// 否则成功调用，前端均默认为支付成功
        /// </summary>
        /// <param name="posData"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject CallBackHandOrder(string posData, Context ctx) {
            JSONObject jData = new JSONObject();
            // A payStatus other than "01" in the posted body is rejected at once, without touching
            // any record.
            string returnCode = JSONObject.Parse(posData).GetString("payStatus");
            if (returnCode != PaySuccess) {
                return MobileCommonService.WrapError("支付失败，请重新支付");
            } else {
                this.ctx = ctx;
                // The body is parsed a second time to read merOrderId, which is the payment
                // record's serial number.
                string merOrderId = JSONObject.Parse(posData).GetString("merOrderId");
                DynamicObject onlinePayBill = getOnlinePayDetail(merOrderId);
                if (onlinePayBill == null)
                    return MobileCommonService.WrapError($"在线支付信息不存在，商户订单号：{merOrderId}");
                string srcBillNo = onlinePayBill["SourceBillNo"].ToString();
                // A record already marked finished gets a success response, so repeated callbacks
                // for the same order add no second payment entry.
                if (Convert.ToBoolean(onlinePayBill["FIsFinish"])) {
                    return MobileCommonService.WrapSuccess(jData, 0, $"门店要货申请单{srcBillNo}已支付，无需处理");
                }
                // 向支付平台查询支付状态
                QueryOrderParameter queryOrderParm = new QueryOrderParameter(Convert.ToInt64(onlinePayBill["OrgId_Id"]), 0,
                    Convert.ToInt32(onlinePayBill["FSettleTypeId_Id"]), Convert.ToInt32(onlinePayBill["PayMode"]),
                    Convert.ToInt32(onlinePayBill["FReceiptAccountId_Id"]), merOrderId);
                // The posted status alone is not enough. The provider is queried with the record's
                // organization, settle type, pay mode and receipt account, and only a wrapped code
                // 0 with kdTransStatus "01" lets the payment be recorded.
                JSONObject queryRes = QueryOrder(ctx, queryOrderParm);
                if (queryRes.GetInt("code") != 0 || queryRes.GetJSONObject("data").GetString("kdTransStatus") != PaySuccess)
                    return MobileCommonService.WrapError($"支付状态未确认，商户订单号：{merOrderId}");
                // 保存源单付款记录
                SaveApplyGoolsPayment(onlinePayBill);

                // 审核源单
                long srcBillId = Convert.ToInt64(onlinePayBill["SourceBillId"]);
                // An audit failure still returns code 0, with the audit message in the text,
                // because the payment entry is already saved by this point.
                JSONObject auditRes = AuditBill("DE_SCMS_ApplyGools", srcBillId);
                if (auditRes.GetInt("code") != 0)
                    return MobileCommonService.WrapSuccess(jData, 0, $"支付回调，门店要货申请单{srcBillNo}支付状态变更完成，审核失败：{auditRes["msg"]}");
                return MobileCommonService.WrapSuccess(jData, 0, $"订单状态同步完成，商户订单号：{merOrderId}");
            }
        }

        /// <summary>
        /// 固定回调接收url
        /// 回调成功返回一个JSON {"code":0,"message":"remark"}
        /// 否则成功调用，前端均默认为支付成功
        /// </summary>
        /// <param name="posData"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject CallBackHandRechargeOrder(string posData, Context ctx) {
            // Same gate as the requisition callback: only a posted payStatus of "01" goes further.
            string returnCode = JSONObject.Parse(posData).GetString("payStatus");
            if (returnCode != PaySuccess) {
                return MobileCommonService.WrapError("支付失败，请重新支付");
            } else {
                this.ctx = ctx;
                JSONObject jData = new JSONObject();
                string merOrderId = JSONObject.Parse(posData).GetString("merOrderId");
                DynamicObject onlinePayBill = GetRechargeBill(merOrderId);
                if (onlinePayBill == null)
                    return MobileCommonService.WrapError($"充值单不存在，商户订单号：{merOrderId}");
                string billNo = onlinePayBill["FBillNo"].ToString();
                string documentStatus = onlinePayBill["FDocumentStatus"].ToString();
                string transStatus = onlinePayBill["FTransStatus"].ToString();
                // Uses the same finished test as QueryRechargeOrder: document status "C" together
                // with transaction status "01".
                if (documentStatus == "C" && transStatus == PaySuccess) {
                    return MobileCommonService.WrapSuccess(jData, 0, $"充值单{billNo}已支付，无需处理");
                }
                // 向支付平台查询支付状态
                QueryOrderParameter queryOrderParm = new QueryOrderParameter(Convert.ToInt64(onlinePayBill["FRechargeOrgId"]), 0,
                    Convert.ToInt32(onlinePayBill["FSETTLETYPEID"]), Convert.ToInt32(onlinePayBill["FPAYMODE"]),
                    Convert.ToInt32(onlinePayBill["FReceiptAccountId"]), merOrderId);
                // The provider is queried with the bill's own organization, settle type, pay mode
                // and receipt account before any status is changed.
                JSONObject queryRes = QueryOrder(ctx, queryOrderParm);
                if (queryRes.GetInt("code") != 0 || queryRes.GetJSONObject("data").GetString("kdTransStatus") != PaySuccess)
                    return MobileCommonService.WrapError($"支付状态未确认，商户订单号：{merOrderId}");
                // The status is written before the audit. If the audit fails, the bill is "01" but
                // not "C", so a repeated callback repeats the provider query, the status update
                // and the audit.
                UpdateTransStatus(merOrderId, PaySuccess);

                // 审核充值单
                JSONObject submitRes = AuditBill(FormRecharge, Convert.ToInt64(onlinePayBill["FId"]));
                // An audit failure is reported with code 0 because the paid status has already
                // been stored.
                if (submitRes.GetInt("code") != 0)
                    return MobileCommonService.WrapSuccess(jData, 0, $"支付回调，充值单{billNo}支付状态变更完成，审核失败：{submitRes["msg"]}");
                return MobileCommonService.WrapSuccess(jData, 0, $"充值单{billNo}状态同步完成");
            }
        }

        /// <summary>
        /// 手动处理未支付门店要货申请单
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject HandUnPayOrder(Context ctx) {
            this.ctx = ctx;
            JSONObject jData = new JSONObject();
            // 获取未支付门店要货申请单
            DynamicObject[] onlinePayBills = getUnPayOnlinePayDetail();
            if (onlinePayBills == null) {
                return MobileCommonService.WrapSuccess(jData, 0, "不存在未支付在线支付单");
            }
            // 总部账户信息
            List<long> receiptAccountIdList = onlinePayBills.Select(p => p.GetDynamicValue<long>("FReceiptAccountId_Id")).Distinct().ToList<long>();
            DynamicObjectCollection hqReceiptAccount = GetHQReceiptAccount(receiptAccountIdList);
            // An empty account result ends the sweep with an error before any record is checked.
            if (hqReceiptAccount == null || hqReceiptAccount.Count == 0)
                return MobileCommonService.WrapError("门店未设置总部收款账户，请先设置");
            List<string> noHqReceiptAccount = new List<string>();
            List<string> paymentIdList = new List<string>();
            bool isFind;
            string kdSerialNo;
            int hqReceiptAccountId;
            long orgId;
            int settleTypeId;
            int payMode;
            foreach (DynamicObject onlinePayBill in onlinePayBills) {
                isFind = false;
                kdSerialNo = onlinePayBill.GetDynamicValue<string>("TranSerialNo");
                hqReceiptAccountId = Convert.ToInt32(onlinePayBill["FReceiptAccountId_Id"]);
                orgId = Convert.ToInt64(onlinePayBill["OrgId_Id"]);
                settleTypeId = Convert.ToInt32(onlinePayBill["FSettleTypeId_Id"]);
                payMode = Convert.ToInt32(onlinePayBill["PayMode"]);
                // Searches the loaded accounts for the record's receipt account. A match is always
                // queried, and isFind is set whether or not the provider reports the record as
                // paid.
                foreach (DynamicObject hqAccount in hqReceiptAccount) {
                    // 找到总部账户
                    if (hqAccount.GetDynamicValue<long>("Fid").Equals(hqReceiptAccountId)) {
                        // 查询支付状态
                        QueryOrderParameter queryOrderParm = new QueryOrderParameter(orgId, 0, settleTypeId, payMode, hqReceiptAccountId, kdSerialNo);
                        // The record's TranSerialNo is sent as the merchant order id, the same
                        // value OnlinePay used when the payment was opened.
                        JSONObject queryRes = QueryOrder(ctx, queryOrderParm);
                        // 支付成功
                        if (queryRes.GetInt("code") == 0 && queryRes.GetJSONObject("data").GetString("kdTransStatus") == PaySuccess) {
                            // 保存源单付款记录
                            SaveApplyGoolsPayment(onlinePayBill);
                            // Source bill ids are collected as strings for the single batch audit
                            // below; SaveApplyGoolsPayment has already saved each one.
                            paymentIdList.Add(onlinePayBill["SourceBillId"].ToString());
                        }
                        isFind = true;
                        break;
                    }
                }
                // 门店未配置总部收款账户
                if (!isFind) {
                    noHqReceiptAccount.Add(onlinePayBill.GetDynamicValue<string>("BILLNO"));
                }
            }

            BillViewService viewService = new BillViewService();
            StringBuilder errMsg = new StringBuilder();
            // 审核门店要货申请单
            if (paymentIdList.Count == 0) {
                // With no newly paid records the sweep ends here, so missing accounts are reported
                // only when at least one record was paid and the audit succeeded.
                return MobileCommonService.WrapSuccess(jData, 0, "不存在状态不同步门店要货申请单");
            }
            // All collected source bills are audited in one AuditOperation call. On failure,
            // errMsg holds the text it returned, and the response still carries code 0.
            bool isOk = viewService.AuditOperation(this.ctx, paymentIdList.ToArray(), "DE_SCMS_ApplyGools", true, ref errMsg);
            if (!isOk) {
                return MobileCommonService.WrapSuccess(jData, 0,
                    $"支付回调，支付状态变更完成，门店要货申请单审核失败，ids:{String.Join(",", paymentIdList)} msg：{errMsg.ToString()}");
            }
            if (noHqReceiptAccount.Count > 0) {
                return MobileCommonService.WrapSuccess(jData, 0,
                 $"支付回调，支付状态变更完成。在线支付信息{String.Join<string>(",", noHqReceiptAccount)}找不到门店对应的总部收款账户");
            }
            return MobileCommonService.WrapSuccess(jData, 0, "门店要货申请单支付状态同步完成");
        }

        /// <summary>
        /// 手动处理未支付充值单，只处理7天内的数据
        /// 因为微信支付手段支付码有效期为2小时
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject HandUnPayRechargeOrder(Context ctx) {
            this.ctx = ctx;
            JSONObject jData = new JSONObject();
            // 获取未支付充值单
            DynamicObjectCollection onlinePayBills = GetUnPayRechargeBill();
            if (onlinePayBills == null) {
                return MobileCommonService.WrapSuccess(jData, 0, "不存在未支付充值单");
            }
            List<long> paymentIdList = new List<long>();
            string merOrderId;
            int hqReceiptAccountId;
            long orgId;
            int settleTypeId;
            int payMode;
            foreach (DynamicObject onlinePayBill in onlinePayBills) {
                // Each bill's merchant order id, account, organization, settle type and pay mode
                // feed one provider query per bill.
                merOrderId = onlinePayBill["FMerorderId"].ToString();
                hqReceiptAccountId = Convert.ToInt32(onlinePayBill["FReceiptAccountId"]);
                orgId = Convert.ToInt64(onlinePayBill["FRechargeOrgId"]);
                settleTypeId = Convert.ToInt32(onlinePayBill["FSettleTypeId"]);
                payMode = Convert.ToInt32(onlinePayBill["FPayMode"]);
                // 查询支付状态
                QueryOrderParameter queryOrderParm = new QueryOrderParameter(orgId, 0, settleTypeId, payMode, hqReceiptAccountId, merOrderId);
                JSONObject queryRes = QueryOrder(ctx, queryOrderParm);
                // 支付成功
                if (queryRes.GetInt("code") == 0 && queryRes.GetJSONObject("data").GetString("kdTransStatus") == PaySuccess) {
                    // Only bills whose wrapped query has code 0 and kdTransStatus "01" are
                    // collected for the update and the audit.
                    paymentIdList.Add(Convert.ToInt64(onlinePayBill["FId"]));
                }
            }

            // 审核
            if (paymentIdList.Count == 0) {
                return MobileCommonService.WrapSuccess(jData, 0, "不存在状态不同步充值单");
            }
            // 更新状态
            StringBuilder errMsg = new StringBuilder();
            // The paid bills are reloaded through the form model with only FId, FBillNo and
            // FTransStatus selected, so the new status is saved through the business object rather
            // than raw SQL.
            DynamicObject[] bills = getUnPayRechargeDetail(paymentIdList);
            foreach (DynamicObject bill in bills) {
                bill["FTransStatus"] = PaySuccess;
            }
            // Statuses are saved before the audit, so an audit failure still leaves them at "01".
            // That keeps those bills out of the next sweep's "00" filter.
            BusinessDataServiceHelper.Save(ctx, bills);
            BillViewService viewService = new BillViewService();
            // AuditOperation receives the loaded objects themselves. Its failure text lands in
            // errMsg, and the response still has code 0.
            bool isOk = viewService.AuditOperation(ctx, bills, FormRecharge, true, ref errMsg);
            if (!isOk) {
                return MobileCommonService.WrapSuccess(jData, 0,
                    $"支付回调，支付状态变更完成，充值单审核失败，id:{String.Join<long>(",", paymentIdList)} msg：{errMsg.ToString()}");
            }
            return MobileCommonService.WrapSuccess(jData, 0, "充值单支付状态同步完成");
        }

        /// <summary>
        /// 保存申请商品付款记录
        /// </summary>
        /// <param name="onlinePayBill"></param>
        private void SaveApplyGoolsPayment(DynamicObject onlinePayBill) {
            // PayStatus is set to "01" on the in-memory record whether or not the payment entry
            // can be added, so the save below stores it as paid in both cases.
            onlinePayBill["PayStatus"] = PaySuccess;
            // The source-bill save inside AddApplyGoolsPayment and the record save both run inside
            // this Required scope and are committed together only if Complete is reached.
            using (KDTransactionScope ts = new KDTransactionScope(TransactionScopeOption.Required)) {
                long srcBillId = Convert.ToInt64(onlinePayBill["SourceBillId"]);
                decimal payAmount = Convert.ToDecimal(onlinePayBill["PayAmount"]);
                long receiptAccountId = Convert.ToInt64(onlinePayBill["FReceiptAccountId_Id"]);
                long receiptOrgId = Convert.ToInt64(onlinePayBill["ReceiptOrgId_Id"]);
                string payType = onlinePayBill["PayMode"].ToString();
                long paymentEntryId = 0;
                int settleTypeId = Convert.ToInt32(onlinePayBill["FSettleTypeId_Id"]);
                // On success, entryId receives the new payment entry's id. When the source bill is
                // missing, the call returns false, so FIsFinish keeps its loaded value and
                // SourceBillEntryId is not set.
                bool isOk = AddApplyGoolsPayment(srcBillId, payType, payAmount, receiptAccountId, receiptOrgId, settleTypeId, ref paymentEntryId);
                if (isOk) {
                    onlinePayBill["FIsFinish"] = true;
                    onlinePayBill["SourceBillEntryId"] = paymentEntryId;
                }
                // The record is saved in either case, carrying at least the paid status set above.
                BusinessDataServiceHelper.Save(ctx, onlinePayBill);
                ts.Complete();
            }
        }

        /// <summary>
        /// 获取总部账户信息
        /// </summary>
        /// <param name="receiptAccountIdList"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetHQReceiptAccount(List<long> receiptAccountIdList) {
            // Builds one query for all given ids joined with commas; for example, [5, 8] gives IN
            // (5,8). The only caller passes ids from a non-empty record set, so the list has at
            // least one id. An empty result becomes null.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select");
            strSql.AppendLine("hq.FId, --总部收款账户内码");
            strSql.AppendLine("hq.FNumber, --总部收款账户编码");
            strSql.AppendLine("hq.FRECEIPTORGID, --收款组织");
            strSql.AppendLine("hq.FPayId, --在线支付AppId");
            strSql.AppendLine("hq.FPaySecret --在线支付key");
            strSql.AppendLine("from T_MOB_HQReceiptAccount hq");
            strSql.AppendLine(@$"where hq.FId IN ({String.Join<long>(",", receiptAccountIdList)}) and hq.FDocumentStatus = 'C' and hq.FFORBIDSTATUS = 'A'");
            var hqReceiptAccount = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString());
            if (hqReceiptAccount.Count <= 0) {
                return null;
            }
            return hqReceiptAccount;
        }

        /// <summary>
        /// 获取充值单
        /// </summary>
        /// <param name="merOrderId"></param>
        /// <returns></returns>
        private DynamicObject GetRechargeBill(string merOrderId) {
            // The inner join drops bills whose receipt account row is missing, so such a
            // merOrderId reads as not found. The left join adds the stored-value balance matched
            // on organization and department. merOrderId is bound as a parameter, with null sent
            // as an empty string, and only the first row is returned.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select");
            strSql.AppendLine("r.FId, --充值单内码");
            strSql.AppendLine("r.FBillNo, --充值单编号");
            strSql.AppendLine("r.FDocumentStatus, --充值单单据状态");
            strSql.AppendLine("r.FRechargeAmount, --充值金额");
            strSql.AppendLine("r.FPayType, --充值方式");
            strSql.AppendLine("r.FTransStatus, --支付状态");
            strSql.AppendLine("hq.FPayId, --在线支付AppId");
            strSql.AppendLine("hq.FPaySecret, --在线支付Key");
            strSql.AppendLine("hq.FID as FReceiptAccountId, --总部收款账户ID");
            strSql.AppendLine("r.FSETTLETYPEID, --结算方式");
            strSql.AppendLine("r.FPAYMODE, --支付模式");
            strSql.AppendLine("r.FRechargeOrgId, --充值组织");
            strSql.AppendLine("soa.FCURRENTBALANCE_S FCurrentBalance --储值账户当前余额");
            strSql.AppendLine("from T_MOB_RechargeBill r");
            strSql.AppendLine("inner join T_MOB_HQReceiptAccount hq on r.FReceiptAccountId = hq.FID");
            strSql.AppendLine("left join T_SCMS_StoreOrderAccount soa on r.FRechargeOrgId = soa.FCreateOrgId and r.FRechargeDeptId = soa.FOpeningDepartment");
            strSql.AppendLine("where r.FMerOrderId = @MerOrderId");
            var hqReceiptAccount = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString(), null, null, CommandType.Text,
                new SqlParam("@MerOrderId", KDDbType.String, merOrderId ?? string.Empty));
            if (hqReceiptAccount.Count <= 0) {
                return null;
            }
            return hqReceiptAccount[0];
        }

        /// <summary>
        /// 查询未支付充值单
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetUnPayRechargeBill() {
            // Returns the GetRechargeBill columns plus FMERORDERID. The seven-day window is
            // computed in SQL from GETDATE(), the database server's clock, not from
            // TimeServiceHelper.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select");
            strSql.AppendLine("r.FId, --充值单内码");
            strSql.AppendLine("r.FBillNo, --充值单编号");
            strSql.AppendLine("r.FMERORDERID, --支付流水号");
            strSql.AppendLine("r.FDocumentStatus, --充值单单据状态");
            strSql.AppendLine("r.FRechargeAmount, --充值金额");
            strSql.AppendLine("hq.FID as FReceiptAccountId, --总部收款账户ID");
            strSql.AppendLine("r.FPayType, --充值方式");
            strSql.AppendLine("r.FSETTLETYPEID, --结算方式");
            strSql.AppendLine("r.FPAYMODE, --支付模式");
            strSql.AppendLine("r.FRechargeOrgId, --充值组织");
            strSql.AppendLine("r.FTransStatus, --支付状态");
            strSql.AppendLine("hq.FPayId, --在线支付AppId");
            strSql.AppendLine("hq.FPaySecret, --在线支付Key");
            strSql.AppendLine("soa.FCURRENTBALANCE_S FCurrentBalance --储值账户当前余额");
            strSql.AppendLine("from T_MOB_RechargeBill r");
            strSql.AppendLine("inner join T_MOB_HQReceiptAccount hq on r.FReceiptAccountId = hq.FID");
            strSql.AppendLine("left join T_SCMS_StoreOrderAccount soa on r.FRechargeOrgId = soa.FCreateOrgId and r.FRechargeDeptId = soa.FOpeningDepartment");
            strSql.AppendLine(@$"where r.FTRANSSTATUS = '00' AND r.FDATE >= DATEADD(dd,-7,GETDATE()) AND FRECHARGETYPE='2' ");
            var hqReceiptAccount = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString());
            if (hqReceiptAccount.Count <= 0) {
                return null;
            }
            return hqReceiptAccount;
        }

        /// <summary>
        /// 获取未支付充值单
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        private DynamicObject[] getUnPayRechargeDetail(List<long> idList) {
            // Loads recharge bills through the form model with three fields selected. The numeric
            // ids are joined into an IN list, and an empty result becomes null.
            List<SelectorItemInfo> selector = new List<SelectorItemInfo>();
            selector.Add(new SelectorItemInfo("FId"));
            selector.Add(new SelectorItemInfo("FBillNo"));
            selector.Add(new SelectorItemInfo("FTransStatus"));

            var sysDate = TimeServiceHelper.GetSystemDateTime(ctx);
            string where = $"FId IN ({String.Join<long>(",", idList)})";
            OQLFilter filter = OQLFilter.CreateHeadEntityFilter(where);
            DynamicObject[] dyc = BusinessDataServiceHelper.Load(ctx, FormRecharge, selector, filter);
            if (dyc.Length <= 0) {
                return null;
            }
            return dyc;
        }

        /// <summary>
        /// 获取门店要货申请单
        /// </summary>
        /// <param name="id">内码</param>
        /// <returns></returns>
        private DynamicObject GetApplyGools(long id) {
            // Reads FBillNo and FCurrencyId for one bill id. No row gives null, which OnlinePay
            // turns into an error response.
            var strSql = string.Format(@"select FBillNo, FCurrencyId from T_SCMS_ApplyGools where FID = {0}", id);
            var storeApplyObj = DBUtils.ExecuteDynamicObject(ctx, strSql);
            if (storeApplyObj.Count <= 0) {
                return null;
            }
            return storeApplyObj[0];
        }

        /// <summary>
        /// 保存在线支付记录
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="billNo"></param>
        /// <param name="receiptAccountId"></param>
        /// <param name="currencyId"></param>
        /// <returns></returns>
        private string saveOnlinePayDetail(PayParameter arg, string billNo, long receiptAccountId, int receiptOrgId, long currencyId) {
            // Serial numbers for source-bill payments use the "MDYH" prefix. This value is sent to
            // the provider as MerOrderId and matched later in FTranSerialNo.
            var trancatonNo = OnlinePayHelper.GetPaySerialNo("MDYH");
            FormMetadata fromMetaData = MetaDataServiceHelper.Load(ctx, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;
            var businessInfo = fromMetaData.BusinessInfo;
            // A new record is built from the form's business info, filled field by field and saved
            // through the form model.
            var dynamicObj = new DynamicObject(businessInfo.GetDynamicObjectType());
            dynamicObj["OrgId_Id"] = arg.OrgId;
            dynamicObj["DeptId_Id"] = arg.DeptId;
            // TransactionType "1" and PayStatus "00" are exactly what getUnPayOnlinePayDetail
            // filters on, so the record stays eligible for the sweep until it is marked paid.
            dynamicObj["TransactionType"] = "1"; // 支付交易类型
            dynamicObj["SourceBillType_Id"] = arg.FormId; // 源单类型
            dynamicObj["SourceBillNo"] = billNo; // 源单编号
            dynamicObj["SourceBillId"] = arg.SrcBillId; // 源单内码
            dynamicObj["PayMode"] = arg.PayType; // 电子支付类型
            dynamicObj["FSettleTypeId_Id"] = arg.SettleTypeId; // 结算类型
            dynamicObj["PayStatus"] = "00"; // 交易状态
            dynamicObj["PayTime"] = TimeServiceHelper.GetSystemDateTime(ctx).ToLongTimeString(); // 交易时间
            dynamicObj["FReceiptAccountId_Id"] = receiptAccountId; // 总部收款账户内码
            dynamicObj["TranSerialNo"] = trancatonNo; // 流水号
            dynamicObj["FSettleCurrID_Id"] = currencyId; // 支付币别
            dynamicObj["PayAmount"] = arg.PayAmount; // 支付金额
            dynamicObj["ReceiptOrgId_Id"] = receiptOrgId; // 总部收款组织

            BusinessDataServiceHelper.Save(ctx, businessInfo, dynamicObj);
            return trancatonNo;
        }

        /// <summary>
        /// Finds the payment record whose FTranSerialNo equals merOrderId. Quotes are doubled
        /// before the value goes into the filter, so a'b becomes a''b, and null is treated as
        /// empty. Returns the first match, or null if there is none.
        /// </summary>
        private DynamicObject getOnlinePayDetail(string merOrderId) {
            List<SelectorItemInfo> selector = new List<SelectorItemInfo>();
            selector.Add(new SelectorItemInfo("FOrgId"));
            selector.Add(new SelectorItemInfo("FSourceBillId"));
            selector.Add(new SelectorItemInfo("FSOURCEBILLNO"));
            selector.Add(new SelectorItemInfo("FSourceBillEntryId"));
            selector.Add(new SelectorItemInfo("FReceiptAccountId"));
            selector.Add(new SelectorItemInfo("FPayMode"));
            selector.Add(new SelectorItemInfo("FSettleTypeId"));
            selector.Add(new SelectorItemInfo("FPayStatus"));
            selector.Add(new SelectorItemInfo("FPayAmount"));
            selector.Add(new SelectorItemInfo("FIsFinish"));
            selector.Add(new SelectorItemInfo("FReceiptOrgId"));

            string where = $"FTranSerialNo = '{(merOrderId ?? string.Empty).Replace("'", "''")}'";
            OQLFilter filter = OQLFilter.CreateHeadEntityFilter(where);
            DynamicObject[] dyc = BusinessDataServiceHelper.Load(ctx, "JALMEREN_Mobile_OnlinePayDetail", selector, filter);
            if (dyc.Length <= 0) {
                return null;
            }
            return dyc[0];
        }

        /// <summary>
        /// 获取未支付门店要货申请单
        /// </summary>
        /// <returns></returns>
        private DynamicObject[] getUnPayOnlinePayDetail() {
            List<SelectorItemInfo> selector = new List<SelectorItemInfo>();
            selector.Add(new SelectorItemInfo("FOrgId"));
            selector.Add(new SelectorItemInfo("FPayMode"));
            selector.Add(new SelectorItemInfo("FSettleTypeId"));
            selector.Add(new SelectorItemInfo("FBILLNO"));
            selector.Add(new SelectorItemInfo("FTranSerialNo"));
            selector.Add(new SelectorItemInfo("FSourceBillId"));
            selector.Add(new SelectorItemInfo("FSOURCEBILLNO"));
            selector.Add(new SelectorItemInfo("FSourceBillEntryId"));
            selector.Add(new SelectorItemInfo("FReceiptAccountId"));
            selector.Add(new SelectorItemInfo("FPayStatus"));
            selector.Add(new SelectorItemInfo("FPayAmount"));
            selector.Add(new SelectorItemInfo("FIsFinish"));
            selector.Add(new SelectorItemInfo("FReceiptOrgId"));

            // The cutoff is the system time from TimeServiceHelper minus seven days, written into
            // the filter with DateTime's default string conversion.
            var sysDate = TimeServiceHelper.GetSystemDateTime(ctx);
            string where = $"FPayStatus = '00' AND FPAYTIME >= '{sysDate.AddDays(-7)}' AND FTRANSACTIONTYPE='1' AND FSourceBillType='{"DE_SCMS_ApplyGools"}'";
            OQLFilter filter = OQLFilter.CreateHeadEntityFilter(where);
            DynamicObject[] dyc = BusinessDataServiceHelper.Load(ctx, "JALMEREN_Mobile_OnlinePayDetail", selector, filter);
            if (dyc.Length <= 0) {
                return null;
            }
            return dyc;
        }

        /// <summary>
        /// 保存申请商品付款记录
        /// </summary>
        /// <param name="id"></param>
        /// <param name="payType"></param>
        /// <param name="payAmount"></param>
        /// <param name="receiptAccountId"></param>
        /// <param name="receiptOrgId"></param>
        /// <param name="settleTypeId"></param>
        /// <returns></returns>
        private bool AddApplyGoolsPayment(long id, string payType, decimal payAmount, long receiptAccountId, long receiptOrgId,
            int settleTypeId, ref long entryId) {
            // Loads the source bill with only its payment-entry fields selected, appends one entry
            // built from the payment record's values and saves the whole bill.
            FormMetadata fromMetaData = MetaDataServiceHelper.Load(ctx, "DE_SCMS_ApplyGools", true) as FormMetadata;
            var businessInfo = fromMetaData.BusinessInfo;
            List<SelectorItemInfo> selector = new List<SelectorItemInfo>();
            selector.Add(new SelectorItemInfo("FSettleTypeId"));
            selector.Add(new SelectorItemInfo("FPayMode"));
            selector.Add(new SelectorItemInfo("FPaymentAmount"));
            selector.Add(new SelectorItemInfo("FUsePoint"));
            selector.Add(new SelectorItemInfo("FReceiptAccountId"));
            selector.Add(new SelectorItemInfo("FReceiptOrgId"));
            string where = $"FID = {id}";
            OQLFilter filter = OQLFilter.CreateHeadEntityFilter(where);
            DynamicObject[] dyc = BusinessDataServiceHelper.Load(ctx, businessInfo, selector, filter);
            DynamicObject dynmicObj = dyc.Length > 0 ? dyc[0] : null;
            if (dynmicObj != null) {
                var payments = dynmicObj["FPaymentEntity"] as DynamicObjectCollection;
                // The entry is created from the collection's item type so it carries the entry
                // schema; FUsePoint is always 0 for these entries.
                DynamicObject payment = new DynamicObject(payments.DynamicCollectionItemPropertyType);
                payment["SettleTypeId_Id"] = settleTypeId;
                payment["FPaymentAmount"] = payAmount;
                payment["FUsePoint"] = 0;
                payment["ReceiptAccountId_Id"] = receiptAccountId;
                payment["ReceiptOrgId_Id"] = receiptOrgId;
                payment["FPayMode"] = payType;
                payments.Add(payment);
                BusinessDataServiceHelper.Save(ctx, dynmicObj);
                // Id is read after Save, so it reflects the value the save left on the entry; the
                // caller stores it in SourceBillEntryId.
                entryId = Convert.ToInt64(payment["Id"]);
                return true;
            }
            // No bill with that id returns false, and entryId keeps its incoming value.
            return false;
        }

        /// <summary>
        /// 创建充值单
        /// </summary>
        /// <param name="posData"></param>
        /// <returns></returns>
        private JSONObject createRechargeBill(string posData) {
            // posData goes to the generic save service for the recharge form. On failure, the
            // first message in Result.ResponseStatus.Errors is returned.
            SaveService service = new SaveService();
            JSONObject createRounse = service.ExecuteService(ctx, FormRecharge, posData);
            JSONObject resStatus = createRounse.GetJSONObject("Result").GetJSONObject("ResponseStatus");
            if (!resStatus.GetBool("IsSuccess")) {
                JSONArray errors = resStatus["Errors"] as JSONArray;
                return MobileCommonService.WrapError((errors[0] as JSONObject).GetString("Message"));
            }
            long billId = createRounse.GetJSONObject("Result").GetLong("Id");
            // The saved bill is then submitted. If submission fails, that error is returned and
            // the saved bill is left as it is.
            createRounse = SubmitBill(FormRecharge, billId);
            if (createRounse.GetInt("code") != 0) {
                return createRounse;
            }
            // The bill id is wrapped as data, which Recharge reads with GetLong.
            return MobileCommonService.WrapSuccess(billId);
        }

        /// <summary>
        /// 将给定的单据提交
        /// </summary>
        /// <param name="formId">单据标识</param>
        /// <param name="id">单据内码</param>
        /// <returns>REsult</returns>
        private JSONObject SubmitBill(string formId, long id) {
            // Starts from a success result and replaces it only if Submit fails.
            // SetIgnoreInteractionFlag(true) lets the operation run without interactive prompts.
            // The first validation message is returned, and all messages are logged joined by
            // semicolons.
            FormMetadata fromMetaData = MetaDataServiceHelper.Load(ctx, formId, true) as FormMetadata;
            JSONObject jData = MobileCommonService.WrapSuccess(null);
            // 执行提交操作
            OperateOption options = OperateOption.Create();
            options.SetIgnoreInteractionFlag(true);
            IOperationResult submitRes = BusinessDataServiceHelper.Submit(ctx, fromMetaData.BusinessInfo, new object[] { id }, "Submit", options);
            if (!submitRes.IsSuccess) {
                jData = MobileCommonService.WrapError(submitRes.ValidationErrors[0].Message);
                Logger.Error(LogSystem, "提交单据出错：" + string.Join(";", submitRes.ValidationErrors.Select(item => item.Message)));
            }
            return jData;
        }

        /// <summary>
        /// 将给定的单据审核
        /// </summary>
        /// <param name="formId">单据标识</param>
        /// <param name="id">单据内码</param>
        /// <returns>REsult</returns>
        private JSONObject AuditBill(string formId, long id) {
            // Permission is checked with OperationValid and the fixed operation key shown before
            // any audit. Without permission an error is returned and no audit is attempted.
            FormMetadata fromMetaData = MetaDataServiceHelper.Load(ctx, formId, true) as FormMetadata;
            JSONObject jData = MobileCommonService.WrapSuccess(null);
            // 验证是否有审核权限
            BillViewService viewService = new BillViewService();
            bool isExists = viewService.OperationValid(ctx, formId, "47afe3d45bc84016b416a1206e121d45", fromMetaData.BusinessInfo);
            if (!isExists) {
                jData = MobileCommonService.WrapError("当前用户没有审核权限，请登录administrator设置！");
                return jData;
            }
            // 执行审核操作
            OperateOption options = OperateOption.Create();
            options.SetIgnoreInteractionFlag(true);
            // The audit uses the same no-interaction option. On failure, the first validation
            // message is returned and all messages are logged.
            IOperationResult auditRes = BusinessDataServiceHelper.Audit(ctx, fromMetaData.BusinessInfo, new object[] { id }, options);
            if (!auditRes.IsSuccess) {
                jData = MobileCommonService.WrapError(auditRes.ValidationErrors[0].Message);
                Logger.Error(LogSystem, "提交、审核单据出错：" + string.Join(";", auditRes.ValidationErrors.Select(item => item.Message)));
            }
            return jData;
        }

        /// <summary>
        /// 更新充值单支付状态
        /// </summary>
        /// <param name="merOrderId"></param>
        /// <param name="status"></param>
        private void UpdateTransStatus(string merOrderId, string status) {
            // Parameterized update of every recharge bill with this FMerOrderId; a null merOrderId
            // is bound as an empty string.
            string updSql = "update T_MOB_RechargeBill set FTransStatus = @Status where FMerOrderId = @MerOrderId";
            List<SqlParam> paramList = new List<SqlParam> {
                new SqlParam("@Status", KDDbType.String, status),
                new SqlParam("@MerOrderId", KDDbType.String, merOrderId ?? string.Empty)
            };
            DBUtils.Execute(ctx, updSql, paramList);
        }

        /// <summary>
        /// 创建请求回调所需参数
        /// </summary>
        /// <param name="formId">业务单据标识</param>
        /// <returns></returns>
        private void SetCallBackParam(string formId, string kdAppId, string kdKey, out string noticefyUrl, out string attach) {
            // ctxKey is a new GUID in "N" format: 32 hex digits with no hyphens.
            string ctxKey = Guid.NewGuid().ToString("N");
            // 生成获取参数key
            CacheUtil.SetCache(BaseWeChatService.AreaCacheKey, BaseWeChatService.RegionCacheKey, ctxKey, ctx, TimeSpan.FromSeconds(CacheExpire));
            // ctx is cached under ctxKey and the secret under the app id, both for CacheExpire
            // seconds (180, so three minutes). The second entry is keyed by app id, so a later
            // call with the same app id replaces it.
            CacheUtil.SetCache(BaseWeChatService.AreaCacheKey, BaseWeChatService.RegionCacheKey, kdAppId, kdKey, TimeSpan.FromSeconds(CacheExpire));
            // 自动回调接收方法：取本站请求地址与应用路径，不取客户端给的Referer
            noticefyUrl = new Uri(httpContext.Request.Url, VirtualPathUtility.ToAbsolute("~/PayCallBack/mobile.cymapi")).AbsoluteUri;
            // The notify URL joins the current request's URL with the application-relative path
            // that VirtualPathUtility resolves, so it points at the same host and application
            // root. attach then carries formId and ctxKey as JSON.
            JSONObject jsonData = new JSONObject();
            jsonData.Add("formId", formId);
            jsonData.Add("ctxKey", ctxKey);
            attach = jsonData.ToString();
        }

    }
}
