using Kingdee.BOS;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using System.ServiceModel;
using System.Data;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 接口服务契约
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface ICreditBillChangeBill
    {
        /// <summary>
        /// 判断是否存在源业务单
        /// </summary>
        /// <param name="ctx">上下文信息对象</param>
        /// <param name="FSRCBILLNO">源单编号：FID</param>
        /// <returns>查询到的源业务单数据</returns>
       DataTable IfHaveSRCBillNO(Context ctx, string FSRCBILLNO);
        
      

    }
}
