/*
 * Validates market campaign scheme entries before save and checks the scheme before it is disabled
 * from the toolbar. On save it first groups FEntity rows by campaign type and campaign, and passes
 * each group of more than one row to the base class's IsNullMutex check together with the
 * time-name and room-type-name fields. It then requires a food kind or a food Id on rows whose
 * campaign object is 1 or 2. On disable, Cancel takes the result of ValidateSchemaInBill.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.Linq;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;


namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 分项优惠方案
    /// </summary>
    [Description("分项优惠方案单据插件")]
    public class CrmMarketCampSchemeEdit : IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn
    {
        /// <summary>
        /// 重载“保存前”事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            var entityObjs = this.GetEntryItems("FEntity");
            // The key joins the campaign type Id and the campaign value, so type 3 with campaign 2
            // gives "3-2" and all rows with that pair fall into one group.
            var adoptLookUp = entityObjs.ToLookup(obj => string.Format("{0}-{1}", obj["FCampaignType_Id"], obj["FCampaign"]));
            foreach (var groupedObjs in adoptLookUp)
            {
                var objs = groupedObjs;
                if (objs.Count() > 1)
                {
                    var obj = objs.First();
                    // The message label joins the campaign type's FDataValue with the campaign's
                    // enum text, both taken from the first row of the group.
                    var mapping = string.Format("{0} {1}", (obj["FCampaignType"] as DynamicObject)["FDataValue"], this.GetEnmString("FCampaign", obj["FCampaign"].ToString()));
                    // Any failing duplicate group cancels the save. The row loop below can only
                    // set it to true afterwards.
                    if (this.IsNullMutex(objs, new List<string> { "FTimeName", "FRoomTypeName" }, mapping)) e.Cancel = true;
                }
            }

            foreach (var entityObj in entityObjs)
            {
                // A null value converts to 0 and, like any value other than 1 or 2, skips the
                // required-field checks.
                int campaignTypeId = Convert.ToInt32(entityObj["FCampaignObject"]);
                switch (campaignTypeId)
                {
                    case 1: //食品类别，食品类别编码必填
                        if (entityObj["FFoodKind"] == null)
                        {
                            e.Cancel = true;
                            View.ShowErrMessage("活动对象为食品类别，食品类别编码必录", "", MessageBoxType.Notice);
                        }
                        break;
                    case 2:  //食品
                        if (entityObj["FFoodID"] == null)
                        {
                            e.Cancel = true;
                            View.ShowErrMessage("活动对象为食品，食品编码必录", "", MessageBoxType.Notice);
                        }
                        break;
                }
            }
            // The base handler runs after Cancel may already have been set.
            base.BeforeSave(e);
        }

        /// <summary>
        /// 重载“工具栏菜单”事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // Keys are compared upper-cased, so the toolbar key matches whatever its case.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID": //工具栏点击禁用时检查
                    // Assigning the result replaces any Cancel value set by the base handler
                    // called above.
                    e.Cancel = this.ValidateSchemaInBill("T_CRM_MarketCampScheme", "FMARKETINGSCHEME", "分项优惠方案");
                    break;
            }
        }
    }
}
