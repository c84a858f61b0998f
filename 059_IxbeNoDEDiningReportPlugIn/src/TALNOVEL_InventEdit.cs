/*
 * Adds two toolbar actions to a report: one opens the SP_PickMtrl list in a floating window, the
 * other turns POS sales bills into pick documents in bulk. The bulk action checks a function
 * permission, builds an org filter from the report's FStockOrgId title and loads matching
 * DE_POSSalesBill bills. It rejects the whole run if any bill has no material row that passes the
 * quantity check. Otherwise it marks the bills as pushed through the status service and drops
 * refused bills from a raw SQL row set. It then pushes the rest via POSCovertCommon.AutoPush and
 * merges every message into one numbered result list.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    /// 部门即时库存报表
    /// </summary>
    [Description("部门即时库存报表插件")]
    [DisplayName("部门即时库存报表")]
    public class TALNOVEL_InventEdit : AbstractSysReportPlugIn
    {
        /// <summary>
        /// 子页面最初的过滤条件
        /// </summary>
        protected Dictionary<string, string> dictOrigFilterString = new Dictionary<string, string>();

        /// <summary>
        /// 菜单模式打开子业务表单
        /// </summary>
        protected Dictionary<String, String> dictPageIds = new Dictionary<String, String>();

        /// <summary>
        /// 菜单点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Only the two keys below are handled; other toolbar keys fall through the switch and
            // are not passed to the base handler.
            switch (e.BarItemKey)
            {
                case "tbOpenSimple":
                    base.BarItemClick(e);
                    ListShowParameter showParameter = new ListShowParameter();
                    showParameter.FormId = "SP_PickMtrl";
                    showParameter.OpenStyle.ShowType = ShowType.Floating;
                    showParameter.IsShowQuickFilter = false;
                    showParameter.IsIsolationOrg = true;
                    showParameter.ListType = 1;
                    showParameter.ListFilterParameter.Filter = "";
                    showParameter.Width = 900;
                    showParameter.Height = 600;
                    //生成新的pageId
                    dictPageIds[showParameter.FormId] = Guid.NewGuid().ToString();
                    // A fresh page id is stored under the form id on every open, so reopening
                    // replaces the previous entry in dictPageIds instead of adding a second one.
                    showParameter.PageId = dictPageIds[showParameter.FormId];
                    //主要是想显示业务菜单
                    showParameter.CustomParams.Add("ShowMenu", "1");
                    //隐藏列表菜单
                    showParameter.CustomParams.Add("HiddenMnus", "");
                    //隐藏某些字段
                    showParameter.CustomParams.Add("HiddenCols", "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS");
                    showParameter.CustomParams.Add("IsCustomeMDIApp", "1");
                    // The callback runs when the list window returns; only MDI return data carries
                    // a PageId, and that page's entry is removed from dictOrigFilterString.
                    this.View.ShowForm(showParameter, (result) =>
                    {
                        if (result.ReturnData is MDIFormReturnData)
                        {
                            dictOrigFilterString.Remove((result.ReturnData as MDIFormReturnData).PageId);
                        }
                    });
                    break;

                case "tbAuditSimple":
                    // Without the permission only a notice is shown, and nothing is loaded or
                    // changed.
                    if (IsCanAudit("SP_PickMtrl", "47afe3d45bc84016b416a1206e121d45"))
                    {
                        List<ReportTitle> reportTitles = SysReportView.Model.ReportTitles.ToList();

                        string stockOrgFilter = "";

                        // With no FStockOrgId title, stockOrgFilter stays empty and bills of every
                        // org are loaded; if several titles had that key, the last one would win.
                        foreach (var m in reportTitles)
                        {
                            if (m.TitleKey == "FStockOrgId")
                            {
                                stockOrgFilter = BuildStockOrgFilter(m.TitleValue);
                            }
                        }

                        // 先获取符合条件的单据
                        List<KeyValuePair<object, object>> pkEntitys = new List<KeyValuePair<object, object>> { };
                        // opResultCollection holds the final rows shown to the user, while results
                        // and validationInfo below gather the raw messages.
                        OperateResultCollection opResultCollection = new OperateResultCollection();

                        IMetaDataService _metaService = ServiceFactory.GetMetaDataService(Context);
                        // The form metadata is loaded only for its BusinessInfo, which the status
                        // service needs further down.
                        FormMetadata meite = _metaService.Load(Context, "DE_POSSalesBill", true) as FormMetadata;
                        var selectorItems = new List<SelectorItemInfo>
                    {
                        new SelectorItemInfo("FBILLNO"),
                        new SelectorItemInfo("FMATERIALQTY"),
                        new SelectorItemInfo("FRELATEDQTY")
                    };
                        OQLFilter oqlFilter = new OQLFilter();
                        OQLFilterHeadEntityItem headItem = new OQLFilterHeadEntityItem();
                        // POS bills keep the org in FORGID, so the column name from
                        // BuildStockOrgFilter is rewritten; e.g. "AND FSTOCKORGID IN (100)"
                        // becomes "AND FORGID IN (100)". Only bills in status B or D are selected.
                        headItem.FilterString = string.Format(" FDOCUMENTSTATUS IN('B','D')  {0} ", stockOrgFilter.Replace("FSTOCKORGID", "FORGID"));
                        oqlFilter.Add(headItem);

                        var objs = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(this.View.Context, "DE_POSSalesBill", selectorItems, oqlFilter);

                        // With no matching bill a notice is shown and the handler returns before
                        // any status change.
                        if (objs.Count() == 0)
                        {
                            View.ShowMessage("过滤条件下没有未审核的POS销售单！", MessageBoxType.Notice);
                            return;
                        }

                        // 物料明细的源物料数量是否均大于源物料已领料数量
                        bool isHigherThanRelatedQty = true;

                        OperateResultCollection results = new OperateResultCollection();
                        List<ValidationErrorInfo> validationInfo = new List<ValidationErrorInfo>();
                        foreach (DynamicObject dy in objs)
                        {
                            DynamicObjectCollection materialCollection = dy["MaterialEntity"] as DynamicObjectCollection;
                            int i = 1;
                            bool hasNotGreater = false;
                            // A bill passes once a material row has FMATERIALQTY above FRELATEDQTY
                            // or equal to zero. Rows (5, 3) pass at the first row, while rows (2,
                            // 2) and (1, 4) never set the flag; a bill with no material rows also
                            // fails.
                            foreach (DynamicObject mater in materialCollection)
                            {
                                if (Convert.ToDecimal(mater["FMATERIALQTY"]) > Convert.ToDecimal(mater["FRELATEDQTY"]) || Convert.ToDecimal(mater["FMATERIALQTY"]) == 0)
                                {
                                    hasNotGreater = true;
                                    break;
                                }
                                    
                                else
                                    i++;
                            }

                            // 不满足条件的记录剔除
                            if (!hasNotGreater)
                            {
                                // A failing bill adds an unsuccessful result with an empty PKValue
                                // and clears isHigherThanRelatedQty, which stops the whole run;
                                // the loop goes on so every failing bill is reported.
                                OperateResult result = new OperateResult();

                                result.Message = $"单据{dy["BillNO"].ToString()}物料明细分录所有行数量均不小于已领料数量";
                                result.Name = "数据检查";
                                result.SuccessStatus = false;
                                result.PKValue = "";
                                results.Add(result);

                                isHigherThanRelatedQty = false;
                            }
                        }

                        // 满足条件才可进行
                        if (isHigherThanRelatedQty)
                        {
                            // 先将其设置为已下推状态，防止下推后插入
                            string sql = string.Format("SELECT FID,FBILLNO FROM T_TALNOVEL_POSSalesBill WHERE FDOCUMENTSTATUS IN('B','D')  {0} ", stockOrgFilter.Replace("FSTOCKORGID", "FORGID"));
                            // The raw SQL uses the same status and org filter as the Load call,
                            // giving the FID and FBILLNO rows that AutoPush later receives; rows
                            // are removed below as the status service rejects bills.
                            DynamicObjectCollection posSaleBills = DBUtils.ExecuteDynamicObject(
                                Context,
                                sql,
                                null,
                                null,
                                CommandType.Text);

                            foreach (DynamicObject item in objs)
                            {
                                // Each loaded bill's Id is paired with an empty value for the
                                // status service.
                                pkEntitys.Add(new KeyValuePair<object, object>((item["Id"]), ""));
                            }
                            List<object> args = new List<object>();
                            IOperationResult res = null;
                            var srv = Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.ISetStatusService>(); // 获取运行时服务对象
                            args.Add("1");
                            args.Add("");
                            // SetBillStatus runs under the Push operation with the arguments "1"
                            // and ""; its validation errors and results decide which SQL rows are
                            // kept.
                            res = srv.SetBillStatus(Context, meite.BusinessInfo, pkEntitys, args, FormOperationEnum.Push.ToString(), null);
                            foreach (Kingdee.BOS.Core.Validation.ValidationErrorInfo item in res.ValidationErrors)
                            {
                                validationInfo.Add(item);
                                DynamicObjectCollection target = posSaleBills;
                                // Validation errors are matched to rows by comparing the FID text
                                // with the error's Id.
                                var removeCommodityList = target.Where(dy => dy["FID"].ToString() == item.Id).ToList();
                                foreach (DynamicObject itemNoCommodity in removeCommodityList)
                                {
                                    target.Remove(itemNoCommodity);
                                }
                            }
                            foreach (OperateResult item in res.OperateResult)
                            {
                                results.Add(item);
                                // Only unsuccessful results remove rows, matched by the string
                                // form of PKValue against FID; successful ones are just kept for
                                // display.
                                if (!item.SuccessStatus)
                                {
                                    DynamicObjectCollection target = posSaleBills;
                                    var removeCommodityList = target.Where(dy => Convert.ToString(dy["FID"]) == Convert.ToString(item.PKValue)).ToList();
                                    foreach (DynamicObject itemNoCommodity in removeCommodityList)
                                    {
                                        target.Remove(itemNoCommodity);
                                    }
                                }
                            }

                            // Pushing happens only when at least one bill survived the status
                            // step; otherwise the next branch lists just the status messages.
                            if (posSaleBills.Count() > 0)
                            {
                                // 生成领料单
                                Dictionary<string, object> dictPicks = CreatePickMtrlFromPOSBill(posSaleBills);

                                // An empty dictionary from AutoPush leaves opResultCollection
                                // empty, so no result window is shown.
                                if (dictPicks.Count() > 0)
                                {
                                    // RowIndex runs through four groups in fixed order: status
                                    // validation errors, check and status results, push results,
                                    // then push validation errors. With two errors and three
                                    // results, rows are 0-1 and 2-4, and push results start at 5.
                                    int line = 0;
                                    foreach (ValidationErrorInfo item in validationInfo)
                                    {
                                        OperateResult result = new OperateResult();

                                        result.Name = item.Title;
                                        result.Message = item.Message + "建议您手动操作";
                                        result.SuccessStatus = false;
                                        result.RowIndex = line;
                                        opResultCollection.Add(result);
                                        line++;
                                    }
                                    foreach (var r in results)
                                    {
                                        OperateResult result = new OperateResult();

                                        result.Name = r.Name;
                                        result.Message = r.Message;
                                        result.SuccessStatus = r.SuccessStatus;
                                        result.RowIndex = line;
                                        opResultCollection.Add(result);
                                        line++;
                                    }
                                    // The dictionary must hold an OperateResultCollection under
                                    // "OperateResult" and a List<ValidationErrorInfo> under
                                    // "ValidationInfo"; a missing key throws KeyNotFoundException.
                                    foreach (OperateResult result in (dictPicks["OperateResult"] as OperateResultCollection))
                                    {
                                        OperateResult customResult = new OperateResult();

                                        customResult.Name = result.Name;
                                        customResult.Message = result.Message;
                                        customResult.SuccessStatus = result.SuccessStatus;
                                        customResult.RowIndex = line;
                                        opResultCollection.Add(customResult);

                                        line++;
                                    }
                                    foreach (ValidationErrorInfo msg in (dictPicks["ValidationInfo"] as List<ValidationErrorInfo>))
                                    {
                                        OperateResult result = new OperateResult();

                                        result.Name = msg.Title;
                                        result.Message = msg.Message + "建议您手动操作";
                                        result.SuccessStatus = false;
                                        result.RowIndex = line;
                                        opResultCollection.Add(result);
                                        line++;
                                    }
                                }

                            }
                            else if (results.Count() > 0 || validationInfo.Count() > 0)
                            {
                                // Reached when the status step dropped every bill: only the status
                                // errors and results are listed, and nothing is pushed.
                                int line = 0;
                                foreach (ValidationErrorInfo item in validationInfo)
                                {
                                    OperateResult result = new OperateResult();

                                    result.Name = item.Title;
                                    result.Message = item.Message + "建议您手动操作";
                                    result.SuccessStatus = false;
                                    result.RowIndex = line;
                                    opResultCollection.Add(result);
                                    line++;
                                }
                                foreach (var r in results)
                                {
                                    OperateResult result = new OperateResult();

                                    result.Name = r.Name;
                                    result.Message = r.Message;
                                    result.SuccessStatus = r.SuccessStatus;
                                    result.RowIndex = line;
                                    opResultCollection.Add(result);
                                    line++;
                                }
                            }
                        }
                        else
                        {
                            // Reached when the quantity check failed: nothing was marked or
                            // pushed, and results holds only the per-bill check failures.
                            int line = 0;

                            foreach (var r in results)
                            {
                                OperateResult result = new OperateResult();

                                result.Name = r.Name;
                                result.Message = r.Message;
                                result.SuccessStatus = r.SuccessStatus;
                                result.RowIndex = line;
                                opResultCollection.Add(result);
                                line++;
                            }
                        }

                        if (opResultCollection.Count() > 0)
                        {
                            // All gathered messages are shown together in the BOS_BatchTips result
                            // form.
                            this.View.ShowOperateResult(opResultCollection, "BOS_BatchTips");
                        }
                    }
                    else
                    {
                        this.View.ShowMessage("没有简单加工领料单审核权限！", MessageBoxType.Notice);
                    }

                    break;
            }
        }

        /// <summary>
        /// 库存组织过滤条件，只接受数字组织内码
        /// </summary>
        /// <param name="titleValue">组织内码，逗号分隔</param>
        /// <returns></returns>
        private static string BuildStockOrgFilter(string titleValue)
        {
            List<string> orgIds = new List<string>();
            // A null title is treated as empty; each comma-separated part is trimmed of spaces and
            // single quotes and kept only if it parses as a long.
            foreach (string part in (titleValue ?? string.Empty).Split(','))
            {
                long orgId;
                if (long.TryParse(part.Trim().Trim('\''), out orgId))
                {
                    orgIds.Add(orgId.ToString());
                }
            }
            // Parsed numbers are written back in canonical form; e.g. "'100', ' 200',x" gives "AND
            // FSTOCKORGID IN (100,200)". Input with no number gives "AND FSTOCKORGID IN (-1)", so
            // the IN list is never empty.
            return string.Format("AND FSTOCKORGID IN ({0})", orgIds.Count > 0 ? string.Join(",", orgIds) : "-1");
        }

        /// <summary>
        /// 生成领料单
        /// </summary>
        /// <param name="posSaleBillColl">销售单</param>
        /// <returns></returns>
        private Dictionary<string,object> CreatePickMtrlFromPOSBill(DynamicObjectCollection posSaleBillColl)
        {
            // Pushes the given rows from DE_POSSalesBill to SP_PickMtrl with the DEFAULT
            // conversion rule and a localized operation label; the caller reads the OperateResult
            // and ValidationInfo entries of the returned dictionary.
            Dictionary<string, object> dictPicks = POSCovertCommon.AutoPush(Context, posSaleBillColl, "DE_POSSalesBill", "SP_PickMtrl", ResManager.LoadKDString("下推【要货申请单】", "016009000000888", Kingdee.BOS.Resource.SubSystemType.INVT), "DEFAULT", FormOperationEnum.Push);

            return dictPicks;
        }

        /// <summary>
        /// 是否有权限
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="fItemId"></param>
        /// <returns></returns>
        protected bool IsCanAudit(string fromId, string fItemId)
        {
            IPermissionService _service = ServiceFactory.GetPermissionService(this.Context);

            // Checks the function permission item against a business object whose Id is the form
            // id; the service is closed once the auth result is returned, and its Passed flag is
            // the answer.
            Kingdee.BOS.Core.Permission.PermissionAuthResult result = _service.FuncPermissionAuth(this.Context, new Kingdee.BOS.Core.Permission.BusinessObject() { Id = fromId }, fItemId);

            Kingdee.BOS.Contracts.ServiceFactory.CloseService(_service);
            return result.Passed;
        }
    }
}
