/*
 * Before the forbid transaction runs, checks each selected coupon rule and cancels the operation
 * at the first one that may not be forbidden. Only rules with FCouponMedium 2 and a positive
 * FReferenceType are checked. Type 2 is refused outright; type 1 is checked through
 * WechatManager.CrmQuoteResult, whose errcode and status decide the outcome. Each refusal adds a
 * failed OperateResult, marks the operation unsuccessful, sets the cancel message and returns, so
 * later rows are not examined.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.Core.Wechat.Entity;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.Coupon
{
    /// <summary>
    /// 微官网基础信息-券规则,禁用插件
    /// </summary>
    [Description("券规则禁用操作插件")]
    public class Forbid : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 重写OnPreparePropertys方法
        /// </summary>
        /// <param name="e"></param>      
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Loads the two fields the check below reads.
            e.FieldKeys.Add("FReferenceType");
            e.FieldKeys.Add("FCouponMedium");          
        }


        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {         
            foreach (ExtendedDataEntity enry in e.SelectedRows)
            {
                var dataobj = enry.DataEntity;
                // Rules of another medium, or with FReferenceType 0 or below, pass without a
                // check; so does any type above 2, which matches neither branch.
                if (Convert.ToInt16(dataobj["FCouponMedium"]) ==2 && Convert.ToInt16(dataobj["FReferenceType"]) > 0)
                {
                    if (Convert.ToInt16(dataobj["FReferenceType"]) == 2)
                    {
                        OperateResult operateResult = new OperateResult();
                        operateResult.Message = "所选券规则已被引用，不允许禁用。";
                        operateResult.SuccessStatus = false;
                        this.OperationResult.OperateResult.Add(operateResult);
                        this.OperationResult.IsSuccess = false;                     
                        e.CancelMessage = "所选券规则已被引用，不允许禁用。";
                        e.Cancel = true;
                        // Returning here skips the remaining selected rows.
                        return;
                    }
                    else if (Convert.ToInt16(dataobj["FReferenceType"]) == 1)
                    {                        
                        string pkId= dataobj["Id"].ToString();
                        // Queries by the rule's primary key passed as a string.
                        CRMQuoteResult quoteResult = WechatManager.Instance.CrmQuoteResult(base.Context, pkId);//CRM系统接口检查券引用
                        // An errcode of "-1" refuses the forbid without looking at status.
                        if (quoteResult.errcode == "-1")
                        {
                            OperateResult operateResult = new OperateResult();
                            operateResult.Message = "所选券规则已被其他营销活动所引用，不允许禁用!";
                            operateResult.SuccessStatus = false;
                            this.OperationResult.OperateResult.Add(operateResult);
                            this.OperationResult.IsSuccess = false;
                            
                            e.CancelMessage = "所选券规则已被其他营销活动所引用，不允许禁用!";
                            e.Cancel = true;
                            return;
                        }
                        else if (quoteResult.errcode == "0")
                        {
                            // With errcode "0", status 0 or 1 refuses; any other status, for
                            // example 2, lets this rule through.
                            if (quoteResult.status != 0 && quoteResult.status != 1) 
                            {
                                // Only this row's check ends; the loop goes on with the next
                                // selected row.
                                continue;
                            }
                            else
                            {
                                OperateResult operateResult = new OperateResult();
                                operateResult.Message = "所选券规则已被其他营销活动所引用，不允许禁用。";
                                operateResult.SuccessStatus = false;
                                this.OperationResult.OperateResult.Add(operateResult);
                                this.OperationResult.IsSuccess = false;                              
                                e.CancelMessage = "所选券规则已被其他营销活动所引用，不允许禁用。";
                                e.Cancel = true;
                                return;
                            }
                        }
                        else
                        {
                            // Any errcode other than "-1" and "0", including null, cancels the
                            // operation with a generic error message.
                            OperateResult operateResult = new OperateResult();
                            operateResult.Message = "CRM返回错误!";
                            operateResult.SuccessStatus = false;
                            this.OperationResult.OperateResult.Add(operateResult);
                            this.OperationResult.IsSuccess = false;
                            e.CancelMessage = "CRM返回错误";
                            e.Cancel = true;
                            return;
                        }
                    }                                        
                }
                          
            }
        }
    }
}
