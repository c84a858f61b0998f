/*
 * Fills the header fields of the other receivable bills produced from POS bills once the
 * conversion has linked them. It derives the settlement organization from the consign
 * organization, then the payment organization from the settlement organization, through each
 * field's organization business relation. Bills whose settlement type has category 49 get their
 * contact unit set. It then sets a cost id from the settlement types and a currency and exchange
 * rate from the settlement organization. Last, it recalculates local amounts. Each helper call
 * reads values the earlier calls have written to the same header entities, so the order of the
 * steps matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    [Description("POS账单下推其他应收单时调用")]
    public class POSBillInfoToOtherReceivableBill : AbstractConvertPlugIn
    {
        //委托方组织字段标识
        string ConsignORgIdKey = "FSALEORGID";
        /// <summary>
        /// Each pair holds a field key, which is passed to GetField, and a property name, which is
        /// used to index the header data entity.
        /// </summary>
        string ConsignORgIdORM = "SALEORGID";
        //结算方组织字段标识
        string SettleOrgIdKey = "FSETTLEORGID";
        string SettleOrgIdORM = "SETTLEORGID";
        //收款方组织字段标识
        string AttorneyOrgIdKey = "FPAYORGID";
        string AttorneyOrgIdORM = "FPAYORGID";
        /// <summary>
        /// 下推生成联系单后事件
        /// </summary>
        /// <param name="e">参数</param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            // Every later step reads and writes these header entities.
            ExtendedDataEntity[] targetBills = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            Field CostIdfield = e.TargetBusinessInfo.GetField("FCOSTID");
            // 关系字段设值的时候，如果不是其下拉字段，left join子句无法自动关联到基础资料视图上。因此需要带上_Id字段
            OrgField BillSaleOrgField = e.TargetBusinessInfo.GetField(ConsignORgIdKey) as OrgField;
            OrgField BillSetteOrgField = e.TargetBusinessInfo.GetField(SettleOrgIdKey) as OrgField;
            // The OrgBizRel of the settlement and payment fields is what the helper uses to find
            // the related organization.
            OrgField BillAttOrgField = e.TargetBusinessInfo.GetField(AttorneyOrgIdKey) as OrgField;
            // The settlement organization property name is passed twice further down, alongside
            // this contact unit field.
            Field CONTACTUNIT = e.TargetBusinessInfo.GetField("FCONTACTUNIT");


            //委托方、结算方关系字段设值

            //取源单字段组织值
            List<long> SaleOrgList = targetBills.Select(post => post[ConsignORgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();

            //设置委托方关系
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, targetBills, SaleOrgList, BillSaleOrgField, BillSetteOrgField, BillSetteOrgField.OrgBizRel);

            //取源单字段组织值
            List<long> SettleOrgList = targetBills.Select(post => post[SettleOrgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();

            //设置结算方关系
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, targetBills, SettleOrgList, BillSetteOrgField, BillAttOrgField, BillAttOrgField.OrgBizRel);


            //取值并去重,设置客户
            Dictionary<long, long> CustomerDic = targetBills.Where(x => !ObjectUtils.IsNullOrEmpty(x["SETTLETYPEID"]) && Convert.ToInt32(((DynamicObject)x["SETTLETYPEID"])["SETTLECATEGORY"]) == 49)
                .Select(y => Convert.ToInt64(y[ConsignORgIdORM + "_Id"])).Distinct().ToDictionary(p => p, p => p);

            // Holds each distinct consign organization id of the category-49 bills, mapped to
            // itself. For example, qualifying bills with consign organizations 100, 100 and 200
            // give {100:100, 200:200}. When the map is empty, the customer step is skipped.
            if (CustomerDic.Count > 0)
            {
                // The same category-49 filter is applied again, so only those bills are handed to
                // the helper.
                DEConvertServiceHelper.SetCustmorByRecOrgId(this.Context, targetBills.Where(x => !ObjectUtils.IsNullOrEmpty(x["SETTLETYPEID"]) && Convert.ToInt32(((DynamicObject)x["SETTLETYPEID"])["SETTLECATEGORY"]) == 49),
                    CustomerDic, SettleOrgIdORM, SettleOrgIdORM, CONTACTUNIT);
            }


            // Despite its name, this list holds the ids of the settlement types on the headers.
            List<long> orgList = targetBills.Select(post => post["SETTLETYPEID"] as DynamicObject)
                        .Where(p => !ObjectUtils.IsNullOrEmpty(p))
                        .Distinct()
                        .Select(s => Convert.ToInt64(s["Id"])).ToList();


            // Passes the settlement type ids and the FCOSTID field for the cost id step.
            DEConvertServiceHelper.SetCostId(this.Context, targetBills, orgList, CostIdfield);

            //设置币别汇率
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(
                   this.Context,
                   targetBills,
                   e.TargetBusinessInfo,
                   "FMAINBOOKSTDCURRID",
                   "CURRENCYID",
                   "FEXCHANGETYPE",
                   "ExchangeRate",
                   SettleOrgIdORM);

            // Runs after the currency step, so it reads whatever exchange rate that step left on
            // each header.
            this.SetBaseAmount(targetBills);
        }

        /// <summary>
        /// 按发票汇率对明细的金额重算
        /// </summary>
        /// <param name="bills"></param>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {

            // Recalculates every bill with its header rate; a null amount or rate converts to 0,
            // so the result is 0.
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject dataEntity = bills[i].DataEntity;
                decimal AMOUNTFOR = Convert.ToDecimal(dataEntity["AMOUNTFOR"]);
                decimal EXCHANGERATE = Convert.ToDecimal(dataEntity["EXCHANGERATE"]);
                // For example, AMOUNTFOR 200 with EXCHANGERATE 6.5 gives AMOUNT 1300. No rounding
                // is applied.
                decimal AMOUNT = AMOUNTFOR * EXCHANGERATE;
                dataEntity["AMOUNT"] = AMOUNT;

                
                    // The tax-exclusive amount gets the same value, with no tax split.
                    dataEntity["NOTAXAMOUNT"] = AMOUNT;
                

                DynamicObjectCollection entryRows = (DynamicObjectCollection)dataEntity["FEntity"];
                foreach (DynamicObject entryRow in entryRows)
                {
                    decimal AMOUNTFOR_D = Convert.ToDecimal(entryRow["AMOUNTFOR_D"]);
                    // Each entry row uses the header rate, so a row of 50 at 6.5 becomes 325 in
                    // both fields below.
                    decimal item = AMOUNTFOR_D * EXCHANGERATE;

                    entryRow["NOTAXAMOUNT_D"] = item;
                    entryRow["AMOUNT_D"] = item;
                }
            }
        }


    }
}
