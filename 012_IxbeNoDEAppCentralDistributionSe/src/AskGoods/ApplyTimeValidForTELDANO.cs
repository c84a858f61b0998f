/*
 * Checks, when a store goods-request bill is submitted or saved, that the current server time of
 * day falls inside the time window set for each dispatch organization on the bill's rows. The
 * operation plugin registers the validator and loads the dispatch-org field so that the row data
 * carries it. Validate gathers the distinct dispatch orgs of each bill and reads each org's begin
 * and end parameters. It adds one fatal error for each org whose window the current time falls
 * outside. Only the time of day is compared; the date part of every value is dropped.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 要货申请申请时间控制操作服务端插件
    /// </summary>
    [Description("门店要货申请单申请时间控制操作服务插件--七欣天二开")]
    public class ApplyTimeValidForTELDANO : AbstractOperationServicePlugIn
    {

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            // AlwaysValidate makes the check run on every execution of the operation, and
            // EntityKey FBillHead makes it run once per bill rather than once per entry row.
            ApplyTimeValidatorForTELDANO applyTimeValidatorForTELDANO = new ApplyTimeValidatorForTELDANO();
            applyTimeValidatorForTELDANO.AlwaysValidate = true;
            applyTimeValidatorForTELDANO.EntityKey = "FBillHead";
            e.Validators.Add(applyTimeValidatorForTELDANO);
        }
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Without this key the entry rows would not carry the dispatch-org object that
            // Validate reads from FDispatchOrgIdDetail.
            e.FieldKeys.Add("FDispatchOrgIdDetail");
        }
    }
    /// <summary>
    /// 存放配送组织的对象
    /// </summary>
    public class ApplyTimeValidatorOrgClass
    {
        public Int64 orgid { get; set; }
        public string orgname { get; set; }
    }
    /// <summary>  
    /// 保存时验证
    /// </summary>
    public class ApplyTimeValidatorForTELDANO : AbstractValidator
    {
        /// <summary>
        /// 校验当前时间是否在各配送组织允许的提交时间范围内
        /// </summary>
        /// <param name="dataEntities">需要验证的实体</param>
        /// <param name="validateContext"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            //验证时间 申请时间-值参验证
            DateTime nowtime = TimeServiceHelper.GetSystemDateTime(base.Context);
            // The round trip through ToLongTimeString keeps only the time of day, placed on
            // today's date, so it can be compared with the window bounds, which are reduced the
            // same way.
            nowtime = System.Convert.ToDateTime(nowtime.ToLongTimeString());

            foreach (ExtendedDataEntity extendedDataEntity in dataEntities)
            {
                // A new list is made for each bill, so each bill is checked only against the orgs
                // on its own rows.
                List<ApplyTimeValidatorOrgClass> Orglist = new List<ApplyTimeValidatorOrgClass>();
                DynamicObjectCollection entity = extendedDataEntity.DataEntity["FEntity"] as DynamicObjectCollection;

                foreach (var item in entity)
                {
                    DynamicObject DispatchOrg = item["FDispatchOrgIdDetail"] as DynamicObject;
                    //配送组织id
                    Int64 OrgId = Convert.ToInt64(DispatchOrg["Id"]);
                    string OrgName = DispatchOrg["Name"].ToString();

                    //FDispatchOrgIdDetail是列表里面要货申请的配送组织

                    //检验配送组织是否重复，如下代码则没有添加重复的配送组织
                    bool isListed = Orglist.Any(a => a.orgid == OrgId);

                    //申请信息没有重复的配送组织则进行添加操作
                    if (!isListed)
                    {
                        ApplyTimeValidatorOrgClass newOrg = new ApplyTimeValidatorOrgClass();
                        newOrg.orgid = OrgId;
                        newOrg.orgname = OrgName;
                        Orglist.Add(newOrg);
                    }
                }


                //末尾遍历之后，得到申请信息有多少个配送组织
                foreach (var orgname in Orglist)
                {
                    // Both bounds come from the same system-parameter form, read for this dispatch
                    // org; a missing value comes back as an empty string.
                    string begintime = CommonServiceHelper.GetSystemParamValue<string>(Context, orgname.orgid, "JALMEREN_SCMS_OrderSystemParameter", "FValidPsBeginTime", "");
                    string endtime = CommonServiceHelper.GetSystemParamValue<string>(Context, orgname.orgid, "JALMEREN_SCMS_OrderSystemParameter", "FValidPsEndTime", "");
                    //如果设置下两项两个都为空，那么代表不用进行时间校验
                    if (ObjectUtils.IsNullOrEmpty(begintime) && ObjectUtils.IsNullOrEmpty(endtime))
                    {
                        // When neither bound is set, this org is not limited, and no error is
                        // added for it.
                        continue;
                    }

                    //两个时间只设置了一个，那么没有设置的那一项则按照默认值来校验
                    if (ObjectUtils.IsNullOrEmpty(begintime))
                    {
                        // Only the time part of this default is used after the reduction below, so
                        // a missing begin time means 00:00:01.
                        begintime = "2000-10-01 00:00:01";
                    }
                    if (ObjectUtils.IsNullOrEmpty(endtime))
                    {
                        // Likewise, a missing end time means 23:59:59; the year in the string has
                        // no effect.
                        endtime = "2020-10-01 23:59:59";
                    }

                    //如果两项时间都不属于空的话进行转换时间格式，如果转换出现报错代表属性设置不规范
                    DateTime valida_begintime = System.Convert.ToDateTime(begintime);
                    DateTime valida_endtime = System.Convert.ToDateTime(endtime);

                    //对时间进行切割，只获取时间里面的时分秒进行对比，确保既定的年月日不会越界
                    string beginTimeOfDay = valida_begintime.ToLongTimeString();
                    string endTimeOfDay = valida_endtime.ToLongTimeString();

                    // Both bounds are put on today's date, like nowtime. For example, 2020-01-05
                    // 09:00:00 becomes 09:00:00 today.
                    valida_begintime = System.Convert.ToDateTime(beginTimeOfDay);
                    valida_endtime = System.Convert.ToDateTime(endTimeOfDay);


                    // An error is added if the current time is before the begin time or after the
                    // end time; both bounds count as inside. Example: with a window of 09:00:00 to
                    // 17:30:00, 17:30:00 passes and 17:30:01 fails.
                    if ((DateTime.Compare(valida_begintime, nowtime) > 0) || (DateTime.Compare(nowtime, valida_endtime) > 0))
                    {
                        // The error is tied to the bill's Id and index and is marked FatalError.
                        // The message shows the org name and the time-of-day window. A bill with
                        // two orgs outside their windows gets two errors.
                        validateContext.AddError(
     extendedDataEntity.DataEntity,
     new ValidationErrorInfo(
         "",
         extendedDataEntity.DataEntity["Id"].ToString(),
         extendedDataEntity.DataEntityIndex,
         0,
         "001",
         string.Format("超过配送组织({2})提交订单时间范围{0}-{1}，不可提交！",beginTimeOfDay,endTimeOfDay,orgname.orgname),
         "保存时检验", ErrorLevel.FatalError

         )
 );
                    }
                }
            }
        }

    }

}
