/*
 * Keeps three linked filter fields consistent: one accounting system, a multi-select of accounting
 * organizations and a multi-select of accounting policies. A tree-node click fills defaults only
 * while no system is chosen. Those defaults are the default system, the current organization (its
 * main organization in multi-org mode), and the default policy if it is end-initialized under
 * "HS". F7 lookups and by-number entry take their list filters from the same Get...FiterString
 * methods, so one override changes both paths. A system change clears the organizations; an
 * organization change resets the policies and rewrites the joined name field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.Business.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.FIN.ServiceHelper;
using IxbeNo.FIN.HS.Business.PlugIn;
namespace IxbeNo.DE.FIN.HS.Report.PlugIn
{
    /// <summary>
    /// 食品成本报告过滤界面基类（多选核算组织）
    /// </summary>
    public class AbstractFoodCostFilter : AbstractCommonFilterPlugIn
    {
        #region 成员变量
        /// <summary>
        /// 会计体系
        /// </summary>
        protected const string FACCTGSYSTEMID = "FACCTGSYSTEMID";
        /// <summary>
        /// 核算组织
        /// </summary>
        protected const string FACCTGORGID = "FACCTGORGID";

        /// <summary>
        /// 会计政策
        /// </summary>
        protected const string FACCTPOLICYID = "FACCTPOLICYID";

        /// <summary>
        /// 年
        /// </summary>
        protected const string FYEAR = "FYEAR";

        /// <summary>
        /// 期间
        /// </summary>
        protected const string FPERIOD = "FPERIOD";

        protected virtual long AcctSysID
        {
            get
            {
                return this.View.Model.GetBaseDataID(AbstractFoodCostFilter.FACCTGSYSTEMID, 0);
            }
        }
        /// <summary>
        /// Returns only the first selected organization, in the order of the field's collection, or
        /// 0 when none is selected. With organizations 101 and 102 chosen, derived classes look up
        /// years and periods for 101 alone.
        /// </summary>
        protected virtual long AcctOrgID
        {
            get
            {
                var lst = GetAcctOrgList();
                if (lst == null || lst.Count == 0) return 0;
                return lst.FirstOrDefault();
            }
        }

        /// <summary>
        /// Same rule as AcctOrgID: returns the first selected policy, or 0 when the selection is
        /// empty.
        /// </summary>
        protected virtual long AcctPolicyID
        {
            get
            {
                var lst = GetAcctPolicyList();
                if (lst == null || lst.Count == 0) return 0;
                return lst.FirstOrDefault();
            }
        }

        #endregion
        #region 事件
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Defaults are applied after the base handling. SetDefaultAcctData returns at once when a
        /// system is already chosen, so later clicks keep the user's choices.
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            SetDefaultAcctData();
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Keys are upper-cased before they are matched against the upper-case constants, so a
            // field key in any casing reaches its handler; other fields get no extra filter.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case FACCTGSYSTEMID:
                    this.AcctgSysF7Select(e);
                    break;
                case FACCTGORGID:
                    this.AcctgOrgF7Select(e);
                    break;
                case FACCTPOLICYID:
                    this.AcctgPolicyF7Select(e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 在通过编码设置值时，注入过滤条件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            // A number typed into one of these fields gets the same filter as the F7 list, so
            // typed numbers are held to the same conditions as picked ones.
            base.BeforeSetItemValueByNumber(e);
            string filterStr = string.Empty;
            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case FACCTGSYSTEMID:
                    filterStr = GetSysFiterString();
                    break;
                case FACCTGORGID:
                    filterStr = GetOrgFiterString();
                    break;
                case FACCTPOLICYID:
                    filterStr = GetPolicyFiterString();
                    break;
                default:
                    break;
            }
            // An empty filter leaves e.Filter as the base set it. For example, entering an
            // organization number with no system chosen shows the prompt from GetOrgFiterString
            // and adds no organization filter.
            if (!string.IsNullOrEmpty(filterStr))
            {
                e.Filter = filterStr;
            }
        }

        /// <summary>
        /// 数据修改事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case FACCTGSYSTEMID:
                    // 会计体系修改，清空核算组织
                    this.Model.SetValue(AbstractFoodCostFilter.FACCTGORGID, null);
                    break;
                case FACCTGORGID:
                    // Policies are replaced by the default policies of all selected organizations,
                    // with duplicates removed. For example, organizations 101 and 102 that both
                    // default to policy 7 give [7], and an emptied organization list gives an
                    // empty array.
                    this.Model.SetValue(FACCTPOLICYID, GetDefaultAcctPolicyIdList().ToArray());

                    // Rewrites the text field FACCTGORGNAME with the selected organization names
                    // joined by ';'.
                    SetMultiSelectName("FACCTGORGNAME", "ACCTGORGID");
                    break;
                case FACCTPOLICYID:
                    SetMultiSelectName("FACCTPOLICYNAME", "ACCTPOLICYID");
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 会计体系F7过滤条件
        /// </summary>
        /// <param name="e"></param>
        private void AcctgSysF7Select(BeforeF7SelectEventArgs e)
        {
            e.ListFilterParameter.Filter = GetSysFiterString();
        }

        protected virtual string GetSysFiterString()
        {
            // Lists only records whose document status is 'C' and whose forbid status is 'A'.
            // string.Format with no arguments returns the text unchanged.
            return string.Format("FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ");
        }
        /// <summary>
        /// 核算组织F7过滤条件
        /// </summary>
        /// <param name="e"></param>
        private void AcctgOrgF7Select(BeforeF7SelectEventArgs e)
        {
            string filter = GetOrgFiterString();
            // With no system chosen, the filter is empty (after a prompt), so the lookup is
            // cancelled instead of opening unfiltered.
            if (string.IsNullOrWhiteSpace(filter))
            {
                // 取消
                e.Cancel = true;
            }
            e.ListFilterParameter.Filter = filter;
        }

        protected virtual string GetOrgFiterString()
        {
            long sysId = this.GetAcctgSysId();
            if (sysId == 0)
            {
                // 抛出提示，先选择会计体系
                this.View.ShowMessage(ResManager.LoadKDString("请先选择核算体系！", "003043000000544", SubSystemType.FIN));
                return string.Empty;
            }
            // The organization filter is built from the chosen system, which is why a system
            // change clears the organizations in DataChanged.
            return BaseFunction.GetAcctOrgFilter(base.Context, this.View.ParentFormView, sysId, true, null);
        }
        /// <summary>
        /// 会计政策F7过滤条件
        /// </summary>
        /// <param name="e"></param>
        private void AcctgPolicyF7Select(BeforeF7SelectEventArgs e)
        {
            string filter = GetPolicyFiterString();
            if (string.IsNullOrWhiteSpace(filter))
            {
                e.Cancel = true;
            }
            long sysId = this.GetAcctgSysId();
            List<long> acctOrgList = this.GetAcctOrgList();
            string inAcctOrgIds = string.Join<long>(",", acctOrgList);
            if (sysId > 0)
            {
                // When a system is chosen, this result replaces the cancel decision made from the
                // empty-filter check. Whether the list opens then depends on CheckHaveAcctPolicy
                // for the system and the comma-joined organizations: [101, 102] becomes "101,102",
                // and an empty list becomes "".
                e.Cancel = !BaseFunction.CheckHaveAcctPolicy(base.Context, sysId, inAcctOrgIds, this.View, true);
            }
            e.ListFilterParameter.Filter = filter;
        }

        protected virtual string GetPolicyFiterString()
        {
            long sysId = this.GetAcctgSysId();
            // With no system, this returns an empty filter without a prompt; only a missing
            // organization triggers a message below.
            if (sysId == 0)
            {
                return "";
            }
            List<long> acctOrgList = this.GetAcctOrgList();
            if (acctOrgList.Count == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请选择核算组织！", "003192000009333", SubSystemType.FIN));
                return "";
            }
            string inAcctOrgIds = string.Join<long>(",", acctOrgList);
            return BaseFunction.GetAcctPolicyFilterByAcctRange(base.Context, sysId, inAcctOrgIds, true);
        }

        protected long GetAcctgSysId()
        {
            // The field holds the referenced system object, so a null value means nothing is
            // chosen and yields 0.
            DynamicObject acctgSystem = this.View.Model.GetValue(AbstractFoodCostFilter.FACCTGSYSTEMID) as DynamicObject;
            if (acctgSystem == null)
            {
                return 0L;
            }
            return Convert.ToInt64(acctgSystem["Id"]);
        }

        protected List<long> GetAcctOrgList()
        {
            return this.GetRefEntityIdList(AbstractFoodCostFilter.FACCTGORGID, "ACCTGORGID");
        }

        protected List<long> GetAcctPolicyList()
        {
            return this.GetRefEntityIdList(AbstractFoodCostFilter.FACCTPOLICYID, "ACCTPOLICYID");
        }

        /// <summary>
        /// Reads the row collection of a multi-select field from the data object and takes the Id
        /// of the object referenced under entityKey in each row, keeping row order. Null rows are
        /// skipped, and an empty selection gives an empty list, never null.
        /// </summary>
        protected List<long> GetRefEntityIdList(string fieldKey, string entityKey)
        {
            DynamicProperty property = this.View.BusinessInfo.GetField(fieldKey).DynamicProperty;
            DynamicObjectCollection value = property.GetValue<DynamicObjectCollection>(this.View.Model.DataObject);
            List<long> list = new List<long>();
            foreach (DynamicObject current in value)
            {
                if (current != null)
                {
                    list.Add(Convert.ToInt64(((DynamicObject)current[entityKey])["Id"]));
                }
            }
            return list;
        }

        private void SetAcctYearPeriod(DynamicObject obj, object row)
        {
            long sysId = GetAcctgSysId();
            if (sysId == 0)
            {
                //设置默认数据
                SetDefaultAcctData();
            }
        }

        /// <summary>
        /// 默认设置
        /// </summary>
        private void SetDefaultAcctData()
        {
            // Runs only when no system is set, so choices the user has already made are never
            // overwritten.
            long sysId = GetAcctgSysId();
            if (sysId == 0)
            {
                //设置默认会计体系
                sysId = CommonServiceHelper.GetDefaultAccountSystemID(this.Context);
                this.Model.SetValue(FACCTGSYSTEMID, sysId);

                long orgId = 0;
                // A single-organization context uses the current organization. In multi-org mode,
                // the current organization is mapped to its main organization.
                if (!this.Context.IsMultiOrg)
                {
                    orgId = this.Context.CurrentOrganizationInfo.ID;
                }
                else
                {
                    orgId = CommonServiceHelper.GetMainOrgIDBySubOrgID(this.View.Context, this.Context.CurrentOrganizationInfo.ID);
                }
                // Without an organization, the system stays set but the organization and policy
                // fields are left empty.
                if (orgId == 0)
                {
                    return;
                }
                this.Model.SetValue(FACCTGORGID, new string[] { orgId.ToString() });//界面赋值

                long accPolicyID = CommonServiceHelper.GetDefaultAccountPolicyID(this.Context, orgId, sysId);

                //判断会计政策是否已初始化
                List<long> acctPolicyIdLst = GetInitedAcctPolicyIdList(sysId, orgId.ToString());
                if (acctPolicyIdLst == null || acctPolicyIdLst.Count == 0)
                {
                    return;
                }
                if (!acctPolicyIdLst.Contains(accPolicyID))
                {
                    return;
                }
                this.Model.SetValue(FACCTPOLICYID, new string[] { accPolicyID.ToString() });//界面赋值
            }
        }

        /// <summary>
        /// 获取会计政策
        /// </summary>
        /// <returns></returns>
        private List<long> GetInitedAcctPolicyIdList(long acctSystemId, string acctOrgIds)
        {
            DynamicObjectCollection doc = CommonServiceHelper.GetEndInitedPolicy(this.View.Context, acctSystemId, acctOrgIds, "HS");

            // Each returned row contributes its FAcctPolicyID value, converted to long.
            List<long> acctPolicyIdLst = doc.Select(o => Convert.ToInt64(o["FAcctPolicyID"])).ToList();

            return acctPolicyIdLst;
        }

        /// <summary>
        /// 绑定下拉框 
        /// </summary>
        /// <param name="list"></param>
        /// <param name="controlKey"></param>
        protected void BindComboxByKey(List<string> list, string controlKey)
        {
            CommonBusinessUtils.BindComboxByKey(this.Context, this.View, list, controlKey);
        }

        /// <summary>
        /// Does nothing here; derived filters override it to bind and select the year and period
        /// lists.
        /// </summary>
        protected virtual void SetYearNPeriod(string yearKey, string periodKey)
        { 
        }

        /// <summary>
        /// Collects the default policy of each selected organization under the chosen system. The
        /// first occurrence of each id is kept, in organization order, and no organizations give an
        /// empty list.
        /// </summary>
        private List<long> GetDefaultAcctPolicyIdList()
        {
            List<long> defaultAcctPolicyIds = new List<long>();
            long acctSysId = GetAcctgSysId();
            List<long> acctOrgIds = this.GetAcctOrgList();
            if (acctOrgIds.Count > 0)
            {
                foreach (long orgId in acctOrgIds)
                {
                    long policyId = CommonServiceHelper.GetDefaultAccountPolicyID(Context, orgId, acctSysId);
                    if (!defaultAcctPolicyIds.Contains(policyId))
                    {
                        defaultAcctPolicyIds.Add(policyId);
                    }
                }
            }            
            return defaultAcctPolicyIds;
        }

        /// <summary>
        /// 多选时将多个会计政策Id、核算组织Id转换对应名称设置到对应字段上
        /// </summary>
        /// <param name="key"></param>
        /// <param name="entityKey"></param>
        private void SetMultiSelectName(string key, string entityKey)
        {
            // entityKey names both the collection in the data object and the base data whose names
            // are joined with ';'. The joined text is then written as one string to the field key.
            string policyNameList = CommonBusinessUtils.GetMutiSelectBaseDataName(Context, this.Model.DataObject[entityKey] as DynamicObjectCollection, entityKey, ";");
            this.View.Model.SetValue(key, policyNameList);
        }
    }
}
