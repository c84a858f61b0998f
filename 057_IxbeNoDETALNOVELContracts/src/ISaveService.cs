/*
 * Extends IOperationService with two Save overloads, each a WCF operation declaring ServiceFault.
 * One returns the data objects. The other takes BusinessInfo metadata and optional OperateOption
 * and returns an IOperationResult.
 */
using System.ServiceModel;

using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using System.ServiceModel.Web;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
	/// <summary>
	///适用于C/S下原型窗体树表关联的操作 
	/// </summary>
#pragma warning disable CS3008 // CLS 规则仅约束对外 API（类型或成员）。
    public interface ISaveService : IOperationService
#pragma warning restore CS3008 // CLS 规则仅约束对外 API（类型或成员）。
    {
        /// <summary>
        /// This overload has no BusinessInfo or options; callers that need metadata or an operation
        /// result use the second overload.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] Save(Context ctx, DynamicObject[] dataObject);

        /// <summary>
        /// 提交数据接口
        /// </summary>
        /// <param name="ctx">Context</param>
        /// <param name="info">元数据信息对象</param>
        /// <param name="dataObject">单据数据包</param>
        /// <param name="option">操作可选参数</param>
        /// <returns>IOperationResult</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        IOperationResult Save(Context ctx, BusinessInfo info, DynamicObject[] dataObject, OperateOption option = null);
    }
}
