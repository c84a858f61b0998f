// Stand-in for the platform maker's standard modules: which fields of a bill take an organisation's
// default currency and exchange rate type: the accounting type, the organisation field, the
// exchange rate type field, the local currency field, the settlement currency field and two
// exchange rate fields (may be empty).
namespace IxbeNo.Core.SCM.Args
{
    public class GetLocalCurrencyArgs
    {
        public GetLocalCurrencyArgs(string acctType, string orgKey, string exchangeTypeKey, string localCurrencyKey, string settleCurrencyKey, string exchangeRateKey = "", string localExchangeRateKey = "")
        {
            AcctType = acctType;
            OrgKey = orgKey;
            ExchangeTypeKey = exchangeTypeKey;
            LocalCurrencyKey = localCurrencyKey;
            SettleCurrencyKey = settleCurrencyKey;
            ExchangeRateKey = exchangeRateKey;
            LocalExchangeRateKey = localExchangeRateKey;
        }

        public string AcctType { get; private set; }
        public string OrgKey { get; private set; }
        public string ExchangeTypeKey { get; private set; }
        public string LocalCurrencyKey { get; private set; }
        public string SettleCurrencyKey { get; private set; }
        public string ExchangeRateKey { get; private set; }
        public string LocalExchangeRateKey { get; private set; }
    }
}
