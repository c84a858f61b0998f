/*
 * Converts a settle type master ID to an account type number: 78000 gives 0, 78001 gives 1, 78002
 * gives 2 and 78003 gives 3.
 */
namespace IxbeNo.DE.Core.Mobile
{
    public static class BalanceAccountTypeHelper
    {
        /// <summary>
        /// 将KWX的类型转换为Kingdee.K3.Business.Paymentlnvoice.BalanceAccountServlet的取值
        /// </summary>
        /// <param name="settleTypeMasterId">itemId</param>
        /// <returns></returns>
        public static int GetAccountType(int settleTypeMasterId)
        {
            // Any input outside the four handled IDs returns -1, so callers must check for it
            // before using the value.
            int accountType = -1;

            if (settleTypeMasterId == 78001)
            {
                accountType = 1;
            }
            else if (settleTypeMasterId == 78002)
            {
                accountType = 2;
            }
            else if (settleTypeMasterId == 78000)
            {
                accountType = 0;
            }
            else if (settleTypeMasterId == 78003)
            {
                accountType = 3;
            }

            return accountType;
        }
    }
}
