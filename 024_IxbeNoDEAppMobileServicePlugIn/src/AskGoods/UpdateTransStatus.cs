/*
 * Turns confirmed online payments into payment rows on the bills of an operation. At the start of
 * the operation's transaction, each bill flagged IsPayment whose PayState is the unpaid code has
 * its unfinished payment records loaded from the online pay detail form. Each record's status is
 * taken from the record itself or from an order query to the online payment service. Every
 * successful payment with a positive amount adds a row to the bill's payment entity; the bill is
 * saved and the record is marked finished and linked to that row. All loaded records are then
 * saved with their new statuses.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.ComponentModel;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.ServiceHelper;


namespace IxbeNo.DE.App.Mobile.ServicePlugIn.AskGoods
{
    [Description("门店要货申请单服务器端插件-更新支付状态")]
    public class UpdateTransStatus : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Key of the bill's payment entry collection that receives one row per successful payment.
        /// </summary>
        private const string PAYMENT_ORM_ENTITY = "FPaymentEntity";
        /// <summary>
        /// PayState value on the bill that allows payment records to be checked.
        /// </summary>
        private const string PAYSTATUS_NONPAYMENT = "0"; //未支付
        /// <summary>
        /// Transaction status code treated as a successful payment, both in stored records and in
        /// query results.
        /// </summary>
        private const string TRANSSTATUS_PAYSUCCESS = "01";//支付成功


        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            // Bills that were never sent to online payment are skipped, and an empty operation
            // does nothing.
            base.BeginOperationTransaction(e);

            // Every bill of the operation is processed.
            if (e.DataEntitys.Count() == 0)
            {
                return;
            }

            foreach (var dataEntity in e.DataEntitys)
            {
                //是否有发起支付，没有就跳过。
                if (!Convert.ToBoolean(dataEntity["IsPayment"]))
                {
                    continue;
                }

                DoUpdateTransStatus(dataEntity);
            }
        }

        /// <summary>
        /// 更新发起支付流水的支付状态，保存支付明细和状态
        /// </summary>
        private void DoUpdateTransStatus(DynamicObject dataEntity)
        {
            long billId = Convert.ToInt64(dataEntity["Id"]);
            // A bill without a positive Id has no stored payment records to match, so it is
            // skipped.
            if (billId <= 0)
            {
                return;
            }

            if (dataEntity["PayState"].ToString() == PAYSTATUS_NONPAYMENT)
            {
                // Only records not yet finished are returned, so a payment already turned into a
                // row is not added a second time when the operation runs again.
                DynamicObject[] payInfos = GetOnlinePayData(billId);
                if (payInfos != null && payInfos.Length > 0)
                {
                    //1、循环调用接口查询支付结果
                    foreach (DynamicObject payInfo in payInfos)
                    {
                        string transStatus = GetTransStatus(payInfo);
                        // For example, a record with status "01" and PayAmount 150 adds a row of
                        // 150 with FUsePoint 0. The same status with amount 0 adds no row and
                        // leaves the record unfinished, though its PayStatus is still set below.
                        if (transStatus == TRANSSTATUS_PAYSUCCESS)
                        {
                            //交易状态：支付成功
                            decimal payAmount = Convert.ToDecimal(payInfo["PayAmount"]);
                            if (payAmount > 0m)
                            {
                                //生成支付明细
                                DynamicObjectCollection payCollen = dataEntity[PAYMENT_ORM_ENTITY] as DynamicObjectCollection;
                                // The new row is built from the collection's own item type so it
                                // has the fields the entry expects.
                                DynamicObject paymentRow = new DynamicObject(payCollen.DynamicCollectionItemPropertyType);
                                paymentRow["FPayMode"] = Convert.ToString(payInfo["PayMode"]); //在线支付方式
                                paymentRow["SettleTypeId_Id"] = Convert.ToInt32(payInfo["FSettleTypeId_Id"]); //结算方式
                                paymentRow["FPaymentAmount"] = payAmount; //金额
                                paymentRow["FUsePoint"] = 0;
                                paymentRow["ReceiptAccountId_Id"] = Convert.ToInt32(payInfo["FReceiptAccountId_Id"]);
                                paymentRow["ReceiptOrgId_Id"] = Convert.ToInt32(payInfo["ReceiptOrgId_Id"]);
                                payCollen.Add(paymentRow);

                                //保存到数据库
                                BusinessDataServiceHelper.Save(this.Context, dataEntity);

                                //更新已支付的状态 和回写支付明细的内码
                                payInfo["FIsFinish"] = true;
                                // Links the payment record to the new row by the row's Id, and the
                                // finished flag keeps the record out of later loads.
                                payInfo["SourceBillEntryId"] = Convert.ToInt64(paymentRow["Id"]);
                                payInfo["PayStatus"] = transStatus;

                                OperateResult operateResult = new OperateResult();
                                operateResult.PKValue = billId;
                                operateResult.SuccessStatus = true;
                                operateResult.Message = string.Format("已将交易流水号“{0}”的支付添加至门店要货单的支付明细，请继续完成审核操作！", Convert.ToString(payInfo["TranSerialNo"]));
                                operateResult.MessageType = MessageType.InnerMsg;
                                // Informational result telling the user which serial number was
                                // added and that the bill still needs to be audited.
                                this.OperationResult.OperateResult.Add(operateResult);
                            }
                        }

                        //交易状态赋给支付信息
                        if (!string.IsNullOrWhiteSpace(transStatus))
                        {
                            // An empty status, from a blank serial number or a failed query,
                            // leaves the stored status unchanged.
                            payInfo["PayStatus"] = transStatus;
                        }
                    }

                    //2、保存支付信息收款数据
                    FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail") as FormMetadata;
                    // Every loaded record is saved, including those whose status did not change.
                    BusinessDataServiceHelper.Save(this.Context, meta.BusinessInfo, payInfos);
                }
            }
        }


        /// <summary>
        /// 查询在线支付结果
        /// </summary>
        private string GetTransStatus(DynamicObject payInfo)
        {
            string transStatus = string.Empty;
            // A record already marked successful is not queried again.
            if (Convert.ToString(payInfo["PayStatus"]) == TRANSSTATUS_PAYSUCCESS)
            {
                //下单状态为支付成功，不需要再查询结果
                transStatus = TRANSSTATUS_PAYSUCCESS;
                return transStatus;
            }

            string tranSerialNo = Convert.ToString(payInfo["TranSerialNo"]);
            // With no serial number there is nothing to query, so an empty status is returned
            // without a warning.
            if (!string.IsNullOrWhiteSpace(tranSerialNo))
            {
                //银行账号id
                int accountId = Convert.ToInt32(payInfo["FReceiptAccountId_Id"]);
                //开通在线支付的组织
                long ownerOrg = Convert.ToInt32(payInfo["OrgId_Id"]);
                //结算方式
                int settleTypeId = Convert.ToInt32(payInfo["FSettleTypeId_Id"]);
                //支付方式
                int payMode = Convert.ToInt32(payInfo["PayMode"]);

                JSONObject queryResult = null;
                try
                {
                    // 调接口，查询订单支付结果
                    queryResult = OnlinePayServiceHelper.QueryOrder(this.Context, new QueryOrderParameter(ownerOrg, 0, settleTypeId, payMode, accountId, tranSerialNo));
                }
                catch (Exception ex)
                {
                    string errorInfo = string.Format("在线支付查询异常,交易流水号{0}！", tranSerialNo);
                    // Any query exception stops the operation, with the serial number in the
                    // message.
                    throw new KDException("CY_Mobile", errorInfo, ex.InnerException, true);
                }
                // A null reply is also treated as an error and stops the operation.
                if (queryResult == null)
                {
                    string errorInfo = string.Format("在线支付查询异常,返回结果为null,交易流水号{0}！", tranSerialNo);
                    throw new KDException("CY_Mobile", errorInfo, true);
                }
                // Code 0 means the query itself succeeded. The status then comes from
                // data.kdTransStatus, and the caller treats only "01" as paid.
                if (queryResult.GetInt("code") == 0)
                {
                    transStatus = queryResult.GetJSONObject("data").GetString("kdTransStatus");
                }
                else
                {
                    // A non-zero code is reported as a warning against the record's source bill.
                    // Processing continues, and the status stays empty.
                    string errorInfo = string.Format("在线支付查询失败,交易流水号“{0}”：{1}!", tranSerialNo, queryResult.GetString("msg"));

                    OperateResult operateResult = new OperateResult();
                    operateResult.PKValue = Convert.ToUInt64(payInfo["SOURCEBILLID"]);
                    operateResult.SuccessStatus = false;
                    operateResult.Message = errorInfo;
                    operateResult.MessageType = MessageType.Warning;
                    this.OperationResult.OperateResult.Add(operateResult);
                }
            }
            return transStatus;
        }

        /// <summary>
        /// Loads the online payment records that belong to the given bill and are not yet finished.
        /// The result can be empty.
        /// </summary>
        private DynamicObject[] GetOnlinePayData(long billId)
        {
            string headEntityKey = "FBillHead";
            FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_OnlinePayDetail") as FormMetadata;
            
            OQLFilter filter = new OQLFilter();
            // Matches on source bill type and id, transaction type '1' and FIsFinish '0'.
            filter.Add(new OQLFilterHeadEntityItem()
            {
                EntityKey = headEntityKey,
                FilterString =
                    string.Format("FSOURCEBILLTYPE='{0}' and FSOURCEBILLID = '{1}'",
                    "DE_SCMS_ApplyGools",
                    billId) + string.Format(
                    " and FTransactionType='1' and FIsFinish='0' ")//业务类型-单据_支付;支付联机状态-未支付
            });
            return BusinessDataServiceHelper.Load(this.Context, meta.BusinessInfo, null, filter);
        }

    }
}
