/*
 * Remote contract returning SqlObject values for agreement use, one per agreement and one per
 * agreement and guest pair; the used and received amounts are optional and default to zero.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System.ServiceModel;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 协议处理插件
    /// </summary>

    [ServiceContract]
    [RpcServiceError]
    public interface IAgreeManageService
    {
        //协议使用（提现）
        SqlObject GetAgreementSqlObject(long agreementID, decimal usedAmt = 0, decimal receivedAmt = 0);

        SqlObject GetAgreementItemSqlObject(long agreementID, long agreeGuestID, decimal usedAmt = 0, decimal receivedAmt = 0);
    }
}
