/*
 * Values start at 1, so a default zero value matches no check item.
 */
namespace IxbeNo.DE.Common.BusinessEntity.FIN
{
    /// <summary>
    /// 餐饮会计档核算检查项（FoodAcctgCheckResult.CheckItem），按核算检查的顺序
    /// </summary>
    public enum FoodCheckItemEnum
    {
        OutAccountPosted = 1,
        SystemInfoCheck = 2,
        NoVoucher = 3,
        NoBasicInfo = 4,
        NoCloseStatusSaleBill = 5
    }
}
