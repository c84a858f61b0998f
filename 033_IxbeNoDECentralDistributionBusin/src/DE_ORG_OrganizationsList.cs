/*
 * Publishes the organizations selected in a list to external platforms from two toolbar buttons.
 * Each button parses the selected rows' primary keys as integers, loads CRM and platform access
 * parameters, gets a portal token and passes the id array to a service helper call. A successful
 * publish to the POS online platform then writes status 1 into FHasSendPlatform for those
 * organizations; the takeout publish records no status. A separate recursive walker turns a flat
 * organization collection into shop entries tagged with their area and brand names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 组织机构列表插件
    /// </summary>
    [Description("组织机构列表插件")]
    public class DE_ORG_OrganizationsList : AbstractListPlugIn
    {
        private List<object> areaList;
        private List<object> brandList;
        /// <summary>
        /// Receives the anonymous shop entries that AddOrgList builds while RecursionOrgList walks
        /// the tree.
        /// </summary>
        private List<object> orgList;

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Runs after the base handler; any other button key falls through and does nothing
            // here.
            switch (e.BarItemKey)
            {
                //发布经营主体 到 dp商户平台
                case "tbSendCustomerPlatform":
                    SyncToPosOnline();
                    break;
                case "tbSendTakeOut":
                    SyncToTakeOut();
                    break;
            }
        }

        /// <summary>
        /// 递归获取列表的第一列
        /// </summary>
        private void RecursionOrgList(long parentID, DynamicObjectCollection orgCollection, string areaName = "", string brandName = "")
        {
            // Scans the whole flat collection on every call and treats rows whose FPARENTORGID
            // equals parentID as children, so each level costs one pass over all rows.
            foreach (DynamicObject dy in orgCollection)
            {
                if (parentID == Convert.ToInt64(dy["FPARENTORGID"]))
                {
                    // Type 1 rows are leaves and become shop entries; types 2 and 3 set the area
                    // or brand name and recurse into the row's FORGID. Rows of any other type are
                    // skipped together with their subtree.
                    if (dy["FCATERINGORGTYPE"].ToString() == "1")
                    {
                        AddOrgList(dy["FNUMBER"].ToString(), dy["FNAME"].ToString(), areaName, brandName);
                    }
                    else if (dy["FCATERINGORGTYPE"].ToString() == "2")
                    {
                        areaName = dy["FNAME"].ToString();
                        RecursionOrgList(Convert.ToInt64(dy["FORGID"]), orgCollection, areaName, brandName);
                    }
                    else if (dy["FCATERINGORGTYPE"].ToString() == "3")
                    {
                        brandName = dy["FNAME"].ToString();
                        RecursionOrgList(Convert.ToInt64(dy["FORGID"]), orgCollection, areaName, brandName);
                    }
                }
            }
        }

        private void AddOrgList(string shopNumber, string shopName, string area, string brand)
        {
            // Each entry pairs a shop's number and name with the area and brand names in effect
            // when it was reached.
            orgList.Add(new { ShopNumber = shopNumber, ShopName = shopName, Area = area, Brand = brand });
        }


        /// <summary>
        /// 同步数据到POS云平台（POS自营外卖或云建站）
        /// </summary>
        private void SyncToPosOnline()
        {
            int[] orgidArr = null;
            int len = 0;
            string errmsg = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Primary keys are parsed with int.Parse. When nothing is selected, len stays 0
                // and the warning below ends the method before any parameter or network call.
                orgidArr = (from r in this.ListView.SelectedRowsInfo select int.Parse(r.PrimaryKeyValue)).ToArray();
                len = orgidArr.Count();
            }
            if (len == 0)
            {
                errmsg = "请选择需发布到商户平台的组织机构！";
                this.View.ShowWarnningMessage(errmsg, "", 0, null);
                return;
            }
            try
            {
                //获取服务参数
                CRMAccessParamInfo crmAccess = CommonServiceHelper.GetCRMAccessParameter(this.Context);
                PlatformAccessParamInfo platformAccess = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                // Requires the cloud URL, user and password to be non-blank before a token is
                // requested.
                if (string.IsNullOrWhiteSpace(platformAccess.CloudUrl) || string.IsNullOrWhiteSpace(platformAccess.CloudUser)
                 || string.IsNullOrWhiteSpace(platformAccess.CloudUserPassWord))
                {
                    this.View.ShowErrMessage("请配置参数【云程食神开发者参数设置】【Cloud参数配置】", "");
                    return;
                }
                //调用接口获取token 
                string errInfo = string.Empty;
                // errInfo is filled through ref by the helper. A blank token stops the publish and
                // shows that text as the error.
                string posToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformAccess, ref errInfo);
                if (string.IsNullOrWhiteSpace(posToken))
                {
                    this.View.ShowErrMessage(errInfo, "");
                    return;
                }
                //传入组织ID，发布组织机构信息到POS云平台（自营外卖或云建站）
                if (YunDianTongPosOnlineServiceHelper.PostShopToPosOnLine(this.Context, orgidArr, posToken, platformAccess, crmAccess, ref errInfo))
                {
                    //更新发布状态
                    UpdateSyncPlatformStatus(orgidArr.ToList(), 1);
                    // Reached only when PostShopToPosOnLine returns true. The status update runs
                    // before the message, and any text the helper left in errInfo is appended to
                    // it.
                    this.View.ShowMessage("发布成功！" + errInfo);
                }
                else
                {
                    this.View.ShowErrMessage("发布失败！" + errInfo, "");
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from loading parameters, getting the token, publishing and
                // the status update, and shows only the exception message.
                this.View.ShowErrMessage("发布异常！" + ex.Message, "");
            }
        }

        /// <summary>
        /// 同步门店到外卖平台
        /// </summary>
        private void SyncToTakeOut()
        {
            int[] orgidArr = null;
            int len = 0;
            string errmsg = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                orgidArr = (from r in this.ListView.SelectedRowsInfo select int.Parse(r.PrimaryKeyValue)).ToArray();
                len = orgidArr.Count();
            }
            if (len == 0)
            {
                // Same selection rule as the POS publish: no selected rows means a warning and no
                // calls.
                errmsg = "请选择需发布到外卖的组织机构！";
                this.View.ShowWarnningMessage(errmsg, "", 0, null);
                return;
            }
            try
            {
                //获取服务参数
                CRMAccessParamInfo crmAccess = CommonServiceHelper.GetCRMAccessParameter(this.Context);
                PlatformAccessParamInfo platformAccess = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                //调用接口获取token 
                string errInfo = string.Empty;
                // The token is requested without the credential check used by the POS publish.
                string posToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformAccess, ref errInfo);
                if (string.IsNullOrWhiteSpace(posToken))
                {
                    this.View.ShowErrMessage(errInfo, "");
                    return;
                }
                //发布外卖门店信息 到 自营外卖平台
                if (YunDianTongPosOnlineServiceHelper.SyncTakeoutShop(this.Context, orgidArr, posToken, platformAccess, ref errInfo))
                {
                    // On success only a message is shown; FHasSendPlatform is not changed for
                    // takeout publishing.
                    this.View.ShowMessage("发布外卖成功！" + errInfo);
                }
                else
                {
                    this.View.ShowErrMessage("发布外卖失败！" + errInfo, "");
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("发布外卖异常！" + ex.Message, "");
            }
        }

        private void UpdateSyncPlatformStatus(List<int> orgIdList, int status)
        {
            // Builds the IN list by joining the integer ids. For example, ids [101, 205] with
            // status 1 give "... SET FHasSendPlatform = 1 WHERE FORGID IN (101,205)". The only
            // caller passes a non-empty array, because an empty selection returns earlier.
            string sqlStr = string.Format(@"UPDATE T_ORG_Organizations SET FHasSendPlatform = {0} WHERE FORGID IN ({1})",
                status, string.Join(",", orgIdList));
            DBServiceHelper.Execute(this.Context, sqlStr);
        }
    }
}
