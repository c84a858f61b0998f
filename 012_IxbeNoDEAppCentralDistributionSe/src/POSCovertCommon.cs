/*
 * Converts a batch of source bills into target bills through the conversion service, then takes
 * the new bills through draft and, if asked, save, submit and audit. AutoPush picks a conversion
 * rule, pushes the selected rows, numbers and drafts the results. Each later step runs only on the
 * keys that succeeded in the step before it, and the chain stops at the step named by
 * OperationEnum. Every outcome, including messages made by AddMsgResult, goes into the
 * thread-static operateResults and validationInfos, which AutoPush returns through dicOpResult; a
 * failed draft is raised as a KDException instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Contracts;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.App.Core;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
   
    /// <summary>
    /// Stateless helper that pushes source bills into a target document by conversion rule, then
    /// drafts, saves, submits and audits the results. Its result collections are static, held per
    /// thread and renewed on every call.
    /// </summary>
    public class POSCovertCommon
    {
        /// <summary>
        /// Held per thread and replaced with new instances at the start of each AutoPush, so each
        /// call gets its own results.
        /// </summary>
        [ThreadStatic]
        static OperateResultCollection operateResults = new OperateResultCollection();
        /// <summary>
        /// ThreadStatic initializers run only on the thread that first initializes the class, so on
        /// any other thread these fields start as null; renewing them at the top of AutoPush is
        /// what makes them usable there.
        /// </summary>
        [ThreadStatic]
        static List<ValidationErrorInfo> validationInfos = new List<ValidationErrorInfo>();
        /// <summary>
        /// AutoPush returns this with the keys "OperateResult" and "ValidationInfo", which point at
        /// the two collections above.
        /// </summary>
        [ThreadStatic]
        static Dictionary<string, object> dicOpResult = new Dictionary<string, object>();
        /// <summary>
        /// Rows in objs must carry FID and FBILLNO. Returns null when objs is empty or no rule is
        /// found. With flowKey "DEFAULT" the rule marked IsDefault is used; any other value picks
        /// the rule whose Key equals it and does not fall back to the default, so an unmatched key
        /// also returns null.
        /// </summary>
        public static Dictionary<string, object> AutoPush(Context ctx, DynamicObjectCollection objs, string sourceBill, string targetBill, string pushMessage, string flowKey = "DEFAULT", FormOperationEnum OperationEnum = FormOperationEnum.Draft)
        {
            // These three must be renewed before the early returns below, because they are static
            // and still hold the previous call's data.
            operateResults = new OperateResultCollection();
            validationInfos = new List<ValidationErrorInfo>();
            dicOpResult = new Dictionary<string, object>();
            string targetBillNo = "";
            if (objs.Count() < 1)
            {
                return null;
            }
            //得到转换规则
            IMetaDataService metaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            var rules = metaDataService.GetConvertRules(ctx, sourceBill, targetBill);
            ConvertRuleElement rule = rules.FirstOrDefault(t => t.IsDefault);
            if (flowKey != "DEFAULT")
            {
                rule = rules.FirstOrDefault(t => t.Key == flowKey);
            }
            ServiceFactory.CloseService(metaDataService);
            if (rule == null)
            {
                return null;
            }
            //得到选中行信息
            ListSelectedRow[] slectedRows = new ListSelectedRow[objs.Count()];
            // Starting with 0 keeps the IN list in the push failure branch from ever being empty;
            // for FIDs 101 and 102 it becomes "0,101,102".
            List<long> lstId = new List<long>() { 0 };
            for (int i = 0; i < (objs.Count()); i++)
            {
                DynamicObject src = (DynamicObject)objs[i];
                ListSelectedRow selected = new ListSelectedRow(src["FID"].ToString(), "", 0, sourceBill);
                lstId.Add(Convert.ToInt64(src["FID"]));
                selected.BillNo = src["FBILLNO"].ToString();
                slectedRows[i] = selected;
            }

            IConvertService convertService = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
            DynamicObject[] SaveObjs = new DynamicObject[] { };
            try
            {
                // Runs the chosen rule over all selected rows at once; the target entities it
                // returns are the new, still unsaved target bills.
                ConvertOperationResult convertResult = convertService.Push(ctx, new PushArgs(rule, slectedRows), null, true);
                SaveObjs = convertResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();
            }
            catch (Exception ex)
            {
                // On a push failure the error becomes a failed result, and the listed rows of
                // T_TALNOVEL_POSSalesBill get FDOCUMENTSTATUS 'D' with approver and approve date
                // cleared; SaveObjs stays empty and the method carries on.
                OperateResult opera = new OperateResult();
                opera.Message = ex.Message.Replace("\r\n", "");
                opera.Name = "自动下推";
                opera.SuccessStatus = false;
                opera.PKValue = "";
                operateResults.Add(opera);
                string strSql = string.Format(@"update {0} set FDOCUMENTSTATUS = 'D',FAPPROVERID=0,FAPPROVEDATE=null  where FID IN ({1}) ", "T_TALNOVEL_POSSalesBill", string.Join(",", lstId));
                DBUtils.Execute(ctx, strSql);
            }
            ServiceFactory.CloseService(convertService);
            var targetFormModel = (FormMetadata)metaDataService.Load(ctx, targetBill, true);
            // BillNoList is read by the same index as SaveObjs, so it must match SaveObjs in order
            // and length; targetBillNo keeps a trailing comma, e.g. "A1,A2,".
            List<BillNoInfo> BillNoList = CDConvertCommon.GetBillNo(ctx, targetFormModel.BusinessInfo, SaveObjs);
            for (int i = 0; i < SaveObjs.Length; i++)
            {
                SaveObjs[i]["BillNo"] = BillNoList[i].BillNo;
                targetBillNo = targetBillNo + BillNoList[i].BillNo + ",";
            }
            OperateOption option = OperateOption.Create();
            OperateOptionUtils.SetIgnoreWarning(option, false);
            ISetStatusService ss = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
            List<KeyValuePair<object, object>> billobjlst = new List<KeyValuePair<object, object>>();
            List<object> billids = new List<object>();
            ISaveService service = new SaveService();
            IOperationResult draftResult = null;
            IOperationResult saveResult = null;
            IOperationResult submitResult = null;
            IOperationResult OpResult = null;
            try
            {
                draftResult = new DraftService().Draft(ctx, targetFormModel.BusinessInfo, SaveObjs, option, FormOperationEnum.Draft.ToString());
                // Sized by the number of draft results. Save fills it from the front with the keys
                // of saved bills only, and the trailing nulls left over are filtered out before
                // submit.
                object[] saveResultIds = new object[draftResult.OperateResult.Count()];
                // Added right after drafting and before draftResult.IsSuccess is checked, so this
                // success message is present even when a later step fails.
                AddMsgResult(ResManager.LoadKDString("自动下推成功", "016059000000900", Kingdee.BOS.Resource.SubSystemType.SCM), pushMessage + ResManager.LoadKDString("成功！单据编号：", "016059000000901", Kingdee.BOS.Resource.SubSystemType.SCM) + targetBillNo, true);
                foreach (var opResult in draftResult.OperateResult)
                {
                    operateResults.Add(opResult);
                }
                if (draftResult.OperateResult.Count != 0)
                {
                    // Save runs only when the draft succeeded and OperationEnum is Save, Submit or
                    // Audit; with the default Draft the chain ends after drafting.
                    if (OperationEnum == FormOperationEnum.Save || OperationEnum == FormOperationEnum.Submit || OperationEnum == FormOperationEnum.Audit)
                    {
                        if (draftResult != null && draftResult.IsSuccess)
                        {
                            int temp = 0;
                            saveResult = new SaveService().Save(ctx, targetFormModel.BusinessInfo, SaveObjs, option, FormOperationEnum.Save.ToString());
                            foreach (var opResult in saveResult.OperateResult)
                            {
                                operateResults.Add(opResult);
                                if (opResult.SuccessStatus)
                                {
                                    saveResultIds[temp] = opResult.PKValue;
                                    temp++;
                                }
                            }
                            foreach (var validationInfo in saveResult.ValidationErrors)
                            {
                                validationInfos.Add(validationInfo);
                            }

                        }
                    }
                    if (OperationEnum == FormOperationEnum.Submit || OperationEnum == FormOperationEnum.Audit)
                    {
                        // Submit needs at least one save result and receives only the keys of
                        // saved bills; the keys of submitted bills go into billobjlst, which feeds
                        // the audit step.
                        if (saveResult != null && saveResult.OperateResult.Count > 0)
                        {
                            submitResult = new SubmitService().Submit(ctx, targetFormModel.BusinessInfo, saveResultIds.Where(id => id != null).ToArray(), FormOperationEnum.Submit.ToString(), option);
                            foreach (var opResult in submitResult.OperateResult)
                            {
                                operateResults.Add(opResult);
                                if (opResult.SuccessStatus)
                                {
                                    billobjlst.Add(new KeyValuePair<object,object>(opResult.PKValue, ""));
                                }
                            }
                            foreach (var validationInfo in submitResult.ValidationErrors)
                            {
                                validationInfos.Add(validationInfo);
                            }
                        }
                    }

                    if (OperationEnum == FormOperationEnum.Audit && submitResult != null && submitResult.OperateResult.Count > 0)
                    {
                        billids.Add("1");
                        billids.Add("");
                        // Audit is done through SetBillStatus on the keys in billobjlst, with
                        // billids passed as the fixed list "1", "".
                        OpResult = ss.SetBillStatus(ctx, targetFormModel.BusinessInfo, billobjlst, billids, FormOperationEnum.Audit.ToString(), null);
                        foreach (var opResult in OpResult.OperateResult)
                        {
                            operateResults.Add(opResult);
                        }
                        foreach (var validationInfo in OpResult.ValidationErrors)
                        {
                            validationInfos.Add(validationInfo);
                        }
                        //获取审核成功的单据Id集合，审核失败的不需执行后续操作
                        long[] successPkValue = new long[OpResult.OperateResult.Count];
                        var temp = 0;
                        if (!OpResult.IsSuccess)
                        {
                            foreach (var opResult in OpResult.OperateResult)
                            {
                                if (opResult.SuccessStatus)
                                {
                                    successPkValue[temp] = Convert.ToInt64(opResult.PKValue);
                                    temp++;
                                }
                            }
                            var NoAuditResult = billobjlst.Where(w => !successPkValue.Contains(Convert.ToInt64(w.Key)));
                            List<long> noAuditPKValue = NoAuditResult.Select(s => Convert.ToInt64(s.Key)).ToList();
                            var noAuditBillNo = SaveObjs.Where(w => noAuditPKValue.Contains(Convert.ToInt64(w["Id"]))).Select(s => ((Object)s["BillNO"]).ToString()).ToList();
                            if (noAuditBillNo.Count() > 0)
                            {
                                AddMsgResult("自动审核", string.Format("简单加工领料单{0}自动审核失败,可能由于即时库存更新失败,建议您手动操作", string.Join(",", noAuditBillNo)), false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from draft through audit becomes a failed result here instead of
                // propagating.
                AddMsgResult("自动下推", ex.Message.Replace("\r\n", ""), false);
            }
            dicOpResult.Add("OperateResult", operateResults);
            dicOpResult.Add("ValidationInfo", validationInfos);
            // Raised after dicOpResult is filled, so on a failed draft the caller gets a
            // KDException holding one draft message per line instead of the dictionary.
            if (draftResult != null && !draftResult.IsSuccess)
            {
                StringBuilder sb = new StringBuilder();
                for (int indexRes = 0; indexRes < draftResult.OperateResult.Count; indexRes++)
                {
                    sb.AppendLine(draftResult.OperateResult[indexRes].Message);
                }
                throw new KDException("", sb.ToString());
            }
            ServiceFactory.CloseService(service);
            return dicOpResult;
        }


        /// <summary>
        /// Asks BusinessDataService for bill numbers for the given entities, passing CodeTime 0 and
        /// UpdateMaxNum 1 in extParam as they are.
        /// </summary>
        public static List<BillNoInfo> GetBillNo(Context ctx, BusinessInfo businessInfo, DynamicObject[] DataObject)
        {
            Dictionary<string, object> extParam = new Dictionary<string, object>();
            extParam["CodeTime"] = 0;
            extParam["UpdateMaxNum"] = 1;
            BusinessDataService bizService = new BusinessDataService();
            List<BillNoInfo> billNos = bizService.GetBillNo(ctx, businessInfo, DataObject, extParam, "");
            return billNos;
        }
        //消息
        static void AddMsgResult(string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
        {
            // No call in this file passes pkValue, so these messages carry the PKValue "Appdenix";
            // each one is appended to the current thread's operateResults.
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = SuccessStauts;
            operateResult.PKValue = pkValue;
            operateResults.Add(operateResult);
        }
    }
}
