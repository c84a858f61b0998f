/*
 * Runs a report's filter dialog without any date check. Clicking a scheme tree node resets FOrgMul
 * to the current organization. The organization lookup is limited to the organizations the
 * permission service grants on the parent form. The account lookup is limited to the creating
 * organizations and opening departments already chosen, which GetFilterParams collects from the
 * two multi-select fields.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Mobile.Report.PlugIn
{
    [Description("账户余额查询表过滤框插件")]
    public class BalanceRptFilter : AbstractCommonFilterPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
             base.OnLoad(e);
        }
        public override void TreeNodeClick(TreeNodeArgs e)
        {
             base.TreeNodeClick(e);
             // Base handling comes first, and the organization reset then overrides any
             // organization value the base restored.
             InitMultOrgId();
        }
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGMUL":
                    var orgIdList = new List<long>();
                    // GetPermissionOrg reads the parent view, so it is called only when one
                    // exists.
                    if (this.View.ParentFormView != null)
                    {
                        orgIdList = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    e.ListFilterParameter.Filter = string.Format(" FORGID In ({0})", string.Join<long>(",", orgIdList));
                    break;
                case "FORDERACCOUNTMUL":
                    var orgList = GetFilterParams("FOrgMul");
                    var deptList = GetFilterParams("FDeptMul");
                    StringBuilder strFilter = new StringBuilder();
                    if (orgList.Count > 0)
                    {
                        // One organization ID 7 gives " FCREATEORGID IN (7) ". A department clause
                        // is added after it only when departments were chosen too.
                        strFilter.Append(string.Format(" FCREATEORGID IN ({0}) ", string.Join(",", orgList.ToArray())));
                    }
                    if (deptList.Count > 0)
                    {
                        if (strFilter.Length > 0)
                            strFilter.Append(" AND ");
                        strFilter.Append(string.Format(" FOPENINGDEPARTMENT IN ({0}) ", string.Join(",", deptList.ToArray())));
                    }
                    // When both selections are empty the filter is set to an empty string, with no
                    // restriction added here.
                    e.ListFilterParameter.Filter = strFilter.ToString();
                    break;
            }
        }
        private ArrayList GetFilterParams(string strField)
        {
            ArrayList orgList = new ArrayList();
            // Each row of the multi-select collection stores the chosen object under the field's
            // own key, and that object's "ID" is read as a long.
            DynamicObjectCollection dyOrgList = this.View.Model.GetValue(strField) as DynamicObjectCollection;
            foreach (DynamicObject item in dyOrgList)
            {
                DynamicObject itemValue = item[strField] as DynamicObject;
                long itemId = (long)itemValue["ID"];
                // Duplicates are dropped so each ID appears once in the IN list.
                if (!orgList.Contains(itemId))
                {
                    orgList.Add(itemId);

                }
            }
            return orgList;
        }
        /// <summary>
        /// 初始化过滤条件中的多选组织
        /// </summary>
        protected void InitMultOrgId()
        {
            // SetValue writes the current organization's ID into the model, and UpdateView then
            // refreshes the control.
            this.View.Model.SetValue("FOrgMul", base.Context.CurrentOrganizationInfo.ID);
            this.View.UpdateView("FOrgMul");
        }
        protected virtual List<long> GetPermissionOrg(string formId)
        {
            var item = new Kingdee.BOS.Core.Permission.BusinessObject()
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId= this.View.ParentFormView.Model.SubSytemId
            };
            // The service returns the organization IDs that carry this permission item for the
            // parent form.
            return Kingdee.BOS.ServiceHelper.PermissionServiceHelper.GetPermissionOrg(base.Context, item, "6e44119a58cb4a8e86f6c385e14a17ad");//查询权限   
        }
    }


}
