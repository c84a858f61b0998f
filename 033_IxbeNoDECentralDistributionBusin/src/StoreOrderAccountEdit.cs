/*
 * Edits store order account bills, showing or hiding the opening-department field and limiting its
 * lookup to departments tied to the bill's creating organisation. After data binding,
 * SetDeptVisible shows FOpeningDepartment only when DepInitServiceHelper.IsDepInit returns true.
 * When that department lookup opens, the creating organisation id goes to GetDepInitData. The list
 * is then limited to the first returned entry's FDeptIds, or to nothing when no entry comes back.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("门店订货账户表单插件")]
    public class StoreOrderAccountEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 数据绑定后事件
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Visibility is recalculated on every data bind.
            SetDeptVisible();
        }

        #region F7过滤-帐套部门
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // The field key is upper-cased, so the case label must be upper case.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FOPENINGDEPARTMENT":
                    List<Int64> CreateOrgids = new List<long>();
                    //创建组织
                    CreateOrgids.Add(Convert.ToInt64((View.Model.DataObject["CreateOrgId_Id"])));

                    List<DepInitEditEntity> deinititems = DepInitServiceHelper.GetDepInitData(this.Context, CreateOrgids);
                    if (deinititems != null && deinititems.Count > 0)
                    {
                        // An existing filter is extended with AND; an empty one gets the clause
                        // alone.
                        if (e.ListFilterParameter.Filter != null && e.ListFilterParameter.Filter != "")
                        {
                            // Only the first returned entry is used. For example, FDeptIds
                            // {101,102} adds "FDEPTID in (101,102)".
                            e.ListFilterParameter.Filter += $@" AND FDEPTID in ({String.Join(",", deinititems[0].FDeptIds)}) ";
                        }
                        else
                        {
                            e.ListFilterParameter.Filter += $@" FDEPTID in ({String.Join(",", deinititems[0].FDeptIds)}) ";
                        }
                    }
                    else
                    {
                        // This replaces any existing filter with a condition that is always false,
                        // so the lookup lists no department.
                        e.ListFilterParameter.Filter = $@" 1<>1 ";
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 部门字段显示/隐藏
        /// </summary>
        public void SetDeptVisible()
        {
            bool isinit = DepInitServiceHelper.IsDepInit(this.Context);
            if (isinit)
            {
                this.View.GetControl("FOpeningDepartment").Visible = true;
            }
            else
            {
                this.View.GetControl("FOpeningDepartment").Visible = false;
            }
        }
    }
}
