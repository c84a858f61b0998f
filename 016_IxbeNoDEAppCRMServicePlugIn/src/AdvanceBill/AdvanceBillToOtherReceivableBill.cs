/*
 * Converts the advance-receipt bill into the other-receivable bill, filling head organisation,
 * customer, cost item, currency and base-currency amounts after links are created.
 * OnAfterCreateLink collects ids from the target heads and calls the shared helper in a fixed
 * order: pay organisation from settlement organisation, customer for category-49 settlement types,
 * cost item from settlement types, then currency and exchange rate. SetBaseAmount runs last
 * because it multiplies by the rate set just before it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.AdvanceBill
{
    /// <summary>
    ///签单协议预收单—其他应收单 单据转换插件
    /// </summary>
    [Description("签单协议预收单—其他应收单，单据转换插件")]
    public class AdvanceBillToOtherReceivableBill : AbstractDECommonConvert
    {
        #region 常量
        private String EntityOrm = "FEntity";
        private string TConst_Table = "T_CRM_ADVANCEBILL";
        private string ConsignORgIdKey = "FSETTLEORGID";
        private string ConsignORgIdORM = "SETTLEORGID";
        private string AttorneyOrgIdKey = "FPAYORGID";
        private string AttorneyOrgIdORM = "FPAYORGID";
        #endregion

        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            string strSql = e.InSelectedRowsSQL;

            // A selection key carrying the entry prefix is stripped from the SQL text, e.g.
            // FEntity_FEntryID becomes FEntryID.
            if (e.PkKey == EntityOrm + "_FEntryID")
            {
                strSql = strSql.Replace(EntityOrm + "_FEntryID", "FEntryID");
            }
            // Passes the selection SQL and the advance-bill table name to the shared helper.
            DEConvertServiceHelper.IsCanGetValidOrgId(Context, e.InSelectedRowsSQL, TConst_Table);
        }

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            // 设置收款组织
            ExtendedDataEntity[] aryBill = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            // Both fields are cast to OrgField; the pay-organisation field's OrgBizRel is read
            // below, so that field must exist on the target form as an OrgField.
            OrgField ConsignOrgField = e.TargetBusinessInfo.GetField(ConsignORgIdKey) as OrgField;
            OrgField AttorneyOrgField = e.TargetBusinessInfo.GetField(AttorneyOrgIdKey) as OrgField;
            Field FCostIdField = e.TargetBusinessInfo.GetField("FCOSTID");
            Field FContactUnitField = e.TargetBusinessInfo.GetField("FCONTACTUNIT");
            // Ids of the heads' settlement organisations, skipping heads without one, feed the
            // helper that sets the related pay organisation.
            var receiveOrgIds = aryBill.Select(x => x[ConsignORgIdORM] as DynamicObject)
                .Where(p => !ObjectUtils.IsNullOrEmpty(p))
                .Distinct()
                .Select(s => Convert.ToInt64(s["Id"]))
                .ToList();
            DEConvertServiceHelper.SetRelationOrgByOrg(Context, aryBill, receiveOrgIds, ConsignOrgField, AttorneyOrgField, AttorneyOrgField.OrgBizRel);
            // Only bills whose settlement type has category 49 get a customer from their receiving
            // organisation; a bill without a settlement type is skipped. Distinct runs before
            // ToDictionary so that repeated organisation ids do not raise a duplicate-key error.
            var settleWayRecOrgId = aryBill.Where(x => !ObjectUtils.IsNullOrEmpty(x["SETTLETYPEID"]) && Convert.ToInt32(((DynamicObject)x["SETTLETYPEID"])["SETTLECATEGORY"]) == 49)
                .Select(y => Convert.ToInt64(y[ConsignORgIdORM + "_Id"])).Distinct()
               .ToDictionary(p => p, p => p);
            if (settleWayRecOrgId.Count > 0)// 结算方式：挂账单位
            {
                DEConvertServiceHelper.SetCustmorByRecOrgId(Context, aryBill.Where(x => !ObjectUtils.IsNullOrEmpty(x["SETTLETYPEID"]) && Convert.ToInt32(((DynamicObject)x["SETTLETYPEID"])["SETTLECATEGORY"]) == 49), settleWayRecOrgId, ConsignORgIdORM, ConsignORgIdORM, FContactUnitField);
            }
            // The helper receives settlement-type ids to set FCOSTID on each head; heads without a
            // settlement type contribute none.
            var costidIds = aryBill.Select(x => x["SETTLETYPEID"] as DynamicObject)
                .Where(p => !ObjectUtils.IsNullOrEmpty(p))
                .Distinct()
                .Select(s => Convert.ToInt64(s["Id"]))
                .ToList();
            DEConvertServiceHelper.SetCostId(Context, aryBill, costidIds, FCostIdField);
            
            //设置本位币、币别、兑换类型、汇率
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(Context, aryBill, e.TargetBusinessInfo
                , "FMAINBOOKSTDCURRID", "CURRENCYID", "FEXCHANGETYPE", "ExchangeRate", ConsignORgIdORM);
            // Must follow the currency step, since it reads the EXCHANGERATE that step fills.
            SetBaseAmount(aryBill);
        }
        /// <summary>
        /// Converts foreign amounts to base currency with each head's rate. For example, AMOUNTFOR
        /// 100 at EXCHANGERATE 7.2 puts 720 into AMOUNT and NOTAXAMOUNT, and each FEntity row's
        /// AMOUNTFOR_D is scaled the same way into AMOUNT_D and NOTAXAMOUNT_D.
        /// </summary>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject dyBill = bills[i].DataEntity;
                // Convert.ToDecimal turns a null amount or rate into 0, which gives 0 base
                // amounts.
                decimal amountFor = Convert.ToDecimal(dyBill["AMOUNTFOR"]);
                decimal exchangeRate = Convert.ToDecimal(dyBill["EXCHANGERATE"]);
                decimal billamount = amountFor * exchangeRate;
                dyBill["AMOUNT"] = billamount;
                dyBill["NOTAXAMOUNT"] = billamount;
                DynamicObjectCollection entitys = (DynamicObjectCollection)dyBill["FEntity"];
                foreach (DynamicObject entity in entitys)
                {
                    decimal Fee_Amount = Convert.ToDecimal(entity["AMOUNTFOR_D"]);
                    decimal FeeAmount = Fee_Amount * exchangeRate;
                    entity["NOTAXAMOUNT_D"] = FeeAmount;
                    entity["AMOUNT_D"] = FeeAmount;
                }
            }
        }
    }
}
