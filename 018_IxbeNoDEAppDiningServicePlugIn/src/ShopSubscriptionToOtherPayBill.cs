/*
 * Fills in the other payable bills created when retail bills are pushed down, after the conversion
 * links them. The settlement organisation is derived from the purchase organisation, and then the
 * payment organisation from the settlement organisation. Bills whose settlement type has category
 * 49 get a default contact unit. Each bill then gets a cost item from its settlement type,
 * currency and exchange settings keyed by the settlement organisation, and finally base-currency
 * amounts. Each step reads what the earlier steps wrote onto the same header objects, so the order
 * of calls in OnAfterCreateLink matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Business;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    /// <summary>
    /// 零售账单下推其他应付单时调用
    /// </summary>
    [Description("POS账单下推其他应付单时调用")]
    public class ShopSubscriptionToOtherPayBill : AbstractConvertPlugIn
    {
        /// <summary>
        /// 购货组织
        /// </summary>
        private string ConsignORgIdKey = "FPURCHASEORGID";
        /// <summary>
        /// Each ...Key string is the field key used to fetch field metadata, while the matching
        /// ...ORM string is the property name read from a bill's data entity.
        /// </summary>
        private string ConsignORgIdORM = "PURCHASEORGID";

        /// <summary>
        /// 结算组织
        /// </summary>
        private string SettleOrgIdKey = "FSETTLEORGID";
        private string SettleOrgIdORM = "SETTLEORGID";

        /// <summary>
        /// 付款组织
        /// </summary>
        private string AttorneyOrgIdKey = "FPAYORGID";
        private string AttorneyOrgIdORM = "FPAYORGID";

        /// <summary>
        /// 单据转换时
        /// </summary>
        /// <param name="e"></param>
        /// <remarks></remarks>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);

            // Header rows of every target bill. All later steps read and write these same objects.
            ExtendedDataEntity[] bills = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");

            //付款类型
            Field payType = e.TargetBusinessInfo.GetField("FCOSTID");
            //购货组织
            OrgField consignOrgField = e.TargetBusinessInfo.GetField(this.ConsignORgIdKey) as OrgField;
            //结算组织
            OrgField settleOrgField = e.TargetBusinessInfo.GetField(this.SettleOrgIdKey) as OrgField;
            //付款组织
            OrgField payOrgField = e.TargetBusinessInfo.GetField(this.AttorneyOrgIdKey) as OrgField;
            //往来单位
            Field contactUnitField = e.TargetBusinessInfo.GetField("FCONTACTUNIT");



            // Distinct purchase organisation Ids. Bills with no purchase organisation add nothing.
            List<long> consignOrgID = bills.Where(x => !ObjectUtils.IsNullOrEmpty(x[this.ConsignORgIdORM] as DynamicObject)).Select(x => x[this.ConsignORgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();

            // Fills the settlement organisation from the purchase organisation through the
            // settlement field's organisation business relation.
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, bills, consignOrgID, consignOrgField, settleOrgField, settleOrgField.OrgBizRel);
            List<long> settleOrgID = bills.Where(x => !ObjectUtils.IsNullOrEmpty(x[this.SettleOrgIdORM] as DynamicObject)).Select(x => x[this.SettleOrgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, bills, settleOrgID, settleOrgField, payOrgField, payOrgField.OrgBizRel);
            // Only bills whose settlement type has category 49 get a default customer. Each
            // purchase organisation Id maps to itself, and Distinct runs before ToDictionary, so
            // duplicate Ids cannot throw. A bill with no settlement type is skipped here.
            Dictionary<long, long> settleDic = bills.Where(x => x["SETTLETYPEID"] != null && Convert.ToInt32(((DynamicObject)x["SETTLETYPEID"])["SETTLECATEGORY"]) == 49)
                                                 .Select(y => Convert.ToInt64(y[this.ConsignORgIdORM + "_Id"]))
                                                 .Distinct()
                                                 .ToDictionary(p => p, p => p);

            // Skips the customer lookup when no bill has a settlement type of category 49.
            if (settleDic.Count > 0)
            {
                /* 设置默认客户 */
                DEConvertServiceHelper.SetCustmorByRecOrgId(this.Context,
                   bills.Where(x => x["SETTLETYPEID"] != null && Convert.ToInt32(((DynamicObject)x["SETTLETYPEID"])["SETTLECATEGORY"]) == 49),
                   settleDic, this.SettleOrgIdORM, this.SettleOrgIdORM, contactUnitField);
            }

            /* 表头付款类型 */
            List<long> settleTypeID = bills.Where(x => !ObjectUtils.IsNullOrEmpty(x["SETTLETYPEID"] as DynamicObject)).Select(x => x["SETTLETYPEID"] as DynamicObject).Distinct().Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).ToList();
            // Header cost item set from the bills' settlement type Ids.
            DEConvertServiceHelper.SetCostId(this.Context, bills, settleTypeID, payType);
            // Currency, exchange type and exchange rate, passed the main book currency field and
            // keyed by the settlement organisation filled above.
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(this.Context, bills, e.TargetBusinessInfo,
                "FMAINBOOKSTDCURRID", "CURRENCYID","FEXCHANGETYPE", "ExchangeRate", this.SettleOrgIdORM);

            // Runs last, after the currency and exchange-rate step, because the amounts are scaled
            // by the header exchange rate.
            SetBaseAmount(bills);
        }

        /// <summary>
        /// 设置金额等
        /// </summary>
        /// <param name="bills"></param>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            // Worked example: a header total of 100 at rate 6.5 gives 650, written to both the
            // base total and the no-tax amount. No tax split is made and nothing is rounded.
            // Convert.ToDecimal turns a null rate into 0, which makes every amount 0.
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject dataEntity = bills[i].DataEntity;
                decimal totalAmount = Convert.ToDecimal(dataEntity["TOTALAMOUNTFOR_P"]); //实得应退总额（交易）
                decimal exchangeRate = Convert.ToDecimal(dataEntity["EXCHANGERATE"]);//汇率
                decimal amount = totalAmount * exchangeRate;//本位币
                dataEntity["TOTALAMOUNTFOR_H"] = amount;//价税合计（本位币）
                dataEntity["NOTAXAMOUNT"] = amount;//不含税金额

                // Each entry row gets its own transaction total times the header rate, in both the
                // no-tax and the total fields. A row of 40 at rate 6.5 gets 260 in each.
                DynamicObjectCollection operationDatas = (DynamicObjectCollection)dataEntity["FEntity"];
                foreach (DynamicObject operationData in operationDatas)
                {
                    decimal TOTALAMOUNTFOR = Convert.ToDecimal(operationData["TOTALAMOUNTFOR"]);
                    decimal TOTALAMOUNTBASE = TOTALAMOUNTFOR * exchangeRate;
                    operationData["NOTAXAMOUNT"] = TOTALAMOUNTBASE; //不含税金额
                    operationData["TOTALAMOUNT"] = TOTALAMOUNTBASE; //价税合计
                }
            }
        }
    }
}
