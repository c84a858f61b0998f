/*
 * List plugin for electronic-scale data. During filter preparation it reads SourceBillId,
 * TargetBillId and Id from the opener, narrows the list to them, and chooses which parameter key
 * the settings form edits. Toolbar buttons then start bill generation after several checks by
 * opening a modal progress form with the pending data, open the parameter settings, or open the
 * generation log list. The button handling relies on the fields set while the filter is prepared.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core;
using Kingdee.BOS.Resource;
using System.Collections.Generic;
using System;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    ///<summary>
    ///电子秤数据列表插件
    ///</summary>
    [Description("电子秤数据列表插件")]
    public class ElecScaleDataList : AbstractListPlugIn
    {
        #region Private Fields

        /// <summary>
        /// Filled from the opener during PrepareFilterParameter and left empty when not passed. The
        /// create-bill checks compare it with fixed form ids.
        /// </summary>
        private string sourceBillId = string.Empty;

        private string targetBillId = string.Empty;

        /// <summary>
        /// Parameter key passed to the settings form; it stays empty for source/target pairs other
        /// than the two handled.
        /// </summary>
        private string paraValue = string.Empty;

        #endregion

        #region Private Methods

        ///<summary>
        /// 列表界面创建前，设置过滤条件
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(Kingdee.BOS.Core.List.PlugIn.Args.FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            object objSourceBillId = this.View.OpenParameter.GetCustomParameter("SourceBillId");
            if (objSourceBillId != null)
            {
                sourceBillId = objSourceBillId.ToString();
            }
            object objTargetBillId = this.View.OpenParameter.GetCustomParameter("TargetBillId");
            if (objTargetBillId != null)
            {
                targetBillId = objTargetBillId.ToString();
            }
            // The source/target filter is added only when both are given, with single quotes
            // doubled, so O'x becomes O''x.
            if (objSourceBillId != null && objTargetBillId != null)
            {
                e.AppendQueryFilter(string.Format(" FSourceBillId = '{0}' and FCreatedBillID = '{1}' ", sourceBillId.Replace("'", "''"), targetBillId.Replace("'", "''")));
            }
            object objId = this.View.OpenParameter.GetCustomParameter("Id");
            if (objId != null)
            {
                // Id is appended unquoted as a numeric source-id condition.
                e.AppendQueryFilter(string.Format(" FSourceID = {0}", objId.ToString()));
            }

            // Production order to production report maps to one parameter key and purchase order
            // to inbound stock maps to another.
            if (sourceBillId == "PRD_MO" && targetBillId == "PRD_MORPT")
            {
                paraValue = "FMORptAduitToInSpectAndPrdIn";
            }
            else if (sourceBillId == "PUR_PurchaseOrder" && targetBillId == "STK_InStock")
            {
                paraValue = "FPurchaseOrderToInStock";
            }
        }

        /// <summary>
        /// 菜单点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBCREATEBILL":
                    // Each parameter check applies only to its own source/target pair, so other
                    // pairs skip both checks.
                    if (!ElecScaleDataServiceHelper.GetElecScaleParameter(Context, "FMORptAduitToInSpectAndPrdIn") && sourceBillId == "PRD_MO" && targetBillId == "PRD_MORPT")
                    {
                        this.View.ShowWarnningMessage("请设置电子秤数据生成单据参数->电子秤数据生成单据（加工订单下推加工汇报单）！");
                        return;
                    }
                    if (!ElecScaleDataServiceHelper.GetElecScaleParameter(Context, "FPurchaseOrderToInStock") && sourceBillId == "PUR_PurchaseOrder" && targetBillId == "STK_InStock")
                    {
                        this.View.ShowWarnningMessage("请设置电子秤数据生成单据参数->电子秤数据生成单据（采购订单下推采购入库单）！");
                        return;
                    }
                    // Refuses to start while a run for the same source/target pair is still
                    // executing.
                    if (ElecScaleDataServiceHelper.HasElecScaleDataExecuting(Context, sourceBillId, targetBillId))
                    {
                        this.View.ShowWarnningMessage("电子秤数据生成单据正在执行，请稍后再试！");
                        return;
                    }
                    // Fetches the pending data; null or an empty collection stops here, meaning it
                    // is unaudited or already executed.
                    DynamicObjectCollection elescalcollection = ElecScaleDataServiceHelper.GetEleScaleData(Context, sourceBillId, targetBillId);
                    if (elescalcollection == null || elescalcollection.Count == 0)
                    {
                        this.View.ShowWarnningMessage("没有要生成单据的电子秤数据，数据未审核或者已执行！");
                        return;
                    }
                    // Opens the modal progress form on a new page id. The collection goes in
                    // CustomComplexParams under "ElecScaleData", the key ElecScaleDataCreateBill
                    // reads in OnInitialize.
                    DynamicFormShowParameter param = new DynamicFormShowParameter();
                    param.ParentPageId = base.View.PageId;
                    param.OpenStyle.ShowType = ShowType.Modal;
                    param.PageId = SequentialGuid.NewGuid().ToString();
                    param.FormId = "JALMEREN_ProcessForm";
                    param.CustomComplexParams.Add("ElecScaleData", elescalcollection);
                    // When the progress form closes, the list is refreshed through its tbRefresh
                    // item so the updated statuses appear.
                    View.ShowForm(param, delegate (FormResult result)
                    {
                        ((IDynamicFormViewService)View).MainBarItemClick("tbRefresh");
                    });
                    break;
                case "BTPARAMETERSET":
                    // Opens the parameter settings modally and passes the key chosen in
                    // PrepareFilterParameter as "Parameter".
                    DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
                    showParameter.ParentPageId = base.View.PageId;
                    showParameter.OpenStyle.ShowType = ShowType.Modal;
                    showParameter.PageId = SequentialGuid.NewGuid().ToString();
                    showParameter.FormId = "JALMEREN_ElecScaleParameter";
                    showParameter.CustomParams.Add("Parameter", paraValue);
                    this.View.ShowForm(showParameter);
                    break;
                case "BTCREATELOG"://查看写数日志
                    // Opens the generation log list with the open style set by the shared SCM
                    // helper.
                    ListShowParameter paras = new ListShowParameter();
                    paras.FormId = "JALMEREN_ElecScaleDataCreateBillLog";
                    IxbeNo.Core.SCM.Common.SetFormOpenStyle(View, paras);
                    this.View.ShowForm(paras);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
