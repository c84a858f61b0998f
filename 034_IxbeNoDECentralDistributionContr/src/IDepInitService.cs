/*
 * Declares two read and save pairs, one for dep-init entry rows and one for user-to-dep map rows,
 * plus a bool check and a lookup of DepInitEditEntity records by org ids.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.CD;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IDepInitService
    {
        DynamicObjectCollection GetEntryDataDepInit(Context ctx);
        void SaveDepInit(Context ctx, List<DynamicObject> dyObjects);

        bool IsDepInit(Context ctx);

        List<DepInitEditEntity> GetDepInitData(Context ctx, List<long> ForgIds);

        DynamicObjectCollection GetEntryDataUserDepMap(Context ctx);
        /// <summary>
        /// Rows to save and the string FIDs in lstDelFid arrive as separate arguments.
        /// </summary>
        void SaveUserDepMap(Context ctx, DynamicObjectCollection dyObjects, List<string> lstDelFid);
    }
}
