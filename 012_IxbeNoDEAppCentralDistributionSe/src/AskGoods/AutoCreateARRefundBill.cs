/*
 * Turns a store goods request bill whose pay state is "2" into a receipt refund bill
 * (AR_REFUNDBILL) through the ApplyGoolsToARRefundBill conversion rule. Two dictionaries keyed by
 * lngOrg are rebuilt on each call. One maps the target form to its rule, and the other maps each
 * qualifying source bill ID to that target. IsCanReduceBill checks each bill again against the
 * same pay state and against the IsAutoCreateARRefundBill switch in the application org's system
 * parameters. OnPreparePropertys loads the fields these checks read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.FIN.App.Core;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 【门店要货申请单取消订单时自动生成收款退款单】
    /// </summary>
    [Description("门店要货申请单取消订单时自动生成收款退款单")]
    public class AutoCreateARRefundBill : AbstractOperationProduceBill
    {
        /// <summary>
        /// 转换规则Id
        /// </summary>
        protected string convertRuleId = "ApplyGoolsToARRefundBill";
        /// <summary>
        /// 初始化目标单参数
        /// </summary>
        /// <param name="lngOrg">业务组织ID【若使用多个业务组织参数筛选，默认为-1】</param>
        public override void OnInitTargetBillWithConvertRuleDic(long lngOrg = -1)
        {
            base.OnInitTargetBillWithConvertRuleDic(lngOrg);
            string currFormId = this.BusinessInfo.GetForm().Id;
            // Emptied before adding, so repeated calls with the same lngOrg do not make Add throw
            // on a duplicate key.
            this.TargetBillWithCoventRuleDic.Clear();
            Dictionary<string, string> targetBillWithCoventRule = new Dictionary<string, string>();
            targetBillWithCoventRule.Add("AR_REFUNDBILL", this.convertRuleId);  //应收退款单及转换规则Id
            this.TargetBillWithCoventRuleDic.Add(lngOrg, targetBillWithCoventRule);
        }

        /// <summary>
        /// 初始化源单Id-目标单标识字典
        /// </summary>
        /// <param name="objs">数据包</param>
        /// <param name="lngOrg">业务组织ID【若使用多个业务组织参数筛选，默认为-1】</param>
        public override void OnInitSourceIDWithTargetBillFormIdDic(DynamicObject[] objs, long lngOrg = -1)
        {
            // Rebuilt from scratch, so bills from an earlier call never linger in the map.
            this.SourceIDWithTargetBillFormIdDic.Clear();
            Dictionary<long, string> sourceIDWithTargetBillFormId = new Dictionary<long, string>();
            foreach (var obj in objs)
            {
                //支付状态为2时生成收款退款单，其他状态不生成单据
                var paystate = Convert.ToString(obj["PayState"]);
                // Convert.ToString gives an empty string for a null pay state, which fails this
                // comparison.
                if (paystate.Equals("2"))
                {
                    var rowsey = obj["FPaymentEntity"] as DynamicObjectCollection;
                    // This is true if any payment entry row has a receipt org of 0, and a single
                    // such row excludes the bill. With no entry rows Any returns false, so the
                    // bill is included.
                    var receiveorg = rowsey.Any(e => Convert.ToInt32(e["ReceiptOrgId_Id"]) == 0);
                    if (!receiveorg)
                    {
                        //收款组织均不为0时生成收款退款单
                        long objId = Convert.ToInt64(obj["ID"]);
                        // Add throws on a repeated ID, so objs must not carry the same bill twice.
                        sourceIDWithTargetBillFormId.Add(objId, "AR_REFUNDBILL");
                    }
                }
            }
            this.SourceIDWithTargetBillFormIdDic.Add(lngOrg, sourceIDWithTargetBillFormId);
        }       
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            // Without these keys the packets would not hold the receipt org, application org and
            // pay state read above and below.
            e.FieldKeys.Add("FReceiptOrgId");
            e.FieldKeys.Add("FApplicationOrgId");
            e.FieldKeys.Add("FPayState");
        }
        #region 重写父类方法
        /// <summary>
        /// 重写判断此单据能否生成下游单据方法
        /// </summary>
        /// <param name="OrgIDCanReduceBillDic">各财务组织已使用的【单据体单据数量、单据体行数量、单据体的组织数量】</param>
        /// <param name="obj">【原始单据】</param>
        /// <param name="lngOrg">业务组织Id【用在下推的时候分别用单据的业务组织ID进行判断】</param>
        /// <returns>能生成下游单据返回true</returns>
        public override bool IsCanReduceBill(Dictionary<long, Tuple<bool, int, int>> OrgIDCanReduceBillDic, DynamicObject obj, long lngOrg = -1)
        {
            bool result = true;
            //获取支付状态
            string paystate = Convert.ToString(obj["PayState"]);
            //支付状态为2时生成收款退款单，其他状态弃用
            if (paystate.Equals("2"))
            {
                ISystemParameterService paramService = ServiceFactory.GetSystemParameterService(this.Context);
                //业务组织
                long orgId = Convert.ToInt64(obj["ApplicationOrgId_Id"]);
                // Fetches the parameter object for the application org. A null result makes the
                // expression below false.
                DynamicObject odrerPara = paramService.Load(this.Context, orgId, 0, "JALMEREN_SCMS_OrderSystemParameter", 0, true);
                // A null IsAutoCreateARRefundBill value converts to false, so creation needs the
                // switch explicitly on.
                result = odrerPara != null && Convert.ToBoolean(odrerPara["IsAutoCreateARRefundBill"]);
            }
            else {
                // Every pay state except "2" returns false here without loading parameters.
                result = false;
            }

            return result;
        }
        protected override bool IsValidPermission()
        {
            // Returns false to the base class's permission query in all cases.
            return false;
        }
        #endregion
    }
}
