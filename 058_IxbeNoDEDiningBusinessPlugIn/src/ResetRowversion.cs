/*
 * Lets a user pick a task group from a tree loaded level by level and an organization from a
 * locked combo. It lists that group's tasks and their table lists in the FEntityResetRowversion
 * grid, and sends the grid rows to PermissionControlServiceHelper.ResetRowversion when the tbReset
 * bar item is clicked. OnLoad runs InitOrgId before BindDataEntry, so selOrgId already holds the
 * current organization for the first query, and lParentID is still 0 then. A tree click updates
 * lParentID and rebinds the grid. If isSave is false and any row is ticked in FNeedReset, the user
 * is first asked to reset, discard or cancel. DataChanged clears isSave on every edit, and Reset
 * sets it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper;
using System.Text;
using Kingdee.BOS.Core.CommonFilter;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 时间戳重置页面控件
    /// </summary>
    public class ResetRowversion : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 获取或设置是否是已经保存
        /// </summary>
        bool isSave = false;

        /// <summary>
        /// ID of the tree node last clicked, which BindDataEntry passes as the parent for the grid
        /// query. It stays 0 until a node is clicked, and TreeNodeClick assigns it before any
        /// unsaved-changes prompt is shown.
        /// </summary>
        long lParentID;

        /// <summary>
        /// Name and number of each tree node loaded so far, keyed by node id. GetTreeViewData
        /// recreates it only when the root level loads, so expanded child levels accumulate in it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _dctNodes;
        /// <summary>
        /// Parent id of the tree level being loaded, parsed from the requested node id; 0 means the
        /// root level.
        /// </summary>
        private int _parentId;
        /// <summary>
        /// Tree level last loaded, or 0 after a click on a node that has no id.
        /// </summary>
        private int _currId;

        /// <summary>
        /// On Load
        /// </summary>
        /// <param name="e">The e </param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Order matters: InitOrgId sets selOrgId, which BindDataEntry sends with its query.
            // Reversed, the first load would pass an empty organization.
            InitOrgId();
            BindDataEntry();
        }

        /// <summary>
        /// Occurs when [data changed].
        /// </summary>
        /// <param name="e">The <see cref="Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs"/> instance containing the event data.</param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            // 有字段值修改时，置isSave
            isSave = false;

            // Only the organization combo has extra handling. Changing it updates selOrgId but
            // does not reload the grid, so the new organization takes effect from the next
            // BindDataEntry or Reset.
            switch (e.Field.Key.ToUpper())
            {
                case "FORGID":
                    selOrgId = Convert.ToString(e.NewValue);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 绑定序时簿数据
        /// </summary>
        private void BindDataEntry()
        {
            // Rows are fetched for the selected tree node and organization. Each returned row must
            // carry FID, FName and FTableList, which the loop copies into the grid.
            DynamicObjectCollection dyColl = PermissionControlServiceHelper.GetEntryData(this.Context, "FEntityResetRowversion", 0, this.lParentID, selOrgId);

            // The grid is cleared and refilled between BeginIniti and EndIniti, so every call
            // rebuilds it from scratch and drops any FNeedReset ticks the user made.
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData("FEntityResetRowversion");

            if (dyColl.Count > 0)
            {
                for (int i = 0; i < dyColl.Count; i++)
                {
                    int rowIndex = AddNewRowToEntity("FEntityResetRowversion");
                    this.View.Model.SetValue("FTaskID", dyColl[i]["FID"], rowIndex);
                    this.View.Model.SetValue("FTaskName", dyColl[i]["FName"], rowIndex);
                    this.View.Model.SetValue("FTableList", dyColl[i]["FTableList"], rowIndex);
                }
            }

            this.View.Model.EndIniti();
            // The entry is refreshed once after EndIniti so the client shows the rebuilt rows.
            this.View.UpdateView("FEntityResetRowversion");
        }

        /// <summary>
        /// 新增分录行
        /// </summary>
        /// <param name="entryKey">The entry key.</param>
        /// <returns>System.Int32.</returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // The new row is appended at the end, so its index is the row count minus one; with
            // three rows after the call it returns 2.
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Bars the item click.
        /// </summary>
        /// <param name="e">The e.</param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string barItemKey = e.BarItemKey;
            if (barItemKey != null)
            {
                // Only tbReset is handled here. e.Cancel is set after Reset runs, while other bar
                // items pass through to the base handler unchanged.
                if (barItemKey == "tbReset")
                {
                    Reset();
                    e.Cancel = true;
                }
            }
            base.BarItemClick(e);
        }

        /// <summary>
        /// reset
        /// </summary>
        private void Reset()
        {
            // 获取序时簿中的所有数据行
            Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntityResetRowversion");
            // Every grid row is passed, ticked or not, and the service receives the whole
            // collection together with selOrgId.
            DynamicObjectCollection entityDataObject = base.View.Model.GetEntityDataObject(entity);

            PermissionControlServiceHelper.ResetRowversion(this.Context, selOrgId, entityDataObject);

            // Marks the grid as handled, so the next tree click skips the unsaved-changes prompt
            // until a field is edited again.
            isSave = true;

            string showInfo = ResManager.LoadKDString("重置时间戳成功！", "016115000000709", SubSystemType.GL, new object[0]);
            View.ShowMessage(showInfo, MessageBoxType.Notice);
        }

        /// <summary>
        /// 获取树形控件数据，覆盖基类（AbstractDynamicFormPlugIn）的 GetTreeViewData 方法
        /// </summary>
        /// <param name="treeNodeArgs">The tree node arguments.</param>
        /// <returns>List&lt;TreeNode&gt;.</returns>
        public override List<TreeNode> GetTreeViewData(TreeNodeArgs treeNodeArgs)
        {
            List<TreeNode> roots = new List<TreeNode>();

            // 父节点ID获取
            if (string.IsNullOrEmpty(treeNodeArgs.NodeId))
            {
                _parentId = 0;
            }
            else
            {
                // A node id that is not a number leaves _parentId at 0, so the root level is
                // loaded again.
                int.TryParse(treeNodeArgs.NodeId, out _parentId);
            }

            DynamicObjectCollection treeData;
            string tableName = "T_DTS_TaskGroup";
            treeData = PermissionControlServiceHelper.GetTreeData(this.Context, tableName, System.Convert.ToInt64(_parentId));

            // The node cache is cleared only when the top level loads; expanding a child level
            // adds to the existing cache.
            if (_parentId == 0)
            {
                _dctNodes = new Dictionary<string, Dictionary<string, string>>();
            }

            // 构造节点树
            if (treeData != null)
            {
                long count = treeData.Count;
                for (int i = 0; i < count; i++)
                {
                    TreeNode node = new TreeNode();
                    node.id = treeData[i]["FID"].ToString();
                    node.parentid = treeData[i]["FParentID"].ToString();
                    node.text = treeData[i]["FName"].ToString();
                    // Each node is marked as a parent with children left null; its children are
                    // not loaded in this call but by a later call with this node's id.
                    node.cls = "parentnode";
                    node.children = null;

                    roots.Add(node);

                    // 保存额外数据到字典中
                    Dictionary<string, string> dctValue = new Dictionary<string, string>();
                    dctValue["name"] = treeData[i]["FName"].ToString();
                    dctValue["number"] = treeData[i]["FNumber"].ToString();

                    // Indexer assignment rather than Add, so a node id seen again replaces its
                    // name and number instead of throwing.
                    _dctNodes[node.id] = dctValue;
                }
            }

            _currId = _parentId;

            return roots;
        }

        /// <summary>
        /// 树节点单击事件
        /// </summary>
        /// <param name="e">The e.</param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            // A click with no node id only resets _currId and leaves lParentID and the grid as
            // they were.
            if (string.IsNullOrEmpty(e.NodeId))
            {
                _currId = 0;
                return;
            }

            if (e.Key == "FTREEVIEW")
            {
                lParentID = Convert.ToInt64(e.NodeId);

                // The prompt appears only when the grid has not been reset since the last edit and
                // at least one row is ticked; otherwise the clicked node's rows load at once.
                if (isSave == false && CheckIsChanged() == true)
                {
                    ShowChangedMessageNodeClick(e);
                    return;
                }

                BindDataEntry();
            }
        }

        /// <summary>
        /// Shows the changed message.
        /// </summary>
        /// <param name="e">The e.</param>
        private void ShowChangedMessageNodeClick(TreeNodeArgs e)
        {
            // Yes runs Reset on the rows now shown and then loads the clicked node's rows. No
            // loads them without calling the service. Cancel, or any other result, falls through
            // the switch and reloads nothing.
            this.View.ShowMessage(ResManager.LoadKDString("内容已经修改，重置后切换业务对象？", "016115000000710", SubSystemType.GL, new object[0])
                                    , MessageBoxOptions.YesNoCancel
                                    , delegate (MessageBoxResult re)
                                    {
                                        switch (re)
                                        {
                                            case MessageBoxResult.Yes:
                                                {
                                                    isSave = true;
                                                    Reset();

                                                    if (string.IsNullOrEmpty(e.NodeId))
                                                    {
                                                        _currId = 0;
                                                        return;
                                                    }

                                                    BindDataEntry();
                                                    break;
                                                }

                                            case MessageBoxResult.No:
                                                {
                                                    // Rebinding for the clicked node discards the
                                                    // current ticks without sending them to the service.
                                                    isSave = true;

                                                    if (string.IsNullOrEmpty(e.NodeId))
                                                    {
                                                        _currId = 0;
                                                        return;
                                                    }

                                                    BindDataEntry();
                                                    break;
                                                }
                                        }
                                    }
                                    , string.Empty
                                    , MessageBoxType.Notice);
        }

        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder sbSql = new StringBuilder();
        protected List<long> lstOrg = new List<long>();
        protected string selOrgId = string.Empty;
        protected Dictionary<long, string> dctSelOrg = new Dictionary<long, string>();
        protected Dictionary<long, string> dctAllOrg = new Dictionary<long, string>();

        /// <summary>
        /// 帐套和组织的初始化
        /// </summary>
        protected void InitOrgId()
        {
            // The combo is disabled, so the user cannot change the organization from it.
            View.StyleManager.SetEnabled("FOrgId", null, false); //只读 

            //获取当前报表的使用权限组织
            if (View.ParentFormView != null)
            {
                // Permission organizations are read only when a parent view exists, because
                // GetPermissionOrg reads the parent's form and model. Without one, lstOrg stays
                // empty and the combo filter falls back to -1.
                this.lstOrg = this.GetPermissionOrg(View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }
            //绑定所有的业务组织
            List<EnumItem> lstorg = GetOrganization(View.Context);
            ComboFieldEditor cfdOrgId = View.GetFieldEditor<ComboFieldEditor>("FOrgId", 0);
            cfdOrgId.SetComboItems(lstorg);

            // The current organization is chosen in the combo and mirrored into selOrgId as text.
            View.Model.SetValue("FOrgId", Context.CurrentOrganizationInfo.ID);
            this.selOrgId = Context.CurrentOrganizationInfo.ID.ToString();
        }

        /// <summary>
        /// Reports whether any grid row has FNeedReset ticked. For rows ticked false, true it
        /// returns true at the second row, and an empty grid returns false.
        /// </summary>
        private bool CheckIsChanged()
        {
            object InVoidValue = null;
            // 获取序时簿中的所有数据行
            Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntityResetRowversion");
            DynamicObjectCollection entityDataObject = base.View.Model.GetEntityDataObject(entity);
            for (int i = 0; i < entityDataObject.Count; i++)
            {
                //获取是否勾选了需要重置
                InVoidValue = base.View.Model.GetValue("FNeedReset", i).Equals(false) ? "0" : "1";
                if (InVoidValue == null || (InVoidValue.ToString() == "1"))
                {
                    return true;
                }
            }

            return false;
        }

        protected List<long> GetPermissionOrg(string formId)
        {
            // The business object is described by the parent form's id, its permission-control
            // support and the parent model's subsystem. The helper then returns organization ids
            // for it.
            BusinessObject bizObject = new BusinessObject()
            {
                Id = formId,
                PermissionControl = View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = View.ParentFormView.Model.SubSytemId
            };
            //AppId
            List<long> lstOrg = PermissionServiceHelper.GetPermissionOrg(base.Context, bizObject, "6e44119a58cb4a8e86f6c385e14a17ad");
            return lstOrg;
        }

        //从组织表中获取所有的业务组织
        protected List<EnumItem> GetOrganization(Context ctx)
        {
            List<EnumItem> cmbItems = new List<EnumItem>();
            //绑定所有组织
            List<SelectorItemInfo> lstInfo = new List<SelectorItemInfo>();
            lstInfo.Add(new SelectorItemInfo("FORGID"));
            lstInfo.Add(new SelectorItemInfo("FNUMBER"));
            lstInfo.Add(new SelectorItemInfo("FNAME"));
            // The organization query is restricted to lstOrg; with lstOrg = [100, 200] the filter
            // is FORGID IN (100,200).
            string filterClauseWihtKeys = GetInFilter("FORGID", lstOrg);
            QueryBuilderParemeter qbx = new QueryBuilderParemeter()
            {
                FormId = "ORG_Organizations",
                SelectItems = lstInfo,
                FilterClauseWihtKey = filterClauseWihtKeys
            };

            DynamicObjectCollection dyOrg = QueryServiceHelper.GetDynamicObjectCollection(base.Context, qbx);
            EnumItem eItem;
            foreach (DynamicObject item in dyOrg)
            {
                eItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                // EnumId and Value both carry the organization id as text. The combo value is
                // therefore the id that DataChanged copies into selOrgId.
                eItem.EnumId = item["FORGID"].ToString();
                eItem.Value = item["FORGID"].ToString();
                eItem.Caption = new LocaleValue(item["FName"].ToString(), 2052);
                cmbItems.Add(eItem);
            }
            return cmbItems;
        }

        private string GetInFilter(string key, List<long> valList)
        {
            // An empty or null list yields a condition on -1 instead of an IN list, since IN ()
            // with no values is not valid SQL.
            if (valList == null || valList.Count() == 0)
            {
                return string.Format("{0} = -1 ", key);
            }
            else
            {
                return string.Format("{0} IN ({1})", key, string.Join<long>(",", valList));
            }
        }

        /// <summary>
        /// 保存选择的组织
        /// </summary>
        protected void SetDctSelOrgId()
        {
            // Rebuilds dctSelOrg from the comma-separated selOrgId; an empty string leaves it
            // empty.
            this.dctSelOrg.Clear();
            if (selOrgId.Length == 0)
            {
                return;
            }
            List<string> lstOrgID = selOrgId.Split(',').ToList();
            foreach (string strOrgID in lstOrgID)
            {
                // Only ids that are keys of dctAllOrg are kept, once each. With selOrgId
                // "100,200,100" and dctAllOrg holding only 100, dctSelOrg ends with just 100. A
                // non-numeric part makes Convert.ToInt64 throw FormatException.
                if (!this.dctSelOrg.ContainsKey(Convert.ToInt64(strOrgID)) && this.dctAllOrg.ContainsKey(Convert.ToInt64(strOrgID)))
                {
                    this.dctSelOrg.Add(Convert.ToInt64(strOrgID), dctAllOrg[Convert.ToInt64(strOrgID)]);
                }
            }
        }
    }
}
