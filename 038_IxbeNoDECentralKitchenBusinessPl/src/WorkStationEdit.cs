/*
 * Customizes the workstation edit form. In central-kitchen mode it sets the subsystem title,
 * relabels and hides fields, forces application type 12 and copies the device name into FName.
 * Outside that mode it hides the process-info tab instead. The FDIN_STATIONPROCESSINFO entry is
 * kept as a two-level tree through ROWID and PARENTROWID: workshop rows are roots and process rows
 * point to a root. EntryBarItemClick stores the clicked button in entryBarItemKey, and
 * AfterCreateNewEntryRow reads it to decide which kind of row was added, so the click must come
 * before row creation. BeforeUpdateValue limits default workshops and duplicate workshop/process
 * pairs, and BeforeSave rechecks the defaults.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("工作站信息编辑插件")]
    [HotUpdate]
    public class WorkStationEdit : AbstractCKBillPlugin
    {
        /// <summary>
        /// Compared with the view's TopClassId in AfterBarItemClick to decide whether the
        /// device-management title is reapplied.
        /// </summary>
        private const string ENTER_VIA_TOP_CLASS1 = "60349f61a516b1";
        private const string ENTER_VIA_TOP_CLASS2 = "9ef093d3cc40420b9698f586668e52e9";

        /// <summary>
        /// Subsystem id passed to Common.SetBillTitle together with the device-management title.
        /// </summary>
        private const string SUB_SYSTEM_ID = "603da150cf0129";
        private void HideControls()
        {
            // FName is hidden here because in this mode DataChanged fills it from FDeviceName.
            if (IsCentralKichen)
            {
                HideControl("FName");
            }
        }
        private void ModifyControlTitle()
        {
            if (IsCentralKichen)
            {
                ChangeControlTitle("FName", "设备名称");
                ChangeControlTitle("FNumber", "设备编号");
            }
        }

        private void HideTabPage()
        {
            // The tab control is fetched in both modes, and tab item keys are upper-cased before
            // HideTabItem is called.
            TabControl tab = this.View.GetControl<TabControl>("FTab");

            if (IsCentralKichen)
            {
                tab.HideTabItem("FTab_Para".ToUpper());
                tab.HideTabItem("FTab_KITCHEN".ToUpper());
                tab.HideTabItem("FTab_JALMEREN_P".ToUpper());
            }
            else
            {
                tab.HideTabItem("FTab_ProcessInfo".ToUpper());
            }

        }
        private void SetAndLockApplicationType()
        {
            if (IsCentralKichen)
            {
                // The field is disabled first and then set to 12. WorkStationList filters on the
                // same value, so saved devices show up in its list.
                this.View.GetControl("FapplicationType").Enabled = false;

                this.Model.SetValue("FapplicationType", 12);
            }
        }
        private void SetStationNameFromDeviceName()
        {
            string name = Convert.ToString(this.View.Model.GetValue("FDeviceName"));
            // An empty device name leaves the existing FName unchanged.
            if (!string.IsNullOrEmpty(name))
            {
                this.View.Model.SetValue("FName", name);
            }
        }

        private bool CheckStationWorkcenter()
        {
            EntryEntity ee = this.View.BusinessInfo.GetEntryEntity("FDIN_StationProcessInfo");
            DynamicObjectCollection dyCols = this.Model.GetEntityDataObject(ee);
            // Counts rows flagged as both default workshop and default process, skipping disabled
            // rows. For example, two active rows with both flags set give 2, which is an error; a
            // disabled duplicate is ignored.
            var countDefaultItems = dyCols.Count(item => Convert.ToBoolean(item["FIsDefaultDepartment"]) && Convert.ToBoolean(item["FIsDefaultProcess"]) && !Convert.ToBoolean(item["FIsDisable"]));
            if (countDefaultItems > 1)
            {
                this.View.ShowErrMessage("智能设备管理-工序信息设置错误:对应智能设备只能有一个默认车间和默认工序!");
                return false;
            }
            else if (countDefaultItems == 0 && dyCols.Count > 0)
            {
                this.View.ShowErrMessage("智能设备管理-工序信息设置错误:对应智能设备需要设置一个默认车间和默认工序!");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 是否父节点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool IsParentNode(DynamicObject obj)
        {
            bool isPanrent = false;
            // A null PARENTROWID is read as "" and whitespace is trimmed, so rows that have never
            // been linked count as roots.
            string parentRowID = obj["PARENTROWID"] == null ? "" : Convert.ToString(obj["PARENTROWID"]).Trim();
            string rowID = Convert.ToString(obj["ROWID"]);
            // A row is a root when it has no parent or points to itself. For example, ROWID
            // "00003" with PARENTROWID "" is a root, while PARENTROWID "00001" makes it a child.
            if (parentRowID == "" || parentRowID == rowID)
            {
                isPanrent = true;
            }


            return isPanrent;
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            if (IsCentralKichen)
            {
                // The title is set only in central-kitchen mode, but HideTabPage and
                // ModifyControlTitle always run, each checking the mode itself.
                Common.SetBillTitle(e.Paramter.Context, this.View, SUB_SYSTEM_ID, "智能设备管理");
            }

            HideTabPage();
            ModifyControlTitle();
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            HideControls();
            // The application type is reset to 12 and locked on every bind, so a loaded record
            // cannot keep another type in this mode.
            SetAndLockApplicationType();
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            // Toolbar actions can reset the title, so it is reapplied after each click when the
            // form was entered through this top class.
            if (this.View.OpenParameter.TopClassId == ENTER_VIA_TOP_CLASS1)
            {
                Common.SetBillTitle(this.View.Context, this.View, SUB_SYSTEM_ID, "智能设备管理");
            }
        }
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            switch (e.Key)
            {
                case "FIsDefaultDepartment":
                    if ((bool)e.Value)
                    {
                        // Counts active rows already flagged as the default workshop. The row
                        // being edited still holds its old value at this point, so any one such
                        // row cancels the change.
                        DynamicObjectCollection data = Model.GetEntityDataObject(View.BillBusinessInfo.GetEntity("FDIN_STATIONPROCESSINFO"));
                        var countDefaultItems = data.Count(item => Convert.ToBoolean(item["FIsDefaultDepartment"]) && !Convert.ToBoolean(item["FIsDisable"]));
                        if (countDefaultItems >= 1)
                        {
                            e.Cancel = true;
                            View.ShowErrMessage("只能设置一个车间为默认车间!");

                        }
                        else
                        {
                            // The default-process flag on the same row follows the workshop flag.
                            // This keeps the two in step, because CheckStationWorkcenter counts
                            // rows where both are set.
                            this.Model.SetValue("FIsDefaultProcess", e.Value, e.Row);
                        }
                    }
                    else
                    {
                        this.Model.SetValue("FIsDefaultProcess", e.Value, e.Row);
                    }
                    break;
                case "FProcessNumber":
                    DynamicObject newProcess = e.Value as DynamicObject;
                    DynamicObject department = this.Model.GetValue("FDepartmentNumber", e.Row) as DynamicObject;
                    // Nothing is checked until both the new process and this row's workshop are
                    // present.
                    if (newProcess == null || department == null)
                    {
                        break;
                    }
                    DynamicObjectCollection dataNew = Model.GetEntityDataObject(View.BillBusinessInfo.GetEntity("FDIN_STATIONPROCESSINFO"));
                    // Compares workshop and process ids as strings across all rows. The edited row
                    // still has its old process, so only another row with the same pair cancels
                    // the change.
                    var countSameItems = dataNew.Count(item => item["FDepartmentNumber_Id"].ToString() == department["Id"].ToString() && item["FProcessNumber_Id"].ToString() == newProcess["Id"].ToString());
                    if (countSameItems >= 1)
                    {
                        e.Cancel = true;
                        View.ShowErrMessage("已经有相同车间设置了相同的工序!");
                    }
                    break;
            }

        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            if (IsCentralKichen)
            {
                switch (e.Field.Key)
                {
                    case "FDeviceName":
                        this.SetStationNameFromDeviceName();
                        return;
                    case "FDepartmentNumber":
                        // Returns early when the old and new values compare equal, so the tree is
                        // not rebuilt.
                        if (e.OldValue == e.NewValue)
                        {
                            return;
                        }
                        Entity entity = this.View.BillBusinessInfo.GetEntity("FDIN_STATIONPROCESSINFO");
                        DynamicObjectCollection departmentNumbers = this.View.Model.GetEntityDataObject(entity);

                        #region 移动行
                        // When a root row changes workshop, its children are handed on. The first
                        // child becomes the new root with an empty PARENTROWID, and the others
                        // point to it. For example, root 00001 with children 00002 and 00003
                        // becomes root 00002 with child 00003.
                        if (IsParentNode(departmentNumbers[e.Row]))
                        {
                            var ItemNewRowID = departmentNumbers.Where(r => (r["PARENTROWID"] == null ? "0" : Convert.ToString(r["PARENTROWID"])) == Convert.ToString(departmentNumbers[e.Row]["ROWID"]) && Convert.ToString(r["ROWID"]) != Convert.ToString(departmentNumbers[e.Row]["ROWID"]));
                            if (ItemNewRowID.Count() > 0)
                            {

                                var objOldParentRow = ItemNewRowID.First();

                                foreach (var item in ItemNewRowID)
                                {
                                    if (Convert.ToString(item["ROWID"]) != Convert.ToString(objOldParentRow["ROWID"]))
                                    {
                                        item["PARENTROWID"] = objOldParentRow["ROWID"];
                                    }
                                }
                                objOldParentRow["PARENTROWID"] = "";
                            }
                        }
                        #endregion
                        bool hasParentRow = false;
                        DynamicObject obj = null;
                        // Looks for another row whose workshop id string equals the new value. The
                        // edited row then joins that row's tree, using the row's own ROWID if it
                        // is a root, or its PARENTROWID otherwise. Later matches overwrite earlier
                        // ones.
                        for (int i = 0; i < departmentNumbers.Count; i++)
                        {
                            obj = departmentNumbers[i];

                            if (Convert.ToString(obj["FDepartmentNumber_Id"]) == Convert.ToString(e.NewValue))
                            {
                                if (e.Row != i)
                                {
                                    #region 获取父节点信息

                                    hasParentRow = true;
                                    if (IsParentNode(obj))
                                    {
                                        this.View.Model.SetValue("FPARENTROWID", obj["ROWID"], e.Row);

                                    }
                                    else
                                    {
                                        this.View.Model.SetValue("FPARENTROWID", obj["PARENTROWID"], e.Row);

                                    }

                                    #endregion
                                }

                            }


                        }
                        // With no other row on the same workshop, the parent is cleared, so
                        // IsParentNode treats the edited row as a root.
                        if (!hasParentRow)
                            this.View.Model.SetValue("FPARENTROWID", null, e.Row);
                        // The view is refreshed so the changed parent links show, then focus goes
                        // back to the edited row.
                        this.View.UpdateView();
                        this.View.SetEntityFocusRow("FDIN_STATIONPROCESSINFO", e.Row);
                        break;
                    default:
                        break;
                }
            }
        }
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            // The default-workshop check cancels a save only in central-kitchen mode.
            if (IsCentralKichen && !CheckStationWorkcenter())
            {
                e.Cancel = true;
            }
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            // Stored for AfterCreateNewEntryRow, which runs after this and needs to know which
            // button added the row.
            entryBarItemKey = e.BarItemKey;
        }

        public override void BeforeCreateNewEntryRow(BeforeCreateNewEntryEventArgs e)
        {
            base.BeforeCreateNewEntryRow(e);
            if (StringUtils.EqualsIgnoreCase(e.Entity.Key, "FDIN_STATIONPROCESSINFO"))
            {
                Entity entity = this.View.BillBusinessInfo.GetEntity("FDIN_STATIONPROCESSINFO");
                DynamicObjectCollection departmentNumbers = this.View.Model.GetEntityDataObject(entity);
                // Any existing row missing a workshop or process blocks the new row. The message
                // shows a 1-based row number, so index 0 is reported as row 1.
                for (int i = 0; i < departmentNumbers.Count; i++)
                {
                    if (departmentNumbers[i]["FDepartmentNumber"] == null)
                    {
                        e.Cancel = true;
                        this.View.ShowErrMessage(string.Format("第{0}行必须填写车间信息！", i + 1));
                        return;
                    }
                    if (departmentNumbers[i]["FProcessNumber"] == null)
                    {
                        e.Cancel = true;
                        this.View.ShowErrMessage(string.Format("第{0}行必须填写工序信息！", i + 1));
                        return;
                    }
                }
            }
        }

        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);

            if (StringUtils.EqualsIgnoreCase(e.Entity.Key, "FDIN_STATIONPROCESSINFO"))
            {
                // A workshop row gets ROWID max+1 as five digits; for example, a maximum of 7
                // gives "00008". A ROWID that cannot be parsed counts as 0. No parent is set, so
                // the row is a root.
                if (new[] { "JALMEREN_tbNewEntry" }.Contains(entryBarItemKey, StringComparer.OrdinalIgnoreCase))
                {
                    Entity entity = this.View.BillBusinessInfo.GetEntity("FDIN_STATIONPROCESSINFO");
                    DynamicObjectCollection departmentNumbers = this.View.Model.GetEntityDataObject(entity);

                    //ROWID(工序ID)加1,依赖新增行排在最后这一现象
                    int currentMaxRowId = departmentNumbers.Max(o =>
                    {
                        int tempRowId;
                        int.TryParse(o.GetDynamicObjectItemValue<string>("ROWID", "0"), out tempRowId);
                        return tempRowId;
                    });
                    currentMaxRowId++;
                    this.View.Model.SetValue("FROWID", currentMaxRowId.ToString("D5"), e.Row);

                    this.View.Model.SetValue("FROWEXPANDTYPE", 0, e.Row);

                }
                else if (new[] { "JALMEREN_tbNewProcessEntry" }.Contains(entryBarItemKey, StringComparer.OrdinalIgnoreCase))
                {
                    // A process row needs a workshop row before it; at index 0 or below, the new
                    // row is deleted again.
                    if (e.Row <= 0)
                    {
                        this.View.ShowErrMessage("必须先增加一行车间信息！");
                        this.View.Model.DeleteEntryRow("FDIN_STATIONPROCESSINFO", e.Row);
                        return;
                    }

                    Entity entity = this.View.BillBusinessInfo.GetEntity("FDIN_STATIONPROCESSINFO");
                    DynamicObjectCollection departmentNumbers = this.View.Model.GetEntityDataObject(entity);

                    // 定位到车间
                    int focusRow = this.View.GetControl<EntryGrid>("FDIN_STATIONPROCESSINFO").GetFocusRowIndex();
                    // A focus index outside the collection falls back to the last row's index.
                    if ((focusRow < 0) || (focusRow >= departmentNumbers.Count))
                    {
                        focusRow = departmentNumbers.Count - 1;
                    }
                    var dyRow = this.View.Model.GetEntityDataObject(entity, focusRow);
                    // A process row cannot be attached under a row with no workshop, so the new
                    // row is removed.
                    if (dyRow["FDepartmentNumber"] == null)
                    {
                        this.View.Model.DeleteEntryRow("FDIN_STATIONPROCESSINFO", e.Row);
                        this.View.ShowErrMessage("上一行必须填写车间信息！");
                        return;
                    }

                    //ROWID(工序ID)加1,依赖新增行排在最后这一现象
                    int currentMaxRowId = departmentNumbers.Max(o =>
                    {
                        int tempRowId;
                        int.TryParse(o.GetDynamicObjectItemValue<string>("ROWID", "0"), out tempRowId);
                        return tempRowId;
                    });
                    currentMaxRowId++;
                    this.View.Model.SetValue("FROWID", currentMaxRowId.ToString("D5"), e.Row);

                    this.View.Model.SetValue("FROWEXPANDTYPE", 0, e.Row);
                    //自动填充父节点信息
                    if (IsParentNode(dyRow))
                    {
                        this.View.Model.SetValue("FPARENTROWID", dyRow["ROWID"], e.Row);

                    }
                    else
                    {
                        this.View.Model.SetValue("FPARENTROWID", dyRow["PARENTROWID"], e.Row);

                    }
                    // The workshop is copied from the focused row, so the child row matches its
                    // parent's workshop.
                    this.View.Model.SetValue("FDepartmentNumber", dyRow["FDepartmentNumber"], e.Row);

                    this.View.UpdateView();


                }
            }
        }

        /// <summary>
        /// The last entry toolbar key clicked, starting empty. Until a button sets it,
        /// AfterCreateNewEntryRow assigns no ROWID or parent.
        /// </summary>
        private string entryBarItemKey = "";
    }
}
