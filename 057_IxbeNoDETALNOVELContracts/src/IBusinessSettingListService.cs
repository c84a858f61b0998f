/*
 * Contract for business-setting calls: copying a source setting to targets passed as one string,
 * and querying rows by time window, product and organization.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IBusinessSettingListService
    {
        bool CoverBusinessSet(Context context, Int64 lSourceID, string sTargetIDs);

        DynamicObjectCollection GetTimeSetIsOverlap(Context ctx,  DateTime dBegintime, DateTime dEndtime,string PRDID,string FUseOrgId);

    }
}
