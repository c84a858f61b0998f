/*
 * Dialog that collects organizations and a business date for revising POS sales bills. At
 * initialization it loads the organizations the user is permitted on the parent list's form, and
 * the organization picker is limited to those ids. On run it checks both inputs, builds one
 * FoodSalesBillRevise per chosen organization with the same date, returns the list to the parent
 * and closes.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.SCM.Business.PlugIn {
    [Description("修正POS销售单数据")]
    public class POSSalesBillRevise : AbstractDynamicFormPlugIn {
        /// <summary>
        /// Filled once in OnInitialize and read by BeforeF7Select; loading it reads the parent
        /// view, so the dialog has to be opened from a parent form.
        /// </summary>
        private List<long> _orgIds;//当前用户有权限的组织

        public override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Preselects the current organization in the multi-select FOrgId field.
            this.View.Model.SetValue("FOrgId", this.Context.CurrentOrganizationInfo.ID);
        }

        public override void ButtonClick(ButtonClickEventArgs e) {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_RUN")) {
                //获取组织集 
                var orgds = this.View.Model.GetValue("FOrgId") as DynamicObjectCollection;
                // An unset date converts to DateTime.MinValue, whose text is 0001-01-01; that
                // value is rejected below.
                var date = Convert.ToDateTime(this.View.Model.GetValue("FStartDate")).ToString("yyyy-MM-dd");
                if (orgds.Count == 0) {
                    this.View.ShowErrMessage("组织未选择!");
                    return;
                }

                if (date == "0001-01-01") {
                    this.View.ShowErrMessage("营业日期未选择!");
                    return;
                }
                var foodSalesBillRevises = new List<FoodSalesBillRevise>();
                // Each selected row holds the organization object under FOrgId, and its Id and
                // Name fill one entry.
                foreach (var obj in orgds) {
                    var orgObj = obj["FOrgId"] as DynamicObject;
                    var foodSalesBillRevise = new FoodSalesBillRevise();
                    foodSalesBillRevise.Forgid = Convert.ToInt32(orgObj["Id"]);
                    foodSalesBillRevise.Forgname = orgObj["Name"].ToString();
                    foodSalesBillRevise.FstartDate = date;
                    foodSalesBillRevises.Add(foodSalesBillRevise);
                }

                this.View.ReturnToParentWindow(new FormResult(foodSalesBillRevises));
                this.View.Close();
            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_Cancel")) {
                this.View.Close();
            }          
        }

        public override void OnInitialize(InitializeEventArgs e) {
            base.OnInitialize(e);
            //获取有权限的组织
            _orgIds = LoadOrgIds();
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e) {
            base.BeforeF7Select(e);

            if (StringUtils.EqualsIgnoreCase(e.BaseDataField.Key, "FOrgId")) {
                // Limits the picker to the ids loaded at initialization.
                var filterStr = string.Format(" FOrgId IN ({0}) ", string.Join<long>(",", _orgIds));
                //常规过滤
                e.ListFilterParameter.Filter = filterStr;
            }
        }

        private List<long> LoadOrgIds() {
            // Permission is queried with the parent form's id, permission setting and subsystem,
            // so the allowed organizations match the list that opened this dialog.
            var business = this.View.ParentFormView.BillBusinessInfo;
            var obj = new BusinessObject() {
                Id = business.GetForm().Id,
                PermissionControl = business.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.OpenParameter.SubSystemId
            };

            var orgIds = PermissionServiceHelper.GetPermissionOrg(this.Context,
                obj, "6e44119a58cb4a8e86f6c385e14a17ad");
            return orgIds;
        }

    }
}
