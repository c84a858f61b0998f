using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// Contract for dish loss (报损) bills.
    /// </summary>
    public interface IFoodDemageBillService
    {
        /// <summary>
        /// 获取成本卡父项数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        DynamicObjectCollection getMaterialByKey(Context ctx, string keys);
        /// <summary>
        /// 处理物料数据，生成对应物料的物料大类菜品大类菜式数据。
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstFid"></param>
        bool ProcessMaterialData(Context ctx, List<long> lstFid);
    }
}
