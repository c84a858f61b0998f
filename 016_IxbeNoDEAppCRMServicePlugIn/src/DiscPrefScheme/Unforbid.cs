/*
 * Checks the unforbid of customer discount schemes flagged FCbYunDT. OnPreparePropertys also loads
 * FDocumentStatus, because the nested FoodSchemeValidator only checks audited flagged schemes. For
 * those, it compares each stored apply org with audited, non-forbidden flagged schemes and reports
 * overlapping date ranges. This validator has no date-order or past-end-date checks, and its
 * comparison query does not exclude the scheme's own FID.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.DiscPrefScheme
{
    /// <summary>
    /// 客户折扣优惠方案反禁用服务插件
    /// </summary>
    [Description("客户折扣优惠方案反禁用服务插件"), HotUpdate]
    public class Unforbid : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 预置当前操作需要反填的关键字段集合
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            //方案编码
            e.FieldKeys.Add("FNumber");
            /// <summary>
            ///是否云端手制(仅查云端)
            /// </summary>
            e.FieldKeys.Add("FCbYunDT");
            /// <summary>
            ///开始日期
            /// </summary>
            e.FieldKeys.Add("FStartDate");
            /// <summary>
            ///结束日期
            /// </summary>
            e.FieldKeys.Add("FEndDate");
            //单据状态
            e.FieldKeys.Add("FDocumentStatus");
            
        }
        /// <summary>
        /// 操作选项对象
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            ///2、云端客户折扣优惠方案自动转为无效状态后，当手动/导入/脚本等反禁用时，系统进行校验；当且仅当执行反禁用动作时，反禁用成功。
            ///其校验逻辑同“3”；
            base.OnAddValidators(e);
            // Inside Unforbid, this name resolves to the nested validator, not the namespace-level
            // class of the same name.
            FoodSchemeValidator validator = new FoodSchemeValidator();
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);            
        }

        /// <summary>
        /// 自动反禁有效性校验
        /// </summary>
        internal class FoodSchemeValidator : AbstractValidator
        {
            /// <summary>
            /// 执行单据校验
            /// </summary>
            /// <param name="dataEntities">业务对象数据包</param>
            /// <param name="validateContext">校验上下文对象，可用于传递参数给其它校验方法</param>
            /// <param name="ctx">上下文</param>
            public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
            {
                //是否云端手制
                var isHand = false;
                long id = 0;
                string number = "";
                string  str = "";
                string strMsg = "";
                //3、云端客户折扣优惠方案反禁用时，该方案的有效时间和有效状态；其组织和已审核且有效状态的云端客户折扣优惠方案中组织存在重叠范围时，系统进行校验并提示
                string sql = @"select t.FORGID,a.FNAME  from T_ORG_ORGANIZATIONS t
left join T_ORG_ORGANIZATIONS_L a on t.FORGID=a.FORGID";
                var org = DBUtils.ExecuteDynamicObject(ctx, sql);
                // An entity is checked only when FCbYunDT is true and DocumentStatus is "C"; any
                // other status passes without a check.
                foreach (var extendedDataEntity in dataEntities)
                {
                    //是否云端手制
                    isHand = Convert.ToBoolean(extendedDataEntity["FCbYunDT"]);
                    //单据状态为审核的单据，在进行手制客户折扣优惠方案的反禁用操作时进行重叠检查。
                    if (isHand &&(extendedDataEntity["DocumentStatus"].ToString() == "C"))
                    {
                        //Id
                        id = Convert.ToInt64(extendedDataEntity["Id"]);
                        //单据编号
                        number = extendedDataEntity["Number"].ToString();
                        //开始日期
                        var startDate = Convert.ToDateTime(extendedDataEntity["FStartDate"]);
                        //结束日期
                        var endDate = Convert.ToDateTime(extendedDataEntity["FEndDate"]);

                        // The stored apply-org rows for this FID are read, and they are returned
                        // only when the stored scheme is flagged '1'.
                        string applyOrgSql = $@"select t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_Normal_DiscPrefScheme t
right join T_CRM_KhzkyhApplyOrgEntity a on a.FID= t.FID
 where t.FID={id}  and  t.FCBYUNDT='1'";
                        //当前单据
                        var applyOrgRows = DBUtils.ExecuteDynamicObject(ctx, applyOrgSql);
                        // No FID filter is applied here, so the scheme is kept out of its own
                        // comparison only while its stored FFORBIDSTATUS is not 'A'.
                        string auditedSchemeSql = @"select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_Normal_DiscPrefScheme t
right join T_CRM_KhzkyhApplyOrgEntity a on a.FID= t.FID 
where   t.FCBYUNDT='1' 
and t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A'";
                        //云端审核有效单据
                        var auditedSchemeRows = DBUtils.ExecuteDynamicObject(ctx, auditedSchemeSql);
                        for (int j = 0; j < applyOrgRows.Count; j++)
                        {
                            var idStr = applyOrgRows[j]["FAPPLYORGID"].ToString();
                            // Inclusive overlap test: the other range holds the start, holds the
                            // end, or sits within. For example, 10–20 Mar against 1–10 Mar matches
                            // on the shared 10 Mar.
                            var overlappingSchemes = auditedSchemeRows.Where(m => 
                            m["FAPPLYORGID"].ToString() == idStr
                            && ((Convert.ToDateTime(m["FSTARTDATE"]) <= startDate && Convert.ToDateTime(m["FENDDATE"]) >= startDate)
                            || (Convert.ToDateTime(m["FSTARTDATE"]) <= endDate && Convert.ToDateTime(m["FENDDATE"]) >= endDate)
                            ||(Convert.ToDateTime(m["FSTARTDATE"]) >= startDate && Convert.ToDateTime(m["FENDDATE"]) <= endDate))
                            ).ToList();

                            // Orgs with no overlap add nothing.
                            if (overlappingSchemes.Count == 0)
                            {
                                continue;
                            }
                            // The message names only the first matching scheme and the first org
                            // name found for the org.
                            string fnumber = overlappingSchemes[0]["FNUMBER"].ToString();
                            var list = org.Where(m => m["FORGID"].ToString() == idStr).Select(r => r["FNAME"].ToString()).ToList();
                            var fname = list[0];
                            str = "校验：" + number;
                            strMsg = string.Format("方案编码:{0}与{1}中的适用组织({2})存在重叠的时间范围!", number, fnumber, fname);
                            // Each overlapping org adds its own error against the same scheme, so
                            // errors accumulate rather than stopping at the first.
                            var validationErrorInfo = new ValidationErrorInfo("", number,
                                 extendedDataEntity.DataEntityIndex, extendedDataEntity.RowIndex,
                                 number, strMsg, str);
                            //将整单信息作为错误弹窗的内部附件对象数据，将最新鲜的数据展示给用户。
                            validateContext.AddError(extendedDataEntity.DataEntity, validationErrorInfo);
                        }
                    }
                }
            }
        }
    }
}
