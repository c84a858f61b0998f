using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.JSON;
using System.ServiceModel;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 积分兑换现金接口服务合同
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface IConvertIntegralService
    {
        /// <summary>
        /// 根据物料对应的卡类型，获取可转换的现金可取数据集
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="IntegralQty">积分数量</param>
        /// <param name="guestLevelID">客户级别内码</param>
        /// <param name="cardTypeID">卡种内码</param>
        /// <returns></returns>
        DynamicObjectCollection GetCashAmount(Context ctx, int IntegralQty, string guestLevelID, string cardTypeID);
        /// <summary>
        /// 获取1积分转换的现金
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialID"></param>
        /// <param name="guestLevelID"></param>
        /// <param name="cardTypeID"></param>
        /// <returns></returns>
        decimal GetConvertIntegral(Context ctx,int materialID,string guestLevelID,string cardTypeID);
    }

}
