/*
 * Static pass-through that sends a big-data sales-estimate query to the IBigDataModelService
 * resolved from the context and returns its list of EstimateSalesItem results unchanged.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 大数据模型服务接口操作类
    /// </summary>
    public class BigDataModelServiceHelper
    {
        #region EomLargeModelServiceHelper

        /// <summary>
        /// 大数据预估模型方法
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="queryEntity"></param>
        /// <returns></returns>
        public static List<EstimateSalesItem> BigDataEstimateAmountModel(Context ctx, QureyBigDataModelBodyEntity queryEntity)
        {
            var service = ServiceFactory.GetService<IBigDataModelService>(ctx);
            // The try/finally makes ServiceFactory.CloseService run even when the estimate call
            // throws.
            try
            {
                return service.BigDataEstimateAmountModel(ctx, queryEntity);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        #endregion
    }
}
