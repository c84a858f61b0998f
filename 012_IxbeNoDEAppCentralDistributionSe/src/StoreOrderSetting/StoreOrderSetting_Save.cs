/*
 * Warns when a store order account setting repeats the account type of another saved setting for
 * the same applicable organization and department. For every entry row of each bill, it queries
 * the stored headers joined with their entries for a different bill id that has the same account
 * type and the row's organization and department ids. It then reports the row by its position.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using System;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.StoreOrderSetting
{
    /// <summary>
    /// 保存校验，检验账户类型+适用组织+适用部门唯一
    /// </summary>
    public class StoreOrderSetting_Save : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var extDataEntity in dataEntities)
            {
                // 导入校验器时，导入的附件之间在这里获取不到值，加个判断
                #region 账户类型不可重复
                //取出子集
                var group = extDataEntity["FEntity"] as DynamicObjectCollection;
                // Bills with no entry rows, including imports where the collection could not be
                // read, skip the check entirely.
                if (group != null && group.Count > 0)
                {
                    //主表账户类型类型
                    var type_value = extDataEntity["FAccountType"].ToString();
                    //行号
                    var index = 1;
                    foreach (var item in group)
                    {

                        // The t1.FID != @Id condition keeps the bill being saved out of the match,
                        // so only other stored settings count. The query runs once per entry row.
                        string sql = @" select t1.FID from T_SCMS_StoreOrderSet t1 inner join T_SCMS_StoreOrderSetEntry t2 on t1.FID=t2.FID
                                             where t1.FAccountType=@AccountType and FApplyOrgId=@ApplyOrgId and FApplyDepId=@ApplyDepId and t1.FID!=@Id";

                        var result = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text,
                            new SqlParam("@AccountType", KDDbType.String, type_value),
                            new SqlParam("@ApplyOrgId", KDDbType.Int64, Convert.ToInt64(item["FApplyOrgId_Id"])),
                            new SqlParam("@ApplyDepId", KDDbType.Int64, Convert.ToInt64(item["FApplyDepId_Id"])),
                            new SqlParam("@Id", KDDbType.Int64, Convert.ToInt64(extDataEntity.DataEntity["Id"])));

                        // A match is added at ErrorLevel.Warning. The text names organization plus
                        // department only when DepInitServiceHelper.IsDepInit returns true, and
                        // otherwise names just the organization.
                        if (result != null && result.Count > 0)
                        {
                            // The bill number is prefixed only when present, giving for example
                            // "编码为“S001”的第2行，适用组织+账户类型唯一！".
                            string strTipRowNo = extDataEntity["Number"] == null ? "" : "编码为“" + extDataEntity["Number"] + "”的";
                            //若存在相同账户类型的记录，报出唯一性错误
                            validateContext.AddError(extDataEntity.DataEntity, new ValidationErrorInfo(
                                "",
                                extDataEntity.DataEntity["Id"].ToString(),
                                extDataEntity.DataEntityIndex,
                                0,
                                extDataEntity.DataEntity["Id"].ToString(),
                                string.Format("{0}第{1}行，{2}+账户类型唯一！",strTipRowNo, index,
                                    DepInitServiceHelper.IsDepInit(this.Context) ?"适用组织+适用部门":"适用组织"
                                ),
                                "保存", ErrorLevel.Warning));
                        }
                        // index advances for every row, matched or not, so it stays equal to the
                        // row's 1-based position in the entry collection.
                        index++;
                    }
                }
                #endregion
            }
        }
    }
}
