/*
 * Declares a WCF contract for role-based permissions. IntiData takes a role id, while GetTreeData
 * and GetEntryData read rows either by table and parent id or by entity, role, node and org ids.
 * Five Save operations share one shape: a role id, the new rows and a list of prior status lists,
 * returning a Boolean. ResetRowversion, Check and ShowResult take org and base-data arguments or
 * the context alone.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IPermissionControlService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean IntiData(Context ctx, Int64 lRoleID);

        /// <summary>
        /// orgIDs is a single string, so the caller must pack several organizations into it in the
        /// form the implementation parses.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetEntryData(Context ctx, String entity, Int64 roleID, Int64 nodeID, String orgIDs);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetTreeData(Context ctx, String tableName, Int64 parentID);

        /// <summary>
        /// The prior statuses come as a list of string lists and are passed alongside the new rows
        /// in obj; the four Save operations that follow take the same arguments.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean SaveFoodPermission(Context ctx, Int64 roleID, DynamicObjectCollection obj, List<List<String>> oldFoodStatusList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean SavePOSPermission(Context ctx, Int64 roleID, DynamicObjectCollection obj, List<List<String>> oldPOSStatusList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean SaveCancelReasonPermission(Context ctx, Int64 roleID, DynamicObjectCollection obj, List<List<String>> oldReasonStatusList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean SavePayTypePermission(Context ctx, Int64 roleID, DynamicObjectCollection obj, List<List<String>> oldPayTypeStatusList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean SaveMobilePOSPermission(Context ctx, Int64 roleID, DynamicObjectCollection obj, List<List<String>> oldPOSStatusList);


        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool ResetRowversion(Context ctx, string selOrgId, DynamicObjectCollection obj);

        /// <summary>
        /// Check takes the use org id as Int64, whereas ResetRowversion takes the selected org id
        /// as a string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean Check(Context ctx, Int64 lUseOrgId, String selBaseDataId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection ShowResult(Context ctx);
    }
}
