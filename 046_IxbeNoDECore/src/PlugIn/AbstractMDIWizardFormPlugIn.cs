/*
 * Gives wizard-form plug-ins the same embedded-form handling as the bill variant. Each list or
 * bill opened into a container gets a new GUID page id, kept per form id. GetFilter combines a
 * list page's cached opening filter with an IN condition. A list that closes with
 * MDIFormReturnData has its cached filter removed. Before the wizard closes, every tracked page
 * that is still open is closed.
 */
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Core.PlugIn
{
    public abstract class AbstractMDIWizardFormPlugIn : AbstractCYWizardFormPlugIn
    {
        /// <summary>
        /// List page id to the trimmed filter the list opened with, read once by GetFilter and
        /// reused afterwards.
        /// </summary>
        protected Dictionary<string, string> dictOrigFilterString = new Dictionary<string, string>();
        /// <summary>
        /// Form id to the newest page id opened for it. A second open of the same form id replaces
        /// the older entry.
        /// </summary>
        protected Dictionary<string, string> dictPageIds = new Dictionary<string, string>();

        /// <summary>
        /// 打开列表界面
        /// </summary>
        /// <param name="formId">表单标识</param>
        /// <param name="targetKey">容器控件标识</param>
        /// <param name="filterString">过滤条件</param>
        /// <param name="hiddenMnus">隐藏工具条Key，多个以逗号隔开</param>
        /// <param name="showMenu">是否显示菜单，1 为显示，0 为不显示</param>
        /// <param name="hiddenCols">隐藏列的字段ID，多个以逗号隔开</param>
        /// <param name="isCustomeMDIApp">是否自定义MDI布局应用</param>
        /// <param name="isIsolationOrg">是否隔离组织</param>
        /// <param name="callback">列表框返回结果回调方法</param>
        protected void AddListForm(string formId, string targetKey, string filterString = "", string hiddenMnus = "", string showMenu = "1",
                string hiddenCols = "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS", string isCustomeMDIApp = "1",
                bool isIsolationOrg = true, Action<FormResult> callback = null)
        {
            ListShowParameter showParam = new ListShowParameter();
            showParam.FormId = formId;
            showParam.OpenStyle.TagetKey = targetKey;
            showParam.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Embedded;
            showParam.IsShowQuickFilter = false;
            showParam.IsIsolationOrg = isIsolationOrg;
            showParam.ListType = 1;
            showParam.ListFilterParameter.Filter = filterString;
            // The page id is recorded before ShowForm so later lookups by form id reach this page.
            dictPageIds[formId] = Guid.NewGuid().ToString();
            showParam.PageId = dictPageIds[formId];
            showParam.CustomParams.Add("ShowMenu", showMenu);
            showParam.CustomParams.Add("HiddenMnus", hiddenMnus);
            showParam.CustomParams.Add("HiddenCols", hiddenCols);
            showParam.CustomParams.Add("IsCustomeMDIApp", isCustomeMDIApp);
            this.View.ShowForm(showParam, result =>
            {
                if (callback != null)
                    callback(result);
                // Unlike the bill variant there is no Count check. Remove on a missing page id
                // simply does nothing.
                if (result.ReturnData is MDIFormReturnData)
                {
                    dictOrigFilterString.Remove((result.ReturnData as MDIFormReturnData).PageId);
                }
            });
        }

        /// <summary>
        /// 打开单据界面
        /// </summary>
        /// <param name="formId">单据标识</param>
        /// <param name="targetKey">容器控件标识</param>
        /// <param name="pkey">打开单据的DataID，仅打开一张</param>
        /// <param name="status">打开单据的状态，查看、新增、修改</param>
        protected void AddBillForm(string formId, string targetKey, string pkey, OperationStatus status = OperationStatus.ADDNEW)
        {
            BillShowParameter showParam = new BillShowParameter();
            showParam.FormId = formId;
            showParam.OpenStyle.TagetKey = targetKey;
            showParam.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Embedded;
            showParam.Status = status;
            showParam.PKey = pkey;
            // AddBillForm here takes no custom parameters, so the bill opens only with the fields
            // set above.
            dictPageIds[formId] = Guid.NewGuid().ToString();
            showParam.PageId = dictPageIds[formId];
            this.View.ShowForm(showParam);
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        /// <param name="pageId">表单唯一标识</param>
        /// <param name="key">分组字段</param>
        /// <param name="val">分组标志，如 {'1','2'} </param>
        protected string GetFilter(string pageId, string key, string val)
        {
            string filter = string.Empty;
            // Only the first call per page reads the list view. The view must exist and be a list
            // view, since the cast result is dereferenced.
            if (dictOrigFilterString.ContainsKey(pageId))
                filter = dictOrigFilterString[pageId];
            else
            {
                filter = (this.View.GetView(pageId) as IListView).OpenParameter.FilterParameter.FilterString.Trim();
                dictOrigFilterString[pageId] = filter;
            }
            // Example: cached FStatus='A', key FGroup, val '1' gives FStatus='A' And FGroup IN
            // ('1'). An empty cache gives FGroup IN ('1').
            return string.Format("{0}{1}{2} IN ({3})", dictOrigFilterString[pageId], string.IsNullOrEmpty(filter) ? string.Empty : " And ", key, val);
        }

        /// <summary>
        /// 界面关闭前事件，此时还未弹出“是否保存数据”的提示框。
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // Snapshot of the page ids. A page already closed returns null from GetView and is
            // passed over.
            var views = dictPageIds.Values.ToArray();
            for (int i = 0, length = dictPageIds.Count(); i < length; i++)
            {
                if (this.View.GetView(views[i]) != null)
                    this.View.GetView(views[i]).Close();
            }
            base.BeforeClosed(e);
        }
    }
}
