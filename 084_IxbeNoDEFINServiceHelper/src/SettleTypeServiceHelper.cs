/*
 * Gets an ISettleTypeService for the context, forwards the selected ids to PostBlncDataToO2O, and
 * closes the service in a finally block.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.FIN.Contracts;

namespace IxbeNo.DE.FIN.ServiceHelper
{
    public class SettleTypeServiceHelper
    {
        public static bool PostBlncDataToO2O(Context ctx, int[] selectIds, ref string msg)
        {
            ISettleTypeService service = ServiceFactory.GetService<ISettleTypeService>(ctx);

            try
            {
                // msg is passed by ref, so any text the service writes reaches the caller along
                // with the bool.
                return service.PostBlncDataToO2O(ctx, selectIds, ref msg);
            }
            finally
            {
                // 关闭服务
                ServiceFactory.CloseService(service);
            }
        }
    }
}
