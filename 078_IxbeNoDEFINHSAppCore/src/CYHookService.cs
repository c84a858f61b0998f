/*
 * Runs a purchase hook (push-down) for a business document in two stages inside one SessionScope.
 * PurchaseHook picks a hook implementation from the request, and AutoHookCheck validates the
 * request through that hook. HookBill then runs the same hook instance, but only after a
 * successful check. Both stages report through a JSONObject holding bHookSucceed plus either
 * HookErrorInfo or the created bill's hookLogID and hookLogNumber.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.FIN.HS.App.Core.Hook;
using IxbeNo.DE.FIN.HS.Contracts;
using IxbeNo.FIN.HS.App.Core.Hook;
using System;

namespace IxbeNo.DE.FIN.HS.App.Core
{
    /// <summary>
    /// 将平台基类转换成发生的业务单据的调用（采购入库、采购退料、取料出库、取料退料等）。
    /// </summary>
    public class CYHookService : ICYHookService
    {
        /// <summary>
        /// 采购业务类型的核算场景
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="hookObject"></param>
        /// <returns></returns>
        public JSONObject PurchaseHook(Context ctx, JSONObject hookObject)
        {
            JSONObject retObject = null;

            var hook = GetHookObject(ctx, hookObject);
            var bHookSucceed = false;

            using (SessionScope session = new SessionScope())
            {
                // A null request makes AutoHookCheck return null, so bHookSucceed stays false and
                // PurchaseHook returns null rather than a result object.
                retObject = AutoHookCheck(ctx, hookObject, hook);
                if (retObject != null)
                {
                    // The flag was stored as a bool, so ToString gives "True" or "False", which
                    // bool.TryParse reads back; any other text leaves the flag false.
                    bool.TryParse(retObject.Get("bHookSucceed").ToString(), out bHookSucceed);
                }

                if (bHookSucceed)
                {
                    // When the check fails, the check's own result object, with its HookErrorInfo,
                    // is what gets returned.
                    retObject = HookBill(hookObject, hook);
                }
            }
            return retObject;
        }

        /// <summary>
        /// 检查下推的参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="hookObject"></param>
        /// <param name="hook"></param>
        /// <returns></returns>
        private JSONObject AutoHookCheck(Context ctx, JSONObject hookObject, PurchaseHookBase hook)
        {
            if (hookObject == null)
            {
                return null;
            }
            JSONObject retobject = new JSONObject();
            bool retSucceed = hook.AutoHookCheck(ctx, hookObject);
            retobject.Add("bHookSucceed", retSucceed);
            if (!retSucceed)
            {
                retobject.Add("HookErrorInfo", hook.ErrInfo);
            }
            return retobject;
        }

        /// <summary>
        /// 进行下推
        /// </summary>
        /// <param name="hookObject"></param>
        /// <param name="hook"></param>
        /// <returns></returns>
        private JSONObject HookBill(JSONObject hookObject, PurchaseHookBase hook)
        {
            if(hookObject == null)
            {
                return null;
            }

            JSONObject retobject = new JSONObject();
            bool retSucceed = hook.HookBill();
            retobject.Add("bHookSucceed", retSucceed);
            if (!retSucceed)
            {
                retobject.Add("HookErrorInfo", hook.ErrInfo);
            }
            else
            {
                retobject.Add("hookLogID", hook.HookBillID);
                retobject.Add("hookLogNumber", hook.HookBillNo);
            }
            return retobject;
        }

        /// <summary>
        /// 创建接口对象函数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="hookParams"></param>
        /// <returns></returns>
        private PurchaseHookBase GetHookObject(Context ctx, JSONObject hookParams)
        {
            // AllotReceiptHook is the default. AutoExpenseAllocation switches to
            // AllotReceiptExpenseHook only when its text parses as a bool true, in any letter
            // case, so a missing key or a value such as "1" keeps the default.
            PurchaseHookBase hook = new IxbeNo.DE.FIN.HS.App.Core.Hook.AllotReceiptHook(ctx);

            bool autoExpense = false;
            object autoExpenseAllocation = null;
            hookParams.TryGetValue("AutoExpenseAllocation", out autoExpenseAllocation);
            if (autoExpenseAllocation != null)
            {
                Boolean.TryParse(autoExpenseAllocation.ToString(), out autoExpense);
            }
            if (autoExpense)
            {
                hook = new IxbeNo.DE.FIN.HS.App.Core.Hook.AllotReceiptExpenseHook(ctx);
            }
            return hook;
        }
    }
}
