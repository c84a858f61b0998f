/*
 * Handles add and delete requests for plan bills of form DE_MDYGSPXLFA on the Kingdee BOS platform
 * and answers with a ResponseInfo whose Result flag and ReturnValue message report the outcome.
 * Process picks the action from the request's action name and routes to CreateBills or
 * DeleteBills. Each of those deserializes exactly one plan from the posted data and looks up
 * stored bills with the same FPosBillID and organization. Stored matches are unaudited and deleted
 * by UnAuditDelete; for an add, AddNewBills then builds new bill objects and SaveSubmitAudit
 * saves, submits and audits them in that order. Each add or delete runs in one transaction scope
 * that completes only when every step reports success.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// Stateless apart from the shared CommonService, so one instance can serve any number of
    /// requests; every public path returns a ResponseInfo instead of throwing.
    /// </summary>
    public class EsimateFoodSalePlanService : IEsimateFoodSalePlanService
    {
        /// <summary>
        /// Shared by all instances and used only to reserve bill numbers in AddNewBills.
        /// </summary>
        private static CommonService common = new CommonService();
        public ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            // Starts as a failure so the fallback branch of the switch only has to set a message.
            ResponseInfo response = new ResponseInfo() { Result = false };
            try
            {
                // Takes the segment after the first '/', so an action name of "x/Add" selects
                // "add"; a name with no '/' makes ElementAt throw, and the general catch below
                // turns that into an exception message.
                string action = contact.ActionName.Split('/').ElementAt(1);
                // Lower-casing makes the match case-insensitive, so "Add" and "ADD" both reach
                // CreateBills.
                switch (action.ToLower())
                {
                    case "add":
                        response = this.CreateBills(ctx, contact);
                        break;
                    case "delete":
                        response = this.DeleteBills(ctx, contact);
                        break;
                    default:
                        {
                            response.ReturnValue = "未找到对应方法。";
                            break;
                        }
                }
            }
            catch (CustomerException ex)
            {
                response.Result = false;
                response.ReturnValue = MessageHelper.BuildMessage(ex.errorCode, "");
            }
            catch (Exception ex)
            {
                response.Result = false;
                response.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
            }
            return response;
        }

        /// <summary>
        /// Add path: an existing bill set for the same POS bill and organization is replaced, not
        /// duplicated, by deleting it first and then creating the new bills in the same
        /// transaction.
        /// </summary>
        private ResponseInfo CreateBills(Context ctx, ContactInfo contact)
        {
            ResponseInfo response = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            var bussinessInfo = MetaDataServiceHelper.Load(ctx, "DE_MDYGSPXLFA", true) as FormMetadata;
            var businfo = bussinessInfo.BusinessInfo;
            try
            {
                // A null PostData makes ToString throw; the catch at the end of this method
                // reports it as a data error.
                List<EsimateFoodSalePlan> param = KDObjectConverter.DeserializeObject<List<EsimateFoodSalePlan>>(contact.PostData.ToString());
                // Rejects both an empty list and a list of two or more plans, so only the single
                // plan is ever processed.
                if (param.Count != 1)
                {
                    response.Result = false;
                    response.ReturnValue = "单据有且只能传输一条，请核对！";
                    return response;
                }
                var esimateFoodSalePlan = param.FirstOrDefault();
                // A plan with no detail rows is refused before any database work, which also keeps
                // AddNewBills from building a header without entries.
                if (esimateFoodSalePlan.Entity.Count == 0)
                {
                    response.Result = false;
                    response.ReturnValue = "明细数据为空，请核对！";
                    return response;
                }

                // Parameterized lookup of stored bills keyed by POS bill ID and organization; each
                // row's FID is what UnAuditDelete later acts on.
                string sql = "SELECT * FROM T_DE_EstimateFoodSalePlan WHERE FPosBillID=@FPosBillID AND  FORGID= @FORGID";
                DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                    new SqlParam("@FPosBillID", KDDbType.String, Convert.ToString(esimateFoodSalePlan.FPosBillID)),
                    new SqlParam("@FORGID", KDDbType.Int64, esimateFoodSalePlan.OrgId));
                if (dyc.Count > 0)
                {
                    // Delete and re-add share one scope: if either step fails, Complete is skipped
                    // and disposing the scope rolls the deletion back, so the old bills survive a
                    // failed add.
                    using (KDTransactionScope trans = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        // Result is true only when both unaudit and delete succeeded, so
                        // AddNewBills runs only on a clean removal.
                        response = this.UnAuditDelete(ctx, dyc, businfo);
                        if (response.Result == true)
                            response = this.AddNewBills(ctx, esimateFoodSalePlan);
                        if (response.Result == true)
                            trans.Complete();
                    }
                }
                else
                {
                    // No stored bills: only the add runs, still inside a scope so a failed save,
                    // submit or audit leaves nothing behind.
                    using (KDTransactionScope trans = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        response = this.AddNewBills(ctx, esimateFoodSalePlan);
                        if (response.Result == true)
                            trans.Complete();
                    }
                }
                
            }
            catch (Exception ex)
            {
                response.Result = false;
                response.ReturnValue = "数据传值有错，请核对！详细信息：" + ex.Message;
                return response;
            }
            return response;
        }

        /// <summary>
        /// Delete path: unlike CreateBills it does not check detail rows, since only FPosBillID and
        /// OrgId of the posted plan are used.
        /// </summary>
        private ResponseInfo DeleteBills(Context ctx, ContactInfo contact)
        {
            ResponseInfo response = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            var bussinessInfo = MetaDataServiceHelper.Load(ctx, "DE_MDYGSPXLFA", true) as FormMetadata;
            var businfo = bussinessInfo.BusinessInfo;
            try
            {
                List<EsimateFoodSalePlan> param = KDObjectConverter.DeserializeObject<List<EsimateFoodSalePlan>>(contact.PostData.ToString());
                if (param.Count != 1)
                {
                    response.Result = false;
                    response.ReturnValue = "单据有且只能传输一条，请核对！";
                    return response;
                }
                var esimateFoodSalePlan = param.FirstOrDefault();

                string sql = "SELECT * FROM T_DE_EstimateFoodSalePlan WHERE FPosBillID=@FPosBillID AND  FORGID= @FORGID";
                DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                    new SqlParam("@FPosBillID", KDDbType.String, Convert.ToString(esimateFoodSalePlan.FPosBillID)),
                    new SqlParam("@FORGID", KDDbType.Int64, esimateFoodSalePlan.OrgId));
                // Bills are unaudited and deleted only when the lookup found rows; otherwise the
                // request fails with a not-found message and no transaction is opened.
                if (dyc.Count > 0)
                {
                    using (KDTransactionScope trans = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        // Complete is reached only when UnAuditDelete reports success, so a
                        // partial unaudit or delete is rolled back on dispose.
                        response = this.UnAuditDelete(ctx, dyc, businfo);
                        if (response.Result == true)
                            trans.Complete();
                    }
                }
                else
                {
                    response.Result = false;
                    response.ReturnValue = "不存在该条单据信息！";
                    return response;
                }
            }
            catch (Exception ex)
            {
                response.Result = false;
                response.ReturnValue = "数据出错，请核对！详细信息：" + ex.Message;
                return response;
            }
            return response;
        }

        /// <summary>
        /// 新增单据
        /// </summary>
        /// <param name="esimateFoodSalePlan"></param>
        /// <returns></returns>
        public ResponseInfo AddNewBills(Context ctx, EsimateFoodSalePlan esimateFoodSalePlan)
        {
            // Builds the bill objects for one plan and passes all of them to SaveSubmitAudit in
            // one call. A system parameter chooses between one bill per department and one bill
            // holding every detail row.
            ResponseInfo response = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            long userId = esimateFoodSalePlan.UserId;
            long orgId = esimateFoodSalePlan.OrgId;
            // Round-trips through a short date string so the bill date holds today with the time
            // of day dropped, while the create and modify stamps below keep the full current time.
            DateTime cretaeTime = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            var bussinessInfo = MetaDataServiceHelper.Load(ctx, "DE_MDYGSPXLFA", true) as FormMetadata;
            var businfo = bussinessInfo.BusinessInfo;
            List<DynamicObject> esmateCol = new List<DynamicObject>();
            //新建单据对象
            DynamicObject esimateReser = new DynamicObject(businfo.GetDynamicObjectType());
            // Entries must be added to the entry collection of the header they belong to, which is
            // why this reference is refreshed every time a new header is created.
            DynamicObjectCollection esimateEntry = esimateReser["DE_EstimateFoodSalePlanEntry"] as DynamicObjectCollection;
            int j = 0;
            int k = 0;
            // Sorting by department puts all rows of a department next to each other, which the
            // split loop needs: it only compares each row with the previous department, so an
            // unsorted list would start a new bill every time a department reappeared.
            List<EsimateFoodSalePlanItem> itemList = esimateFoodSalePlan.Entity.OrderBy(a => a.EntityDEPARTMENTId).ToList();
            var commService = ServiceFactory.GetLocalService<ICommonService>();
            // Reads the organization's FEsimateFoodSalePlanShceme setting; only a value equal to
            // "true", ignoring case, turns on the per-department split.
            string deleaDept = commService.GetSystemProfile(ctx, Convert.ToInt64(orgId), "DE_CD_SystemParameter", "FEsimateFoodSalePlanShceme", false).ToString();
            if (StringUtils.EqualsIgnoreCase(deleaDept, "true"))
            {
                // Reserves exactly one bill number per distinct department, matching the number of
                // headers the loop below creates; k indexes into this list.
                var billNo = common.GetBillNo(ctx, "DE_MDYGSPXLFA", esimateFoodSalePlan.Entity.GroupBy(a => a.EntityDEPARTMENTId).Count());
                int deptId = 0;
                // j counts processed rows and k counts finished headers. For departments [5, 3,
                // 5], sorted to [3, 5, 5]: row 0 fills header 0 with billNo[0] for department 3;
                // row 1 sees department 5, stores header 0, sets k to 1 and fills a new header
                // with billNo[1]; row 2 matches department 5 and only adds an entry; being the
                // last row, it stores header 1, giving two bills.
                foreach (var item in itemList)
                {

                    // The first row fills the header that was created before the loop, so no
                    // earlier header needs to be stored.
                    if (j == 0)
                    {
                        esimateReser["FFormId"] = "DE_MDYGSPXLFA".ToString();
                        esimateReser["FBILLNO"] = billNo[0].BillNo;
                        esimateReser["FPosBillID"] = esimateFoodSalePlan.FPosBillID;
                        esimateReser["FDocumentType"] = esimateFoodSalePlan.DocumentType;
                        esimateReser["Fname"] = esimateFoodSalePlan.Name;
                        esimateReser["FBILLTYPEID_ID"] = "595373a4bc9d05";
                        esimateReser["ORGID_id"] = orgId;
                        esimateReser["FCREATORID_id"] = userId;
                        esimateReser["FBILLSTATUS"] = "Z";
                        esimateReser["FCREATEDATE"] = DateTime.Now;
                        esimateReser["FMODIFIERID_id"] = userId;
                        esimateReser["FMODIFYDATE"] = DateTime.Now;
                        esimateReser["APPROVERID_id"] = 0;
                        esimateReser["CANCELLERID_id"] = 0;
                        esimateReser["CANCELSTATUS"] = "A";
                        esimateReser["CURRENCYID_id"] = 1;
                        esimateReser["FCURRENCYIDBASE_id"] = 1;
                        esimateReser["FEXCHANGETYPEID_id"] = 1;
                        esimateReser["DATE"] = cretaeTime;
                        esimateReser["EXSTDATE"] = esimateFoodSalePlan.FexstDate;
                        esimateReser["FREQUIREDEPTID_id"] = item.EntityDEPARTMENTId;
                        esimateReser["Remark"] = esimateFoodSalePlan.Remark;
                        deptId = item.EntityDEPARTMENTId;
                    }
                    else if (deptId != item.EntityDEPARTMENTId)
                    {
                        esmateCol.Add(esimateReser);
                        k++;
                        esimateReser = new DynamicObject(businfo.GetDynamicObjectType());
                        esimateEntry = esimateReser["DE_EstimateFoodSalePlanEntry"] as DynamicObjectCollection;
                        esimateReser["FFormId"] = "DE_MDYGSPXLFA".ToString();
                        esimateReser["FBILLNO"] = billNo[k].BillNo;
                        esimateReser["FPosBillID"] = esimateFoodSalePlan.FPosBillID;
                        esimateReser["FDocumentType"] = esimateFoodSalePlan.DocumentType;
                        esimateReser["Fname"] = esimateFoodSalePlan.Name;
                        esimateReser["FBILLTYPEID_ID"] = "595373a4bc9d05";
                        esimateReser["ORGID_id"] = orgId;
                        esimateReser["FCREATORID_id"] = userId;
                        esimateReser["FBILLSTATUS"] = "Z";
                        esimateReser["FCREATEDATE"] = DateTime.Now;
                        esimateReser["FMODIFIERID_id"] = userId;
                        esimateReser["FMODIFYDATE"] = DateTime.Now;
                        esimateReser["APPROVERID_id"] = 0;
                        esimateReser["CANCELLERID_id"] = 0;
                        esimateReser["CANCELSTATUS"] = "A";
                        esimateReser["CURRENCYID_id"] = 1;
                        esimateReser["FCURRENCYIDBASE_id"] = 1;
                        esimateReser["FEXCHANGETYPEID_id"] = 1;
                        esimateReser["DATE"] = cretaeTime;
                        esimateReser["EXSTDATE"] = esimateFoodSalePlan.FexstDate;
                        esimateReser["FREQUIREDEPTID_id"] = item.EntityDEPARTMENTId;
                        esimateReser["Remark"] = esimateFoodSalePlan.Remark;
                        deptId = item.EntityDEPARTMENTId;
                    }
                    // Each detail row is created from the item type of the current header's entry
                    // collection and copies organization, department, food, quantity and amount
                    // from the posted row.
                    DynamicObject resEntry = new DynamicObject(esimateEntry.DynamicCollectionItemPropertyType);
                    resEntry["FENTITYORGANIZATION_id"] = item.EntityOrgId;
                    resEntry["FENTITYDEPARTMENT_id"] = item.EntityDEPARTMENTId;
                    resEntry["FFOODID_id"] = item.FoodId;
                    resEntry["FESTIMATESALEQTY"] = item.EstimateSaleQTY;
                    resEntry["FESTIMATESALEAMT"] = item.EstimateSaleAMT;
                    esimateEntry.Add(resEntry);
                    // The last row stores the header being built, because no later department
                    // change will close it.
                    if ((j + 1) == itemList.Count)
                        esmateCol.Add(esimateReser);
                    j++;

                }
            }
            else
            {
                // Without the split, a single bill number is reserved and one header carries every
                // detail row.
                var billNo = common.GetBillNo(ctx, "DE_MDYGSPXLFA", 1);
                esimateReser["FFormId"] = "DE_MDYGSPXLFA".ToString();
                esimateReser["FBILLNO"] = billNo[0].BillNo;
                esimateReser["FPosBillID"] = esimateFoodSalePlan.FPosBillID;
                esimateReser["FDocumentType"] = esimateFoodSalePlan.DocumentType;
                esimateReser["Fname"] = esimateFoodSalePlan.Name;
                esimateReser["FBILLTYPEID_ID"] = "595373a4bc9d05";
                esimateReser["ORGID_id"] = orgId;
                esimateReser["FCREATORID_id"] = userId;
                esimateReser["FBILLSTATUS"] = "Z";
                esimateReser["FCREATEDATE"] = DateTime.Now;
                esimateReser["FMODIFIERID_id"] = userId;
                esimateReser["FMODIFYDATE"] = DateTime.Now;
                esimateReser["APPROVERID_id"] = 0;
                esimateReser["CANCELLERID_id"] = 0;
                esimateReser["CANCELSTATUS"] = "A";
                esimateReser["CURRENCYID_id"] = 1;
                esimateReser["FCURRENCYIDBASE_id"] = 1;
                esimateReser["FEXCHANGETYPEID_id"] = 1;
                esimateReser["DATE"] = cretaeTime;
                esimateReser["EXSTDATE"] = esimateFoodSalePlan.FexstDate;
                // The required department is left at 0 because the rows of this single bill may
                // belong to several departments.
                esimateReser["FREQUIREDEPTID_id"] = 0;
                esimateReser["Remark"] = esimateFoodSalePlan.Remark;
                foreach (var item in itemList)
                {
                    DynamicObject resEntry = new DynamicObject(esimateEntry.DynamicCollectionItemPropertyType);
                    resEntry["FENTITYORGANIZATION_id"] = item.EntityOrgId;
                    resEntry["FENTITYDEPARTMENT_id"] = item.EntityDEPARTMENTId;
                    resEntry["FFOODID_id"] = item.FoodId;
                    resEntry["FESTIMATESALEQTY"] = item.EstimateSaleQTY;
                    resEntry["FESTIMATESALEAMT"] = item.EstimateSaleAMT;
                    esimateEntry.Add(resEntry);
                }
                esmateCol.Add(esimateReser);
            }


            // The result of save, submit and audit becomes the result of the add.
            response = this.SaveSubmitAudit(ctx, esmateCol, businfo);
            return response;
        }

        /// <summary>
        /// 保存、提交、审核
        /// </summary>
        /// <returns></returns>
        private ResponseInfo SaveSubmitAudit(Context ctx, List<DynamicObject> objList, BusinessInfo bussInfo)
        {
            // Runs save, submit and audit in sequence and stops at the first step that fails,
            // returning a message naming that step. Result becomes true only after the audit
            // succeeds; exceptions are caught here, so callers see a failed Result and do not
            // complete their transaction.
            ResponseInfo response = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            try
            {
                // The primary keys of the saved objects become the IDs that submit and audit
                // operate on.
                DynamicObject[] objs = BusinessDataServiceHelper.Save(ctx, objList.ToArray());
                object[] ItemIds = objs.Select(a => OrmUtils.GetPrimaryKeyValue(a)).ToArray();
                var saveOption = OperateOption.Create();
                var SaveResult = BusinessDataServiceHelper.Save(ctx, bussInfo, objs, saveOption, "Save");
                // A null result from the save operation is treated as a failure with an unknown
                // cause.
                if (SaveResult == null)
                {
                    response.Result = false;
                    response.ReturnValue = "单据上传未知原因失败！，请联系管理员。";
                    return response;
                }
                if (SaveResult.IsSuccess)
                {
                    var submitOption = OperateOption.Create();
                    var SubmitResult = BusinessDataServiceHelper.Submit(ctx, bussInfo, ItemIds, "Submit", submitOption);
                    if (SubmitResult == null)
                    {
                        response.Result = false;
                        response.ReturnValue = "单据上传未知原因失败！，请联系管理员。";
                        return response;
                    }
                    if (SubmitResult.IsSuccess)
                    {
                        var auditOption = OperateOption.Create();
                        var AuditResult = BusinessDataServiceHelper.Audit(ctx, bussInfo, ItemIds, auditOption);
                        // Only an audit success sets Result true; a failed audit leaves the bills
                        // saved and submitted, and the caller's transaction scope rolls them back.
                        if (AuditResult.IsSuccess)
                        {
                            response.Result = true;
                            response.ReturnValue = "单据上传成功！";
                        }
                        else
                        {
                            response.Result = false;
                            response.ReturnValue = "单据审核失败！";
                        }
                    }
                    else
                    {
                        response.Result = false;
                        response.ReturnValue = "单据提交失败！";
                        return response;
                    }

                }
                else
                {
                    response.Result = false;
                    response.ReturnValue = "单据保存失败！";
                    return response;
                }
            }
            catch (Exception ex)
            {
                response.Result = false;
                response.ReturnValue = "单据上传失败！详细信息：" + ex.Message;
                return response;
            }
            return response;
        }

        /// <summary>
        /// 反审核删除
        /// </summary>
        /// <param name="bussInfo"></param>
        /// <returns></returns>
        public ResponseInfo UnAuditDelete(Context ctx, DynamicObjectCollection objCol, BusinessInfo bussInfo)
        {
            // Unaudits and then deletes every bill whose FID appears in the given rows, with the
            // IDs handed to the platform in one batch per operation. Result is true only when both
            // operations succeed; each failure returns a message, with platform messages appended
            // when the result asks for them to be shown.
            ResponseInfo response = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            List<object> lstItems = new List<object>();
            // Rows come straight from the caller's lookup; the FID column provides the primary key
            // each operation needs.
            foreach (var obj in objCol)
                lstItems.Add(obj["FID"]);
            object[] ItemIds2 = lstItems.ToArray();
            var uAuditOption = OperateOption.Create();
            // Bills are unaudited first because the delete runs only after this step succeeds.
            var uAuditResult = BusinessDataServiceHelper.UnAudit(ctx, bussInfo, ItemIds2, uAuditOption);
            if (uAuditResult == null)
            {
                response.Result = false;
                response.ReturnValue = "未知原因导致酒席预订单删除失败！";
            }
            else if (uAuditResult.IsSuccess)
            {
                var DeleteOption = OperateOption.Create();
                var DeleteResult = BusinessDataServiceHelper.Delete(ctx, bussInfo, ItemIds2, DeleteOption, "Delete");
                if (DeleteResult == null)
                {
                    response.Result = false;
                    response.ReturnValue = "未知原因导致酒席预订单删除失败！";
                }
                else if (DeleteResult.IsSuccess)
                {
                    response.Result = true;
                    response.ReturnValue = "删除单据成功！";
                }
                else
                {
                    // When the delete result is flagged to show messages, validation errors are
                    // merged into OperateResult first, so the concatenated text includes them.
                    if (DeleteResult.IsShowMessage)
                    {
                        OperationResultExt.MergeValidateErrors(DeleteResult);
                        StringBuilder messages = new StringBuilder();
                        foreach (var m in DeleteResult.OperateResult)
                        {
                            messages.Append(m.Message);
                        }
                        response.Result = false;
                        response.ReturnValue = string.Format("酒席预订单删除失败！{0}", messages.ToString());
                    }
                    else
                    {
                        response.Result = false;
                        response.ReturnValue = "酒席预订单删除失败！";
                    }
                }
            }
            else
            {
                // Same message handling as a failed delete, applied to the unaudit result; the
                // delete is never attempted in this branch.
                if (uAuditResult.IsShowMessage)
                {
                    OperationResultExt.MergeValidateErrors(uAuditResult);
                    StringBuilder messages = new StringBuilder();
                    foreach (var m in uAuditResult.OperateResult)
                    {
                        messages.Append(m.Message);
                    }
                    response.Result = false;
                    response.ReturnValue = string.Format("酒席预订单删除失败！{0}", messages.ToString());
                }
                else
                {
                    response.Result = false;
                    response.ReturnValue = "酒席预订单删除失败！";
                }
            }
            return response;
        }
    }

    
}
