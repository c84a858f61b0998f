/*
 * Fills the organization drop-down fields of a report filter form with the organizations the user
 * may use, and preselects the login organization. An Init method records which kind of
 * organization is wanted (orgTypeKey) and which field shows it (orgField). It then loads the
 * permitted organization ids for the parent form into one of the lst lists and calls
 * GetOrganization. GetOrganization queries ORG_Organizations with that list, turns the rows into
 * combo items and rebuilds dctAllOrg. selOrgId holds the chosen ids as a comma-separated string;
 * SetDctSelOrgId maps it to names through dctAllOrg, so GetOrganization must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core;
using IxbeNo.SCM.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;


namespace IxbeNo.DE.Common
{
    public class DERptFilterCommom : AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// Permitted organization ids per kind, filled by GetPermissionOrg and read by
        /// GetOrganization according to orgTypeKey. They stay empty when there is no parent form,
        /// and then the organization query filters on -1 (see GetInFilter).
        /// </summary>
        protected List<long> lstStkOrg  = new List<long>();
        protected List<long> lstPurOrg = new List<long>();
        protected List<long> lstSalOrg = new List<long>();
        protected List<long> lstOrg = new List<long>();

        /// <summary>
        /// Comma-separated ids of the chosen organizations, for example "100,200".
        /// </summary>
        protected string selOrgId = string.Empty;

        /// <summary>
        /// dctSelOrg maps the chosen ids to names. dctAllOrg holds every organization offered by
        /// the last GetOrganization call and is where SetDctSelOrgId looks up names.
        /// </summary>
        protected Dictionary<long, string> dctSelOrg = new Dictionary<long, string>();
        protected Dictionary<long, string> dctAllOrg = new Dictionary<long, string>();
        /// <summary>
        /// orgField is the filter field that shows the drop-down. orgTypeKey picks the permission
        /// list and function code in GetOrganization; any other value, including empty, falls back
        /// to the general lstOrg.
        /// </summary>
        protected string orgField = string.Empty;
        protected string orgTypeKey = string.Empty;

        /// <summary>
        /// Optional restriction read by GetOrganization, which looks only at its first entry. A key
        /// of "NULL" means no restriction. Any other key limits the result to the ids in its value
        /// list, and a null list makes GetOrganization return no items.
        /// </summary>
        protected Dictionary<string, List<long>> OutLineOrgDictionary = new Dictionary<string, List<long>>();

        protected virtual void InitApplyOrgId()
        {                                 
            if (this.View.ParentFormView != null)
            {
                // GetPermissionOrg dereferences the parent view, hence the null check.
                // GetOrganization picks its list by orgTypeKey, which this method leaves
                // unchanged, so lstStkOrg is read there only when orgTypeKey is already
                // FStockOrgId.
                lstStkOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }

            // The local lstOrg hides the field of the same name; the field is not changed here.
            List<EnumItem> lstOrg = GetOrganization(this.View.Context);
            ComboFieldEditor editor = this.View.GetFieldEditor<ComboFieldEditor>("FApplyOrgId", 0);
            editor.SetComboItems(lstOrg);

            //如果登录组织具备相应职能，缺省显示该组织
            if (this.Context.CurrentOrganizationInfo.FunctionIds.Contains(101) || this.Context.CurrentOrganizationInfo.FunctionIds.Contains(104) )
            {
                this.View.Model.SetValue("FApplyOrgId", this.Context.CurrentOrganizationInfo.ID);
                // selOrgId is replaced, not appended to, so the login organization becomes the
                // only selection.
                selOrgId = this.Context.CurrentOrganizationInfo.ID.ToString();
                if (!dctSelOrg.ContainsKey(this.Context.CurrentOrganizationInfo.ID))
                {
                    dctSelOrg.Add(this.Context.CurrentOrganizationInfo.ID, this.Context.CurrentOrganizationInfo.Name);
                }
            }
        }

        /// <summary>
        /// Same flow as InitApplyOrgId, but it works on the FDispatchOrgId field and presets it
        /// only when the login organization lists function 103.
        /// </summary>
        protected virtual void InitDispatchOrgId()
        {
            if (this.View.ParentFormView != null)
            {
                lstStkOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }

            List<EnumItem> lstOrg = GetOrganization(this.View.Context);
            ComboFieldEditor editor = this.View.GetFieldEditor<ComboFieldEditor>("FDispatchOrgId", 0);
            editor.SetComboItems(lstOrg);

            //如果登录组织是库存组织，缺省显示该组织
            if (this.Context.CurrentOrganizationInfo.FunctionIds.Contains(103))
            {
                this.View.Model.SetValue("FDispatchOrgId", this.Context.CurrentOrganizationInfo.ID);
                selOrgId = this.Context.CurrentOrganizationInfo.ID.ToString();
                if (!dctSelOrg.ContainsKey(this.Context.CurrentOrganizationInfo.ID))
                {
                    dctSelOrg.Add(this.Context.CurrentOrganizationInfo.ID, this.Context.CurrentOrganizationInfo.Name);
                }
            }
        }

        /// <summary>
        /// Builds the business object from the parent form's metadata, so callers must make sure
        /// ParentFormView is not null. Returns the organization ids on which the user holds the
        /// fixed permission item passed below.
        /// </summary>
        protected virtual List<long> GetPermissionOrg(string formId)
        {
            BusinessObject bizObject;
            bizObject = new BusinessObject { Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            // 按权限项过滤，找到有权限的组织
            return PermissionServiceHelper.GetPermissionOrg(this.Context, bizObject, "6e44119a58cb4a8e86f6c385e14a17ad");
        }

        /// <summary>
        /// 根据权限组织，获取业务组织
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns>组织列表</returns>
        protected virtual List<EnumItem> GetOrganization(Context ctx)
        {
            List<EnumItem> lstEnumItem = new List<EnumItem>();

            bool bIsOutLineOrg = false;

            // With a non-"NULL" key and a null list, the method returns before querying and before
            // clearing dctAllOrg. The previous organization map stays in place and no message is
            // shown.
            if (this.OutLineOrgDictionary.Count() != 0)
            {
                bIsOutLineOrg = this.OutLineOrgDictionary.Keys.First() != "NULL" ? true : false;
                if (bIsOutLineOrg && this.OutLineOrgDictionary.Values.First() == null)
                {
                    return lstEnumItem;
                }
            }

            string strFilter;

            //根据不同的业务添加组织
            List<SelectorItemInfo> selectorItem = new List<SelectorItemInfo>();
            selectorItem.Add(new SelectorItemInfo("FORGID"));
            selectorItem.Add(new SelectorItemInfo("FNUMBER"));
            selectorItem.Add(new SelectorItemInfo("FNAME"));

            //根据参数值，设置集合过滤条件
            switch (orgTypeKey) 
            {
                case "FStockOrgId":
                    strFilter = GetInFilter("FORGID", lstStkOrg);
                    string dispatchorg = string.Format(" AND FORGFUNCTIONS LIKE '%{0}%' ", 103);

                    strFilter += dispatchorg;
                    break;
                case "FSaleOrgId":
                    strFilter = GetInFilter("FORGID", lstSalOrg);
                    string saleorg = string.Format(" AND FORGFUNCTIONS LIKE '%{0}%' ", 101);
                    strFilter += saleorg;
                    break;
                case "FPurchaseOrgId":
                    strFilter = GetInFilter("FORGID", lstPurOrg);
                    string purchaseorg = string.Format(" AND FORGFUNCTIONS LIKE '%{0}%' ", 102);
                    strFilter += purchaseorg;
                    break;
                default:
                    strFilter = GetInFilter("FORGID", lstOrg);
                    break;
            }

            QueryBuilderParemeter param = new QueryBuilderParemeter
            {
                FormId = "ORG_Organizations",
                SelectItems = selectorItem,
                FilterClauseWihtKey = strFilter
            };

            // Cleared so that dctAllOrg reflects only this query. The ContainsKey check in the
            // loop keeps a repeated FORGID from throwing.
            dctAllOrg.Clear();

            DynamicObjectCollection orgs = QueryServiceHelper.GetDynamicObjectCollection(this.Context, param);
            foreach (DynamicObject org in orgs)
            {
                //库存组织必须启用库存系统
                if ((orgTypeKey == "FStockOrgId") && !CommonServiceHelper.CheckForStockStartDate(this.Context, Convert.ToInt64(org["FORGID"])))
                    continue;

                // Applies the OutLineOrgDictionary restriction row by row, after the stock start
                // check.
                if (bIsOutLineOrg && !this.OutLineOrgDictionary.Values.First().Contains(Convert.ToInt64(org["FORGID"])))
                {
                    continue;
                }

                EnumItem enu = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                // EnumId and Value both hold the organization id as text, so the combo stores the
                // id; the caption uses the user's locale.
                enu.EnumId = org["FORGID"].ToString();
                enu.Value = org["FORGID"].ToString();
                enu.Caption = new LocaleValue(org["FName"].ToString(), this.Context.UserLocale.LCID);
                lstEnumItem.Add(enu);
                if (!dctAllOrg.ContainsKey(Convert.ToInt64(org["FORGID"])))
                {
                    dctAllOrg.Add(Convert.ToInt64(org["FORGID"]), org["FName"].ToString());
                }
            }

            // Shown whenever nothing is left, whether because of permissions, function codes, the
            // stock check or the restriction list.
            if (lstEnumItem.Count() == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("没有合适类型的业务组织！", "016007000000876", SubSystemType.SCM));
            }

            return lstEnumItem;
        }

        /// <summary>
        /// Example: ("FORGID", [100,200]) gives "FORGID IN (100,200)". A null or empty list gives
        /// "FORGID = -1 " instead, which keeps the clause valid where an empty IN () would not be.
        /// </summary>
        protected virtual string GetInFilter(string key, List<long> valList)
        {
            if (valList == null || valList.Count() == 0)
            {
                return string.Format("{0} = -1 ", key);
            }
            else
            {
                return string.Format("{0} IN ({1})", key, string.Join(",", valList));
            }
        }

        protected virtual string GetOrgFilter()
        {
            string strOrgFilter = string.Empty;
            // Example: selOrgId "100,200" gives " FUSEORGID IN(100,200) "; the ids are inserted as
            // they stand.
            strOrgFilter = string.Format(" FUSEORGID IN({0}) ", selOrgId);
            return strOrgFilter;
        }

        protected virtual void SetDctSelOrgId()
        {
            // Rebuilds dctSelOrg from selOrgId and keeps only ids that GetOrganization put into
            // dctAllOrg, so ids outside the offered list are dropped. Each piece must parse as a
            // long, or Convert.ToInt64 throws FormatException.
            dctSelOrg.Clear();
            if (selOrgId.Length == 0)
            {
                return;
            }
            List<string> lstOrgId = selOrgId.Split(',').ToList();
            foreach (string id in lstOrgId)
            {
                if (!dctSelOrg.ContainsKey(Convert.ToInt64(id)) && dctAllOrg.ContainsKey(Convert.ToInt64(id)))
                {
                    dctSelOrg.Add(Convert.ToInt64(id), dctAllOrg[Convert.ToInt64(id)]);
                }
            }
        }

        protected virtual void InitPurOrgId()
        {
            InitOrgId("FPurchaseOrgId", "FOrgId");
        }

        protected virtual void InitSaleOrgId()
        {
            InitOrgId("FSaleOrgId", "FOrgId");
        }

        protected virtual void InitStkOrgId()
        {
            InitOrgId("FStockOrgId", "FOrgId");
        }

        /// <summary>
        /// 初始化采购、销售、库存组织
        /// </summary>
        /// <param name="orgType">组织类型</param>
        /// <param name="orgFiledKey">组织字段标识</param>
        protected virtual void InitOrgId(string orgType, string orgFiledKey = "FOrgId")
        {
            // orgTypeKey must be set before GetOrganization runs below. Example:
            // InitOrgId("FSaleOrgId") sets orgField to FSaleOrgId and fills lstSalOrg.
            // InitOrgId("FSaleOrgId", "FXOrg") fills the same list but shows it in FXOrg.
            orgTypeKey = orgType;
            switch (orgType)
            {
                case "FStockOrgId":
                    if (orgFiledKey == "FOrgId")
                    {
                        orgField = "FStockOrgId";
                    }
                    else
                    {
                        orgField = orgFiledKey;
                    }
                    if (this.View.ParentFormView != null)
                    {
                        lstStkOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    break;
                case "FSaleOrgId":
                    if (orgFiledKey == "FOrgId")
                    {
                        orgField = "FSaleOrgId";
                    }
                    else
                    {
                        orgField = orgFiledKey;
                    }
                    if (this.View.ParentFormView != null)
                    {
                        lstSalOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    break;
                case "FPurchaseOrgId":
                    if (orgFiledKey == "FOrgId")
                    {
                        orgField = "FPurchaseOrgId";
                    }
                    else
                    {
                        orgField = orgFiledKey;
                    }
                    if (this.View.ParentFormView != null)
                    {
                        lstPurOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    break;
                default:
                    // Any other orgType keeps the given field key and fills the general lstOrg,
                    // which GetOrganization reads for unknown orgTypeKey values.
                    orgField = orgFiledKey;
                    if (this.View.ParentFormView != null)
                    {
                        this.lstOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    break;
            }
            
            //如果是非多组织，禁用组织字段
            if (!this.Context.IsMultiOrg)
            {
                // In a single-organization setup the field is still shown but locked.
                this.View.StyleManager.SetEnabled(orgField, null, false);
            }
                

            List<EnumItem> lstOrg = GetOrganization(this.View.Context);
            ComboFieldEditor editor = this.View.GetFieldEditor<ComboFieldEditor>(orgField, 0);
            editor.SetComboItems(lstOrg);

            // The login organization is preset only when the field has no value yet, so a value
            // already in the model is kept.
            object value = this.Model.GetValue(orgField);
            if (ObjectUtils.IsNullOrEmpty(value))
            {
                if (this.Context.CurrentOrganizationInfo.FunctionIds.Contains(101))
                {
                    this.View.Model.SetValue(orgField, this.Context.CurrentOrganizationInfo.ID);
                    selOrgId = this.Context.CurrentOrganizationInfo.ID.ToString();
                }
                if (!dctSelOrg.ContainsKey(this.Context.CurrentOrganizationInfo.ID))
                {
                    dctSelOrg.Add(this.Context.CurrentOrganizationInfo.ID, this.Context.CurrentOrganizationInfo.Name);
                }
            }
        }
    }
}
