/*
 * Sets up and checks the filter dialog of the national stock summary report. On bind it fills the
 * organization field with the current organization if the field is empty. It builds the
 * material-group level combo from the deepest group path in T_BD_MATERIALGROUP, then loads the
 * groups at the chosen level; any later level change reloads that group list. Organization lookups
 * are limited to permitted organizations, and material lookups are limited to the chosen groups.
 * Clicking OK is refused if no organization or no group level is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.List;
using System.Linq;
using System.Data;

namespace IxbeNo.DE.CentralDistribution.Report.PlugIn
{
    /// <summary>
    /// 全国库存汇总报表过滤框表单插件
    /// </summary>
    [Description("全国库存汇总报表过滤框表单插件")]
    public class NationalStochSumFilter : AbstractCommonFilterPlugIn
    {

        #region 重载
        /// <summary>
        /// 预置作业框默认值
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            //组织默认选项
            DynamicObjectCollection dyOrg = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
            // Only an empty selection is replaced, so organizations loaded from a saved scheme are
            // kept.
            if (dyOrg == null || dyOrg.Count == 0)
            {
                InitOrgId();
            }           
            // The level combo and group list are rebuilt on every bind, and the level is reset to
            // 1 each time.
            this.InitOtherFilter();
            base.AfterBindData(e);
        }

        /// <summary>
        /// F7过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string parameter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGID": //组织
                    List<long> permissionOrg = new List<long>();
                    if (this.View.ParentFormView != null)
                    {
                        permissionOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    // With no parent view, the list stays empty and the filter text becomes "
                    // FORGID In ()".
                    e.ListFilterParameter.Filter = string.Format(" FORGID In ({0})", string.Join(",", permissionOrg));
                    break;
                case "FBEGINMATERIALID": //开始物料
                case "FENDMATERIALID": //结束物料
                    string fGroup = (this.View.Model.GetValue("FMatrialGroup") == null
                        ? ""
                        : this.View.Model.GetValue("FMatrialGroup").ToString());
                    // FMatrialGroup holds comma-separated group ids. Parts that do not parse as
                    // long are dropped, so "12, 34,x" becomes "12,34" and only numeric ids reach
                    // the SQL.
                    fGroup = string.Join(",", fGroup.Split(',').Select(s => s.Trim()).Where(s => { long id; return long.TryParse(s, out id); }));
                    // No usable group means no group restriction, so both material lookups show
                    // all materials allowed by any existing filter.
                    if (string.IsNullOrEmpty(fGroup))
                    {
                        break;
                    }
                    // Joins with AND so an existing list filter is narrowed, not replaced.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter+= String.Format(" FMATERIALGROUP IN ({0})", fGroup);
                    break;
                }
        }

        /// <summary>
        /// 操作按钮过滤
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNOK":
                        // The OK check needs at least one organization and a group level. If
                        // FOrgid is not a collection, the Count access throws; the catch below
                        // then shows the exception message and cancels.
                        DynamicObjectCollection dyOrg = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
                        if (dyOrg.Count == 0)
                        {
                            this.View.ShowMessage("组织过滤条件不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        else if (this.View.Model.GetValue("FGroupCj") == null)
                        {
                            this.View.ShowMessage("物料分组层级不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message);
                e.Cancel = true;
                return;
            }
            // Runs only when no check cancelled the click, so the base OK handling never sees an
            // invalid filter.
            base.ButtonClick(e);
        }

        /// <summary>
        /// 数据变化
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FGROUPCJ":
                    // Changing the level replaces the group combo's items with the groups at the
                    // new level.
                    InitMaterialFgroup();break;
            }
            base.DataChanged(e);
        }
        #endregion

        /// <summary>
        /// 初始化其他过滤项
        /// </summary>
        private void InitOtherFilter()
        {
            ComboFieldEditor fGroupCj = this.View.GetControl<ComboFieldEditor>("FGroupCj");
            List<EnumItem> list = new List<EnumItem>();
            // Counts the '.' characters in each group's FFULLPARENTID and takes the largest count,
            // so this is the deepest nesting found among the groups.
            string sql = "select MAX(len(FFULLPARENTID) - len(replace(FFULLPARENTID,'.',''))) as FSE from T_BD_MATERIALGROUP";
            int fgroupCjMax = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);
            // A maximum of 0 (all groups top-level or no groups) still offers level 1; only a
            // negative value returns early, leaving the level combo empty and unset.
            if (fgroupCjMax<0)
            {
                return;
            }
            // Offers levels 1 to max+1; a maximum count of 2 gives levels 1, 2 and 3.
            for (int i = 1; i <= fgroupCjMax+1; i++)
            {
                list.Add(new EnumItem()
                {
                    EnumId = i.ToString(),
                    Value = i.ToString(),
                    Caption = new LocaleValue(i.ToString())
                });
            }
            fGroupCj.SetComboItems(list);
            // Starts at level 1 and then loads the matching groups, so the group combo is never
            // left from an older level.
            this.View.Model.SetValue("FGROUPCJ", "1");
            this.View.UpdateView("FGROUPCJ");
            this.InitMaterialFgroup();  //初始化物料分组
        }

        //初始化物料分组
        private void InitMaterialFgroup()
        {
            // An unset level leaves the group combo unchanged.
            int fgCj = this.View.Model.GetValue("FGROUPCJ")==null?-1:Convert.ToInt32(this.View.Model.GetValue("FGROUPCJ"));
            if (fgCj == -1)
            {
                return;
            }
            ComboFieldEditor materialGroup = this.View.GetControl<ComboFieldEditor>("FMatrialGroup");
            List<EnumItem> list = new List<EnumItem>();
            var sqlWhere = @"SELECT tMgro.FID,tMgro_L.fname FROM T_BD_MATERIALGROUP tMgro 
                                        left join T_BD_MATERIALGROUP_L tMgro_L on tMgro.FID = tMgro_L.FID  and tMgro_L.FLOCALEID=2052
                                        WHERE len(tMgro.FFULLPARENTID) - len(replace(tMgro.FFULLPARENTID,'.','')) = {0}";
            // Level n selects groups whose path has n-1 dots, so level 1 lists groups with no dot
            // in FFULLPARENTID. Names are joined from the Simplified Chinese (LCID 2052) rows.
            string sql = string.Format(sqlWhere, fgCj - 1);
            DynamicObjectCollection mgDyoc = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (mgDyoc != null && mgDyoc.Count != 0)
            {
                for (int i = 0; i < mgDyoc.Count; i++)
                {
                    list.Add(new EnumItem()
                    {
                        EnumId = mgDyoc[i]["FID"].ToString(),
                        Value = mgDyoc[i]["FID"].ToString(),
                        Caption = new LocaleValue(mgDyoc[i]["fname"].ToString())
                    });
                }
            }
            // Set even when the list is empty, which clears groups left from an earlier level.
            materialGroup.SetComboItems(list);
        }

        private void InitOrgId()
        {
            try
            {
                object[] objMulOrgIds = { this.Context.CurrentOrganizationInfo.ID };
                // Writes the current organization into row 0 of the multi-select field. An error
                // is shown to the user and not rethrown, so binding goes on.
                this.View.Model.SetItemValueByID("FOrgid", objMulOrgIds, 0);
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("默认组织赋值出错,详情：" + ex.Message);
            }
        }

        /// <summary>
        /// 权限组织
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        protected virtual List<long> GetPermissionOrg(string formId)
        {
            // Same permission lookup as the other filters, with the same permission item id; the
            // caller must make sure ParentFormView is non-null.
            BusinessObject item = new BusinessObject
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            return PermissionServiceHelper.GetPermissionOrg(this.Context, item, "6e44119a58cb4a8e86f6c385e14a17ad");
        }
    }
}
