using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CentralDistribution.Report.PlugIn
{
#if LEFT_OUT_DUPLICATE
    #region 预估与实际营业额对比表客户端插件
    /// <summary>
    /// Report side of the estimate-versus-actual turnover comparison; it adds nothing to the system
    /// report base behaviour.
    /// </summary>
    [Description("预估与实际营业额对比表客户端插件")]
    public class EstimateAndActualDiffRpt : AbstractSysReportPlugIn
    {
    }
    #endregion
#endif

    #region 预估与实际营业额对比表过滤框插件
    /// <summary>
    /// Filter dialog for the estimate-versus-actual report: it limits organization picks to
    /// permitted ones and rejects a reversed date range.
    /// </summary>
    [Description("预估与实际营业额对比表过滤框插件")]
    public class EstimateAndActualDiffRptFilter : AbstractCommonFilterPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Any scheme node click resets the multi-org field to the current organization,
            // replacing whatever the chosen scheme held.
            InitMultOrgId();
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string parameter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGMUL":
                    List<long> permissionOrg = new List<long>();
                    if (this.View.ParentFormView != null)
                    {
                        // Without a parent view the list stays empty, giving "FORGID In ()", which
                        // the list query cannot use as a filter.
                        permissionOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    e.ListFilterParameter.Filter = string.Format(" FORGID In ({0})", string.Join(",", permissionOrg));
                    break;
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string errMsg;
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    errMsg = string.Empty;
                    // DataValidate failing cancels the OK click, so the report does not run with
                    // an end date before the start date.
                    if (!DataValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg);
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }

        private bool DataValidate(out string errMsg)
        {
            bool IsSuccess = true;
            errMsg = "";
            DateTime dtMin = GetDateTimeValue("FBeginDate");
            DateTime dtMax = GetDateTimeValue("FEndDate");
            // Equal dates pass; only a start later than the end is rejected.
            if (DateTime.Compare(dtMin, dtMax) > 0)
            {
                errMsg = "结束日期必须大于等于起始日期。";
                IsSuccess = false;
            }
            return IsSuccess;
        }


        protected void InitMultOrgId()
        {
            this.View.Model.SetValue("FOrgMul", this.Context.CurrentOrganizationInfo.ID);
            this.View.UpdateView("FOrgMul");
        }
        /// <summary>
        /// Asks the permission service for organizations the user holds the given permission item
        /// on for the parent report's form; this needs ParentFormView to be non-null.
        /// </summary>
        protected virtual List<long> GetPermissionOrg(string formId)
        {
            BusinessObject item = new BusinessObject
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };

           return PermissionServiceHelper.GetPermissionOrg(this.Context, item, "6e44119a58cb4a8e86f6c385e14a17ad");


        }

        /// <summary>
        /// 查询时间范围值
        /// </summary>
        private DateTime GetDateTimeValue(string fieldId)
        {
            // A blank or missing date counts as today, so with one date blank the check compares
            // the other against today.
            DateTime retDt = DateTime.Today;
            if (this.View.Model.GetValue(fieldId) != null && this.View.Model.GetValue(fieldId).ToString().Trim().Length > 0)
            {
                retDt = Convert.ToDateTime(this.View.Model.GetValue(fieldId));
            }
            return retDt;
        }
    }
    #endregion
}
