/*
 * After a Save commits, submits and then audits the saved bills through the platform's submit and
 * set-status services. Whether the chain runs depends on the first saved entity's DocumentStatus,
 * and entities already at C are left out of the id list. CheckOpResult turns a failed result into
 * an exception, first copying any pending interaction context into this operation's result so the
 * user can be asked to confirm.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 自动进行提交、审核
    /// </summary>
    [Description("保存后自动提交、审核插件")]
    public class AutoAuditOperationPlugin : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Success returns true; every failure path throws, so callers only ever see true. Results
        /// carrying interaction flags hand their InteractionContext and Sponsor to this operation
        /// before throwing. Other failures merge validation errors and throw with each
        /// OperateResult message on its own line.
        /// </summary>
        private bool CheckOpResult(IOperationResult opResult)
        {
            bool isSuccess = false;
            if (opResult.IsSuccess)
            {
                isSuccess = true;
            }
            else
            {
                if ((opResult.InteractionContext != null) && (opResult.InteractionContext.Option.GetInteractionFlag()).Count > 0)
                {
                    base.OperationResult.InteractionContext = opResult.InteractionContext;
                    base.OperationResult.Sponsor = opResult.Sponsor;
                    throw new Exception("本次操作需要用户确认是否继续，暂时中断");
                }
                opResult.MergeValidateErrors();
                //查看单据自动审核失败原因
                if (opResult.OperateResult == null)
                {
                    throw new Exception("未知原因导致自动提交、审核失败！");
                }

                StringBuilder sbFailResult = new StringBuilder();
                sbFailResult.AppendLine("自动提交、审核失败，失败原因：");
                foreach (var item in opResult.OperateResult)
                {
                    sbFailResult.AppendLine(item.Message);
                }
                throw new Exception(sbFailResult.ToString());
            }
            return isSuccess;
        }
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Nothing saved means nothing to submit or audit.
            if (e.DataEntitys.Length <= 0)
            {
                return;
            }
            string documentStatus = e.DataEntitys[0]["DocumentStatus"].ToString();
            // 保存时将创建单据; 再后面会调用提交、审核操作; 
            if (base.FormOperation.Operation != "Save" || documentStatus == "C")
            {
                return;
            }

            // p[0] is the entity's primary key; statuses A, C and A give two ids.
            object[] billIds = (from p in e.DataEntitys
                              where p["DocumentStatus"].ToString() != "C"
                              select p[0]).ToArray<object>();
            if (billIds.Length == 0)
            {
                return;
            }
            // When the first entity is already at B the submit step is skipped and the bills go
            // straight to audit.
            if (documentStatus != "B")
            {
                //提交
                OperateOption option = OperateOption.Create();
                // Interaction prompts are suppressed and the interaction flags are copied from the
                // current operation's option.
                option.SetIgnoreInteractionFlag(true);
                option.SetInteractionFlag(base.Option.GetInteractionFlag());
                ISubmitService requiredService = Kingdee.BOS.App.ServiceHelper.GetService<ISubmitService>();
                IOperationResult opResult = requiredService.Submit(base.Context, base.BusinessInfo, billIds, "Submit", option);
                if (!this.CheckOpResult(opResult))
                {
                    return;
                }
            }

            //审核
            OperateOption op = OperateOption.Create();
            op.SetIgnoreInteractionFlag(true);
            op.SetInteractionFlag(base.Option.GetInteractionFlag());
            List<KeyValuePair<object, object>> ks = new List<KeyValuePair<object, object>>();
            foreach (object id in billIds)
            {
                // Each bill id is paired with an empty value to form the key list passed to
                // SetBillStatus.
                ks.Add(new KeyValuePair<object, object>(id, ""));
            }
            List<object> pkIds = new List<object>();
            pkIds.Add("1");
            pkIds.Add("");
            ISetStatusService setStatus = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();

            IOperationResult result = setStatus.SetBillStatus(base.Context, base.BusinessInfo, ks, pkIds, "Audit", op);
            // 根据审核结果判断是否成功
            if (!this.CheckOpResult(result))
            {
                return;
            }
            // 设置当前表单的状态
            e.DataEntitys[0]["DocumentStatus"] = "C";
        }
    }
}
