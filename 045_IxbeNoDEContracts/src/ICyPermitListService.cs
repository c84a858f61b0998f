using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Contracts
{
    ///自定义许可名单服务接口
    [RpcServiceError, ServiceContract]
    public interface ICyPermitListService
    {
        /// <summary>
        ///      判断指定请求是否授权管控
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="reqType">请求类型</param>
        /// <param name="id">标识</param>
        /// <param name="message">提示信息</param>
        /// <returns>返回结果用以判断是否授权管控</returns>
        bool isPermitted(Context ctx, string reqType, string id, ref string message);
    }
}
