/*
 * Chooses the payment class for a PayType. Four types map directly to the built-in Kingdee Alipay
 * H5, WeChat H5, WeChat official-account and WeChat mini-program classes. OtherOnlinePay instead
 * reads a type name from the settlement type record and creates that type by reflection.
 * settleTypeId is used only for that case, and any other PayType throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.SCM.Common.BusinessEntity;

namespace IxbeNo.DE.SCM.App.Core.OnlinePay
{
    public class OnlinePayFactory
    {
        public static AbstractPay CreateOnlinePay(
            Context ctx,
            PayType payType,
            int settleTypeId)
        {
            AbstractPay onlinePay = null;
            switch (payType)
            {
                case PayType.AliH5:
                    onlinePay = new KDAliH5Pay();
                    break;
                case PayType.WXH5:
                    onlinePay = new KDWXH5Pay();
                    break;
                case PayType.WXPublic:
                    onlinePay = new KDWXPublicPay();
                    break;
                case PayType.WXMiniProgram:
                    onlinePay = new KDWXMiniProgramPay();
                    break;
                case PayType.OtherOnlinePay:
                    // This call runs outside the try, so its own "invalid settlement type" and
                    // "plugin config" errors reach the caller unchanged.
                    string pluginTypeName = OnlinePayFactory.LoadPluginConfig(ctx, settleTypeId);
                    try
                    {
                        // Type.GetType returns null for a name it cannot resolve, and
                        // CreateInstance then throws. The catch turns that into a "cannot create
                        // plugin" KDException. A type that loads but is not an AbstractPay gives
                        // null through "as", and that null is returned.
                        onlinePay = System.Activator.CreateInstance(System.Type.GetType(pluginTypeName)) as AbstractPay;
                        break;
                    }
                    catch (System.Exception ex)
                    {
                        string msg = $"无法创建支付插件【{pluginTypeName}】";
                        throw new KDException("线上支付", msg);
                    }
                default:
                    throw new KDException("线上支付", "支付插件创建失败,PayType类型错误！");
            }
            return onlinePay;
        }

        private static string LoadPluginConfig(Context ctx, int settleTypeId)
        {
            System.Collections.Generic.List<SelectorItemInfo> selectorItemInfoList = new System.Collections.Generic.List<SelectorItemInfo>();
            selectorItemInfoList.Add(new SelectorItemInfo("FNumber"));
            selectorItemInfoList.Add(new SelectorItemInfo("FOnlinePayPlugin"));
            // Only an audited ('C') and not forbidden ('A') settlement type with this id matches.
            // Anything else ends in "结算方式无效".
            string filterString = $"FID = '{settleTypeId}' and FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' ";
            OQLFilter filter = OQLFilter.CreateHeadEntityFilter(filterString);
            var settleTypeRows = BusinessDataServiceHelper.Load(ctx, "BD_SETTLETYPE", (System.Collections.Generic.IEnumerable<SelectorItemInfo>)selectorItemInfoList, filter);
            if (settleTypeRows == null || settleTypeRows.Length == 0)
                throw new KDException("线上支付", "结算方式无效！");

            // Only the first returned row is used, and a blank plugin name throws with the
            // settlement type's number.
            string pluginTypeName = settleTypeRows[0]["OnlinePayPlugin"].ToString();
            if (string.IsNullOrWhiteSpace(pluginTypeName))
            {
                string msg = $"结算方式【{settleTypeRows[0]["Number"].ToString()}】插件配置错误！";
                throw new KDException("线上支付", msg);
            }
            return pluginTypeName;
        }
    }
}
