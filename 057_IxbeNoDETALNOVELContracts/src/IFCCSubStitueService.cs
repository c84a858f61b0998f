/*
 * Contract for cost-card substitution plans. It covers building a filter string from substitute
 * data and the indexes of valid main rows, collecting substitute entries for a batch option,
 * updating replacement material, reading cost cards by key list and entity type, and updating list
 * data for a task. The update methods report outcomes through an IOperationResult that the caller
 * passes in.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// 成本卡替代方案服务方法接口
    /// </summary>
    [System.ComponentModel.Description("成本卡替代方案服务方法接口")]
    public interface IFCCSubStitueService
    {

        string GetSubStituteFilter(Context ctx, DynamicObject subData, List<Int64> vaildMainRowsIndexList);
        /// <summary>
        /// 获取满足替代使条件的替代品成本卡的部分"散料"分录
        /// 该方法考虑了替代品的替代使条件的部分“散料”引用当前成本卡父项原材料、父物料替代-"散料"分录的情况
        /// </summary>
        /// <returns></returns>
        List<DynamicObject> GetSubStituteListResult(Context ctx, Core.TALNOVEL.FCCBatchSubStitueOption batchSubStitueOption);

        /// <summary>
        /// bomId_ReplaceGroupDic maps each BOM ID to a list of integer replace groups; outcomes go
        /// into result, since the method returns nothing.
        /// </summary>
        void UpdateListReplaceMaterial(Context ctx, Dictionary<long,List<int>> bomId_ReplaceGroupDic, Core.TALNOVEL.FCCBatchSubStitueOption option, IOperationResult result);

        //根据key获取满足要求的成本卡（排除了禁用、失效的）（要求同组织同ID）
        //排除订货类型为池化的成本卡
        //取最新成本卡版本，若找不到最新的，再根据一定逻辑判断来取一个版本。
        List<DynamicObject> GetFoodCostCardData(Context ctx, List<long> keysList, string entityType);
        /// <summary>
        /// 修改替代列表替代品及替代品数量
        /// </summary>
        void UpdateListData(Context ctx, DynamicObjectCollection entryData, string taskId, IOperationResult result);
    }
}
