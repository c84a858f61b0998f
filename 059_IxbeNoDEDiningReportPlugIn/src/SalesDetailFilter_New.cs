/*
 * Two report filter-form plug-ins live here: one for the employee sales detail report and one for
 * the department inventory report. The sales filter fills its settlement-type and bill-type combos
 * from lazily cached database queries. It copies the multi-organization selection into FOrgId,
 * then limits each base-data lookup, filter-grid lookup and typed number by an organization
 * condition, and cancels the action when no organization is chosen. The inventory filter loads
 * permitted stock organizations into the FMulStockOrg combo on tree node click. It then limits
 * department, stock and material lookups to the organizations picked there. InitStockOrgId must
 * fill lstStockOrg before GetOrganization reads it.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
        /// <summary>
    /// 员工销售明细帐表
    /// </summary>
    [Description("员工销售明细帐表—查询窗体插件（新）")]
    public class SalesDetailFilter_New : NewReportControlFilter_New
    {
        /// <summary>
        /// 结算类型
        /// </summary>
        List<EnumItem> blncTypeList = new List<EnumItem>();
        /// <summary>
        /// Cache for BillTypeList. Once filled it holds the two fixed entries plus one entry per
        /// bill type, so it is built at most once per plug-in instance.
        /// </summary>
        List<EnumItem> billTypeList = new List<EnumItem>();
       
        /// <summary>
        /// Names the begin and end date fields for the base filter class to use.
        /// </summary>
        public SalesDetailFilter_New()
        {
            this.FStartDateKey = "FBeginDate";
            this.FEndDateKey = "FEndDate";
        }

        /// <summary>
        /// The base handler runs first; only then is the multi-organization field initialised for
        /// the selected node.
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            this.InitMulOrgId("FOrgIdMul");
        }

        /// <summary>
        /// Each combo is filled only when the bound form actually has that field, so the plug-in
        /// also works on layouts without one. The first item is then preselected.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            var list = this.View.BusinessInfo.GetFieldList();
            if (list.Select(f => f.Key).Contains("FMulBlncType"))
            {
                this.View.GetFieldEditor<ComboFieldEditor>("FMulBlncType", -1).SetComboItems(BlncTypeList);
                // The check reads the backing field directly. This works because the BlncTypeList
                // getter on the previous line has already run and filled it.
                if (blncTypeList.Count() > 0)
                {
                    this.View.Model.SetValue("FMulBlncType", BlncTypeList.FirstOrDefault().Value);
                }
            }
            if (list.Select(f => f.Key).Contains("FMulBillType"))
            {
                this.View.GetFieldEditor<ComboFieldEditor>("FMulBillType", -1).SetComboItems(BillTypeList);
                if (billTypeList.Count()>0)
                {
                    this.View.Model.SetValue("FMulBillType", BillTypeList.FirstOrDefault().Value);
                }
            }
        }

        /// <summary>
        /// Built on first access. The order is fixed: "全部" with value -99999 at Seq 0, then "（无）"
        /// with value -88888 at Seq 1, then the queried bill types from Seq 2 on, ordered by their
        /// number.
        /// </summary>
        protected List<EnumItem> BillTypeList
        {
            get
            {
                if (billTypeList.Count() == 0)
                {
                    // The query has no {0} placeholder, so the locale argument does not change the
                    // SQL. Names come from the joined localized table.
                    string strSql = string.Format(@"select a.FID as BILLTYPE,b.FNAME from T_TALNOVEL_POSBillType a
													INNER JOIN T_TALNOVEL_POSBillType_L b
													on a.FID = b.FID  order by a.FNUMBER ",
                        this.Context.UserLocale.LCID);
                    DataTable dt = (DBServiceHelper.ExecuteDataSet(Context, strSql)).Tables[0];
                    int item = 0;
                    EnumItem o = new EnumItem();
                    o.Caption = new LocaleValue(string.Format("{0}", "全部"), this.Context.UserLocale.LCID);
                    o.EnumId = string.Format("{0}", "-99999");
                    o.Value = string.Format("{0}", "-99999");
                    o.Seq = item;
                    billTypeList.Add(o);
                    item++;
                    EnumItem noneItem = new EnumItem();
                    noneItem.Caption = new LocaleValue(string.Format("{0}", "（无）"), this.Context.UserLocale.LCID);
                    noneItem.EnumId = string.Format("{0}", "-88888");
                    noneItem.Value = string.Format("{0}", "-88888");
                    noneItem.Seq = item;
                    billTypeList.Add(noneItem);
                    item++;
                    // Each row's ID is used as both EnumId and Value. For example, the third row
                    // returned gets Seq 4, because the two fixed entries took 0 and 1.
                    foreach (DataRow row in dt.Rows)
                    {
                        EnumItem billTypeItem = new EnumItem();
                        billTypeItem.Caption = new LocaleValue(string.Format("{0}", row["FName"]), this.Context.UserLocale.LCID);
                        billTypeItem.EnumId = string.Format("{0}", row["BILLTYPE"]);
                        billTypeItem.Value = string.Format("{0}", row["BILLTYPE"]);
                        billTypeItem.Seq = item;
                        billTypeList.Add(billTypeItem);
                        item++;
                    }
                }
                return billTypeList;
            }
        }

        /// <summary>
        /// Holds only settlement types whose number appears in POS_BILLBALANCE's BLNCTYPE column,
        /// excluding 'BAMT', ordered by number. If the query returns no rows, the list stays empty
        /// and the next access runs the query again.
        /// </summary>
        protected List<EnumItem> BlncTypeList
        {
            get
            {
                if (blncTypeList.Count() == 0)
                {
                    // The left join on the user's locale keeps settlement types without a
                    // translation. ISNULL then shows their number as the caption instead.
                    string strSql = string.Format(@"SELECT A.FNUMBER BLNCTYPE,ISNULL(Al.FNAME,A.FNUMBER) FName,FSETTLECATEGORY 
                        FROM T_BD_SETTLETYPE A LEFT JOIN T_BD_SETTLETYPE_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}
                        WHERE EXISTS (SELECT 1 FROM POS_BILLBALANCE WHERE BLNCTYPE=A.FNUMBER AND BLNCTYPE<>'BAMT')  order by A.FNUMBER ",
                        this.Context.UserLocale.LCID);
                    DataTable dt = (DBServiceHelper.ExecuteDataSet(Context, strSql)).Tables[0];
                    int item = 0;
                    foreach (DataRow row in dt.Rows)
                    {
                        EnumItem o = new EnumItem();
                        o.Caption = new LocaleValue(string.Format("{0}", row["FName"]), this.Context.UserLocale.LCID);
                        o.EnumId = string.Format("{0}", row["BLNCTYPE"]);
                        o.Value = string.Format("{0}", row["BLNCTYPE"]);
                        o.Seq = item;
                        blncTypeList.Add(o);
                        item++;
                    }
                }
                return blncTypeList;
            }
        }

        /// <summary>
        /// Keeps FOrgId in step with the multi-select field, because every organization condition
        /// built below is read from FOrgId.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant()) 
            {
                case "FORGIDMUL":
                    var item = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    // Joins the selected organization IDs with commas. For example, selecting
                    // organizations 100001 and 100002 writes "100001,100002".
                    this.View.Model.SetValue("FOrgId", string.Join(",", item.Select(x => x["FOrgIdMul_Id"])));
                    break;
                default:break;
            }
        }

        /// <summary>
        /// Field keys are compared in upper case. Keys not listed here leave the lookup untouched.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string strFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // " AND " is added only when a filter already exists, so an empty filter does
                    // not start with a dangling operator.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    // The organization lookup is limited to the IDs that GetOrganizationID
                    // returns, and the method returns without the empty-condition check below.
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", this.GetOrganizationID()));
                    return;
                case "FBEGINFLOORID":
                case "FBEGINFOODDEPTID":
                case "FBEGINFOODID":
                case "FBEGINFOODKINDID":
                case "FBEGINPERIODID":
                case "FBEGINROOMID":
                case "FBEGINUSERDEPTID":
                case "FENDFLOORID":
                case "FENDFOODDEPTID":
                case "FENDFOODID":
                case "FENDFOODKINDID":
                case "FENDPERIODID":
                case "FENDROOMID":
                case "FENDUSERDEPTID":
                    // All begin and end range fields share one condition, built from FOrgId
                    // against the base data's FUSEORGID column.
                    strFilter = this.GetOrgFilter(true, "FOrgId", "FUSEORGID");
                    break;
                default:
                    return;
            }
            // An empty condition means no organization has been chosen. The lookup is then
            // cancelled with a notice rather than opened unscoped.
            if (string.IsNullOrEmpty(strFilter))
            {
                this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016036000000708", SubSystemType.FIN), MessageBoxType.Notice);
                e.Cancel = true;
                return;
            }
            e.ListFilterParameter.Filter = AbstractCommonFilterPlugInExt.AppendFilter(e.ListFilterParameter.Filter, strFilter);
        }

        /// <summary>
        /// The same organization rule applies to column lookups in the filter grid. Field keys not
        /// listed reach AppendFilter with an empty condition.
        /// </summary>
        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            string strFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FUSERDEPTNO":
                case "FUSERDEPTNAME":
                case "FROOMNO":
                case "FROOMNAME":
                case "FOODNAME":
                case "FOODID":
                case "FKINDDEPTNO":
                case "FKINDDEPTNAME":
                case "FGRPNO":
                case "FGRPNAME":
                case "FFOODKINDNO":
                case "FFOODKINDNAME":
                case "FFLOORNO":
                case "FFLOORNAME":
                    strFilter = this.GetOrgFilter(true, "FOrgId", "FUSEORGID");
                    if (string.IsNullOrEmpty(strFilter))
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016036000000708", SubSystemType.FIN), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            e.ListFilterParameter.Filter = AbstractCommonFilterPlugInExt.AppendFilter(e.ListFilterParameter.Filter, strFilter);
        }

        /// <summary>
        /// Applies the same organization condition when the user types a number into a range field
        /// instead of opening the lookup.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base-data fields carry a filter to extend, so other field types pass through
            // unchanged.
            if (e.BaseDataField as BaseDataField != null)
            {
                string strFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINFLOORID":
                    case "FBEGINFOODDEPTID":
                    case "FBEGINFOODID":
                    case "FBEGINFOODKINDID":
                    case "FBEGINPERIODID":
                    case "FBEGINROOMID":
                    case "FBEGINUSERDEPTID":
                    case "FENDFLOORID":
                    case "FENDFOODDEPTID":
                    case "FENDFOODID":
                    case "FENDFOODKINDID":
                    case "FENDPERIODID":
                    case "FENDROOMID":
                    case "FENDUSERDEPTID":
                        strFilter = this.GetOrgFilter(true, "FOrgId", "FUSEORGID");
                        if (string.IsNullOrEmpty(strFilter))
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016036000000708", SubSystemType.FIN), MessageBoxType.Notice);
                            // Typing a number is cancelled, so no value is set without an organisation
                            // condition.
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                e.Filter = AbstractCommonFilterPlugInExt.AppendFilter(e.Filter, strFilter);
            }
        }
    }

    #region 部门即时库存报表过滤界面插件

    /// <summary>
    /// 部门即时库存报表过滤界面插件
    /// </summary>
    [Description("部门即时库存报表过滤界面插件")]
    [DisplayName("部门即时库存报表")]
    public class TALNOVEL_InventFilter : AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// 库存职能
        /// </summary>
        private const long StockFunctionId = 103L;

        /// <summary>
        /// 库存组织
        /// </summary>
        private List<long> lstStockOrg = new List<long>();

        /// <summary>
        /// Receives every organization ID that GetOrganization turns into a combo item.
        /// </summary>
        List<long> filterOrgId = new List<long>();

        /// <summary>
        /// The stock-organization combo is editable only in a multi-organization context.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            this.View.StyleManager.SetEnabled("FMulStockOrg", null, Context.IsMultiOrg);
        }

        /// <summary>
        /// For the six range fields, the list's own organization isolation is turned off. The
        /// FUseOrgId condition from GetFieldFilter then decides which rows show.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string strWhere = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FDEPTFROM":
                case "FDEPTTO":
                case "FSTOCKFROM":
                case "FSTOCKTO":
                case "FMATERIALFROM":
                case "FMATERIALTO":
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false;
                    if (GetFieldFilter(e.FieldKey, out strWhere))
                    {
                        if (String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter = strWhere;
                        }
                        else
                        {
                            e.ListFilterParameter.Filter += " AND " + strWhere;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Typed numbers for the same six fields get the same FUseOrgId condition, joined with "
        /// AND " when a filter already exists.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            string strWhere;
            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case "FDEPTFROM":
                case "FDEPTTO":
                case "FSTOCKFROM":
                case "FSTOCKTO":
                case "FMATERIALFROM":
                case "FMATERIALTO":
                    if (GetFieldFilter(e.BaseDataFieldKey, out strWhere))
                    {
                        if (String.IsNullOrEmpty(e.Filter))
                        {
                            e.Filter += strWhere;
                        }
                        else
                        {
                            e.Filter += " AND " + strWhere;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Each tree node click reloads the permitted organizations and rebuilds the combo.
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            InitStockOrgId();
        }

        /// <summary>
        /// 获取表单控件过滤条件
        /// </summary>
        /// <param name="filter"></param>
        private bool GetFieldFilter(string fieldKey, out string filter)
        {
            // Keeps only the comma-separated parts that parse as long, after trimming. For
            // example, "100001, 100002,x" becomes "100001,100002", so only numbers reach the IN
            // list.
            filter = "";
            string stockOrg = string.Join(",", Convert.ToString(this.View.Model.GetValue("FMulStockOrg"))
                .Split(',')
                .Select(s => s.Trim())
                .Where(s => { long id; return long.TryParse(s, out id); }));
            // A blank key yields false with an empty filter, and callers then add nothing.
            if (string.IsNullOrWhiteSpace(fieldKey))
            {
                return false;
            }
            switch (fieldKey.ToUpperInvariant())
            {
                case "FDEPTFROM":
                case "FDEPTTO":
                case "FSTOCKFROM":
                case "FSTOCKTO":
                case "FMATERIALFROM":
                case "FMATERIALTO":
                    // With no valid organization selected, the condition becomes FUseOrgId = -1.
                    // The lookup is then confined to that value rather than left unfiltered.
                    filter = string.IsNullOrEmpty(stockOrg) ? " FUseOrgId = -1 " : " FUseOrgId  in (" + stockOrg + ")";
                    break;
            }
            // True only for the six range keys. Every other key leaves the filter empty.
            return !string.IsNullOrWhiteSpace(filter);
        }

        /// <summary>
        /// 初始化库存组织下拉框的权限
        /// </summary>
        private void InitStockOrgId()
        {
            // Without a parent view, lstStockOrg keeps its earlier content, which is empty at
            // first. GetInFilter then turns an empty list into FORGID = -1.
            if (this.View.ParentFormView != null)
                lstStockOrg = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
            List<EnumItem> stockOrgItems = GetOrganization(this.View.Context, true);
            ComboFieldEditor cbe = this.View.GetFieldEditor<ComboFieldEditor>("FMulStockOrg", 0);
            cbe.SetComboItems(stockOrgItems);
            object value = this.Model.GetValue("FMulStockOrg");
            // Defaults to the current organization only when nothing is selected yet and that
            // organization has the stock function. An existing selection is never overwritten.
            if (ObjectUtils.IsNullOrEmpty(value))
            {
                if (this.Context.CurrentOrganizationInfo.FunctionIds.Contains(StockFunctionId))
                {
                    this.View.Model.SetValue("FMulStockOrg", Context.CurrentOrganizationInfo.ID);
                }
            }
        }

        /// <summary>
        /// 取当前操作的权限组织数据
        /// </summary>
        private List<Int64> GetPermissionOrg(string formId)
        {
            // Describes the parent report form to the permission service using its form ID, its
            // permission-control flag and its subsystem. It requires ParentFormView to be
            // non-null, which the caller checks.
            BusinessObject bo = new BusinessObject
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };

            // Returns the organizations on which the current user holds the permission item named
            // by the fixed identifier.
            return PermissionServiceHelper.GetPermissionOrg(this.Context, bo, "6e44119a58cb4a8e86f6c385e14a17ad");
        }

        /// <summary>
        /// 取当前可用操作的组织列表
        /// </summary>
        protected List<EnumItem> GetOrganization(Context ctx, bool IsStockOrg)
        {
            // Reads organization ID, number and name from ORG_Organizations, limited to the
            // permitted organizations in lstStockOrg.
            List<EnumItem> list = new List<EnumItem>();

            List<SelectorItemInfo> selectorItemInfos = new List<SelectorItemInfo>();
            selectorItemInfos.Add(new SelectorItemInfo("FORGID"));
            selectorItemInfos.Add(new SelectorItemInfo("FNUMBER"));
            selectorItemInfos.Add(new SelectorItemInfo("FNAME"));
            string filter = GetInFilter("FORGID", lstStockOrg);
            if (IsStockOrg)
            {
                // When stock organizations are requested, the condition adds a substring match of
                // the stock function ID against the organization's function list.
                filter += string.Format(" AND FORGFUNCTIONS LIKE '%{0}%' ", StockFunctionId.ToString());
            }
            QueryBuilderParemeter qBuildParam = new QueryBuilderParemeter
            {
                FormId = "ORG_Organizations",
                SelectItems = selectorItemInfos,
                FilterClauseWihtKey = filter
            };
            DynamicObjectCollection dynamicObjects = QueryServiceHelper.GetDynamicObjectCollection(this.Context, qBuildParam);

            // Each organization becomes a combo item whose EnumId and Value are its ID and whose
            // caption is its name in the user's locale.
            foreach (DynamicObject orgFromDB in dynamicObjects)
            {
                EnumItem checkItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                checkItem.EnumId = orgFromDB["FORGID"].ToString();
                checkItem.Value = orgFromDB["FORGID"].ToString();
                checkItem.Caption = new LocaleValue(orgFromDB["FName"].ToString(), this.Context.UserLocale.LCID);
                filterOrgId.Add(Convert.ToInt64(checkItem.EnumId));
                list.Add(checkItem);
            }
            return list;
        }

        /// <summary>
        /// Builds an IN condition from the list. For example, ("FORGID", [100001, 100002]) gives
        /// "FORGID in (100001,100002)", while a null or empty list gives "FORGID = -1 ".
        /// </summary>
        private string GetInFilter(string key, List<long> valList)
        {
            if (valList == null || ListUtils.IsEmpty(valList))
            {
                return string.Format("{0} = -1 ", key);
            }
            return string.Format("{0} in ({1})", key, string.Join(",", valList));
        }
    }


    #endregion
}
