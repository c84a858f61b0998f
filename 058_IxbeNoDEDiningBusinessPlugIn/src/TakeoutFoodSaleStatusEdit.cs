/*
 * Handles the takeaway food on/off-sale application bill. It checks a feature before the form
 * opens, fills in applicant and phone on new bills, narrows the channel, executing org and food
 * lookups, and clears food rows when channel, apply type or org change. It also blocks save,
 * submit and audit when a food already has an application of the same type. Each FEntity row holds
 * an executing org and a FSubEntity collection of foods. The food lookup and the duplicate check
 * both query audited ('C') applications with FCANCELSTATUS 'A' for the same channel, so the
 * channel must be chosen before foods.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Business;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("外卖食品上下架申请单单据插件")]
    public class TakeoutFoodSaleStatusEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 打开界面附加权限过滤
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            //检查外卖订单管理功能权限
            DECommon.VirifyWMDDGLFeature(e);
        }
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Only new bills get the current user as applicant. Existing bills keep their stored
            // values.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                this.View.Model.SetValue("FApplyID", Context.UserId);
                this.View.Model.SetValue("FPhone", Context.UserPhone);
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            Common _Common = new Common();
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FCHANNELID"://渠道名称
                    // When a filter already exists, the condition is joined with AND so earlier
                    // conditions are kept. The channel lookup is limited to one fixed FID.
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        e.ListFilterParameter.Filter += " FID = '5b4fffeb224e45' ";
                    else
                        e.ListFilterParameter.Filter += " AND FID = '5b4fffeb224e45' ";
                    break;
                case "FEXECUTEORGID"://执行组织
                    _Common.SetNoUniqe(this.View, null, e, "FEntity", "FORGID");
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        e.ListFilterParameter.Filter += " AND ";
                    e.ListFilterParameter.Filter += " FOrgFormID = 109 ";
                    break;
                case "FFOODID"://食品
                    string channelId = this.View.Model.DataObject["FChannelID_Id"].ToString(); //取当前选择的渠道，前提：渠道一定要先选择
                    // Without a channel, the lookup is cancelled and a warning is shown, because
                    // the exclusion filter below needs the channel id.
                    if(string.IsNullOrEmpty(channelId))
                    {
                        this.View.ShowWarnningMessage("请先选择渠道名称！");
                        e.Cancel = true;
                        return;
                    }
                    _Common.SetNoUniqe(this.View, null, e, "FSubEntity", "FOODID");
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        e.ListFilterParameter.Filter += " AND ";
                    // Excludes every food that already appears in an audited application with
                    // FCANCELSTATUS 'A' for this channel and the current apply type, under any
                    // executing org.
                    e.ListFilterParameter.Filter +=
                        string.Format(@" FOODID NOT IN ( SELECT DISTINCT F.FFOODID FROM T_DE_TakeoutFoodSale_Food f
INNER JOIN T_DE_TakeoutFoodSale_Orgs o ON f.fentryid = o.fentryid
INNER JOIN T_DE_TakeoutFoodSaleStatus s ON o.fid = s.fid
WHERE s.fdocumentstatus = 'C'
AND S.FCANCELSTATUS = 'A'
AND S.FCHANNELID = '{0}'
AND S.FAPPLYTYPE = '{1}' )", channelId, this.View.Model.GetValue("FApplyType"));
                    break;
            }

        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.FieldName.ToUpperInvariant())
            {
                case "FEXECUTEORGID"://执行组织
                    //修改值为相同时不清除分录
                    if (Convert.ToInt64(e.NewValue) != Convert.ToInt64(e.OldValue))
                    {
                        ((View.Model.DataObject["FEntity"] as DynamicObjectCollection)[e.Row]["FSubEntity"] as DynamicObjectCollection).Clear();
                        this.View.UpdateView("FSubEntity");
                    }
                    break;
                // Channel and apply type both feed the food filter, so changing either one clears
                // the foods under every org row.
                case "FCHANNELID":
                case "FAPPLYTYPE":
                    ClearFoods();
                    break;
                default:
                    break;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                // All four actions run the duplicate check. A conflict cancels the click, so the
                // action does not proceed.
                case "TBSPLITSAVE":    //保存拆分                                                              
                case "TBSAVE"://保存
                case "TBSPLITAPPROVE"://提交审核
                case "TBAPPROVE"://审核
                    string msg = "";
                    if (CheckFoodApplyStatus(ref msg))
                    {
                        this.View.ShowWarnningMessage(msg);
                        e.Cancel = true;
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true when at least one food already has an application of the same type. msg
        /// collects one line for each conflict across all orgs; the loop does not stop at the first
        /// conflict.
        /// </summary>
        private bool CheckFoodApplyStatus(ref string msg)
        {
            msg = "";
            bool isExist = false;
            DynamicObjectCollection entities = this.GetEntryItems("FEntity");
            string applyType = ((View.Model.GetValue("FApplyType")).ToString());
            string channelId = this.View.Model.DataObject["FChannelID_Id"].ToString(); //当前界面选择的渠道Id
            foreach (DynamicObject entitity in entities)
            {
                DynamicObjectCollection food = entitity["FSubEntity"] as DynamicObjectCollection;
                if (food.Count() > 0)
                {
                    foreach (DynamicObject sf in food)
                    {
                        string foodId = sf["FFoodID_Id"].ToString(); //当前界面食品的Id
                        // Rows whose food id is "0" are skipped.
                        if (foodId != "0")
                        {
                            // Takes the apply type of the newest matching application, meaning the
                            // highest FID, for this channel, org and food. Only an equal type is a
                            // conflict. For example, if the latest is 'A' and the current type is
                            // 'A', the food is reported; if the latest is the other type, the new
                            // application is allowed.
                            string sql = @"SELECT TOP 1 S.FAPPLYTYPE FROM T_DE_TakeoutFoodSale_Food f
INNER JOIN T_DE_TakeoutFoodSale_Orgs o ON f.fentryid = o.fentryid
INNER JOIN T_DE_TakeoutFoodSaleStatus s ON o.fid = s.fid
WHERE s.fdocumentstatus = 'C'
AND S.FCANCELSTATUS = 'A'
AND S.FCHANNELID = @ChannelId
AND O.FEXECUTEORGID = @OrgId
AND F.FFOODID = @FoodId
ORDER BY S.FID DESC";
                            string lastApplyType = DBUtils.ExecuteScalar<string>(Context, sql, "",
                                new SqlParam("@ChannelId", KDDbType.String, channelId),
                                new SqlParam("@OrgId", KDDbType.Int64, Convert.ToInt64(entitity["FExecuteOrgID_Id"])),
                                new SqlParam("@FoodId", KDDbType.Int64, Convert.ToInt64(foodId)));
                            // Apply type "A" gets the on-sale wording in the message, and every
                            // other value gets the off-sale wording.
                            string lastApplyTypeTip = applyType == "A" ? "上架" : "下架";
                            if (lastApplyType == applyType)
                            {
                                isExist = true;
                                msg += string.Format(@"组织【{0}】的食品【{1}】已申请{2}，无法重复申请！{3}",
                                    (entitity["FExecuteOrgID"] as DynamicObject)
                                    ["Name"], (sf["FFoodID"] as DynamicObject)["Name"],
                                    lastApplyTypeTip, Environment.NewLine);
                            }
                        }
                    }
                }
            }
            return isExist;
        }

        /// <summary>
        /// Clears the foods under every org row but keeps the org rows themselves.
        /// </summary>
        private void ClearFoods()
        {
            DynamicObjectCollection entities = this.GetEntryItems("FEntity");
            foreach (DynamicObject entitity in entities)
            {
                (entitity["FSubEntity"] as DynamicObjectCollection).Clear();
            }
            this.View.UpdateView("FSubEntity");
        }
    }
}
