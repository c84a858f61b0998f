/*
 * After an operation's transaction commits, refunds the online payments recorded for each paid
 * store requisition bill. For each bill, DoRefund first reconciles existing refund records
 * (transaction type "2"), grouped by the original transaction serial number, and applies a new
 * refund for any group that has no applied or completed refund. It then reconciles unfinished
 * payment records (type "1"). For those the payment service confirms as paid, it creates refund
 * records, marks the payments finished and submits the refunds. All records are rows of the same
 * online pay detail form, loaded and saved through BusinessDataServiceHelper, while remote queries
 * and refunds go through OnlinePayServiceHelper; per-row results are appended to this operation's
 * OperateResult list, and remote exceptions or null responses abort with KDException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.AskGoods

{
    [Description("门店要货申请单服务器端插件-退款异常处理")]
    public class RefundOperation : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Bill-level payment state codes compared with the bill's PayState field; DoRefund skips a
        /// bill whose state is "0". The transaction status codes below are stored in each pay
        /// detail row's PayStatus and returned by the payment service as kdTransStatus.
        /// </summary>
        private const string PAYSTATUS_NONPAYMENT = "0";
        private const string PAYSTATUS_SUCCESS = "1";
        private const string PAYSTATUS_REFUNDED = "2";

        #region 交易状态
        /// <summary>
        /// 已支付
        /// </summary>
        private const string TRANSSTATUS_PAYSUCCESS = "01";

        /// <summary>
        ///  已下退单
        /// </summary>
        private const string TRANSSTAUTS_REFUNDORDERED = "03";

        /// <summary>
        /// 已提交退款
        /// </summary>
        private const string TRANSSTATUS_REFUNDAPPLIED = "04";

        /// <summary>
        /// 已退款
        /// </summary>
        private const string TRANSSTATUS_REFUNDSUCCESS = "05";
        /// <summary>
        /// 退款失败
        /// </summary>
        private const string TRANSSTATUS_REFUNDFAILED = "06";
        #endregion
        #region 退款
        /// <summary>
        /// Runs after the operation's own transaction has completed, so the bill data is already
        /// committed when refunds are attempted. Bills are processed one by one, and a KDException
        /// from one bill stops the bills after it.
        /// </summary>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e) {
            base.AfterExecuteOperationTransaction(e);
            if (e.DataEntitys.Count() == 0) {
                return;
            }
            foreach (var dataEntity in e.DataEntitys) {
                // Convert.ToBoolean returns false for null, so a bill without an IsPayment value
                // is treated as unpaid and skipped.
                if (!Convert.ToBoolean(dataEntity["IsPayment"])) {
                    continue;
                }
                DoRefund(dataEntity);
            }
        }

        /// <summary>
        /// Works in two phases that must stay in this order: retry refunds for earlier refund
        /// records, then turn newly confirmed payments into refunds.
        /// </summary>
        private void DoRefund(DynamicObject dataEntity) {
            long billId = Convert.ToInt64(dataEntity["Id"]);
            // A non-positive Id means there is no saved bill to match against the pay detail rows'
            // FSOURCEBILLID.
            if (billId <= 0) {
                return;
            }
            if (dataEntity["PayState"].ToString() == PAYSTATUS_NONPAYMENT) {
                return;
            }

            # region 退款查询
            #region 第二次及以后的退款处理
            // Loads approved refund rows of this bill; each earlier refund attempt is one row.
            DynamicObject[] onlineRefundData = GetOnlineRefundData(billId);
            if (onlineRefundData != null && onlineRefundData.Length > 0) {
                // One group per original payment transaction, e.g. two rows for serial T1 with
                // statuses "06" and "03" form a single group T1.
                var group = onlineRefundData.GroupBy(p => Convert.ToString(p["TranSerialNo"]));
                List<DynamicObject> needRefunds;
                foreach (var g in group) {
                    // Must run before IsRefundSuccess so the group's statuses reflect the payment
                    // service rather than stale stored values.
                    UpdateRefundStatus(g);
                    // 如果存在退款中或者已退，此时不能再退款
                    if (IsRefundSuccess(g)) {
                        continue;
                    }

                    // The retry copies amount, serial and accounts from the group's first row and
                    // gets a new refund serial number; its SrcPayId is that earlier refund row's
                    // Id.
                    needRefunds = CreateOnlinePayDetail(new DynamicObject[] { g.First() });
                    ApplyRefund(needRefunds);
                }
            }
            #endregion

            // Only approved payment rows not yet marked finished are returned, so payments already
            // converted to refunds are not refunded twice.
            DynamicObject[] onlinePayData = GetOnlinePayData(billId);
            if (onlinePayData != null && onlinePayData.Length > 0) {
                //更新付款状态
                UpdatePayStatus(onlinePayData);

                //获取已付款的数据，生成新的退款数据
                DynamicObject[] successPayInfo = onlinePayData.Where(p => Equals(p["PayStatus"].ToString(), TRANSSTATUS_PAYSUCCESS)).ToArray();
                // If no payment is confirmed as paid after the status query, there is nothing to
                // refund in this phase.
                if (successPayInfo == null || successPayInfo.Length == 0) {
                    return;
                }

                // The refund rows are saved before any remote call, so a failed submission leaves
                // a type "2" row that phase one retries on a later run.
                List<DynamicObject> newOnlineRefunds = CreateOnlinePayDetail(successPayInfo);

                // 更新支付完成状态
                UpdatePayInfoFinished(successPayInfo);
                // Payments are flagged finished before the refunds are submitted; from here on
                // only the refund rows drive any retry.
                ApplyRefund(newOnlineRefunds);
            }
            # endregion
        }

        /// <summary>
        /// 更新支付信息完成状态
        /// </summary>
        /// <param name="successPayInfo">已成功支付支付信息</param>
        private void UpdatePayInfoFinished(DynamicObject[] successPayInfo) {
            // FIsFinish = true removes these rows from GetOnlinePayData's "FIsFinish='0'" filter.
            foreach (var pay in successPayInfo) {
                pay["FIsFinish"] = true;
            }

            BusinessDataServiceHelper.Save(this.Context, successPayInfo);
        }

        /// <summary>
        /// 查询在线支付状态
        /// </summary>
        /// <param name="notFinishedPayInfo">未完成的支付信息</param>
        private void UpdatePayStatus(DynamicObject[] notFinishedPayInfo) {
            // Collects only rows whose status actually changed, so unchanged rows are not saved.
            List<DynamicObject> updatePayInfo = new List<DynamicObject>();
            string status = string.Empty;
            foreach(var info in notFinishedPayInfo) {
                status = Convert.ToString(info["PayStatus"]);
                // Rows already at "01" need no remote query; DoRefund picks them up directly.
                if(Equals(status ,TRANSSTATUS_PAYSUCCESS)) {
                    continue;
                }
                string tranSerialNo = Convert.ToString(info["TranSerialNo"]);
                // A row without a transaction serial number cannot be queried and keeps its stored
                // status.
                if(string.IsNullOrWhiteSpace(tranSerialNo)) {
                    continue;
                }
                long orgId = Convert.ToInt64(info["OrgId_Id"]);
                int settleTypeId = Convert.ToInt32(info["FSettleTypeId_Id"]);
                int payMode = Convert.ToInt32(info["PayMode"]);
                int receiptAccountId = Convert.ToInt32(info["FReceiptAccountId_Id"]);
                #region 查询订单状态
                JSONObject queryResponse = null;
                try {
                    // Any failure of the remote query aborts the whole operation with the serial
                    // number in the message.
                    queryResponse = OnlinePayServiceHelper.QueryOrder(
                        this.Context, new QueryOrderParameter(orgId, 0, settleTypeId, payMode, receiptAccountId, tranSerialNo));
                } catch(Exception ex) {
                    string msg = string.Format("在线支付查询异常,交易流水号{0}！",tranSerialNo);
                    throw new KDException("CY_Mobile", msg, ex.InnerException);
                }
                if(queryResponse == null) {
                    string msg = string.Format("在线支付查询异常,返回结果为null,交易流水号{0}！", tranSerialNo);
                    throw new KDException("CY_Mobile", msg);
                }
                // 成功
                if(queryResponse.GetInt("code") == 0 ) {
                    // On code 0 the new status is read from data.kdTransStatus.
                    status = queryResponse.GetJSONObject("data").GetString("kdTransStatus");
                }
                else {
                    // On a non-zero code, a warning is added for the source bill and status keeps
                    // the stored PayStatus, so the row is not changed.
                    string msg = string.Format("在线支付查询失败,交易流水号“{0}”：{1}!", tranSerialNo,queryResponse.GetString("msg"));
                    var state = this.OperationResult.OperateResult;
                    var operateResult = new OperateResult();
                    operateResult.PKValue = Convert.ToUInt64(info["SOURCEBILLID"]);
                    operateResult.SuccessStatus = false;
                    operateResult.Message = msg;
                    operateResult.MessageType = MessageType.Warning;
                    state.Add(operateResult);
                }
                #endregion
                // Example: a stored status other than "01" and a queried "01" updates PayStatus to
                // "01", so the row then passes DoRefund's paid filter; an empty or identical
                // status leaves the row out.
                if (!string.IsNullOrWhiteSpace(status) && Convert.ToString(info["PayStatus"]) != status) {
                    info["PayStatus"] = status;
                    updatePayInfo.Add(info);
                }
            }

            //如果交易状态发生改变，则更新数据
            if (updatePayInfo.Count > 0) {
                BusinessDataServiceHelper.Save(this.Context, updatePayInfo.ToArray());
            }
        }
        /// <summary>
        /// 退款查询
        /// </summary>
        /// <param name="group">退款数据</param>
        private void UpdateRefundStatus(IGrouping<string, DynamicObject> group) {
            // Queries each refund row of one transaction group and saves the rows whose status
            // changed.
            List<DynamicObject> updateRefunds = new List<DynamicObject>();
            foreach (var g in group) {
                string status = string.Empty;
                #region status 允许退款查询
                #region 参数

                long orgId = Convert.ToInt64(g["OrgId_Id"]);
                int settleTypeId = Convert.ToInt32(g["FSettleTypeId_Id"]);
                int payMode = Convert.ToInt32(g["PayMode"]);
                string tranSerialNo = Convert.ToString(g["TranSerialNo"]);
                string refundSerialNo = Convert.ToString(g["RefundSerialNo"]);
                int receiptAccountId = Convert.ToInt32(g["FReceiptAccountId_Id"]);
                #endregion
                // Rows already at "05" are final and need no query.
                if (Equals(g["PayStatus"].ToString(), TRANSSTATUS_REFUNDSUCCESS)) {
                    continue;
                }
                // Both serial numbers are needed by QueryRefund; rows lacking either keep their
                // stored status.
                if (string.IsNullOrWhiteSpace(tranSerialNo) || string.IsNullOrWhiteSpace(refundSerialNo)) {
                    continue;
                }


                JSONObject refundResponse = null;
                //此处调用退款查询接口
                try {
                    refundResponse = OnlinePayServiceHelper.QueryRefund(this.Context, new QueryRefundParameter(
                        orgId, 0, settleTypeId, payMode,receiptAccountId, tranSerialNo, refundSerialNo));
                } catch (Exception ex) {
                    string msg = string.Format("退款查询异常,退款流水号{0}！",refundSerialNo);
                    throw new KDException("CY_Mobile", msg, ex.InnerException);
                }
                if(refundResponse == null) {
                    string msg = string.Format("退款查询异常,返回值为null,退款流水号{0}！", refundSerialNo);
                    throw new KDException("CY_Mobile", msg);
                }
                // Every successful query adds an informational message, whether or not the status
                // changed.
                if (refundResponse.GetInt("code") == 0) {
                    status = refundResponse.GetJSONObject("data").GetString("kdTransStatus");
                    string msg = string.Format("退款查询成功,退款流水号{0}”！", refundSerialNo);              
                    var state = this.OperationResult.OperateResult;
                    var operateResult = new OperateResult();
                    operateResult.PKValue = Convert.ToString(g["SourceBillId"]);
                    operateResult.SuccessStatus = true;
                    operateResult.Message = msg;
                    operateResult.MessageType = MessageType.Simple;
                    state.Add(operateResult);
                }
                else {
                    string msg = string.Format("退款查询失败,退款流水号“{0}”：{1}!", refundSerialNo,refundResponse.GetString("msg"));
                    var state = this.OperationResult.OperateResult;
                    var operateResult = new OperateResult();
                    operateResult.PKValue = Convert.ToString(g["SourceBillId"]);
                    operateResult.SuccessStatus = false;
                    operateResult.Message = msg;
                    operateResult.MessageType = MessageType.Warning;
                    state.Add(operateResult);
                }
                #endregion
                // 发生变化
                if (!string.IsNullOrWhiteSpace(status) && Convert.ToString(g["PayStatus"]) != status) {
                    g["PayStatus"] = status;
                    g["FIsFinish"] = true;
                    updateRefunds.Add(g);
                }
            }

            //如果交易状态发生改变，则更新数据
            if (updateRefunds.Count > 0) {
                BusinessDataServiceHelper.Save(this.Context, updateRefunds.ToArray());
            }

        }
        /// <summary>
        /// 退款信息存在退款中或者已退
        /// </summary>
        /// <param name="group">退款信息</param>
        /// <returns>true=退款中或者已退</returns>
        private bool IsRefundSuccess(IGrouping<string, DynamicObject> group) {
            // True if any row of the group is "05" or "04"; groups holding only "03" or "06" rows
            // get a new refund attempt in DoRefund.
            return group.Any(p => Equals(p["PayStatus"].ToString(), TRANSSTATUS_REFUNDSUCCESS) || Equals(p["PayStatus"].ToString(), TRANSSTATUS_REFUNDAPPLIED));
        }

        /// <summary>
        /// 获取要货申请单的在线退款数据
        /// </summary>
        /// <param name="billId">要货申请单Id</param>
        /// <returns>要货申请单的在线退款数据</returns>
        private DynamicObject[] GetOnlineRefundData(long billId) {
            // Loads the pay detail form metadata, needed for its BusinessInfo in the load below.
            var onlinePayDetailMeta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;
            OQLFilter filter = new OQLFilter();
            // Selects approved (FDOCUMENTSTATUS 'C') refund rows (FTransactionType '2') whose
            // source is this requisition bill.
            filter.Add(new OQLFilterHeadEntityItem() { EntityKey = "FBillHead", FilterString = string.Format("FSOURCEBILLTYPE='{0}' and FSOURCEBILLID = '{1}' and FTransactionType='2' and FDOCUMENTSTATUS='C' ", "DE_SCMS_ApplyGools", billId) });
            return BusinessDataServiceHelper.Load(this.Context, onlinePayDetailMeta.BusinessInfo, null, filter);
        }

        /// <summary>
        /// 获取要货申请单的在线支付数据
        /// </summary>
        /// <param name="billId">要货申请单Id</param>
        /// <returns>要货申请单的在线支付数据</returns>
        private DynamicObject[] GetOnlinePayData(long billId) {
            var onlinePayDetailMeta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;
            OQLFilter filter = new OQLFilter();
            // Same source filter, but for payment rows (FTransactionType '1') that are not yet
            // finished.
            filter.Add(new OQLFilterHeadEntityItem() { EntityKey = "FBillHead", FilterString = string.Format("FSOURCEBILLTYPE='{0}' and FSOURCEBILLID = '{1}' and FTransactionType='1' and FIsFinish='0' and FDOCUMENTSTATUS='C' ", "DE_SCMS_ApplyGools", billId) });
            return BusinessDataServiceHelper.Load(this.Context, onlinePayDetailMeta.BusinessInfo, null, filter);
        }

        /// <summary>
        /// 创建在线支付退款数据
        /// </summary>
        /// <param name="payInfos">支付数据</param>
        /// <returns>在线支付退款数据</returns>
        private List<DynamicObject> CreateOnlinePayDetail(DynamicObject[] payInfos) {
            // Builds one refund row per input row, copying organization, accounts, serial number
            // and the full PayAmount, with status "03". All rows are saved in one batch before
            // being returned.
            var onlinePayDetailMeta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;
            List<DynamicObject> objs = new List<DynamicObject>();
            foreach (var p in payInfos) {
                string sourceBillId = Convert.ToString(p["SourceBillId"]);
                string sourceBillNo = Convert.ToString(p["SourceBillNo"]);
                string sourceBillEntryId = Convert.ToString(p["SourceBillEntryId"]);
                var newPayDetail = new DynamicObject(onlinePayDetailMeta.BusinessInfo.GetDynamicObjectType());
                newPayDetail["OrgId_Id"] = Convert.ToInt32(p["OrgId_Id"]);
                newPayDetail["DeptId_Id"] = Convert.ToInt32(p["DeptId_Id"]);
                newPayDetail["TransactionType"] = "2";
                newPayDetail["SourceBillType_Id"] = "DE_SCMS_ApplyGools";
                newPayDetail["SourceBillNo"] = sourceBillNo;
                newPayDetail["SourceBillId"] = sourceBillId;
                newPayDetail["SourceBillEntryId"] = sourceBillEntryId;
                newPayDetail["PaymentType"] = Convert.ToString(p["PaymentType"]);
                newPayDetail["PayMode"] = Convert.ToString(p["PayMode"]);
                newPayDetail["FSettleTypeId_Id"] = Convert.ToString(p["FSettleTypeId_Id"]);
                newPayDetail["PayStatus"] = TRANSSTAUTS_REFUNDORDERED;
                // ToLongTimeString keeps only the time of day of the server time, with no date
                // part.
                newPayDetail["PayTime"] = TimeServiceHelper.GetSystemDateTime(this.Context).ToLongTimeString();
                newPayDetail["FReceiptAccountId_Id"] = Convert.ToInt32(p["FReceiptAccountId_Id"]);
                newPayDetail["ReceiptOrgId_Id"] = Convert.ToInt32(p["ReceiptOrgId_Id"]);
                newPayDetail["TranSerialNo"] = Convert.ToString(p["TranSerialNo"]);
                newPayDetail["FSettleCurrID_Id"] = Convert.ToInt32(p["FSettleCurrID_Id"]);
                newPayDetail["PayAmount"] = Convert.ToDecimal(p["PayAmount"]);
                // A new refund serial number per row keeps each refund attempt for the same
                // TranSerialNo distinct.
                newPayDetail["RefundSerialNo"] = OnlinePayHelper.GetRefundSerialNo("MDYHTK");
                newPayDetail["SrcPayId"] = Convert.ToString(p["Id"]);
                objs.Add(newPayDetail);

            }
          
            var saveResult = BusinessDataServiceHelper.Save(this.Context, onlinePayDetailMeta.BusinessInfo, objs.ToArray());
            // A failed save aborts before any refund is submitted, with the save messages in the
            // exception.
            if (!saveResult.IsSuccess) {
                var msg = this.GetSaveMessage(saveResult);
                throw new KDException("CY_Mobile", string.Format("在线支付退款创建退款信息失败:{0}！", msg));
            }
            // The returned rows are the ones just saved, which ApplyRefund updates and saves
            // again.
            return objs;
        }

        /// <summary>
        /// 申请退款
        /// </summary>
        /// <param name="newOnlineRefunds">新的退款数据</param>
        private void ApplyRefund(List<DynamicObject> newOnlineRefunds) {
            // Submits a refund of each row's full PayAmount and records the returned status on the
            // row; after the loop all rows are saved in one call, including rows whose request got
            // a non-zero code and keep status "03".
            foreach (var refund in newOnlineRefunds) {
                long orgId = Convert.ToInt64(refund["OrgId_Id"]);
                string tranSerialNo = Convert.ToString(refund["TranSerialNo"]);
                string refundSerialNo = Convert.ToString(refund["RefundSerialNo"]);
                decimal amount = Convert.ToDecimal(refund["PayAmount"]);
                int receiptAccountId = Convert.ToInt32(refund["FReceiptAccountId_Id"]);
                int settleTypeId = Convert.ToInt32(refund["FSettleTypeId_Id"]);
                int payMode = Convert.ToInt32(refund["PayMode"]);
                string remark = string.Format("单据编号为“{0}”的门店要货申请单申请退款！", Convert.ToString(refund["SourceBillNo"]));
                JSONObject refundResponse = null;
                try {
                    // An exception from the refund call aborts the operation; rows already updated
                    // in this loop are not saved, but their saved "03" rows remain for the next
                    // run.
                    refundResponse = OnlinePayServiceHelper.ApplyRefund(this.Context, new RefundParameter(
                        orgId, 0, settleTypeId, payMode, receiptAccountId, tranSerialNo, refundSerialNo, amount, remark));
                } catch(Exception ex) {
                    string msg = string.Format("提交申请退款异常,请重新进行退款操作:{0}", ex.Message);
                    throw new KDException("CY_Mobile", msg, ex.InnerException);
                }
                // Only a code 0 response changes the row; with any other code the row and the
                // operation result are left as they are.
                if (refundResponse.GetInt("code") == 0) {
                    //交易状态
                    string status = refundResponse.GetJSONObject("data").GetString("kdTransStatus");
                    refund["PayStatus"] = status;
                    //退款申请成功
                    refund["FIsFinish"] = true;
                    // Only status "04" counts as a submitted refund; any other returned status is
                    // reported as a warning asking the user to refund again.
                    if (Equals(status, TRANSSTATUS_REFUNDAPPLIED)) {
                        var state = this.OperationResult.OperateResult;
                        var operateResult = new OperateResult();
                        operateResult.PKValue = Convert.ToString(refund["SourceBillId"]);
                        operateResult.SuccessStatus = true;
                        operateResult.Message = string.Format("提交申请退款成功,请留意退款信息。");
                        operateResult.MessageType = MessageType.Simple;
                        state.Add(operateResult);
                    }
                    else {
                        string msg = string.Format("提交申请退款失败,请重新进行退款操作:{0}", refundResponse.GetString("msg"));
                        var state = this.OperationResult.OperateResult;
                        var operateResult = new OperateResult();
                        operateResult.PKValue = Convert.ToString(refund["SourceBillId"]);
                        operateResult.SuccessStatus = false;
                        operateResult.Message = msg;
                        operateResult.MessageType = MessageType.Warning;
                        state.Add(operateResult);
                    }
                }
            }

            //保存退款信息
            BusinessDataServiceHelper.Save(this.Context, newOnlineRefunds.ToArray());
        }
        #endregion

        /// <summary>
        /// 获取保存的信息
        /// </summary>
        /// <param name="saveResult"></param>
        /// <returns></returns>
        private string GetSaveMessage(IOperationResult saveResult) {
            // Merges validation errors into OperateResult so that their messages are joined below,
            // with no separator between them.
            saveResult.MergeValidateErrors();
            StringBuilder sb = new StringBuilder();
            foreach (var r in saveResult.OperateResult) {
                sb.Append(r.Message);
            }
            // When the save produced no messages, falls back to the interaction context's simple
            // message if one exists; otherwise the result is an empty string.
            if (sb.Length <= 0) {
                if (saveResult.InteractionContext != null)
                    sb.Append(saveResult.InteractionContext.SimpleMessage);
            }

            return sb.ToString();
        }
    }
}
