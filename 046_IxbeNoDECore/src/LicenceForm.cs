/*
 * Decides whether a form is flagged by checking it against fixed ID sets built once in the static
 * constructor. Forms in the restaurant set are flagged on their own, while forms in the assembly
 * set are flagged only when the caller also passes a subsystem ID found in the subsystem set. The
 * class can't be instantiated and holds no state beyond these three sets, which are filled once
 * when the type is first used and only read afterward.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 单据许可
    /// </summary>
    public sealed class LicenceForm
    {
        /// <summary>
        /// Membership here alone makes IsEncrypted return true, whatever subsystem ID the caller
        /// passes.
        /// </summary>
        private static readonly HashSet<string> encryptedCYFormIds = new HashSet<string>();
        /// <summary>
        /// Membership here counts only together with a subsystem ID from subSystemIds; on its own
        /// it never flags a form.
        /// </summary>
        private static readonly HashSet<string> encryptedKDFormIds = new HashSet<string>();

        //系统用到搜索信息
        private static readonly HashSet<string> subSystemIds = new HashSet<string>();

        /// <summary>
        /// The private constructor keeps callers on the static members; no instance state exists.
        /// </summary>
        private LicenceForm()
        {
        }

        /// <summary>
        /// Runs once before the first use of the class, so every set is complete before IsEncrypted
        /// reads it; Add ignores a repeated entry, so duplicates here would be harmless.
        /// </summary>
        static LicenceForm()
        {
            //所有模块ID
            subSystemIds.Add("8F222820AFDB447D83EAAA87D5C7512D");
            // The default string comparer is ordinal and case-sensitive, so a subsystem ID must
            // match an entry exactly, including letter case, to count.
            subSystemIds.Add("5da16805882a74");
            subSystemIds.Add("fdc5111849034b179a9bf62a21124ec4");
            subSystemIds.Add("d27bf35c29154c3b8b36f8737a93ecc5");
            subSystemIds.Add("1fb4a7d8a66441d1a0603a08d71f15ca");
            // These short code entries match in the same exact-string way as the longer ones;
            // their different format has no effect on the lookup.
            subSystemIds.Add("JGSJGL");
            subSystemIds.Add("CYJGGL");
            subSystemIds.Add("1AC818DB015B4FB4804F1AABFCEC0558");
            subSystemIds.Add("7025d716617f4512a1b8a4b4adef85c7");
            subSystemIds.Add("7FA9DDA7BD2844D6B9EA4B0542D57FC9");
            subSystemIds.Add("2eae8cb65e844a718b9328a64a918428");
            subSystemIds.Add("acf5839e4d0a4c81a0ff1d60a8650d2c");
            subSystemIds.Add("e9fe6bd9e8be40279b4dbfd8f9d2b2b6");
            subSystemIds.Add("4a323a2291194326b8434f2a5f7036e4");
            subSystemIds.Add("c6c3bceb209f468396dad270a858935e");
            subSystemIds.Add("552b1a21b56d6c");
            subSystemIds.Add("02fc2b2cc02b497d9cfd3f0e72ea800b");
            subSystemIds.Add("1d3de24ab2eb4613b47a2b3f55d5f713");
            subSystemIds.Add("6034a02fa516b3");
            subSystemIds.Add("6034a120a516b5");
            subSystemIds.Add("6034a163a516b7");
            subSystemIds.Add("603da150cf0129");
            subSystemIds.Add("60af0fba0cce98");
            subSystemIds.Add("60af10900cce9a");


            //餐饮系统菜单ID
            encryptedCYFormIds.Add("JALMEREN_HS_FoodCostReport");
            // These entries are checked first in IsEncrypted, so a form listed here is flagged
            // even when the caller passes no subsystem or an unknown one.
            encryptedCYFormIds.Add("JALMEREN_HS_FoodCostDetailReport");
            encryptedCYFormIds.Add("DE_FIN_FoodCostHS");
            encryptedCYFormIds.Add("DE_HS_HSBillList");
            encryptedCYFormIds.Add("DE_HS_INOUTSTOCKDETAILRPT");
            encryptedCYFormIds.Add("DE_HS_INOUTSTOCKSUMMARYRPT");
            encryptedCYFormIds.Add("DE_TALNOVEL_FoodActualCostRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_FoodCostAscendRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_FoodCostReport");
            encryptedCYFormIds.Add("JALMEREN_FIN_FoodCost");
            encryptedCYFormIds.Add("DE_CK_MachiningPlan");
            encryptedCYFormIds.Add("JALMEREN_ProductProcess");
            encryptedCYFormIds.Add("JALMEREN_ProcessSequenceSet");
            encryptedCYFormIds.Add("DE_SCMH_ApplyGoodsSum");
            encryptedCYFormIds.Add("DE_BA_CDGrossProfitRpt");
            encryptedCYFormIds.Add("DE_BA_CDOutReturnRpt");
            encryptedCYFormIds.Add("DE_CD_TravelingRpt");
            encryptedCYFormIds.Add("DE_BA_OutStockSumRpt");
            encryptedCYFormIds.Add("DE_BA_OutStockDetailRpt");
            encryptedCYFormIds.Add("DE_SCMS_AllotPrice");
            encryptedCYFormIds.Add("DE_SCMS_ADJUSTPRICE");
            encryptedCYFormIds.Add("JALMEREN_MaterialRackApply");
            encryptedCYFormIds.Add("JALMEREN_DistributeRoute");
            encryptedCYFormIds.Add("JALMEREN_VehicleManage");
            encryptedCYFormIds.Add("DE_DA_SalesDetailRpt");
            encryptedCYFormIds.Add("DE_DA_SalesSummaryRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_RoomBusinessSummaryRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_CashierSummaryRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_CashierDetailRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_FoodSalesSummaryRpt");
            encryptedCYFormIds.Add("DE_DA_FoodSalesDetailRpt");
            encryptedCYFormIds.Add("DE_DA_BizSummaryRpt");
            encryptedCYFormIds.Add("DE_DA_BizDetailRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_ClearMachine");
            encryptedCYFormIds.Add("DE_TALNOVEL_BillQueryRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_SameTimeCompare");
            encryptedCYFormIds.Add("DE_TALNOVEL_BillFoodQueryRpt");
            encryptedCYFormIds.Add("DE_TALNOVEL_BillSettleQueryRpt");
            encryptedCYFormIds.Add("DE_POSBill");
            encryptedCYFormIds.Add("JALMEREN_POSBILLINFO");
            encryptedCYFormIds.Add("JALMEREN_RevenueFinancial");
            encryptedCYFormIds.Add("JALMEREN_RoomBusinessSummaryRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_CashierSummaryRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_CashierDetailRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_TALNOVEL_FoodSalesSummaryRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_DA_FoodSalesDetailRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_DA_BizSummaryRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_DA_BizDetailRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_ClearMachine_New");
            encryptedCYFormIds.Add("JALMEREN_DE_TALNOVEL_BillQueryRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_TALNOVEL_BillFoodQueryRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_TALNOVEL_BillSettleQueryRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_DA_SalesSummaryRpt_New");
            encryptedCYFormIds.Add("JALMEREN_DE_DA_SalesDetailRpt_New");
            encryptedCYFormIds.Add("JALMEREN_HandoverRpt");
            encryptedCYFormIds.Add("JALMEREN_TALNOVEL_AlipayOriginalList");
            encryptedCYFormIds.Add("JALMEREN_TALNOVEL_WeChatOriginalList");
            encryptedCYFormIds.Add("JALMEREN_ThirdReconciliateRecord");
            encryptedCYFormIds.Add("DE_StoreEstimateTurnover");
            encryptedCYFormIds.Add("DE_MDYGSPXLFA");
            encryptedCYFormIds.Add("JALMEREN_SpecialEventManage");
            encryptedCYFormIds.Add("JALMEREN_MarketingActivity");
            encryptedCYFormIds.Add("JALMEREN_FoodWyDosage");
            encryptedCYFormIds.Add("JALMEREN_AverageDailyTurnoverService");
            encryptedCYFormIds.Add("DE_CD_SamePeriodApplyGoods");
            encryptedCYFormIds.Add("DE_CD_UnitsApplyGoods");
            encryptedCYFormIds.Add("DE_CD_EstimateGoods");
            encryptedCYFormIds.Add("DE_SCMS_ApplyGools");
            encryptedCYFormIds.Add("DE_SCMS_ALLOTRECEIPT");
            encryptedCYFormIds.Add("DE_SCMS_ReturnGoods");
            encryptedCYFormIds.Add("DE_SCMS_DRB");
            encryptedCYFormIds.Add("TALNOVEL_PurPriceMonitorRpt");
            // This hyphenated entry is compared as plain text like the rest; a form ID in another
            // letter case or without hyphens will not match it.
            encryptedCYFormIds.Add("22288b65-9a3e-4171-a554-10071e54797f");
            encryptedCYFormIds.Add("DE_SCMH_DamageOutStock");
            encryptedCYFormIds.Add("DE_BA_TalnovelStockSummaryRpt");
            encryptedCYFormIds.Add("DE_BA_TalnovelStockDetailRpt");
            // An ID listed here is flagged regardless of subsystem, even though its prefix
            // resembles the IDs in the assembly set below.
            encryptedCYFormIds.Add("STK_StockDailyRpt");
            encryptedCYFormIds.Add("DE_SP_MATCUST");
            encryptedCYFormIds.Add("DE_POSSalesBill");
            encryptedCYFormIds.Add("DE_TALNOVEL_FoodDamage");
            encryptedCYFormIds.Add("JALMEREN_ShopStartStock");
            encryptedCYFormIds.Add("JALMEREN_Init");
            encryptedCYFormIds.Add("CRM_AgreeManage");
            encryptedCYFormIds.Add("DE_CRM_AdvanceBill");
            encryptedCYFormIds.Add("DE_CRM_CreditBill");
            encryptedCYFormIds.Add("DE_CRM_CreditBillChangeBill");
            encryptedCYFormIds.Add("CRM_ReceivableNote");
            encryptedCYFormIds.Add("DE_CRM_CreditBillSummaryRpt");
            encryptedCYFormIds.Add("DE_CRM_CreditReceivedDetailRpt");
            encryptedCYFormIds.Add("CRM_GuestCard");
            encryptedCYFormIds.Add("CRM_StoredCard");
            encryptedCYFormIds.Add("CRM_ChangeCard");
            encryptedCYFormIds.Add("CRM_SquareUpPinCard");
            encryptedCYFormIds.Add("CRM_MakeInvoice");
            encryptedCYFormIds.Add("CRM_ConsumeCard");
            encryptedCYFormIds.Add("DE_CRM_AmtTransfer");
            encryptedCYFormIds.Add("JALMEREN_BatchCreateCard");
            encryptedCYFormIds.Add("DE_CRM_CardModulate");
            encryptedCYFormIds.Add("DE_CRM_GuestCardOperatingFlowRpt");
            encryptedCYFormIds.Add("DE_CRM_GuestCardBalanceSummaryRpt");
            encryptedCYFormIds.Add("JALMEREN_CRM_AnnuityCollect");
            encryptedCYFormIds.Add("CRM_RechargeScheme");
            encryptedCYFormIds.Add("DE_CRM_ConsPrefScheme");
            encryptedCYFormIds.Add("DE_CRM_DiscPrefScheme");
            encryptedCYFormIds.Add("DE_CRM_SetConvertIntegral");
            encryptedCYFormIds.Add("DE_CRM_MarketCampScheme");
            encryptedCYFormIds.Add("DE_CRM_GiftFoodScheme");
            encryptedCYFormIds.Add("DE_CRM_BuyTakeSendScheme");
            encryptedCYFormIds.Add("DE_CRM_Normal_DiscPrefScheme");
            encryptedCYFormIds.Add("DE_CRM_GiftCouponScheme");
            encryptedCYFormIds.Add("DE_CRM_UseConvertIntegral");
            encryptedCYFormIds.Add("JALMEREN_BatchCreateCoupon");
            encryptedCYFormIds.Add("DE_CRM_Coupon");
            encryptedCYFormIds.Add("JALMEREN_ProcedureRoute");
            encryptedCYFormIds.Add("JALMEREN_ProcedureTask");
            encryptedCYFormIds.Add("JALMEREN_ProcedureSendOut");
            encryptedCYFormIds.Add("JALMEREN_HandOverTable");
            encryptedCYFormIds.Add("JALMEREN_InspectionTable");
            encryptedCYFormIds.Add("JALMEREN_Vessel");


            //云组装版菜单ID
            encryptedKDFormIds.Add("ENG_Substitution");
            // Every ID from here to the end of the constructor is flagged only alongside a listed
            // subsystem; for example IsEncrypted("ENG_BOM", "JGSJGL") returns true while
            // IsEncrypted("ENG_BOM") returns false.
            encryptedKDFormIds.Add("ENG_BOM");
            encryptedKDFormIds.Add("ENG_SubStituteList");
            encryptedKDFormIds.Add("ENG_BOMCONFIG");
            encryptedKDFormIds.Add("ENG_BomQueryBackward");
            encryptedKDFormIds.Add("ENG_BomQueryIntegration");
            encryptedKDFormIds.Add("ENG_BOMTREE");
            encryptedKDFormIds.Add("ENG_BomQueryForward2");
            encryptedKDFormIds.Add("PRD_MO");
            encryptedKDFormIds.Add("PRD_PPBOM");
            encryptedKDFormIds.Add("PRD_MOChange");
            encryptedKDFormIds.Add("PRD_PickMtrl");
            encryptedKDFormIds.Add("PRD_ReturnMtrl");
            encryptedKDFormIds.Add("PRD_FeedMtrl");
            encryptedKDFormIds.Add("PRD_BackFlush");
            encryptedKDFormIds.Add("PRD_MORPT");
            encryptedKDFormIds.Add("PRD_INSTOCK");
            encryptedKDFormIds.Add("PRD_MOExecuteSummaryRpt");
            encryptedKDFormIds.Add("PRD_MOExecuteDetailRpt");
            encryptedKDFormIds.Add("PRD_MOPickedMtrlSRpt");
            encryptedKDFormIds.Add("PRD_MOPickedExceRpt");
            encryptedKDFormIds.Add("PRD_MOPickedDiffRpt");
            encryptedKDFormIds.Add("SP_PickMtrl");
            encryptedKDFormIds.Add("SP_InStock");
            encryptedKDFormIds.Add("SP_ReturnMtrl");
            encryptedKDFormIds.Add("STK_AssembledApp");
            encryptedKDFormIds.Add("BD_BatchMainFile");
            // An ID that appeared in both form sets would be flagged by the first check alone, so
            // for such an ID the subsystem condition would have no effect.
            encryptedKDFormIds.Add("SAL_OUTSTOCK");
            encryptedKDFormIds.Add("SAL_RETURNSTOCK");
            encryptedKDFormIds.Add("SAL_ExpectQtyParameter");
            encryptedKDFormIds.Add("SAL_ExpectQtyQuery");
            encryptedKDFormIds.Add("SAL_ExpectQtyQueryReport");
            encryptedKDFormIds.Add("PUR_PurchaseOrder");
            encryptedKDFormIds.Add("STK_InStock");
            encryptedKDFormIds.Add("PUR_MRB");
            encryptedKDFormIds.Add("STK_TransferDirect");
            encryptedKDFormIds.Add("STK_Inventory");
            encryptedKDFormIds.Add("STK_InventoryQuery");
            encryptedKDFormIds.Add("STK_InventoryCheck");
            encryptedKDFormIds.Add("STK_MaterialABCGroup");
            encryptedKDFormIds.Add("STK_CycleCountPlan");
            encryptedKDFormIds.Add("STK_CycleCountTable");
            encryptedKDFormIds.Add("STK_StockCountInput");
            encryptedKDFormIds.Add("STK_StkCountDiffRpt");
            encryptedKDFormIds.Add("STK_StockCountGain");
            encryptedKDFormIds.Add("STK_StockCountLoss");
            encryptedKDFormIds.Add("STK_StockCountScheme");
            encryptedKDFormIds.Add("STK_Account");
            encryptedKDFormIds.Add("STK_TRANSFERIN");
            encryptedKDFormIds.Add("STK_TRANSFEROUT");
            encryptedKDFormIds.Add("STK_InvInit");
            encryptedKDFormIds.Add("ENG_BOMBATCHEDIT");
            encryptedKDFormIds.Add("ENG_MaterialForbidQuery");
            encryptedKDFormIds.Add("ENG_BomModifyLog");
            encryptedKDFormIds.Add("PRD_PPBOMChange");
            encryptedKDFormIds.Add("PRD_MoSplit");
            encryptedKDFormIds.Add("SFC_AlertBill");
            encryptedKDFormIds.Add("SFC_CreateOperWIPCheck");
            encryptedKDFormIds.Add("SFC_OperationWIPCheck");
        }

        /// <summary>
        /// Returns true when formId is in the restaurant set, or when it is in the assembly set and
        /// subSystemId is a listed subsystem. For example, IsEncrypted("DE_POSBill") gives true,
        /// IsEncrypted("PRD_MO", "CYJGGL") gives true, and IsEncrypted("PRD_MO") gives false,
        /// because the default subsystem argument matches no entry. An ID found in no set gives
        /// false.
        /// </summary>
        public static bool IsEncrypted(string formId, string subSystemId = "")
        {
            // Stays false unless one of the two checks below succeeds.
            bool encrypted = false;

            // Whitespace-only IDs also throw here, before any lookup, so callers must pass a real
            // form ID.
            if (string.IsNullOrWhiteSpace(formId))
            {
                throw new System.ArgumentNullException("formId is null");
            }

            // The restaurant set is checked first, so the subsystem argument is never looked at
            // for these forms.
            if (encryptedCYFormIds.Contains(formId))
            {
                encrypted = true;
            }
            else if (subSystemIds.Contains(subSystemId) && encryptedKDFormIds.Contains(formId))
            {
                // Both lookups must succeed; a listed subsystem with an unlisted form, or the
                // reverse, leaves the result false.
                encrypted = true;
            }

            return encrypted;
        }
    }
}
