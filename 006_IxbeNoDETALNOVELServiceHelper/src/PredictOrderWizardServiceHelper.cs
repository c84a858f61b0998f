/*
 * Each static method obtains an IPredictOrderWizardService from ServiceFactory for the given
 * context, forwards one call with its arguments unchanged, and closes that service afterwards; no
 * state is kept between calls.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    //预测订单向导服务
    public class PredictOrderWizardServiceHelper
    {
        //获取预测方案信息
        public static DynamicObjectCollection GetPredictInfo(Context ctx,DynamicObject predictShcemeDyObj, List<string> increaseIdList, int PredictDays)
        {
            IPredictOrderWizardService service = ServiceFactory.GetService<IPredictOrderWizardService>(ctx);
            // The finally block closes the service even when the call throws, and the exception
            // still reaches the caller.
            try
            {
                return service.GetPredictInfo(ctx, predictShcemeDyObj, increaseIdList, PredictDays);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        //取消生成预测订单
        public static bool CancelNewPredictBill(Context ctx, long PredictId)
        {
            IPredictOrderWizardService service = ServiceFactory.GetService<IPredictOrderWizardService>(ctx);
            try
            {
                // The service's result is returned unchanged.
                return service.CancelNewPredictBill(ctx, PredictId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
