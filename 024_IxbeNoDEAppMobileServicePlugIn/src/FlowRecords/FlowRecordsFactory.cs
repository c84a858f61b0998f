/*
 * Chooses the flow records handler for a form id, and each call builds a fresh instance. Nine form
 * ids are mapped, each to its own records subclass.
 */
namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    public class FlowRecordsFactory
    {
        public static AbstractFlowRecords CreateFlowRecords(string formId)
        {
            AbstractFlowRecords ser = null;
            // Matching is exact and case-sensitive, as with any C# string switch.
            switch (formId)
            {
                case "DE_SCMS_ApplyGools":
                    ser = new ApplyGoolsRecords();
                    break;
                case "JALMEREN_Mobile_RechargeBill":
                    ser = new RechargeRecords();
                    break;
                case "JALMEREN_Mobile_WithdrawCash":
                    ser = new WithdrawCashRecords();
                    break;
                case "JALMEREN_Mobile_IntegralRechargeBill":
                    ser = new PointsRechargeRecords();
                    break;
                case "JALMEREN_CreditAmountAdjust":
                    ser = new CreditAdjustRecords();
                    break;
                case "JALMEREN_CreditAccountInit":
                    ser = new CreditInitRecords();
                    break;
                case "JALMEREN_SCMS_ShopPlatFee":
                    ser = new PlatFeeDeductRecords();
                    break;
                case "DE_SCMS_DRB":
                    ser = new DRBRecords();
                    break;
                case "JALMEREN_RefundApply":
                    ser = new RefundApplyRecords();
                    break;
            }
            // Any form id that is not listed leaves ser null, so a null result means the form has
            // no handler and must be checked before use.
            return ser;
        }
    }
}
