/*
 * Runs a report's filter dialog by restricting two lookups, resetting the organization choice and
 * checking dates on OK. A scheme tree click puts the current organization into FOrgMul. The
 * organization lookup is limited to the organizations the permission service grants on the parent
 * form. The account lookup is narrowed by the organizations and departments already picked, which
 * GetFilterParams reads. SetChargeType can fill the FOrderAccoType combo with enumeration items
 * loaded by SQL. OK runs DataValidate and shows its message through ShowMessage.
 */
using Kingdee.BOS;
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
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.Mobile.Report.PlugIn
{
    [Description("账户余额提现明细表过滤框插件")]
    public class WithdrawCashRptFilter : AbstractCommonFilterPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
             base.OnLoad(e);
        }
        public override void TreeNodeClick(TreeNodeArgs e)
        {
             base.TreeNodeClick(e);
             // Running after the base handler lets the current organization replace whatever
             // FOrgMul held.
             InitMultOrgId();
        }
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGMUL":
                    var orgIdList = new List<long>();
                    if (this.View.ParentFormView != null)
                    {
                        // The parent view supplies the form whose permissions are checked. Without
                        // a parent view the list is empty.
                        orgIdList = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    e.ListFilterParameter.Filter = string.Format(" FORGID In ({0})", string.Join<long>(",", orgIdList));
                    break;
                case "FORDERACCOUNTMUL":
                    var orgList = GetFilterParams("FOrgMul");
                    var deptList = GetFilterParams("FDeptMul");
                    // The clauses are joined with AND only when both exist. Organization 3 with
                    // departments 8 and 9 gives " FCREATEORGID IN (3)  AND  FOPENINGDEPARTMENT IN
                    // (8,9) ".
                    StringBuilder strFilter = new StringBuilder();
                    if (orgList.Count > 0)
                    {
                        strFilter.Append(string.Format(" FCREATEORGID IN ({0}) ", string.Join(",", orgList.ToArray())));
                    }
                    if (deptList.Count > 0)
                    {
                        if (strFilter.Length > 0)
                            strFilter.Append(" AND ");
                        strFilter.Append(string.Format(" FOPENINGDEPARTMENT IN ({0}) ", string.Join(",", deptList.ToArray())));
                    }
                    // This overwrites any filter the lookup already had, and it is an empty string
                    // when nothing was selected.
                    e.ListFilterParameter.Filter = strFilter.ToString();
                    break;
            }
        }

        private void SetChargeType()
        {
            var sb = new StringBuilder();
            // The query joins each enumeration item to its localized caption table on FENUMID and
            // keeps two fixed items of one enumeration that are not marked invalid.
            sb.AppendLine("select a.FENUMID,a.FVALUE,b.FCAPTION from T_META_FORMENUMITEM a ");
            sb.AppendLine(" inner join T_META_FORMENUMITEM_L b on a.FENUMID=b.FENUMID ");
            sb.AppendLine(" where a.FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' and a.FENUMID in ('20c345e3-fb84-4fee-9084-a0472e3632c5','1a69c6c9-1338-45fe-b2ad-dcda55a7df98')");
            sb.AppendLine(" and a.FINVALID='0' ");
            // Ordering by FSEQ keeps the combo items in the enumeration's defined sequence.
            sb.AppendLine(" order by a.FSEQ asc");
            // Each row returned carries FENUMID, FVALUE and FCAPTION, read by column name below.
            DynamicObjectCollection chargeTypeList = DBUtils.ExecuteDynamicObject(this.Context, sb.ToString());
            var itemEnumItems = new List<EnumItem>();
            foreach (DynamicObject item in chargeTypeList)
            {
                // Each row becomes one combo item. The caption is wrapped in a LocaleValue built
                // from the fetched text.
                var items = new EnumItem()
                {
                    EnumId = item["FENUMID"].ToString(),
                    Value = item["FVALUE"].ToString(),
                    Caption = new LocaleValue(item["FCAPTION"].ToString())
                };
                itemEnumItems.Add(items);
            }
            // SetComboItems replaces the options of the FOrderAccoType editor with the list just
            // built, and UpdateView then redraws the field.
            this.View.GetFieldEditor<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.ComboFieldEditor>("FOrderAccoType", -1).SetComboItems(itemEnumItems);
            this.View.UpdateView("FOrderAccoType");
        }
        private ArrayList GetFilterParams(string strField)
        {
            ArrayList orgList = new ArrayList();
            DynamicObjectCollection dyOrgList = this.View.Model.GetValue(strField) as DynamicObjectCollection;
            // Each entry of the multi-select collection holds the chosen object under the field's
            // own key, and that object's ID is read as a long.
            foreach (DynamicObject item in dyOrgList)
            {
                DynamicObject itemValue = item[strField] as DynamicObject;
                long itemId = (long)itemValue["ID"];
                // The Contains check keeps the ID list free of repeats and keeps the order of
                // first selection.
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
                    if (!DataValidate(out errMsg))
                    {
                        // The failure appears as an advisory message, and Cancel stops the OK
                        // action so the filter stays open for correction.
                        this.View.ShowMessage(errMsg, Kingdee.BOS.Core.DynamicForm.MessageBoxType.Advise);
                        e.Cancel = true;
                    }
                    break;

            }
        }

        private bool DataValidate(out string errMsg)
        {
            bool result = true;
            errMsg = "";
            DateTime startDate = GetDateTimeValue("FBeginDate");
            DateTime endDate = GetDateTimeValue("FEndDate");
            // The result starts as true and turns false only when the start is strictly later than
            // the end. Equal dates pass.
            if (DateTime.Compare(startDate, endDate) > 0)
            {

                errMsg = "结束日期必须大于等于起始日期。";
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 初始化过滤条件中的多选组织
        /// </summary>
        protected void InitMultOrgId()
        {
            // The current organization ID replaces the multi-select value, and UpdateView shows
            // the change.
            this.View.Model.SetValue("FOrgMul", base.Context.CurrentOrganizationInfo.ID);
            this.View.UpdateView("FOrgMul");
        }
        protected virtual List<long> GetPermissionOrg(string formId)
        {
            // The business object names the parent form, its permission-control flag and its
            // subsystem, so ParentFormView must not be null here.
            var item = new Kingdee.BOS.Core.Permission.BusinessObject()
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            // The permission service resolves which organizations grant the given permission item
            // for that form.
            return Kingdee.BOS.ServiceHelper.PermissionServiceHelper.GetPermissionOrg(base.Context, item, "6e44119a58cb4a8e86f6c385e14a17ad");//查询权限   
        }
        private DateTime GetDateTimeValue(string fieldId)
        {
            var dt = DateTime.Today;
            // A missing or blank value defaults to today. For example, an empty end date is
            // compared as today in DataValidate.
            if (this.View.Model.GetValue(fieldId) != null && this.View.Model.GetValue(fieldId).ToString().Trim().Length > 0)
            {
                dt = Convert.ToDateTime(this.View.Model.GetValue(fieldId));
            }
            return dt;
        }
    }


}
