// Stand-in for the platform maker's standard modules: the cost accounting's expense hook: a purchase
// hook whose payable entries are expenses spread over stock bills by the hook itself (SrcData,
// DesData), in the currency and digits of the stock organisation's accounting organisation.
using System;
using System.Data;
using IxbeNo.FIN.App.Core;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.JSON;

namespace IxbeNo.FIN.HS.App.Core.Hook
{
    public abstract class ExpenseDistribute : PurchaseHookBase
    {
        /// <summary>The in-stock business types the expense goes to, quoted for SQL.</summary>
        protected string InstockBusType;
        /// <summary>Whether the hook runs on its own (not from a user's hook).</summary>
        protected bool BeAuto;
        protected long AccountOrgID;
        protected long LocalCurrencyId;
        protected int AmountForDecimal = 2;
        protected BOSEnums.Enu_RoundType RoundTypeFor = BOSEnums.Enu_RoundType.Common;

        protected ExpenseDistribute(Context ctx) : base(ctx)
        {
        }

        /// <summary>The accounting organisation of the index-th payable entry's settlement organisation.</summary>
        protected long GetFinOrgID(int index)
        {
            return CommonFunction.GetMainOrgIDBySubOrgID(Contex, SrcData[index].SettleOrg);
        }

        /// <summary>The accounting organisation of the payables' settlement organisation (FSrcOrgID)
        /// and its accounting book's currency.</summary>
        protected void GetStockFinOrg(DataSet payBillData)
        {
            long orgId = Convert.ToInt64(payBillData.Tables[0].Rows[0]["FSrcOrgID"]);
            AccountOrgID = CommonFunction.GetMainOrgIDBySubOrgID(Contex, orgId);
            JSONObject book = IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(Contex, orgId);
            if (book != null) LocalCurrencyId = Convert.ToInt64(book["FCyForID"]);
        }

        /// <summary>The amount digits of the local currency (T_BD_CURRENCY.FAMOUNTDIGITS).</summary>
        protected void GetParaFromBill()
        {
            AmountForDecimal = DBUtils.ExecuteScalar<int>(Contex, "SELECT FAMOUNTDIGITS FROM T_BD_CURRENCY WHERE FCURRENCYID = @Id", AmountForDecimal,
                new SqlParam("@Id", KDDbType.Int64, LocalCurrencyId));
        }
    }
}
