/*
 * Blocks saving a POS glossary entry when the word in FGlosWord is longer than the limit in
 * FWordSizeMax. It shows a localized message and sets Cancel before the base handler runs, so the
 * save stops.
 */
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 餐饮POS词汇管理维护表单插件
    /// </summary>
    [Description("餐饮POS词汇管理维护表单插件")]
    public class POSGlossaryEdit : AbstractBillPlugIn
    {
        private const SubSystemType DiningSubSystem = (SubSystemType)13;

        /// <summary>
        /// 保存前，检查设置名称是否超过最大字数
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(Kingdee.BOS.Core.Bill.PlugIn.Args.BeforeSaveEventArgs e)
        {
            // The limit is read as text and parsed, so a non-numeric value throws. Length counts
            // UTF-16 characters, so each Chinese character counts as one: with a limit of 4, a
            // five-character word is rejected.
            int max = int.Parse(this.View.Model.GetValue("FWordSizeMax").ToString());
            // An empty word is treated as length 0 and always passes.
            string name = (this.View.Model.GetValue("FGlosWord") ?? string.Empty).ToString();
            if (name.Length > max)
            {
                this.View.ShowMessage(ResManager.LoadKDString("设置名称不能超过最大长度。", "016035000000016", DiningSubSystem));
                e.Cancel = true;
            }
            base.BeforeSave(e);
        }
    }
}
