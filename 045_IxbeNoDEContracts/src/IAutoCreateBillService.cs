/*
 * Remote contract with one operation: from a convert rule, business info and selected list rows it
 * returns a DynamicObject array, and the table name and primary key default to empty strings.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface IAutoCreateBillService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] AutoCreateBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string tableName = "", string primaryKey = "");

    }
}
