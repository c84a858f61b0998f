/*
 * Blocks unaudit and cancel of store goods request bills outside a time-of-day window set in the
 * application org's system parameters. CancelValid registers CancelValidator on the bill head and
 * loads the application org field it reads. For each bill, the validator reads FForbidCancel. When
 * that is on and at least one of FValidBeginTime and FValidEndTime is set, the current server time
 * must lie between them, or a fatal error is added for that bill.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 【门店要货申请单反审核，取消控制操作服务插件】
    /// </summary>
    [Description("门店要货申请单反审核，取消控制操作服务插件")]
    public class CancelValid : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 增加单据的校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            CancelValidator elementValidator = new CancelValidator();
            elementValidator.AlwaysValidate = true;
            elementValidator.EntityKey = "FBillHead";
            e.Validators.Add(elementValidator);
        }
        /// <summary>
        /// 准备字段的属性参数
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The validator reads ApplicationOrgId_Id from each packet, so this field must be
            // loaded here.
            e.FieldKeys.Add("FApplicationOrgId");
        }
    }
    /// <summary>
    /// 单据的反审核/取消校验器
    /// </summary>
    public class CancelValidator : AbstractValidator
    {
        public override void Validate(Kingdee.BOS.Core.ExtendedDataEntity[] dataEntities, Kingdee.BOS.Core.Validation.ValidateContext validateContext, Kingdee.BOS.Context ctx)
        {
            //当前系统时间
            DateTime advs = TimeServiceHelper.GetSystemDateTime(this.Context);
            // Converting to ToLongTimeString and parsing back keeps only the time of day on
            // today's date. The window ends get the same treatment below, so only clock times are
            // compared.
            advs = Convert.ToDateTime(advs.ToLongTimeString());
            foreach (var item in dataEntities)
            {
                //需要进行下单时间控制
                var commonService = DE.Contracts.ServiceFactory.GetLocalService<DE.Contracts.ICommonService>();
                long orgid = (long)item.DataEntity["ApplicationOrgId_Id"];

                // The default is false, so an org without this parameter is never restricted.
                var forbidCancel = DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<bool>(this.Context, orgid, "JALMEREN_SCMS_OrderSystemParameter", "FForbidCancel", false);
                if (forbidCancel)
                {
                    //开始、结束时间不同时为空
                    string beginTime = DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<string>(this.Context, orgid, "JALMEREN_SCMS_OrderSystemParameter", "FValidBeginTime", "");
                    string endTime = DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<string>(this.Context, orgid, "JALMEREN_SCMS_OrderSystemParameter", "FValidEndTime", "");
                    // When both ends are empty there is no window, and the bill passes.
                    if (!(ObjectUtils.IsNullOrEmpty(beginTime) && ObjectUtils.IsNullOrEmpty(endTime)))
                    {
                        //其中一个为空，则给默认值
                        if (ObjectUtils.IsNullOrEmpty(beginTime))
                        { beginTime = "2000-10-01 00:00:01"; }

                        // As with the begin fallback above, only the time part of this value
                        // survives the conversion below, so its date has no effect.
                        if (ObjectUtils.IsNullOrEmpty(endTime))
                        { endTime = "2020-10-01 23:59:59"; }

                        //统一时间
                        var smalldate = Convert.ToDateTime(beginTime);
                        var bigdate = Convert.ToDateTime(endTime);
                        var smalldatestr = smalldate.ToLongTimeString();
                        var bigdatestr = bigdate.ToLongTimeString();
                        smalldate = Convert.ToDateTime(smalldatestr);
                        bigdate = Convert.ToDateTime(bigdatestr);

                        // Example: with a window of 08:00:00 to 20:00:00 and a server time of
                        // 21:30:00, Compare(advs, bigdate) > 0 and the error is added. At 12:00:00
                        // neither test holds. The check does not wrap past midnight.
                        if (DateTime.Compare(smalldate, advs) > 0 || DateTime.Compare(advs, bigdate) > 0)
                        {
                            // The error is tied to the bill's Id and index, and its message shows
                            // both time strings.
                            validateContext.AddError(item.DataEntity,
                           new ValidationErrorInfo("",
                           item.DataEntity["Id"].ToString(), item.DataEntityIndex,
                           0, "001", string.Format("超过门店提交订单时间范围{0}-{1}，不可反审核不可取消！", smalldatestr, bigdatestr),
                           "保存时检验", ErrorLevel.FatalError));
                        }

                    }
                }
            }
        }
    }
}
