/*
 * Repeats the three bill checks of IDistributionService with identical signatures, and adds a
 * DataTable summary query taking a dispatch org id, a group-by string and entity rows, plus a
 * write-back keyed by string bill id and type.
 */
using System.Data;
using Kingdee.BOS;
using System.ServiceModel;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm.DataEntity;
namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IDistributionSumService
    {
        string GetBillStatus(Context ctx, long fid);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool BillIsAssociated(Context ctx, string linkTable, string[] fid);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int GetPURReqEntryEntryRowNum(Context ctx, long fid);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DataTable GetSummaryList(Context ctx, int DispatchOrgID, string sGroupBy, DynamicObjectCollection objCollectionEntity);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool WriteBack(Context ctx, string sBillID, string sBillType);
    }
}
