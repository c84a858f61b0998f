/*
 * Extends the stock count list with behaviour driven by a 'source' open parameter. The parameter
 * is read while filters are prepared and stored in a field. It then restricts the rows and, after
 * binding, decides which toolbar buttons show, so the filter step must run before AfterBindData
 * for the toggle to see it. Toolbar clicks either recompute book quantities for the selected
 * bills, routed to a service by each bill's source, or open the scheme template list for the
 * schemes behind the selected bills. Submits from scheme or "4" sources are intercepted: the
 * selected bills are checked, problems are shown in a modal, and the submit is reissued only when
 * allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 物料盘点作业表列表插件
    /// </summary>
    [Description("物料盘点作业表列表插件")]
    public class StockCountInputListExt : AbstractListPlugIn
    {
        /// <summary>
        /// 来源单
        /// </summary>
        private string source = string.Empty;

        /// <summary>
        /// 过滤参数设置
        /// </summary>
        /// <param name="e">过滤参数事件对象</param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);

            // Without this parameter the source field stays empty and no filter is added.
            var sourceObj = this.View.OpenParameter.GetCustomParameter("source");
            if (sourceObj != null)
            {
                // Single quotes are stripped and blanks trimmed before the value goes into the
                // filter text, and an empty result adds no filter.
                source = sourceObj.ToString().Trim().Replace("'", "");
                if (!string.IsNullOrWhiteSpace(source))
                {
                    e.AppendQueryFilter(string.Format(" FSOURCE = '{0}'", source));
                }
            }
        }

        /// <summary>
        /// 数据绑定后
        /// </summary>
        /// <param name="e">数据绑定事件对象</param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // With source "4", both query buttons are hidden and the template button is shown.
            // Every other source, including an empty one, hides only the template button.
            if (source.Equals("4"))
            {
                ListView.GetMainBarItem("TBQUERYCOUNTTABLE").Visible = false;
                ListView.GetMainBarItem("TBQUERYCOUNTSCHEME").Visible = false;
                ListView.GetMainBarItem("tbQuerySchemeTemplet").Visible = true;
            }
            else
            {
                ListView.GetMainBarItem("tbQuerySchemeTemplet").Visible = false;
            }
        }

        /// <summary>
        /// 插件单据栏位点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbUpDateListBackUpQty": //更新帐存数
                    this.UpBackUpQty();
                    break;
                case "tbQuerySchemeTemplet": //盘点方案模板
                    this.QuerySrcleBill("JALMEREN_StockCountSchemeTemplet", this.source);
                    break;
                default: break;
            }
            // The base handler runs after the custom actions, for every key.
            base.BarItemClick(e);
        }

        /// <summary>
        /// Submitting is cancelled once so the sheets can be checked, then resubmitted with this
        /// flag off so the check does not run again. The flag is set back to true after the
        /// resubmit, so later submits from this view are checked again.
        /// </summary>
        private bool isShowForm = true;

        /// <summary>
        /// 操作执行前事件
        /// </summary>
        /// <param name="e">操作事件对象</param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // The check is skipped while isShowForm is false, which is how the reissued submit
            // gets through.
            if (e.Operation.FormOperation.Operation.ToUpper() == "SUBMIT" && isShowForm)
            {
                // Bills from any other source submit without the check.
                if (source == CountSource.COUNTSCHEME || source == "4")
                {
                    // The current submit is always cancelled here. Any submit that does happen is
                    // a new one invoked below.
                    e.Cancel = true;

                    long[] billIds = this.ListView.SelectedRowsInfo.Select(p => Convert.ToInt64(p.PrimaryKeyValue)).ToArray();
                    DynamicObjectCollection dataObjects = GetData(this.Context, billIds);

                    List<Core.CheckItemResult> checkItemResults = new List<Core.CheckItemResult>();
                    foreach (DynamicObject dataObject in dataObjects)
                    {
                        // Each bill is checked separately and all results are merged into one
                        // list, so the modal shows the problems of every selected bill at once.
                        List<Core.CheckItemResult> checkItemResultList = ServiceHelper.StockCountServiceHelper.CheckData(this.Context, dataObject);
                        if (checkItemResultList != null && checkItemResultList.Count > 0)
                        {
                            checkItemResults.AddRange(checkItemResultList);
                        }
                    }

                    if (checkItemResults.Count > 0)
                    {
                        DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
                        showParameter.ParentPageId = this.View.PageId;
                        showParameter.OpenStyle.ShowType = ShowType.Modal;
                        showParameter.PageId = SequentialGuid.NewGuid().ToString();
                        showParameter.FormId = "JALMEREN_StockCountCheckMessage";
                        showParameter.CustomComplexParams.Add("checkItemResultList", checkItemResults);
                        // The callback runs after the modal closes. Only a ReturnData of true
                        // resubmits, and closing with null or false leaves the submit cancelled.
                        View.ShowForm(showParameter, formResult =>
                        {
                            bool isOperation = false;
                            if (formResult != null && formResult.ReturnData != null) {
                                isOperation = (bool)formResult.ReturnData;
                            }
                            if (isOperation)
                            {
                                // Clearing the flag around the call lets the new submit pass
                                // BeforeDoOperation. The flag is restored right after, so later
                                // submits are checked again.
                                isShowForm = false;
                                this.View.InvokeFormOperation(FormOperationEnum.Submit);
                                isShowForm = true;
                            }
                        });
                    }
                    else 
                    {
                        // When no problems are found, the submit is reissued straight away with
                        // the check turned off.
                        isShowForm = false;
                        this.View.InvokeFormOperation(FormOperationEnum.Submit);
                        isShowForm = true;
                    }
                }
            }
        }

        /// <summary>
        /// 更新帐存数
        /// </summary>
        private void UpBackUpQty()
        {
            // A missing or empty selection only warns and changes nothing.
            if (this.ListView.SelectedRowsInfo == null || this.ListView.SelectedRowsInfo.Count() == 0)
            {
                this.View.ShowWarnningMessage("没有选择任何数据，请先选择数据！");
                return;
            }

            Dictionary<string, bool> backUpDic = new Dictionary<string, bool>();
            long[] billIds = this.ListView.SelectedRowsInfo.Select(p => Convert.ToInt64(p.PrimaryKeyValue)).ToArray();
            DynamicObjectCollection dataObjects = GetData(this.Context, billIds);
            StringBuilder noticeMsg = new StringBuilder();
            foreach (DynamicObject dataObject in dataObjects)
            {
                // Bills with status C or Z are only reported. All other bills are updated, and
                // their result is recorded under the bill number.
                if(dataObject["DOCUMENTSTATUS"].ToString()=="C"){
                    noticeMsg.AppendLine(string.Format("物料盘点作业【{0}】已审核状态，不允许更新帐存数。", dataObject["BillNo"].ToString()));
                }else if(dataObject["DOCUMENTSTATUS"].ToString()=="Z"){
                    noticeMsg.AppendLine(string.Format("物料盘点作业【{0}】为暂存状态，不允许更新帐存数。", dataObject["BillNo"].ToString()));
                }else{
                    backUpDic.Add(dataObject["BillNo"].ToString(), UpdateBackUpQty(dataObject));
                }
            }
            if (backUpDic.Count > 0)
            {
                // Ordering by the bool puts false before true, so failures are listed ahead of
                // successes, after the status notices.
                foreach (var item in backUpDic.OrderBy(r => r.Value))
                {
                    if (item.Value)
                    {
                        noticeMsg.AppendLine(string.Format("物料盘点作业【{0}】账存数更新成功。", item.Key));
                    }
                    else
                    {
                        noticeMsg.AppendLine(string.Format("物料盘点作业【{0}】账存数更新失败。", item.Key));
                    }
                }
            }

            // Every outcome, including success, is shown as one message through the warning
            // dialog.
            this.View.ShowWarnningMessage(noticeMsg.ToString());
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="Context">上下文对象</param>
        /// <param name="pkArray">单据ID集合</param>
        /// <returns></returns>
        private DynamicObjectCollection GetData(Context Context, long[] pkArray)
        {
            // The ids are passed as one table-valued parameter and joined through fn_StrSplit, so
            // any number of selected bills fits into one query.
            string sql = "SELECT S.FID Id,FBILLNO BillNo,FSOURCE Source,FSCHEMEID SchemeId,FBackUpDate BackUpDate,FSTOCKORGID StockOrgId_Id,FDOCUMENTSTATUS AS DOCUMENTSTATUS FROM T_STK_STKCOUNTINPUT S INNER JOIN　TABLE(fn_StrSplit(@FID,',',1)) f on f.FID=S.FID ";
            SqlParam param = new SqlParam("@FID", KDDbType.udt_inttable, pkArray);

            return DBServiceHelper.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text, new SqlParam[] { param });
        }

        /// <summary>
        /// 更新账存数
        /// </summary>
        /// <param name="dy">单据动态</param>
        /// <returns></returns>
        private bool UpdateBackUpQty(DynamicObject dy)
        {
            bool result = false;
            // A source that matches none of the three branches leaves result false, so the bill is
            // reported as failed.
            string sourceBill = dy["Source"].ToString();
            if (sourceBill == CountSource.CYCLECOUNTPLAN)
            {
                result = IxbeNo.SCM.ServiceHelper.StockServiceHelper.GetBackUpQty(this.View.Context, Convert.ToInt64(dy["Id"]), Convert.ToInt64(dy["StockOrgId_Id"]));
            }
            else if (sourceBill == CountSource.COUNTSCHEME)
            {
                result = IxbeNo.SCM.ServiceHelper.StockServiceHelper.GetDateBackInputUpQty(this.View.Context, Convert.ToInt64(dy["Id"]), Convert.ToInt64(dy["StockOrgId_Id"]));
            }
            else if (sourceBill == "4")
            {
                result = IxbeNo.DE.SCM.ServiceHelper.StockCountServiceHelper.GetInputUpQty(this.View.Context, Convert.ToInt64(dy["Id"]), Convert.ToInt64(dy["StockOrgId_Id"]));
            }
            return result;
        }

        /// <summary>
        /// 查询来源单
        /// </summary>
        /// <param name="formID">单据标识</param>
        /// <param name="source">来源单</param>
        private void QuerySrcleBill(string formID, string source)
        {
            //校验单据权限
            PermissionAuthResult permission = Kingdee.BOS.ServiceHelper.PermissionServiceHelper.FuncPermissionAuth(this.View.Context, new Kingdee.BOS.Core.Permission.BusinessObject() { Id = formID }, "6e44119a58cb4a8e86f6c385e14a17ad");
            // Without this permission nothing is queried or opened.
            if (!permission.Passed)
            {
                this.View.ShowErrMessage("对不起您没有对应单据的查看权限！");
                return;
            }

            // An empty selection gives an empty array and ends the method here.
            long[] fids = this.GetFIDsFun();
            if (fids.Length < 1)
            {
                return;
            }
            //查询物料盘点作业单
            var selectFieldInfo = new List<SelectorItemInfo>();
            selectFieldInfo.Add(new SelectorItemInfo("FSchemeId"));
            selectFieldInfo.Add(new SelectorItemInfo("FStockOrgId"));
            var builder = new QueryBuilderParemeter()
            {
                FormId = "STK_StockCountInput",
                FilterClauseWihtKey = string.Format(" FSource ='{0}' AND FID IN ({1})  ", (source ?? string.Empty).Replace("'", ""), string.Join(",", fids)),
                SelectItems = selectFieldInfo
            };

            DynamicObjectCollection dimDimReportViewInfosArray = Kingdee.BOS.ServiceHelper.QueryServiceHelper.GetDynamicObjectCollection(this.Context, builder, null);
            // If no bill matches, no list is opened.
            if (dimDimReportViewInfosArray.Count == 0) { return; }
            long[] o_id = new long[dimDimReportViewInfosArray.Count];
            List<long> aa = new List<long>();
            // Collects each row's scheme id in row order and builds the list of distinct stock
            // orgs. Repeated scheme ids stay in the array, and the IN filter simply matches them
            // once.
            for (int i = 0; i < dimDimReportViewInfosArray.Count; i++)
            {
                long org = Convert.ToInt64(dimDimReportViewInfosArray[i]["FStockOrgId"]);
                if (!aa.Contains(org)) aa.Add(org);
                o_id[i] = Convert.ToInt64(dimDimReportViewInfosArray[i]["FSchemeId"]);
            }
            ListShowParameter listParam = new ListShowParameter();
            listParam.FormId = formID;
            listParam.MutilListUseOrgId = string.Join<long>(",", aa);
            // A single org also becomes the list's use org. With several orgs, only the
            // comma-joined list is set.
            if (aa.Count == 1)
            {
                listParam.UseOrgId = aa[0];
            }
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(View, listParam);
            // The opened template list is limited to the scheme ids gathered above.
            listParam.ListFilterParameter.Filter = string.Format(" FID IN ({0}) ", string.Join(",", o_id));
            this.View.ShowForm(listParam);
        }

        /// <summary>
        /// 获取FID列表
        /// </summary>
        /// <returns></returns>
        private long[] GetFIDsFun()
        {
            ListSelectedRowCollection rds = this.ListView.SelectedRowsInfo;
            // Converts the selected rows' primary keys to long values in selection order.
            List<Object> fids = rds.Select(p => p.PrimaryKeyValue).ToList<Object>();
            long[] arr = new long[fids.Count];
            for (int i = 0; i < fids.Count; i++)
            {
                arr[i] = Convert.ToInt64(fids[i]);
            }
            return arr;
        }
    }
}
