/*
 * Builds SQL filter text that limits organization-based queries to organizations the user holds a
 * fixed permission item on. AuthorizeOrg and GetPermissionOrg ask the permission service using the
 * parent report's form, GetOrgfilterString turns that list plus an organization function into a
 * WHERE fragment, and GetOrganization runs that filter against ORG_Organizations and turns each
 * row into a combo item through GetEnumItem. Every permission lookup reads View.ParentFormView, so
 * these helpers rely on the filter dialog having been opened from a report.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Report.PlugIn
{
    #region 物料收货价格异动表——过滤插件
    public abstract class MaterialReceiptPriceTransactionFilterCommon : AbstractCommonFilterPlugIn
    {

        /// <summary>
        /// Recomputed on each read with a fresh service call; nothing is cached. ParentFormView
        /// must be non-null, which GetOrgfilterString checks before reading this.
        /// </summary>
        public List<long> AuthorizeOrg
        {
            get
            {
                return GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }
        }

        /// <summary>
        /// With no selector list, it selects FORGID, FNUMBER and FNAME. The permission and function
        /// filter from GetOrgfilterString limits the rows, and each row becomes one EnumItem in
        /// query order.
        /// </summary>
        private List<EnumItem> GetOrganization(Context ctx, BOSEnums.Enu_OrgFuncs enu_OrgFuncs, List<string> selectorItems = null)
        {
            List<SelectorItemInfo> selectInfos = new List<SelectorItemInfo>();

            if (selectorItems == null)
            {
                selectorItems = new List<string>() { "FORGID", "FNUMBER", "FNAME" };
            }

            foreach (string item in selectorItems)
            {
                selectInfos.Add(new SelectorItemInfo(item));
            }

            string filterString = this.GetOrgfilterString(enu_OrgFuncs);

            QueryBuilderParemeter queryParam = new QueryBuilderParemeter
            {
                FormId = "ORG_Organizations",
                SelectItems = selectInfos,
                FilterClauseWihtKey = filterString
            };

            DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(this.Context, queryParam);

            List<EnumItem> ret = new List<EnumItem>();
            foreach (DynamicObject item in objs)
            {
                ret.Add(this.GetEnumItem(item));
            }

            return ret;
        }

        /// <summary>
        /// Sends the parent form's id, its permission-control flag and its subsystem to the
        /// permission service together with a fixed permission item id. The result is the list of
        /// organization ids granted for that item.
        /// </summary>
        protected List<long> GetPermissionOrg(string formId)
        {
            BusinessObject businessObject = new BusinessObject
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };

            return PermissionServiceHelper.GetPermissionOrg(this.Context, businessObject, "6e44119a58cb4a8e86f6c385e14a17ad");
        }

        /// <summary>
        /// The enum id is the organization id, and Value packs name and id as "name|id", so an
        /// organization named Alpha with id 100 gives "Alpha|100". The caption uses the user's
        /// locale.
        /// </summary>
        protected virtual EnumItem GetEnumItem(DynamicObject org)
        {
            EnumItem ret = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
            ret.EnumId = org["FORGID"].ToString();
            ret.Value = string.Format("{0}|{1}", org["FName"], org["FORGID"]);
            ret.Caption = new LocaleValue(org["FName"].ToString(), this.Context.UserLocale.LCID);

            return ret;
        }
        /// <summary>
        /// Has no parent view, or has no permitted organization? Then the filter becomes "FORGID =
        /// -1", which matches no organization row unless one has id -1. Permitted ids 1 and 2 give
        /// "FORGID IN (1,2)".
        /// </summary>
        protected virtual string GetOrgfilterString(BOSEnums.Enu_OrgFuncs enu_OrgFuncs)
        {
            List<long> authOrgList = null;
            string filterString = null;

            if (this.View.ParentFormView != null)
            {
                authOrgList = this.AuthorizeOrg;
            }

            if (authOrgList == null || authOrgList.Count() == 0)
            {
                filterString = string.Format("{0} = -1 ", "FORGID");
            }
            else
            {
                filterString = string.Format("{0} IN ({1})", "FORGID", string.Join(",", authOrgList));
            }
            // The function clause uses the enum's integer value as a substring match on
            // FORGFUNCTIONS. A value of 5, for example, appends " AND FORGFUNCTIONS LIKE '%5%' ".
            filterString += string.Format(" AND FORGFUNCTIONS LIKE '%{0}%' ", (int)enu_OrgFuncs);
            return filterString;
        }

        /// <summary>
        /// Same empty rule as GetOrgfilterString: a null or empty list yields "key = -1 ", and ids
        /// 3 and 7 with key FORGID yield "FORGID IN (3,7)".
        /// </summary>
        protected string GetInFilter(string key, List<long> valList)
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
    }
    #endregion
}
