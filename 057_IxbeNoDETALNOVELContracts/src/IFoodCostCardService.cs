/*
 * Contract for cost-card work: setting defaults, finding which organizations may change data,
 * checking allocation rules, pricing per unit, and reading or versioning cards by key and
 * material. setDefault has two overloads. One takes a single card by organization, food and card
 * ID. The other takes a set of data objects.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IFoodCostCardService
    {
        void setDefault(Context context, long USEORGID, long FOODID, long FID);

        void setDefault(Context context, IEnumerable<DynamicObject> dyObjArray);

        /// <summary>
        /// 获取可修改的组织
        /// </summary>
        List<long> getCanAlterInformationOrg(Context ctx, string dataTypeId, string Key);
        /// <summary>
        /// 判断当前数据
        /// </summary>
        /// <returns></returns>
        bool ifCanAlterInformation(Context ctx, string dataTypeId, string Key, long OrgId);
        /// <summary>
        /// 成本卡分配规则判断
        /// </summary>
        /// <param name="errorMsg"></param>
        void Allotevalid<T>(Context ctx, T info, ref string errorMsg);

        #region  动态菜单操作

        /// <summary>
        /// 获取当前单位价格,如果非基本计量单位，需要把当前单位价格转换为基本计量单位的备货价格
        /// </summary>
        decimal GetPrice(Context context, Int64 MaterialId, Int64 unit);

        /// <summary>
        /// Answers with a single bool for the whole list of entry IDs.
        /// </summary>
        bool hasAlloteEntry(Context ctx, List<long> lstEntryId);

        DynamicObjectCollection getMaterialidByKey(Context ctx, string keys);

        DynamicObjectCollection getFoodCostCardByMaterial(Context ctx, string keys,long materialid);


        /// <summary>
        /// updateOldVersion and saveAsNewVersion share one signature, so the caller's choice of
        /// method is the only thing that separates the two paths.
        /// </summary>
        void updateOldVersion(Context ctx, DynamicObjectCollection dycol, DynamicObject dMaterialID);

        void saveAsNewVersion(Context ctx, DynamicObjectCollection dycol, DynamicObject dMaterialID);
        #endregion
    }
}
