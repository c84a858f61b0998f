/*
 * Saves each selected cost card as a new version with the replacement material, through the
 * cost-card service helper, then appends a tip naming the affected versions to the caller's
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public partial class ReplaceFoodMaterialEdit
    {
        /// <summary>
        /// 另存为新版成本卡：所选成本卡各另存一个替换后物料的新版本（与更新当前版同样由成本卡服务完成）
        /// </summary>
        private void saveAsNewVersion(Context ctx, DynamicObjectCollection replaceEntity, ref StringBuilder tipMessage)
        {
            // The replacement material is read from the view's FNewMaterialID field.
            DynamicObject newMaterial = (DynamicObject)this.View.Model.GetValue("FNewMaterialID");
            FoodCostCardServiceHelper.saveAsNewVersion(ctx, replaceEntity, newMaterial);
            // Duplicate numbers are listed once, so ["A","A","B"] shows as 【A】,【B】.
            List<string> numberList = replaceEntity.Select(s => s["Number"].ToString()).Distinct().ToList();
            tipMessage.Append($"版本号为【{string.Join("】,【", numberList)}】的成本卡已另存为新版本！");
        }
    }
}
