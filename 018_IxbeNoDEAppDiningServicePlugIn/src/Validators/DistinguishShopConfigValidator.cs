/*
 * Reports an error on a configuration bill when another record in T_TALNOVEL_DistinguishShop with
 * the same original bill type is already audited and not forbidden.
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
    /// 行业专采餐厅配置保存校验
    /// </summary>
    public class DistinguishShopConfigValidator : AbstractValidator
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
                // A bill is skipped only when it is both not audited ('C') and forbidden (not
                // 'A'); a bill with either status is checked.
                if (item["DocumentStatus"].ToString() != "C" && item["ForbidStatus"].ToString() != "A")
                {
                    continue;
                }

                string originalBillType = item["OriginalBillType"].ToString();// 原始单类型
                // The original bill type is passed as a parameter, and the count covers every
                // audited, not-forbidden row of that type, so a single match raises the error.
                string sqlCnt = @" SELECT COUNT(1) FROM T_TALNOVEL_DistinguishShop WHERE  FORIGINALBILLTYPE = @OriginalBillType AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ";
                int cnt = DBUtils.ExecuteScalar<int>(ctx, sqlCnt, 0, new SqlParam("@OriginalBillType", KDDbType.String, originalBillType));
                if (cnt > 0)
                {
                    strValidateMsg = ResManager.LoadKDString("已存在已审核未禁用的相同原始单类型的配置数据，请先禁用对应配置！", "016061000001158", SubSystemType.BASE);
                    // The message is loaded by resource key and used as both the message and the
                    // title.
                    validateContext.AddError(item.DataEntity
                        , new ValidationErrorInfo("OriginalBillType"
                        , Convert.ToString(item.DataEntity[0])
                        , item.DataEntityIndex
                        , item.RowIndex
                        , "OriginalBillType"
                        , strValidateMsg
                        , strValidateMsg
                        , ErrorLevel.Error));
                }
            }
        }
    }
}
