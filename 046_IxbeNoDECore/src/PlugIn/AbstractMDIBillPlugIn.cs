/*
 * Lets a bill plug-in embed list and bill forms into container controls of its own view and keep
 * track of them. AddListForm and AddBillForm open a form embedded in the given container under a
 * new GUID page id, stored per form id in dictPageIds. GetFilter reads a list page's opening
 * filter once, caches it in dictOrigFilterString and appends an IN condition to it. The cached
 * entry is dropped when that list closes with MDIFormReturnData. BeforeClosed closes the tracked
 * pages that are still open, then runs the base close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;

namespace IxbeNo.DE.Core.PlugIn
{
    public abstract class AbstractMDIBillPlugIn : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Maps a list page id to the trimmed filter that list was opened with, so repeated
        /// GetFilter calls build on the original filter instead of one already narrowed by an
        /// earlier call.
        /// </summary>
        protected Dictionary<string, string> dictOrigFilterString = new Dictionary<string, string>();
        /// <summary>
        /// Maps a form id to the page id of the last form opened for it. Opening the same form id
        /// again overwrites the entry, so BeforeClosed only reaches the newest page of each form
        /// id.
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

            // A new GUID per call keeps each embedded page distinct. Storing it before ShowForm
            // lets GetFilter and BeforeClosed find the page later by form id.
            dictPageIds[formId] = Guid.NewGuid().ToString();
            showParam.PageId = dictPageIds[formId];
            showParam.CustomParams.Add("ShowMenu", showMenu);
            showParam.CustomParams.Add("HiddenMnus", hiddenMnus);
            showParam.CustomParams.Add("HiddenCols", hiddenCols);
            showParam.CustomParams.Add("IsCustomeMDIApp", isCustomeMDIApp);
            this.View.ShowForm(showParam, result =>
            {
                // The caller's callback runs before the cached filter entry is removed below.
                if (callback != null)
                    callback(result);
                // ReturnData is cast to MDIFormReturnData; any other return type yields null and
                // is skipped.
                MDIFormReturnData mdiReturnData = result.ReturnData as MDIFormReturnData;
                // Remove on a missing key only returns false, so the Count check just skips the
                // call when nothing is cached.
                if (mdiReturnData != null && dictOrigFilterString.Count > 0)
                {
                    // Frees the cached filter of the closed list, so the dictionary keeps no entry
                    // for a page that has gone.
                    dictOrigFilterString.Remove(mdiReturnData.PageId);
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
        protected void AddBillForm(string formId, string targetKey, string pkey, OperationStatus status = OperationStatus.ADDNEW, Dictionary<string, string> customParams = null)
        {
            BillShowParameter showParam = new BillShowParameter();
            showParam.FormId = formId;
            showParam.OpenStyle.TagetKey = targetKey;
            showParam.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Embedded;
            showParam.Status = status;
            showParam.PKey = pkey;
            if (customParams != null)
            {
                foreach (string key in customParams.Keys)
                {
                    showParam.CustomParams.Add(key, customParams[key]);
                }
            }
            // Same page-id bookkeeping as AddListForm, so BeforeClosed also closes the embedded
            // bill.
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
            // The first call for a page reads the filter from the open list view and caches it.
            // pageId must name a list view open under this view, because the result of the as-cast
            // is used directly.
            if (dictOrigFilterString.ContainsKey(pageId))
                filter = dictOrigFilterString[pageId];
            else
            {
                filter = (this.View.GetView(pageId) as IListView).OpenParameter.FilterParameter.FilterString.Trim();
                dictOrigFilterString[pageId] = filter;
            }
            // With a cached filter FDocumentStatus='C', key FGroupId and val '1','2', the result
            // is FDocumentStatus='C' And FGroupId IN ('1','2'). With an empty cached filter it is
            // just FGroupId IN ('1','2'). val is inserted as written, so string values must
            // already be quoted.
            return string.Format("{0}{1}{2} IN ({3})", dictOrigFilterString[pageId], string.IsNullOrEmpty(filter) ? string.Empty : " And ", key, val);
        }

        /// <summary>
        /// 界面关闭前事件，此时还未弹出“是否保存数据”的提示框。
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // The page ids are copied to an array first. GetView returns null for a page that has
            // already closed, and the loop skips it.
            var views = dictPageIds.Values.ToArray();
            for (int i = 0, length = dictPageIds.Count(); i < length; i++)
            {
                if (this.View.GetView(views[i]) != null)
                    this.View.GetView(views[i]).Close();
            }
            // Embedded pages are closed before the base handler runs.
            base.BeforeClosed(e);
        }
    }
}
