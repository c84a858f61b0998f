/*
 * Builds the mobile to-do summary for one organization and date. ExecuteService turns the request
 * into a TaskArg and stores the context in ctx. It returns a wrapped JSON object with an
 * "unsolved" part holding per-form counts of open bills and a "resolved" part listing bills
 * approved on that day. getTasks and getResolvedTasks each call one query method per bill type,
 * and five of the bill types are only queried when a module license check passes. Each query
 * filters by arg.FOrgId and, when arg.FDeptId is not 0, by a department column whose name varies
 * by table. The ctx property must be set before any query runs, because every database call and
 * license check reads it.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Contracts.Mobile;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Resource;
using System.Data;
using IxbeNo.Core.BD;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.SCM.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.SCM.ServiceHelper;

namespace IxbeNo.DE.SCM.App.Core
{
    public class TaskService
    {
        /// <summary>
        /// Context shared by every query and license check. ExecuteService assigns it, so calling
        /// getTasks or getResolvedTasks directly requires setting it first.
        /// </summary>
        public Context ctx { get; set; }

        /// <summary>
        /// 获取业务待办
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            // Stored first because getTasks, getResolvedTasks and all their query helpers read
            // this.ctx rather than a parameter.
            this.ctx = ctx;
            // The parameter is JSON that deserializes into TaskArg. The code reads its Date,
            // FOrgId and FDeptId.
            TaskArg arg = KDObjectConverter.DeserializeObject<TaskArg>(parameter);

            // getToday drops the time of day, so the comparison below is by calendar day. A
            // request for today gives a compare result of 0.
            DateTime now = getToday();
            // Convert.ToDateTime throws if the date text cannot be parsed, so a malformed date
            // fails the whole call before any query runs.
            DateTime convertDate = Convert.ToDateTime(arg.Date);
            JSONObject result = new JSONObject();
            // Pending work is reported only for today or a later date. For a past date the result
            // holds just the "resolved" list, with no "unsolved" key at all.
            if(DateTime.Compare(convertDate, now) >= 0)
            {
                // getTasks checks the date again to decide how much to count.
                result.Add("unsolved", this.getTasks(arg));
            }            
            // Approved bills are listed for any requested date, whether past, present or future.
            result.Add("resolved", this.getResolvedTasks(arg));

            // The combined unsolved/resolved object is passed to MobileCommonService.WrapSuccess,
            // and its return value is what the caller receives.
            return MobileCommonService.WrapSuccess(result);
        }

        /// <summary>
        /// 待办任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONObject getTasks(TaskArg arg)
        {
            ///<summary>
            ///检查licen
            ///</summary>
            IMobileOrderLicenseService MobileOrderLicenseService = IxbeNo.DE.Contracts.ServiceFactory.GetService<IMobileOrderLicenseService>(this.ctx);
            // Maps a form id to the number of pending bills of that form. A form with zero bills
            // is left out rather than added with 0, so the client should treat a missing key as
            // nothing to do.
            JSONObject jsonResult = new JSONObject();
            ///<summary>
            ///订货通知单 
            ///</summary>
            DynamicObjectCollection OrderSchedulings = this.getOrderScheduling(arg);
            // getOrderScheduling only returns rows when the date has order-scheduling entries and
            // no approved apply-goods bill. This key therefore appears only in that case.
            if(OrderSchedulings.Count > 0)
            {
                jsonResult.Add("DE_SCMS_ApplyGools", OrderSchedulings.Count);
            }

            DateTime now = getToday();
            DateTime convertDate = Convert.ToDateTime(arg.Date);
            // ExecuteService only calls this method for today or later, so this branch is taken
            // for future dates. The result then holds at most the DE_SCMS_ApplyGools count, and
            // the stock bill counts below are computed only when the date is today. Example: with
            // today as day D, a request for D+1 returns here, while a request for D continues.
            if (DateTime.Compare(convertDate, now) > 0)
            {
                return jsonResult;
            }

            ///<summary>
            ///分发接收单 
            ///</summary>
            DynamicObjectCollection DRBs = this.getAllotReceipt(arg);
            // Allot receipts and arrival notices are counted without any license check, unlike the
            // five bill types below.
            if (DRBs.Count > 0)
            {
                jsonResult.Add("DE_SCMS_ALLOTRECEIPT", DRBs.Count);
            }

            ///<summary>
            ///到货通知单 
            ///</summary>
            DynamicObjectCollection DRBResult = this.getDRB(arg);
            if (DRBResult.Count > 0)
            {
                jsonResult.Add("DE_SCMS_DRB", DRBResult.Count);
            }

            // Each license-gated block passes a module name to the license service for this ctx.
            // When the module is not licensed, its key is simply absent from the result.
            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "InventoryCheck"))
            {
                ///<summary>
                ///盘点任务 
                ///</summary>
                DynamicObjectCollection TakeInventorys = this.getStockCountInput(arg);
                if (TakeInventorys.Count > 0)
                {
                    jsonResult.Add("STK_StockCountInput", TakeInventorys.Count);
                }
            }

            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "Transfer"))
            {
                ///<summary>
                ///收货任务
                ///</summary>
                DynamicObjectCollection TransferResult = this.getStockTransferIn(arg);
                if (TransferResult.Count > 0)
                {
                    // Unlike the other entries, transfers report an object holding both the count
                    // and a type, which tells the client which transfer variant is pending.
                    JSONObject TransferIFFObject = new JSONObject();
                    TransferIFFObject.Add("count", TransferResult.Count);
                    // OverOrgTransfer is the default and is replaced as soon as one
                    // inner-organization transfer is found, so a mix of both kinds reports
                    // InnerOrgTransfer. Example: rows Over, Inner, Over give type InnerOrgTransfer
                    // after the second row, and the loop stops there.
                    TransferIFFObject.Add("type", "OverOrgTransfer");
                    for (var i = 0; i < TransferResult.Count; i++)
                    {
                        // The query's IN filter restricts FTransferBizType to the two listed
                        // values, so each row holds one of them.
                        if (TransferResult[i]["FTransferBizType"].ToString() == "InnerOrgTransfer")
                        {
                            // Put is used because the type key already exists from the default set
                            // above.
                            TransferIFFObject.Put("type", "InnerOrgTransfer");
                            break;
                        }
                    }
                    // Added under STK_TransferDirect only when at least one open transfer exists.
                    jsonResult.Add("STK_TransferDirect", TransferIFFObject);
                }
            }


            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "PurchaseInStock"))
            {
                ///<summary>
                ///采购入库任务 
                ///</summary>
                DynamicObjectCollection InStockResult = this.getPurInStock(arg);
                if (InStockResult.Count > 0)
                {
                    jsonResult.Add("STK_InStock", InStockResult.Count);
                }
            }

            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "PurchaseOutStock"))
            {
                ///<summary>
                ///采购退货任务
                ///</summary>
                DynamicObjectCollection MRBResult = this.getPurOutStock(arg);
                if (MRBResult.Count > 0)
                {
                    jsonResult.Add("PUR_MRB", MRBResult.Count);
                }
            }

            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "InventoryDamage"))
            {
                ///<summary>
                ///商品报损任务
                ///</summary>
                DynamicObjectCollection DamageOutStockResult = this.getDamageOutStock(arg);
                if (DamageOutStockResult.Count > 0)
                {
                    jsonResult.Add("DE_SCMH_DamageOutStock", DamageOutStockResult.Count);
                }
            }

            // Reached only when arg.Date is today, since later dates return earlier.
            return jsonResult;
        }

        /// <summary>
        /// 获取已办任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getResolvedTasks(TaskArg arg)
        {
            ///<summary>
            ///检查licen
            ///</summary>
            IMobileOrderLicenseService MobileOrderLicenseService = IxbeNo.DE.Contracts.ServiceFactory.GetService<IMobileOrderLicenseService>(this.ctx);


            // A flat array that collects the approved bills of every included form. Each element
            // carries its own formId so the client can tell the forms apart, and elements appear
            // in the order of the calls below.
            JSONArray jsonResult = new JSONArray();
            ///<summary>
            ///订货通知单 
            ///</summary>
            jsonResult.AddRange(this.getAuditedApplyGools(arg));
            ///<summary>
            ///分发接收单 
            ///</summary>
            jsonResult.AddRange(this.getAuditedAllotReceipt(arg));
            ///<summary>
            ///到货通知单 
            ///</summary>
            jsonResult.AddRange(this.getAuditedDRB(arg));
            // The same module names gate the resolved list as the pending counts, so both parts of
            // the response cover the same forms.
            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "InventoryCheck"))
            {
                ///<summary>
                ///盘点任务 
                ///</summary>
                jsonResult.AddRange(this.getAuditedStockCountInput(arg));
            }

            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "Transfer"))
            {
                ///<summary>
                ///收货任务
                ///</summary>
                jsonResult.AddRange(this.getAuditedStockTransferIn(arg));
            }

            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "PurchaseInStock"))
            {
                ///<summary>
                ///采购入库任务
                ///</summary>
                jsonResult.AddRange(this.getAuditedPurInStock(arg));
            }

            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "PurchaseOutStock"))
            {
                ///<summary>
                ///采购退货任务
                ///</summary>
                jsonResult.AddRange(this.getAuditedPurOutStock(arg));
            }

            if (MobileOrderLicenseService.IsModuleCanUse(ctx, "InventoryDamage"))
            {
                ///<summary>
                ///商品报损任务
                ///</summary>
                jsonResult.AddRange(this.getAuditedDamageOutStock(arg));
            }

            // When no module is licensed and no bill was approved that day, the array is empty
            // rather than null.
            return jsonResult;
        }

        #region 内部查询函数

        /// <summary>
        /// 订货通知单 
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getOrderScheduling(TaskArg arg)
        {
            // First query: apply-goods bills in status 'C' whose approval falls on the same
            // calendar day as arg.Date, meaning DATEDIFF in days equals 0.
            string sqlStr = string.Format("select FId, FBillNo from T_SCMS_ApplyGools where FApplicationOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'", arg.FOrgId);
            // A department id of 0 means no department filter. Any other value narrows the query
            // to FApplicationDeptId.
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FApplicationDeptId = {0}", arg.FDeptId);
            }
            // The date is passed as the string parameter @Date, so the database converts it for
            // the day comparison.
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));

            // The outcome is inverted. When no bill was approved that day, the scheduling rows for
            // that date and organization are returned; when at least one was approved, the
            // collection is emptied and returned. Example: two approved bills on the date give a
            // count of 0, while none approved and one scheduling row give a count of 1.
            if(result.Count <= 0)
            {
                // This second query filters by organization and an exact FDATE match only. The
                // department id is not applied here.
                sqlStr = string.Format("select FDate from T_CD_OrderScheduling where FDATE = @Date and FOrgId = {0}", arg.FOrgId);
                result = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            }
            else
            {
                result.Clear();
            }

            return result;
        }

        /// <summary>
        /// 分发接收单 
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getAllotReceipt(TaskArg arg)
        {
            // Pending means any document status other than 'C', with no date filter. The count
            // therefore covers every open allot receipt of the organization, regardless of its
            // date.
            string sqlStr = string.Format("select FId from T_SCMS_ALLOTRECEIPT " +
            "where FStockOrgId = {0} and FDocumentStatus != 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FStockDeptId = {0}", arg.FDeptId);
            }
            // No parameters are passed because this query has no @Date placeholder.
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr);

            return result;
        }

        /// <summary>
        /// 到货通知单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getDRB(TaskArg arg)
        {
            // Follows the same pattern as the allot receipt query, but the department column for
            // this table is FMRDeptId.
            string sqlStr = string.Format("select FId from T_SCMS_DRB " +
            "where FStockOrgId = {0} and FDocumentStatus != 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FMRDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr);

            return result;
        }

        /// <summary>
        /// 盘点任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getStockCountInput(TaskArg arg)
        {
            // Open stock count inputs of the organization, optionally narrowed by FDeptId.
            string sqlStr = string.Format("select FId from T_STK_STKCOUNTINPUT where FStockOrgId = {0} and FDocumentStatus != 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr);

            return result;
        }

        /// <summary>
        /// 收货任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getStockTransferIn(TaskArg arg)
        {
            // Only direct transfers (FOBJECTTYPEID 'STK_TransferDirect') of the two listed
            // business types are counted, matched on FStockOutOrgId. FTransferBizType is selected
            // because getTasks reads it to choose the reported type.
            string sqlStr = string.Format("select FId, FTransferBizType from T_STK_STKTRANSFERIN " +
            "where FStockOutOrgId = {0} and FDocumentStatus != 'C' " +
            "and FOBJECTTYPEID = 'STK_TransferDirect' " +
            "and FTransferBizType in ('InnerOrgTransfer', 'OverOrgTransfer')", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr);

            return result;
        }

        /// <summary>
        /// 采购入库任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getPurInStock(TaskArg arg)
        {
            // Open purchase in-stock bills; the department column here is FStockDeptId.
            string sqlStr = string.Format("select FId from T_STK_InStock where FStockOrgId = {0} and FDocumentStatus != 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FStockDeptId = {0}", arg.FDeptId);
            }
            return DBUtils.ExecuteDynamicObject(this.ctx, sqlStr);
        }

        /// <summary>
        /// 采购退货任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getPurOutStock(TaskArg arg)
        {
            // Open purchase return bills; the department column is FMRDeptId, as in the arrival
            // notice query.
            string sqlStr = string.Format("select FId from T_PUR_MRB where FStockOrgId = {0} and FDocumentStatus != 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FMRDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr);

            return result;
        }

        /// <summary>
        /// 商品报损任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getDamageOutStock(TaskArg arg)
        {
            // Open damage out-stock bills, optionally narrowed by FDeptId.
            string sqlStr = string.Format("select FId from T_SCMH_DamageOutStock where FStockOrgId = {0} and FDocumentStatus != 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr);

            return result;
        }
        #endregion

        #region 内部搜索函数(已办)
        /// <summary>
        /// 订货通知单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getAuditedApplyGools(TaskArg arg)
        {
            // Uses the same filter as the first query in getOrderScheduling: apply-goods bills in
            // status 'C' approved on the calendar day of arg.Date. Here the matches are returned
            // as bill details rather than a count.
            string sqlStr = string.Format("/*dialect*/ select FId, FBillNo, FApproveDate from T_SCMS_ApplyGools " +
            "where FApplicationOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FApplicationDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            JSONArray result = new JSONArray();
            // Each row becomes a JSON object with FId, FBillNo, FApproveDate and a fixed formId.
            // The other getAudited methods build the same shape with their own formId.
            for (var i = 0; i < queryResult.Count; i++)
            {
                JSONObject temporary = new JSONObject();
                temporary.Add("FId", queryResult[i]["FId"]);
                temporary.Add("FBillNo", queryResult[i]["FBillNo"]);
                temporary.Add("FApproveDate", queryResult[i]["FApproveDate"]);
                // Each formId equals the key used for the same form in the pending counts, so the
                // client can pair the two parts of the response.
                temporary.Add("formId", "DE_SCMS_ApplyGools");
                result.Add(temporary);
            }
            return result;
        }

        /// <summary>
        /// 分发接收单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getAuditedAllotReceipt(TaskArg arg)
        {
            // Approved allot receipts for the day. getAllotReceipt counts the open ones using the
            // opposite status test and no date filter.
            string sqlStr = string.Format("/*dialect*/ select FId, FBillNo, FApproveDate from T_SCMS_ALLOTRECEIPT " +
            "where FStockOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FStockDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            JSONArray result = new JSONArray();
            for (var i = 0; i < queryResult.Count; i++)
            {
                JSONObject temporary = new JSONObject();
                temporary.Add("FId", queryResult[i]["FId"]);
                temporary.Add("FBillNo", queryResult[i]["FBillNo"]);
                temporary.Add("FApproveDate", queryResult[i]["FApproveDate"]);
                temporary.Add("formId", "DE_SCMS_ALLOTRECEIPT");
                result.Add(temporary);
            }
            return result;
        }

        /// <summary>
        /// 到货通知单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getAuditedDRB(TaskArg arg)
        {
            // Approved arrival notices for the day, using the same FMRDeptId department column as
            // getDRB.
            string sqlStr = string.Format("/*dialect*/ select FId, FBillNo, FApproveDate from T_SCMS_DRB " +
            "where FStockOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FMRDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            JSONArray result = new JSONArray();
            for (var i = 0; i < queryResult.Count; i++)
            {
                JSONObject temporary = new JSONObject();
                temporary.Add("FId", queryResult[i]["FId"]);
                temporary.Add("FBillNo", queryResult[i]["FBillNo"]);
                temporary.Add("FApproveDate", queryResult[i]["FApproveDate"]);
                temporary.Add("formId", "DE_SCMS_DRB");
                result.Add(temporary);
            }
            return result;
        }

        /// <summary>
        /// 盘点任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getAuditedStockCountInput(TaskArg arg)
        {
            // Approved stock count inputs for the day, optionally narrowed by FDeptId.
            string sqlStr = string.Format("/*dialect*/ select FId, FBillNo, FApproveDate from T_STK_STKCOUNTINPUT where FStockOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            JSONArray result = new JSONArray();
            for (var i = 0; i < queryResult.Count; i++)
            {
                JSONObject temporary = new JSONObject();
                temporary.Add("FId", queryResult[i]["FId"]);
                temporary.Add("FBillNo", queryResult[i]["FBillNo"]);
                temporary.Add("FApproveDate", queryResult[i]["FApproveDate"]);
                temporary.Add("formId", "STK_StockCountInput");
                result.Add(temporary);
            }
            return result;
        }

        /// <summary>
        /// 收货任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getAuditedStockTransferIn(TaskArg arg)
        {
            // Applies the same transfer filters as getStockTransferIn plus the approval-day test,
            // so the pending and resolved lists cover the same kind of transfers.
            string sqlStr = string.Format("/*dialect*/ select FId, FBillNo, FTransferBizType, FApproveDate from T_STK_STKTRANSFERIN " +
            "where FStockOutOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C' " +
            "and FOBJECTTYPEID = 'STK_TransferDirect' " +
            "and FTransferBizType in ('InnerOrgTransfer', 'OverOrgTransfer')", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            JSONArray result = new JSONArray();
            for (var i = 0; i < queryResult.Count; i++)
            {
                JSONObject temporary = new JSONObject();
                temporary.Add("FId", queryResult[i]["FId"]);
                temporary.Add("FBillNo", queryResult[i]["FBillNo"]);
                temporary.Add("FApproveDate", queryResult[i]["FApproveDate"]);
                temporary.Add("formId", "STK_TransferDirect");
                // Only transfer entries carry a per-row type, taken directly from
                // FTransferBizType. The pending count instead reports one type for all rows.
                temporary.Add("type", queryResult[i]["FTransferBizType"]);
                result.Add(temporary);
            }
            return result;
        }

        /// <summary>
        /// 采购入库任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getAuditedPurInStock(TaskArg arg)
        {
            // Approved purchase in-stock bills for the day, narrowed by FStockDeptId when a
            // department is given.
            string sqlStr = string.Format("/*dialect*/ select FId, FBillNo, FApproveDate from T_STK_InStock where FStockOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FStockDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            JSONArray result = new JSONArray();
            for (var i = 0; i < queryResult.Count; i++)
            {
                JSONObject temporary = new JSONObject();
                temporary.Add("FId", queryResult[i]["FId"]);
                temporary.Add("FBillNo", queryResult[i]["FBillNo"]);
                temporary.Add("FApproveDate", queryResult[i]["FApproveDate"]);
                temporary.Add("formId", "STK_InStock");
                result.Add(temporary);
            }
            return result;
        }

        /// <summary>
        /// 采购退货任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getAuditedPurOutStock(TaskArg arg)
        {
            // Approved purchase return bills for the day, narrowed by FMRDeptId when a department
            // is given.
            string sqlStr = string.Format("/*dialect*/ select FId, FBillNo, FApproveDate from T_PUR_MRB where FStockOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FMRDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            JSONArray result = new JSONArray();
            for (var i = 0; i < queryResult.Count; i++)
            {
                JSONObject temporary = new JSONObject();
                temporary.Add("FId", queryResult[i]["FId"]);
                temporary.Add("FBillNo", queryResult[i]["FBillNo"]);
                temporary.Add("FApproveDate", queryResult[i]["FApproveDate"]);
                temporary.Add("formId", "PUR_MRB");
                result.Add(temporary);
            }
            return result;
        }

        /// <summary>
        /// 商品报损任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getAuditedDamageOutStock(TaskArg arg)
        {
            // Approved damage out-stock bills for the day, narrowed by FDeptId when a department
            // is given.
            string sqlStr = string.Format("/*dialect*/ select FId, FBillNo, FApproveDate from T_SCMH_DamageOutStock where FStockOrgId = {0} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'", arg.FOrgId);
            if (arg.FDeptId != 0)
            {
                sqlStr = sqlStr + string.Format(" and FDeptId = {0}", arg.FDeptId);
            }
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(this.ctx, sqlStr, null, null, CommandType.Text, new SqlParam("@Date", KDDbType.String, arg.Date));
            JSONArray result = new JSONArray();
            for (var i = 0; i < queryResult.Count; i++)
            {
                JSONObject temporary = new JSONObject();
                temporary.Add("FId", queryResult[i]["FId"]);
                temporary.Add("FBillNo", queryResult[i]["FBillNo"]);
                temporary.Add("FApproveDate", queryResult[i]["FApproveDate"]);
                temporary.Add("formId", "DE_SCMH_DamageOutStock");
                result.Add(temporary);
            }
            return result;
        }
        #endregion

        
        /// <summary>
        /// Returns the current local date at midnight by formatting year, month and day into a
        /// string and parsing it back. Example: a clock reading of 14:30 gives the same day at
        /// 00:00, so comparisons against it ignore the time of day.
        /// </summary>
        private DateTime getToday()
        {
            DateTime now = DateTime.Now;
            now = Convert.ToDateTime(string.Format("{0}-{1}-{2}", now.Year, now.Month, now.Day));
            return now;
        }   
    }
}
