/*
 * Lets a user pick a role and an organization, then view and edit that role's permission flags in
 * five tabbed entry grids: POS functions, dish actions, cancel reasons, payment types and mobile
 * POS functions. Each bind method loads rows from PermissionControlServiceHelper.GetEntryData for
 * the current role, selected tree node and organization, fills its grid, and keeps the loaded flag
 * strings and the role ID as a snapshot. The CheckIsChanged methods compare grid values with those
 * snapshots, and the Save methods send grid rows plus snapshots to the helper, but only for grids
 * loaded under the current role. The isSave flag ties this together: any field change clears it,
 * saving sets it, and switching roles, clicking a tree node or closing prompts before unsaved
 * edits are lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.KDThread;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Permission;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class PermissionControl : AbstractDynamicFormPlugIn
    {
        #region 字段
        private List<SqlObject> lstSql = new List<SqlObject>();
        /// <summary>
        /// Node IDs chosen in the three trees, starting at 0 until a node is clicked; the food node
        /// ID is also passed when loading cancel reasons and payment types.
        /// </summary>
        private long lFoodParentID = 0;
        private long lPOSParentID = 0;
        private long lMobilePosParentID = 0;
        /// <summary>
        /// Current role ID, 0 when none is chosen; BindDataToObjectEntry does nothing while it is 0
        /// or less.
        /// </summary>
        private long lRoleID = 0;
        /// <summary>
        /// One-based tab number (1 POS, 2 dishes, 3 cancel reasons, 4 payment types, 5 mobile POS),
        /// set from the zero-based e.TabIndex; it starts at 1 to match the first tab.
        /// </summary>
        private long lTabSelectIndex = 1;
        private StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// Organization IDs the combo may list; if it stays empty, GetInFilter yields a filter that
        /// lists no organization.
        /// </summary>
        protected List<long> lstOrg = new List<long>();
        /// <summary>
        /// Selected organization as text; Food, cancel-reason and payment-type tab loads are
        /// skipped while it is empty, and SetDctSelOrgId reads it as a comma-separated list.
        /// </summary>
        protected string selOrgId = string.Empty;

        /// <summary>
        /// 树节点名称与编码
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _dctNodes;
        /// <summary>
        /// Node ID last parsed in GetTreeViewData; 0 means a root load, which also resets the
        /// _dctNodes cache.
        /// </summary>
        private int _parentId;
        private int _currId;

        /// <summary>
        /// 已经选中的权限组织
        /// </summary>
        protected Dictionary<long, string> dctSelOrg = new Dictionary<long, string>();

        /// <summary>
        /// 所有权限组织
        /// </summary>
        protected Dictionary<long, string> dctAllOrg = new Dictionary<long, string>();

        /// <summary>
        /// 订菜保存原始状态
        /// </summary>
        private List<string> oldCanOrder = new List<string>();
        /// <summary>
        /// 退菜保存原始状态
        /// </summary>
        private List<string> oldCanCancel = new List<string>();
        /// <summary>
        /// 免菜保存原始状态
        /// </summary>
        private List<string> oldCanFree = new List<string>();
        /// <summary>
        /// 单菜打折保存原始状态
        /// </summary>
        private List<string> oldCanDisc = new List<string>();
        /// <summary>
        /// 全单打折保存原始状态
        /// </summary>
        private List<string> oldCanDiscAll = new List<string>();

        /// <summary>
        /// POS权限保存原始状态
        /// </summary>
        private List<string> oldPOSPermission = new List<string>();
        /// <summary>
        /// 原因权限保存原始状态
        /// </summary>
        private List<string> oldReasonPermission = new List<string>();
        /// <summary>
        /// 支付方式保存原始状态
        /// </summary>
        private List<string> oldPayTypePermission = new List<string>();

        /// <summary>
        /// 移动POS权限保存原始状态
        /// </summary>
        private List<string> oldMPOSPermission = new List<string>();

        /// <summary>
        /// 订菜权限保存状态集合
        /// </summary>
        private List<List<string>> oldFoodStatusList = new List<List<string>>();

        /// <summary>
        /// POS权限保存状态集合
        /// </summary>
        private List<List<string>> oldPOSStatusList = new List<List<string>>();

        /// <summary>
        /// POS原因权限保存状态集合
        /// </summary>
        private List<List<string>> oldReasonStatusList = new List<List<string>>();
        /// <summary>
        /// 支付方式权限保存状态集合
        /// </summary>
        private List<List<string>> oldPayTypeStatusList = new List<List<string>>();

        /// <summary>
        /// 移动POS权限保存状态集合
        /// </summary>
        private List<List<string>> oldMPOSStatusList = new List<List<string>>();

        /// <summary>
        /// POS权限原角色ID集合
        /// </summary>
        private List<long> oldPOSRole = new List<long>();
        /// <summary>
        /// 订菜权限原角色ID集合
        /// </summary>
        private List<long> oldFoodRole = new List<long>();
        /// <summary>
        /// 原因权限原角色ID集合
        /// </summary>
        private List<long> oldReasonRole = new List<long>();
        /// <summary>
        /// 支付方式权限原角色ID集合
        /// </summary>
        private List<long> oldPayTypeRole = new List<long>();
        /// <summary>
        /// 移动POS权限原角色ID集合
        /// </summary>
        private List<long> oldMPOSRole = new List<long>();

        /// <summary>
        /// 原组织权限值
        /// </summary>
        private List<string> oldOrg = new List<string>();

        /// <summary>
        /// 系统参数修改用逻辑模块控制参数
        /// </summary>
        public enum Enu_OrgFuncs
        {
            /// <summary>
            /// 销售组织
            /// </summary>
            SaleOrg = 101,

            /// <summary>
            /// 采购组织
            /// </summary>
            PurchaseOrg = 102,

            /// <summary>
            /// 库存组织
            /// </summary>
            StockOrg = 103,

            /// <summary>
            /// 生产组织
            /// </summary>
            FactoryOrg = 104,

            /// <summary>
            /// 质检组织
            /// </summary>
            QualityOrg = 105,

            /// <summary>
            /// 人力资源组织
            /// </summary>
            HROrg = 106,

            /// <summary>
            /// 结算组织
            /// </summary>
            SettleOrg = 107,

            /// <summary>
            /// 资产组织
            /// </summary>
            AssetOrg = 108,

            /// <summary>
            /// 管理中心
            /// </summary>
            AdminOrg = 109,
        }

        /// <summary>
        /// 是否已保存
        /// </summary>
        bool isSave = false;
        #endregion

        /// <summary>
        /// InitOrgId fills the organization combo and sets selOrgId before any grid is bound.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitOrgId();
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Turns on selection-change events for the tab control so TabItemSelectedChange runs
            // and the chosen tab's grid gets loaded.
            this.View.GetControl<TabControl>("FTab").SetFireSelChanged(true);
        }

        /// <summary>
        /// 字段值改变时触发
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Every field change marks the form as unsaved, so the next role switch, node click or
            // close checks for edits.
            isSave = false;
            // The key is upper-cased, so "FOrgId" and "FORGID" both match.
            switch (((Field)e.Field).Key.ToUpper())
            {
                case "FORGID":
                    // Convert.ToString turns a null value into an empty string, so clearing the
                    // organization skips the rebind.
                    selOrgId = Convert.ToString(e.NewValue);
                    if (selOrgId.Length > 0)
                    {
                        BindDataToObjectEntry();
                    }
                    break;

                case "FROLEID":
                    DynamicObject objRoleId = View.Model.GetValue("FRoleID") as Kingdee.BOS.Orm.DataEntity.DynamicObject;
                    // The role field holds a base-data object; its "Id" is read, and a cleared
                    // field gives 0.
                    lRoleID = objRoleId == null ? 0 : Convert.ToInt64(objRoleId["Id"]);

                    //授权资料初始化
                    IntiData();
                    if (selOrgId.Length > 0)
                    {
                        BindDataToObjectEntry();
                    }
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            // The first tab is POS, which does not use the organization, so the field starts
            // hidden; only the dish and cancel-reason tabs show it.
            base.AfterBindData(e);
            //默认菜品/支付的页签隐藏控制组织权限
            View.StyleManager.SetVisible("FOrgID", null, false);
        }

        /// <summary>
        /// 根据不同页签绑定数据到对应分录
        /// </summary>
        protected void BindDataToObjectEntry()
        {
            // Unlike tab switching, this path does not check selOrgId, so every tab is rebound as
            // soon as a role exists.
            if (lRoleID <= 0)
            {
                return;
            }
            //1,POS权限  2,订菜权限  3,退菜原因自定义退菜原因 4,支付方式授权 5,移动POS权限
            if (lTabSelectIndex == 1)
            {
                BindDataEntryPOS();
            }
            else if (lTabSelectIndex == 2)
            {
                BindDataEntryFood();
            }
            else if (lTabSelectIndex == 3)
            {
                BindDataEntryCancelReason();
            }
            else if (lTabSelectIndex == 4)
            {
                BindDataEntryPayType();
            }
            else
            {
                // Any value other than 1–4, including 5, falls through to the mobile POS grid.
                BindDataEntryMobilePOS();
            }
        }

        public override void TabItemSelectedChange(TabItemSelectedChangeEventArgs e)
        {
            if (e.TabIndex == 0)
            {
                View.StyleManager.SetVisible("FOrgID", null, false);
                lTabSelectIndex = 1;
                // If this grid was already loaded for the same role, no reload happens, so unsaved
                // edits on that tab survive. Example: role 1001 loaded on POS, user moves to
                // dishes and back, oldPOSRole[0] is 1001, grid kept. After a role change only the
                // current tab is rebound, so other tabs reload when next shown.
                if (oldPOSRole.Count > 0 && (lRoleID == oldPOSRole[0]))
                {
                    return;
                }
                // The POS and mobile POS grids need only a role; the dish, cancel-reason and
                // payment-type tabs also need an organization.
                if (lRoleID > 0)
                {
                    BindDataEntryPOS();
                }
            }
            else if (e.TabIndex == 1)
            {
                View.StyleManager.SetVisible("FOrgID", null, true);
                lTabSelectIndex = 2;
                if (oldFoodRole.Count > 0 && (lRoleID == oldFoodRole[0]))
                {
                    return;
                }
                if (lRoleID > 0 && selOrgId.Length > 0)
                {
                    BindDataEntryFood();
                }
            }
            else if (e.TabIndex == 2)
            {
                View.StyleManager.SetVisible("FOrgID", null, true);
                lTabSelectIndex = 3;
                if (oldReasonRole.Count > 0 && (lRoleID == oldReasonRole[0]))
                {
                    return;
                }
                if (lRoleID > 0 && selOrgId.Length > 0)
                {
                    BindDataEntryCancelReason();
                }
            }
            else if (e.TabIndex == 3)
            {
                View.StyleManager.SetVisible("FOrgID", null, false);
                lTabSelectIndex = 4;
                if (oldPayTypeRole.Count > 0 && (lRoleID == oldPayTypeRole[0]))
                {
                    return;
                }
                if (lRoleID > 0 && selOrgId.Length > 0)
                {
                    BindDataEntryPayType();
                }
            }
            else
            {
                View.StyleManager.SetVisible("FOrgID", null, false);
                //移动POS权限
                lTabSelectIndex = 5;
                if (oldMPOSRole.Count > 0 && (lRoleID == oldMPOSRole[0]))
                {
                    return;
                }
                if (lRoleID > 0)
                {
                    BindDataEntryMobilePOS();
                }
            }
        }

        /// <summary>
        /// 加载并绑定订菜退菜按钮授权数据
        /// </summary>
        private void BindDataEntryFood()
        {
            // Loads dish rows for the role, the dish tree node clicked last and the organization.
            DynamicObjectCollection dyn = PermissionControlServiceHelper.GetEntryData(this.Context, "FEntityFood", lRoleID, lFoodParentID, selOrgId);

            // Snapshots are cleared first so that index i in each list matches grid row i of the
            // new load.
            oldCanOrder.Clear();
            oldCanCancel.Clear();
            oldCanFree.Clear();
            oldCanDisc.Clear();
            oldCanDiscAll.Clear();
            oldFoodRole.Clear();

            // BeginIniti and EndIniti bracket the bulk load so the rows are filled as one
            // initialization batch.
            View.Model.BeginIniti();
            //加载分录集数据前，先删除所有已录入的数据行
            View.Model.DeleteEntryData("FEntityFood");

            // With no rows, oldFoodRole stays empty, so SaveFoodPermission skips this grid and the
            // next tab visit reloads it.
            if (dyn.Count > 0)
            {
                oldFoodRole.Add(lRoleID);
                for (int i = 0; i < dyn.Count; i++)
                {
                    // Flags are stored as strings; CheckIsChangedFood compares them with "0" or
                    // "1" built from the grid checkboxes.
                    string strCanOrder = (dyn[i]["FCanOrder"]).ToString();
                    string strCanCancel = (dyn[i]["FCanCancel"]).ToString();
                    string strCanFree = (dyn[i]["FCanFree"]).ToString();
                    string strCanDisc = (dyn[i]["FCanDisc"]).ToString();
                    string strCanDiscAll = (dyn[i]["FCanDiscAll"]).ToString();
                    oldCanOrder.Add(strCanOrder);
                    oldCanCancel.Add(strCanCancel);
                    oldCanFree.Add(strCanFree);
                    oldCanDisc.Add(strCanDisc);
                    oldCanDiscAll.Add(strCanDiscAll);
                    //创建新的行
                    int rowIndex = AddNewRowToEntity("FEntityFood");
                    View.Model.SetValue("FItemOrgID", dyn[i]["FOrgID"], rowIndex);
                    View.Model.SetValue("FItemOrgName", dyn[i]["FOrgName"], rowIndex);
                    View.Model.SetValue("FFoodID", dyn[i]["FFoodID"], rowIndex);
                    View.Model.SetValue("FFoodNo", dyn[i]["FFoodNumber"], rowIndex);
                    View.Model.SetValue("FFoodName", dyn[i]["FFoodName"], rowIndex);
                    View.Model.SetValue("FFoodGroup", dyn[i]["FGroupName"], rowIndex);
                    View.Model.SetValue("FCanOrder", strCanOrder, rowIndex);
                    View.Model.SetValue("FCanCancel", strCanCancel, rowIndex);
                    View.Model.SetValue("FCanFree", strCanFree, rowIndex);
                    View.Model.SetValue("FCanDisc", strCanDisc, rowIndex);
                    View.Model.SetValue("FCanDiscAll", strCanDiscAll, rowIndex);
                }
            }

            // The five lists go in the order order, cancel, free, discount, whole-order discount;
            // SaveFoodPermission passes this list as it stands to the helper.
            oldFoodStatusList.Add(oldCanOrder);
            oldFoodStatusList.Add(oldCanCancel);
            oldFoodStatusList.Add(oldCanFree);
            oldFoodStatusList.Add(oldCanDisc);
            oldFoodStatusList.Add(oldCanDiscAll);
            View.Model.EndIniti();
            //更新整个分录控件的视图数据
            View.UpdateView("FEntityFood");
        }

        /// <summary>
        /// 加载并绑定POS权限数据
        /// </summary>
        private void BindDataEntryPOS()
        {
            // Loads POS function rows under the POS tree node clicked last.
            DynamicObjectCollection dyn = PermissionControlServiceHelper.GetEntryData(this.Context, "FEntityPOS", lRoleID, lPOSParentID, selOrgId);
            oldPOSPermission.Clear();
            oldPOSRole.Clear();
            View.Model.BeginIniti();
            //加载分录集数据前，先删除所有已录入的数据行
            View.Model.DeleteEntryData("FEntityPOS");
            if (dyn.Count > 0)
            {
                // Recording the role marks this grid as loaded for it; SavePOSPermission and the
                // tab-switch shortcut both test this entry.
                oldPOSRole.Add(lRoleID);
                for (int i = 0; i < dyn.Count; i++)
                {
                    string strHasPermission = (dyn[i]["FHasPermission"]).ToString();
                    oldPOSPermission.Add(strHasPermission);
                    //创建新的行
                    int rowIndex = AddNewRowToEntity("FEntityPOS");
                    View.Model.SetValue("FPermissionID", dyn[i]["FPermissionID"], rowIndex);
                    View.Model.SetValue("FPermissionName", dyn[i]["FPermissionName"], rowIndex);
                    View.Model.SetValue("FNote", dyn[i]["FNote"], rowIndex);
                    View.Model.SetValue("FHasPermission", strHasPermission, rowIndex);
                }
            }

            // The snapshot list is handed to the helper by SavePOSPermission along with the edited
            // rows.
            oldPOSStatusList.Add(oldPOSPermission);
            View.Model.EndIniti();
            //更新整个分录控件的视图数据
            View.UpdateView("FEntityPOS");
        }

        /// <summary>
        /// 加载并绑定退菜原因自定义数据
        /// </summary>
        private void BindDataEntryCancelReason()
        {
            // Cancel reasons are queried with the dish tree's node ID, not a tree of their own.
            DynamicObjectCollection dyn = PermissionControlServiceHelper.GetEntryData(this.Context, "FEntityCancelReason", lRoleID, lFoodParentID, selOrgId);
            oldReasonPermission.Clear();
            oldReasonRole.Clear();
            View.Model.BeginIniti();
            //加载分录集数据前，先删除所有已录入的数据行
            View.Model.DeleteEntryData("FEntityCancelReason");

            if (dyn.Count > 0)
            {
                oldReasonRole.Add(lRoleID);
                for (int i = 0; i < dyn.Count; i++)
                {
                    string strHasPermission = (dyn[i]["FHasPermission"]).ToString();
                    oldReasonPermission.Add(strHasPermission);
                    //创建新的行
                    int rowIndex = AddNewRowToEntity("FEntityCancelReason");
                    View.Model.SetValue("FReasonID", dyn[i]["FReasonID"], rowIndex);
                    View.Model.SetValue("FReasonNumber", dyn[i]["FReasonNumber"], rowIndex);
                    View.Model.SetValue("FReasonName", dyn[i]["FReasonName"], rowIndex);
                    // A numeric 1 is shown as the localized "yes" text and any other number as
                    // "no"; these two columns are display only and are not used by the change
                    // check.
                    View.Model.SetValue("FIsOut", (Convert.ToInt64(dyn[i]["FIsOut"])) == 1 ? Kingdee.BOS.Resource.ResManager.LoadKDString("是","016035000000008",SubSystemType.TALNOVEL,new object[0]) : Kingdee.BOS.Resource.ResManager.LoadKDString("否","016035000000009",SubSystemType.TALNOVEL,new object[0]), rowIndex);
                    View.Model.SetValue("FIsFree", (Convert.ToInt64(dyn[i]["FIsFree"])) == 1 ? Kingdee.BOS.Resource.ResManager.LoadKDString("是","016035000000008",SubSystemType.TALNOVEL,new object[0]) : Kingdee.BOS.Resource.ResManager.LoadKDString("否","016035000000009",SubSystemType.TALNOVEL,new object[0]), rowIndex);
                    // The flag goes into FHasPermissionReason, the field CheckIsChangedReason
                    // reads.
                    View.Model.SetValue("FHasPermissionReason", strHasPermission, rowIndex);
                    View.Model.SetValue("FReasonOrgID", dyn[i]["FReasonOrgID"], rowIndex);
                    View.Model.SetValue("FReasonOrgName", dyn[i]["FReasonOrgName"], rowIndex);
                }
            }

            oldReasonStatusList.Add(oldReasonPermission);
            View.Model.EndIniti();
            //更新整个分录控件的视图数据
            View.UpdateView("FEntityCancelReason");
        }

        /// <summary>
        /// 加载并绑定支付方式数据
        /// </summary>
        private void BindDataEntryPayType()
        {
            // Payment types are queried with the dish tree's node ID as well.
            DynamicObjectCollection dyn = PermissionControlServiceHelper.GetEntryData(this.Context, "FEntityPayType", lRoleID, lFoodParentID, selOrgId);
            oldPayTypePermission.Clear();
            oldPayTypeRole.Clear();
            View.Model.BeginIniti();
            //加载分录集数据前，先删除所有已录入的数据行
            View.Model.DeleteEntryData("FEntityPayType");

            if (dyn.Count > 0)
            {
                oldPayTypeRole.Add(lRoleID);
                for (int i = 0; i < dyn.Count; i++)
                {
                    string strHasPermission = (dyn[i]["FHasPermission"]).ToString();
                    oldPayTypePermission.Add(strHasPermission);
                    //创建新的行
                    int rowIndex = AddNewRowToEntity("FEntityPayType");
                    View.Model.SetValue("FPayTypeID", dyn[i]["FPayTypeID"], rowIndex);
                    View.Model.SetValue("FPayTypeNumber", dyn[i]["FPayTypeNumber"], rowIndex);
                    View.Model.SetValue("FPayTypeName", dyn[i]["FPayTypeName"], rowIndex);
                    // The flag goes into FHasPermissionPayType, the field CheckIsChangedPayType
                    // reads.
                    View.Model.SetValue("FHasPermissionPayType", strHasPermission, rowIndex);
                }
            }

            oldPayTypeStatusList.Add(oldPayTypePermission);
            View.Model.EndIniti();
            //更新整个分录控件的视图数据
            View.UpdateView("FEntityPayType");
        }

        /// <summary>
        /// 加载并绑定移动POS权限数据
        /// </summary>
        private void BindDataEntryMobilePOS()
        {
            // Loads mobile POS rows under the mobile tree node clicked last.
            DynamicObjectCollection dyn = PermissionControlServiceHelper.GetEntryData(this.Context, "FEntityMPos", lRoleID, lMobilePosParentID, selOrgId);
            oldMPOSPermission.Clear();
            oldMPOSRole.Clear();
            View.Model.BeginIniti();
            //加载分录集数据前，先删除所有已录入的数据行
            View.Model.DeleteEntryData("FEntityMPos");
            if (dyn.Count > 0)
            {
                oldMPOSRole.Add(lRoleID);
                for (int i = 0; i < dyn.Count; i++)
                {
                    string strHasPermission = (dyn[i]["FHasPermission"]).ToString();
                    oldMPOSPermission.Add(strHasPermission);
                    //创建新的行
                    int rowIndex = AddNewRowToEntity("FEntityMPOS");
                    // Query columns FPermissionID, FPermissionName and FNote map to the mobile
                    // grid's FMPermissionID, FMPermissionName and FMDescription.
                    View.Model.SetValue("FMPermissionID", dyn[i]["FPermissionID"], rowIndex);
                    View.Model.SetValue("FMPermissionName", dyn[i]["FPermissionName"], rowIndex);
                    View.Model.SetValue("FMDescription", dyn[i]["FNote"], rowIndex);
                    View.Model.SetValue("FHasMPermission", strHasPermission, rowIndex);
                }
            }

            oldMPOSStatusList.Add(oldMPOSPermission);
            View.Model.EndIniti();
            //更新整个分录控件的视图数据
            View.UpdateView("FEntityMPos");
        }

        /// <summary>
        /// Appends one row and returns its zero-based index as count minus one; with 3 rows
        /// present, the new row gives a count of 4 and index 3.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            switch (e.BarItemKey)
            {
                // e.Cancel is set after saving so the form's default save handling does not also
                // run.
                case "tbSave":
                    Save();
                    e.Cancel = true;
                    break;
                case "tbUserSearch":
                    //查询
                    args["RoleId"] = GetFieldData("FRoleId");
                    // Without a role the warning is shown and the method returns before
                    // base.BarItemClick is called.
                    if (string.IsNullOrWhiteSpace(args["RoleId"]))
                    {
                        View.ShowWarnningMessage(Kingdee.BOS.Resource.ResManager.LoadKDString("请先选择角色","016035000000010",SubSystemType.TALNOVEL,new object[0]));
                        return;
                    }
                    e.Cancel = true;
                    break;
                case "tbRefresh":
                    //刷新
                    BindDataToObjectEntry();
                    break;
            }
            base.BarItemClick(e);
        }

        /// <summary>
        /// 保存当前修改的权限内容
        /// </summary>
        private void Save()
        {
            //保存订菜退菜按钮授权
            SaveFoodPermission();
            //保存POS权限
            SavePOSPermission();
            //保存自定义退菜原因录入
            SaveCancelReasonPermission();
            //保存支付方式
            SavePayTypePermission();
            //保存移动POS权限
            SaveMobilePOSPermission();

            // Set even when every Save call above was skipped because no grid was loaded for the
            // current role.
            isSave = true;
            string msg = Kingdee.BOS.Resource.ResManager.LoadKDString("授权成功！","016035000000011",SubSystemType.TALNOVEL,new object[0]);
            View.ShowMessage(msg, MessageBoxType.Notice);
        }

        /// <summary>
        /// 保存订菜退菜按钮授权
        /// </summary>
        private void SaveFoodPermission()
        {
            // The grid is written only if it was loaded for the current role. Example: loaded
            // under role 1001, then the role becomes 1002 without revisiting this tab; 1001
            // differs from 1002, so rows shown for the old role are not saved under the new one.
            if (oldFoodRole.Count == 0 || oldFoodRole[0] != lRoleID)
            {
                return;
            }
            Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntityFood");
            // The entry collection holds the rows as currently edited in the grid.
            DynamicObjectCollection entityDataObject = base.View.Model.GetEntityDataObject(entity);
            PermissionControlServiceHelper.SaveFoodPermission(base.Context, lRoleID, entityDataObject, oldFoodStatusList);
        }

        /// <summary>
        /// 保存POS权限
        /// </summary>
        private void SavePOSPermission()
        {
            // Same role guard as the dish save, applied to the POS grid.
            if (oldPOSRole.Count == 0 || oldPOSRole[0] != lRoleID)
            {
                return;
            }
            Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntityPOS");
            DynamicObjectCollection entityDataObject = base.View.Model.GetEntityDataObject(entity);
            PermissionControlServiceHelper.SavePOSPermission(base.Context, lRoleID, entityDataObject, oldPOSStatusList);
        }

        /// <summary>
        /// 保存退菜原因自定义权限
        /// </summary>
        private void SaveCancelReasonPermission()
        {
            // Same role guard, applied to the cancel-reason grid.
            if (oldReasonRole.Count == 0 || oldReasonRole[0] != lRoleID)
            {
                return;
            }
            Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntityCancelReason");
            DynamicObjectCollection entityDataObject = base.View.Model.GetEntityDataObject(entity);
            PermissionControlServiceHelper.SaveCancelReasonPermission(base.Context, lRoleID, entityDataObject, oldReasonStatusList);
        }

        /// <summary>
        /// 保存支付方式权限
        /// </summary>
        private void SavePayTypePermission()
        {
            // Same role guard, applied to the payment-type grid.
            if (oldPayTypeRole.Count == 0 || oldPayTypeRole[0] != lRoleID)
            {
                return;
            }
            Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntityPayType");
            DynamicObjectCollection entityDataObject = base.View.Model.GetEntityDataObject(entity);
            PermissionControlServiceHelper.SavePayTypePermission(base.Context, lRoleID, entityDataObject, oldPayTypeStatusList);
        }

        /// <summary>
        /// 保存移动POS权限
        /// </summary>
        private void SaveMobilePOSPermission()
        {
            // Same role guard, applied to the mobile POS grid.
            if (oldMPOSRole.Count == 0 || oldMPOSRole[0] != lRoleID)
            {
                return;
            }
            Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntityMPOS");
            DynamicObjectCollection entityDataObject = base.View.Model.GetEntityDataObject(entity);
            PermissionControlServiceHelper.SaveMobilePOSPermission(base.Context, lRoleID, entityDataObject, oldMPOSStatusList);
        }

        /// <summary>
        /// 获取指定字段的取值
        /// </summary> 
        protected string GetFieldData(string strKey)
        {
            // Base-data fields hold objects, so their "Id" is returned; an empty field gives "",
            // which callers test with Length or IsNullOrWhiteSpace to see whether a role is
            // chosen.
            object value = View.Model.GetValue(strKey);
            if (value == null)
                return "";
            if (value is DynamicObject)
                return ((DynamicObject)value)["Id"].ToString();

            return value.ToString();
        }

        /// <summary>
        /// Same conversion as the key-based overload, for a value already read.
        /// </summary>
        protected string GetFieldData(object value)
        {
            if (value == null)
                return "";
            if (value is DynamicObject)
                return ((DynamicObject)value)["Id"].ToString();

            return value.ToString();
        }


        /// <summary>
        /// 切换角色事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            //全局权限切换角色时.如果菜品/支付页签内容修改时判断是否需要保存
            if (e.FieldKey.ToUpper().Equals("FROLEID") && GetFieldData("FRoleID").Length > 0)
            {
                // The prompt callback sets isSave before reopening the lookup, so a check made
                // while the flag is true is skipped.
                if (!isSave)
                {
                    // Every grid is checked, because snapshots of all tabs loaded under the
                    // current role would be lost when the role changes.
                    if (CheckIsChangedFood() || CheckIsChangedPOS() || CheckIsChangedReason() || CheckIsChangedPayType() || CheckIsChangedMobilePOS())
                    {
                        // The lookup is cancelled for now; ShowChangedMessage reopens it once the
                        // user answers.
                        e.Cancel = true;
                        ShowChangedMessage(e);
                    }
                }
                // Cleared after each lookup attempt so the next role lookup checks again.
                isSave = false;
            }
        }

        /// <summary>
        /// 判断菜品权限修改
        /// </summary>
        private bool CheckIsChangedFood()
        {
            // For each snapshot row, a checkbox equal to boolean false becomes "0" and any other
            // value "1", then is compared with the stored string. Example: stored "1", user
            // unticks "Can free", GetValue returns false, "0" differs from "1", result true. The
            // first difference returns; an unloaded grid has an empty snapshot and returns false.
            object isTrue = null;
            for (int i = 0; i < oldCanOrder.Count; i++)
            {
                isTrue = (View.Model.GetValue("FCanOrder", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldCanOrder[i])
                {
                    return true;
                }
                isTrue = (View.Model.GetValue("FCanCancel", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldCanCancel[i])
                {
                    return true;
                }
                isTrue = (View.Model.GetValue("FCanFree", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldCanFree[i])
                {
                    return true;
                }
                isTrue = (View.Model.GetValue("FCanDisc", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldCanDisc[i])
                {
                    return true;
                }
                isTrue = (View.Model.GetValue("FCanDiscAll", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldCanDiscAll[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断POS权限修改
        /// </summary>
        private bool CheckIsChangedPOS()
        {
            // Same comparison as the dish check, for the single POS flag per row.
            object isTrue = null;
            for (int i = 0; i < oldPOSPermission.Count; i++)
            {
                isTrue = (View.Model.GetValue("FHasPermission", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldPOSPermission[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断移动POS权限修改
        /// </summary>
        private bool CheckIsChangedMobilePOS()
        {
            // Same comparison, for the mobile POS flag per row.
            object isTrue = null;
            for (int i = 0; i < oldMPOSPermission.Count; i++)
            {
                isTrue = (View.Model.GetValue("FHasMPermission", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldMPOSPermission[i])
                {
                    return true;
                }
            }

            return false;
        }

        private void ShowChangedMessage(BeforeF7SelectEventArgs e)
        {
            // Yes saves then reopens the role lookup, No reopens it without saving, and Cancel
            // leaves the lookup closed with the edits kept.
            View.ShowMessage(Kingdee.BOS.Resource.ResManager.LoadKDString("内容已经修改，授权后切换业务对象？","016035000000012",SubSystemType.TALNOVEL,new object[0]), MessageBoxOptions.YesNoCancel, result =>
            {
                switch (result)
                {
                    case MessageBoxResult.No:
                        isSave = true;
                        this.ShowF7(e);
                        break;
                    case MessageBoxResult.Yes:
                        isSave = true;
                        this.Save();
                        this.ShowF7(e);
                        break;
                    case MessageBoxResult.Cancel:
                        break;
                }
            });
        }

        private void ShowChangedMessageNodeClick(TreeNodeArgs e)
        {
            // TreeNodeClick has already stored the clicked node's ID before this prompt, so Yes
            // and No rebind using it; Cancel keeps the grid as is while the stored ID has still
            // changed.
            View.ShowMessage(Kingdee.BOS.Resource.ResManager.LoadKDString("内容已经修改，授权后切换业务对象？","016035000000012",SubSystemType.TALNOVEL,new object[0]), MessageBoxOptions.YesNoCancel, result =>
            {
                switch (result)
                {
                    case MessageBoxResult.No:
                        isSave = true;
                        if (string.IsNullOrEmpty(e.NodeId))
                        {
                            _currId = 0;
                            return;
                        }
                        this.BindDataToObjectEntry();
                        break;
                    case MessageBoxResult.Yes:
                        isSave = true;
                        this.Save();
                        if (string.IsNullOrEmpty(e.NodeId))
                        {
                            _currId = 0;
                            return;
                        }
                        this.BindDataToObjectEntry();
                        break;
                    case MessageBoxResult.Cancel:
                        break;
                }
            });

        }

        private void ShowF7(BeforeF7SelectEventArgs e)
        {
            // Reopens the lookup with the field's current value at the same row, or an empty
            // string when there is none.
            object obj = this.View.Model.GetValue(e.FieldKey, e.Row);
            if (obj != null)
            {
                ((IDynamicFormViewService)this.View).F7ButtonClick(e.FieldKey, obj.ToString(), e.Row);
            }
            else
            {
                ((IDynamicFormViewService)this.View).F7ButtonClick(e.FieldKey, "", e.Row);
            }

        }

        private void ShowChangedMessageForQuit()
        {
            // isSave is set before Close, so BeforeClosed, which tests isSave first, lets the
            // close through without prompting again.
            View.ShowMessage(Kingdee.BOS.Resource.ResManager.LoadKDString("内容已经修改，授权后退出？","016035000000013",SubSystemType.TALNOVEL,new object[0]), MessageBoxOptions.YesNoCancel, result =>
            {
                switch (result)
                {
                    case MessageBoxResult.No:
                        isSave = true;
                        this.View.Close();
                        break;
                    case MessageBoxResult.Yes:
                        this.Save();
                        isSave = true;
                        this.View.Close();
                        break;
                    case MessageBoxResult.Cancel:
                        break;
                }
            });
        }

        /// <summary>
        /// 关闭之前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            //当修改内容未保存,又没有进行切换角色.直接关闭界面时,提示是否需要授权

            if (!isSave && GetFieldData("FRoleID").Length > 0)
            {
                // On close, all tabs are checked for unsaved changes.
                if (CheckIsChangedFood() || CheckIsChangedPOS() || CheckIsChangedReason() || CheckIsChangedPayType() || CheckIsChangedMobilePOS())
                {
                    // The prompt is answered later, so cancelling here keeps the form open until
                    // the user chooses.
                    this.ShowChangedMessageForQuit();
                    e.Cancel = true;
                }
            }
            // isSave is set only when the close was not cancelled for the prompt.
            if (!e.Cancel) isSave = true;
            // Runs in both cases so the base class still handles the close event.
            base.BeforeClosed(e);
        }

        /// <summary>
        /// 获取树形菜单
        /// </summary>
        public override List<TreeNode> GetTreeViewData(TreeNodeArgs treeNodeArgs)
        {
            List<TreeNode> listTreeNode = new List<TreeNode>();
            // An empty node ID means a root load; otherwise the ID is parsed, and a non-numeric ID
            // leaves _parentId at 0.
            if (String.IsNullOrEmpty(treeNodeArgs.NodeId))
            {
                _parentId = 0;
            }
            else
            {
                int.TryParse(treeNodeArgs.NodeId, out _parentId);
            }
            string tableName = string.Empty;
            // The tree's key picks the group table to read; any other key leaves the table name
            // empty.
            switch (treeNodeArgs.Key.ToUpper())
            {
                case "FTREEVIEWPOS":
                    tableName = "t_TALNOVEL_PurpGroup";
                    break;
                case "FTREEVIEW":
                    tableName = "t_TALNOVEL_FoodGroup";
                    break;
                case "FTREEVIEWMPOS":
                    tableName = "T_TALNOVEL_MOBILE_PURPGROUP";
                    break;
            }
            DynamicObjectCollection dyn = PermissionControlServiceHelper.GetTreeData(this.Context, tableName, Convert.ToInt64(_parentId));
            // A root load starts a fresh name and number cache; child loads add to it.
            if (_parentId == 0)
            {
                _dctNodes = new Dictionary<string, Dictionary<string, string>>();
            }
            if (dyn != null)
            {
                var rowCount = dyn.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    TreeNode treeNode = new TreeNode();
                    treeNode.id = (dyn[i]["FID"]).ToString();
                    treeNode.parentid = (dyn[i]["FParentID"]).ToString();
                    // Node text is number followed by name in brackets, for example "A01(Name)".
                    treeNode.text = (dyn[i]["FNumber"]).ToString() + "(" + (dyn[i]["FName"]).ToString() + ")";
                    treeNode.cls = "parentnode";
                    treeNode.children = null;

                    listTreeNode.Add(treeNode);

                    var dctNode = new Dictionary<string, string>();
                    dctNode["name"] = (dyn[i]["FName"]).ToString();
                    dctNode["number"] = (dyn[i]["FNumber"]).ToString();

                    // Keyed by node ID string, so a node loaded again overwrites its earlier
                    // entry.
                    _dctNodes[treeNode.id] = dctNode;
                }
            }

            // Records the parent whose children were loaded last.
            _currId = _parentId;
            return listTreeNode;
        }

        /// <summary>
        /// 树节点点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            // An empty node ID resets _currId and skips both the change check and the rebind.
            if (String.IsNullOrEmpty(e.NodeId))
            {
                _currId = 0;
                return;
            }
            bool isChanged = false;
            switch (e.Key.ToUpper())
            {
                case "FTREEVIEWPOS":
                    // The new node ID is stored before the change check, so it takes effect even
                    // if the user later cancels the prompt.
                    lPOSParentID = Convert.ToInt64(e.NodeId);
                    // Only the grid tied to this tree is checked; a dish tree click does not check
                    // the cancel-reason or payment-type grids.
                    isChanged = CheckIsChangedPOS();
                    break;

                case "FTREEVIEW":
                    lFoodParentID = Convert.ToInt64(e.NodeId);
                    isChanged = CheckIsChangedFood();
                    break;
                case "FTREEVIEWMPOS":
                    lMobilePosParentID = Convert.ToInt64(e.NodeId);
                    isChanged = CheckIsChangedMobilePOS();
                    break;
            }

            // The prompt appears only when there are unsaved edits and a role is chosen; otherwise
            // the grid reloads at once.
            if (!isSave && GetFieldData("FRoleID").Length > 0)
            {
                if (isChanged)
                {
                    ShowChangedMessageNodeClick(e);
                    return;
                }
            }

            // Rebinds by the current tab number, not by which tree was clicked.
            BindDataToObjectEntry();
        }

        /// <summary>
        /// 初始化组织下拉列表
        /// </summary>
        protected void InitOrgId()
        {
            // The organization combo is made read-only here.
            View.StyleManager.SetEnabled("FOrgId", null, false);
            // Without a parent view lstOrg stays empty, and the combo ends up with no
            // organizations.
            if(View.ParentFormView!= null)
            {
                lstOrg = GetPermissionOrg(View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }

            List<EnumItem> enumItems = GetOrganization(View.Context);

            ComboFieldEditor comboFieldEditor = View.GetFieldEditor<ComboFieldEditor>("FOrgId", 0);
            comboFieldEditor.SetComboItems(enumItems);
            // Defaults the combo to the login organization, and selOrgId is set to the same ID
            // below.
            View.Model.SetValue("FOrgId", this.Context.CurrentOrganizationInfo.ID);

            selOrgId = this.Context.CurrentOrganizationInfo.ID.ToString();
        }

        /// <summary>
        /// 取当前子系统下有权限的组织
        /// </summary>
        protected List<long> GetPermissionOrg(string formId)
        {
            // The business object takes the parent form's ID, its permission-control setting and
            // the parent model's subsystem, so this needs a non-null ParentFormView.
            Kingdee.BOS.Core.Permission.BusinessObject businessObject = new Kingdee.BOS.Core.Permission.BusinessObject()
            {
                Id = formId,
                PermissionControl = View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = View.ParentFormView.Model.SubSytemId
            };

            return PermissionServiceHelper.GetPermissionOrg(this.Context, businessObject, "6e44119a58cb4a8e86f6c385e14a17ad");
        }

        /// <summary>
        /// 组装有权限组织的下拉项数据
        /// </summary>
        protected List<EnumItem> GetOrganization(Context ctx)
        { 
            List<EnumItem> enumItems = new List<EnumItem>();

            // Reads the ID, number and name of each organization that passes the filter.
            List<SelectorItemInfo> sics = new List<SelectorItemInfo>
            {
                new SelectorItemInfo("FORGID"),
                new SelectorItemInfo("FNUMBER"),
                new SelectorItemInfo("FNAME")
            };

            string filterClauseWihtKey = GetInFilter("FORGID", lstOrg);
            QueryBuilderParemeter queryBuilderParemeter = new QueryBuilderParemeter
            {
                FormId = "ORG_Organizations",
                SelectItems = sics,
                FilterClauseWihtKey = filterClauseWihtKey
            };

            DynamicObjectCollection dynamicObjects = QueryServiceHelper.GetDynamicObjectCollection(Context, queryBuilderParemeter);
            foreach (DynamicObject orgObj in dynamicObjects)
            {
                // Both the enum ID and the value are the organization ID as text, which is what
                // the combo returns as the selected value.
                EnumItem enumItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                enumItem.EnumId = orgObj["FORGID"].ToString();
                enumItem.Value = orgObj["FORGID"].ToString();
                // The caption is stored under locale ID 2052 only.
                enumItem.Caption = new LocaleValue(orgObj["FName"].ToString(), 2052);

                enumItems.Add(enumItem);
            }

            return enumItems;
        }

        private string GetInFilter(string key, List<long> valList)
        {
            // An empty or null list returns "FORGID = -1 ", a filter meant to match no
            // organization.
            if (valList == null || valList.Count() == 0)
            {
                return string.Format("{0} = -1 ", key);
            }
            // Example: IDs 100 and 200 give "FORGID IN (100,200)".
            return string.Format("{0} IN ({1})", key, string.Join(",", valList));
        }

        /// <summary>
        /// 在数据库中存在权限值数据时，取出记录将它放在列表中
        /// </summary>
        protected void IntiData()
        {
            // Runs on each role change, before the current tab's grid is rebound.
            PermissionControlServiceHelper.IntiData(this.Context, lRoleID);
        }

        /// <summary>
        /// 设置已选权限组织
        /// </summary>
        protected void SetDctSelOrgId()
        {
            // The dictionary is rebuilt from scratch; an empty selOrgId leaves it empty.
            dctSelOrg.Clear();
            if (selOrgId.Length == 0)
            {
                return;
            }
            // Each comma-separated part is parsed as a long.
            var lstOrgId = selOrgId.Split(',').ToList();
            foreach (var item in lstOrgId)
            {
                // Skips repeats and IDs not in dctAllOrg. Example: "100,200,100" with dctAllOrg
                // holding 100 and 200 gives two entries.
                if (!dctSelOrg.ContainsKey(Convert.ToInt64(item)) && dctAllOrg.ContainsKey(Convert.ToInt64(item)))
                {
                    dctSelOrg.Add(Convert.ToInt64(item), dctAllOrg[Convert.ToInt64(item)]);
                }
            }
        }

        /// <summary>
        /// 判断退菜原因权限修改
        /// </summary>
        private bool CheckIsChangedReason()
        {
            // Same comparison as the dish check, against the FHasPermissionReason checkbox.
            object isTrue = null;
            for (int i = 0; i < oldReasonPermission.Count; i++)
            {
                isTrue = (View.Model.GetValue("FHasPermissionReason", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldReasonPermission[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断支付方式修改
        /// </summary>
        private bool CheckIsChangedPayType()
        {
            // Same comparison, against the FHasPermissionPayType checkbox.
            object isTrue = null;
            for (int i = 0; i < oldPayTypePermission.Count; i++)
            {
                isTrue = (View.Model.GetValue("FHasPermissionPayType", i)).Equals(false) ? "0" : "1";
                if (isTrue == null || isTrue.ToString() != oldPayTypePermission[i])
                {
                    return true;
                }
            }

            return false;
        }
    }
}
