/*
 * Declares a DataTable query that takes only the context, a stock lookup by stock number and int
 * org ids, and two calls returning the platform's OperateResultCollection: Save for a single
 * DynamicObject and UpdateMatl, which also takes only the context.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    /// <summary>
    /// 领用出库单相关服务
    /// </summary>
    public interface IUpdateOrgMatlInfoService
    {
        DataTable GetJALMERENUpdateOrgMatlInfo(Context ctx);
        /// <summary>
        /// 根据门店获取配送中心仓库
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="stockNo">仓库编码</param>
        /// <param name="orgIds">门店</param>
        /// <returns>仓库数据表</returns>
        DataTable GetBDStock(Context ctx, string stockNo, List<int> orgIds);

        OperateResultCollection Save(Context ctx, DynamicObject dy);

        OperateResultCollection UpdateMatl(Context ctx);
    }
}
