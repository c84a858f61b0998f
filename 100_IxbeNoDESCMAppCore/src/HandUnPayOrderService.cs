/*
 * A scheduled job that handles unpaid mobile-payment orders. It calls two OnlinePayService
 * routines in turn, first for store requisition orders and then for recharge orders. After each
 * call it logs the returned "msg" together with the system time. Any exception is rethrown as a
 * KDException with a fixed code.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.SCM.Common;
using System;

namespace IxbeNo.DE.SCM.App.Core
{
    public class HandUnPayOrderService:IScheduleService
    {
        Context ctx;
        public void Run(Context ctx, Schedule schedule)
        {
            this.ctx = ctx;
            try
            {
                Logger.Info("HandUnPayOrderService", "处理移动支付未支付门店要货申请单计划启用" + TimeServiceHelper.GetSystemDateTime(ctx).ToString());
                OnlinePayService onlinePayService = new OnlinePayService();
                JSONObject retApply = onlinePayService.HandUnPayOrder(ctx);
                Logger.Info("HandUnPayOrder", retApply.GetString("msg") + TimeServiceHelper.GetSystemDateTime(ctx).ToString());
                // Recharge orders are only processed after the requisition call returns without
                // throwing.
                JSONObject retRecharge = onlinePayService.HandUnPayRechargeOrder(ctx);
                Logger.Info("HandUnPayRechargeOrder", retRecharge.GetString("msg") + TimeServiceHelper.GetSystemDateTime(ctx).ToString());

            }
            catch (Exception ex)
            {
                // Only ex.Message goes into the new exception. The original exception object is
                // not attached.
                throw new KDException("JALMERENUnPay", "移动支付未支付订单处理异常:" + ex.Message);
            }
        }
    }
}
