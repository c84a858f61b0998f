/*
 * Static pass-throughs for bill splitting and merging. Each of the three methods resolves an
 * IMergeOrSplitBillService from the context and forwards the convert rule, business metadata,
 * selected list rows, operation type, table name and primary key unchanged. Each returns the
 * DynamicObject array the service produces and calls CloseService in a finally block, so the
 * service is handed back even when the call throws. The methods differ only in which service
 * operation they invoke.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// Holds no state, so its static methods can be called in any order; every call resolves the
    /// service afresh from the given context.
    /// </summary>
    public class MergeOrSplitBillServiceHelper
    {
        #region MergeOrSplitBillServiceHelper
        /// <summary>
        /// 退货通知单，单据拆分，生成对应的销售退货单
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="rule">规则信息</param>
        /// <param name="bsInfo">业务元数据</param>
        /// <param name="selectRows">下推选择行</param>
        /// <param name="OpType">操作类型</param>
        /// <param name="tableName">表名</param>
        /// <param name="primaryKey">主键</param>
        /// <returns>返回值</returns>
        public static DynamicObject[] ReturnGoodsMergeOrSplitBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "")
        {
            // tableName and primaryKey default to empty strings and are passed on as given, like
            // every other argument.
            var service = ServiceFactory.GetService<IMergeOrSplitBillService>(ctx);
            try
            {
                return service.ReturnGoodsMergeOrSplitBill(ctx, rule, bsInfo, selectRows, OpType, tableName, primaryKey);
            }
            finally { ServiceFactory.CloseService(service); }

        }

        /// <summary>
        /// 决保处理单拆分 -“处理单拆分”方法
        /// 生成到退货通知单
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="rule">规则信息</param>
        /// <param name="bsInfo">业务元数据</param>
        /// <param name="selectRows">下推选择行</param>
        /// <param name="OpType">操作类型</param>
        /// <param name="tableName">表名</param>
        /// <param name="primaryKey">主键</param>
        /// <returns>返回值</returns>
        public static DynamicObject[] AskGoodsMergeOrSplitBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "")
        {
            var service = ServiceFactory.GetService<IMergeOrSplitBillService>(ctx);
            try
            {
                // Same forwarding as ReturnGoodsMergeOrSplitBill, but it calls the service's
                // AskGoodsMergeOrSplitBill operation.
                return service.AskGoodsMergeOrSplitBill(ctx, rule, bsInfo, selectRows, OpType, tableName, primaryKey);
            }
            finally { ServiceFactory.CloseService(service); }

        }

        /// <summary>
        /// 决保处理单按商品汇总退款数量，生成退货通知单 -“处理单拆分”方法
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="rule">规则信息</param>
        /// <param name="bsInfo">业务元数据</param>
        /// <param name="selectRows">下推选择行</param>
        /// <param name="OpType">操作类型</param>
        /// <param name="tableName">表名</param>
        /// <param name="primaryKey">主键</param>
        /// <returns>返回值</returns>
        public static DynamicObject[] AskGoodsSumMergeOrSplitBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "")
        {
            var service = ServiceFactory.GetService<IMergeOrSplitBillService>(ctx);
            try
            {
                // Calls the summing variant AskGoodsSumMergeOrSplitBill; this helper does no
                // grouping or totalling of its own.
                return service.AskGoodsSumMergeOrSplitBill(ctx, rule, bsInfo, selectRows, OpType, tableName, primaryKey);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        #endregion
    }
}
