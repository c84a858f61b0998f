/*
 * Lets whoever opens this list reshape it through custom open parameters. PreOpenForm copies those
 * parameters into customParams, and the later handlers read that field. HiddenCols hides columns,
 * ShowMenu set to 0 hides the whole toolbar, and HiddenMnus hides single toolbar items. When
 * IsCustomeMDIApp is 1, a double-click passes the selected key to the parent's CustomEvents
 * instead of running the default action. On close, the page id goes back to the parent window.
 */
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("窗口交互加载")]
    public class TestLayoutChg : AbstractListPlugIn
    {
        /// <summary>
        /// Set in PreOpenForm; the other handlers index it without a null check, so they depend on
        /// PreOpenForm running first.
        /// </summary>
        private Dictionary<string, object> customParams;//自定义参数
        /// <summary>
        /// Defaults to 1, so the toolbar stays visible unless the opener passes ShowMenu.
        /// </summary>
        private string showMenu = "1";   // 是否显示主菜单1：显示 0：隐藏

        // 打开单据前事件
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            customParams = e.OpenParameter.GetCustomParameters();

            if (customParams.ContainsKey("ShowMenu"))
            {
                showMenu = customParams["ShowMenu"].ToString();
            }
        }

        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);

            //动态隐藏某些列
            if (customParams.ContainsKey("HiddenCols"))
            {
                string cols = customParams["HiddenCols"].WrapString();
                foreach (ColumnField defineColumn in e.ColumnFields)
                {
                    // This is a plain substring test: a column is hidden when its wrapped field
                    // name occurs anywhere in the wrapped HiddenCols value.
                    if (cols.IndexOf(defineColumn.FieldName.WrapString()) > -1)
                    {
                        defineColumn.Visible = false;
                    }
                }
            }
        }

        //数据绑定后事件
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (showMenu == "0")
                this.HideToolBar();
            else
            {
                if (customParams.ContainsKey("HiddenMnus"))
                {
                    // Keys are split on commas and not trimmed, so each entry must match a main
                    // bar item key exactly.
                    string[] menus = customParams["HiddenMnus"].ToString().Split(',');
                    foreach (var item in menus)
                    {
                        View.GetMainBarItem(item).Visible = false;
                    }
                }
            }
        }

        //双击行事件
        public override void ListRowDoubleClick(ListRowDoubleClickArgs e)
        {
            // The && operators short-circuit, so the value is read only when the IsCustomeMDIApp
            // key exists.
            if (customParams.ContainsKey("IsCustomeMDIApp") && customParams["IsCustomeMDIApp"].ToString() == "1" && ListView.CurrentSelectedRowInfo != null)
            {
                // 调用Web窗口插件中重写的CustomEvents方法
                (this.View.ParentFormView as IDynamicFormViewService).CustomEvents(this.View.OpenParameter.FormId, ResManager.LoadKDString("CommandName备用", "016035000000021", SubSystemType.HM), ListView.CurrentSelectedRowInfo.PrimaryKeyValue.ToString());
                // The parent has already received the row key, so the default double-click
                // handling is cancelled before base runs.
                e.Cancel = true;
            }
            base.ListRowDoubleClick(e);
        }

        //窗口关闭前事件
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);

            // Only the page id is returned, which lets the parent tell which child closed.
            MDIFormReturnData returnData = new MDIFormReturnData()
            {
                PageId = this.View.PageId
            };

            this.View.ReturnToParentWindow(returnData);
        }
    }
}
