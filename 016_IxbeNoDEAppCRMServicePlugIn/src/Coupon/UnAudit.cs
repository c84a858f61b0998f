/*
 * Blocks un-audit of coupon rules that are still in use, and cleans up WeChat rules after a
 * successful un-audit. Before the transaction runs, a medium-2 rule with a positive reference type
 * stops the scan at once. Otherwise every selected rule ID is checked for coupons already
 * generated in T_CRM_Coupon. Either case records a failed result and cancels the operation with
 * the same message. Afterwards, each successful medium-2 rule is mapped to its coupon kind, and a
 * WeChat coupon-rule deletion is queued for it through the message queue.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using System.Linq;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Wechat;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.Coupon
{
    /// <summary>
    /// 券反审核插件
    /// </summary>
    [Description("券规则反审核操作插件")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        #region overrides

        /// <summary>
        /// 操作字段准备事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These fields are read in both the before- and after-transaction handlers.
            e.FieldKeys.Add("FReferenceType");  //引用类型
            e.FieldKeys.Add("FCouponMedium");   //券介质
            e.FieldKeys.Add("FCouponKind");     //券类型
        }

        /// <summary>
        /// 执行事务之前触发
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            bool isRefUsedOthers = false;
            string tips = string.Empty;
            List<int> paperCouponRuleIds = new List<int>();
            foreach (var item in e.SelectedRows)
            {
                var entity = item.DataEntity;
                // Medium 2 is the branch whose message speaks of electronic coupons; the other
                // branch covers paper coupons.
                if (Convert.ToInt16(entity["FCouponMedium"]) == 2)
                {
                    #region 电子券
                    // A positive reference type means another marketing activity refers to this
                    // rule; the break ends the scan at that row.
                    if (Convert.ToInt16(entity["FReferenceType"]) > 0)
                    {
                        tips = "所选券规则已被其他营销活动所引用，不允许反审核。";
                        isRefUsedOthers = true;
                        break;
                    }
                    // Both branches add the rule ID, so paperCouponRuleIds holds every scanned
                    // rule, not only paper ones.
                    paperCouponRuleIds.Add(Convert.ToInt32(entity["Id"]));
                    #endregion
                }
                else
                {
                    #region 纸质券
                    paperCouponRuleIds.Add(Convert.ToInt32(entity["Id"]));
                    #endregion
                }
            }

            bool isCouponCreated = false;//是否已经生成券
            // A reference hit sets the same cancel flag and skips the database query altogether.
            if (isRefUsedOthers)
            {
                isCouponCreated = true;
            }
            else if (paperCouponRuleIds.Count > 0)
            {
                // Joins the IDs for the SQL IN list, e.g. 5 and 8 become "5,8".
                var ids = string.Join(",", paperCouponRuleIds);
                if (HasCouponCreated(ids))
                {
                    tips = "所选券规则已经生成了券实体，不允许反审核。";
                    isCouponCreated = true;
                }
            }

            if (isCouponCreated)
            {
                // Records the failure both in the operation result and as the cancel message, so
                // the operation stops with the tip text.
                OperateResult result = new OperateResult();
                result.Message = tips;
                result.SuccessStatus = false;
                base.OperationResult.OperateResult.Add(result);
                base.OperationResult.IsSuccess = false;
                e.CancelMessage = tips;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 执行事务之后触发
        /// </summary>
        /// <param name="e"></param>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Keyed by rule ID, so repeated results for the same primary key collapse into one
            // deletion.
            Dictionary<int, int> delCouponDict = new Dictionary<int, int>();
            //反审成功则删除对应电子券的微信券规则
            if (base.OperationResult.IsSuccess)
            {
                foreach (var result in base.OperationResult.OperateResult)
                {
                    if (result.SuccessStatus)
                    {
                        // Finds the returned rows whose Id matches the result's PKValue and whose
                        // medium is 2; rows of other media are left out.
                        var entitys = from r in base.OperationResult.Rows
                                      where Convert.ToInt32(r.DataEntity["Id"]) == Convert.ToInt32(result.PKValue) && Convert.ToInt32(r.DataEntity["FCouponMedium"]) == 2
                                      select r;
                        if (entitys.Count() > 0)
                        {
                            // The coupon kind is taken from the first matching row and passed on
                            // to the deletion.
                            delCouponDict[Convert.ToInt32(result.PKValue)] = Convert.ToInt32(entitys.ElementAt(0).DataEntity["FCouponKind"]);
                        }
                    }
                }
            }

            foreach (var item in delCouponDict.Keys)
            {
                // The deletion runs later on the queue; the lambda reads delCouponDict and
                // base.Context when it executes, not when it is queued.
                WechatMessageQueue.Instance.EnqueueItem(() =>
                {
                    WechatManager.Instance.DeleteWxCouponRule(base.Context, item, delCouponDict[item]);
                });
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// 返回券是否已被发放
        /// </summary>
        /// <returns></returns>
        private bool HasCouponCreated(string ids)
        {
            // An empty list means there are no coupons to count.
            if (string.IsNullOrEmpty(ids))
            {
                return false;
            }
            // Counts coupons whose batch rule ID is in the list; a default of 0 and any count
            // above zero means coupons have been generated.
            string sql = string.Format("/*dialect*/ select COUNT(1) from T_CRM_Coupon where FBATCHRULEID in ({0})", ids);
            return DBUtils.ExecuteScalar<int>(base.Context, sql, 0) > 0;
        }

        #endregion
    }
}
