/*
 * After the audit transaction, turns each successfully audited coupon rule whose FCouponMedium is
 * 2 into a WechatCouponEntity. For each one it queues a WechatManager call that creates the
 * matching WeChat coupon rule. OnPreparePropertys loads every field the mapping reads.
 * AfterExecuteOperationTransaction matches each successful OperateResult to its row by primary
 * key, works out the end date and discount values, and collects the entities. Enqueueing starts
 * only after the whole list is built, so an exception while mapping any rule stops the method
 * before anything is queued.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.Core.Wechat.Entity;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.Coupon
{
    /// <summary>
    /// 券规则,审核插件
    /// </summary>
    [Description("券规则审核操作插件")]
    public class Audit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 重写OnPreparePropertys方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FCouponMedium");
            e.FieldKeys.Add("FCouponKind");
            e.FieldKeys.Add("FName");
            e.FieldKeys.Add("FEnableType");
            e.FieldKeys.Add("FApplyEndDate");
            e.FieldKeys.Add("FDays");
            e.FieldKeys.Add("FEndTime");
            e.FieldKeys.Add("FPublishDate");
            e.FieldKeys.Add("FDiscRate");
            e.FieldKeys.Add("FDenomination");
            e.FieldKeys.Add("FCouponType");
            e.FieldKeys.Add("FpublicAppId");
            e.FieldKeys.Add("FRadioValidTypeGroup");
            e.FieldKeys.Add("FRadioDynamicDateGroup");
        }

        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            System.Collections.Generic.List<WechatCouponEntity> list = new System.Collections.Generic.List<WechatCouponEntity>();
            // Nothing is queued unless the operation as a whole reports success.
            if (this.OperationResult.IsSuccess == true)
            {
                foreach (OperateResult result in this.OperationResult.OperateResult)
                {
                    if (result.SuccessStatus == true)
                    {
                        // Both the row Id and PKValue go through Convert.ToInt32 so they compare
                        // as numbers; rows with another medium give an empty match.
                        var collection = this.OperationResult.Rows.Where(r => Convert.ToInt32(r.DataEntity["Id"]) == Convert.ToInt32(result.PKValue) && Convert.ToInt32(r.DataEntity["FCouponMedium"]) == 2);

                        // Only the first matching row is used.
                        if (collection.Count() > 0)
                        {
                            DynamicObject entity = collection.ElementAt(0).DataEntity;
                            DateTime endDate = new DateTime();
                            // With FEnableType 1, the end is FEndTime, unless FRadioValidTypeGroup
                            // is "2" and FRadioDynamicDateGroup is "1"; in that case it is twenty
                            // years from the current time.
                            if (Convert.ToInt32(entity["FEnableType"]) == 1)
                            {
                                if (Convert.ToString(entity["FRadioValidTypeGroup"]) == "2" && Convert.ToString(entity["FRadioDynamicDateGroup"]) == "1")
                                {
                                    endDate = DateTime.Now.AddYears(20);
                                }
                                else
                                {
                                    endDate = Convert.ToDateTime(entity["FEndTime"]);
                                }
                            }
                            else
                            {
                                // Any other FEnableType ends FDays after FPublishDate; with FDays
                                // 30 the end is thirty days past the publish date.
                                endDate = Convert.ToDateTime(entity["FPublishDate"]).AddDays(Convert.ToInt32(entity["FDays"]));
                            }
                            // Only one discount value is filled. FCouponType 1 copies
                            // FDenomination into FDiscAmt, type 2 copies FDiscRate, and the other
                            // field stays 0. For example, denomination 50 on type 1 gives FDiscAmt
                            // 50 and FDiscRate 0.
                            WechatCouponEntity coupon = new WechatCouponEntity()
                            {
                                FCouponId = Convert.ToInt32(result.PKValue),
                                FCouponName = Convert.ToString(entity["FName"]),
                                FCouponType = Convert.ToInt32(entity["FCouponType"]),
                                FBeginDate = Convert.ToDateTime(entity["FPublishDate"]),
                                FEndDate = endDate,
                                FDiscAmt = Convert.ToInt32(entity["FCouponType"]) == 1 ? Convert.ToDecimal(entity["FDenomination"]) : 0,
                                FDiscRate = Convert.ToInt32(entity["FCouponType"]) == 2 ? Convert.ToDecimal(entity["FDiscRate"]) : 0,
                                FPublicId = entity["FpublicAppId"].ToString()
                            };

                            list.Add(coupon);
                        }
                    }
                }
                foreach (WechatCouponEntity item in list)
                {
                    // Each loop iteration has its own item variable, so every queued delegate
                    // sends its own coupon.
                    WechatMessageQueue.Instance.EnqueueItem(() =>
                    {
                        WechatManager.Instance.CreateWxCouponRule(Context, item);
                    });

                }
            }
        }
    }



}
