/*
 * Runs a report's filter dialog by limiting the organization lookup, resetting the organization
 * choice and checking the date range on OK. A scheme tree click sets FOrgMul to the current
 * organization. When the organization lookup opens, GetPermissionOrg asks the permission service
 * which organizations the user may use on the parent form. Only that lookup is narrowed here. OK
 * calls DataValidate, which reads the begin and end dates through GetDateTimeValue.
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
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Mobile.Report.PlugIn
{
    [Description("账户充值明细表过滤框插件")]
    public class RechargeRptFilter : AbstractCommonFilterPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
             base.OnLoad(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // The organization reset runs after the base handler, so it wins over any value the
            // base wrote.
            InitMultOrgId();

        }
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGMUL":
                    // Without a parent view no organization IDs are gathered.
                    var orgIdList = new List<long>();
                    if (this.View.ParentFormView != null)
                    {
                        orgIdList = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    // The permitted IDs are joined with commas into one IN clause, which replaces
                    // the lookup's existing filter.
                    e.ListFilterParameter.Filter = string.Format(" FORGID In ({0})", string.Join<long>(",", orgIdList));
                    break;
            }
        }
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMsg = string.Empty;
                    // On failure the message is shown in an advisory box and Cancel stops the OK
                    // action.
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
            // Only a start strictly later than the end fails. If both fields are blank, both read
            // as today and pass.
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
            // The multi-select field gets the single current organization ID, and UpdateView shows
            // it.
            this.View.Model.SetValue("FOrgMul", base.Context.CurrentOrganizationInfo.ID);
            this.View.UpdateView("FOrgMul");
        }
        protected virtual List<long> GetPermissionOrg(string formId)
        {
            // The request carries the parent form's ID, its permission-control flag and its
            // subsystem ID, so a parent view is required.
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
            // GetValue is read up to three times. Null or whitespace falls back to today, and
            // anything else is converted.
            if (this.View.Model.GetValue(fieldId) != null && this.View.Model.GetValue(fieldId).ToString().Trim().Length > 0)
            {
                dt = Convert.ToDateTime(this.View.Model.GetValue(fieldId));
            }
            return dt;
        }
    }


}
