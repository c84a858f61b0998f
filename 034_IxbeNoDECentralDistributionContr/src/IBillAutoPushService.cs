using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    /// <summary>
    /// AutoPush is exposed as a WCF operation with ServiceFault faults. Optional parameter defaults
    /// exist only for C# callers, so a proxy may not carry them over.
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface IBillAutoPushService
    {
        /// <summary>
        /// 单据自动下推
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="objs">需要下推的源单信息</param>
        /// <param name="sourceBill">源单标识 例如： PUR_Requisition</param>
        /// <param name="targetBill">目标单标识 例如：PUR_PurchaseOrder</param>
        /// <param name="pushMessage">下推信息 PUR_Requisition|PUR_PurchaseOrder</param>
        /// <param name="flowKey">流程Key  如果业务流程Key为：A-B-C  则填写A-B-C 默认不填写DEFAULT </param>
        /// <param name="OperationEnum">save 保存 submit 提交 audit 审核</param>
        /// <param name="targetBillTypeId">转单所用的单据类型，多种单据类型时可选</param>
        /// <returns>返回目标单信息</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Dictionary<string, object> AutoPush(Context ctx, DynamicObjectCollection objs,
                                                 string sourceBill,
                                                 string targetBill,
                                                 string pushMessage,
                                                 string flowKey = "DEFAULT",
                                                 FormOperationEnum OperationEnum = FormOperationEnum.Audit,
                                                 string targetBillTypeId = null);
    }
}
