/*
 * Relays two POS bill saving steps after an Excel import to IPosBillInfoService. Each method gets
 * the service from ServiceFactory for the Context, returns the service's bool and closes the
 * service in a finally block.
 */
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class PosBillInfoServiceHelper
    {
        /// <summary>
        ///  Excel导入POS账单后处理
        /// </summary>
        public static bool SavePOSBillAfterInsertPosBillInfo(Context ctx, DynamicObject dataEntity)
        {
            var service = ServiceFactory.GetService<IPosBillInfoService>(ctx);
            try
            {
                // dataEntity is handed over as is, and no check on it is made here.
                return service.SavePOSBillAfterInsertPosBillInfo(ctx, dataEntity);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 导入Excel按方案保存
        /// </summary>
        public static bool SavePosBillAfterImportExcel(Context ctx)
        {
            var service = ServiceFactory.GetService<IPosBillInfoService>(ctx);
            try
            {
                // Only the Context is passed, so the service supplies whatever else the save uses.
                return service.SavePosBillAfterImportExcel(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
