/*
 * Holds helpers for bill conversion (push-down) and one routine that pushes bills and takes the
 * results through the later form operations. ToOtherRecSelectedRow rewrites the selected-rows SQL
 * and passes it to a helper. ToOtherRecAfterLink fills organization, contact unit, cost, currency
 * and exchange fields on the target headers, then recomputes base amounts through SetBaseAmount.
 * AutoPushBD picks a conversion rule and pushes the source rows, numbers the new bills through
 * GetBillNo, and drafts them, then optionally saves, submits and audits them. The class has no
 * fields, so nothing is shared between calls.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection.Emit;
using System.Text;

namespace IxbeNo.DE.Common
{
    /// <summary>
    /// 下推服务
    /// </summary>
    [Description("下推服务")]
    public class ConvertService
    {
        #region 公共
        /// <summary>
        /// Works on the selected-rows SQL that the conversion event supplies. When the primary key
        /// is the entry id (compared case-insensitively), the entity prefix is stripped first. For
        /// example, with EntityKey "FEntity" and PkKey "FEntity_FEntryId", the text
        /// "FEntity_FEntryId" becomes "FEntryId". The resulting SQL and TConst_Table are then
        /// passed to DEConvertServiceHelper.IsCanGetValidOrgId.
        /// </summary>
        public void ToOtherRecSelectedRow(Context ctx,string EntityKey,string TConst_Table, Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args.InSelectedRowEventArgs e)
        {
            string sql;
            sql = e.InSelectedRowsSQL;            
            if (StringUtils.EqualsIgnoreCase(e.PkKey
                , EntityKey+ "_FEntryId"))
            {
                // Replace removes every occurrence of the prefix anywhere in the SQL, not only in
                // the key column.
                sql = sql.Replace(EntityKey + "_", "");
            }
            DEConvertServiceHelper.IsCanGetValidOrgId(ctx, sql, TConst_Table);
         }
        /// <summary>
        /// Fills derived fields on the target headers after links are created, and the order of
        /// steps matters. The settlement org comes from the sale org, and the pay org comes from
        /// the settlement org. Contact units are set next for settlement category 49, then cost and
        /// currency. The amounts are recomputed last, so they use the exchange rate that is on the
        /// header at that point.
        /// </summary>
        public void ToOtherRecAfterLink(Context ctx, Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args.CreateLinkEventArgs e)
        {
          
            // Keys starting with F are field keys passed to GetField, and keys without F are ORM
            // property names used to index the header objects. The "receiving" org is read from
            // the sale org field.
            string ReceiveOrgId = "FSALEORGID";//收货
            string ConsignORgIdORM = "SALEORGID";//收货
            string SettleOrgBD = "FSETTLEORGID";//结算
            string SettleOrgIdORM = "SETTLEORGID";//结算
            string PayOrgIdID = "FPAYORGID";//付
            // Holds one extended entity per target bill header, and every step below works on this
            // same set.
            var TargetFBillHead = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead"); //单据头
            // Despite its name, this is the cost field of the target form. SetCostId receives it
            // as the field to fill.
            var srcCostId = e.TargetBusinessInfo.GetField("FCOSTID");//目标单据(合同)成本对象
            // These casts give null when the field is missing or is not an org field. The org
            // fields must therefore exist as org fields on the target form, because their
            // OrgBizRel is read without a check.
            OrgField ReceiveOrgIdBdField = e.TargetBusinessInfo.GetField(ReceiveOrgId) as OrgField;
            OrgField settleOrgField = e.TargetBusinessInfo.GetField(SettleOrgBD) as OrgField;
            OrgField payOrgField = e.TargetBusinessInfo.GetField(PayOrgIdID) as OrgField;
            Field contactUnit = e.TargetBusinessInfo.GetField("FCONTACTUNIT");
            // Collects the ids of the sale orgs set on the headers and skips headers whose sale
            // org is empty.
            var consignOrgIds = TargetFBillHead
                .Select(x => x[ConsignORgIdORM] as DynamicObject)
                .Where(p => !p.IsNullOrEmpty()).Distinct()
                .Select(s => Convert.ToInt64(s["Id"])).ToList();
            // Passes the sale org field as the source and the settlement org field as the target,
            // together with the settlement field's business relation.
            DEConvertServiceHelper.SetRelationOrgByOrg(ctx, TargetFBillHead, consignOrgIds,
            ReceiveOrgIdBdField, settleOrgField, settleOrgField.OrgBizRel);
            // settleOrgIds is read after the call above, so it holds the settlement orgs that call
            // wrote. The pay org is derived from those settlement orgs.
            var settleOrgIds = TargetFBillHead
               .Select(x => x[SettleOrgIdORM] as DynamicObject)
               .Where(p => !p.IsNullOrEmpty())
               .Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            // The pay org field's own relation is passed here, so the pay org follows the relation
            // set up on that field.
            DEConvertServiceHelper.SetRelationOrgByOrg(ctx, TargetFBillHead, settleOrgIds,
            settleOrgField, payOrgField, payOrgField.OrgBizRel);
            // Keeps only headers whose settlement type has SETTLECATEGORY 49 and maps each sale
            // org id to itself. The raw "SALEORGID_Id" property is read. Distinct runs before
            // ToDictionary so that repeated ids do not throw. For example, two such headers with
            // sale org 100 give the single entry {100: 100}.
            Dictionary<long, long> customerDictionary = TargetFBillHead.Where(x => !x["SETTLETYPEID"].IsNullOrEmpty() && Convert.ToInt32(((DynamicObject)x["SETTLETYPEID"])["SETTLECATEGORY"]) == 49).AsEnumerable().Select(y => Convert.ToInt64(y[ConsignORgIdORM + "_Id"])).Distinct().ToDictionary(p => p, p => p);
            // The helper is skipped when no header has a category-49 settlement type.
            if (customerDictionary.Count > 0)
            {
                // The same category-49 filter is applied again to choose which headers get a
                // contact unit. The settlement org property name is passed for both of its name
                // arguments.
                DEConvertServiceHelper.SetCustmorByRecOrgId(ctx, TargetFBillHead.Where(x => !x["SETTLETYPEID"].IsNullOrEmpty() && Convert.ToInt32(((DynamicObject)x["SETTLETYPEID"])["SETTLECATEGORY"]) == 49), customerDictionary, SettleOrgIdORM, SettleOrgIdORM, contactUnit);
            }
            // Collects the ids of the settlement type objects on the headers, not cost ids. These
            // ids are handed to SetCostId together with the target cost field.
            var srcCostIds = TargetFBillHead.Select(x => x["SETTLETYPEID"] as DynamicObject)
                .Where(p => !p.IsNullOrEmpty()).Distinct()
                .Select(s => Convert.ToInt64(s["Id"])).ToList();


            DEConvertServiceHelper.SetCostId(ctx, TargetFBillHead, srcCostIds, srcCostId);
            // Sets currency, exchange type and exchange rate from the main-book standard currency
            // field, keyed by each header's settlement org.
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(ctx, TargetFBillHead, e.TargetBusinessInfo, "FMAINBOOKSTDCURRID", "CURRENCYID", "FEXCHANGETYPE", "ExchangeRate", SettleOrgIdORM);
            // Must stay after the currency step, because the base amounts are multiplied by the
            // header exchange rate.
            SetBaseAmount(TargetFBillHead);
        }
        #endregion
        #region  自动下推服务
        /// <summary>
        /// 针对操作或过滤表单,支持同时下推多张单据。
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="objs">需要下推的单据数据</param>
        /// <param name="sourceBill">使用的下推规则源单标识</param>
        /// <param name="targetBill">使用的下推规则目标单标识</param>
        /// <param name="pushMessage">下推操作描述</param>
        /// <param name="flowKey">选择的规则(同一组合下若有多个规则)</param>
        /// <param name="OperationEnum">下推后暂存、保存、提交或审核目标单</param>
        /// <param name="targetBillTypeId">指定下推后单据类型</param>
        /// <returns>服务执行后返回的结果</returns>
        public Dictionary<string, Object> AutoPushBD(Context ctx, DynamicObjectCollection objs, String sourceBill, String targetBill, String pushMessage, String flowKey = "DEFAULT", FormOperationEnum OperationEnum = FormOperationEnum.Draft, String targetBillTypeId = null)
        {
            // Every return path puts both result and ValidationErrorInfos into customResult, under
            // "OperateResult" and "ValidationInfo". Exceptions other than those caught below
            // propagate to the caller.
            OperateResultCollection result = new OperateResultCollection();
            List<ValidationErrorInfo> ValidationErrorInfos = new List<ValidationErrorInfo>();
            Dictionary<String, Object> customResult = new Dictionary<string, object>();
            //1、参数初始化
            result.Clear();
            ValidationErrorInfos.Clear();
            customResult.Clear();
            // Draft, and any enum value not listed below, keeps the draft label. The label is used
            // only inside error messages.
            String operateName = "暂存";
            switch (OperationEnum)
            {
                case FormOperationEnum.Save:
                    operateName = "保存";
                    break;
                case FormOperationEnum.Submit:
                    operateName = "提交";
                    break;
                case FormOperationEnum.Audit:
                    operateName = "审核";
                    break;
            }
            // Gathers the new bill numbers, each followed by a comma. For example, two bills give
            // "A001,A002,".
            string billNos = "";
            //2、公共校验
            IMetaDataService metaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            //2.1 目标单据元数据
            FormMetadata meta = (FormMetadata)metaDataService.Load(ctx, targetBill, true);
            // An empty source collection returns one error at once, naming the target bill
            // element. No rule lookup or push is attempted.
            if (objs.Count() < 1)
            {
                ServiceFactory.CloseService(metaDataService);
                var msg = "下推【" + meta.BusinessInfo.GetElement("_bill") + "】失败：源单数据为空！";
                var validationErrorInfo = new ValidationErrorInfo("FNUMBER", "FID", 0, 0, "FID", msg, "自动下推", ErrorLevel.Error);
                ValidationErrorInfos.Add(validationErrorInfo);
                customResult.Add("OperateResult", result);
                customResult.Add("ValidationInfo", ValidationErrorInfos);
                return customResult;
            }
            // The default rule is chosen first. Any flowKey other than "DEFAULT" replaces it with
            // the rule of that key. If no rule has that key, the result is null even when a
            // default rule exists. For example, flowKey "X" with no rule keyed "X" gives the error
            // below.
            var convertRules = metaDataService.GetConvertRules(ctx, sourceBill, targetBill);
            ConvertRuleElement convertRule = convertRules.FirstOrDefault((ConvertRuleElement t) => t.IsDefault);
            if (flowKey != "DEFAULT")
            {
                convertRule = convertRules.FirstOrDefault((ConvertRuleElement t) => t.Key == flowKey);
            }
            if (convertRule == null)
            {
                ServiceFactory.CloseService(metaDataService);
                String flowName = "下推【" + meta.BusinessInfo.GetElement("_bill") + "】失败：未设置单据转换规则！";
                // The error is reported against the FID of the first source row.
                var validationErrorInfo = new ValidationErrorInfo("FNUMBER", objs[0]["FID"].ToString(), 0, 0, objs[0]["FID"].ToString(), flowName, "自动下推", ErrorLevel.Error);
                ValidationErrorInfos.Add(validationErrorInfo);
                customResult.Add("OperateResult", result);
                customResult.Add("ValidationInfo", ValidationErrorInfos);
                return customResult;
            }
            ServiceFactory.CloseService(metaDataService);
            //2.2 构建参数
            var selectedRows = new ListSelectedRow[objs.Count()];
            for (int i = 0; i < objs.Count(); i++)
            {
                DynamicObject baseBalBill = objs[i];
                ListSelectedRow baseRow = new ListSelectedRow(baseBalBill["FID"].ToString(), "", 0, sourceBill);
                baseRow.BillNo = baseBalBill["FNUMBER"].ToString();
                selectedRows[i] = baseRow;
            }
            //3、下推目标单
            IConvertService convertSerive = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
            PushArgs arg = new PushArgs(convertRule, selectedRows);
            // The target bill type is overridden only when the caller supplies one; otherwise the
            // rule decides it.
            if (targetBillTypeId != null)
            {
                arg.TargetBillTypeId = targetBillTypeId;
            }
            ConvertOperationResult ret = null;
            try
            {
                // Only KDExceptionValidate is turned into a validation error. Its message has
                // newlines, spaces, tabs and carriage returns removed, and it is attributed to the
                // first selected row.
                ret = convertSerive.Push(ctx, arg, null, true);
            }
            catch (KDExceptionValidate kdException)
            {
                var msg = "下推【" + meta.BusinessInfo.GetElement("_bill") + "】失败：" + kdException.Message.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
                var validationErrorInfo = new ValidationErrorInfo("FNUMBER", selectedRows[0].PrimaryKeyValue, 0, 0, selectedRows[0].FormID, msg, "自动下推", ErrorLevel.Error);
                ValidationErrorInfos.Add(validationErrorInfo);
                customResult.Add("OperateResult", result);
                customResult.Add("ValidationInfo", ValidationErrorInfos);
                return customResult;
            }
            // The pushed target bills are kept in memory here. They are numbered and saved by the
            // steps below.
            DynamicObject[] tarBills = ret.TargetDataEntities.Select(p => p.DataEntity).ToArray();
            ServiceFactory.CloseService(convertSerive);
            //4、编码处理
            List<BillNoInfo> billNoList = GetBillNo(ctx, meta.BusinessInfo, tarBills);
            // Numbers are assigned by position, so GetBillNo must return one entry per target bill
            // in the same order.
            for (int i = 0; i < tarBills.Length; i++)
            {
                tarBills[i]["NUMBER"] = billNoList[i].BillNo;
                billNos += billNoList[i].BillNo + ",";
            }
            //5、保存、提交、审核，表单操作支持(适用表单,普通单据(内部/外部))
            OperateOption option = OperateOption.Create();
            // Sets the option so that warnings are not ignored during the following operations.
            OperateOptionUtils.SetIgnoreWarning(option, false);
            ISetStatusService serivce = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
            List<KeyValuePair<object, object>> billKeys = new List<KeyValuePair<object, object>>();
            List<object> objlist = new List<object>();
            ISaveService serviceProvider = new SaveService();
            IOperationResult staRet = null, saveRet = null, sumbitRet = null, variousRet = null;
            try
            {
                // Every push is drafted first, whatever operation was requested. The primary keys
                // returned by the draft feed the later submit and audit calls.
                staRet = new DraftService().Draft(ctx, meta.BusinessInfo, tarBills, option, FormOperationEnum.Draft.ToString());
                Object[] ids = new Object[staRet.OperateResult.Count];
                int j = 0;
                // The success message is added as soon as the draft call returns. It therefore
                // stays in result even when later steps report errors.
                AddMsgResult(result, ResManager.LoadKDString("自动下推成功", "016059000000900", SubSystemType.MOB), pushMessage + ResManager.LoadKDString("成功！单据编号：", "016059000000901", SubSystemType.MOB) + billNos, true);
                foreach (OperateResult re in staRet.OperateResult)
                {
                    // Only the results of the last requested step are added to result. In draft
                    // mode that step is the draft itself; the later steps add their own results at
                    // save, submit or audit.
                    if (OperationEnum == FormOperationEnum.Draft)
                    {
                        result.Add(re);
                    }
                    ids[j] = re.PKValue;
                    billKeys.Add(new KeyValuePair<object, object>(re.PKValue, ""));
                    j++;
                }
                if (staRet.OperateResult.Count > 0)
                {
                    if (OperationEnum == FormOperationEnum.Save || OperationEnum == FormOperationEnum.Submit || OperationEnum == FormOperationEnum.Audit)
                    {
                        //调用保存服务
                        if (staRet != null && staRet.IsSuccess)
                        {
                            // Saving runs only after a successful draft. Each save validation
                            // error is rewrapped with the bill name and the operation label.
                            saveRet = new SaveService().Save(ctx, meta.BusinessInfo, tarBills, option, FormOperationEnum.Save.ToString());
                            if (OperationEnum == FormOperationEnum.Save)
                            {
                                foreach (OperateResult re in saveRet.OperateResult)
                                {
                                    result.Add(re);
                                }
                            }
                            foreach (ValidationErrorInfo ve in saveRet.ValidationErrors)
                            {
                                var msg = "【" + meta.BusinessInfo.GetElement("_bill") + "】【" + operateName + "】操作失败：" + ve.Message;
                                var validationErrorInfo = new ValidationErrorInfo(ve.DisplayToFieldKey, ve.BillPKID, ve.DataEntityIndex, ve.RowIndex, ve.Id, msg, ve.Title, ve.Level);
                                ValidationErrorInfos.Add(validationErrorInfo);
                            }
                        }
                    }
                    //提交后的工作流处理
                    if (OperationEnum == FormOperationEnum.Submit || OperationEnum == FormOperationEnum.Audit)
                    {
                        // Submit and audit both need a save that returned results. Without one,
                        // nothing further runs.
                        if (saveRet != null && saveRet.OperateResult.Count > 0)
                        {
                            if (OperationEnum == FormOperationEnum.Submit)
                            {
                                //工作流部分
                                var workFlowService = Kingdee.BOS.Workflow.Contracts.ServiceFactory.GetWorkflowTemplateService(ctx);
                                String[] pkValues = new string[ids.Length];
                                // Reuses j to turn the drafted keys into strings for the workflow
                                // lookup.
                                for (j = 0; j < ids.Length; j++)
                                {
                                    pkValues[j] = ids[j].ToString();
                                }
                                List<Kingdee.BOS.Workflow.Models.Template.FindPrcResult> prclistlist = workFlowService.GetPrcListByFormID(targetBill, pkValues, ctx, option);
                                // Only the first workflow match is inspected. UnFit records an
                                // error and leaves sumbitRet null, so nothing is submitted.
                                // Success submits through the workflow service. Any other result,
                                // or no match at all, falls back to a plain submit.
                                if (prclistlist != null && prclistlist.Count > 0)
                                {
                                    var prclist = prclistlist[0];
                                    if (prclist.Result == Kingdee.BOS.Workflow.Models.EnumStatus.TemplateResultType.UnFit)//单据不符合流程启动条件
                                    {
                                        var msg = "【" + meta.BusinessInfo.GetElement("_bill") + "】【" + operateName + "】操作失败：单据不符合流程启动条件，不允许提交工作流！";
                                        var validationErrorInfo = new ValidationErrorInfo("FNUMBER", selectedRows[0].PrimaryKeyValue, 0, 0, selectedRows[0].FormID, msg, "自动下推", ErrorLevel.Error);
                                        ValidationErrorInfos.Add(validationErrorInfo);
                                    }
                                    else if (prclist.Result == Kingdee.BOS.Workflow.Models.EnumStatus.TemplateResultType.Success)//成功
                                    {
                                        var service = Kingdee.BOS.Workflow.Contracts.ServiceFactory.GetBOSWorkflowService(ctx);
                                        sumbitRet = service.ListSubmit(ctx, meta.BusinessInfo, 0, ids, prclistlist, option);
                                    }
                                    else
                                    {
                                        sumbitRet = new SubmitService().Submit(ctx, meta.BusinessInfo, ids, FormOperationEnum.Submit.ToString(), option);
                                    }
                                }
                                else
                                {
                                    sumbitRet = new SubmitService().Submit(ctx, meta.BusinessInfo, ids, FormOperationEnum.Submit.ToString(), option);
                                }
                            }
                            else
                            {
                                // In audit mode the workflow check is skipped and the bills are
                                // submitted directly.
                                sumbitRet = new SubmitService().Submit(ctx, meta.BusinessInfo, ids, FormOperationEnum.Submit.ToString(), option);
                            }
                            if (sumbitRet != null)
                            {
                                if (OperationEnum == FormOperationEnum.Submit)
                                {
                                    foreach (OperateResult re in sumbitRet.OperateResult)
                                    {
                                        result.Add(re);
                                    }
                                }
                                foreach (ValidationErrorInfo ve in sumbitRet.ValidationErrors)
                                {
                                    var msg = "【" + meta.BusinessInfo.GetElement("_bill") + "】【" + operateName + "】操作失败：" + ve.Message;
                                    ValidationErrorInfo validationErrorInfo = new ValidationErrorInfo(ve.DisplayToFieldKey, ve.BillPKID, ve.DataEntityIndex, ve.RowIndex, ve.Id, msg, ve.Title, ve.Level);
                                    ValidationErrorInfos.Add(validationErrorInfo);
                                }
                            }
                        }
                    }
                    //审核服务
                    if (OperationEnum == FormOperationEnum.Audit)
                    {
                        if (sumbitRet != null && sumbitRet.OperateResult.Count > 0)
                        {
                            // The audit goes through the status service for the drafted keys,
                            // using the arguments "1" and "" as built here. It runs only if the
                            // submit returned results.
                            objlist.Add("1");
                            objlist.Add("");
                            variousRet = serivce.SetBillStatus(ctx, meta.BusinessInfo, billKeys, objlist, FormOperationEnum.Audit.ToString(), null);
                            foreach (OperateResult re in variousRet.OperateResult)
                            {
                                result.Add(re);
                            }
                            foreach (ValidationErrorInfo ve in variousRet.ValidationErrors)
                            {
                                var msg = "【" + meta.BusinessInfo.GetElement("_bill") + "】【" + operateName + "】操作失败：" + ve.Message;
                                ValidationErrorInfo validationErrorInfo = new ValidationErrorInfo(ve.DisplayToFieldKey, ve.BillPKID, ve.DataEntityIndex, ve.RowIndex, ve.Id, msg, ve.Title, ve.Level);
                                ValidationErrorInfos.Add(validationErrorInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from draft to audit becomes one error against the first selected
                // row. The method then carries on to the return below.
                var msg = "【" + meta.BusinessInfo.GetElement("_bill") + "】【" + operateName + "】操作失败：" + ex.Message;
                var validationErrorInfo = new ValidationErrorInfo("FNUMBER", selectedRows[0].PrimaryKeyValue, 0, 0, selectedRows[0].FormID, msg, "自动下推", ErrorLevel.Error);
                ValidationErrorInfos.Add(validationErrorInfo);
            }
            customResult.Add("OperateResult", result);
            customResult.Add("ValidationInfo", ValidationErrorInfos);
            // A failed draft is raised as a KDException that joins each draft result message on
            // its own line. The dictionary built above is then not returned to the caller.
            if (staRet != null && !staRet.IsSuccess)
            {
                System.Text.StringBuilder msg = new System.Text.StringBuilder();
                for (int i = 0; i < staRet.OperateResult.Count; i++)
                {
                    msg.AppendLine(staRet.OperateResult[i].Message);
                }
                throw new KDException("", msg.ToString());
            }
            // The service created earlier is closed only on the normal return path.
            ServiceFactory.CloseService(serviceProvider);
            return customResult;
        }
        /// <summary>
        /// 金额计算
        /// </summary>
        /// <param name="bills"></param>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            // For each header, AMOUNT and NOTAXAMOUNT are set to AMOUNTFOR multiplied by
            // EXCHANGERATE. For example, 1000 at a rate of 6.5 gives 6500. Convert.ToDecimal turns
            // a null value into 0.
            for (var i = 0; i < bills.Length; i++)
            {
                var dataObject = bills[i].DataEntity;
                var ftaxAmountFor = Convert.ToDecimal(dataObject["AMOUNTFOR"]);
                var exchangerate = Convert.ToDecimal(dataObject["EXCHANGERATE"]);
                var amount = ftaxAmountFor * exchangerate;
                dataObject["AMOUNT"] = amount;
                dataObject["NOTAXAMOUNT"] = amount;
                // Entry rows use the header exchange rate. NOTAXAMOUNTFOR copies AMOUNTFOR_D, and
                // both base amounts become AMOUNTFOR_D multiplied by the rate. For example, 200 at
                // 6.5 gives 1300.
                var dyOb = (DynamicObjectCollection)dataObject["FEntity"];
                foreach (var dy in dyOb)
                {
                    var ftaxAmountFor_D = Convert.ToDecimal(dy["AMOUNTFOR_D"]);
                    var amount_D = ftaxAmountFor_D * exchangerate;
                    dy["NOTAXAMOUNTFOR"] = ftaxAmountFor_D;
                    dy["NOTAXAMOUNT_D"] = amount_D;
                    dy["AMOUNT_D"] = amount_D;
                }
            }
        }
        /// <summary>
        /// 获取编码
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="businessInfo"></param>
        /// <param name="DataObject"></param>
        /// <returns></returns>
        private List<BillNoInfo> GetBillNo(Context ctx, BusinessInfo businessInfo, DynamicObject[] DataObject)
        {
            // Passes CodeTime 0 and UpdateMaxNum 1 to the business data service, along with an
            // empty last argument. The returned list is used by position in AutoPushBD.
            Dictionary<string, object> par = new Dictionary<string, object>();
            par["CodeTime"] = 0;
            par["UpdateMaxNum"] = 1;
            BusinessDataService billNoServcie = new BusinessDataService();
            return billNoServcie.GetBillNo(ctx, businessInfo, DataObject, par, "");
        }
        /// <summary>
        /// 添加下推消息
        /// </summary>
        /// <param name="operateResults"></param>
        /// <param name="name"></param>
        /// <param name="message"></param>
        /// <param name="SuccessStauts"></param>
        /// <param name="pkValue"></param>
        private void AddMsgResult(OperateResultCollection operateResults, string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
        {
            // Builds one result entry from the arguments. PKValue takes the literal default
            // "Appdenix" when the caller gives none, as the success message in AutoPushBD does.
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = SuccessStauts;
            operateResult.PKValue = pkValue;
            operateResults.Add(operateResult);
        }
        #endregion
    }
}
