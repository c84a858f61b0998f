/*
 * Declares a WCF contract for settlement across organizations through transfer bills. GetRule
 * returns a conversion rule for a source bill, a target bill and a rule name. SaveTransferBill
 * takes selected rows and two rule names, one for the out side and one for the in side. The
 * remaining operations query or delete by form id and table name.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IOverOrgSettleService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ConvertRuleElement GetRule(Context ctx, string sourceBill, string targetBill, string ruleName);

        /// <summary>
        /// Returns void, so any failure reaches callers as a fault rather than as a result value.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveTransferBill(Context ctx, ListSelectedRowCollection selectRows, string formId, string genTransFerOutRuleName, string genTransFerInRuleName);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DataTable GetCannotDeleteFormData(Context ctx, ExtendedDataEntity[] objs, string tableName, string formId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool DeleteTransferBill(Context ctx, string formId, DynamicObject[] deleteSourceData);

        /// <summary>
        /// GetTransferOutIdList and GetTransferInIdList share one signature: entry ids, a table
        /// name and a form id in, string ids out.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<string> GetTransferOutIdList(Context ctx, List<string> entryIds, string tableName, string formId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<string> GetTransferInIdList(Context ctx, List<string> entryIds, string tableName, string formId);

    }
}
