using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 清机数据接口服务契约
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface IClearMachine_NewService
    {
        /// <summary>
        /// 基础资料取数
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        List<DynamicObjectCollection> GetBaseData(Context ctx, Dictionary<string, object> dctFilter);
        /// <summary>
        /// 结算汇总数据取数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetSettleSummaryData(Context ctx, Dictionary<string, object> dctFilter);
        /// <summary>
        /// 卖场汇总数据取数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDeptSummaryData(Context ctx, Dictionary<string, object> dctFilter);
        /// <summary>
        /// 卖场分类汇总数据取数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDeptSummaryKindData(Context ctx, Dictionary<string, object> dctFilter);
        /// <summary>
        /// 客户汇总数据取数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetGuestData(Context ctx, Dictionary<string, object> dctFilter);
        /// <summary>
        /// 取门票赠送信息数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        [OperationContract,FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetBlindGiveInfoData(Context ctx, Dictionary<string, object> dctFilter);
        /// <summary>
        /// 取门票认购转存数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        [OperationContract,FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetSubscriptionInfoData(Context ctx, Dictionary<string, object> dctFilter);
        
        /// <summary>
        /// 取单据下推源单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetBillSourceData(Context ctx, Dictionary<string, object> dctFilter);
        /// <summary>
        /// 保存导出数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="Id"></param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void SaveExportData(Context ctx, long Id);
        /// <summary>
        /// 取导出信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DataTable GetExportData(Context ctx, long Id);
        /// <summary>
        /// 清理数据表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="Id"></param>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        void DeleteData(Context ctx, long Id);
    }
}
