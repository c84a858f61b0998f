/*
 * Runs the refund operation on a refund application bill in two phases. Before the transaction, if
 * the first selected bill has an online-pay payment entry, it makes sure an open refund record
 * with transaction type "2" exists in the JALMEREN_Mobile_OnlinePayDetail form. That record copies
 * the gateway fields from the finished payment record of the linked DE_SCMS_ApplyGools bill. After
 * the transaction, it submits or checks that refund through OnlinePayServiceHelper. Only when the
 * online part succeeds, or there is none, does it call UnAudit on the flow records, set RefundType
 * to "1" and save the bill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords;
using Kingdee.BOS;
using System.ComponentModel;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core;
using IxbeNo.DE.SCM.Common.Core;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.ServiceHelper;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.RefundApply
{

    [Description("退款申请单-退款操作")]
    [HotUpdate]
    public class Refund : AbstractOperationServicePlugIn
    {

        private const string OperationAudit = "C";

        /// <summary>
        /// Runs before the operation transaction, so the refund record that DoOnlinePayRefund looks
        /// up later has already been saved.
        /// </summary>
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            base.BeforeExecuteOperationTransaction(e);
            if (ListUtils.IsEmpty(e.SelectedRows))
            {
                return;
            }
            // Only the first selected row is considered; any other selected bills get no refund
            // record here.
            DynamicObject item = e.SelectedRows.First().DataEntity;
            if (ExistOnlinePay(item))
            {
                CreateOnlinePayInfo(item);
            }
        }

        /// <summary>
        /// Runs at the end of the operation transaction; the gateway refund and the flow-record
        /// reversal happen here, after the record created in BeforeExecuteOperationTransaction
        /// exists. Only the first data entity is processed.
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            if (e.DataEntitys == null || e.DataEntitys.Length == 0)
            {
                return;
            }
            DoRefund(e.DataEntitys[0]);
        }

        /// <summary>
        /// Order matters: the online refund is tried first, and a false result returns before
        /// UnAudit and before RefundType is touched, so the bill keeps its state and the operation
        /// can be repeated. Bills without an online-pay entry go straight to the account reversal.
        /// </summary>
        private void DoRefund(DynamicObject dataEntity)
        {
            if (ExistOnlinePay(dataEntity) &&
                !DoOnlinePayRefund(dataEntity))
            {
                return;
            }
            DoAccountPayRefund(dataEntity);
            // RefundType "1" is written only after both refund steps have run, and Save persists
            // the entity directly.
            dataEntity["RefundType"] = "1";
            BusinessDataServiceHelper.Save(this.Context, dataEntity);
        }

        /// <summary>
        /// True when any payment entry has a PayMode that OnlinePayHelper.IsOnlinePay accepts; the
        /// PaymentEntity collection must be present, and each entry needs a PayMode.
        /// </summary>
        private bool ExistOnlinePay(DynamicObject dataEntity)
        {
            return (dataEntity["PaymentEntity"] as DynamicObjectCollection).Any(p => OnlinePayHelper.IsOnlinePay(p["PayMode"].ToString()));
        }

        /// <summary>
        /// Ensures exactly one refund record per online-pay entry. A bill with several online-pay
        /// entries is rejected with an exception, and every failure here throws, aborting the
        /// operation before its transaction.
        /// </summary>
        private void CreateOnlinePayInfo(DynamicObject dataEntity)
        {
            List < DynamicObject > payMentEntitys = (dataEntity["PaymentEntity"] as DynamicObjectCollection)
                .Where(e => OnlinePayHelper.IsOnlinePay(e["PayMode"].ToString())).ToList();
            if (payMentEntitys.Count>1)
            {
                throw new KDException("CY_Mobile", "存在多笔在线支付分录，请联系系统管理员！", true);
            }
            DynamicObject paymentEntity = payMentEntitys[0];
            // Creation is skipped when an open refund record already exists and its status is
            // anything but "06", so repeating the operation does not produce duplicate records.
            if (NeedsCreateRefundInfo(paymentEntity))
            {
                DynamicObject[] payDetails = LoadPayInfos(paymentEntity);
                // The original payment lookup must return exactly one record; any other count
                // raises an error.
                if(payDetails!=null&& payDetails.Length!=1)
                {
                    throw new KDException("CY_Mobile", "在线支付退款获取对应支付记录异常！", true);
                }
                DynamicObject payDetail = payDetails[0];
                string sourceBillId = Convert.ToString(dataEntity["Id"]);
                string sourceBillNo = Convert.ToString(dataEntity["BillNo"]);
                string sourceBillEntityId = Convert.ToString(paymentEntity["Id"]);
                // The refund amount comes from the entry's PaymentAmount, not from the original
                // record's FPayAmount. For example, an entry of 80.00 linked to a payment of
                // 100.00 yields a refund record with PayAmount 80.00.
                decimal refundAmount = Convert.ToDecimal(paymentEntity["PaymentAmount"]);
                FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;
                // Organisation, department, settlement type, receipt account, receipt org,
                // currency, pay mode and transaction serial number are copied from the original
                // payment so that the gateway can match the refund to it.
                DynamicObject payInfo = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());
                payInfo["OrgId_Id"] = Convert.ToInt32(payDetail["OrgId_Id"]);
                payInfo["DeptId_Id"] = Convert.ToInt32(payDetail["DeptId_Id"]);
                // Type "2" is what NeedsCreateRefundInfo and GetRefundInfo filter on, together
                // with SourceBillEntryId; LoadPayInfos looks for type "1" records instead.
                payInfo["TransactionType"] = "2";
                payInfo["SourceBillType_Id"] = "JALMEREN_RefundApply";
                payInfo["SourceBillNo"] = sourceBillNo;
                payInfo["SourceBillId"] = sourceBillId;
                payInfo["SourceBillEntryId"] = sourceBillEntityId;
                payInfo["PayMode"] = Convert.ToString(payDetail["PayMode"]);
                payInfo["FSettleTypeId_Id"] = Convert.ToInt32(payDetail["FSettleTypeId_Id"]);
                // A blank PayStatus marks the record as not yet sent. DoOnlinePayRefund submits to
                // the gateway only while the status is blank, and NeedsCreateRefundInfo queries
                // the gateway in that case.
                payInfo["PayStatus"] = "";
                payInfo["PayTime"] = TimeServiceHelper.GetSystemDateTime(this.Context);
                payInfo["FReceiptAccountId_Id"] = Convert.ToInt32(payDetail["FReceiptAccountId_Id"]);
                payInfo["ReceiptOrgId_Id"] = Convert.ToInt32(payDetail["ReceiptOrgId_Id"]);
                payInfo["TranSerialNo"] = Convert.ToString(payDetail["TranSerialNo"]);
                payInfo["FSettleCurrID_Id"] = Convert.ToInt32(payDetail["FSettleCurrID_Id"]);
                payInfo["PayAmount"] = refundAmount;
                // A fresh refund serial number is generated for every new record, so a retry after
                // status "06" is sent under a new number.
                payInfo["RefundSerialNo"] = OnlinePayHelper.GetRefundSerialNo("TKSQTK");
                payInfo["SrcPayId"] = Convert.ToString(payDetail["Id"]);
                // A failed save throws with the merged save messages, which stops the whole
                // operation.
                IOperationResult saveResult = BusinessDataServiceHelper.Save(this.Context, meta.BusinessInfo, payInfo, null, "");
                if (!saveResult.IsSuccess)
                {
                    string errMsg = GetSaveMessage(saveResult);
                    throw new KDException("CY_Mobile", string.Format("在线支付退款创建退款信息失败:{0}！", errMsg), true);
                }
            }
        }

        /// <summary>
        /// Finds the original payment: a record with transaction type "1", FIsFinish "1" and
        /// FDOCUMENTSTATUS 'C', whose source bill is the DE_SCMS_ApplyGools bill named by the
        /// entry's SrcBillId.
        /// </summary>
        private DynamicObject[] LoadPayInfos(DynamicObject paymentEntity)
        {
            string srcId = Convert.ToString(paymentEntity["SrcBillId"]);
            // A blank SrcBillId throws before any query is made.
            if (string.IsNullOrWhiteSpace(srcId))
            {
                throw new KDException("", "获取门店要货申请单Id异常，Id为空！");
            }
            FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;
            OQLFilter filter = new OQLFilter
            {
                new OQLFilterHeadEntityItem
                {
                    // Single quotes in the id are doubled so that the value stays inside its
                    // quoted literal in the filter string.
                    EntityKey= "FBillHead",
                    FilterString = string.Format("FSOURCEBILLTYPE='{0}' and FSOURCEBILLID = '{1}' and FTransactionType='1' and FIsFinish='1' and FDOCUMENTSTATUS='C' ",
                    "DE_SCMS_ApplyGools", srcId.Replace("'", "''"))
                }
            };
            // Only these fields are loaded; CreateOnlinePayInfo reads them together with the
            // record's Id.
            List<SelectorItemInfo> selects = new List<SelectorItemInfo>();
            selects.Add(new SelectorItemInfo("FORGID"));
            selects.Add(new SelectorItemInfo("FDeptId"));
            selects.Add(new SelectorItemInfo("FSourceBillType"));
            selects.Add(new SelectorItemInfo("FPayMode"));
            selects.Add(new SelectorItemInfo("FSettleTypeId"));
            selects.Add(new SelectorItemInfo("FReceiptAccountId"));
            selects.Add(new SelectorItemInfo("FReceiptOrgId"));
            selects.Add(new SelectorItemInfo("FTranSerialNo"));
            selects.Add(new SelectorItemInfo("FSettleCurrID"));
            selects.Add(new SelectorItemInfo("FPayAmount"));
            return BusinessDataServiceHelper.Load(this.Context, meta.BusinessInfo, selects, filter);
        }

        /// <summary>
        /// Returns true when no open refund record exists, or when the open one has status "06". If
        /// the stored status is blank, the gateway is queried first and its kdTransStatus is saved
        /// onto the record. More than one open record throws.
        /// </summary>
        private bool NeedsCreateRefundInfo(DynamicObject paymentEntity)
        {
            FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;
            OQLFilter filter = new OQLFilter
            {
                new OQLFilterHeadEntityItem
                {
                    EntityKey= "FBillHead",
                    FilterString = string.Format("FSOURCEBILLTYPE='{0}' and FSOURCEBILLENTRYID = '{1}'  and FTransactionType='2' and FIsFinish='0' and FDOCUMENTSTATUS='C' ",
                    "JALMEREN_RefundApply",Convert.ToString(paymentEntity["Id"]))
                }
            };
            List<SelectorItemInfo> selects = new List<SelectorItemInfo>();
            selects.Add(new SelectorItemInfo("FORGID"));
            selects.Add(new SelectorItemInfo("FPayMode"));
            selects.Add(new SelectorItemInfo("FSettleTypeId"));
            selects.Add(new SelectorItemInfo("FReceiptAccountId"));
            selects.Add(new SelectorItemInfo("FReceiptOrgId"));
            selects.Add(new SelectorItemInfo("FTranSerialNo"));
            selects.Add(new SelectorItemInfo("FSettleCurrID"));
            selects.Add(new SelectorItemInfo("FRefundSerialNo"));
            selects.Add(new SelectorItemInfo("FPayStatus"));

            DynamicObject[] payInfos = BusinessDataServiceHelper.Load(this.Context, meta.BusinessInfo, selects, filter);
            if (payInfos == null || payInfos.Length == 0)
            {
                return true;
            }
            if (payInfos.Length > 1)
            {
                throw new KDException("CY_Mobile", "在线支付退款信息单异常，请联系系统管理员！", true);
            }
            DynamicObject payInfo = payInfos[0];
            string status = Convert.ToString(payInfo["PayStatus"]);
            // A blank status means the local record does not yet know the gateway state, so
            // QueryRefund is asked with the stored refund serial number.
            if (string.IsNullOrWhiteSpace(status))
            {
                long orgId = Convert.ToInt64(payInfo["OrgId_Id"]);
                int settleTypeId = Convert.ToInt32(payInfo["FSettleTypeId_Id"]);
                int payMode = Convert.ToInt32(payInfo["PayMode"]);
                string transactionNo = Convert.ToString(payInfo["TranSerialNo"]);
                string refundSerialNo = Convert.ToString(payInfo["RefundSerialNo"]);
                int receiptAccountId = Convert.ToInt32(payInfo["FReceiptAccountId_Id"]);
                JSONObject queryResult = null;
                try
                {
                    queryResult = OnlinePayServiceHelper.QueryRefund(this.Context, new QueryRefundParameter(
                        orgId, 0L, settleTypeId, payMode, receiptAccountId, transactionNo, refundSerialNo));
                }
                catch (Exception ex)
                {
                    string message = string.Format("退款查询异常,退款流水号{0}！", refundSerialNo);
                    throw new KDException("CY_Mobile", message, ex.InnerException, true);
                }
                if (queryResult==null)
                {
                    string message = string.Format("退款查询异常,返回值为null,退款流水号{0}！", refundSerialNo);
                    throw new KDException("CY_Mobile", message, true);
                }
                // Gateway code 0 means the query succeeded; any other code throws with the
                // gateway's msg text.
                if (queryResult.GetInt("code")==0)
                {
                    status = queryResult.GetJSONObject("data").GetString("kdTransStatus");
                    payInfo["PayStatus"] = status;
                    BusinessDataServiceHelper.Save(this.Context, payInfo);
                }
                else
                {
                    string message = string.Format("退款查询失败,退款流水号“{0}”：{1}!",refundSerialNo, queryResult.GetString("msg"));
                    throw new KDException("CY_Mobile", message, true);
                }
            }
            //退款失败，重新申请
            if (status.Equals("06"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the refund record ends with status "04" or "05", whether that
        /// status was already stored or came back from ApplyRefund. DoRefund stops before UnAudit
        /// whenever this returns false.
        /// </summary>
        private bool DoOnlinePayRefund(DynamicObject dataEntity)
        {
            bool result = false;
            // Takes the first online-pay entry; CreateOnlinePayInfo has already thrown if there is
            // more than one.
            DynamicObject paymentEntity = (dataEntity["PaymentEntity"] as DynamicObjectCollection)
                .Where(e => OnlinePayHelper.IsOnlinePay(e["PayMode"].ToString())).First();
            DynamicObject payInfo = GetRefundInfo(paymentEntity);
            string status = Convert.ToString(payInfo["PayStatus"]);
            //退款成功
            if (status.Equals("04") || status.Equals("05"))
            {
                result = true;
                payInfo["FIsFinish"] = true;
                this.OperationResult.OperateResult.Add(new Kingdee.BOS.Core.DynamicForm.OperateResult
                {
                    PKValue = Convert.ToString(payInfo["SourceBillId"]),
                    SuccessStatus = true,
                    Message = string.Format("该申请退款已成功,请留意退款信息。"),
                    MessageType = (Kingdee.BOS.Core.DynamicForm.MessageType)(-1)
                });
            }
            // A blank status means the refund has never been submitted, so ApplyRefund is called
            // here.
            if (string.IsNullOrWhiteSpace(status))
            {
                long orgId = Convert.ToInt32(payInfo["OrgId_Id"]);
                int settleTypeId = Convert.ToInt32(payInfo["FSettleTypeId_Id"]);
                int payMode = Convert.ToInt32(payInfo["PayMode"]);
                string transactionNo = Convert.ToString(payInfo["TranSerialNo"]);
                string refundSerialNo = Convert.ToString(payInfo["RefundSerialNo"]);

                decimal amount = Convert.ToDecimal(payInfo["PayAmount"]);
                int receiptAccountId = Convert.ToInt32(payInfo["FReceiptAccountId_Id"]);
                string refundReason = string.Format("单据编号为“{0}”的退款申请单申请退款！",
                    Convert.ToString(payInfo["SourceBillNo"]));

                JSONObject refundResult = null;
                try
                {
                    RefundParameter param = new RefundParameter(
                            orgId, 0L, settleTypeId, payMode, receiptAccountId,
                            transactionNo, refundSerialNo, amount, refundReason);
                    refundResult = OnlinePayServiceHelper.ApplyRefund(this.Context, param);
                }
                catch (Exception ex)
                {
                    throw new KDException("CY_Mobile", "提交申请退款异常！", ex.InnerException, true);
                }
                if (refundResult == null)
                {
                    throw new KDException("CY_Mobile", "提交申请退款异常，返回结果为null！", true);
                }
                // On gateway code 0 the returned status is stored, and FIsFinish is set even when
                // the status is not a success. The record then stops matching the FIsFinish='0'
                // filters, so a later run of NeedsCreateRefundInfo finds no open record and
                // creates a new one.
                if (refundResult.GetInt("code") == 0)
                {
                    string refundStatus = refundResult.GetJSONObject("data").GetString("kdTransStatus");
                    payInfo["PayStatus"] = refundStatus;
                    payInfo["FIsFinish"] = true;
                    //退款成功
                    if (refundStatus == "04" || refundStatus == "05")
                    {
                        result = true;
                        this.OperationResult.OperateResult.Add(new Kingdee.BOS.Core.DynamicForm.OperateResult
                        {
                            PKValue = Convert.ToString(payInfo["SourceBillId"]),
                            SuccessStatus = true,
                            Message = string.Format("提交申请退款成功,请留意退款信息。"),
                            MessageType = (Kingdee.BOS.Core.DynamicForm.MessageType)(-1)
                        });
                    }
                    else
                    {
                        string message = string.Format("提交申请退款失败:{0}", refundResult.GetString("msg"));
                        this.OperationResult.OperateResult.Add(new Kingdee.BOS.Core.DynamicForm.OperateResult
                        {
                            PKValue = Convert.ToString(payInfo["SourceBillId"]),
                            SuccessStatus = false,
                            Message = message,
                            MessageType = (Kingdee.BOS.Core.DynamicForm.MessageType)1
                        });
                    }
                }
                else
                {
                    // A rejected submission also closes the record, and the result stays false.
                    payInfo["FIsFinish"] = true;
                    string message = string.Format("提交申请退款失败：{0}", refundResult.GetString("msg"));
                    this.OperationResult.OperateResult.Add(new Kingdee.BOS.Core.DynamicForm.OperateResult
                    {
                        PKValue = Convert.ToString(payInfo["SourceBillId"]),
                        SuccessStatus = false,
                        Message = message,
                        MessageType = (Kingdee.BOS.Core.DynamicForm.MessageType)1
                    });
                }
            }
            // The record is saved on every path; when the status was neither blank nor a success
            // code, nothing has changed and false is returned.
            BusinessDataServiceHelper.Save(this.Context, payInfo);
            return result;
        }

        /// <summary>
        /// Loads the open refund record for a payment entry using the same filter as
        /// NeedsCreateRefundInfo, plus the amount, source bill and finish fields needed to submit.
        /// More than one match throws.
        /// </summary>
        private DynamicObject GetRefundInfo(DynamicObject paymentEntity)
        {
            FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;
            OQLFilter filter = new OQLFilter
            {
                new OQLFilterHeadEntityItem
                {
                    EntityKey= "FBillHead",
                    FilterString = string.Format("FSOURCEBILLTYPE='{0}' and FSOURCEBILLENTRYID = '{1}' and FTransactionType='2' and FIsFinish='0' and FDOCUMENTSTATUS='C' ",
                    "JALMEREN_RefundApply",Convert.ToString(paymentEntity["Id"]))
                }
            };
            List<SelectorItemInfo> selects = new List<SelectorItemInfo>();
            selects.Add(new SelectorItemInfo("FORGID"));
            selects.Add(new SelectorItemInfo("FPayMode"));
            selects.Add(new SelectorItemInfo("FSettleTypeId"));
            selects.Add(new SelectorItemInfo("FReceiptAccountId"));
            selects.Add(new SelectorItemInfo("FReceiptOrgId"));
            selects.Add(new SelectorItemInfo("FTranSerialNo"));
            selects.Add(new SelectorItemInfo("FSettleCurrID"));
            selects.Add(new SelectorItemInfo("FRefundSerialNo"));
            selects.Add(new SelectorItemInfo("FPayStatus"));
            selects.Add(new SelectorItemInfo("FPayAmount"));
            selects.Add(new SelectorItemInfo("FIsFinish"));
            selects.Add(new SelectorItemInfo("FSourceBillId"));
            selects.Add(new SelectorItemInfo("FSourceBillNo"));


            DynamicObject[] payInfos = BusinessDataServiceHelper.Load(this.Context, meta.BusinessInfo, selects, filter);
            if (payInfos == null || payInfos.Length > 1)
            {
                throw new KDException("CY_Mobile", "在线支付退款获取对应退款信息单异常！", true);
            }
            return payInfos[0];
        }

        /// <summary>
        /// Calls UnAudit on the flow-records handler that FlowRecordsFactory returns for this form
        /// id, passing the bill and the operation id as the key value.
        /// </summary>
        private void DoAccountPayRefund(DynamicObject dataEntity)
        {
            string strFormId = this.BusinessInfo.GetForm().Id;
            long pkValue = this.FormOperation.OperationId;
            AbstractFlowRecords flowRecords = FlowRecordsFactory.CreateFlowRecords(strFormId);
            // A null handler means the factory does not know this form id; an exception is thrown
            // instead of skipping the reversal.
            if (flowRecords == null)
            {
                throw new KDException("ArgumentNull", "创建流水记录对象失败！flowRecords is null");
            }
            flowRecords.UnAudit(this.Context, new DynamicObject[] { dataEntity }, strFormId, pkValue);
        }

        /// <summary>
        /// Builds one error text from a save result. Validation errors are merged into
        /// OperateResult first, and messages are joined without a separator. If there are none,
        /// InteractionContext.SimpleMessage is used, and an empty string results if neither exists.
        /// </summary>
        private string GetSaveMessage(IOperationResult saveResult)
        {
            OperationResultExt.MergeValidateErrors(saveResult);
            StringBuilder messages = new StringBuilder();
            foreach (OperateResult item in saveResult.OperateResult)
            {
                messages.Append(item.Message);
            }
            if (messages.Length <= 0 && saveResult.InteractionContext != null)
            {
                messages.Append(saveResult.InteractionContext.SimpleMessage);
            }
            return messages.ToString();
        }
    }
}
