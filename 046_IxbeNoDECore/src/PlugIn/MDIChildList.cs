/*
 * Lets whoever opens a list steer it through custom open parameters. ShowMenu and HiddenMnus
 * control toolbar buttons, and HiddenCols hides columns. IsCustomeMDIApp sends row double-clicks
 * to the parent view and, on close, returns an MDIFormReturnData carrying the page ID. PreOpenForm
 * has to run first, because it stores the parameter dictionary that the later handlers read.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;

using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.Core.PlugIn
{
    [Description("MDI列表窗体插件")]
    public class MDIChildList : AbstractListPlugIn
    {
        /// <summary>
        /// 是否启用菜单（0禁用;1启用）
        /// 
        /// </summary>
        private string showMenu = "1";

        /// <summary>
        /// 自定义参数
        /// </summary>
        private Dictionary<string, object> customParams;

        /// <summary>
        /// 打开窗体前
        /// 设置标记参数，标记本次打开窗体是否由多实例应用所打开
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            // The dictionary is kept for later handlers. PrepareFilterParameter checks it for
            // null, while the double-click, bind and close handlers use it directly.
            customParams = e.OpenParameter.GetCustomParameters();
            //显示菜单
            if (customParams.ContainsKey("ShowMenu"))
            {
                // Any value other than "0" leaves the menu shown, because AfterBindData tests only
                // for "0".
                showMenu = customParams["ShowMenu"].ToString();
            }
        }

        /// <summary>
        /// 准备过滤查询参数
        /// 
        /// 1.第一次列表加载时，会执行此方法。
        /// 2.列表上参数修改，点击过滤按钮重新加载时，会执行此方法。
        /// 
        /// 此方法是每次过滤动作开始之前会触发的事件，利用此事件可以动态的向呼出窗体传递隐藏或者自定义的变量参数。
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            //隐藏列
            if (customParams != null && customParams.ContainsKey("HiddenCols"))
            {
                // Each column's wrapped field name is searched for within the wrapped HiddenCols
                // text, and a hit hides that column.
                string cols = CLRExt.WrapString(customParams["HiddenCols"]);
                foreach (var item in e.ColumnFields)
                {
                    if (cols.IndexOf(CLRExt.WrapString(item.FieldName)) > -1)
                    {
                        item.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 绑定数据后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //(True是，False否)隐藏菜单（工具栏1级按钮）
            if (showMenu == "0")
            {
                // HiddenMnus is not consulted when the whole toolbar is hidden.
                AbstractListPlugInExt.HideToolBar(this);
            }
            else
            {
                //菜单按钮 隐藏
                if (customParams.ContainsKey("HiddenMnus"))
                {
                    // HiddenMnus is read as a comma-separated list of toolbar item keys. Each key
                    // is looked up on the main bar and made invisible.
                    string[] mnus = customParams["HiddenMnus"].ToString().Split(',');
                    foreach (string str in mnus)
                    {
                        this.View.GetMainBarItem(str).Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 双击行事件
        /// </summary>
        /// <param name="e"></param>
        public override void ListRowDoubleClick(ListRowDoubleClickArgs e)
        {
            //启用了多实例应用系统
            //直接调用入口界面的实例方法来执行自定义的命令
            if (customParams.ContainsKey("IsCustomeMDIApp")
                && customParams["IsCustomeMDIApp"].ToString() == "1"
                && ListView.CurrentSelectedRowInfo != null)
            {
                //左侧菜单打开，点击双击时
                ((IDynamicFormViewService)View.ParentFormView).CustomEvents(View.OpenParameter.FormId, "CommandName备用", ListView.CurrentSelectedRowInfo.PrimaryKeyValue.ToString());
                // Cancelling stops the default double-click action, so the parent's CustomEvents
                // call takes its place, with the selected row's primary key passed as the
                // argument.
                e.Cancel = true;
            }
            // The base handler runs after e.Cancel is set, so it sees the cancelled state.
            base.ListRowDoubleClick(e);
        }

        /// <summary>
        /// 关闭前执行操作
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);
            if (customParams.ContainsKey("IsCustomeMDIApp"))
            {
                // Whenever the IsCustomeMDIApp key is present, whatever its value, the view hands
                // its page ID back to the parent.
                View.ReturnToParentWindow(this.ReturnData);
            }
        }
        
        protected MDIFormReturnData ReturnData {
            // Each read builds a new object holding only the view's PageId, and its ReturnData is
            // left unset.
            get {
                MDIFormReturnData rdata = new MDIFormReturnData()
                {
                    PageId = View.PageId
                };
                return rdata;
            }
        }
    }



    /// <summary>
    /// Carries data from a closing MDI child list to its parent, and PageId identifies the child
    /// page.
    /// </summary>
    [Description("MDI返回数据模型")]
    public class MDIFormReturnData
    {
        /// <summary>
        /// 上个界面关闭时需要回传的数据
        /// </summary>
        public string PageId
        {
            get;
            set;
        }

        /// <summary>
        /// MDIChildList never sets this, so in the object it returns the value stays null.
        /// </summary>
        public object ReturnData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 子单据体事件类
    /// </summary>
    public class NestedEntryEventArgs
    {
        /// <summary>
        /// 子单据体名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 子单据体主键标识
        /// </summary>
        public string PrimaryKey { get; set; }

        /// <summary>
        /// 映射父实体主键
        /// </summary>
        public string MapObjKey { get; set; }

        /// <summary>
        /// 外键
        /// **区别：映射父单实体 主键 （关联多个单据的外键）
        /// </summary>
        public string ForeignKey { get; set; }

        /// <summary>
        /// 父子单据体唯一性控制值段
        /// </summary>
        public string MutexValue { get; set; }

        /// <summary>
        /// 指定外键对应的值（自定义外键与单据内主键的值） ***外键指向唯一的单据
        /// </summary>
        public string ForeignKeyValue { get; set; }

        /// <summary>
        /// 子单据体主控字段标识
        /// </summary>
        public string HostEntry { get; set; }

        /// <summary>
        /// 子单据体行Key(子单据体行使用的Key)
        /// </summary>
        public string CurrentRowKey { get; set; }
    }

}
