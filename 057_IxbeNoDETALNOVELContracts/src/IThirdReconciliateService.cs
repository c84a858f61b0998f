/*
 * Declares a remotely callable service for reconciliation data. The query methods take a Context,
 * a begin and end date, and either one int organisation id or a set of ids, and they return rows
 * as a DynamicObjectCollection. AddNewBill takes a list of ThirdReconciliateInfo and returns a
 * DynamicObject array.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface IThirdReconciliateService
    {
        DynamicObjectCollection GetReconciliateDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid);

        DynamicObjectCollection GetReconciliateDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList);

        DynamicObjectCollection GetPosBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid);

        DynamicObjectCollection GetPosBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList);

        DynamicObjectCollection GetThirdRecRecord(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList);

        DynamicObject[] AddNewBill(Context ctx, List<ThirdReconciliateInfo> thirdReconciliateInfoList);

        /// <summary>
        /// Takes organisation ids as a HashSet&lt;int&gt;, whereas the other multi-organisation
        /// queries take a List&lt;string&gt;.
        /// </summary>
        DynamicObjectCollection GetDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList);
    }
}
