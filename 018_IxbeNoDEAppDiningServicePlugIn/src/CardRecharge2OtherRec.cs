/*
 * Runs when card recharge bills are pushed down to other receivable bills. When source rows are
 * selected, it passes the FEntity entry and its table name to ConvertService. After links are
 * created, it fills the target headers in a fixed order: settle org from sale org, pay org from
 * settle org, cost item from settlement type, then currency and exchange type. Last, SetBaseAmount
 * converts foreign amounts to base-currency amounts using whatever EXCHANGERATE each header holds
 * at that point.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    [Description("卡充值单下推其他应收单时调用")]
    public class CardRecharge2OtherRec : AbstractConvertPlugIn
    {
        /// <summary>
        /// The choice of which source rows may be pushed is handed to ConvertService, which is
        /// given the source entry key and its table.
        /// </summary>
        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {

            base.OnInSelectedRow(e);
            ConvertService convert = new ConvertService();
            convert.ToOtherRecSelectedRow(this.Context, "FEntity", "T_TALNOVEL_CardRecharge", e);
        }
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {            
            base.OnAfterCreateLink(e);

            string saleOrgFid = "FSALEORGID";
            string saleorgIdORM = "SALEORGID";
            string settleOrgFid = "FSETTLEORGID";
            string settleOrgIdORM = "SETTLEORGID";
            string payOrgFid = "FPAYORGID";
            // The targets are the header entities of the bills being created; every later step
            // reads or writes their fields.
            var bills = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            var costIdField = e.TargetBusinessInfo.GetField("FCOSTID");
            var fSaleOrgRelationField = e.TargetBusinessInfo.GetField(saleOrgFid) as OrgField;
            var fSettleOrgRelationField = e.TargetBusinessInfo.GetField(settleOrgFid) as OrgField;
            var fPayOrgRelationField = e.TargetBusinessInfo.GetField(payOrgFid) as OrgField;

            // Only sale orgs that are set contribute. Their IDs become the source list for
            // deriving settle orgs.
            var orgIds = bills.Select(x => (x[saleorgIdORM]) as DynamicObject)
            .Where(p => !p.IsNullOrEmpty()).Distinct()
            .Select(s => Convert.ToInt64(s["Id"])).ToList();
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, bills, orgIds, fSaleOrgRelationField, fSettleOrgRelationField, fSettleOrgRelationField.OrgBizRel);
            // Settle-org IDs are read only after the previous call, so they include any settle
            // orgs that call filled in. They then drive the pay-org step.
            var settleOrgIds = bills.Select(x => x[settleOrgIdORM] as DynamicObject)
            .Where(p => !p.IsNullOrEmpty())
            .Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, bills, settleOrgIds, fSettleOrgRelationField, fPayOrgRelationField, fPayOrgRelationField.OrgBizRel);
            var settleTypeIds = bills.Where(p => p["SETTLETYPEID"] != null)
                             .Select(s => Convert.ToInt64(((DynamicObject)(s["SETTLETYPEID"]))["Id"])).Distinct().ToList();
            // The cost item lookup is skipped when no bill carries a settlement type.
            if (settleTypeIds.Count > 0)
            {
                DEConvertServiceHelper.SetCostId(this.Context, bills, settleTypeIds, costIdField);
            }
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(this.Context, bills, e.TargetBusinessInfo, "FMAINBOOKSTDCURRID", "CURRENCYID", "FEXCHANGETYPE", "ExchangeRate", settleOrgIdORM);
            //下推应收单时，单据体上其他币别金额字段需要处理
            SetBaseAmount(bills);
        }
        /// <summary>
        /// Recomputes the amount fields of each bill in place from its own foreign amount and
        /// exchange rate. The tax-free fields get the same values as the amount fields.
        /// </summary>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            //设置其他币别和基础币别的值
            for (int i = 0; i < bills.Length; i++)
            {

                var bill = bills[i].DataEntity;
                decimal amountfor = Convert.ToDecimal(bill["AMOUNTFOR"]);
                decimal exchangerate = Convert.ToDecimal(bill["EXCHANGERATE"]);
                // For example, AMOUNTFOR 100 at rate 6.5 gives AMOUNT and NOTAXAMOUNT of 650. A
                // missing rate converts to 0, which zeroes both.
                decimal baseMountFor = amountfor * exchangerate;

                bill["AMOUNT"] = baseMountFor;
                bill["NOTAXAMOUNT"] = baseMountFor;


                var entrys = (DynamicObjectCollection)bill["FEntity"];
                foreach (var entry in entrys)
                {
                    var entryAmoutFor = Convert.ToDecimal(entry["AMOUNTFOR_D"]);
                    var entryBaseAmount = entryAmoutFor * exchangerate;

                    // An entry with AMOUNTFOR_D 40 at rate 6.5 keeps 40 as NOTAXAMOUNTFOR and gets
                    // 260 for both NOTAXAMOUNT_D and AMOUNT_D.
                    entry["NOTAXAMOUNTFOR"] = entryAmoutFor;
                    entry["NOTAXAMOUNT_D"] = entryBaseAmount;
                    entry["AMOUNT_D"] = entryBaseAmount;


                }


            }
        }

    }
}
