// Stand-in for the platform maker's standard modules: the cash module's base of conversion plug-ins
// that make receipt, payment and refund bills. For a target bill it works out, from the host
// database, the main book currency (the bill's MAINBOOKID, else its CURRENCYID) with the rate from the
// bill's currency (T_BD_RATE through the finance CommonFunction, 1 for the same currency) and the
// settlement currency (SETTLECUR) with its rate, each with its amount digits (T_BD_CURRENCY
// FAMOUNTDIGITS, 2 when the currency has no row); the bill type's purpose (PURPOSEID of the bill's
// type, T_BAS_BILLTYPE); and the cash parameters of grouping the entries by settlement type
// (CN_SystemParameter FIsGroupBySettleType) or by settlement type, purpose and cost item
// (FIsGroupBySrcItem), read as the host's system parameters.
using System;
using System.Linq;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.CN.App.Core;
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.FIN.CN.App.ServicePlugIn.BillConvertPlugIn
{
    public abstract class AbstractCNCommonConvert : AbstractConvertPlugIn
    {
        protected long MainbookCurrency;
        protected decimal ExchangeRate = 1m;
        protected int famountDigits = 2;
        protected BOSEnums.Enu_RoundType RoundTypeFor = BOSEnums.Enu_RoundType.Common;
        protected decimal settleExchangeRate = 1m;
        protected int settlefamountDigits = 2;
        protected BOSEnums.Enu_RoundType settleRoundTypeFor = BOSEnums.Enu_RoundType.Common;
        /// <summary>The purpose the target bill type carries (null when none).</summary>
        protected DynamicObject Fpurpose;
        protected bool IsGroupSrcEntry;
        protected bool IsGroupSrcItem;

        /// <summary>A model over the target bills, for adding entry rows to the bill put in its DataObject.</summary>
        protected DynamicFormModelProxy GetModelProxy(CreateLinkEventArgs e)
        {
            var proxy = new DynamicFormModelProxy();
            proxy.SetContext(e.Context ?? Context, e.TargetBusinessInfo, null);
            return proxy;
        }

        protected void GetMainBookAndExchange(ExtendedDataEntity bill)
        {
            long currency = IdOf(bill.DataEntity, "CURRENCYID");
            MainbookCurrency = IdOf(bill.DataEntity, "MAINBOOKID");
            if (MainbookCurrency <= 0) MainbookCurrency = currency;
            ExchangeRate = RateOf(bill.DataEntity, currency, MainbookCurrency);
            famountDigits = DigitsOf(MainbookCurrency);
        }

        protected void GetSettleExchange(ExtendedDataEntity bill)
        {
            long currency = IdOf(bill.DataEntity, "CURRENCYID");
            long settle = IdOf(bill.DataEntity, "SETTLECUR");
            if (settle <= 0) settle = currency;
            settleExchangeRate = RateOf(bill.DataEntity, currency, settle);
            settlefamountDigits = DigitsOf(settle);
        }

        protected void GetBillTypeFpurosId(ExtendedDataEntity[] bills)
        {
            Fpurpose = null;
            long billType = bills == null || bills.Length == 0 ? 0 : IdOf(bills[0].DataEntity, "FBillTypeID");
            if (billType <= 0) return;
            long purpose = DBUtils.ExecuteScalar<long>(Context, "SELECT FPURPOSEID FROM T_BAS_BILLTYPE WHERE FBILLTYPEID = @id", 0L,
                new SqlParam("@id", KDDbType.Int64, billType));
            if (purpose > 0) Fpurpose = CNCommonFunction.GetDynamicObjectByID(Context, "CN_RECPAYPURPOSE", purpose);
        }

        protected bool GetGroupFlagBySysParam(Context ctx, long orgId)
        {
            return Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "CN_SystemParameter", "FIsGroupBySettleType") ?? false);
        }

        protected bool GetIsGroupBySrcItem(Context ctx, long orgId)
        {
            return Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "CN_SystemParameter", "FIsGroupBySrcItem") ?? false);
        }

        private static long IdOf(DynamicObject bill, string key)
        {
            var property = bill.DynamicObjectType.Properties.FirstOrDefault(p => string.Equals(p.Name, key + "_Id", StringComparison.OrdinalIgnoreCase));
            return property == null || bill[property.Name] == null ? 0 : Convert.ToInt64(bill[property.Name]);
        }

        private decimal RateOf(DynamicObject bill, long from, long to)
        {
            if (from <= 0 || to <= 0 || from == to) return 1m;
            var date = bill.DynamicObjectType.Properties.FirstOrDefault(p => string.Equals(p.Name, "DATE", StringComparison.OrdinalIgnoreCase));
            DateTime day = date == null || bill[date.Name] == null ? DateTime.Today : Convert.ToDateTime(bill[date.Name]);
            return CommonFunction.GetExchangeBusRate(Context, from, to, IdOf(bill, "EXCHANGETYPE"), day);
        }

        private int DigitsOf(long currency)
        {
            return DBUtils.ExecuteScalar<int>(Context, "SELECT FAMOUNTDIGITS FROM T_BD_CURRENCY WHERE FCURRENCYID = @id", 2,
                new SqlParam("@id", KDDbType.Int64, currency));
        }
    }
}
