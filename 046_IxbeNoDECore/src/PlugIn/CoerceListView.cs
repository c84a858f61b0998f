/*
 * List plug-in that removes the form's groups before opening, so the list shows ungrouped.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.Core.PlugIn
{
    [Description("忽略分组强制列表显示插件")]
    public class CoerceListView : AbstractListPlugIn
    {
        /// <summary>
        /// 打开前清除表单分组，强制以列表显示
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            // Set before base.PreOpenForm, so the base handler already sees metadata without
            // groups.
            e.OpenParameter.FormMetaData.BusinessInfo.GetForm().FormGroups = null;
            base.PreOpenForm(e);
        }



    }
}
