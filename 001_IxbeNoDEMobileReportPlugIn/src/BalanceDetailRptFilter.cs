/*
 * Runs the filter dialog of a report: it narrows two lookups, resets the organization choice and
 * checks the date range before OK goes through. Clicking a scheme tree node puts the current
 * organization back into FOrgMul. The organization lookup lists only the organizations the user
 * holds permission for on the parent report form. The account lookup is narrowed by the
 * organizations and departments already chosen, which GetFilterParams reads. The OK button runs
 * DataValidate, which reads both date fields through GetDateTimeValue and stops the click when the
 * start comes after the end.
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
    [Description("账户余额流水表过滤框插件")]
    public class BalanceDetailRptFilter : AbstractCommonFilterPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // This runs after the base handler, so whatever the base left in FOrgMul is replaced
            // by the current organization.
            InitMultOrgId();
        }
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGMUL":
                    var orgIdList = new List<long>();
                    // Permission is checked against the parent report's form. With no parent view
                    // the list stays empty.
                    if (this.View.ParentFormView != null)
                    {
                        orgIdList = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    // Assigning Filter replaces any filter text the lookup already carried. For
                    // IDs 1 and 2 the result is " FORGID In (1,2)".
                    e.ListFilterParameter.Filter = string.Format(" FORGID In ({0})", string.Join<long>(",", orgIdList));
                    break;
                case "FORDERACCOUNTMUL":
                    var orgList = GetFilterParams("FOrgMul");
                    var deptList = GetFilterParams("FDeptMul");
                    // Each condition that has values is appended. Organizations 100 and 101 with
                    // department 5 give " FCREATEORGID IN (100,101)  AND  FOPENINGDEPARTMENT IN
                    // (5) ". With nothing selected the filter becomes an empty string.
                    StringBuilder strFilter = new StringBuilder();
                    if (orgList.Count > 0)
                    {
                        strFilter.Append(string.Format(" FCREATEORGID IN ({0}) ", string.Join(",", orgList.ToArray())));
                    }
                    if (deptList.Count > 0)
                    {
                        // AND is written only when an organization clause comes first, so a
                        // department-only filter starts straight with its IN clause.
                        if (strFilter.Length > 0)
                            strFilter.Append(" AND ");
                        strFilter.Append(string.Format(" FOPENINGDEPARTMENT IN ({0}) ", string.Join(",", deptList.ToArray())));
                    }
                    e.ListFilterParameter.Filter = strFilter.ToString();
                    break;
            }
        }
        private ArrayList GetFilterParams(string strField)
        {
            ArrayList orgList = new ArrayList();
            // The multi-select value is a collection of rows. Each row holds the referenced object
            // under the same key as the field.
            DynamicObjectCollection dyOrgList = this.View.Model.GetValue(strField) as DynamicObjectCollection;
            foreach (DynamicObject item in dyOrgList)
            {
                DynamicObject itemValue = item[strField] as DynamicObject;
                long itemId = (long)itemValue["ID"];
                // An ID that is already present is skipped, so each ID appears once and keeps the
                // order of its first appearance. Contains compares the boxed longs by value.
                if (!orgList.Contains(itemId))
                {
                    orgList.Add(itemId);

                }
            }
            return orgList;
        }
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMsg = string.Empty;
                    // Setting Cancel stops the OK action, so the settings are not accepted until
                    // the dates are put right.
                    if (!DataValidate(out errMsg))
                    {
                        this.View.ShowErrMessage(errMsg, "", Kingdee.BOS.Core.DynamicForm.MessageBoxType.Advise);
                        e.Cancel = true;
                    }
                    break;

            }
        }

        private bool DataValidate(out string errMsg)
        {
            errMsg = "";
            DateTime startDate = GetDateTimeValue("FBeginDate");
            DateTime endDate = GetDateTimeValue("FEndDate");
            // Equal dates pass because Compare returns 0. A blank field reads as today, so a start
            // later than today with the end left empty is rejected.
            if (DateTime.Compare(startDate, endDate) > 0)
            {

                errMsg = "结束日期必须大于等于起始日期。";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 初始化过滤条件中的多选组织
        /// </summary>
        protected void InitMultOrgId()
        {
            this.View.Model.SetValue("FOrgMul", base.Context.CurrentOrganizationInfo.ID);
            this.View.UpdateView("FOrgMul");
        }
        protected virtual List<long> GetPermissionOrg(string formId)
        {
            // The request describes the parent form by its ID, its permission-control flag and its
            // subsystem, so the caller must have checked that ParentFormView is not null.
            var item = new Kingdee.BOS.Core.Permission.BusinessObject()
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            return Kingdee.BOS.ServiceHelper.PermissionServiceHelper.GetPermissionOrg(base.Context, item, "6e44119a58cb4a8e86f6c385e14a17ad");//查询权限   
        }
        private DateTime GetDateTimeValue(string fieldId)
        {
            var dt = DateTime.Today;
            // A null or blank value falls back to today. Any other value goes through
            // Convert.ToDateTime.
            if (this.View.Model.GetValue(fieldId) != null && this.View.Model.GetValue(fieldId).ToString().Trim().Length > 0)
            {
                dt = Convert.ToDateTime(this.View.Model.GetValue(fieldId));
            }
            return dt;
        }
    }


}
