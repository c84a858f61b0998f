/*
 * Declares an import call that takes only a context and an update of sales-bill data for one FID,
 * both returning bool.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IImportCustomerFoodService
    {
        /// <summary>
        /// 脚本调用
        /// </summary>
        bool ImportCustomerFood(Context context);

        bool UpdatePOSSalesBillData(Context context, long FID);
    }
}
