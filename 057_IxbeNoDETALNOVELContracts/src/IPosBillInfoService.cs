/*
 * Declares two save steps for POS bills: one takes a bill data object, the other runs after an
 * Excel import. Each reports success as a bool.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    ///按餐厅业务员对账，从POS上下载回来的原始单据的操作
    /// </summary>
    public interface IPosBillInfoService
    {

        bool SavePOSBillAfterInsertPosBillInfo(Context ctx,DynamicObject dataEntity);
        //公共业务处理类，服务，审核时插入。
        bool SavePosBillAfterImportExcel(Context ctx);
    }
}
