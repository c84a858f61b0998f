/*
 * Stops a default food cost card from being accepted while another default card for the same use
 * organization and food is already audited and not forbidden in POS_FoodMaterialDef.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.Dining.ServicePlugIn.Validators
{
    /// <summary>
    /// 食品默认食品成本卡唯一性校验
    /// </summary>
    public class FoodCardDefaultUniquenessValidator : AbstractValidator
    {
        public override string EntityKey
        {
            get
            {
                return "FBillHead";
            }
        }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            string strValidateMsg = string.Empty;

            foreach (var item in dataEntities)
            {
                // Cards not marked as default are never checked, because only default cards must
                // be unique.
                if (Convert.ToBoolean(item["IsDefault"]) == false)
                {
                    continue;
                }
                // A card is skipped only when it is both not audited and forbidden.
                if (item["DocumentStatus"].ToString() != "C" && item["ForbidStatus"].ToString() != "A")
                {
                    continue;
                }

                long fUseorgID = Convert.ToInt64(item["UseOrgId_id"]);   // 使用组织
                long fFoodID = Convert.ToInt64(item["FFoodId_id"]);   // 食品
                // The org and food ids are 64-bit values formatted into the SQL, and a count above
                // zero means a conflicting default card exists.
                string sqlCnt = $@" SELECT COUNT(1) FROM POS_FoodMaterialDef WHERE FISDEFAULT = 1 AND  FUSEORGID = {fUseorgID} and FFOODID = {fFoodID}
AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ";
                int cnt = DBUtils.ExecuteScalar<int>(ctx, sqlCnt, 0);
                if (cnt > 0)
                {
                    // The card's Number fills the version placeholder of the message, and the
                    // error is attached to the FisDeFault field.
                    string sNum = item["Number"].ToString();
                    strValidateMsg = string.Format(ResManager.LoadKDString("版本号为{0}的食品已有启用的默认食品成本卡，请先禁用对应成本卡！", "016061000001158", SubSystemType.BASE), sNum);
                    validateContext.AddError(
                        item.DataEntity,
                        new ValidationErrorInfo(
                            "FisDeFault",
                            Convert.ToString(item.DataEntity[0]),
                            item.DataEntityIndex,
                            item.RowIndex,
                            "Default",
                            strValidateMsg,
                            strValidateMsg,
                            ErrorLevel.Error));
                }
            }
        }
    }
}
