/*
 * For each configuration that is audited or not forbidden, counts stored payment-flow
 * configurations with the same original bill type that are audited and not forbidden. A localised
 * validation error is added to that row when any are found.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System;

namespace IxbeNo.DE.App.Dining.ServicePlugIn.Validators
{
    /// <summary>
    /// 创建付款流水配置 校验器
    /// </summary>
    public class CreatePayConfigValidator : AbstractValidator
    {
        public override string EntityKey => "FBillHead";

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            string strMsg = string.Empty;
            foreach (var item in dataEntities)
            {
                if (item["DocumentStatus"].ToString() == "C" || item["ForbidStatus"].ToString() == "A") //生效的单
                {
                    string _OriginalBillType = item["OriginalBillType"].ToString();
                    string strSql = " SELECT COUNT(1) FROM T_TALNOVEL_CreatePayAccount WHERE  FORIGINALBILLTYPE = @OriginalBillType AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ";
                    // The bill type goes in as a parameter. ExecuteScalar is given 0 as its
                    // default count.
                    int n = DBUtils.ExecuteScalar<int>(ctx, strSql, 0, new SqlParam("@OriginalBillType", KDDbType.String, _OriginalBillType));
                    if (n > 0)
                    {
                        strMsg = ResManager.LoadKDString("已存在已审核未禁用的相同原始单类型的配置数据，请先禁用对应配置！", "016061000001158", SubSystemType.DIS);
                        // The error is attached to the OriginalBillType field of this row, with
                        // the localised message used for both the title and the text.
                        validateContext.AddError(item.DataEntity, new ValidationErrorInfo("OriginalBillType", Convert.ToString(item.DataEntity[0]), item.DataEntityIndex, item.RowIndex, "OriginalBillType", strMsg, strMsg, ErrorLevel.Error));
                    }
                }
            }

        }
    }
}
