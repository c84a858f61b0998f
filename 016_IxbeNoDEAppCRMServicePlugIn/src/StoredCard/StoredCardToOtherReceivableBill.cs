/*
 * Fills in a receivable bill created from stored-card data during a bill conversion. Before
 * conversion, it runs the authorized-organization check on the selected source rows. After links
 * are created, it sets the relation organizations from the settlement organization, the cost
 * center from the settlement type, and the currency and exchange fields. Base-currency amounts are
 * set last, because that step multiplies by the exchange rate already on each bill.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.StoredCard
{
    /// <summary>
    /// 储值卡—其他应收单，单据转换插件
    /// </summary>
    [Description("储值卡—其他应收单，单据转换插件")]
    public class StoredCardToOtherReceivableBill : AbstractDECommonConvert
    {
        #region 变量        
        private string TConst_Table = "T_CRM_ADVANCEBILL";
        /// <summary>
        /// Each Key/ORM pair names one field twice: the Key form finds the field in the target
        /// metadata, and the ORM form reads the value off the bill data object.
        /// </summary>
        private string ConsignORgIdKey = "FSETTLEORGID";
        private string ConsignORgIdORM = "SETTLEORGID";
        private string AttorneyOrgIdKey = "FPAYORGID";
        private string AttorneyOrgIdORM = "FPAYORGID";
        private int BrtypeId = 108;
        #endregion

        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            //判断当前用户是否有有效授权组织
            DEConvertServiceHelper.IsCanGetValidOrgId(this.Context, e.InSelectedRowsSQL, "T_CRM_CARDJOURNALACCOUNT");
        }

        //创建链接之后
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            ExtendedDataEntity[] billHeads = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");

            Field COSTID = e.TargetBusinessInfo.GetField("FCOSTID");
            OrgField ConsignOrgCol = e.TargetBusinessInfo.GetField(ConsignORgIdKey) as OrgField;
            OrgField AttorneyOrgCol = e.TargetBusinessInfo.GetField(AttorneyOrgIdKey) as OrgField;

            //先设置货主关联组织
            List<long> ConsignIDorgId = billHeads.Select(x => x[this.ConsignORgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            // Only non-empty settlement organizations are passed, as distinct IDs. The pay
            // organization field is filled through its organization business relation.
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, billHeads, ConsignIDorgId, (Field)ConsignOrgCol, (Field)AttorneyOrgCol, AttorneyOrgCol.OrgBizRel);

            //设置成本中心
            List<long> costIdOrgId = billHeads.Select(x => x["SETTLETYPEID"] as DynamicObject).Distinct().Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).ToList();
            // Cost center IDs come from each header's settlement type. Headers with no settlement
            // type are skipped.
            DEConvertServiceHelper.SetCostId(this.Context, billHeads, costIdOrgId, COSTID);

            //设置结算币别相关的字段；
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(this.Context, billHeads, e.TargetBusinessInfo, "FMAINBOOKSTDCURRID", "CURRENCYID", "FEXCHANGETYPE", "ExchangeRate", this.ConsignORgIdORM);
            SetBaseAmount(billHeads);
        }


        /// <summary>
        /// Converts foreign amounts to base currency on the header and on every FEntity row by
        /// multiplying by the header rate. For example, AMOUNTFOR 100 at rate 6.5 sets AMOUNT and
        /// NOTAXAMOUNT to 650, and each row's AMOUNTFOR_D is scaled by that same header rate.
        /// </summary>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            for (int i = 0; i < bills.Length; i++)
            {
                var bill = bills[i].DataEntity;
                decimal totalAmt = Convert.ToDecimal(bill["AMOUNTFOR"]);
                decimal exchangRate = Convert.ToDecimal(bill["EXCHANGERATE"]); //币别汇率
                decimal baseTotalAmt = totalAmt * exchangRate;
                bill["AMOUNT"] = baseTotalAmt;
                bill["NOTAXAMOUNT"] = baseTotalAmt;

                DynamicObjectCollection entity = (DynamicObjectCollection)bill["FEntity"];
                foreach (var row in entity)
                {
                    decimal entryAmt = Convert.ToDecimal(row["AMOUNTFOR_D"]);
                    decimal entryBaseAmt = entryAmt * exchangRate;
                    row["NOTAXAMOUNT_D"] = entryBaseAmt;
                    row["AMOUNT_D"] = entryBaseAmt;
                }
            }
        }
    }
}
