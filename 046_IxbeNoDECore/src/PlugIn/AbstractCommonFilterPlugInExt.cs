/*
 * Extension methods for common filter plug-ins that fill organization fields, build filter
 * condition strings and join them. The organization combo is filled from ORG_Organizations records
 * loaded by GetOrganizationDynamicObject. For non-super users, that load is limited to the
 * organizations the permission service returns for the parent form. GetOrganizationID reuses the
 * same load to return plain ids. GetInFilter and GetOrgFilter produce condition text, and
 * AppendFilter joins such conditions with AND.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Core.PlugIn
{
    /// <summary>
    /// 列表通用过滤扩展功能
    /// </summary>
    public static class AbstractCommonFilterPlugInExt
    {
        #region 组织过滤通用方法
        /// <summary>
        /// Does nothing when the form has no field with this key. Otherwise it fills the combo with
        /// the permitted organizations and then selects the current organization's id. The field
        /// editor is cast with as and used directly, so the key must name a combo field.
        /// </summary>
        public static void InitOrgId(this AbstractCommonFilterPlugIn filterPlugIn, string bizFieldName = "FOrgId")
        {
            if (filterPlugIn.View.BusinessInfo.ContainsKey(bizFieldName))
            {
                // In a single-organization context the field is disabled, but it is still filled
                // and given its default below.
                if (!filterPlugIn.Context.IsMultiOrg)
                {
                    filterPlugIn.View.StyleManager.SetEnabled(bizFieldName, null, false);
                }

                var itemList = filterPlugIn.GetOrganization();
                (filterPlugIn.View.GetFieldEditor(bizFieldName, 0) as ComboFieldEditor).SetComboItems(itemList);
                filterPlugIn.View.Model.SetValue(bizFieldName, filterPlugIn.Context.CurrentOrganizationInfo.ID);
            }
        }

        /// <summary>
        /// 初始化多选组织：无值时取当前组织，有值时按已选组织重新赋值
        /// </summary>
        /// <param name="filterPlugIn"></param>
        public static void InitMulOrgId(this AbstractCommonFilterPlugIn filterPlugIn, string bizFieldName = "FOrgIdMul")
        {
            if (filterPlugIn.View.BusinessInfo.ContainsKey(bizFieldName))
            {
                if (!filterPlugIn.Context.IsMultiOrg)
                {
                    filterPlugIn.View.StyleManager.SetEnabled(bizFieldName, null, false);
                }

                // An empty value gets the current organization. Otherwise the selected rows are
                // read back as ids, and the field is set again from that string array.
                var multVals = filterPlugIn.Model.GetValue(bizFieldName);
                if (multVals.IsNullOrEmpty() || (multVals as DynamicObjectCollection).Count == 0)
                {
                    filterPlugIn.View.Model.SetValue(bizFieldName, filterPlugIn.Context.CurrentOrganizationInfo.ID);
                }
                else
                {
                    var valList = new List<string>();
                    foreach (var objCol in (multVals as DynamicObjectCollection))
                    {
                        // Each row holds the id under the field key plus "_Id", e.g.
                        // "FOrgIdMul_Id" for the default key.
                        valList.Add(objCol[bizFieldName + "_Id"].ToString());
                    }
                    filterPlugIn.View.Model.SetValue(bizFieldName, valList.ToArray());
                }
            }
        }

        /// <summary>
        /// 有权限的组织
        /// </summary>
        /// <param name="filterPlugIn"></param>
        /// <returns></returns>
        private static List<long> GetPermissionOrg(this AbstractCommonFilterPlugIn filterPlugIn)
        {
            // Permission is checked against the parent form's id, its permission-control flag and
            // its subsystem. Without a parent view null is returned, and GetInFilter turns that
            // into a -1 condition instead of an IN list.
            var parentView = filterPlugIn.View.ParentFormView;
            if (parentView != null)
            {
                var ctlObj = new BusinessObject()
                {
                    Id = parentView.BillBusinessInfo.GetForm().Id,
                    PermissionControl = parentView.BillBusinessInfo.GetForm().SupportPermissionControl,
                    SubSystemId = parentView.Model.SubSytemId
                };

                return PermissionServiceHelper.GetPermissionOrg(filterPlugIn.Context, ctlObj, "6e44119a58cb4a8e86f6c385e14a17ad");
            }
            return null;
        }

        /// <summary>
        /// 有权限的组织
        /// </summary>
        /// <param name="filterPlugIn"></param>
        /// <returns></returns>
        private static List<EnumItem> GetOrganization(this AbstractCommonFilterPlugIn filterPlugIn)
        {
            List<EnumItem> itemList = new List<EnumItem>();
            var dyObjs = GetOrganizationDynamicObject(filterPlugIn);

            EnumItem orgItem;
            foreach (var org in dyObjs)
            {
                // Each combo item uses the first property of the loaded record as both enum id and
                // value, and the Name property as its caption.
                orgItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                orgItem.EnumId = org[0].ToString();
                orgItem.Value = org[0].ToString();
                orgItem.Caption = (LocaleValue)org["Name"];
                
                itemList.Add(orgItem);
            }

            return itemList;
        }

        /// <summary>
        /// 有权限的组织
        /// </summary>
        /// <param name="filterPlugIn"></param>
        /// <returns></returns>
        public static List<Int64> GetOrganizationID(this AbstractCommonFilterPlugIn filterPlugIn)
        {
            List<Int64> itemList = new List<long>();
            var dyObjs = GetOrganizationDynamicObject(filterPlugIn);

            foreach (var org in dyObjs)
            {
                // Converts the same first property to Int64, so these ids line up with the combo
                // values built by GetOrganization.
                itemList.Add(Convert.ToInt64(org[0]));
            }

            return itemList;
        }

        /// <summary>
        ///  有权限的组织
        /// </summary>
        /// <param name="filterPlugIn"></param>
        /// <returns></returns>
        private static DynamicObject[] GetOrganizationDynamicObject(AbstractCommonFilterPlugIn filterPlugIn)
        {
            // Only number and name are selected. The filter stays empty for super users, so they
            // load every organization record.
            List<SelectorItemInfo> selectorItemInfo = new List<SelectorItemInfo>();
            selectorItemInfo.Add(new SelectorItemInfo("FNUMBER"));
            selectorItemInfo.Add(new SelectorItemInfo("FNAME"));

            OQLFilter oqlfilterParam = new OQLFilter();
            var userType = PermissionServiceHelper.AbtainUserType(filterPlugIn.Context);
            if (userType[0] != UserType.Super)
            {
                OQLFilterHeadEntityItem orgFilter = new OQLFilterHeadEntityItem();
                // Non-super users get FORGID limited to their permitted organizations, e.g.
                // "FORGID IN (1,2)", or "FORGID = -1 " when the permission list is null or empty.
                orgFilter.FilterString = filterPlugIn.GetInFilter("FORGID", filterPlugIn.GetPermissionOrg());
                oqlfilterParam.Add(orgFilter);
            }

            return BusinessDataServiceHelper.Load(filterPlugIn.Context, "ORG_Organizations", selectorItemInfo, oqlfilterParam);
        }
        #endregion


        /// <summary>
        /// 生成IN过滤条件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="valList"></param>
        /// <returns></returns>
        public static string GetInFilter(this AbstractCommonFilterPlugIn filterPlugIn, string key, List<long> valList)
        {
            // A null or empty list gives "key = -1 ", so the caller never receives an empty IN ().
            // For example, key FORGID with [100, 101] gives "FORGID IN (100,101)".
            if (valList != null && valList.Count() != 0)
            {
                return string.Format("{0} IN ({1})", key, string.Join(",", valList));
            }
            return string.Format("{0} = -1 ", key);
        }

        /// <summary>
        /// 以物料组织过滤条件
        /// </summary>
        /// <param name="showError">GetValue为空时：true返回空串(供表单使用); false生成“= -1”条件（供过滤面板使用)</param>
        /// <returns></returns>
        public static string GetOrgFilter(this AbstractCommonFilterPlugIn filterPlugIn, bool showError = false, string srcOrgKey = "FOrgId", string targOrgKey = "FUSEORGID")
        {
            // Puts the text of the source field inside IN(). For example, value 100 with the
            // default keys gives " FUSEORGID IN(100) ". A null or empty value yields an empty
            // string when showError is true, and "FUSEORGID = -1 " otherwise.
            var useOrgId = filterPlugIn.View.Model.GetValue(srcOrgKey);
            var useOrgIdStr = useOrgId == null ? string.Empty : useOrgId.ToString();
            if (!string.IsNullOrEmpty(useOrgIdStr))
            {
                return string.Format(" {0} IN({1}) ", targOrgKey, useOrgIdStr);
            }
            else
            {
                if (showError)
                {
                    return string.Empty;
                }
                else
                {
                    return string.Format("{0} = -1 ", targOrgKey);
                }
            }
        }

        /// <summary>
        /// A blank target leaves the source unchanged, and a blank source is replaced by the
        /// target. Otherwise the two are joined with AND, e.g. "A" and "B" give "A AND B".
        /// </summary>
        public static string AppendFilter(this string srcString, string targString)
        {
            if (!string.IsNullOrWhiteSpace(targString))
            {
                if (string.IsNullOrWhiteSpace(srcString))
                {
                    srcString = targString;
                }
                else
                {
                    srcString += " AND " + targString;
                }
            }
            return srcString;
        }
    }
}
