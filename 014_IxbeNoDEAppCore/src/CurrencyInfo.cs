namespace IxbeNo.DE.App.Core
{
	/// <summary>
	/// 币别信息
	/// </summary>
    public class CurrencyInfo
    {
		/// <summary>
		/// 结算币别
		/// </summary>
		public long SettleCurrID;

		/// <summary>
		/// 汇率类型
		/// </summary>
		public long ExchangeTypeID;

		/// <summary>
		/// 初始化
		/// </summary>
		public CurrencyInfo()
		{
			// Both IDs start at 0 and stay 0 until the caller assigns a settlement currency and
			// exchange-rate type.
			SettleCurrID = 0;
			ExchangeTypeID = 0;
		}

    }

}
