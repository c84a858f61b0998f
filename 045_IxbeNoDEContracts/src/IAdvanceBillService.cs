/*
 * Remote contract for advance data. GetAdvanceInfo reads rows for an agreement id under a context,
 * and three methods take no context and return SqlObject values for an agreement, two with a
 * received amount defaulting to zero.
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
    [ServiceContract]
    [RpcServiceError]
    public interface IAdvanceBillService
    {
        DynamicObjectCollection GetAdvanceInfo(Context ctx, long agreeId);

        SqlObject ReceivableToAgreementSqlObject(long agreementID, decimal receivedAmt = 0);

        SqlObject AdvanceToAgreementSqlObject(long agreementID, decimal receivedAmt = 0);

        SqlObject AgreementSqlObject(long agreementID);
    }
}
