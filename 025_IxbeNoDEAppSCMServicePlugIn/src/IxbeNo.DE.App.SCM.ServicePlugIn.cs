/*
 * Operation service plugins that act after a bill's save, delete or order operation. On save, the
 * food-loss and POS-sales plugins first delete the bills' derived material rows by FID and then
 * call a service helper to rebuild them, throwing when the helper returns false. On delete, the
 * POS-sales plugin removes business-status rows for organisation/date pairs that no longer have
 * any POS sales bill, plus link rows keyed by the deleted bill ids. The purchase-order plugin
 * reads per-organisation purchasing parameters to decide whether to push the orders into inbound
 * stock bills, and at which step (draft, save, submit or audit) to leave them. It also decides
 * whether to upload a sales bill per order, and it copies every result into the operation result.
 */
namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using Kingdee.BOS;
    using Kingdee.BOS.App.Core;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.Operation;
    using Kingdee.BOS.Core.DynamicForm.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.SqlBuilder;
    using Kingdee.BOS.Core.Validation;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.Util;
    using IxbeNo.DE.Common;
    using IxbeNo.DE.Contracts;
    using IxbeNo.DE.TALNOVEL.ServiceHelper;
    using IxbeNo.DE.ServiceHelper;

    /// <summary>
    /// Save plugin for food-loss bills that rebuilds each bill's loss material tables after the
    /// save transaction.
    /// </summary>
    public class FoodDemageBillSave : AbstractOperationServicePlugIn
    {
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Only rows whose DocumentStatus is neither "C" nor "B" are handled; when none remain,
            // the method returns before the base call and nothing is deleted or rebuilt.
            var lstData = e.SelectedRows.Where(p => p.DataEntity["DocumentStatus"].ToString() != "C" && p.DataEntity["DocumentStatus"].ToString() != "B");
            if (lstData.Count() == 0)
            {
                return;
            }
            List<long> lstFid = lstData.Select(p => Convert.ToInt64(p.DataEntity["Id"])).ToList();
            // Runs before ProcessMaterialData so the helper rebuilds the material rows for these
            // FIDs starting from no rows.
            DeleteMaterial(lstFid);
            //（1）后台成本卡分析，生成食品 耗损物料表；
            if (!FoodDemageBillServiceHelper.ProcessMaterialData(this.Context, lstFid)) {
                // A false return from the helper is turned into an exception, so the operation
                // reports failure and the base call below is skipped.
                throw new Exception("展开物料失败，请检查食品成本卡！");
            }
            base.AfterExecuteOperationTransaction(e);
        }

        private void DeleteMaterial(List<long> lstFid)
        {
            // Both DELETE statements share one FID list and go to the database as one batch; for
            // FIDs 101 and 102 each gets "FID in (101,102)". The caller has already returned on an
            // empty list, so the IN list is never empty here.
            string strSql = string.Format(
            @" DELETE T_TALNOVEL_FoodDemageMaterial WHERE FID in ({0}) 
            DELETE T_TALNOVEL_FoodDemageMaterialDetail WHERE FID in ({0})  ", string.Join(",", lstFid));
            DBUtils.Execute(this.Context, strSql);
        }
    }

}
namespace IxbeNo.DE.App.SCM.ServicePlugIn.POSSalesBill
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using Kingdee.BOS;
    using Kingdee.BOS.App.Core;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.Operation;
    using Kingdee.BOS.Core.DynamicForm.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.SqlBuilder;
    using Kingdee.BOS.Core.Validation;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.Util;
    using IxbeNo.DE.Common;
    using IxbeNo.DE.Contracts;
    using IxbeNo.DE.ServiceHelper;

    /// <summary>
    /// Delete plugin for POS sales bills that clears status and link rows tied to the deleted
    /// bills.
    /// </summary>
    public class Delete : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Asks the platform to load the organisation and business date onto each selected entity,
        /// because AfterExecuteOperationTransaction reads both.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FORGID");
            e.FieldKeys.Add("FBUSINESSDATE");
        }

        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Unlike the save plugins, the base call runs first and all cleanup SQL follows it.
            base.AfterExecuteOperationTransaction(e);
            string delSql = string.Empty;
            // Distinct on the anonymous type compares OrgId and Date by value, so several deleted
            // bills of the same organisation and day yield one row in the CTE.
            var data = e.SelectedRows.Where(p => p.DataEntity["DocumentStatus"].ToString() != "C" && p.DataEntity["DocumentStatus"].ToString() != "B")
                .Select(q => new { OrgId = q.DataEntity.GetDynamicValue<DynamicObject>("FORGID", null).GetDynamicValue("Id", 0), Date = q.DataEntity.GetDynamicValue("FBUSINESSDATE", default(DateTime)) })
                .Distinct();
            if (data.Count() != 0)
            {
                var union = new StringBuilder();
                int itemCount = 0;
                foreach (var item in data)
                {
                    // Each pair becomes a "union SELECT ..." fragment, and the DateTime is written
                    // with its default ToString before SQL converts it with style 23.
                    union.Append($"union SELECT {item.OrgId} ForgId,CONVERT(varchar(100), '{item.Date}', 23) FBusinessDate ");
                    itemCount++;
                }
                // Substring(6) strips the leading "union " (six characters) from the first
                // fragment, so for two pairs the CTE becomes "SELECT 1 ... union SELECT 2 ...". A
                // status row is deleted only when T_TALNOVEL_POSSalesBill has no bill left for
                // that organisation and date.
                delSql = $@"/*dialect*/ with TPD as({union.ToString().Substring(6)})
             delete T from T_TALNOVEL_POSBUSINESSSTATUS T,TPD
             where T.ForgId = TPD.ForgId and T.FBusinessDate = TPD.FBusinessDate
             And not exists(Select 1 from T_TALNOVEL_POSSalesBill TP 
             where TP.ForgId = TPD.ForgId and TP.FBusinessDate = TPD.FBusinessDate ) ;";
            }
            string sqlSaleBillIds = string.Empty;
            // Collects ids from every selected row, not just the status-filtered subset used for
            // the status cleanup above.
            foreach (var row in e.SelectedRows)
            {
                // Builds a list such as "12,13,"; the TrimEnd below removes the final comma before
                // it goes into the IN clause.
                sqlSaleBillIds = sqlSaleBillIds + row["Id"].ToString() + ",";
            }
            if (!string.IsNullOrEmpty(sqlSaleBillIds))
            {
                delSql = delSql + $"/*dialect*/ delete from t_talnovel_postopossalebill   where possalebillid  in ({sqlSaleBillIds.TrimEnd(',')}) ; ";
                delSql = delSql + $"/*dialect*/ delete from T_TALNOVEL_WMOrderToSaleBill  where FSaleBillID  in ({sqlSaleBillIds.TrimEnd(',')}) ; ";
            }
            // The status delete and both link deletes run as one batch; when no SQL was built, the
            // database is not called at all.
            if (!string.IsNullOrEmpty(delSql))
            {
                DBUtils.Execute(this.Context, delSql);
            }
        }
    }

    /// <summary>
    /// Save plugin for POS sales bills that rebuilds material rows and calls the food-sales import
    /// for the saved bills' organisations.
    /// </summary>
    public class Save : AbstractOperationServicePlugIn
    {
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Same status filter as the food-loss save: rows in "C" or "B" are skipped, and the
            // method returns early when none are left.
            var lstData = e.SelectedRows.Where(p => p.DataEntity["DocumentStatus"].ToString() != "C" && p.DataEntity["DocumentStatus"].ToString() != "B");
            if (lstData.Count() == 0)
            {
                return;
            }
            ////功能要求：食品销售单最终都要更新到POS销售单。
            List<int> lstOrgId = lstData.Select(p => Convert.ToInt32(p.DataEntity["FOrgId_Id"])).Distinct().ToList();
            // Along with the distinct organisation ids above, these FIDs are the input to both the
            // material delete and the import.
            List <long> lstFid = lstData.Select(p => Convert.ToInt64(p.DataEntity["Id"])).ToList();
            DeleteMaterial(lstFid);
            // Import receives the distinct organisations and the FIDs; a false return is reported
            // as another task already running, and the exception skips the base call.
            if (!FoodSalesBillServiceHelper.Import(this.Context, lstOrgId, lstFid))
            {
                throw new Exception("当前有任务正执行，请稍后处理！");
            }

            base.AfterExecuteOperationTransaction(e);
        }

        /// <summary>
        /// Deletes header, entry and sub-entry rows for the given FIDs in one batch, with
        /// sub-entries matched to an FID through their entry's FEntryID.
        /// </summary>
        private void DeleteBill(List<long> lstFid)
        {
            string strSql = string.Format(
            @"delete T_TALNOVEL_POSSalesBill where fid in ({0}) 
            delete T_TALNOVEL_POSSalesBillEntry where fid in ({0})  
            DELETE t from T_TALNOVEL_POSSalesBillSubEntry t INNER JOIN T_TALNOVEL_POSSalesBillEntry s ON s.FEntryID = t.FEntryID WHERE FID in ({0})", string.Join(",", lstFid));
            DBUtils.Execute(this.Context, strSql);
        }

        /// <summary>
        /// Clears the POS sales material and material detail rows for the given FIDs in one batch,
        /// just as the food-loss plugin does for its own tables.
        /// </summary>
        private void DeleteMaterial(List<long> lstFid)
        {
            string strSql = string.Format(
            @" DELETE T_TALNOVEL_POSSalesBillMaterial WHERE FID in ({0}) 
            DELETE T_TALNOVEL_POSSalesMaterialDetail WHERE FID in ({0})  ", string.Join(",", lstFid));
            DBUtils.Execute(this.Context, strSql);
        }
    }
}
namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    using Kingdee.BOS;
    using Kingdee.BOS.App;
    using Kingdee.BOS.App.Core;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.Operation;
    using Kingdee.BOS.Core.DynamicForm.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Metadata.ConvertElement;
    using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
    using Kingdee.BOS.Core.Metadata.FormElement;
    using Kingdee.BOS.Core.Validation;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Util;
    using IxbeNo.Core.SCM;
    using IxbeNo.DE.Contracts;
    using IxbeNo.DE.TALNOVEL.ServiceHelper;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// After the purchase-order operation's transaction, optionally pushes the orders to inbound
    /// stock bills and optionally uploads a sales bill per order, depending on purchasing
    /// parameters.
    /// </summary>
    [Description("采购订单审核后自动下推的操作插件")]
    public class PurchaseOrderAutoPush : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 实现插件接口中的方法，支持配置化；
        /// 插件来重写覆盖
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Loads the purchase organisation and entry quantities, which EndOperationTransaction
            // reads from the data entities.
            e.FieldKeys.Add("FPurchaseOrgId");
            e.FieldKeys.Add("FQty");
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // An empty batch returns at once, so the index 0 reads below always have an entity.
            if (e.DataEntitys.Length <= 0)
                return;
            IxbeNo.DE.Contracts.ICommonService localService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            // The organisation comes from the first entity only, so that organisation's parameters
            // govern the whole batch.
            long lngOrgId = Convert.ToInt64(e.DataEntitys[0]["PurchaseOrgId_Id"]);
            // Read with default false; the push branch runs only when the value's text equals
            // "true", ignoring case.
            object systemProfile = localService.GetSystemProfile(this.Context, lngOrgId, "PUR_SystemParameter", "FAutoPurchaseToInStock", false);

            if (StringUtils.EqualsIgnoreCase(systemProfile.ToString(), "true"))
            {
                DynamicObjectCollection orderEntries =
                    (DynamicObjectCollection)e.DataEntitys[0]["POOrderEntry"];
                // Sums Qty over the first order's entries only; a total of zero or less skips the
                // push for the whole batch.
                Decimal totalQty = new Decimal(0);
                foreach (DynamicObject entry in (Collection<DynamicObject>)orderEntries)
                    totalQty += Convert.ToDecimal(entry["Qty"]);
                if (totalQty > new Decimal(0))
                {
                    string autoInStatus = localService.GetSystemProfile(this.Context, lngOrgId, "PUR_SystemParameter", "AutoInStatus", "").ToString();

                    FormOperationEnum status;
                    // Parameter AutoInStatus picks the final step: "A" save, "B" submit, "C"
                    // audit, anything else (including the "" default) leaves the pushed bills as
                    // drafts.
                    if (autoInStatus == "A")
                        status = FormOperationEnum.Save;
                    else if (autoInStatus == "B")
                        status = FormOperationEnum.Submit;//提交
                    else if (autoInStatus == "C")
                        status = FormOperationEnum.Audit;
                    else//default
                        status = FormOperationEnum.Draft;

                    this.CreateInStockFromPurchase(e.DataEntitys, status);
                }
            }

            // The upload check is independent of the stock-in push and runs even when no push
            // happened.
            var autosh  = localService.GetSystemProfile(this.Context, lngOrgId, "PUR_SystemParameter", "FAutoPurchaseToShXsdd", false);
            if (StringUtils.EqualsIgnoreCase(autosh.ToString(), "true"))
            {
                foreach (DynamicObject dataEntity in e.DataEntitys)
                {
                    //判断采购组织商品列表傻瓜帮助是否有供应商,如果存在才进行上传
                    var sql = string.Format(@"SELECT COUNT(1)  FROM POS_YZInfoDEF a
                            INNER JOIN t_TALNOVEL_YZShopInfo b ON a.FID=b.FID
                            INNER JOIN t_TALNOVEL_YZWDInfo c ON b.FEntryID=c.FEntryID
                            INNER JOIN t_TALNOVEL_YZWDInfoItem  ct ON c.FDetailID=ct.FDetailID
                            WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND a.FTHIRDMALL='SH'  AND c.ORGNUM={0} AND ct.FSUPPLIERID={1}",
                           Convert.ToInt32(dataEntity["PurchaseOrgId_Id"]), Convert.ToInt32(dataEntity["SupplierId_Id"]));

                    // The count joins the store-info tables for this purchase organisation and
                    // supplier under third-mall value 'SH'; the upload happens only when at least
                    // one matching row exists.
                    if (DBUtils.ExecuteScalar<int>(this.Context, sql, 0) != 0)
                    {
                        var operateResult = ShScmCommonServiceHelper.UploadShSaleBill(this.Context, dataEntity["BillNo"].ToString());
                        // The upload result is added to this operation's results so the caller
                        // sees it with the push results.
                        OperationResult.OperateResult.Add(operateResult);
                    }
                }
            }

        }

        /// <summary>
        /// Uses flow key "DEFAULT", so AutoPush keeps the conversion rule marked as default.
        /// </summary>
        private void CreateInStockFromPurchase(DynamicObject[] entitys, FormOperationEnum status)
        {
            this.AddMsgResult(this.AutoPush(this.Context, entitys, "PUR_PurchaseOrder", "STK_InStock", "下推【采购入库单】", "DEFAULT",
                status));
        }

        /// <summary>添加单据操作结果</summary>
        private void AddMsgResult(string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
        {
            // Builds one result entry; when the caller passes no key, PKValue is set to
            // "Appdenix".
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = SuccessStauts;
            operateResult.PKValue = pkValue;
            this.OperationResult.OperateResult.Add(operateResult);
        }

        /// <summary>
        /// Expects the dictionary AutoPush builds, with an OperateResultCollection under
        /// "OperateResult" and a List of ValidationErrorInfo under "ValidationInfo"; AutoPush
        /// returns null only for an empty array, which EndOperationTransaction never passes.
        /// </summary>
        private void AddMsgResult(Dictionary<string, object> dicOpResult)
        {
            foreach (OperateResult operateResult in dicOpResult["OperateResult"] as OperateResultCollection)
                this.OperationResult.OperateResult.Add(operateResult);
            foreach (ValidationErrorInfo validationError in dicOpResult["ValidationInfo"] as List<ValidationErrorInfo>)
                this.OperationResult.ValidationErrors.Add(validationError);
        }

        /// <summary>
        /// Converts the source entities into target bills with a conversion rule, gives the new
        /// bills numbers, and always drafts them. When OperationEnum asks for it, it then saves,
        /// submits and audits them, each step running only if the one before produced results. All
        /// results and validation errors are gathered into the returned dictionary.
        /// </summary>
        private Dictionary<string, object> AutoPush(Context ctx,
            DynamicObject[] entitys,
            string sourceBill,
            string targetBill,
            string pushMessage,
            string flowKey = "DEFAULT",
            FormOperationEnum OperationEnum = FormOperationEnum.Draft,
            string targetBillTypeId = "")
        {
            OperateResultCollection operateResult = new OperateResultCollection();
            List<ValidationErrorInfo> validationErrors = new List<ValidationErrorInfo>();
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            string billnos = "";
            if (entitys.Length < 1)
                return null;
            IMetaDataService metaDataService = ServiceHelper.GetService<IMetaDataService>();
            List<ConvertRuleElement> convertRules = metaDataService.GetConvertRules(ctx, sourceBill, targetBill);
            ConvertRuleElement convertElement = convertRules.FirstOrDefault((Func<ConvertRuleElement, bool>)(t => t.IsDefault));
            // A non-default flow key replaces the default rule with the rule whose Key matches; if
            // none matches, the exception below is thrown.
            if (flowKey != "DEFAULT")
                convertElement = convertRules.FirstOrDefault((Func<ConvertRuleElement, bool>)(t => t.Key == flowKey));
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(metaDataService);
            if (convertElement == null)
                throw new Exception("未找到默认单据转换规则，请检查单据转换设置！");
            // Each source entity becomes a selected row carrying its Id, BillNo and the source
            // form id, which is what Push reads.
            ListSelectedRow[] selectedRows = new ListSelectedRow[entitys.Length];
            for (int index = 0; index < entitys.Length; ++index)
                selectedRows[index] = new ListSelectedRow(entitys[index]["Id"].ToString(), "", 0, sourceBill)
                {
                    BillNo = entitys[index]["BillNo"].ToString()
                };
            IConvertService convertService = ServiceHelper.GetService<IConvertService>();
            PushArgs pushArgs = new PushArgs(convertElement, selectedRows);
            if (!string.IsNullOrEmpty(targetBillTypeId))
                pushArgs.TargetBillTypeId = targetBillTypeId;
            ConvertOperationResult convertOperationResult = convertService.Push(ctx, (IConvertPushArgs)pushArgs, (OperateOption)null);
            DynamicObject[] targetBills = convertOperationResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(convertService);
            FormMetadata formMetadata = (FormMetadata)metaDataService.Load(ctx, targetBill);
            // Numbers are assigned by position, so targetBills[i] gets billNo[i]; two bills give
            // billnos such as "X1,X2," with a trailing comma.
            List<BillNoInfo> billNo = this.GetBillNo(ctx, formMetadata.BusinessInfo, targetBills);
            for (int index = 0; index < targetBills.Length; ++index)
            {
                targetBills[index]["BillNo"] = billNo[index].BillNo;
                billnos = billnos + billNo[index].BillNo + ",";
            }
            OperateOption create = OperateOption.Create();
            // Passes the option with SetIgnoreWarning false to the draft, save and submit calls
            // below.
            OperateOptionUtils.SetIgnoreWarning(create, false);
            ISetStatusService setStatusService = ServiceHelper.GetService<ISetStatusService>();
            List<KeyValuePair<object, object>> pkValues = new List<KeyValuePair<object, object>>();
            List<object> statusValues = new List<object>();
            ISaveService saveService = new SaveService();
            IOperationResult draftResult = null;
            IOperationResult saveResult = null;
            IOperationResult submitResult = null;
            IOperationResult auditResult = null;
            try
            {
                // Drafting comes first because its returned primary keys feed the submit call and
                // the audit key list.
                draftResult = new DraftService().Draft(ctx, formMetadata.BusinessInfo, targetBills, create, FormOperationEnum.Draft.ToString());
                object[] draftedPkValues = new object[draftResult.OperateResult.Count];
                int index = 0;
                // The success message with the bill numbers is added before the draft result is
                // checked; a failed draft still throws further down.
                this.AddMsgResult("自动下推成功", pushMessage + "成功！单据编号：" + billnos, true);
                foreach (OperateResult opResult in (Collection<OperateResult>)draftResult.OperateResult)
                {
                    operateResult.Add(opResult);
                    draftedPkValues[index] = opResult.PKValue;
                    pkValues.Add(new KeyValuePair<object, object>(opResult.PKValue, ""));
                    ++index;
                }
                if (draftResult.OperateResult.Count > 0)
                {
                    // Saving runs only when Save, Submit or Audit was requested and the draft
                    // succeeded.
                    if (OperationEnum == FormOperationEnum.Save || OperationEnum == FormOperationEnum.Submit || OperationEnum == FormOperationEnum.Audit)
                    {
                        if (draftResult != null && draftResult.IsSuccess)
                        {
                            saveResult = new SaveService().Save(ctx, formMetadata.BusinessInfo, targetBills, create,
                                FormOperationEnum.Save.ToString());
                            foreach (OperateResult opResult in (Collection<OperateResult>)saveResult.OperateResult)
                                operateResult.Add(opResult);
                            foreach (ValidationErrorInfo validationError in saveResult.ValidationErrors)
                                validationErrors.Add(validationError);
                        }
                    }
                    // Submit uses the drafted primary keys and needs a save that returned at least
                    // one result; for a Draft or Save target it is skipped.
                    if (OperationEnum == FormOperationEnum.Submit || OperationEnum == FormOperationEnum.Audit) {
                        if (saveResult != null && saveResult.OperateResult.Count > 0)
                        {
                            submitResult = new SubmitService().Submit(ctx, formMetadata.BusinessInfo,
                                draftedPkValues, FormOperationEnum.Submit.ToString(), create);
                            foreach (OperateResult opResult in (Collection<OperateResult>)submitResult.OperateResult)
                                operateResult.Add(opResult);
                            foreach (ValidationErrorInfo validationError in submitResult.ValidationErrors)
                                validationErrors.Add(validationError);
                        }
                    }

                    if (OperationEnum == FormOperationEnum.Audit ) {
                        if (submitResult!=null && submitResult.OperateResult.Count > 0)
                        {
                            // The status values and the key pairs built during the draft loop are
                            // passed to SetBillStatus for the audit step, which runs only after a
                            // submit that returned results.
                            statusValues.Add("1");
                            statusValues.Add("");
                            auditResult = setStatusService.SetBillStatus(ctx, formMetadata.BusinessInfo, pkValues, statusValues, FormOperationEnum.Audit.ToString(),
                                (OperateOption)null);
                            foreach (OperateResult opResult in (Collection<OperateResult>)auditResult.OperateResult)
                                operateResult.Add(opResult);
                            foreach (ValidationErrorInfo validationError in auditResult.ValidationErrors)
                                validationErrors.Add(validationError);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps is recorded as one error against the first source
                // row, and the steps after the failing one do not run.
                validationErrors.Add(new ValidationErrorInfo("FBillNo", selectedRows[0].PrimaryKeyValue, 0, 0, selectedRows[0].FormID, pushMessage + "失败：" + ex.Message, "自动下推", ErrorLevel.Error));
            }
            dictionary.Add("OperateResult", operateResult);
            dictionary.Add("ValidationInfo", validationErrors);
            // A failed draft discards the dictionary and throws KDException whose message holds
            // each draft result message on its own line.
            if (draftResult != null && !draftResult.IsSuccess)
            {
                StringBuilder strBuilder = new StringBuilder();
                for (int index = 0; index < draftResult.OperateResult.Count; ++index)
                    strBuilder.AppendLine(draftResult.OperateResult[index].Message);
                throw new KDException("", strBuilder.ToString());
            }
            else
            {
                Kingdee.BOS.Contracts.ServiceFactory.CloseService(saveService);
                return dictionary;
            }
        }

        /// <summary>
        /// 处理单据编码
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="businessInfo">单据业务实体</param>
        /// <param name="DataObject">数据包</param>
        private List<BillNoInfo> GetBillNo(Context ctx, BusinessInfo businessInfo, DynamicObject[] DataObject)
        {
            // Asks the platform's business data service for numbers for all target bills at once,
            // passing CodeTime 0 and UpdateMaxNum 1 as options.
            Dictionary<string, object> options = new Dictionary<string, object>();
            options["CodeTime"] = 0;
            options["UpdateMaxNum"] = 1;
            BusinessDataService service = new BusinessDataService();
            return service.GetBillNo(ctx, businessInfo, DataObject, options);
        }
    }
}
