/*
 * Declares a read of entry rows as a DynamicObjectCollection and a Save that takes such rows and
 * returns a bool.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IDeliveryMethodService
    {
        /// <summary>
        /// 获取配送明细的数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        DynamicObjectCollection GetEntryData(Context ctx);
        bool Save(Context ctx, DynamicObjectCollection dyObjects);
    }
}
