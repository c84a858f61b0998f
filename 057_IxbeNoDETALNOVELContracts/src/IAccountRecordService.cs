using System.Collections.Generic;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// Contract for balancing-entry (平账) bills and for cancelling their allocated balances.
    /// </summary>
    public interface IAccountRecordService
    {/// <summary>
        /// 按单据的ID来取消分摊余额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstId"></param>
        /// <param name="ifHead">true按照单据头上的ID，false按照单据分录上的ID</param>
        void CanCelDevisionData(Context ctx, List<string> lstId, bool ifHead = false);
        /// <summary>
        /// 对单据分录进行排序
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fid"></param>
        void sortEntryRow(Context ctx, long fid);
        /// <summary>
        /// 外队接口生成平账单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AccountRecordEntityList"></param>
        /// <returns></returns>
        DynamicObject[] AddNewBill(Context ctx, List<AccountRecordEntity> AccountRecordEntityList);
    }
}
