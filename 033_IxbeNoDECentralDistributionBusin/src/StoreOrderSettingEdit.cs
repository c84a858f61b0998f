/*
 * Edits store order account setting bills, showing or hiding the applying-department field and
 * limiting its lookup to departments of the applying organisation on the same row. After data
 * binding, SetDeptVisible shows FApplyDepId only when DepInitServiceHelper.IsDepInit returns true.
 * When the department lookup opens, the row's applying organisation id goes to GetDepInitData. The
 * list is then limited to the first returned entry's FDeptIds, or to nothing when no entry comes
 * back. SetChargeType builds the FAccountType combo items from enum rows read directly from the
 * metadata tables.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("门店订货账户设置表单插件")]
    public class StoreOrderSettingEdit : AbstractBillPlugIn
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

        #region F7过滤-申请部门
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FAPPLYDEPID":
                    List<Int64> CreateOrgids = new List<long>();
                    //申请组织
                    if (View.Model.GetValue("FApplyOrgId", e.Row) is DynamicObject)
                    {
                        CreateOrgids.Add(Convert.ToInt64(((View.Model.GetValue("FApplyOrgId", e.Row) as DynamicObject)["Id"])));
                    }
                    else
                    {
                        CreateOrgids.Add(0);
                    }

                    List<DepInitEditEntity> deinititems = DepInitServiceHelper.GetDepInitData(this.Context, CreateOrgids);
                    if (deinititems == null || deinititems.Count == 0)
                    {
                        // This replaces any existing filter with a condition that is always false,
                        // so the lookup lists no department.
                        e.ListFilterParameter.Filter = $@" 1<>1 ";
                    }
                    else
                    {
                        if (e.ListFilterParameter.Filter != null && e.ListFilterParameter.Filter != "")
                        {
                            // Only the first entry's departments are used. For example, FDeptIds
                            // {7,9} adds "FDEPTID in (7,9)" after AND.
                            e.ListFilterParameter.Filter += $@" AND FDEPTID in ({String.Join(",", deinititems[0].FDeptIds)}) ";
                        }
                        else
                        {
                            e.ListFilterParameter.Filter += $@" FDEPTID in ({String.Join(",", deinititems[0].FDeptIds)}) ";
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 收费类型
        /// </summary>
        private void SetChargeType()
        {
            // Reads two fixed items of one form enum, skipping invalid ones, in FSEQ order, joined
            // to their captions in the localisation table.
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine("select a.FENUMID,a.FVALUE,b.FCAPTION from T_META_FORMENUMITEM a ");
            sqlBuilder.AppendLine(" inner join T_META_FORMENUMITEM_L b on a.FENUMID=b.FENUMID ");
            sqlBuilder.AppendLine(" where a.FINVALID='0' AND a.FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' and a.FENUMID in ('20c345e3-fb84-4fee-9084-a0472e3632c5','1a69c6c9-1338-45fe-b2ad-dcda55a7df98')");
            sqlBuilder.AppendLine(" order by a.FSEQ asc");
            DynamicObjectCollection dyEnum = DBUtils.ExecuteDynamicObject(Context, sqlBuilder.ToString());

            List<EnumItem> enumItems = new List<EnumItem>();
            foreach (DynamicObject dyo in dyEnum)
            {
                EnumItem enItem = new EnumItem();
                enItem.EnumId = dyo["FENUMID"].ToString();
                enItem.Value = dyo["FVALUE"].ToString();
                // Each caption is wrapped in a LocaleValue built from the caption text alone.
                enItem.Caption = new LocaleValue(dyo["FCAPTION"].ToString());
                enumItems.Add(enItem);
            }
            // Row index -1 gives the field editor for all rows, so the combo items replace the
            // options for the whole field.
            View.GetFieldEditor<ComboFieldEditor>("FAccountType", -1).SetComboItems(enumItems);
        }

        /// <summary>
        /// 部门字段显示/隐藏
        /// </summary>
        public void SetDeptVisible()
        {
            // FApplyDepId is visible only when IsDepInit returns true and hidden otherwise.
            bool isinit = DepInitServiceHelper.IsDepInit(this.Context);
            if (isinit)
            {
                this.View.GetControl("FApplyDepId").Visible = true;
            }
            else
            {
                this.View.GetControl("FApplyDepId").Visible = false;
            }
        }
    }
}
