/*
 * Adds a toolbar handler to a list view: clicking the tbMsgSettings item opens the
 * JALMEREN_SPMatCustMsgSettings form in a new main tab, with this list's page as its parent.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("食品材料耗用单即时生成日志")]
    [DisplayName("食品材料耗用单即时生成日志")]
    public class SPMatCustLogList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is matched ignoring case, and any other toolbar key gets only the base
            // handling.
            if (e.BarItemKey.Equals("tbMsgSettings", StringComparison.InvariantCultureIgnoreCase))
            {
                OpenMsgSettingsForm();
            }
        }

        private void OpenMsgSettingsForm()
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter() { FormId = "JALMEREN_SPMatCustMsgSettings", ParentPageId = this.View.PageId };
            showParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
            View.ShowForm(showParameter);
        }
    }
}
