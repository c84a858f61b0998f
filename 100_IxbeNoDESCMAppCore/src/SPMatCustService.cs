/*
 * Turns food sales bills into food material consumption bills by pushing them through the
 * platform's conversion service, then drafting, saving, submitting and auditing each generated
 * bill and recording the outcome on per-source log objects. AutoCreateBill groups the source
 * bills, calls CreateSPMatCustBillData to push each group, and runs CreateSPMatCust on every
 * resulting data packet, which chains DraftSPMatCust, SaveSPMatCust, SubmitSPMatCust and
 * AuditSPMatCust and stops at the first failing step. The logs are then saved, and HandleMessage
 * sends a notice for each log whose bill is not in status C. The private helpers read the ctx
 * field, which AutoCreateBill sets before anything else.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Msg;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.SCM.Contracts;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 食品材料耗用单自动生成服务
    /// </summary>
    public class SPMatCustService : ISPMatCustService
    {
        /// <summary>
        /// 源单标识，无默认
        /// </summary>
        private const string SourceFormId = "DE_POSSalesBill";
        /// <summary>
        /// 目标单标识--这个是开发平台的标识
        /// </summary>
        private const string TargetFormId = "DE_SP_MATCUST";
        /// <summary>
        /// 目标单默认单据类型标识
        /// </summary>
        private const string DefaultTargetBillTypeId = "57df8644cc7c68";
        /// <summary>
        /// 单据类型映射策略标识
        /// </summary>
        private const int BillTypeMapPolicyElementType = 7009;
        /// <summary>
        /// ---参数设置---标识
        /// </summary>
        private const string UserParameter = "UserParameter";
        /// <summary>
        /// -- 每组消息分组数
        /// </summary>
        private const int GroupNum = 200;


        //实体标识
        /// <summary>
        /// 实体：分录-
        /// </summary>
        public const string ENTITY_FEntity = "FEntity";
        /// <summary>
        /// 字段实际数量-
        /// </summary>
        public const string ORM_ActualQty = "ActualQty";


        /// <summary>
        /// ServiceContext
        /// </summary>
        private Context ctx;

        /// <summary>
        /// 自动生成下游单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="foodSalesBills"></param>
        /// <param name="logObjects"></param>
        public void AutoCreateBill(Context ctx, List<FoodSalesBill> foodSalesBills, DynamicObject[] logObjects)
        {
            // The private helpers read this field instead of taking a parameter, so it has to be
            // set before any push, save, submit, audit or query below runs.
            this.ctx = ctx;
            //formMetaData
            IMetaDataService service = null;
            // Target form metadata supplies the parameter object id and the BusinessInfo passed to
            // every draft, save, submit and audit call.
            service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            FormMetadata formMetaData = (FormMetadata)service.Load(ctx, TargetFormId, true);

            //获取表单参数设置数据
            FormMetadata parameterFormMetaData = (FormMetadata)service.Load(ctx, formMetaData.BusinessInfo.GetForm().ParameterObjectId, true);

            // The current user's parameters on the target form supply the IsClearZeroRow switch
            // read by ClearZeroRow, which treats a null packet as the switch being off.
            IUserParameterService userParameterService = Kingdee.BOS.Contracts.ServiceFactory.GetUserParameterService(ctx);
            //加载当前用户下设置的参数信息
            DynamicObject parameterData = userParameterService.Load(ctx, parameterFormMetaData.BusinessInfo, ctx.UserId, formMetaData.BusinessInfo.GetForm().Id, UserParameter);

            // Source bills that share shop day, bill type and bill mark are pushed together.
            // Groups run by ascending business day, then bill type, then bill mark descending, so
            // for the same day and type the group with the higher mark is handled first.
            var group = foodSalesBills.GroupBy(p => new { businessDate = p.ShopDay, billTypeId = p.BillTypeId, billMark = p.BillMark })
                   .OrderBy(g => g.Key.businessDate).ThenBy(g => g.Key.billTypeId).ThenByDescending(g => g.Key.billMark);

            // Each group is handled on its own: a failed push only marks the logs of that group,
            // and later groups still run.
            foreach (var items in group)
            {
                //下推参数构造
                List<string> BillIds = new List<string>();
                foreach (var item in items)
                {
                    BillIds.Add(item.Id.ToString());
                }
                // Logs are matched by comparing SourceBillId as a string with each source bill id,
                // so only the logs of this group are saved and messaged here.
                DynamicObject[] groupLogs = logObjects.Where(p => BillIds.Contains(Convert.ToString(p["SourceBillId"]))).ToArray();

                #region 分组进行下推生成单据，并保存日志，便于源单操作
                string targetMessage = string.Empty;
                // On failure the result is null and targetMessage carries the reason. On success
                // the message stays empty, and one group may yield several target packets.
                DynamicObject[] pushResultData = CreateSPMatCustBillData(BillIds, items.Key.billTypeId, ref targetMessage);

                // A null or empty result means the push failed or produced nothing. The message
                // then goes onto the logs of this group, which are saved and messaged.
                if (pushResultData == null || pushResultData.Length == 0)
                {
                    //下推异常
                    SavePushResultToLog(groupLogs, ref targetMessage);
                    // Only Message is changed for these logs; CreateStatus is not set here, so
                    // unless a log already holds 1, HandleMessage reports it against the source
                    // bill.
                    BusinessDataServiceHelper.Save(ctx, groupLogs);
                    HandleMessage(this.ctx, groupLogs);
                }
                else
                {//下推执行结果处理
                    // Every generated packet goes through the draft-to-audit chain, and its result
                    // is copied onto the logs of the source bills that fed it.
                    foreach (DynamicObject data in pushResultData)
                    {
                        string createMsg = string.Empty;
                        // createMsg ends up holding the message of the last step reached. A save
                        // success message is overwritten by the submit one, and a successful audit
                        // clears it to an empty string.
                        CreateSPMatCust(formMetaData, parameterData, data, ref createMsg);
                        List<string> dSourcBillIds = new List<string>();

                        #region 日志记录
                        // The link rows of each detail entry name the source bills this target was
                        // built from, which ties a packet back to its logs when one group yields
                        // several bills.
                        DynamicObjectCollection Entitys = data["Entity"] as DynamicObjectCollection;
                        foreach (DynamicObject entity in Entitys)
                        {
                            dSourcBillIds.AddRange(
                                (entity["FEntity_Link"] as DynamicObjectCollection).Select(p => p["SBillId"].ToString()));
                        }

                        // Several entries can link to the same source bill, so duplicates are
                        // dropped before the logs are updated.
                        dSourcBillIds = dSourcBillIds.Distinct().ToList();

                        foreach (string sourceId in dSourcBillIds)
                        {
                            // The lookup runs over all log objects passed in, not only groupLogs,
                            // and takes the first log whose SourceBillId matches; a source without
                            // a log is skipped.
                            DynamicObject logObject = logObjects
                                .Where(p => p["SourceBillId"].ToString() == sourceId).FirstOrDefault();
                            if (logObject != null)
                            {
                                // CreateStatus 1 makes HandleMessage report against the target
                                // bill. It is set whenever the push produced this packet, even if
                                // a step inside CreateSPMatCust failed.
                                logObject["CreateStatus"] = "1";
                                logObject["TargetBillId"] = data["Id"];
                                logObject["TargetBillNO"] = data["BillNo"];
                                logObject["TargetBillTypeId_Id"] = data["BillType_Id"];
                                // SubmitSPMatCust sets DocumentStatus to B and AuditSPMatCust to C
                                // on success. HandleMessage skips C, so only bills that stopped
                                // short of audit produce a notice.
                                logObject["BillStatus"] = data["DocumentStatus"];
                                logObject["Message"] = createMsg;
                            }
                        }
                        #endregion
                    }

                    //保存日志
                    BusinessDataServiceHelper.Save(ctx, groupLogs);
                    //业务处理
                    HandleMessage(this.ctx, groupLogs);
                }

                #endregion
            }
        }

        /// <summary>
        /// 消息提示
        /// 未审核的单据向消息接收人发送消息
        /// </summary>
        /// <param name="logObjects"></param>
        private void HandleMessage(Context ctx, DynamicObject[] logObjects)
        {
            // 消息发送
            string title = "食品销售清单即时生成食品材料耗用单异常！";
            // One message is sent per remaining log, to every receiver that GetReceivers finds for
            // the log's organization.
            foreach (DynamicObject log in logObjects)
            {
                // 过滤已审核的单据
                if (Convert.ToString(log["BillStatus"]) == "C")
                {
                    // An audited bill needs no notice. Logs from a failed push keep whatever
                    // BillStatus they already held.
                    continue;
                }

                string content = string.Empty;
                string formId = string.Empty;
                string billId = string.Empty;

                // Here the message points to the generated target bill and quotes the last step's
                // message. For example, a bill that was submitted but failed audit shows its
                // target number followed by the audit failure text.
                if (Convert.ToString(log["CreateStatus"]) == "1")
                {
                    formId = TargetFormId;
                    billId = Convert.ToString(log["TargetBillId"]);
                    content = string.Format("食品材料耗用单【{0}】{1}", Convert.ToString(log["TargetBillNO"]), Convert.ToString(log["Message"]));
                }
                else
                {
                    // Otherwise the push failed for this source, so the message points to the
                    // source bill and carries the push error.
                    formId = SourceFormId;
                    billId = Convert.ToString(log["SourceBillId"]);
                    content = string.Format("食品销售清单【{0}】下推失败，{1}", Convert.ToString(log["SourceBillNO"]), Convert.ToString(log["Message"]));
                }
                // The current user is the sender, and FOrgId_Id selects the receivers;
                // Convert.ToInt32 needs the org id to fit in an int.
                SendMessage(ctx, formId, billId, title, content, DateTime.Now, ctx.UserId, Convert.ToInt32(log["FOrgId_Id"]));
            }
        }

        /// <summary>
        /// 需要将生成后的内容反写到日志对象中
        /// </summary>
        /// <param name="logObjects"></param>
        /// <param name="errorMsg"></param>
        private void SavePushResultToLog(DynamicObject[] logObjects, ref string errorMsg)
        {
            // The same push error goes onto every log of the group, because a failed push gives no
            // per-bill detail.
            foreach (DynamicObject dObject in logObjects)
            {
                dObject["Message"] = errorMsg;
            }
        }

        /// <summary>
        /// 批量生成食品材料耗用-日汇总单
        /// </summary>
        /// <param name="BillIds">源单内码</param>
        /// <param name="billTypeId">源单单据类型</param>
        /// <param name="message">下推过程中的错误描述</param>
        private DynamicObject[] CreateSPMatCustBillData(List<string> BillIds, string billTypeId, ref string message)
        {
            // The push takes list-style selected rows. Each source id becomes one row with an
            // empty entry key and its position in BillIds as the row index.
            ListSelectedRowCollection selectCollection = new ListSelectedRowCollection();

            //获取下推列表行数据
            for (int i = 0; i < BillIds.Count; i++)
            {
                ListSelectedRow selectedRow = new ListSelectedRow(BillIds[i], string.Empty, i, SourceFormId);
                selectCollection.Add(selectedRow);
            }

            // Only the conversion rule marked as default between the source and target forms is
            // used; with none, no push is attempted.
            List<ConvertRuleElement> elements = ConvertServiceHelper.GetConvertRules(ctx, SourceFormId, TargetFormId);
            ConvertRuleElement element = elements.FirstOrDefault(t => t.IsDefault);

            if (element == null)
            {
                message = "不存在默认转换规则!";
                return null;
            }

            //获取目标单据类型
            string targetBillTypeId = string.Empty;
            try
            {
                // The policy whose ElementType equals BillTypeMapPolicyElementType is cast to
                // BillTypeMapPolicyElement and searched for this source bill type. Any exception
                // here, including the null access when the rule holds no such policy, ends the
                // push with a mapping error message.
                var billTypePolicy = element.Policies.Where(p => p.ElementType == BillTypeMapPolicyElementType).FirstOrDefault() as BillTypeMapPolicyElement;
                var billTypeMapElement = billTypePolicy.BillTypeMaps.Where(p => p.SourceBillTypeId == billTypeId).FirstOrDefault();
                // A source bill type that has no mapping falls back to DefaultTargetBillTypeId.
                targetBillTypeId = billTypeMapElement == null ? DefaultTargetBillTypeId : billTypeMapElement.TargetBillTypeId;
            }
            catch (Exception ex)
            {
                message = $"获取单据类型映射异常：{ex.Message}";
                return null;
            }


            ConvertOperationResult operationResult = null;
            try
            {
                //下推
                PushArgs pushArgs = new PushArgs(element, selectCollection.ToArray())
                {
                    TargetBillTypeId = targetBillTypeId,//指定目标单据类型
                    TargetOrgId = 0//指定所属组织 - 可为空,不处理
                };
                // Warnings are ignored so that they do not halt the push; errors and exceptions
                // still fail it.
                OperateOption option = OperateOption.Create();
                OperateOptionUtils.SetIgnoreWarning(option, true);
                operationResult = ConvertServiceHelper.Push(ctx, pushArgs, option);
            }
            catch (KDExceptionValidate ex)
            {
                // A validation failure carries its reason in ValidateString rather than Message,
                // so it is caught before the general KDException.
                message = $"下推验证失败：{ex.ValidateString}";
                return null;
            }
            catch (KDException ex)
            {
                message = $"下推出现异常：{ex.Message}";
                return null;
            }
            catch (Exception ex)
            {
                message = $"下推出现异常：{ex.Message}";
                return null;
            }

            //下推结果
            DynamicObject[] data = operationResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();
            // One data packet per generated target bill; these packets are what CreateSPMatCust
            // drafts, saves, submits and audits.
            return data;
        }

        /// <summary>
        /// 生成食品材料耗用-日汇总单-后续操作
        /// </summary>
        /// <param name="formMetaData">单据窗体元数据</param>
        /// <param name="parameterData">单据表单参数</param>
        /// <param name="spMatCustData">将要保存的单据数据包</param>
        /// <param name="createMsg">生成过程中的错误描述</param>
        private void CreateSPMatCust(FormMetadata formMetaData, DynamicObject parameterData, DynamicObject spMatCustData, ref string createMsg)
        {
            // Zero-quantity rows are removed first, so a packet whose rows were all removed is
            // caught by the check below before anything is stored.
            ClearZeroRow(parameterData, spMatCustData);
            // A packet with no detail rows is never drafted. The required-entry message becomes
            // the log message, and the chain stops.
            if ((spMatCustData["Entity"] as DynamicObjectCollection).Count == 0)
            {
                createMsg = string.Format("分录“明细”是必填项。");
                return;
            }

            //暂存食品材料
            OperateOption draftOption = OperateOption.Create();
            OperateOptionUtils.SetIgnoreWarning(draftOption, true);
            OperateOptionExt.SetIgnoreInteractionFlag(draftOption, true);
            // Each step returns false and sets createMsg on failure, and the chain stops there. A
            // failed save, for example, leaves the bill drafted and never submits it.
            if (!DraftSPMatCust(formMetaData.BusinessInfo, spMatCustData, draftOption, ref createMsg))
            {
                return;
            }

            //保存食品材料
            OperateOption saveOption = OperateOption.Create();
            OperateOptionUtils.SetIgnoreWarning(saveOption, true);
            OperateOptionExt.SetIgnoreInteractionFlag(saveOption, true);
            // The save runs on the same packet the draft used, so it acts on the drafted bill.
            if (!SaveSPMatCust(formMetaData.BusinessInfo, spMatCustData, saveOption, ref createMsg))
            {
                return;
            }

            //提交食品材料
            OperateOption submitOption = OperateOption.Create();
            // Submit and audit address the bill by its primary key, so they rely on the save
            // having stored the packet.
            if (!SubmitSPMatCust(formMetaData.BusinessInfo, spMatCustData, submitOption, ref createMsg))
            {
                return;
            }

            //审核食品材料
            OperateOption auditOption = OperateOption.Create();
            // The audit result is not checked here; its outcome is visible through createMsg and
            // DocumentStatus on the packet.
            AuditSPMatCust(formMetaData.BusinessInfo, spMatCustData, auditOption, ref createMsg);
        }

        /// <summary>
        /// 是否存在清空空行
        /// </summary>
        /// <param name="parameterData">单据表单参数</param>
        /// <param name="dyObject">将要保存的单据数据包</param>
        private void ClearZeroRow(DynamicObject parameterData, DynamicObject dyObject)
        {
            // Rows are removed only when IsClearZeroRow is true; with no parameter packet every
            // row is kept.
            if (parameterData != null && Convert.ToBoolean(parameterData["IsClearZeroRow"]))
            {
                DynamicObjectCollection entrys = dyObject["Entity"] as DynamicObjectCollection;

                //将实际耗用量为0的行移除
                var lstRemove = entrys.Where(x => Convert.ToDecimal(x[ORM_ActualQty]) == 0).ToList();
                // The zero rows are gathered into a list first, because removing from the
                // collection while enumerating it would break the enumeration. Rows with ActualQty
                // 5, 0 and 0.00 leave only the first, since Convert.ToDecimal compares the values
                // numerically.
                foreach (var removeRow in lstRemove)
                {
                    entrys.Remove(removeRow);
                }
            }
        }

        /// <summary>
        /// 暂存向导单据
        /// </summary>
        /// <param name="businessInfo">业务对象元数据, 从元数据服务获取</param>
        /// <param name="dyObject">储存窗体数据, 从数据包服务获取</param>
        /// <param name="draftOption">暂存选项</param>
        /// <returns>暂存成功与否。true：成功；false：失败</returns>
        private bool DraftSPMatCust(BusinessInfo businessInfo, DynamicObject dyObject, OperateOption draftOption, ref string createMsg)
        {
            //暂存系统标准数据
            IOperationResult draftResult = BusinessDataServiceHelper.Draft(ctx, businessInfo, dyObject, draftOption, "Draft");
            // A null result is reported as a failure with an unknown cause.
            if (draftResult == null)
            {
                createMsg = string.Format("未知原因导致暂存食品材料耗用单失败！");
                return false;
            }

            //保存操作失败
            if (!draftResult.IsSuccess)
            {
                // Validation errors are merged into OperateResult, and the messages are then
                // joined without a separator. If none exist, the interaction context's short
                // message is used instead.
                draftResult.MergeValidateErrors();
                StringBuilder messages = new StringBuilder();

                foreach (OperateResult result in draftResult.OperateResult)
                {
                    messages.Append(result.Message);
                }

                if (messages.Length <= 0 && draftResult.InteractionContext != null)
                {
                    messages.Append(draftResult.InteractionContext.SimpleMessage);
                }

                // The joined reasons go to createMsg, and the false return makes CreateSPMatCust
                // stop.
                createMsg = string.Format("食品材料耗用单暂存失败：{0}", messages.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 保存向导单据
        /// </summary>
        /// <param name="businessInfo">The business info.</param>
        /// <param name="dyObject">The data object.</param>
        /// <param name="saveOption">The save option.</param>
        /// <param name="createMsg">生成过程中的错误描述</param>
        /// <returns>System.Boolean.</returns>
        private bool SaveSPMatCust(BusinessInfo businessInfo, DynamicObject dyObject, OperateOption saveOption, ref string createMsg)
        {
            IOperationResult operationResult = null;
            try
            {
                // An exception from the save becomes a failure message instead of escaping the
                // loop in AutoCreateBill.
                operationResult = BusinessDataServiceHelper.Save(ctx, businessInfo, dyObject, saveOption, "Save");
            }
            catch (Exception ex)
            {
                createMsg = string.Format("保存失败：{0}", ex.Message);
                return false;
            }

            if (operationResult == null)
            {
                createMsg = string.Format("未知原因导致保存食品材料耗用单失败！");
                return false;
            }

            if (operationResult.IsSuccess)
            {
                // The message quotes the packet's BILLNO. Submit always runs after a successful
                // save and replaces this text.
                createMsg = string.Format("食品材料耗用单【{0}】保存成功！", (dyObject["BILLNO"]).ToString());
                return true;
            }

            operationResult.MergeValidateErrors();
            StringBuilder messages = new StringBuilder();

            foreach (OperateResult result in operationResult.OperateResult)
            {
                messages.Append(result.Message);
            }

            if (messages.Length <= 0 && operationResult.InteractionContext != null)
            {
                messages.Append(operationResult.InteractionContext.SimpleMessage);
            }

            // The failure text notes that the bill stays drafted, since DraftSPMatCust already
            // stored it.
            createMsg = string.Format("食品材料耗用单保存失败：{0} 已暂存。", messages.ToString());
            return false;
        }

        /// <summary>
        /// 提交向导单据
        /// </summary>
        /// <param name="businessInfo">The business info.</param>
        /// <param name="dyObject">The data object.</param>
        /// <param name="submitOption">The submit option.</param>
        /// <param name="createMsg">生成过程中的错误描述</param>
        /// <returns>System.Boolean.</returns>
        private bool SubmitSPMatCust(BusinessInfo businessInfo, DynamicObject dyObject, OperateOption submitOption, ref string createMsg)
        {
            IOperationResult operationResult = null;
            try
            {
                // Submit takes the primary key of the stored packet, not the packet itself.
                operationResult = BusinessDataServiceHelper.Submit(ctx, businessInfo, new object[] { OrmUtils.GetPrimaryKeyValue(dyObject, true) }, "Submit", submitOption);
            }
            catch (Exception ex)
            {
                createMsg = string.Format("提交失败：{0}", ex.Message);
                return false;
            }

            if (operationResult == null)
            {
                createMsg = string.Format("未知原因导致提交食品材料耗用单失败！");
                return false;
            }

            if (operationResult.IsSuccess)
            {
                createMsg = string.Format("提交成功！");
                // Only the in-memory packet is marked B; AutoCreateBill copies this status into
                // the log's BillStatus.
                dyObject["DocumentStatus"] = "B";
                return true;
            }

            // Here the reasons come from OperateResult alone, joined without a separator.
            StringBuilder messages = new StringBuilder();
            foreach (OperateResult result in operationResult.OperateResult)
            {
                messages.Append(result.Message);
            }

            createMsg = string.Format("提交失败：{0}", messages.ToString());
            return false;
        }

        /// <summary>
        /// 审核向导单据
        /// </summary>
        /// <param name="businessInfo">The business info.</param>
        /// <param name="dyObject">The data object.</param>
        /// <param name="auditOption">The audit option.</param>
        /// <param name="createMsg">生成过程中的错误描述</param>
        /// <returns>System.Boolean.</returns>
        private bool AuditSPMatCust(BusinessInfo businessInfo, DynamicObject dyObject, OperateOption auditOption, ref string createMsg)
        {
            IOperationResult operationResult = null;
            try
            {
                // Audit also addresses the stored bill by its primary key.
                operationResult = BusinessDataServiceHelper.Audit(ctx, businessInfo, new object[] { OrmUtils.GetPrimaryKeyValue(dyObject, true) }, auditOption);
            }
            catch (Exception ex)
            {
                createMsg = string.Format("审核失败：{0}", ex.Message);
                return false;
            }

            if (operationResult == null)
            {
                createMsg = string.Format("未知原因导致审核食品材料耗用单失败！");
                return false;
            }

            if (operationResult.IsSuccess)
            {
                // The empty message on success means an audited bill's log carries no text, and
                // HandleMessage skips that log anyway because of status C.
                createMsg = "";
                // C is the status that HandleMessage filters out.
                dyObject["DocumentStatus"] = "C";
                return true;
            }

            StringBuilder messages = new StringBuilder();

            foreach (OperateResult result in operationResult.OperateResult)
            {
                messages.Append(result.Message);
            }

            // When no result message exists, the interaction context's short message becomes the
            // reason.
            if (messages.Length <= 0 && operationResult.InteractionContext != null)
            {
                messages.Append(operationResult.InteractionContext.SimpleMessage);
            }

            createMsg = string.Format("审核失败：{0}", messages.ToString());
            return false;
        }

        #region 发消息
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="formId"></param>
        /// <param name="billId"></param>
        /// <param name="title"></param>
        /// <param name="content"></param>
        /// <param name="dateNow"></param>
        /// <param name="senderId"></param>
        /// <param name="orgId"></param>
        private void SendMessage(Context ctx, string formId, string billId, string title, string content, DateTime dateNow, long senderId, int orgId)
        {
            // A common message with the bill id as KeyValue and the form id as ObjectTypeId, so
            // the notice refers to that bill.
            MessageSend messageObject = (MessageSend)new DynamicObject(MessageSend.MessageSendType);
            messageObject.Content = content;
            messageObject.CreateTime = dateNow;
            messageObject.MsgType = Kingdee.BOS.Core.Msg.MsgType.CommonMessage;
            messageObject.SenderId = senderId;
            messageObject.Title = title;
            messageObject.KeyValue = billId;
            messageObject.ObjectTypeId = formId;
            StringBuilder sBuilder = new StringBuilder();
            // Every user returned for the organization is added as a receiver; with none, the
            // receiver list stays empty.
            DynamicObjectCollection receivers = GetReceivers(orgId);
            foreach (DynamicObject receiver in receivers)
            {
                messageObject.Receivers.Add(GetMessageReveivers(messageObject, receiver, sBuilder));
            }
            // The display text holds the receiver names that GetMessageReveivers collected, joined
            // with "、".
            messageObject.ReceiversDisp = sBuilder.ToString();
            try
            {
                ISMSService msg = Kingdee.BOS.App.ServiceHelper.GetService<ISMSService>();
                // A send failure is logged and swallowed, so HandleMessage carries on with the
                // remaining logs.
                msg.SendMessage(ctx, messageObject, true);
            }
            catch (Exception ex)
            {
                Logger.Error("JALMEREN", "SPMatCustService", ex);//错误需要日志
            }
        }

        /// <summary>
        /// 获取消息接受人
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetReceivers(int orgId)
        {
            // Receivers are users listed in T_SP_MATCUSTMSGENTRY whose organization is 0 or the
            // given one. DISTINCT merges a user listed for both into one row, and orgId is an int,
            // so only digits are put into the SQL.
            string sql = $@"select DISTINCT u.FUSERID,u.FNAME from T_SP_MATCUSTMSGENTRY  m inner join  t_sec_user u on u.FUSERID=m.FMSGRECEIVER WHERE m.forgid=0 OR m.forgid={orgId} ";
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        ///  获取消息接受人
        /// </summary>
        /// <param name="message"></param>
        /// <param name="objReveiver"></param>
        /// <param name="sBuilder"></param>
        /// <returns></returns>
        private MessageSend.ReceiverEntity GetMessageReveivers(MessageSend message, DynamicObject objReveiver, StringBuilder sBuilder)
        {
            // Each receiver entity points to a user object built from FUSERID and FNAME, and back
            // to the message it belongs to.
            MessageSend.ReceiverEntity receiveObject = (MessageSend.ReceiverEntity)new DynamicObject(MessageSend.ReceiverEntityType);
            DynamicObject receiver = new DynamicObject(MsgUser.UserType);
            receiver["Id"] = objReveiver["FUSERID"];
            receiver["Name"] = objReveiver["FNAME"];
            // The separator goes before every name except the first, so the names A and B become
            // "A、B".
            if (sBuilder.Length > 0)
            {
                sBuilder.Append("、");
            }
            sBuilder.Append(objReveiver["FNAME"].ToString());
            receiveObject.Receiver = (MsgUser)receiver;
            receiveObject.MessageSend = message;
            return receiveObject;
        }
        #endregion

        //下推日志
        Dictionary<long, DynamicObject> logObjects = new Dictionary<long, DynamicObject>();
    }
}
