/*
 * Turns weighed electronic-scale records into ERP bills by pushing each record's source bill
 * through a conversion rule and then saving, submitting and auditing the new bills. Header rows in
 * T_TALNOVEL_ElecScaleData move through FExecuteStatus '0' (picked up by GetEleScaleData), '1'
 * (set by CreateBill for the length of the push) and '2' (set in CreateBill's finally block).
 * FCreateStatus goes to '1' only after every bill for a record is produced, which keeps that
 * record out of later GetEleScaleData results. For a production-order record targeting PRD_MORPT,
 * CreateBill also chains an inspection bill and a production in-stock bill, and deletes the bills
 * already made when a later step fails. Problems are gathered into one OperateResultCollection as
 * failed entries or plain messages, and success is judged by the absence of failed entries.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.App.Core
{
    /// <summary>
    /// Holds no fields, so every method works only through the Context it is given and the
    /// database.
    /// </summary>
    public class ElecScaleDataService : IElecScaleDataService
    {
        /// <summary>
        /// Reads the first row of the parameter table and returns true only when the column named
        /// by field holds a non-null value that converts to a non-zero integer. An empty table
        /// returns false, and a column name not in the table makes GetOrdinal throw.
        /// </summary>
        public bool GetElecScaleParameter(Context ctx,string field)
        {
            var sql = "select * from T_TALNOVEL_ElecScaleParameter";
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql))
            {
                if (reader.Read())
                {
                    var value = reader.GetValue(reader.GetOrdinal(field));
                    if (value != null && value != DBNull.Value && Convert.ToInt32(value) != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts header rows whose FExecuteStatus is '1', optionally narrowed by source form and
        /// target form. An empty string for either argument means "no filter", so
        /// HasElecScaleDataExecuting(ctx) is true if any record is executing anywhere.
        /// </summary>
        public bool HasElecScaleDataExecuting(Context ctx, string sourceBillId = "", string targetBillId = "")
        {
            var filter = string.Empty;
            var paramList = new List<SqlParam>();
            if (sourceBillId != "")
            {
                // Plain assignment is enough here because this is the first clause, and the target
                // filter below appends to it with +=.
                filter = " and FSourceBillID=@SourceBillID ";
                paramList.Add(new SqlParam("@SourceBillID", KDDbType.String, sourceBillId));
            }
            if (targetBillId != "")
            {
                filter += " and FCreatedBillID=@CreatedBillID ";
                paramList.Add(new SqlParam("@CreatedBillID", KDDbType.String, targetBillId));
            }
            var sql = string.Format("select count(*) from T_TALNOVEL_ElecScaleData where FExecuteStatus = '1' {0} ", filter);
            // The 0 argument is the default returned when the scalar comes back empty.
            var result = DBUtils.ExecuteScalar<int>(ctx, sql, 0, paramList.ToArray());
            return result > 0;
        }

        /// <summary>
        /// An id of "0" is not a real row key here: it switches to a bulk update that moves every
        /// row currently at '1' to the given status. Any other id must parse as Int64, or
        /// Convert.ToInt64 throws before the update runs.
        /// </summary>
        public void UpdateExecuteStatus(Context ctx,string id,string status)
        {
            var sql = string.Empty;
            var paramList = new List<SqlParam>();
            paramList.Add(new SqlParam("@ExecuteStatus", KDDbType.String, status));
            if (id == "0") sql = "update T_TALNOVEL_ElecScaleData set FExecuteStatus=@ExecuteStatus WHERE FExecuteStatus = '1' ";
            else
            {
                sql = "update T_TALNOVEL_ElecScaleData set FExecuteStatus=@ExecuteStatus WHERE FID = @FID ";
                paramList.Add(new SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(id)));
            }
            DBUtils.Execute(ctx, sql, paramList);
        }

        /// <summary>
        /// Lists the records ready to process: audited (FDocumentStatus 'C'), not yet created
        /// (FCreateStatus '0') and not executing (FExecuteStatus '0'), ordered by their own FID.
        /// The aliases define the keys the rest of this class reads. The scale row's own id and
        /// number become FInteID and FInteBillNo, while FID and FBILLNO carry the source bill's id
        /// and number, which AutoPush needs for the selected row.
        /// </summary>
        public DynamicObjectCollection GetEleScaleData(Context ctx, string sourceBillId = "", string targetBillId = "")
        {
            var filter = string.Empty;
            var paramList = new List<SqlParam>();
            if (sourceBillId != "")
            {
                filter = " and FSourceBillID=@SourceBillID ";
                paramList.Add(new SqlParam("@SourceBillID", KDDbType.String, sourceBillId));
            }
            if (targetBillId != "")
            {
                filter += " and FCreatedBillID=@CreatedBillID ";
                paramList.Add(new SqlParam("@CreatedBillID", KDDbType.String, targetBillId));
            }
            var sql = string.Format(@"SELECT FID FInteID,FBillNo FInteBillNo,FSourceID FID,FOrgID,FSourceBillNo FBILLNO,FSourceBillID,FCreatedBillID,FCreatedBillType 
                         FROM T_TALNOVEL_ElecScaleData a WHERE FDocumentStatus = 'C' and FCreateStatus = '0' and FExecuteStatus ='0' {0} order by a.FID", filter);
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, paramList.ToArray());
        }

        /// <summary>
        /// Returns one row per detail line joined to its header, but only for headers at
        /// FExecuteStatus '1'. Because CreateBill sets '1' before pushing and '2' in finally, these
        /// rows can be seen only while a CreateBill for that header is running.
        /// </summary>
        public DynamicObjectCollection GetElecScaleDataDetail(Context ctx, string sourceBillId = "", string targetBillId = "")
        {
            var filter = string.Empty;
            var paramList = new List<SqlParam>();
            if (sourceBillId != "")
            {
                filter = " and a.FSourceBillID=@SourceBillID ";
                paramList.Add(new SqlParam("@SourceBillID", KDDbType.String, sourceBillId));
            }
            if (targetBillId != "")
            {
                filter += " and a.FCreatedBillID=@CreatedBillID ";
                paramList.Add(new SqlParam("@CreatedBillID", KDDbType.String, targetBillId));
            }
            // The a. prefixes in the filters above are needed because this query joins two tables
            // that both have an FID column.
            var sql = string.Format(@"select a.FOrgID,a.FBillNo,b.FSrcEntryID,b.FQty,b.FBaseQty,b.FStockBaseQty from T_TALNOVEL_ElecScaleData a inner join T_TALNOVEL_ElecScaleDataEntry b on a.FID=b.FID 
                          where a.FDocumentStatus = 'C' and a.FCreateStatus = '0' and a.FExecuteStatus='1' {0} ", filter);
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, paramList.ToArray());
        }

        /// <summary>
        /// Processes one row from GetEleScaleData. FCreatedBillID is passed to AutoPush as the
        /// target form and FCreatedBillType as the target bill type id. The returned collection
        /// holds only failures and messages, so a caller should look at SuccessStatus on its
        /// entries instead of its count.
        /// </summary>
        public OperateResultCollection CreateBill(Context ctx, DynamicObject obj)
        {
            var result = new OperateResultCollection();

            var id = obj["FInteID"].ToString();
            var sourceBill = obj["FSourceBillID"].ToString();
            var billTypeId = obj["FCreatedBillID"].ToString();
            var targetBill = obj["FCreatedBillType"].ToString();

            //更新执行状态为执行中
            UpdateExecuteStatus(ctx, id, "1");

            // Only KDException is turned into a message. Any other exception leaves this method,
            // but the finally block still moves the record to '2' so it does not stay marked as
            // executing.
            try
            {
                OperateResultCollection operateResult = this.AutoPush(ctx, obj,  sourceBill, billTypeId, targetBill, string.Format("电子秤数据单据编号【{0}】:", obj["FInteBillNo"].ToString()));
                // This overload copies every entry of operateResult, which from AutoPush are
                // already all failures.
                AddOperateResult(result, operateResult);

                // An empty collection counts as success, so a push that ran every step without
                // error yields true.
                var success = CreateBillStatus(operateResult);
                if (sourceBill == "PRD_MO" && billTypeId == "PRD_MORPT")
                {
                    //生成完工汇报单、质检单、入库单，只要有一个失败全部回退
                    CreateInspectAndPrdInBill(ctx, obj, result, success);
                }
                else
                {
                    // Marking FCreateStatus '1' is what keeps the record out of later
                    // GetEleScaleData calls. On failure it stays at '0', and once finally resets
                    // execution to '2' it is not picked up by that query either.
                    if (success)
                    {
                        UpdateCreateStatus(ctx, id, "1");
                        AddMessage(result, "生成单据", string.Format("电子秤数据单据编号【{0}】生成单据成功", obj["FInteBillNo"].ToString()), true);
                    }
                }
            }
            catch (KDException ex)
            {
                AddMessage(result, "生成单据", string.Format("电子秤数据单据编号【{0}】生成单据错误：{1}", obj["FInteBillNo"].ToString(), ex.Message), false);
            }
            finally
            {
                //更新执行状态为执行完成
                UpdateExecuteStatus(ctx, id, "2");
            }

            return result;
        }

        /// <summary>
        /// Pushes one source bill to targetBill with the chosen conversion rule, then drafts,
        /// saves, submits and sets the status of the generated bills in that order, stopping at the
        /// first failing step. Every failure is recorded in the returned collection, and a fully
        /// successful run returns it empty. obj must carry FID and FBILLNO for the source bill.
        /// </summary>
        private OperateResultCollection AutoPush(Context ctx, DynamicObject obj, string sourceBill, string targetBill, string targetBillTypeId, string pushMsg, string flowKey = "DEFAULT")
        {
            // 返回结果
            OperateResultCollection result = new OperateResultCollection();
            string billNos = "";

            // 下推的表单
            var IMetaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            FormMetadata targetMetadata = (FormMetadata)IMetaDataService.Load(ctx, targetBill, true);

            // 查看单据转换规则 未指定key取默认规则，指定key则按key查找
            List<ConvertRuleElement> ruleList = IMetaDataService.GetConvertRules(ctx, sourceBill, targetBill);
            // With flowKey "DEFAULT" the rule flagged IsDefault is used. Any other key is matched
            // against the rule Key only, with no fallback to the default rule, so an unmatched key
            // ends in the "no rule" message below.
            ConvertRuleElement convertRuleElement = ruleList.FirstOrDefault<ConvertRuleElement>(t => t.IsDefault);
            if (flowKey != "DEFAULT")
            {
                convertRuleElement = ruleList.FirstOrDefault<ConvertRuleElement>(t => t.Key == flowKey);
            }
            if (convertRuleElement == null)
            {
                Kingdee.BOS.Contracts.ServiceFactory.CloseService(IMetaDataService);
                // The "_bill" element's text names the target form in every user message this
                // method builds.
                string bill = targetMetadata.BusinessInfo.GetElement("_bill").ToString();
                string newMsg = string.Format("{0}下推【{1}】失败：未设置单据转换规则！", pushMsg, bill);
                AddMessage(result, "生成单据", newMsg, false, obj["FID"].ToString());
                return result;
            }

            Kingdee.BOS.Contracts.ServiceFactory.CloseService(IMetaDataService);

            //行集合
            ListSelectedRow[] selectdRows = new ListSelectedRow[1];
            // Exactly one source bill is pushed per call. The empty string and 0 are the entry key
            // and row index arguments of ListSelectedRow.
            ListSelectedRow lsr = new ListSelectedRow(obj["FID"].ToString(), "", 0, sourceBill);
            lsr.BillNo = obj["FBILLNO"].ToString();
            selectdRows[0] = lsr;

            var IConvertService = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
            PushArgs pushArgs = new PushArgs(convertRuleElement, selectdRows);

            #region 设置选项
            ////指定目标单据的单据类型
            if (targetBillTypeId != null)
            {
                pushArgs.TargetBillTypeId = targetBillTypeId;
            }
            #endregion

            ConvertOperationResult operationResult = null;
            try
            {
                //调用下推接口
                operationResult = IConvertService.Push(ctx, pushArgs, null, true);
            }
            catch (KDExceptionValidate ex)
            {
                // Whitespace and line breaks are stripped so the validation text fits on one
                // message line.
                string newMsg = string.Format("{0}下推【{1}】失败：{2}", pushMsg, targetMetadata.BusinessInfo.GetElement("_bill").ToString(), ex.Message.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", ""));
                AddMessage(result, "生成单据", newMsg, false, obj["FID"].ToString());
                return result;
            }

            // The pushed entities are both numbered and passed to each later service, so the
            // draft, save and submit steps all act on this same array.
            DynamicObject[] dynamicObjs = operationResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();

            Kingdee.BOS.Contracts.ServiceFactory.CloseService(IConvertService);
            //单据编号
            List<BillNoInfo> billNoInfos = GetBillNo(ctx, targetMetadata.BusinessInfo, dynamicObjs);
            // Index i of billNoInfos is assumed to match index i of dynamicObjs, so GetBillNo must
            // return one entry per object in the same order.
            for (int i = 0; i < dynamicObjs.Length; i++)
            {
                dynamicObjs[i]["BillNo"] = billNoInfos[i].BillNo;
                billNos = billNos + billNoInfos[i].BillNo + ",";
            }
            // Warnings and interaction prompts are suppressed because no user is present to answer
            // them during an automatic push.
            OperateOption operateOption = OperateOption.Create();
            operateOption.SetIgnoreWarning(true);
            operateOption.SetIgnoreInteractionFlag(true);

            List<KeyValuePair<object, object>> items = new List<KeyValuePair<object, object>>();
            List<object> statusOptions = new List<object>();

            IOperationResult draftResult = null;
            IOperationResult saveResult = null;
            IOperationResult submitResult = null;
            IOperationResult auditResult = null;

            try
            {
                //执行下推后，整单暂存，才把数据拉过来
                DraftService draftService = new DraftService();
                draftResult = draftService.Draft(ctx, targetMetadata.BusinessInfo, dynamicObjs, operateOption, FormOperationEnum.Create.ToString());
                // Because && binds before ||, this counts as a failure either when a non-empty
                // unsuccessful result is returned or when any validation error exists, even if
                // IsSuccess is true.
                if (draftResult != null && !draftResult.IsSuccess && draftResult.OperateResult.Count > 0 || draftResult.ValidationErrors.Count > 0)
                {
                    AddOperateResult(result, draftResult);

                    AddOperateErrorsResult(result, draftResult, targetMetadata.BusinessInfo.GetElement("_bill").ToString(), FormOperationEnum.Create, pushMsg);

                    return result;
                }
                else
                {
                    //获取id封装数组
                    object[] objKeys = new object[draftResult.OperateResult.Count];

                    int k = 0;
                    foreach (OperateResult item in draftResult.OperateResult)
                    {
                        objKeys[k] = item.PKValue;
                        items.Add(new KeyValuePair<object, object>(item.PKValue, string.Empty));
                        k++;
                    }

                    if (draftResult != null && draftResult.IsSuccess && draftResult.OperateResult.Count > 0)
                    {
                        //保存
                        SaveService saveService = new SaveService();
                        saveResult = saveService.Save(ctx, targetMetadata.BusinessInfo, dynamicObjs, operateOption, FormOperationEnum.Save.ToString());
                        if (saveResult != null && !saveResult.IsSuccess && saveResult.OperateResult.Count > 0 || saveResult.ValidationErrors.Count > 0)
                        {

                            AddOperateResult(result, saveResult);

                            AddOperateErrorsResult(result, saveResult, targetMetadata.BusinessInfo.GetElement("_bill").ToString(), FormOperationEnum.Save, pushMsg);

                            return result;
                        }
                        else if (saveResult != null && draftResult.IsSuccess && saveResult.OperateResult.Count > 0)
                        {
                            //提交
                            SubmitService submitService = new SubmitService();
                            submitResult = submitService.Submit(ctx, targetMetadata.BusinessInfo, objKeys, FormOperationEnum.Submit.ToString(), operateOption);
                            if (submitResult != null && !submitResult.IsSuccess && submitResult.OperateResult.Count > 0 || submitResult.ValidationErrors.Count > 0)
                            {

                                AddOperateResult(result, submitResult);

                                AddOperateErrorsResult(result, submitResult, targetMetadata.BusinessInfo.GetElement("_bill").ToString(), FormOperationEnum.Submit, pushMsg);
                                return result;
                            }
                        }
                        // The status step needs submitResult to be set, so it runs only after the
                        // submit branch above has run and succeeded.
                        if (submitResult != null && submitResult.IsSuccess && submitResult.OperateResult.Count > 0)
                        {
                            //审核
                            statusOptions.Add("1");
                            // statusOptions carries two values, "1" and an empty string, which are
                            // handed to SetBillStatus together with the key pairs in items.
                            statusOptions.Add("");
                            var setStatusSrv = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
                            auditResult = setStatusSrv.SetBillStatus(ctx, targetMetadata.BusinessInfo, items, statusOptions, FormOperationEnum.SetBillStatus.ToString(), null);

                            if (auditResult != null && !auditResult.IsSuccess && auditResult.OperateResult.Count > 0 || auditResult.ValidationErrors.Count > 0)
                            {

                                AddOperateResult(result, auditResult);

                                AddOperateErrorsResult(result, auditResult, targetMetadata.BusinessInfo.GetElement("_bill").ToString(), FormOperationEnum.SetBillStatus, pushMsg);

                                return result;
                            }
                        }
                    }
                }
            }
            catch (KDExceptionValidate ex)
            {
                string newMsg = string.Format("{0}下推【{1}】失败：{2}", pushMsg, targetMetadata.BusinessInfo.GetElement("_bill").ToString(), ex.Message.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", ""));
                AddMessage(result, "生成单据", newMsg, false, obj["FID"].ToString());
                return result;
            }

            return result;
        }


        /// <summary>
        /// Returns false at the first entry whose SuccessStatus is false, and true for an empty
        /// collection or one whose entries all succeeded.
        /// </summary>
        private bool CreateBillStatus(OperateResultCollection operateResults)
        {
            var createBillResult = true;
            foreach (OperateResult operateResult in operateResults)
            {
                if (!operateResult.SuccessStatus)
                {
                    createBillResult = false;
                    break;
                }
            }
            return createBillResult;
        }

        /// <summary>
        /// Extends a production-order push that created a report bill. It pushes that report to an
        /// inspection bill and the original source to a production in-stock bill. If any step
        /// fails, it deletes the bills already made, newest first. Example: report ok, inspection
        /// ok, in-stock fails leads to deleting the in-stock bill if found, then the inspection
        /// bill if found, then the report. Only a full chain sets FCreateStatus to '1'.
        /// </summary>
        private void CreateInspectAndPrdInBill(Context ctx, DynamicObject obj, OperateResultCollection operateResults,bool createBillSuccess)
        {
            // The report bill is found through its entry FReqBillNo matching the scale record's
            // own bill number (FInteBillNo), not the source bill number.
            var prdBill = GetBillData(ctx, "PRD_MORPT", obj["FInteBillNo"].ToString());
            if (createBillSuccess)
            {
                // The report row from GetBillData serves as the push source, which is why that
                // query returns FID and FBILLNO. The bill type id and flow key are passed exactly
                // as written.
                OperateResultCollection inspectResult = this.AutoPush(ctx, prdBill, obj["FCreatedBillID"].ToString(), "QM_InspectBill", "005056c00008baa211e3097d9bc0332e", string.Format("电子秤数据单据编号【{0}】:", obj["FInteBillNo"].ToString()),"6e954c46-0196-4679-8f3d-a4141071204c");
                AddOperateResult(operateResults, inspectResult);
                createBillSuccess =CreateBillStatus(inspectResult);
                // The inspection bill is looked up here, before the in-stock push, so it is
                // already at hand for the rollback branches below.
                var inspectBill = GetBillData(ctx, "QM_InspectBill", prdBill["FBillNo"].ToString());
                if (createBillSuccess)
                {
                    // This push starts again from the original source in obj, not from the report
                    // or the inspection bill, and uses the default conversion rule.
                    OperateResultCollection prdInResult = this.AutoPush(ctx, obj, obj["FSourceBillID"].ToString(), "PRD_INSTOCK", "de29f16214744c21b374044d629595f2", string.Format("电子秤数据单据编号【{0}】:", obj["FInteBillNo"].ToString()));
                    AddOperateResult(operateResults, prdInResult);
                    createBillSuccess =CreateBillStatus(prdInResult);
                    if (!createBillSuccess)
                    {
                     var prdInBill= GetBillData(ctx, "PRD_INSTOCK", obj["FInteBillNo"].ToString());
                      if(prdInBill!=null)  DeleteData(ctx, operateResults, "PRD_INSTOCK", prdInBill["FID"], prdInBill["FDocumentStatus"].ToString());
                      if(inspectBill!=null) DeleteData(ctx, operateResults, "QM_InspectBill", inspectBill["FID"], inspectBill["FDocumentStatus"].ToString());
                      // The report bill is deleted without a null check because it was the push
                      // source above.
                      DeleteData(ctx, operateResults, "PRD_MORPT", prdBill["FID"], prdBill["FDocumentStatus"].ToString());
                    }
                    else
                    {
                        UpdateCreateStatus(ctx, obj["FInteID"].ToString(), "1");
                        AddMessage(operateResults, "生成单据", string.Format("电子秤数据单据编号【{0}】生成单据成功", obj["FInteBillNo"].ToString()), true);
                    }
                }
                else
                {
                   // On inspection failure only the inspection bill (if one was made) and the
                   // report are rolled back. No in-stock bill exists yet.
                   if(inspectBill!=null) DeleteData(ctx, operateResults, "QM_InspectBill", inspectBill["FID"], inspectBill["FDocumentStatus"].ToString());
                    DeleteData(ctx, operateResults, "PRD_MORPT", prdBill["FID"], prdBill["FDocumentStatus"].ToString());
                    return;
                }
            }
            else
            {
               // A failed first push may still have left a report bill, for example one that saved
               // but failed later, so it is deleted if found.
               if(prdBill!=null) DeleteData(ctx, operateResults, "PRD_MORPT", prdBill["FID"], prdBill["FDocumentStatus"].ToString());
                return;
            }
        }

        /// <summary>
        /// Returns the first header row of formId whose entry column matches srcBillNo, or null
        /// when nothing matches. DISTINCT is needed because the join to entry rows would otherwise
        /// repeat the header once per matching entry.
        /// </summary>
        private DynamicObject GetBillData(Context ctx, string formId,string srcBillNo)
        {
            string sql=string.Empty;
            switch (formId)
            {
                case "PRD_MORPT": sql = " select distinct a.FID,a.FPrdOrgId,a.FBILLNO,a.FBillType,a.FDocumentStatus from T_PRD_MORPT a inner join T_PRD_MORPTEntry_A b on a.FID=b.FID WHERE b.FReqBillNo=@SrcBillNo";break;
                case "QM_InspectBill": sql = " select distinct a.FID,a.FDocumentStatus from T_QM_INSPECTBILL a inner join T_QM_INSPECTBILLEntry_A b on a.FID=b.FID WHERE b.FSrcBillNo=@SrcBillNo";break;
                case "PRD_INSTOCK": sql = " select distinct a.FID,a.FDocumentStatus from T_PRD_INSTOCK a inner join T_PRD_INSTOCKEntry_A b on a.FID=b.FID WHERE b.FReqBillNo=@SrcBillNo"; break;
                default:break;
            }
            // A formId outside the three cases leaves sql empty, so only those three forms can be
            // looked up.
            var billRows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@SrcBillNo", KDDbType.String, srcBillNo));
            if (billRows == null || billRows.Count <= 0) return null;
            return billRows[0];
        }

        /// <summary>
        /// An audited bill (status "C") must be un-audited before it can be deleted. If un-audit
        /// fails, delete is not tried. Any exception, including a formId whose metadata does not
        /// load, is caught and kept as a message so the other rollback deletes still run.
        /// </summary>
        private void DeleteData(Context ctx, OperateResultCollection operateResults, string formId,object id,string billStatus)
        {
           
            try
            {
                FormMetadata meta = MetaDataServiceHelper.Load(ctx, formId, true) as FormMetadata;
                BusinessInfo info = meta.BusinessInfo;
                var operateOption = OperateOption.Create();
                operateOption.SetIgnoreWarning(true);
                operateOption.SetIgnoreInteractionFlag(true);
                if (billStatus == "C")
                {
                    var auditService = new AuditService();
                    var unAuditResult = auditService.UnAudit(ctx, info, new object[]{id}, operateOption);
                    if (!AddRollbackResult(operateResults, unAuditResult, formId, id)) return;
                }
                var deleteService = new DeleteService();
                var deleteResult = deleteService.Delete(ctx, info, new object[]{id},operateOption, "");
                AddRollbackResult(operateResults, deleteResult, formId, id);
            }
            catch (Exception ex)
            {
                AddMessage(operateResults, "删除单据", ex.Message, false);
            }

        }

        /// <summary>
        /// Returns true when there is nothing to report: a null result or a successful one.
        /// Otherwise it adds the failed entries and validation messages and returns false. Example:
        /// the collection holds 3 entries, and the failed result has no failed entries and no
        /// validation errors, so the count stays 3 and the generic "delete failed" message naming
        /// formId and id is added.
        /// </summary>
        private bool AddRollbackResult(OperateResultCollection operateResults, IOperationResult opResult, string formId, object id)
        {
            if (opResult == null || opResult.IsSuccess) return true;
            int count = operateResults.Count;
            AddOperateResult(operateResults, opResult);
            foreach (var vError in opResult.ValidationErrors)
            {
                AddMessage(operateResults, "删除单据", vError.Message, false);
            }
            if (operateResults.Count == count)
            {
                AddMessage(operateResults, "删除单据", string.Format("单据【{0}】【{1}】删除失败", formId, id), false);
            }
            return false;
        }

        /// <summary>
        /// Sets FCreateStatus on one header by FID. The id must parse as Int64, or Convert.ToInt64
        /// throws before any update.
        /// </summary>
        private void UpdateCreateStatus(Context ctx,string id, string status)
        {
            var sql = @"update T_TALNOVEL_ElecScaleData set FCreateStatus = @CreateStatus where FID=@FID";
            var paramList = new List<SqlParam>();
            paramList.Add(new SqlParam("@CreateStatus", KDDbType.String, status));
            paramList.Add(new SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(id)));
            DBUtils.Execute(ctx, sql, paramList);
        }

        /// <summary>
        /// Asks the business-data service for bill numbers for all objects at once. The CodeTime
        /// and UpdateMaxNum options are passed exactly as given, with an empty rule argument.
        /// </summary>
        private List<BillNoInfo> GetBillNo(Context ctx, BusinessInfo businessInfo, DynamicObject[] DataObject)
        {
            Dictionary<string, object> refreshInfo = new Dictionary<string, object>();
            refreshInfo["CodeTime"] = 0;
            refreshInfo["UpdateMaxNum"] = 1;
            var tmpBillSrv = new BusinessDataService();
            return tmpBillSrv.GetBillNo(ctx, businessInfo, DataObject, refreshInfo, "");
        }

        /// <summary>
        /// Adds a plain message entry. Callers that pass no key get the literal "Appdenix" as
        /// PKValue.
        /// </summary>
        private void AddMessage(OperateResultCollection operateResults,string name,string message,bool SuccessStauts,string pkValue = "Appdenix")
        {
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = SuccessStauts;
            operateResult.PKValue = pkValue;
            operateResults.Add(operateResult);
        }

        /// <summary>
        /// Copies only the failed entries of a service result. This is what keeps successful steps
        /// out of the collection, so CreateBillStatus can read "no failed entries" as success.
        /// </summary>
        private void AddOperateResult(OperateResultCollection operateResults,IOperationResult operateResult)
        {
            foreach (OperateResult opResult in operateResult.OperateResult)
            {
                if (!opResult.SuccessStatus)
                {
                    operateResults.Add(opResult);
                }
            }
        }

        /// <summary>
        /// Adds one message per validation error, labelled with the step. Draft
        /// (FormOperationEnum.Create) has no case and keeps the default label set first.
        /// </summary>
        private void AddOperateErrorsResult(OperateResultCollection operateResults, IOperationResult operateResult,string billName,FormOperationEnum operate,string pushMsg)
        {
            string sOperate = "暂存";
            switch (operate)
            {
                case FormOperationEnum.Save:
                    sOperate = "保存";
                    break;
                case FormOperationEnum.Submit:
                    sOperate = "提交";
                    break;
                case FormOperationEnum.SetBillStatus:
                    sOperate = "审核";
                    break;
            }

            foreach (var vError in operateResult.ValidationErrors)
            {
                string sMsg = string.Format("{0}【{1}】【{2}】操作失败：{3}",  pushMsg, billName, sOperate, vError.Message);
                AddMessage(operateResults, "生成单据", sMsg, false);
            }
        }
        /// <summary>
        /// Unlike the IOperationResult overload, this copies every entry regardless of
        /// SuccessStatus, and is used to merge whole collections that AutoPush and the rollback
        /// helpers already filtered.
        /// </summary>
        private void AddOperateResult(OperateResultCollection operateResults, OperateResultCollection opResults)
        {
            foreach (OperateResult opResult in opResults)
            {                
                    operateResults.Add(opResult);
            }
        }
    }
}
