/*
 * Returns the mobile ordering settings configured for one organization. ExecuteService turns the
 * JSON parameter into an OrderParamArg, GetOrderParam reads the organization's row from
 * T_MOB_OrderParam, and each of the fifteen selected columns is copied into a JSON object under
 * its own column name. If no row exists the object is left empty but is still wrapped as a
 * success, so callers must treat missing keys as "not configured".
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Mobile;
using System;
using System.Linq;
using Kingdee.BOS.App.Data;
using System.Data;

namespace IxbeNo.DE.SCM.App.Core
{
    public class OrderParamService
    {
        /// <summary>
        /// 返回订货参数
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            OrderParamArg arg = KDObjectConverter.DeserializeObject<OrderParamArg>(parameter);
            JSONObject orderParam = new JSONObject();
            DynamicObject result = GetOrderParam(ctx, arg);
            // Callers receive either all fifteen keys or none, never a partial set.
            if (result != null)
            {
                // Every value is sent as text whatever the column type; Convert.ToString turns a
                // database null into an empty string rather than failing.
                orderParam.Add("FShowImage", Convert.ToString(result["FShowImage"]));
                orderParam.Add("FShowPrice", Convert.ToString(result["FShowPrice"]));
                orderParam.Add("FSellOut", Convert.ToString(result["FSellOut"]));
                orderParam.Add("FPayOnline", Convert.ToString(result["FPayOnline"]));
                orderParam.Add("FOfflinetransfer", Convert.ToString(result["FOfflinetransfer"]));
                orderParam.Add("FWXPayment", Convert.ToString(result["FWXPayment"]));
                orderParam.Add("FAliPayment", Convert.ToString(result["FAliPayment"]));
                orderParam.Add("FShowEntryNote", Convert.ToString(result["FShowEntryNote"]));
                orderParam.Add("FPriceChanged", Convert.ToString(result["FPriceChanged"]));
                orderParam.Add("FAllowModifyUnit", Convert.ToString(result["FAllowModifyUnit"]));
                orderParam.Add("FAccountDeductionOrgId", Convert.ToString(result["FAccountDeductionOrgId"]));
                orderParam.Add("FDisallowRemoveEntryRow", Convert.ToString(result["FDisallowRemoveEntryRow"]));
                orderParam.Add("FAllowNoPicWhenReturn", Convert.ToString(result["FAllowNoPicWhenReturn"])); 
                orderParam.Add("FShowPriceBills", Convert.ToString(result["FShowPriceBills"]));
                orderParam.Add("FAllowModifyUnitBills", Convert.ToString(result["FAllowModifyUnitBills"]));
            }

            return MobileCommonService.WrapSuccess(orderParam);
        }

        #region "GetOrderParam"
        /// <summary>
        /// 获取订货参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObject GetOrderParam(Context ctx, OrderParamArg arg)
        { 
            // An FOrgId missing from the JSON stays 0, so the query then looks for organization 0.
            string sql = string.Format(@"
select FShowImage, FShowPrice, FSellOut, FPayOnline, FOfflinetransfer, FWXPayment, FAliPayment,FShowEntryNote,FPriceChanged,FAllowModifyUnit,FAccountDeductionOrgId, FDisallowRemoveEntryRow, FAllowNoPicWhenReturn, FShowPriceBills, FAllowModifyUnitBills
from T_MOB_OrderParam where FORGID = {0}
", arg.FOrgId);
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam[] { });
            // If the organization has several rows only the first returned is used; none gives
            // null, which ExecuteService turns into an empty object.
            if (result.Count <= 0)
            {
                return null;
            }
            return result[0];
        }
        #endregion
    }

    public class OrderParamArg
    {
        public int FOrgId { get; set; }
    }
}
