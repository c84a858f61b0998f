/*
 * Checks customer discount schemes flagged FCbYunDT before an operation is allowed.
 * OnPreparePropertys loads the number, flag and date fields that the validator reads.
 * OnAddValidators attaches FoodSchemeValidator to the header. For each flagged scheme, the
 * validator checks the date order, checks the end date against today, and then compares each of
 * the scheme's apply orgs with the other audited, non-forbidden flagged schemes. Errors are added
 * per scheme and per overlapping org, so one scheme can report several problems.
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
    /// 客户折扣优惠方案(校验)服务插件
    /// </summary>
    [Description("客户折扣优惠方案(校验)服务插件"), HotUpdate]
    public class Checkout: AbstractOperationServicePlugIn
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
        }
        /// <summary>
        /// 操作选项对象
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            // Setting EntityKey to FBillHead makes each validated data entity a scheme header.
            FoodSchemeValidator validator = new FoodSchemeValidator();
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);            
        }
    }

    /// <summary>
    /// 有效性校验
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
            // These locals are reassigned for every flagged entity, so values never carry across
            // from an earlier scheme.
            long id = 0;
            string number = "";
            string str = "";
            string strMsg = "";
            //3、云端客户折扣优惠方案反禁用时，该方案的有效时间和有效状态；其组织和已审核且有效状态的云端客户折扣优惠方案中组织存在重叠范围时，系统进行校验并提示
            string sql = @"select t.FORGID,a.FNAME  from T_ORG_ORGANIZATIONS t
left join T_ORG_ORGANIZATIONS_L a on t.FORGID=a.FORGID";
            // All orgs and their names are loaded once per batch and used only to name the org in
            // overlap messages. The left join to the name table can give more than one row per
            // org.
            var org = DBUtils.ExecuteDynamicObject(ctx, sql);
            foreach (var extendedDataEntity in dataEntities)
            {
                //是否云端手制
                isHand = Convert.ToBoolean(extendedDataEntity["FCbYunDT"]);
                // Schemes without FCbYunDT are not checked at all.
                if (isHand)
                {
                    //Id
                    id = Convert.ToInt64(extendedDataEntity["Id"]);
                    //单据编号
                    number = extendedDataEntity["Number"] .ToString();
                    //开始日期
                    var startDate = Convert.ToDateTime(extendedDataEntity["FStartDate"]);
                    //结束日期
                    var endDate = Convert.ToDateTime(extendedDataEntity["FEndDate"]);
                    //今天
                    var today = DateTime.Now.Date;
                    // The two date checks are independent, so a single scheme can get both errors.
                    if (endDate < startDate)
                    {
                        str = "校验：" + number;
                        strMsg = string.Format("方案编码:{0}结束日期不能小于开始日期!", number);
                        var validationErrorInfo = new ValidationErrorInfo("", number,
                             extendedDataEntity.DataEntityIndex, extendedDataEntity.RowIndex,
                             number, strMsg, str);
                        validateContext.AddError(extendedDataEntity.DataEntity, validationErrorInfo);
                    }
                    // Today is DateTime.Now.Date, so an end date of today passes and yesterday
                    // fails.
                    if (endDate < today)
                    {
                        str = "校验：" + number;
                        strMsg = string.Format("方案编码:{0}结束日期不能小于当前日期!", number);
                        var validationErrorInfo = new ValidationErrorInfo("", number,
                             extendedDataEntity.DataEntityIndex, extendedDataEntity.RowIndex,
                             number, strMsg, str);
                        validateContext.AddError(extendedDataEntity.DataEntity, validationErrorInfo);
                    }

                    // This reads the scheme's apply orgs from the database by FID, so it sees the
                    // stored rows, and only when the stored scheme has FCBYUNDT='1'.
                    string applyOrgSql = $@"select t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_Normal_DiscPrefScheme t
right join T_CRM_KhzkyhApplyOrgEntity a on a.FID= t.FID
 where t.FID={id}  and  t.FCBYUNDT='1'";
                    //当前单据
                    var applyOrgRows = DBUtils.ExecuteDynamicObject(ctx, applyOrgSql);
                    // Comparison set: other flagged schemes with status C and forbid status A. The
                    // FID<>@FID condition keeps the scheme from matching itself.
                    string auditedSchemeSql = @"select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_Normal_DiscPrefScheme t
right join T_CRM_KhzkyhApplyOrgEntity a on a.FID= t.FID 
where   t.FCBYUNDT='1' 
and t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A' and t.FID<>@FID";
                    //云端审核有效单据
                    var auditedSchemeRows = DBUtils.ExecuteDynamicObject(ctx, auditedSchemeSql, null, null, System.Data.CommandType.Text, new SqlParam("@FID", KDDbType.Int64, id));
                    for (int j = 0; j < applyOrgRows.Count; j++)
                    {
                        var idStr = applyOrgRows[j]["FAPPLYORGID"].ToString();
                        // Same org, and the dates overlap with inclusive bounds: the other scheme
                        // covers start, covers end, or lies inside. For example, this scheme runs
                        // 1–10 Mar and another runs 5–20 Mar: it covers the end (5 ≤ 10 ≤ 20), so
                        // they overlap. A scheme ending on 1 Mar also matches.
                        var overlappingSchemes = auditedSchemeRows.Where(m => m["FAPPLYORGID"].ToString() == idStr
                        && ((Convert.ToDateTime(m["FSTARTDATE"]) <= startDate && Convert.ToDateTime(m["FENDDATE"]) >= startDate)
                        || (Convert.ToDateTime(m["FSTARTDATE"]) <= endDate && Convert.ToDateTime(m["FENDDATE"]) >= endDate)
                        ||(Convert.ToDateTime(m["FSTARTDATE"]) >= startDate && Convert.ToDateTime(m["FENDDATE"]) <= endDate))).ToList();
                        if(overlappingSchemes.Count == 0)
                        {
                            continue;
                        }
                        // Only the first overlapping scheme is named, even when several overlap
                        // for this org.
                        string fnumber = overlappingSchemes[0]["FNUMBER"].ToString();                            
                        var list = org.Where(m => m["FORGID"].ToString() == idStr).Select(r => r["FNAME"].ToString()).ToList();
                        // The message uses the first name found for the org.
                        var fname = list[0];
                        str = "校验：" + number;
                        strMsg = string.Format("方案编码:{0}与{1}中的适用组织({2})存在重叠的时间范围!", number, fnumber, fname);
                        // One error is added per overlapping apply org, and the loop goes on to
                        // the remaining orgs.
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
