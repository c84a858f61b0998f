/*
 * List plug-in that shows food cost cards inside a parent form and forwards user actions to that
 * parent. Each time the list initializes, customer food data is imported through a service helper,
 * and a failure shows a message without stopping the list from opening. View and Modify clicks are
 * checked against function permissions. Those clicks, single clicks and double clicks send the
 * selected row's primary key to the parent view through CustomEvents under the sQueryPage key. The
 * platform's own handling of these actions is then cancelled, so the parent form decides what
 * opens.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 自定义饮食卡别单据插件
    /// </summary>
    public class CustomFoodCostCardList : AbstractListPlugIn
    {
        /// <summary>
        /// 子页面
        /// </summary>
        string sQueryPage = "";

         /// <summary>
        ///  是否从覆盖操作打开界面
         /// </summary>
        private bool isCover = false;

        /// <summary>
        /// 源数据主键
        /// </summary>
        private long lSourceID = 0L;

        public override void OnInitialize(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.InitializeEventArgs e)
        {
            // The import runs before base initialization, so the list binds after the import,
            // whether it succeeded or failed.
            if (!ImportCustomerFoodServiceHelper.ImportCustomerFood(Context))
            {
                View.ShowErrMessage(ResManager.LoadKDString("前台销售数据获取有误，请尝试重新获取！", "016035000000001", SubSystemType.SCM), "", MessageBoxType.Advise);
            }
            base.OnInitialize(e);
        }

        /// <summary>
        /// 用于处理从覆盖操作打开界面时加载数据
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // The "IsFromCover" value is compared with "True" ignoring case. When the parameter is
            // absent, isCover keeps its false default.
            object isFromCover = ListView.OpenParameter.GetCustomParameter("IsFromCover");
            if (isFromCover != null)
            {
                isCover = isFromCover.ToString().EqualsIgnoreCase("True");
            }

          
            //隐藏更多里面或拆分分配
            View.GetMainBarItem("tbSplitAllocate").Visible = false;
        }

        /// <summary>
        /// 子页面工具栏点击
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                //查阅
                case "TBVIEW":
                    // A denied permission cancels the click, so the platform's own view action
                    // never runs.
                    if (!CheckPermission(e))
                    {                       
                        e.Cancel = true;
                        return;
                    }
                    // With no selected row nothing is forwarded, but the click is still cancelled
                    // below, so the button does nothing.
                    if(ListView.CurrentSelectedRowInfo != null)
                    {
                              ((IDynamicFormViewService)View.ParentFormView).CustomEvents(sQueryPage, "ViewBill", ListView.CurrentSelectedRowInfo.PrimaryKeyValue.ToString());
                    }

                  
                    // Cancelling stops the list from opening the bill itself, so only the parent's
                    // "ViewBill" handler reacts.
                    e.Cancel = true;
                    break;
                //修改
                case "TBMODIFY":
                    if (!CheckPermission(e))
                    {                      
                        e.Cancel = true;
                        return;
                    }
                    if(ListView.CurrentSelectedRowInfo != null)
                    {
                       ((IDynamicFormViewService)View.ParentFormView).CustomEvents(sQueryPage, "ModifyBill", ListView.CurrentSelectedRowInfo.PrimaryKeyValue.ToString());
                    }
                  

                    e.Cancel = true;
                    break;
                //关闭
                case "TBCLOSE":
                    ((IDynamicFormViewService)View.ParentFormView).CustomEvents(sQueryPage, "CLOSEWINDOWBYLIST", "");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 单击查阅（点击列表行时查阅）
        /// </summary>
        /// <param name="e"></param>
        public override void ListViewClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ListViewClickArgs e)
        {
            base.ListViewClick(e);

            // The base click handler runs first, then the parent is told to show the selected row.
            if(ListView.CurrentSelectedRowInfo != null)
            {
                 ((IDynamicFormViewService)View.ParentFormView).CustomEvents(sQueryPage, "ViewBill", ListView.CurrentSelectedRowInfo.PrimaryKeyValue.ToString()); 
            }
            

        }

        //双击行处理查看卡别单据
        public override void ListRowDoubleClick(ListRowDoubleClickArgs e)
        {
            if(ListView.CurrentSelectedRowInfo != null)
            {
                 ((IDynamicFormViewService)View.ParentFormView).CustomEvents(sQueryPage, "ViewBill", ListView.CurrentSelectedRowInfo.PrimaryKeyValue.ToString());
            }
          
            // Cancelling suppresses the list's default double-click behaviour, so the parent view
            // decides what to show.
            e.Cancel = true;
        }

        /// <summary>
        /// 权限检查
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool CheckPermission(BarItemClickEventArgs e)
        {
            // The menu bar item is found by key, ignoring case. SingleOrDefault throws if two
            // items share the key, and gives null if none match.
            var barItems = ListView.BillLayoutInfo.GetFormAppearance().ListMenu.BarItems;
            var permissionItemId = Kingdee.BOS.Core.Metadata.FormElement.FormOperation.GetPermissionItemIdByMenuBar(View,
                barItems.Where(p => p.Key.EqualsIgnoreCase(e.BarItemKey)).SingleOrDefault());
            // Permission is checked against the business object "DE_FIN_CustomFoodCostCardPanel"
            // rather than the list's own form id, so grants must be set on that object.
            var result = Kingdee.BOS.ServiceHelper.PermissionServiceHelper.FuncPermissionAuth(this.View.Context, new Kingdee.BOS.Core.Permission.BusinessObject()
            {
                Id = "DE_FIN_CustomFoodCostCardPanel"  //权限对象ID
            }, permissionItemId);
            return result.Passed;
        }
    }
}
