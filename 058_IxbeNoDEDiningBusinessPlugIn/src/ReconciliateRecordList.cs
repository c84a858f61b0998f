/*
 * Adds a toolbar action to the reconciliation record list. Clicking TBDIFFERDEAL opens the
 * JALMEREN_DifferRecordDeal form as a modal child of this list, and passes this list's form id
 * along.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Util;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("对账记录单列表插件")]
    public class ReconciliateRecordList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                // The key is upper-cased with the invariant culture, so the toolbar key matches in
                // any letter case.
                case "TBDIFFERDEAL":
                    DynamicFormShowParameter formParam = new DynamicFormShowParameter();
                    formParam.ParentPageId = this.View.OpenParameter.FormId;
                    //模态显示
                    formParam.OpenStyle.ShowType = ShowType.Modal;
                    //唯一标识
                    formParam.PageId = SequentialGuid.NewGuid().ToString();
                    //设置标识符
                    formParam.FormId = "JALMEREN_DifferRecordDeal";
                    // The child form reads ParentFormId to learn which list opened it.
                    formParam.CustomParams.Add("ParentFormId", this.View.OpenParameter.FormId);
                    this.View.ShowForm(formParam, null);
                    break;
            }
        }
    }
}
