/*
 * Holds table names as compile-time string constants, which C# copies into each caller's compiled
 * code, so changing a value requires rebuilding every caller.
 */
namespace IxbeNo.DE.FIN.Common.Core
{
    public class TableConst
    {
        // 配货单
        public const string SCMS_ALLOTRECEIPT = "T_SCMS_ALLOTRECEIPT";
        // 配货单分录
        public const string SCMS_ALLOTRECEIPTENTRY = "T_SCMS_ALLOTRECEIPTENTRY";
        // 配货财务结算单
        public const string SCMS_ALLOTRECEIPTFIN = "T_SCMS_ALLOTRECEIPTFIN";
        // 配货财务结算单分录
        public const string SCMS_ALLOTRECEIPTFINENTRY = "T_SCMS_ALLOTRECEIPTENTRY_F";

        /// <summary>
        /// The value is all uppercase while the member name mixes cases.
        /// </summary>
        public const string AP_PAYABLEIEntryReceipt = "T_AP_PAYABLEIENTRYRECEIPT";

    }
}
