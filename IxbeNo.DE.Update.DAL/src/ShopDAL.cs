using System.Data;

namespace IxbeNo.DE.Update.DAL
{
    /// <summary>
    /// The group's shops (sys_shop) and their auto-update flag (enableStatus '1' / '0').
    /// </summary>
    public class ShopDAL
    {
        /// <summary>
        /// All shops: shopId, shopName first; with containShopNumber the name reads "number name".
        /// </summary>
        public int SelectALLShop(out DataSet dsResult, bool containShopNumber = false)
        {
            string name = containShopNumber ? "CONCAT(shopNumber, ' ', shopName)" : "shopName";
            return DALHelper.Select(DALHelper.Cmd(string.Format("SELECT shopId, {0} AS shopName FROM sys_shop ORDER BY shopId", name)), out dsResult);
        }

        /// <summary>
        /// The shops that take automatic updates.
        /// </summary>
        public int SelectALLEnableShop(out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd("SELECT shopId, shopName FROM sys_shop WHERE enableStatus = '1' ORDER BY shopId"), out dsResult);
        }

        /// <summary>
        /// Every shop with its flag (shopId, shopName, enableStatus).
        /// </summary>
        public int SelectEnableUpdateShop(out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd("SELECT shopId, shopName, enableStatus FROM sys_shop ORDER BY shopId"), out dsResult);
        }

        public int ModifyShopUpdateEnable(string shopId, char status)
        {
            return DALHelper.Exec(DALHelper.Cmd("UPDATE sys_shop SET enableStatus = @status WHERE shopId = @shopId",
                "@status", status.ToString(), "@shopId", shopId));
        }
    }
}
