/*
 * Exposes the stock count service through static methods that generate count input bills, read an
 * input quantity flag, validate a data object, look up count bills already generated for scheme
 * templates and a count source, and delete related count bills. Every method acquires an
 * IStockCountService for the context, forwards its arguments unchanged and closes the service in a
 * finally block. No state is kept between calls.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.SCM.Contracts;
using IStockCountService = IxbeNo.DE.SCM.Contracts.IStockCountService;
using ServiceFactory = IxbeNo.DE.SCM.Contracts.ServiceFactory;
using System.Collections.Generic;

namespace IxbeNo.DE.SCM.ServiceHelper
{
    public class StockCountServiceHelper
    {
        public static ResponseInfo GenerateStockCountInput(Context ctx, long[] ids)
        {
            IStockCountService service = ServiceFactory.GetService<IStockCountService>(ctx);
            try
            {
                return service.GenerateStockCountInput(ctx, ids);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static bool GetInputUpQty(Context ctx, long fid, long orgId)
        {
            IStockCountService service = ServiceFactory.GetService<IStockCountService>(ctx);
            try
            {
                return service.GetInputUpQty(ctx, fid, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The service's results come back as a list of CheckItemResult, and this helper adds no
        /// filtering of its own.
        /// </summary>
        public static List<CheckItemResult> CheckData(Context ctx, DynamicObject dataObject)
        {
            IStockCountService service = ServiceFactory.GetService<IStockCountService>(ctx);
            try
            {
                return service.CheckData(ctx, dataObject);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }

        }

        /// <summary>
        /// 校验已生成的盘点单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schemeTempletIds">盘点方案id</param>
        /// <param name="countSource">点菜：POS点菜；快递：外卖快递单；同餐同菜：POS同餐同菜</param>
        /// <returns>盘点单ids</returns>
        public static List<long> HasStockCountInput(Context ctx, List<long> schemeTempletIds, string countSource)
        {
            // This method and HasStockCountInputForTELDANO take the same arguments and share a
            // summary, but they call different service methods. Picking one of them decides which
            // lookup runs on the service side.
            IStockCountService service = ServiceFactory.GetService<IStockCountService>(ctx);
            try
            {
                return service.HasStockCountInput(ctx, schemeTempletIds, countSource);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 校验已生成的盘点单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schemeTempletIds">盘点方案id</param>
        /// <param name="countSource">点菜：POS点菜；快递：外卖快递单；同餐同菜：POS同餐同菜</param>
        /// <returns>盘点单ids</returns>
        public static List<long> HasStockCountInputForTELDANO(Context ctx, List<long> schemeTempletIds, string countSource)
        {
            IStockCountService service = ServiceFactory.GetService<IStockCountService>(ctx);
            try
            {
                return service.HasStockCountInputForTELDANO(ctx, schemeTempletIds, countSource);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 删除已生成被隐藏的盘点单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="inputBillIds">盘点单id列表</param>
        /// <param name="countSource">点菜：POS点菜；快递：外卖快递单；同餐同菜：POS同餐同菜</param>
        public static void DelRelateCountBill(Context ctx, List<long> inputBillIds, string countSource)
        {
            // This method returns nothing, so the caller gets no count of deleted bills. A failure
            // can only surface as an exception, which passes through after the service is closed.
            IStockCountService service = ServiceFactory.GetService<IStockCountService>(ctx);
            try
            {
                service.DelRelateCountBill(ctx, inputBillIds, countSource);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
