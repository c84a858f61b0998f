/*
 * Turns store goods-request bills into AP_PAYBILL payment bills through the ApplyGoolsToPayBill
 * conversion rule, using the base bill-producing class. The two init overrides fill the base
 * dictionaries: one maps each org key to a target form and rule, the other maps source bill ids to
 * the target form. IsCanReduceBill decides per bill. A bill qualifies only when PayState is "1",
 * no payment row has receipt org id 0, and the org's IsAutoCreatePayBill parameter is true.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    #region 自动生成付款单
    /// <summary>
    /// 自动生成付款单
    /// </summary>
    [Description("门店要货申请单审核自动生成付款单")]
    public class AutoCreatePayBill : AbstractOperationProduceBill
    {
        /// <summary>
        /// 配置转单规则
        /// </summary>
        protected string convertRuleId = "ApplyGoolsToPayBill";

        /// <summary>
        /// 初始化转单规则
        /// </summary>
        public override void OnInitTargetBillWithConvertRuleDic(long lngOrg = -1)
        {
            base.OnInitTargetBillWithConvertRuleDic(lngOrg);
            string formId = this.BusinessInfo.GetForm().Id;
            // Clearing after the base call leaves just one mapping: the given org key to
            // AP_PAYBILL with this rule.
            TargetBillWithCoventRuleDic.Clear();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("AP_PAYBILL", this.convertRuleId);
            this.TargetBillWithCoventRuleDic.Add(lngOrg, dic);
        }

        /// <summary>
        /// 初始化源单和目标单的对应关系
        /// </summary>
        public override void OnInitSourceIDWithTargetBillFormIdDic(DynamicObject[] objs, long lngOrg = -1)
        {
            this.SourceIDWithTargetBillFormIdDic.Clear();
            Dictionary<long, string> dic = new Dictionary<long, string>();
            foreach (DynamicObject obj in objs)
            {
                // Only bills with PayState "1" get an entry; other bills are not paired with the
                // payment bill form.
                String receiptOrgId = System.Convert.ToString(obj["PayState"]);
                if (receiptOrgId.Equals("1"))
                {
                    DynamicObjectCollection errCollection = obj["FPaymentEntity"] as DynamicObjectCollection;

                    // A single payment row whose ReceiptOrgId_Id is 0 excludes the whole bill.
                    bool hasMyExcepttion = errCollection.Any(e => Convert.ToInt32(e["ReceiptOrgId_Id"]) == 0);
                    if (!hasMyExcepttion)
                    {
                        long billId = System.Convert.ToInt64(obj["ID"]);
                        dic.Add(billId, "AP_PAYBILL");
                    }
                }
            }
            // The dictionary is added even when empty, under the same org key used for the convert
            // rule.
            this.SourceIDWithTargetBillFormIdDic.Add(lngOrg, dic);
        }
        public override void OnPreparePropertys(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            // FReceiptOrgId and FPayState are read by the two overrides above, and
            // FApplicationOrgId selects the parameter set in IsCanReduceBill.
            e.FieldKeys.Add("FReceiptOrgId");
            e.FieldKeys.Add("FApplicationOrgId");
            e.FieldKeys.Add("FPayState");
        }
        /// <summary>
        /// 根据门店订货系统参数判断是否自动生成付款单
        /// </summary>
        public override bool IsCanReduceBill(Dictionary<long, Tuple<bool, int, int>> OrgIDCanReduceBillDic, DynamicObject obj, long lngOrg = -1)
        {
            bool result = true;
            string payState = System.Convert.ToString(obj["PayState"]);
            if (payState.Equals("1"))
            {
                ISystemParameterService parameterService = ServiceFactory.GetSystemParameterService(this.Context);
                long orgId = System.Convert.ToInt64(obj["ApplicationOrgId_Id"]);
                DynamicObject parameter = parameterService.Load(this.Context, orgId, 0L, "JALMEREN_SCMS_OrderSystemParameter", 0L, true);
                // A missing parameter object counts as not enabled, so the bill is not converted.
                result = parameter != null && System.Convert.ToBoolean(parameter["IsAutoCreatePayBill"]); //获取配置参数值
            }
            else
            {
                result = false;
            }
            return result;
        }

        protected override bool IsValidPermission()
        {
            // Reports false to the base class for its permission check.
            return false;
        }

    }
    #endregion 自动生成付款单
}
