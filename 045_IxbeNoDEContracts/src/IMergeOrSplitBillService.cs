/*
 * Declares a WCF contract of three operations, ReturnGoodsMergeOrSplitBill,
 * AskGoodsMergeOrSplitBill and AskGoodsSumMergeOrSplitBill, that share one signature. Each takes a
 * call context, a conversion rule, business metadata, the selected list rows and an operation type
 * string, and returns an array of DynamicObject bills.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IMergeOrSplitBillService
    {
        /// <summary>
        /// tableName and primaryKey default to empty strings, so callers may omit them.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] ReturnGoodsMergeOrSplitBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "");

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] AskGoodsMergeOrSplitBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "");     

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] AskGoodsSumMergeOrSplitBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "");
    }
}
