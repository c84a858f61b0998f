/*
 * Serves as a base filter-form plug-in for purchase reports and limits choices to permitted
 * organizations. InitPurOrgId first loads the permitted org ids into lstPurOrg, then fills the
 * FPurchaseOrgId combo from those having function 102, and may seed selOrgId with the current
 * organization. selOrgId is the shared selection that GetOrgFilter, GetPurchaseOrgFilter and the
 * purchase-order lookup in SetBillNo turn into SQL conditions via GetSafeOrgIds. GetInFilter and
 * GetBillNo are helpers for IN lists and for resolving an order id to its bill number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;

using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    public class PurchaseFilterCommon : Kingdee.BOS.Core.CommonFilter.PlugIn.AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// Permitted organization ids. It stays empty unless InitPurOrgId runs with a parent form,
        /// and GetOrganization filters by it.
        /// </summary>
        protected List<long> lstPurOrg = new List<long>();
        /// <summary>
        /// Comma-separated selected org ids; it is protected, so derived forms may also set it, and
        /// it is only read through GetSafeOrgIds.
        /// </summary>
        protected string selOrgId = string.Empty;

        /// <summary>
        /// 初始化采购组织
        /// </summary>
        protected void InitPurOrgId()
        {
            // 非多组织时禁用采购组织
            if (!Context.IsMultiOrg)
            {
                // With a single organization the combo is disabled but still filled below.
                this.View.StyleManager.SetEnabled("FPurchaseOrgId", null, false);
            }

            // Permissions are read from the parent form's id. Without a parent, lstPurOrg stays
            // empty, GetInFilter yields FORGID = -1, and the combo gets no items whose id is not
            // -1.
            if (this.View.ParentFormView != null)
            {
                this.lstPurOrg = this.GetPermissionOrg(View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }

            // Must run after lstPurOrg is set, since the org query filters on it.
            List<EnumItem> enumList = this.GetOrganization(this.View.Context);
            var cmb = this.View.GetFieldEditor<ComboFieldEditor>("FPurchaseOrgId", 0);
            cmb.SetComboItems(enumList);

            // The current organization becomes the default only if it carries function id 102, the
            // same id the org query filters on; otherwise selOrgId is left unchanged.
            if (Context.CurrentOrganizationInfo.FunctionIds.Contains(102L))
            {
                this.View.Model.SetValue("FPurchaseOrgId", Context.CurrentOrganizationInfo.ID);
                this.selOrgId = Context.CurrentOrganizationInfo.ID.ToString();
            }
        }

        /// <summary>
        /// 获取有权限的组织
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        protected List<long> GetPermissionOrg(string formId)
        {
            // Needs View.ParentFormView to be non-null, which InitPurOrgId checks before calling.
            BusinessObject permissionObj = new BusinessObject() { Id = formId, SubSystemId = View.ParentFormView.Model.SubSytemId }; // 表单唯一标识，子系统标识
            List<long> lstOrg = Kingdee.BOS.ServiceHelper.PermissionServiceHelper.GetPermissionOrg(this.Context, permissionObj,
                                            "6e44119a58cb4a8e86f6c385e14a17ad"
                                         );
            return lstOrg;
        }

        /// <summary>
        /// 获取对采购功能的组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        protected List<EnumItem> GetOrganization(Context ctx)
        {
            List<EnumItem> lstEnumItem = new List<EnumItem>();

            List<SelectorItemInfo> lstSeletor = new List<SelectorItemInfo>();
            lstSeletor.Add(new SelectorItemInfo("FORGID"));
            lstSeletor.Add(new SelectorItemInfo("FNUMBER"));
            lstSeletor.Add(new SelectorItemInfo("FNAME"));

            // Combines the permission IN list with a text match on the org functions column, so
            // only permitted orgs listing function 102 are returned.
            string sqlFilter = GetInFilter("FORGID", this.lstPurOrg);
            sqlFilter += string.Format(" AND FORGFUNCTIONS LIKE '%{0}%' ", 102L.ToString());
            QueryBuilderParemeter qbp = new QueryBuilderParemeter
            {
                FormId = "ORG_Organizations",
                SelectItems = lstSeletor,
                FilterClauseWihtKey = sqlFilter
            };
            DynamicObjectCollection dyc = QueryServiceHelper.GetDynamicObjectCollection(this.Context, qbp);
            foreach (DynamicObject dyn in dyc)
            {
                var model = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                model.EnumId = dyn["FORGID"].ToString();
                model.Value = dyn["FORGID"].ToString();
                // The caption uses a fixed locale id, not the user's locale.
                model.Caption = new LocaleValue(dyn["FName"].ToString(), 2052);
                lstEnumItem.Add(model);
            }
            return lstEnumItem;
        }

        protected string GetInFilter(string key, List<long> valList)
        {
            // Null or empty input gives "key = -1 " instead of an empty IN list, which would not
            // be valid SQL; [1,2] gives "FORGID IN (1,2)".
            if (valList == null || valList.Count() == 0) return string.Format("{0} = -1 ", key);
            return string.Format("{0} IN ({1})", key, string.Join<long>(",", valList));
        }

        protected string GetOrgFilter()
        {
            string sqlFilter = string.Empty;
            string orgIds = this.GetSafeOrgIds();
            // An empty or unparsable selection becomes FUSEORGID = -1, and GetPurchaseOrgFilter
            // below does the same on FBizOrgId.
            sqlFilter = string.IsNullOrEmpty(orgIds) ? " FUSEORGID = -1 " : string.Format(" FUSEORGID IN({0}) ", orgIds);
            return sqlFilter;
        }

        protected string GetPurchaseOrgFilter()
        {
            string sqlFilter = string.Empty;
            string orgIds = this.GetSafeOrgIds();
            sqlFilter = string.IsNullOrEmpty(orgIds) ? " FBizOrgId = -1 " : string.Format(" FBizOrgId IN({0}) ", orgIds);
            return sqlFilter;
        }

        protected void SetBillNo(string fieldKey)
        {
            ListShowParameter param = new ListShowParameter();
            ListRegularFilterParameter pFilter = new ListRegularFilterParameter();
            string orgIds = this.GetSafeOrgIds();
            // The purchase-order list opens single-select and is restricted to the selected
            // purchase orgs, with the same -1 fallback.
            pFilter.Filter = string.IsNullOrEmpty(orgIds) ? " FPURCHASEORGID = -1 " : string.Format(" FPURCHASEORGID IN ({0})", orgIds);

            param.Height = 600;
            param.Width = 800;
            param.FormId = "PUR_PurchaseOrder";
            param.MultiSelect = false;
            param.IsShowApproved = true;
            param.IsShowUsed = true;
            param.ParentPageId = this.View.PageId;
            param.PageId = Guid.NewGuid().ToString();
            param.IsLookUp = true;
            param.ListFilterParameter = pFilter;
            this.View.ShowForm(param, (result) =>
            {
                // The callback runs when the lookup returns, and nothing is written if it returns
                // no data.
                if (result.ReturnData != null)
                {
                    //返回选中的采购订单Id
                    ListSelectedRowCollection rowSelector = result.ReturnData as ListSelectedRowCollection;
                    foreach (ListSelectedRow rowInfo in rowSelector)
                    {
                        if (rowInfo.Selected)
                        {
                            long billId = Convert.ToInt64(rowInfo.PrimaryKeyValue);
                            // Each selected row writes the same field at row 0, so if several
                            // arrive, the last processed stays.
                            this.View.Model.SetValue(fieldKey, GetBillNo(billId), 0);
                        }
                    }
                }
            });
        }

        protected string GetBillNo(long Id)
        {
            string billNo = string.Empty;
            // Ids of zero or below skip the query and return an empty string.
            if (Id > 0)
            {
                List<SelectorItemInfo> lstSelector = new List<SelectorItemInfo>();
                lstSelector.Add(new SelectorItemInfo("FBILLNO"));
                QueryBuilderParemeter pqp = new QueryBuilderParemeter()
                {
                    FormId = "PUR_PurchaseOrder",
                    FilterClauseWihtKey = string.Format("FID={0} ", Id),
                    SelectItems = lstSelector
                };
                DynamicObjectCollection djc = QueryServiceHelper.GetDynamicObjectCollection(this.Context, pqp);
                // Takes the bill number from the first row returned for that FID.
                billNo = djc[0]["FBILLNO"].ToString();
            }

            return billNo;
        }

        /// <summary>
        /// 只保留数字组织Id，防止拼接到过滤条件中的非法内容
        /// </summary>
        /// <returns></returns>
        private string GetSafeOrgIds()
        {
            List<long> ids = new List<long>();
            // Splits selOrgId on commas and keeps only parts that parse as long after trimming, so
            // "1, 2,x" gives "1,2". Empty input or no parsable part returns an empty string, which
            // callers turn into a -1 condition.
            if (string.IsNullOrEmpty(this.selOrgId)) return string.Empty;
            foreach (string part in this.selOrgId.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id)) ids.Add(id);
            }
            return string.Join<long>(",", ids);
        }


    }
}
