/*
 * Runs the duplicate-application check from the list before submit or audit. It loads each
 * selected bill in full by primary key. Then, for every executing org and food row, it looks up
 * the newest audited application for the same channel, org and food. If that application has the
 * same type as the bill, a warning is shown and the click is cancelled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Attachment;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("外卖食品上下架申请单列表插件")]
    public class TakeoutFoodSaleStatusList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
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

        private bool CheckFoodApplyStatus(ref string msg)
        {
            msg = "";
            bool isExist = false;
            var listIds = this.ListView.SelectedRowsInfo.GetPrimaryKeyValues();
            FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(Context, "JALMEREN_TakeoutFoodSaleStatus");
            // Loads the full bills, including their FEntity and nested FSubEntity collections, for
            // the selected primary keys.
            DynamicObject[] objs = BusinessDataServiceHelper.Load(Context, listIds, meta.BusinessInfo.GetDynamicObjectType());
            foreach (DynamicObject obj in objs)
            {
                DynamicObjectCollection entities = obj["FEntity"] as DynamicObjectCollection;
                foreach (DynamicObject entitity in entities)
                {
                    DynamicObjectCollection food = entitity["FSubEntity"] as DynamicObjectCollection;
                    if (food.Count() > 0)
                    {
                        foreach (DynamicObject sf in food)
                        {
                            string foodId = sf["FFoodID_Id"].ToString();
                            // Rows whose food id is "0" are not queried.
                            if (foodId != "0")
                            {
                                string sql = @"SELECT TOP 1 S.FAPPLYTYPE FROM T_DE_TakeoutFoodSale_Food f 
INNER JOIN T_DE_TakeoutFoodSale_Orgs o ON f.fentryid = o.fentryid
INNER JOIN T_DE_TakeoutFoodSaleStatus s ON o.fid = s.fid
WHERE s.fdocumentstatus = 'C'
AND S.FFORBIDSTATUS = 'A'
AND S.FCHANNELID = @ChannelId
AND O.FEXECUTEORGID = @OrgId
AND F.FFOODID = @FoodId
ORDER BY S.FID DESC";
                                string lastApplyType = DBUtils.ExecuteScalar<string>(Context, sql, "",
                                    new SqlParam("@ChannelId", KDDbType.String, Convert.ToString(obj["FChannelID_Id"])),
                                    new SqlParam("@OrgId", KDDbType.Int64, Convert.ToInt64(entitity["FExecuteOrgID_Id"])),
                                    new SqlParam("@FoodId", KDDbType.Int64, Convert.ToInt64(foodId)));
                                // The apply type is read for each bill, so each selected bill is
                                // compared with its own type.
                                string applyType = obj["FApplyType"].ToString();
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
                // Checking stops after the first bill with a conflict. For example, if three bills
                // are selected and the second conflicts, the third is never queried and the
                // message lists only the second bill's foods.
                if (isExist)
                    break;
            }
            return isExist;
        }

    }
}
