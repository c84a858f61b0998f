/*
 * Cancels approved store goods-request bills and refunds their online payments in two phases.
 * Inside the operation transaction, BeginOperationTransaction picks approved bills marked as paid
 * and collects their payment rows that use an online pay mode. CreateOnlinePayDetail then loads
 * the finished receipt records for those rows, builds one refund record per receipt into
 * newOnlineRefunds and saves them, throwing to stop the cancel on any mismatch or save failure.
 * After the transaction, DoRefund sends each refund request, adds a result message per bill, saves
 * the updated records, and the shared list is cleared. CancelOrderValidator runs first and blocks
 * bills already pushed to downstream bills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.Common.Core;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.ServiceHelper;
using Kingdee.BOS.App.Data;


namespace IxbeNo.DE.App.Mobile.ServicePlugIn.AskGoods
{
    [Description("门店要货申请单-取消订单操作")]
    public class CancelOrder : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// The only link between the two phases. CreateOnlinePayDetail fills it inside the
        /// transaction and DoRefund reads it afterwards. It is cleared at both ends so records from
        /// an earlier run of this plug-in instance are not refunded again.
        /// </summary>
        private List<Kingdee.BOS.Orm.DataEntity.DynamicObject> newOnlineRefunds = new List<Kingdee.BOS.Orm.DataEntity.DynamicObject>();//新创建的在线支付交易明细单
        private const string OperationAudit = "C";//单据审核操作
        public const string OrgIdProperty = "ApplicationOrgId_Id";
        public const string DeptIdProperty = "DeptId_Id";
        private static int OutOrderIdPrefixLen = 4;

        private const string TRANSSTATUS_REFUNDAPPLIED = "04";//交易状态：退款中
        private const string TRANSSTAUTS_REFUNDORDERED = "03";  //交易状态：已下退单（待退款）

        /// <summary>
        /// Requests these fields so they are loaded on the bills handled later, which read
        /// DocumentStatus, IsPayment and each payment row's FPayMode.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FApplicationOrgId");
            e.FieldKeys.Add("FCreateDate");
            e.FieldKeys.Add("FCurrencyId");
            e.FieldKeys.Add("FSumAmount");
            e.FieldKeys.Add("FBillTypeID");
            e.FieldKeys.Add("BillNo");
            e.FieldKeys.Add("FPayState");
            e.FieldKeys.Add("DocumentStatus");
            e.FieldKeys.Add("FPayMode");
            e.FieldKeys.Add("FPaymentAmount");
            e.FieldKeys.Add("FUsePoint");
            e.FieldKeys.Add("FIsPayment");
        }

        /// <summary>
        /// 开始注册操作服务端校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            AbstractValidator validator = new CancelOrderValidator();
            // EntityKey FBillHead makes the validator check once per bill head rather than per
            // entry row.
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

        /// <summary>
        /// 操作执行前
        /// </summary>
        /// <param name="e"></param>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);

            if (e.DataEntitys == null || e.DataEntitys.Length == 0) { return; }

            // Only bills whose status equals OperationAudit get refund records. The comparison
            // ignores case, and a bill in any other status passes through without touching payment
            // records.
            DynamicObject[] cancelBillLst = e.DataEntitys.Where(p => p["DocumentStatus"].ToString().Equals(OperationAudit, StringComparison.OrdinalIgnoreCase))
                .ToArray();//已审核的门店要货申请单
            if (cancelBillLst == null || cancelBillLst.Length == 0) { return; }

            //查找已支付单据中的在线支付明细
            DynamicObject[] paidBillLst = cancelBillLst.Where(o => Convert.ToBoolean(o["IsPayment"]))
                .SelectMany(p => {
                    // Flattens the payment rows of every paid bill into one array, keeping rows
                    // whose FPayMode passes IsOnlinePay. A bill with two online rows and one cash
                    // row contributes two entries, so paidBillLst holds payment rows, not bills.
                    return ((p["FPaymentEntity"] as DynamicObjectCollection)).Where(k => OnlinePayHelper.IsOnlinePay(k["FPayMode"].ToString()));
                }).ToArray();

            // With no online rows, no refund records are created and
            // AfterExecuteOperationTransaction has nothing to send.
            if (paidBillLst.Length == 0) { return; }

            //生成在线支付交易明细记录
            CreateOnlinePayDetail(paidBillLst);
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="e"></param>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);

            if (newOnlineRefunds.Count > 0)
            {
                // Runs after the transaction, once the refund records were saved inside it. Refund
                // requests are therefore only sent for a cancel that went through, and their
                // outcome is saved separately.
                DoRefund();
                // Cleared so a later run on the same plug-in instance starts with no leftover
                // records.
                newOnlineRefunds.Clear();
            }
        }

        private void DoRefund()
        {
            foreach (var online in newOnlineRefunds)
            {
                // These values are the ones CreateOnlinePayDetail copied onto each refund record.
                // They are passed to RefundParameter together with a fixed 0L in its second
                // position.
                long orgId = Convert.ToInt32(online["OrgId_Id"]);
                int settleTypeId = Convert.ToInt32(online["FSettleTypeId_Id"]);
                int payMode = Convert.ToInt32(online["PayMode"]);
                string transOrderId = Convert.ToString(online["TranSerialNo"]);
                string refundOrderId = Convert.ToString(online["RefundSerialNo"]);
                decimal amount = Convert.ToDecimal(online["PayAmount"]);
                int accountId = Convert.ToInt32(online["FReceiptAccountId_Id"]);
                string remarks = string.Format("单据编号为“{0}”的门店要货申请单申请退款！", Convert.ToString(online["SourceBillNo"]));

                JSONObject refundResponse = null;
                try
                {
                    RefundParameter para = new RefundParameter(orgId, 0L, settleTypeId, payMode, accountId, transOrderId, refundOrderId, amount, remarks);
                    refundResponse = OnlinePayServiceHelper.ApplyRefund(this.Context, para);
                }
                catch (Exception ex)
                {
                    // A failed call is reported for this record and the loop goes on, so the
                    // remaining records are sent and the final save is still reached.
                    this.OperationResult.OperateResult.Add(new OperateResult()
                    {
                        PKValue = Convert.ToString(online["SourceBillId"]),
                        SuccessStatus = false,
                        Message = string.Format("提交申请退款异常,请手工进行重新退款操作:{0}", ex.Message),
                        MessageType = MessageType.Error
                    });
                    continue;
                }

                // A null reply is reported like an exception. FIsFinish stays unset, so the record
                // is saved with PayStatus still at the ordered value "03".
                if (refundResponse == null)
                {
                    this.OperationResult.OperateResult.Add(new OperateResult()
                    {
                        PKValue = Convert.ToString(online["SourceBillId"]),
                        SuccessStatus = false,
                        Message = "提交申请退款异常，返回结果为null！请手工进行重新退款操作",
                        MessageType = MessageType.Error
                    });
                    continue;
                }


                // Code 0 means the request was accepted. The returned kdTransStatus becomes the
                // record's PayStatus and FIsFinish is set. Only "04" (refund applied) is reported
                // as success; any other returned status, e.g. "03", is stored but reported as a
                // failure with the reply's msg.
                if (refundResponse.GetInt("code") == 0)
                {
                    var transStatus = refundResponse.GetJSONObject("data").GetString("kdTransStatus");
                    online["PayStatus"] = transStatus;
                    online["FIsFinish"] = true;

                    if (transStatus == TRANSSTATUS_REFUNDAPPLIED)
                    {
                        this.OperationResult.OperateResult.Add(new OperateResult()
                        {
                            PKValue = Convert.ToString(online["SourceBillId"]),
                            SuccessStatus = true,
                            Message = string.Format("提交申请退款成功,请留意退款信息。"),
                            MessageType = MessageType.Normal
                        });
                    }
                    else
                    {
                        var msg = string.Format("提交申请退款失败:{0}", refundResponse.GetString("msg"));
                        this.OperationResult.OperateResult.Add(new OperateResult()
                        {
                            PKValue = Convert.ToString(online["SourceBillId"]),
                            SuccessStatus = false,
                            Message = msg,
                            MessageType = MessageType.Error
                        });
                    }
                }
                else
                {
                    // A non-zero code also sets FIsFinish but leaves PayStatus at "03", and the
                    // message asks for a manual refund.
                    online["FIsFinish"] = true;
                    var msg = string.Format("提交申请退款失败,请手工进行重新退款操作:{0}", refundResponse.GetString("msg"));
                    this.OperationResult.OperateResult.Add(new OperateResult()
                    {
                        PKValue = Convert.ToString(online["SourceBillId"]),
                        SuccessStatus = false,
                        Message = msg,
                        MessageType = MessageType.Error
                    });
                }
            }

            // Saves every record in the list in one call, including those whose request failed or
            // threw, so each one's final PayStatus and FIsFinish are written.
            BusinessDataServiceHelper.Save(this.Context, newOnlineRefunds.ToArray());
        }

        /// <summary>
        /// 生成在线支付交易明细记录
        /// </summary>
        /// <param name="dataEntitys"></param>
        private void CreateOnlinePayDetail(DynamicObject[] dataEntitys)
        {
            // These are the Id values of the online payment rows. They are matched below against
            // each receipt's FSourceBillEntryId.
            List<string> entryIds = dataEntitys.Select(e => e["Id"].ToString()).ToList<string>();

            FormMetadata formMetadata = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail", true) as FormMetadata;

            OQLFilter oqlFilter = new OQLFilter();
            // Selects finished receipt records (FTransactionType 1) in status "C" for the
            // DE_SCMS_ApplyGools bill type whose source entry is one of the paid rows. The ids are
            // joined into a quoted IN list, so rows 101 and 102 give FSOURCEBILLENTRYID in
            // ('101','102').
            oqlFilter.Add(new OQLFilterHeadEntityItem()
            {
                EntityKey = "FBillHead",
                FilterString = string.Format(@"FSOURCEBILLTYPE='{0}' and FSOURCEBILLENTRYID in ('{1}') and FTransactionType='1' and FIsFinish='1' and FDOCUMENTSTATUS='{2}' ",
                                             "DE_SCMS_ApplyGools", string.Join("','", entryIds), "C")//完成的收款单
            });

            List<SelectorItemInfo> selectorItemInfos = new List<SelectorItemInfo>() {
                new SelectorItemInfo("FORGID"),
                new SelectorItemInfo("FDeptId"),
                new SelectorItemInfo("FSourceBillType"),
                new SelectorItemInfo("FSourceBillNo"),
                new SelectorItemInfo("FSourceBillId"),
                new SelectorItemInfo("FSourceBillEntryId"),
                new SelectorItemInfo("FPayMode"),
                new SelectorItemInfo("FSettleTypeId"),
                new SelectorItemInfo("FReceiptAccountId"),
                new SelectorItemInfo("FReceiptOrgId"),
                new SelectorItemInfo("FTranSerialNo"),
                new SelectorItemInfo("FSettleCurrID"),
                new SelectorItemInfo("FPayAmount"),
                new SelectorItemInfo("FIsHistoryPay")
            };

            var onlinePays = BusinessDataServiceHelper.Load(this.Context, formMetadata.BusinessInfo, selectorItemInfos, oqlFilter);
            // Online payment rows exist here but no receipt record was found for them. Throwing
            // inside the transaction stops the whole cancel.
            if (onlinePays != null && onlinePays.Length == 0)
            {
                throw new KDException("CY_Mobile", "在线支付退款获取对应支付记录异常！", true);
            }

            // Cleared so only the refund records built in this call are saved and later refunded.
            newOnlineRefunds.Clear();

            foreach (var online in onlinePays)
            {
                string srcOrderId = Convert.ToString(online["SourceBillId"]);
                string srcOrderNo = Convert.ToString(online["SourceBillNo"]);
                string srcEntryId = Convert.ToString(online["SourceBillEntryId"]);
                // A receipt whose source entry is not among the requested rows throws and stops
                // the cancel.
                if (!entryIds.Contains(srcEntryId))
                {
                    throw new KDException("CY_Mobile", string.Format("单据编号为“{0}”的门店要货申请单没有对应的在线支付记录！", srcOrderNo), true);
                }

                // Each refund record copies org, department, settlement type, account, currency,
                // serial number and the full amount from its receipt. TransactionType "2" marks it
                // as a refund, PayStatus starts at "03", and SrcPayId points back to the receipt's
                // Id.
                var para = new Kingdee.BOS.Orm.DataEntity.DynamicObject(formMetadata.BusinessInfo.GetDynamicObjectType());
                para["OrgId_Id"] = Convert.ToInt32(online["OrgId_Id"]);
                para[DeptIdProperty] = Convert.ToInt32(online[DeptIdProperty]);
                para["TransactionType"] = "2";//退款：2
                para["SourceBillType_Id"] = "DE_SCMS_ApplyGools";
                para["SourceBillNo"] = srcOrderNo;
                para["SourceBillId"] = srcOrderId;
                para["SourceBillEntryId"] = srcEntryId;
                para["PayMode"] = Convert.ToString(online["PayMode"]);
                para["FSettleTypeId_Id"] = Convert.ToInt32(online["FSettleTypeId_Id"]);
                para["PayStatus"] = TRANSSTAUTS_REFUNDORDERED;
                para["PayTime"] = TimeServiceHelper.GetSystemDateTime(this.Context).ToLongTimeString();
                para["FReceiptAccountId_Id"] = Convert.ToInt32(online["FReceiptAccountId_Id"]);
                para["ReceiptOrgId_Id"] = Convert.ToInt32(online["ReceiptOrgId_Id"]);
                para["TranSerialNo"] = Convert.ToString(online["TranSerialNo"]);
                para["FSettleCurrID_Id"] = Convert.ToInt32(online["FSettleCurrID_Id"]);
                para["PayAmount"] = Convert.ToDecimal(online["PayAmount"]);
                // DoRefund later sends this generated serial as the refund order ID.
                para["RefundSerialNo"] = OnlinePayHelper.GetRefundSerialNo("MDYHTK");
                para["SrcPayId"] = Convert.ToString(online["Id"]);//关联一笔在线支付
                newOnlineRefunds.Add(para);
            }

            // The records are saved before the transaction ends, so they exist even if the refund
            // call in DoRefund fails. A failed save throws with the collected messages and stops
            // the cancel.
            var saveResult = BusinessDataServiceHelper.Save(this.Context, formMetadata.BusinessInfo, newOnlineRefunds.ToArray(), null, "");
            {
                if (!saveResult.IsSuccess)
                {
                    var today = GetSaveMessage(saveResult);
                    throw new KDException(string.Format("CY_Mobile"), string.Format("在线支付退款创建退款信息失败:{0}！", today), true);
                }
            }
        }

        /// <summary>
        /// Merges validation errors into the result, then joins every OperateResult message with no
        /// separator. If that yields nothing, it falls back to the interaction context's simple
        /// message; otherwise it returns an empty string.
        /// </summary>
        private string GetSaveMessage(Kingdee.BOS.Core.DynamicForm.IOperationResult saveResult)
        {
            Kingdee.BOS.Core.DynamicForm.OperationResultExt.MergeValidateErrors(saveResult);
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            foreach (OperateResult operateResult in saveResult.OperateResult)
            {
                message.Append(operateResult.Message);
            }
            if (message.Length <= 0 && saveResult.InteractionContext != null)
            {
                message.Append(saveResult.InteractionContext.SimpleMessage);
            }
            return message.ToString();
        }
    }
}
