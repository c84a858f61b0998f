/*
 * Starts material download and upload runs through an IThridMallMaterialService obtained per call
 * from the contracts ServiceFactory. Each method passes only the Context, returns the service's
 * OperateResultCollection, and closes the service in finally, whether the run returns or throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class ThridMallMaterialServiceHelper
    {
        /// <summary>
        /// Needs no input beyond ctx, so what gets downloaded is decided entirely by the service
        /// and the context.
        /// </summary>
        public static OperateResultCollection DownLoadShMaterial(Context ctx)
        {
            IThridMallMaterialService service = ServiceFactory.GetService<IThridMallMaterialService>(ctx);
            try
            {
                return service.DownLoadShMaterial(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }


        }
        public static OperateResultCollection DownLoadZhwdMaterial(Context ctx)
        {
            IThridMallMaterialService service = ServiceFactory.GetService<IThridMallMaterialService>(ctx);
            try
            {
                return service.DownLoadZhwdMaterial(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }

        }
        /// <summary>
        /// Is the only upload in the class. Like the downloads, it returns the
        /// OperateResultCollection without inspecting it.
        /// </summary>
        public static OperateResultCollection UploadZhwdMaterial(Context ctx)
        {
            IThridMallMaterialService service = ServiceFactory.GetService<IThridMallMaterialService>(ctx);
            try
            {
                return service.UploadZhwdMaterial(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
