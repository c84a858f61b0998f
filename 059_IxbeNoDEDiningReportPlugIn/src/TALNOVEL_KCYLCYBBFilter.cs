/*
 * Drives the filter dialog of an inventory usage difference report around a stock organisation
 * combo. Each tree node click rebuilds the combo from the organisations the parent report permits,
 * narrowed to those with function id 103, and defaults it to the current organisation when it is
 * empty. Department, material and stock lookups are then limited to records whose use organisation
 * is among the selected ids. The bill-type lookup is limited to bill types of the form ids chosen
 * in FSjylBillRange. lstStockOrg carries the permitted ids from InitStockOrgId into
 * GetOrganization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using System.Linq;
using Kingdee.BOS.Core.Bill.PlugIn;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    ///  库存用量差异报告
    /// </summary>
    [Description("库存用量差异报告过滤框插件")]
    public class TALNOVEL_KCYLCYBBFilter : AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// Holds the permitted organisation ids for the parent report and stays empty until
        /// InitStockOrgId runs with a parent view. While it is empty, GetInFilter makes the combo
        /// query match FORGID = -1.
        /// </summary>
        private List<long> lstStockOrg = new List<long>();
        //当权限控制时过滤的组织列表
        List<long> filterOrgId = new List<long>();

        /// <summary>
        /// The stock organisation combo is editable only in a multi-organisation context.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            //库存组织
            this.View.StyleManager.SetEnabled("FkcStockOrgId", null, this.Context.IsMultiOrg);
        }

        /// <summary>
        /// For the department, material and stock lookups, a custom filter is built from the
        /// selected stock organisations. With none selected, the lookup keeps its default filter.
        /// If the existing filter is empty, the custom one is used alone; otherwise the switch
        /// breaks and the custom filter is appended with AND at the end. Example: FkcStockOrgId
        /// '100001,100002' with an existing filter F gives 'F AND  FUseOrgId  in (100001,100002)'.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            var customFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                // 业务会计部门
                case "FDEPTFROM":
                case "FDEPTTO":
                // 物料
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                // 仓库
                case "FBEGINSTOCKID":
                case "FENDSTOCKID":
                    // 因为过滤框由“所有模式”改为“主业务组织”，导致无法通过弹出界面可以输入任何主业务组织下的部门、其它类型（物料、仓库）数据；
                    // 所以取消界面上的“查看所有组织的数据”选项（勾选完后然后会影响本界面上的所有字典数据）
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false; //解决：取消组织隔离???
                    // @534308: 的需求【库存用量差异报表】（过滤框）的物料、仓库、部门，这几个字段需要对应库存组织进行过滤
                    if (!this.GetFieldFilter(e.FieldKey, out customFilter)) return;
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter = customFilter;
                        return; // 直接返回
                    }
                    break;
                
                case "FSJYLBILLTYPE":
                    //根据选择的报表类型，过滤出对应的单据类型
                    var sjylRangeFormId = Convert.ToString(this.Model.GetValue("FSjylBillRange"));
                    if (string.IsNullOrEmpty(sjylRangeFormId))
                    {
                        View.ShowMessage("请先选择‘实际用量单据范围’！");
                        e.Cancel = true;

                        return;
                    }
                    else
                    {
                        #region 拼单据类型
                        // FSjylBillRange holds comma-separated form ids, for example A,B. Quotes
                        // are doubled first, then each comma becomes ',' and the whole is wrapped,
                        // giving 'A','B' for the IN list.
                        sjylRangeFormId = sjylRangeFormId.Replace("'", "''");
                        sjylRangeFormId = sjylRangeFormId.Replace(",", "','");    //把逗号替换车‘，’
                        sjylRangeFormId = string.Format("'{0}'", sjylRangeFormId);  //在字符两端强制加上单引号
                        var strSql = string.Format(@"SELECT DISTINCT A.FBILLTYPEID FROM T_BAS_BILLTYPE A
                    LEFT JOIN dbo.T_BAS_BILLTYPE_L B ON A.FBILLTYPEID=B.FBILLTYPEID
                    WHERE A.FBILLFORMID in ({0}) 
                    AND  A.FDOCUMENTSTATUS='C'
                    AND A.FFORBIDSTATUS='A'
                    AND B.FLOCALEID=2052", sjylRangeFormId);
                        // Each returned id gets a trailing comma, so ids X and Y end up as 'X','Y'
                        // after the trim and quoting below.
                        var collection = DBUtils.ExecuteDynamicObject(base.Context, strSql); //查找单据类型
                        var strBillTypeSet = string.Empty;
                        foreach (var item in collection)
                        {
                            strBillTypeSet = strBillTypeSet + item["FBILLTYPEID"].ToString() + ",";
                        }
                        // If no bill types match, the lookup is cancelled rather than opened
                        // unfiltered.
                        if (string.IsNullOrEmpty(strBillTypeSet))
                        {
                            View.ShowMessage("单据类型出错，请联系管理员！");
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            strBillTypeSet = strBillTypeSet.TrimEnd(new char[] { ',' });   //去掉右边的逗号
                            strBillTypeSet = strBillTypeSet.Replace(",", "','");    //把逗号替换车‘，’
                        }
                        strBillTypeSet = string.Format("'{0}'", strBillTypeSet);  //在字符两端强制加上单引号
                        #endregion

                        // The bill-type condition is added to any existing filter with AND. The
                        // return keeps the shared append at the end of the method from running.
                        if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter = string.Format("FBILLTYPEID in ({0})", strBillTypeSet);
                        }
                        else
                        {
                            e.ListFilterParameter.Filter = ((IRegularFilterParameter)e.ListFilterParameter).Filter + " AND " + string.Format("FBILLTYPEID in ({0})", strBillTypeSet);
                        }

                        return;
                    }

                // All other lookups keep whatever filter they already had.
                default:
                    return;
            }

            // Reached only from the break above, when a custom filter was produced and the
            // existing filter was not empty.
            e.ListFilterParameter.Filter += " AND " + customFilter;
        }
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            // Runs on every tree node click, so the permission list and combo items are rebuilt
            // each time a node is clicked.
            InitStockOrgId();
        }

        /// <summary>
        /// 获取指定字段的自定义过滤条件
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="filter"></param>
        /// <returns>如果需要自定义过滤条件则返回true，否则返回false（执行默认过滤逻辑）</returns>
        private bool GetFieldFilter(string fieldKey, out string filter)
        {
            filter = "";
            // The combo value is read as text and split on commas. Blank parts and parts that are
            // not numbers are dropped, so '100, x ,200' yields 100 and 200.
            var stockOrgId = Convert.ToString(this.View.Model.GetValue("FkcStockOrgId"));
            var stockOrgIds = new List<long>();
            foreach (var part in (stockOrgId ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long orgId;
                if (long.TryParse(part.Trim(), out orgId))
                {
                    stockOrgIds.Add(orgId);
                }
            }

            if (string.IsNullOrWhiteSpace(fieldKey)) return false;
            switch (fieldKey.ToUpperInvariant())
            {
                case "FDEPTFROM":
                case "FDEPTTO":
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                case "FBEGINSTOCKID":
                case "FENDSTOCKID":
                    // With no parsed ids the filter stays empty and the method returns false,
                    // leaving the lookup's default behaviour.
                    if (stockOrgIds.Count > 0)
                    {
                        filter = " FUseOrgId  in (" + string.Join(",", stockOrgIds) + ")";
                    }
                    break;
                default:
                    break;
            }

            return !string.IsNullOrWhiteSpace(filter);
        }

        #region 获取库存组织内容
        /// <summary>
        /// 根据生成方案默认库存组织和组织上设置的库存组织，设置库存组织值
        /// </summary>
        private void InitStockOrgId()
        {
            //都根据展示报表的权限进行控制库存组织过滤
            if (this.View.ParentFormView != null)
            {
                // Without a parent view the previous list is kept; on first use it is empty, so
                // the combo then lists no organisations.
                this.lstStockOrg = this.GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }

            // ②取得当前登录组织、及其主体下有库存组织权限的组织
            var stockOrgList = this.GetOrganization(this.View.Context, true);
            // The combo is given the permitted organisations that carry function id 103.
            var cmbComboEditor = this.View.GetFieldEditor<ComboFieldEditor>("FkcStockOrgId", 0);
            cmbComboEditor.SetComboItems(stockOrgList);

            // ③筛选方案初始库存组织控制
            object stockOrgObj = this.Model.GetValue("FkcStockOrgId");
            // A default is set only when the field is empty and the current organisation has
            // function id 103, so it matches the function filter used for the combo items.
            if (ObjectUtils.IsNullOrEmpty(stockOrgObj)
                && this.Context.CurrentOrganizationInfo.FunctionIds.Contains(103L))
            {
                this.View.Model.SetValue("FkcStockOrgId", this.Context.CurrentOrganizationInfo.ID);
            }
        }

        /// <summary>
        /// 取得权限控制组织
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        private List<long> GetPermissionOrg(string formId)
        {
            // Reads form settings from the parent view, so this must only be called when
            // ParentFormView is set, as InitStockOrgId checks.
            var permissionObject = new BusinessObject()
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            //“查看”权限 查使用组织
            return PermissionServiceHelper.GetPermissionOrg(this.Context, permissionObject, "6e44119a58cb4a8e86f6c385e14a17ad");
        }

        #region 获取支持过滤上下文中组织类型的组织枚举值
        /// <summary>
        /// 取得组织信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="IsStockOrg">是否是库存组织属性</param>
        /// <returns></returns>
        protected List<EnumItem> GetOrganization(Context ctx, bool IsStockOrg)
        {
            // Selects id, number and name from ORG_Organizations, limited to the permitted ids
            // and, for stock organisations, to a LIKE match of 103 in FORGFUNCTIONS. Each row
            // becomes an item whose EnumId and Value are both the organisation id and whose
            // caption is the name in the user's locale. Each id is also appended to filterOrgId.
            var organizationInfos = new List<EnumItem>();

            var selectorItemInfoCollection = new List<SelectorItemInfo>();
            selectorItemInfoCollection.Add(new SelectorItemInfo("FORGID"));
            selectorItemInfoCollection.Add(new SelectorItemInfo("FNUMBER"));
            selectorItemInfoCollection.Add(new SelectorItemInfo("FNAME"));  // 组织的FName是多语言字段与IPersistant上定义的Name相冲突建议换个名称

            /////只取得有权限的组织
            string sFilterClauseWihtKey = this.GetInFilter("FORGID", this.lstStockOrg);

            if (IsStockOrg)
            {
                sFilterClauseWihtKey += string.Format(" AND FORGFUNCTIONS LIKE '%{0}%' ", 103L.ToString());
            }
            var queryParam = new QueryBuilderParemeter()
            {
                FormId = "ORG_Organizations",
                SelectItems = selectorItemInfoCollection,
                FilterClauseWihtKey = sFilterClauseWihtKey,
            };
            DynamicObjectCollection queryOrgInfoResult = QueryServiceHelper.GetDynamicObjectCollection(this.Context, queryParam);

            foreach (DynamicObject item in queryOrgInfoResult)
            {
                EnumItem org = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                org.EnumId = item["FORGID"].ToString();
                org.Value = item["FORGID"].ToString();
                org.Caption = new LocaleValue(item["FName"].ToString(), this.Context.UserLocale.LCID);
                this.filterOrgId.Add(Convert.ToInt64(org.EnumId));
                organizationInfos.Add(org);
            }

            return organizationInfos;
        }

        /// <summary>
        /// 根据key值和可用的值列表形成in的过滤条件字符串；如果val值为null或长度为0则返回 key = -1 的条件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="valList"></param>
        /// <returns></returns>
        private string GetInFilter(string key, List<long> valList)
        {
            // For example, FORGID with [1, 2] gives 'FORGID in (1,2)'.
            if (valList == null || ListUtils.IsEmpty(valList))
            {
                return string.Format("{0} = -1 ", key);
            }
            else
            {
                return string.Format("{0} in ({1})", key, string.Join(",", valList));
            }
        }
        #endregion
        #endregion




    }
}
