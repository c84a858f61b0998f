/*
 * Refreshes the payment status of recharge bills and audits those that are paid. At the end of the
 * transaction, bills not in status C whose FTransStatus is not 01 have their order queried through
 * the online pay service. A successful query writes the returned kdTransStatus onto the in-memory
 * bill and, by merchant order id, into T_MOB_RechargeBill. Bills not in status C whose status is
 * now 01 are then submitted where needed and audited. Every step adds a row to a shared result
 * list, which is handed to the operation result afterward together with the isSuccess flag.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.RechargeBill
{
    [Description("充值单更新支付状态插件")]
    public class UpdateTransStatus : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Collects the messages from every step and later replaces the operation's own result
        /// list.
        /// </summary>
        OperateResultCollection opResults = new OperateResultCollection();

        //是否有成功记录，用于确认插件执行成功标志
        bool isSuccess;

        private static string PaySuccess = "01";     //支付成功

        #region 函数执行顺序

        /// <summary>
        /// Both fields must be loaded because EndOperationTransaction reads DocumentStatus and
        /// FTransStatus on every entity.
        /// </summary>
        public override void OnPreparePropertys(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            //传输查询数据库时需要的字段
            e.FieldKeys.Add("FDocumentStatus");
            e.FieldKeys.Add("FTransStatus");
        }

        /// <summary>
        /// Order matters here. Statuses are refreshed first, so the second filter sees the values
        /// just written to the entities, and bills confirmed as paid in this run are audited in the
        /// same run.
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            //获取支付状态
            var boAudits = e.DataEntitys.Where(item => item["DocumentStatus"].ToString() != "C" && item["FTransStatus"].ToString() != PaySuccess).ToArray();
            if (boAudits.Length == 0)
            {
                // The summary row uses bill id 0 and leaves isSuccess unchanged.
                AddOperateResult("没有单据需要获取支付状态", "更新成功", true, 0);
            }
            else
            {
                GetAndUpdateTranStatus(boAudits);
            }
            //支付成功且单据没有审核
            var boOnlines = e.DataEntitys.Where(entity => entity["DocumentStatus"].ToString() != "C" && entity["FTransStatus"].ToString() == PaySuccess).ToArray();
            if (boOnlines.Length == 0)
            {
                AddOperateResult("没有单据需要审核", "更新成功", true, 0);
            }
            else
            {
                AuditBills(boOnlines);
            }
            
        }

        /// <summary>
        /// Runs after the transaction, so every query and audit message gathered in opResults is
        /// shown to the user.
        /// </summary>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            //操作结果设置
            this.OperationResult.OperateResult = this.opResults;
            this.OperationResult.IsSuccess = isSuccess;
            this.OperationResult.IsShowMessage = true;
        }

        #endregion

        /// <summary>
        /// 获取交易状态，并更新充值单的交易状态
        /// </summary>
        /// <param name="dataEntitys"></param>
        private void GetAndUpdateTranStatus(DynamicObject[] dataEntitys)
        {
            //找到充值单内码
            List<long> ids = dataEntitys.Select(e => Convert.ToInt64(e["Id"])).ToList();
            //找到充值单信息
            var result = GetRechargeBills(ids);
            //充值单支付查询结果
            var paySuccessRechargeBills = new List<JSONObject> { };

            // Answers are queued in the order of result, so index i in the next loop pairs each
            // answer with the bill it came from.
            foreach (DynamicObject rechargeBills in result)
            {
                long orgId = Convert.ToInt64(rechargeBills["FRECHARGEORGID"]);
                int fSettleTypeId = Convert.ToInt32(rechargeBills["FSETTLETYPEID"]);
                int payMode = Convert.ToInt32(rechargeBills["FPAYMODE"]);
                string fMerOrderId = rechargeBills["FMerOrderId"].ToString();
                int fReceiptAccountId = Convert.ToInt32(rechargeBills["FRECEIPTACCOUNTID"]);

                //查询充值单的支付订单
                var queryResult = OnlinePayServiceHelper.QueryOrder(this.Context, new QueryOrderParameter(orgId, 0, fSettleTypeId, payMode, fReceiptAccountId, fMerOrderId));
                // DeepClone stores an independent copy of each response.
                paySuccessRechargeBills.Add(queryResult.DeepClone());
            }

            //将成功和失败的都存储，失败的交易状态为空,成功将交易状态设置为查询的状态
            for (int i = 0; i < paySuccessRechargeBills.Count; i++)
            {
                var queryResult = paySuccessRechargeBills[i];
                var message = string.Empty;
                var title = string.Empty;
                var success = false;
                var billNo = result[i]["FBillNo"].ToString();
                // A code of 0 marks a successful query. Writing kdTransStatus onto the matching
                // in-memory entity lets the second filter in EndOperationTransaction pick the bill
                // up for audit.
                if (queryResult.GetInt("code") == 0)
                {
                    long billId = Convert.ToInt64(result[i]["FId"]);
                    var find = dataEntitys.FirstOrDefault(item => Convert.ToInt64(item["Id"]) == billId);
                    find["FTransStatus"] = queryResult.GetJSONObject("data").GetString("kdTransStatus");
                    title = string.Format("获取支付状态成功：{0}", billNo);
                    message = string.Format("充值单{0}获取支付状态成功", billNo);
                    success = true;
                    isSuccess = true;
                }
                else
                {
                    title = string.Format("获取支付状态失败：{0}", billNo);
                    message = string.Format("充值单{0}获取支付状态失败：{1}", billNo, queryResult.GetString("msg"));
                    success = false;
                }
                // Every queried bill gets a result row, whether it succeeded or failed, keyed by
                // its FId.
                AddOperateResult(message, title, success, result[i]["FId"]);
            }
            //将查询成功的更新交易状态
            UpdateBillTransStatus(paySuccessRechargeBills.Where(r => r.GetInt("code") == 0).ToList());
        }

        /// <summary>
        /// 获取充值单信息
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetRechargeBills(List<long> ids)
        {
            // Reads the fields that QueryOrder needs. The left join to T_MOB_Balance by
            // organization adds the store's available balance.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select");
            sb.AppendLine("r.FId, --充值单内码");
            sb.AppendLine("r.FBillNo, --充值单编号");
            sb.AppendLine("r.FDocumentStatus, --充值单单据状态");
            sb.AppendLine("r.FRechargeAmount, --充值金额");
            sb.AppendLine("r.FMerOrderId, --充值单交易流水号");
            sb.AppendLine("r.FRECHARGEORGID,");
            sb.AppendLine("r.FSETTLETYPEID,");
            sb.AppendLine("r.FRECEIPTACCOUNTID,");
            sb.AppendLine("r.FPAYMODE,");
            sb.AppendLine("b.FAvailableAmount --门店可用余额");
            sb.AppendLine("from T_MOB_RechargeBill r");
            sb.AppendLine("left join T_MOB_Balance b on r.FRechargeOrgId = b.FORGID");
            sb.AppendLine(string.Format("where r.FId in ({0})", string.Join(",", ids)));

            return DBUtils.ExecuteDynamicObject(this.Context, sb.ToString());
        }

        /// <summary>
        /// 更新充值单的交易状态
        /// </summary>
        /// <param name="queryResults"></param>
        private void UpdateBillTransStatus(List<JSONObject> queryResults)
        {
            List<SqlObject> upDataSqlList = new List<SqlObject>();
            string transStatus = string.Empty;
            string merOrderId = string.Empty;
            foreach (var item in queryResults)
            {
                transStatus = item.GetJSONObject("data").GetString("kdTransStatus");
                merOrderId = item.GetJSONObject("data").GetString("merOrderId");
                // Rows are matched by the merchant order id taken from the response, not by FId. A
                // null status or id in the response is sent as an empty string.
                upDataSqlList.Add(new SqlObject("update T_MOB_RechargeBill set FTRANSSTATUS = @TransStatus where FMerOrderId = @MerOrderId",
                    new List<SqlParam>
                    {
                        new SqlParam("@TransStatus", KDDbType.String, transStatus ?? string.Empty),
                        new SqlParam("@MerOrderId", KDDbType.String, merOrderId ?? string.Empty)
                    }));
            }

            // All updates go to the database in one batch call.
            DBUtils.ExecuteBatch(this.Context, upDataSqlList);
        }


        /// <summary>
        /// 将交易成功的单子进行审核
        /// </summary>
        /// <param name="dataEntitys"></param>
        private void AuditBills(DynamicObject[] dataEntitys)
        {
            if (dataEntitys.Length == 0)
            {
                return;
            }
            // Submit and Audit both run through the business info of this loaded form.
            FormMetadata meta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_Mobile_RechargeBill") as FormMetadata;
            Kingdee.BOS.Orm.OperateOption options = OperateOption.Create();
            // Ignoring interaction lets submit and audit run without stopping for user
            // confirmation.
            options.SetIgnoreInteractionFlag(true);
            List<object> objs = new List<object>();
            foreach (var entity in dataEntitys)
            {
                // Only bills in status A or D are submitted first; the rest go straight to audit.
                if (entity["DocumentStatus"].ToString() == "A" || entity["DocumentStatus"].ToString() == "D")
                {
                    objs.Add(entity["Id"]);
                }
            }

            IOperationResult result = null;
            if (objs.Count > 0)
            {
                result = BusinessDataServiceHelper.Submit(this.Context, meta.BusinessInfo, objs.ToArray(), "Submit", options);
            }
            // Audit covers all given bills when nothing needed submitting or when the submit
            // succeeded. If the submit fails, its result is the one reported below.
            if (result == null || result.IsSuccess)
            {
                result = BusinessDataServiceHelper.Audit(this.Context, meta.BusinessInfo, dataEntitys.Select(e => e["Id"]).ToArray(), options);
            }
            //审核结果
            foreach (ValidationErrorInfo error in result.ValidationErrors)
            {
                //审核报错
                AddOperateResult(error.Message, error.Title, false, error.BillPKID);
            }
            // Each operate result row is copied into the shared list with its own name, message
            // and success status.
            foreach (OperateResult bill in result.OperateResult)
            {
                isSuccess = true;
                AddOperateResult(bill.Message, bill.Name, bill.SuccessStatus, bill.PKValue);
            }
        }

        #region 补助函数

        /// <summary>
        /// 添加成功失败操作栏消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="name"></param>
        /// <param name="successstatus"></param>
        /// <param name="billId"></param>
        private void AddOperateResult(string message, string name, bool successstatus, object billId)
        {
            // Builds one result row. billId is 0 for the summary messages that are not tied to a
            // bill.
            OperateResult optResult = new OperateResult();
            optResult.Message = message;
            optResult.Name = name;
            optResult.SuccessStatus = successstatus;
            optResult.PKValue = billId;
            this.opResults.Add(optResult);
        }
        #endregion
    }

}
