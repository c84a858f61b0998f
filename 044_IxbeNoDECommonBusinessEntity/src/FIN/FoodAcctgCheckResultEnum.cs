/*
 * Success and Fail share the values of Normal and Error, so each pair matches the same stored
 * number.
 */
namespace IxbeNo.DE.Common.BusinessEntity.FIN
{
    /// <summary>
    /// 餐饮会计档核算检查结果：正常、警告、错误（Success/Fail 为核算向导使用的同义名）
    /// </summary>
    public enum FoodAcctgCheckResultEnum
    {
        Normal = 0,
        Warning = 1,
        Error = 2,
        Success = Normal,
        Fail = Error
    }
}
