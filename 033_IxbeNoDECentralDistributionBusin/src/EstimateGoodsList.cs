/*
 * List plugin for the estimated-goods bill that asks the user to choose a push method before audit
 * or split audit. BarItemClick queries the selected bills whose FAutoPushWay is 0 and that have
 * entry materials with FISDELIVERY equal to FISOWNPURCHASE, then hands the rows to SelectPushWay.
 * SelectPushWay reads four system parameters for each requiring organization. If any organization
 * has one of them set, it opens a modal dialog and cancels the click. The dialog callback saves
 * the chosen method and clicks the stored toolbar key again. The reject button resets FAutoPushWay
 * to 0 so the next audit asks again.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 描述：预估商品单据列表插件
    /// 调整：修改单据审核时，校验组织参数，走弹窗选择（“需求库存组织”存在指定配送中、指定自购采购的数据）
    /// </summary>
    public class EstimateGoodsList : AbstractListPlugIn
    {
        /// <summary>
        /// Holds the toolbar key that opened the dialog, so the callback can click the same button
        /// again after saving.
        /// </summary>
        private string _pushWayBarItemKey = "tbAudit";
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbSplitApprove":  //拆单审核
                case "tbAudit":
                    {
                        var selectList = this.ListView.SelectedRowsInfo;
                        if (selectList.Count == 0)
                        {
                            e.Cancel = true;
                            break;
                        }
                        string[] billIds = selectList.GetPrimaryKeyValues();
                        // The query returns one distinct row per bill and requiring organization.
                        // Bills that already have a non-zero FAutoPushWay drop out here, so the
                        // second click made by the callback does not open the dialog again for
                        // them.
                        var haveTwoWayDyCol = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, $@"select distinct TDE.fid,TDE.FREQUIREORGID
                    FROM T_DE_EstimateGoods TDE 
                 INNER JOIN T_DE_EstimateGoodsEntry TDEE ON TDE.FID = TDEE.FID 
                 INNER JOIN T_DEBD_MaterialDining TDMD ON TDMD.FMATERIALID = TDEE.FMATERIALID 
                 WHERE TDE.fid IN ({string.Join(",", billIds.Select(id => Convert.ToInt64(id)))}) AND TDMD.FISDELIVERY = TDMD.FISOWNPURCHASE and TDE.FAutoPushWay = 0");
                        _pushWayBarItemKey = e.BarItemKey;
                        // The click is cancelled only when SelectPushWay opens the dialog;
                        // otherwise the audit goes on normally.
                        e.Cancel = SelectPushWay(haveTwoWayDyCol);
                    }
                    break;
                case "tbReject":
                    {
                        var selectList = this.ListView.SelectedRowsInfo;
                        if (selectList.Count == 0)
                        {
                            e.Cancel = true;
                            break;
                        }
                        string[] billIds = selectList.GetPrimaryKeyValues();
                        // Setting FAutoPushWay back to 0 puts the rejected bills back into the
                        // audit query, so the push method is asked for again on the next audit.
                        var updateSql = $@"Update T_DE_EstimateGoods SET FAutoPushWay = 0  WHERE fid IN ({string.Join(",", billIds.Select(id => Convert.ToInt64(id)))})";
                        Kingdee.BOS.App.Data.DBUtils.Execute(Context, updateSql);
                    }
                    break;
            }
            // The base handler runs for every key, including cancelled clicks and keys not handled
            // by the switch.
            base.BarItemClick(e);
        }
        /// <summary>
        /// 描述：加载弹出框选择推送方式 (需求库存组织启用参数“运行流程为‘指定酒楼或其他配送中心配送’且‘关联采购组织使用流程为自购’时弹窗
        /// </summary>
        /// <param name="haveTwoWayDyCol"></param>
        private bool SelectPushWay(DynamicObjectCollection haveTwoWayDyCol)
        {
            bool isCancel = false;
            // No matching bills means there is nothing to choose, so the click is not cancelled.
            if (haveTwoWayDyCol.Count() == 0)
            {
                return isCancel;
            }

            #region 1.获取要走弹窗选择推送方式的组织 以及对应认领单单据id

            List<long> needAutoPushOrgId = new List<long>();
            // The organizations are deduplicated, so each one's parameters are read only once even
            // when it owns several selected bills.
            List<long> haveTwoWayOrgList = haveTwoWayDyCol.Select(s => Convert.ToInt64(s["FREQUIREORGID"])).Distinct().ToList();
            var commonService = ServiceFactory.GetLocalService<ICommonService>();
            foreach (var orgId in haveTwoWayOrgList)
            {
                //FChkAutoYHSQ 自动产生手工询价单 
                //FAutoCreatePurOrder 自动产生采购订单                     
                //FAutoCreatePurApply 自动生成采购申请单
                var autoYHSQ = commonService.GetSystemProfile(Context, orgId, "DE_CD_SystemParameter", "FChkAutoYHSQ", false).ToString();
                var autoPoSql = commonService.GetSystemProfile(Context, orgId, "DE_CD_SystemParameter", "FAutoCreatePurOrder", false).ToString();
                var autoPqSql = commonService.GetSystemProfile(Context, orgId, "DE_CD_SystemParameter", "FAutoCreatePurApply", false).ToString();
                //FAutoCreateWGZB : 自动创建委外备料单
                var autoWgzb = commonService.GetSystemProfile(Context, orgId, "DE_CD_SystemParameter", "FAutoCreateWGZB", false).ToString();
                // The parameter values are compared as strings without regard to case, so "True"
                // and "true" both count.
                if (StringUtils.EqualsIgnoreCase(autoYHSQ, "true")
                    || StringUtils.EqualsIgnoreCase(autoPoSql, "true")
                    || StringUtils.EqualsIgnoreCase(autoPqSql, "true")
                    || StringUtils.EqualsIgnoreCase(autoWgzb, "true"))
                {
                    needAutoPushOrgId.Add(orgId);
                }
            }
            if (needAutoPushOrgId.Count == 0)
            {
                return isCancel;
            }
            #endregion
            DynamicFormShowParameter showParamter = new DynamicFormShowParameter();
            showParamter.FormId = "DE_CD_ChooseWayPush";
            showParamter.OpenStyle.ShowType = ShowType.Modal;
            showParamter.SyncCallBackAction = true;
            // The lambda sees the list of qualifying organizations and the query rows through its
            // closure.
            this.ListView.ShowForm(showParamter, delegate (FormResult result)
           {
               // If the dialog closes without return data, nothing is saved and the audit is not
               // started again. The original click stays cancelled.
               if (result.ReturnData != null)
               {
                   string returnSelData = result.ReturnData.ToString();
                   // Only bills whose requiring organization needs the choice are loaded. A row
                   // with no organization value reads as 0 and does not match.
                   List<string> billIds = haveTwoWayDyCol.Where(p => needAutoPushOrgId.Contains(p.GetDynamicValue<long>("FREQUIREORGID", 0))).Select(s => s["fid"].ToString()).ToList();
                   var formMetadata = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.GetFormMetaData(Context, "DE_CD_EstimateGoods");
                   var datas = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(Context, billIds.ToArray(), formMetadata.BusinessInfo.GetDynamicObjectType());
                   foreach (var data in datas)
                   {
                       var esttimateEntrys = data["DE_EstimateGoodsEntry"] as DynamicObjectCollection;
                       foreach (var esttimateEntry in esttimateEntrys)
                       {
                           //指定配送 指定自购的物料
                           if (Convert.ToBoolean(esttimateEntry["FIsDelivery"]) == Convert.ToBoolean(esttimateEntry["FIsOwnPurchase"]))
                           {
                               esttimateEntry["FChooseWayToPush"] = returnSelData;
                           }
                       }
                       data["FAutoPushWay"] = returnSelData;
                   }
                   BusinessDataServiceHelper.Save(Context, datas);
                   // The stored key is clicked again after saving, so BarItemClick runs a second
                   // time with the updated FAutoPushWay.
                   this.ListView.GetMenu("ToolBar").ItemClick(_pushWayBarItemKey);
               }
           });
            // It returns true once the dialog is shown, whatever the user later picks, because the
            // audit is restarted from the callback.
            isCancel = true;
            return isCancel;
        }
    }
}
