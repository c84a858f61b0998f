/*
 * Turns account-balance withdrawal bills into payment bills and receipt bills. Once a target bill
 * is linked to its sources, each converter clears the entry rows the conversion produced, sums the
 * withdrawal amounts of the distinct linked source bills in one query, and writes that total into
 * one new entry row with a fixed settlement type and purpose. It then takes the counterparty from
 * the newest source bill that has one, a customer for payments and a supplier for receipts. That
 * counterparty goes into both the unit field and the contact-unit field of the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Core.PlugInProxy;
using System.ComponentModel;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.WithdrawCashBill
{
    /// <summary>
    /// 公共单据转换插件
    /// </summary>
    [HotUpdate]
    public abstract class AbstractWithdrawCashConvert : AbstractCommonConvert
    {
        // 结算类型
        private long settleType = 1;// 现金
        /// <summary>
        /// Settlement type id that both converters write to every entry row they create; it stays 1
        /// because nothing in these classes changes it and there is no setter.
        /// </summary>
        protected long SettleType
        {
            get { return this.settleType; }
        }

        /// <summary>
        /// 得到源单信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sourceEntry"></param>
        /// <returns></returns>
        protected override DynamicObjectCollection GetSourceBill(Context ctx, DynamicObjectCollection sourceEntry)
        {
            // Collects each linked source bill id once, so duplicate link rows for the same source
            // bill add nothing to the IN list below.
            List<long> sourceIds = new List<long>();
            foreach (DynamicObject entry in sourceEntry)
            {
                var sourceId = Convert.ToInt32(entry["SRCBILLID"]);
                if (!sourceIds.Contains(sourceId))
                {
                    sourceIds.Add(sourceId);
                }
            }
            StringBuilder sbSelect = new StringBuilder();
            // An aggregate without GROUP BY always returns exactly one row, however many source
            // bills are linked. For example, bills 101 and 102 with withdrawal amounts 50 and 30
            // give one row with FWITHDRAWAMOUNT 80. If no bill matches, that row holds a database
            // null.
            sbSelect.AppendLine(string.Format(@"SELECT SUM(FWITHDRAWAMOUNT) FWITHDRAWAMOUNT FROM T_MOB_WithdrawCash WHERE FID IN ({0}) ", string.Join(",", sourceIds)));
            return DBUtils.ExecuteDynamicObject(ctx, sbSelect.ToString());
        }
    }

    /// <summary>
    /// 账户余额提现单转付款单
    /// </summary>
    [HotUpdate]
    [Description("账户余额提现单—付款单，单据转换插件")]
    public class WithdrawCashBillToPayBillConvert : AbstractWithdrawCashConvert
    {
        /// <summary>
        /// Purpose id written to FPURPOSEID on the created payment entry row; the receipt converter
        /// writes a different id.
        /// </summary>
        private const long purposeId = 20021; // 余额提现

        /// <summary>
        /// Replaces the entry rows of each linked payment bill with a single total row, then fills
        /// the counterparty fields of the header.
        /// </summary>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            // One header-level entity for each target payment bill produced by this conversion.
            var dataEntities = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");

            var modelProxy = GetModelProxy(e);
            foreach (var dataEntity in dataEntities)
            {
                // Points the model proxy at this bill, so the row creation and header writes below
                // act on it.
                modelProxy.DataObject = dataEntity.DataEntity;
                // 清空付款单关联明细
                var payBillEntry = dataEntity.DataEntity["PAYBILLENTRY"] as DynamicObjectCollection;
                // Clearing first makes the loop's rows start at index 0, so payBillEntry[i] refers
                // to the row just created rather than a row left over from the conversion.
                if (payBillEntry != null && payBillEntry.Count > 0)
                {
                    payBillEntry.Clear();
                }
                // These link rows carry the SRCBILLID of each source withdrawal bill; they are
                // left intact and drive both lookups below.
                var payBillSrcEntry = dataEntity.DataEntity["PAYBILLSRCENTRY"] as DynamicObjectCollection;
                var srcBill = GetSourceBill(Context, (DynamicObjectCollection)payBillSrcEntry);
                // 单据体赋值 
                int i = 0;
                // Runs once, because GetSourceBill returns a single aggregate row.
                foreach (var item in srcBill)
                {
                    var entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("PAYBILLENTRY", StringComparison.OrdinalIgnoreCase));
                    // Adds the entry row at position i through the model proxy; the lines below
                    // then fill it by direct index.
                    modelProxy.CreateNewEntryRow(entity, i);
                    payBillEntry[i]["PAYTOTALAMOUNTFOR"] = item["FWITHDRAWAMOUNT"];
                    // The same base-class value applies to every row and every bill.
                    var settleTypeId = SettleType;
                    SetBillEntryField(this.Context, (BaseDataField)e.TargetBusinessInfo.GetField("FSETTLETYPEID"), payBillEntry[i], settleTypeId);
                    SetBillEntryField(this.Context, (BaseDataField)e.TargetBusinessInfo.GetField("FPURPOSEID"), payBillEntry[i], purposeId);
                    i++;
                }

                // Customer tied to the withdrawal organization of the newest qualifying source
                // bill, or 0 when none qualifies.
                var settleOrgCustId = GetSourceBillOrgCustID(Context, (DynamicObjectCollection)payBillSrcEntry);
                var payUnitId = settleOrgCustId;
                // The same customer becomes both the receiving unit and the contact unit.
                SetBillHeadField(this.Context, modelProxy, (BaseDataField)e.TargetBusinessInfo.GetField("FRECTUNIT"), "RECTUNIT", payUnitId);
                var contactUnitId = settleOrgCustId;
                SetBillHeadField(this.Context, modelProxy, (BaseDataField)e.TargetBusinessInfo.GetField("FCONTACTUNIT"), "CONTACTUNIT", contactUnitId);
            }
        }

        /// <summary>
        /// 得到源单提现组织对应的客户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sourceEntry"></param>
        /// <returns></returns>
        protected override long GetSourceBillOrgCustID(Context ctx, DynamicObjectCollection sourceEntry)
        {
            List<long> sourceIds = new List<long>();
            foreach (DynamicObject entry in sourceEntry)
            {
                var sourceId = Convert.ToInt32(entry["SRCBILLID"]);
                if (!sourceIds.Contains(sourceId))
                {
                    sourceIds.Add(sourceId);
                }
            }
            StringBuilder sbSelect = new StringBuilder();
            // The LEFT JOIN plus the IS NOT NULL filter keeps only source bills whose non-zero
            // withdrawal organization has a matching customer; ordering by FDATE descending picks
            // the newest of them. For example, an earlier bill A with customer 500 and a later
            // bill B with customer 700 give 700; if B's organization had no customer, A's 500
            // comes back.
            sbSelect.AppendLine(string.Format(@"
SELECT TOP 1 BC.FCUSTID
FROM T_MOB_WithdrawCash WC
LEFT JOIN T_BD_CUSTOMER BC ON BC.FCORRESPONDORGID=WC.FWITHDRAWCASHORGID AND WC.FWITHDRAWCASHORGID!=0 
WHERE BC.FCUSTID IS NOT NULL AND WC.FID IN ({0})
ORDER BY WC.FDATE DESC
", string.Join(",", sourceIds)));
            var dbobjs = DBUtils.ExecuteDynamicObject(ctx, sbSelect.ToString());
            if (dbobjs.Count > 0)
            {
                return Convert.ToInt64(dbobjs[0]["FCUSTID"]);
            }
            // No source bill matched, and the caller writes this 0 to the header fields as it is.
            return 0;
        }
    }

    /// <summary>
    /// 账户余额提现单转收款单
    /// </summary>
    [HotUpdate]
    [Description("账户余额提现单—收款单，单据转换插件")]
    public class WithdrawCashBillToRecBillConvert : AbstractWithdrawCashConvert
    {
        /// <summary>
        /// Purpose id written to FPURPOSEID on the created receipt entry row.
        /// </summary>
        private const long purposeId = 20016; // 余额提现

        /// <summary>
        /// Mirrors the payment converter for receipt bills, with the same clearing and single total
        /// row; the counterparty here is a supplier found through the paying organization.
        /// </summary>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            var dataEntities = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");

            var modelProxy = GetModelProxy(e);
            foreach (var dataEntity in dataEntities)
            {
                modelProxy.DataObject = dataEntity.DataEntity;

                // 清空收款单关联明细
                var receiveBillEntry = dataEntity.DataEntity["RECEIVEBILLENTRY"] as DynamicObjectCollection;
                // As in the payment converter, clearing keeps index i aligned with the rows
                // created below.
                if (receiveBillEntry != null && receiveBillEntry.Count > 0)
                {
                    receiveBillEntry.Clear();
                }
                var receiveBillSrcEntry = dataEntity.DataEntity["RECEIVEBILLSRCENTRY"] as DynamicObjectCollection;
                var srcBill = GetSourceBill(Context, (DynamicObjectCollection)receiveBillSrcEntry);
                // 单据体赋值 
                int i = 0;
                foreach (var item in srcBill)
                {
                    var entity = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("RECEIVEBILLENTRY", StringComparison.OrdinalIgnoreCase));
                    modelProxy.CreateNewEntryRow(entity, i);
                    receiveBillEntry[i]["RECTOTALAMOUNTFOR"] = item["FWITHDRAWAMOUNT"];
                    var settleTypeId = SettleType;
                    SetBillEntryField(this.Context, (BaseDataField)e.TargetBusinessInfo.GetField("FSETTLETYPEID"), receiveBillEntry[i], settleTypeId);
                    SetBillEntryField(this.Context, (BaseDataField)e.TargetBusinessInfo.GetField("FPURPOSEID"), receiveBillEntry[i], purposeId);
                    i++;
                }

                // Supplier tied to the paying organization of the newest qualifying source bill,
                // or 0; it is written as both the paying unit and the contact unit.
                var settleOrgSupplierId = GetSourceBillOrgSupplierID(Context, (DynamicObjectCollection)receiveBillSrcEntry);
                var payUnitId = settleOrgSupplierId;
                SetBillHeadField(this.Context, modelProxy, (BaseDataField)e.TargetBusinessInfo.GetField("FPAYUNIT"), "PAYUNIT", payUnitId);
                var contactUnitId = settleOrgSupplierId;
                SetBillHeadField(this.Context, modelProxy, (BaseDataField)e.TargetBusinessInfo.GetField("FCONTACTUNIT"), "CONTACTUNIT", contactUnitId);
            }
        }

        /// <summary>
        /// 得到源单付款组织对应的供应商
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sourceEntry"></param>
        /// <returns></returns>
        protected override long GetSourceBillOrgSupplierID(Context ctx, DynamicObjectCollection sourceEntry)
        {
            List<long> sourceIds = new List<long>();
            foreach (DynamicObject entry in sourceEntry)
            {
                var sourceId = Convert.ToInt32(entry["SRCBILLID"]);
                if (!sourceIds.Contains(sourceId))
                {
                    sourceIds.Add(sourceId);
                }
            }
            StringBuilder sbSelect = new StringBuilder();
            // Works like the customer lookup, but matches suppliers on the paying organization
            // FPAYORGID instead of the withdrawal organization; the newest source bill by FDATE
            // that has a supplier wins.
            sbSelect.AppendLine(string.Format(@"
SELECT TOP 1 BS.FSUPPLIERID
FROM T_MOB_WithdrawCash WC
LEFT JOIN T_BD_SUPPLIER BS ON BS.FCORRESPONDORGID=WC.FPAYORGID AND WC.FPAYORGID!=0 
WHERE BS.FSUPPLIERID IS NOT NULL AND WC.FID IN ({0})
ORDER BY WC.FDATE DESC
", string.Join(",", sourceIds)));
            var dbobjs = DBUtils.ExecuteDynamicObject(ctx, sbSelect.ToString());
            if (dbobjs.Count > 0)
            {
                return Convert.ToInt64(dbobjs[0]["FSUPPLIERID"]);
            }
            // No source bill's paying organization has a matching supplier.
            return 0;
        }
    }
}
