namespace IxbeNo.DE.Mobile.Common.Core
{
    /// <summary>
    /// Mutable static flags shared process-wide; both default to false until some code sets them.
    /// </summary>
    public class MobileOrderVerification
    {
        /// <summary>
        /// 是否为扩展版
        /// </summary>
        public static bool IsSetPlusLicense=false;
        /// <summary>
        /// 是否为试用版
        /// </summary>
        public static bool IsTrialVersion=false;
    }
}
