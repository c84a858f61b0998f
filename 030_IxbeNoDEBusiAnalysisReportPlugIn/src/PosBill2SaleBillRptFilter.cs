/*
 * Handles the query form of a POS-bill food sales report and keeps its organization choice in
 * step. A tree node click re-runs the base multi-org initialisation. Changing the multi-select
 * FOrgIdMul stores the selection in selOrgId and copies the chosen ids into FOrgId as a comma
 * list. Opening the FOrgIdMul lookup narrows it to the ids in lstOrg.
 */
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("POS账单-食品销售清单报表—查询窗体插件")]
    public class PosBill2SaleBillRptFilter : DiningFilterCommon
    {

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // 初始化__多选字段
            this.InitMultOrgId(true);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // Upper-casing the key lets the switch match the field key regardless of how its case
            // is written.
            var key = e.Field.Key.ToUpperInvariant();
            switch (key) { 
                case "FORGIDMUL":
                    // A multi-select field delivers a string array, which is joined into a comma
                    // list such as "1,2"; any other value is stored via ToString. A null NewValue
                    // (the field cleared) gives an empty selection.
                    this.selOrgId = e.NewValue == null ? string.Empty : ((Object)e.NewValue).GetType().Name=="String[]"? string.Join(",",(string[])e.NewValue)        // 如果是 字符串数组（多选值是这样的）
                                                                                    : ((Object)e.NewValue).ToString();            // 如果不是，则 直接ToString()
                    var objs = this.View.Model.GetValue("FOrgIdMul") as DynamicObjectCollection ;
                    // Rebuilds FOrgId from every selected row's FOrgIdMul_Id; rows with ids 100
                    // and 101 give "100,101".
                    this.View.Model.SetValue("FOrgId", string.Join(",",objs.Select(x=> x["FOrgIdMul_Id"] )));

                    break;
            }
            // The base handler runs after selOrgId and FOrgId are already updated.
            base.DataChanged(e);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToUpperInvariant()) {
                case "FORGIDMUL":
                    // AND is added only when a filter already exists, so the org restriction is
                    // combined with it instead of replacing it; lstOrg {1,2} appends " FORGID IN
                    // (1,2)".
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",",this.lstOrg));
                    break;
            }

        }
    }
}
