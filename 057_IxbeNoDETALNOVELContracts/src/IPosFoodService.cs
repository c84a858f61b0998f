/*
 * Declares one picture-sync call that takes a data object and returns an int.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IPosFoodService
    {
        //点餐图片同步
        int UpdateAllocatePicture(Context ctx, DynamicObject dy);
    }
}
