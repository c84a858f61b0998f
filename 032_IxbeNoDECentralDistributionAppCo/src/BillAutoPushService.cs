/*
 * Pushes a set of source bill rows into a target bill type through a conversion rule, then carries
 * the generated bills as far as the requested stage: draft, save, submit or audit. AutoPush loads
 * the target form metadata and picks the rule. It turns each source row into a selected row, runs
 * the push and numbers the new bills through GetBillNo. It then drafts, saves, submits and audits
 * them in that order, each step gated on the one before. Outcomes collect in an operate-result
 * collection and a list of validation errors, returned together in a dictionary under
 * "OperateResult" and "ValidationInfo". A draft that reports failure ends in a thrown KDException
 * instead.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Workflow.Contracts;
using Kingdee.BOS.Workflow.Models;
using Kingdee.BOS.Workflow.Models.EnumStatus;
using Kingdee.BOS.Workflow.Models.Template;
using IxbeNo.DE.CentralDistribution.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 自动单据类型转换下推服务类接口
    /// </summary>
    public class BillAutoPushService : IBillAutoPushService
    {
        /// <summary>
        /// 单据自动下推
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="objs">数据</param>
        /// <param name="sourceBill">当前单据formid</param>
        /// <param name="targetBill">下推单据formid</param>
        /// <param name="pushMessage">消息</param>
        /// <param name="flowKey">流程关键字，用于区分转换规则</param>
        /// <param name="OperationEnum">Save/Draft/Submit/Audit(4,5,6,7)</param>
        /// <param name="targetBillTypeId">单据转换选择的目标单据类型</param>
        /// <returns></returns>
        public Dictionary<string, object> AutoPush(Context ctx, DynamicObjectCollection objs,
            string sourceBill, string targetBill,
            string pushMessage, string flowKey = "DEFAULT",
            FormOperationEnum OperationEnum = FormOperationEnum.Draft, string targetBillTypeId = null)
        {
            // Every return path adds these two collections under the same two keys, so callers can
            // read both keys without checking for them.
            OperateResultCollection result = new OperateResultCollection();
            List<ValidationErrorInfo> validateErrors = new List<ValidationErrorInfo>();
            Dictionary<string, object> returnInfo = new Dictionary<string, object>();
            result.Clear();
            validateErrors.Clear();
            returnInfo.Clear();
            // OptionName is the label of the requested final operation and goes into every later
            // error message, so a save failure during an Audit request is reported under the audit
            // label; Draft and any value the switch does not name keep the default label.
            string OptionName = "暂存";
            switch (OperationEnum)
            {
                case FormOperationEnum.Save:
                    OptionName = "保存";
                    break;
                case FormOperationEnum.Submit:
                    OptionName = "提交";
                    break;
                case FormOperationEnum.Audit:
                    OptionName = "审核";
                    break;
            }
            string strBillNo = "";
            IMetaDataService metaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            // The target metadata is loaded before the empty check because its "_bill" element
            // names the target bill in every error message, including the empty-input one.
            FormMetadata f = (FormMetadata)metaDataService.Load(ctx, targetBill, true);
            // Empty input returns at once with one fatal error, and no rule lookup or push is
            // attempted.
            if (objs.Count() < 1)
            {
                Kingdee.BOS.Contracts.ServiceFactory.CloseService(metaDataService);
                string ErrorMsg = "下推【" + f.BusinessInfo.GetElement("_bill").ToString() + "】失败：源单数据为空！";
                var ErrorVal = new ValidationErrorInfo("FBillNo", "FID", 0, 0, "FID", ErrorMsg, "自动下推", ErrorLevel.FatalError);
                validateErrors.Add(ErrorVal);
                returnInfo.Add("OperateResult", result);
                returnInfo.Add("ValidationInfo", validateErrors);
                return returnInfo;
            }
            List<ConvertRuleElement> convertRule = metaDataService.GetConvertRules(ctx, sourceBill, targetBill);
            //找默认规则
            ConvertRuleElement rule = convertRule.FirstOrDefault(t => t.IsDefault);
            // A non-default flow key replaces the default rule with the rule whose Key equals it
            // even when none matches, so an unknown key gives null and the missing-rule error
            // below, not a fallback to the default rule.
            if (flowKey != "DEFAULT")
            {
                rule = convertRule.FirstOrDefault(t => t.Key == flowKey);
            }
            if (rule == null)
            {
                Kingdee.BOS.Contracts.ServiceFactory.CloseService(metaDataService);
                string ErrorMsg = "下推【" + f.BusinessInfo.GetElement("_bill").ToString() + "】失败：未设置单据转换规则！";
                // The error is tied to the first source row's FID, which the empty check above
                // guarantees exists.
                var ErrorVal = new ValidationErrorInfo("FBillNo", objs[0]["FID"].ToString(), 0, 0, objs[0]["FID"].ToString(), ErrorMsg, "自动下推", ErrorLevel.FatalError);
                validateErrors.Add(ErrorVal);
                returnInfo.Add("OperateResult", result);
                returnInfo.Add("ValidationInfo", validateErrors);
                return returnInfo;
            }
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(metaDataService);
            var listSelectedRow = new ListSelectedRow[objs.Count()];
            for (int i = 0; i < objs.Count(); i++)
            {
                var sourceRow = objs[i];
                ListSelectedRow row = null;
                var dynamicProperties = sourceRow.DynamicObjectType.Properties;
                // Rows whose type carries FEntryID are selected at entry level under "FEntity"
                // with their own index, so the push works line by line; rows without it select the
                // whole bill with an empty entry id and index 0.
                if (dynamicProperties.Contains("FEntryID"))
                {
                    row = new ListSelectedRow(sourceRow["FID"].ToString(), sourceRow["FEntryID"].ToString(), i, sourceBill);
                    row.EntryEntityKey = "FEntity";
                }
                else
                {
                    row = new ListSelectedRow(sourceRow["FID"].ToString(), "", 0, sourceBill);
                }
                // Every source row must have non-null FID and FBILLNO values, since both are read
                // with ToString.
                row.BillNo = sourceRow["FBILLNO"].ToString();
                listSelectedRow[i] = row;
            }
            IConvertService convertService = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
            OperateOption convertOption = OperateOption.Create();
            convertOption.SetVariableValue("ValidatePermission", true);
            PushArgs args = new PushArgs(rule, listSelectedRow);
            // A target bill type is set only when one is passed; with null, PushArgs keeps its own
            // default.
            if (targetBillTypeId != null)
            {
                args.TargetBillTypeId = targetBillTypeId;
            }
            ConvertOperationResult convertResult = null;
            try
            {
                // Only KDExceptionValidate is turned into a returned error; any other exception
                // from the push propagates to the caller.
                convertResult = convertService.Push(ctx, args, convertOption, true);
            }
            catch (KDExceptionValidate ex)
            {
                // Line breaks, tabs and spaces are stripped so the platform message fits on one
                // line, and the error is attached to the first selected row whichever row caused
                // it.
                string ErrorMsg = "下推【" + f.BusinessInfo.GetElement("_bill").ToString() + "】失败：" + ex.Message.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
                var ErrorVal = new ValidationErrorInfo("FBillNo", listSelectedRow[0].PrimaryKeyValue, 0, 0, listSelectedRow[0].FormID, ErrorMsg, "自动下推", ErrorLevel.FatalError);
                validateErrors.Add(ErrorVal);
                returnInfo.Add("OperateResult", result);
                returnInfo.Add("ValidationInfo", validateErrors);
                return returnInfo;
            }
            DynamicObject[] targetObjs = convertResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(convertService);
            // Numbers for all generated bills are fetched in one call and assigned by position, so
            // the loop relies on GetBillNo returning one entry per target object in the same
            // order.
            List<Kingdee.BOS.Core.Metadata.FormElement.BillNoInfo> billnoinfo = GetBillNo(ctx, f.BusinessInfo, targetObjs);
            //设置单号值
            for (int i = 0; i < targetObjs.Length; i++)
            {
                targetObjs[i]["BillNo"] = billnoinfo[i].BillNo;
                // The numbers gather comma-terminated: two bills numbered A1 and A2 give "A1,A2,".
                strBillNo = strBillNo + billnoinfo[i].BillNo + ",";
            }
            OperateOption option = OperateOption.Create();
            // Warnings are not ignored, and this one option object is shared by the draft, save,
            // workflow lookup and submit calls.
            Kingdee.BOS.Util.OperateOptionUtils.SetIgnoreWarning(option, false);
            ISetStatusService statusService = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
            // entryIds pairs each drafted bill's primary key with an empty value, the shape
            // SetBillStatus takes in the audit step; varList is filled only just before that step.
            List<KeyValuePair<object, object>> entryIds = new List<KeyValuePair<object, object>>();
            List<object> varList = new List<object>();
            ISaveService iSaveService = new Kingdee.BOS.App.Core.SaveService();
            IOperationResult daftResult = null;
            IOperationResult saveResult = null;
            IOperationResult submitResult = null;
            IOperationResult audittResult = null;
            try
            {
                // The draft step runs for every requested operation; its primary keys drive the
                // submit and audit steps, while save works on the same targetObjs instances.
                daftResult = new Kingdee.BOS.App.Core.DraftService().Draft(ctx, f.BusinessInfo, targetObjs, option, FormOperationEnum.Draft.ToString());
                var pkIds = new object[daftResult.OperateResult.Count];
                int pkIndex = 0;
                // A summary entry with the caller's pushMessage and the bill numbers is placed
                // first in result, marked successful, ahead of any per-bill results.
                AddMsgResult(result, ResManager.LoadKDString("自动下推成功", "016059000000900", Kingdee.BOS.Resource.SubSystemType.BOS,new object[0]), pushMessage + ResManager.LoadKDString("成功！单据编号：", "016059000000901", Kingdee.BOS.Resource.SubSystemType.BOS, new object[0]) + strBillNo, true);
                foreach (var item in daftResult.OperateResult)
                {
                    // Each step's own results reach result only when that step is the requested
                    // final one, so a Submit request returns the summary plus submit results, not
                    // draft or save results.
                    if (OperationEnum == FormOperationEnum.Draft)
                    {
                        result.Add(item);
                    }
                    pkIds[pkIndex] = item.PKValue;
                    entryIds.Add(new KeyValuePair<object, object>(item.PKValue, ""));
                    pkIndex++;
                }
                // If the draft produced no results, no step after it runs.
                if (daftResult.OperateResult.Count != 0)
                {
                    if (OperationEnum == FormOperationEnum.Save || OperationEnum == FormOperationEnum.Submit ||
                            OperationEnum == FormOperationEnum.Audit)
                    {
                        // Save runs only after a successful draft; a failed draft skips every
                        // later step and ends in the KDException thrown after the try block.
                        if (daftResult != null && daftResult.IsSuccess)
                        {
                            saveResult = new Kingdee.BOS.App.Core.SaveService().Save(ctx, f.BusinessInfo, targetObjs, option, FormOperationEnum.Save.ToString());
                            if (OperationEnum == FormOperationEnum.Save)
                            {
                                foreach (var item in saveResult.OperateResult)
                                {
                                    result.Add(item);
                                }
                            }
                            // Save errors are copied with the bill name and operation label
                            // prefixed to the message, keeping their field key, bill key, indexes,
                            // id, title and level.
                            foreach (var val in saveResult.ValidationErrors)
                            {
                                string ErrorMsg = "【" + f.BusinessInfo.GetElement("_bill").ToString() + "】【" + OptionName + "】操作失败：" + val.Message;
                                var ErrorVal = new ValidationErrorInfo(val.DisplayToFieldKey, val.BillPKID, val.DataEntityIndex, val.RowIndex, val.Id, ErrorMsg, val.Title, val.Level);
                                validateErrors.Add(ErrorVal);
                            }
                        }
                    }

                    if (OperationEnum == FormOperationEnum.Submit ||
                            OperationEnum == FormOperationEnum.Audit)
                    {
                        // Submit and Audit both need the save step to have produced results; a
                        // save that returned none stops the chain here.
                        if (saveResult != null && saveResult.OperateResult.Count > 0)
                        {
                            if (OperationEnum == FormOperationEnum.Submit)
                            {
                                IWorkflowTemplateService templateservice =
                                        Kingdee.BOS.Workflow.Contracts.ServiceFactory.GetWorkflowTemplateService(ctx);
                                string[] varPkIds = new string[pkIds.Length];
                                for (int i = 0; i < pkIds.Length; i++)
                                {
                                    varPkIds[i] = pkIds[i].ToString();
                                }
                                
                                // Workflow templates are looked up for all drafted keys, but only
                                // the first returned entry decides how the whole batch is
                                // submitted.
                                var startResult = templateservice.GetPrcListByFormID(targetBill, varPkIds, ctx, option);
                                if (startResult != null && startResult.Count > 0)
                                {
                                    var startInfo = startResult[0];
                                    // When the bill does not meet a workflow's start condition, an
                                    // error is recorded and submitResult stays null, so neither
                                    // submit results nor the audit step follow.
                                    if (startInfo.Result == TemplateResultType.DocNotMatch)
                                    {
                                        //提交失败
                                        string ErrorMsg = "【" + f.BusinessInfo.GetElement("_bill").ToString() + "】【" + OptionName + "】操作失败：单据不符合流程启动条件，不允许提交工作流！";
                                        var ErrorVal = new ValidationErrorInfo("FBillNo", listSelectedRow[0].PrimaryKeyValue, 0, 0, listSelectedRow[0].FormID, ErrorMsg, "自动下推", ErrorLevel.FatalError);
                                        validateErrors.Add(ErrorVal);
                                    }
                                    else if (startInfo.Result == TemplateResultType.WorkflowStarted)
                                    {
                                        IBOSWorkflowService boswfservicevice =
                                                Kingdee.BOS.Workflow.Contracts.ServiceFactory.GetBOSWorkflowService(ctx);
                                        // A started workflow submits through the workflow service
                                        // with the template list; any other template result, or no
                                        // list at all, falls back to a plain submit.
                                        submitResult = boswfservicevice.ListSubmit(ctx, f.BusinessInfo, 0, pkIds, startResult, option);
                                    }
                                    else
                                    {
                                        submitResult =
                                            new Kingdee.BOS.App.Core.SubmitService().Submit(ctx, f.BusinessInfo, pkIds,
                                                                                FormOperationEnum.Submit.ToString(), option);
                                    }
                                }
                                else
                                {
                                    submitResult =
                                        new Kingdee.BOS.App.Core.SubmitService().Submit(ctx, f.BusinessInfo, pkIds,
                                                                            FormOperationEnum.Submit.ToString(), option);
                                }
                            }
                            else
                            {
                                // An Audit request skips the workflow template check and submits
                                // directly.
                                submitResult =
                                    new Kingdee.BOS.App.Core.SubmitService().Submit(ctx, f.BusinessInfo, pkIds,
                                                                        FormOperationEnum.Submit.ToString(), option);
                            }
                            if (submitResult != null)
                            {
                                if (OperationEnum == FormOperationEnum.Submit)
                                {
                                    foreach (var item in submitResult.OperateResult)
                                    {
                                        result.Add(item);
                                    }
                                }
                                foreach (var val in submitResult.ValidationErrors)
                                {
                                    string ErrorMsg = "【" + f.BusinessInfo.GetElement("_bill").ToString() + "】【" + OptionName + "】操作失败：" + val.Message;
                                    var ErrorVal = new ValidationErrorInfo(val.DisplayToFieldKey, val.BillPKID, val.DataEntityIndex, val.RowIndex, val.Id, ErrorMsg, val.Title, val.Level);
                                    validateErrors.Add(ErrorVal);
                                }
                            }
                        }
                    }
                    // Audit runs only if submit produced results, and it sets the status of every
                    // drafted key in entryIds, not only those that submitted.
                    if (OperationEnum == FormOperationEnum.Audit && submitResult != null
                            && submitResult.OperateResult.Count > 0)
                    {
                        varList.Add("1");
                        varList.Add("");
                        audittResult = statusService.SetBillStatus(ctx, f.BusinessInfo, entryIds,
                                                                                varList,
                                                                                FormOperationEnum.Audit.ToString(), null);
                        foreach (var item in audittResult.OperateResult)
                        {
                            result.Add(item);
                        }
                        foreach (var val in audittResult.ValidationErrors)
                        {
                            string ErrorMsg = "【" + f.BusinessInfo.GetElement("_bill").ToString() + "】【" + OptionName + "】操作失败：" + val.Message;
                            var ErrorVal = new ValidationErrorInfo(val.DisplayToFieldKey, val.BillPKID, val.DataEntityIndex, val.RowIndex, val.Id, ErrorMsg, val.Title, val.Level);
                            validateErrors.Add(ErrorVal);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from draft through audit becomes one fatal error on the first
                // selected source row, and the results collected so far are still returned.
                string ErrorMsg = "【" + f.BusinessInfo.GetElement("_bill").ToString() + "】【" + OptionName + "】操作失败：" + ex.Message;
                var ErrorVal = new ValidationErrorInfo("FBillNo", listSelectedRow[0].PrimaryKeyValue, 0, 0, listSelectedRow[0].FormID, ErrorMsg, "自动下推", ErrorLevel.FatalError);
                validateErrors.Add(ErrorVal);
            }
            returnInfo.Add("OperateResult", result);
            returnInfo.Add("ValidationInfo", validateErrors);
            // The dictionary is already filled, but a draft that reported failure throws instead
            // of returning it, with each draft result message on its own line.
            if (daftResult != null && !daftResult.IsSuccess)
            {
                StringBuilder msg = new StringBuilder();
                for (int i = 0; i < daftResult.OperateResult.Count; i++)
                {
                    msg.AppendLine(daftResult.OperateResult[i].Message);
                }
                throw new KDException("", msg.ToString());
            }
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(iSaveService);
            return returnInfo;
        }

        /// <summary>
        /// 获取单据编码
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="businessInfo">数据相关信息</param>
        /// <param name="DataObject">目标单数据</param>
        /// <returns>单据编码信息</returns>
        private List<BillNoInfo> GetBillNo(Context ctx, BusinessInfo businessInfo, DynamicObject[] DataObject)
        {
            Dictionary<string, Object> param = new Dictionary<string, Object>();
            param["CodeTime"] = 0;//代表"保存"时获取单据编码，如果是1则代表"审核"时获取单据编码
            param["UpdateMaxNum"] = 1;
            Kingdee.BOS.App.Core.BusinessDataService bizDataServ = new Kingdee.BOS.App.Core.BusinessDataService();
            // One BillNoInfo per data object, in the same order, is what AutoPush relies on when
            // it reads the list by index.
            List<BillNoInfo> billNoInfo = bizDataServ.GetBillNo(ctx, businessInfo, DataObject, param, "");
            return billNoInfo;
        }

        /// <summary>
        /// 将结果添加到实体数据包
        /// </summary>
        /// <param name="operateResults"></param>
        /// <param name="name"></param>
        /// <param name="message"></param>
        /// <param name="SuccessStauts"></param>
        /// <param name="pkValue"></param>
        private void AddMsgResult(OperateResultCollection operateResults, string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
        {
            // The result is built from the arguments alone; when no key is passed, PKValue gets
            // the default string from the signature, as it does for AutoPush's summary entry.
            OperateResult resul = new OperateResult();
            resul.Message = message;
            resul.Name = name;
            resul.SuccessStatus = SuccessStauts;
            resul.PKValue = pkValue;
            operateResults.Add(resul);
        }
    }
}
