/*
 * Links a tabbed parent form to the child list it hosts. AfterBindData switches on
 * selection-change events for the FTab control so that tab switches reach TabItemSelectedChange.
 * CustomEvents answers the DE_TALNOVEL_POSFloor key by replacing the child list's filter with one
 * that the base GetFilter builds from the event arguments, then reloads the list. Both handlers
 * find the child through the inherited dictPageIds, so the child's page id must already be
 * registered there under that key.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Parent form that hosts a child list for key DE_TALNOVEL_POSFloor and refilters that list whenever
    /// the parent raises a custom event.
    /// </summary>
    [Description("测试列表嵌套")]
    public class TestFormEdit : AbstractMDIBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            //通过设置SetFireSelChanged(true)，让子窗口知道激活消息
            base.View.GetControl<TabControl>("FTab").SetFireSelChanged(true);
        }

        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);

            switch (e.Key)
            {
                // dictPageIds maps the event key to the child's page id, and the cast yields null
                // if that view is not a list view.
                case "DE_TALNOVEL_POSFloor":
                    // 通过 控件标识去找到子窗口
                    IListView keyListViewByParentFocus = (base.View.GetView(this.dictPageIds[e.Key]) as IListView);
                    var kk = keyListViewByParentFocus.OpenParameter.FilterParameter.FilterString.Trim();
                    // 设置条件 实现联动效果
                    keyListViewByParentFocus.OpenParameter.FilterParameter.FilterString = base.GetFilter(this.dictPageIds[e.Key], "FID", e.EventArgs);

                    // 刷新页面
                    keyListViewByParentFocus.Refresh();
                    keyListViewByParentFocus.SendDynamicFormAction(keyListViewByParentFocus);
                    break;
                default:
                    break;
            }
        }

        public override void TabItemSelectedChange(TabItemSelectedChangeEventArgs e)
        {
            base.TabItemSelectedChange(e);
            // The comparison is case-sensitive, so this branch runs only when the event reports
            // the key in upper case.
            if(e.Key == "FTAB")
            {
                // Only the tab at index 1 looks up the child list.
                if (e.TabIndex == 1)
                {
                    IListView tabKeyListView = (base.View.GetView(this.dictPageIds["DE_TALNOVEL_POSFloor"]) as IListView);
                    var rowinfo = tabKeyListView.CurrentSelectedRowInfo;
                }
            }
        }
    }
}
