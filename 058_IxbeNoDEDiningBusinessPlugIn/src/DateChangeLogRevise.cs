/*
 * Dialog that picks an organization and a start date and returns them to the calling list as
 * "id|yyyy-MM-dd|number" before closing. OnInitialize loads the organizations the user has
 * permission for, based on the parent form's business info. BeforeF7Select limits the organization
 * lookup to those ids, which relies on OnInitialize having run first. OnLoad defaults the
 * organization to the current one.
 */
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("修正Cloud数据条数")]
    public class DateChangeLogRevise : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Filled once in OnInitialize and read by the organization lookup filter.
        /// </summary>
        private List<long> _orgIds;
        // 行政组织
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            View.Model.SetValue("FOrgId", Context.CurrentOrganizationInfo.ID);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_RUN"))
            {
                // If the organization field is empty, the cast gives null and the indexer throws.
                string orgIds = (View.Model.GetValue("FOrgId") as Kingdee.BOS.Orm.DataEntity.DynamicObject)["Id"].ToString();//为了传值
                string orgName = (View.Model.GetValue("FOrgId") as Kingdee.BOS.Orm.DataEntity.DynamicObject)["Number"].ToString();//为了提示表达
                // The fixed format keeps the date free of the '|' separator. An organization
                // number that contains '|' would make the parent see more than three parts and
                // skip the revise.
                string StartDate = Convert.ToDateTime(View.Model.GetValue("FStartDate")).ToString("yyyy-MM-dd");
                // The string is handed back through FormResult.ReturnData, which DateChangeLogList
                // splits on '|'.
                this.View.ReturnToParentWindow(new FormResult(string.Format("{0}|{1}|{2}", orgIds, StartDate, orgName)));
                this.View.Close();
            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_Cancel"))
            {
                this.View.Close();
            }
        }

        #region 组织过滤
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            _orgIds = LoadOrgIds();
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            if (StringUtils.EqualsIgnoreCase(e.BaseDataField.Key, "FOrgId"))
            {
                string sFilterString = string.Format(" FOrgId IN ({0}) ", string.Join(",", _orgIds));
                e.ListFilterParameter.Filter = sFilterString;
            }
        }

        /// <summary>
        /// 获取当前用户有权限的组织
        /// </summary>
        /// <returns></returns>
        private List<long> LoadOrgIds()
        {
            // 获取操作所在表单业务信息
            BusinessInfo businessInfo = View.ParentFormView.BillBusinessInfo;
            // The permission check uses the parent form's id, permission setting and subsystem, so
            // the organizations offered are those allowed on the calling list.
            BusinessObject businessObject = new BusinessObject
            {
                Id = businessInfo.GetForm().Id,
                PermissionControl = businessInfo.GetForm().SupportPermissionControl,
                SubSystemId = View.ParentFormView.OpenParameter.SubSystemId
            };
            // The permission item is passed as a fixed id string.
            List<long> orgIds = PermissionServiceHelper.GetPermissionOrg(Context, businessObject, "6e44119a58cb4a8e86f6c385e14a17ad");
            return orgIds;
        }
        #endregion 组织过滤
    }
}
