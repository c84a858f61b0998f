using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.SCM.App.Core
{
    public partial class SaveService
    {
        /// <summary>
        /// 新增单据：the view was opened as a new bill (CreateOpenParameter); its data is made here,
        /// as ModifyBill loads a saved bill's. The view makes the new bill or throws, so res stays
        /// the success CreateBill was handed.
        /// </summary>
        private bool CreateBill(ref JSONObject res)
        {
            this.billView.OpenParameter.Status = Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW;
            this.billView.OpenParameter.PkValue = null;
            ((IDynamicFormViewService)this.billView).LoadData();
            return true;
        }
    }
}
