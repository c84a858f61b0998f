/*
 * Declares three operations that take only a Context and report their outcomes through an
 * OperateResultCollection.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IThridMallMaterialService
    {
        OperateResultCollection DownLoadShMaterial(Context ctx);

        OperateResultCollection DownLoadZhwdMaterial(Context ctx);

        OperateResultCollection UploadZhwdMaterial(Context ctx);
    }
}
