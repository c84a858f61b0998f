/*
 * Contract for accounting-org lookups. The List<long> from GetAcctOrgIds fits the parameter of
 * GetAcctSysIds, GetSettleOrg takes one org id and one system id, and CheckIsAcctOrg returns a
 * yes/no for the context.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface IBalanceListService
    {
        List<long> GetAcctOrgIds(Context ctx);

        List<long> GetAcctSysIds(Context ctx, List<long> AcctOrgId);

        List<long> GetSettleOrg(Context ctx, long acctOrgId, long acctSysId);

        bool CheckIsAcctOrg(Context ctx);
    }
}
