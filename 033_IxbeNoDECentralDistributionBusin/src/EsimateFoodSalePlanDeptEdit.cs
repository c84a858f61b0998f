/*
 * Limits the food lookup on each row of the estimated food sales plan bill to active, approved
 * foods of the department chosen on that row.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("预估食品销量方案单据插件--部门关联食品")]
    public class EsimateFoodSalePlanDeptEdit : AbstractBillPlugIn
    {

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            DynamicObject DeptNum;
            long DeptID;
            switch (e.FieldKey.ToUpper())
            {
                // The row's FEntityDepartment must be filled before the FFOODID lookup opens; if
                // it is empty, an error is shown and the lookup is cancelled.
                case "FFOODID":
                    DeptNum = this.View.Model.GetValue("FEntityDepartment", e.Row) as DynamicObject;
                    if (DeptNum == null)
                    {
                        View.ShowErrMessage("请先输入部门的内容（食品编码）！", "", MessageBoxType.Error);
                        e.Cancel = true;
                        return;
                    }
                    DeptID = Convert.ToInt64(DeptNum["id"]);
                    // Keeps foods whose kind, joined through KindNo to POS_FOODKIND, has DEPTID
                    // equal to the department's id, so department 42 lists only foods in its own
                    // kinds.
                    e.ListFilterParameter.Filter = $"FOODID in (SELECT DISTINCT PFD.foodid FROM POS_FOODDEF PFD "
                        + " INNER JOIN POS_FOODKIND PFK ON PFK.fid = PFD.KindNo "
                        + " WHERE PFD.FFORBIDSTATUS = 'A' AND PFD.FDOCUMENTSTATUS = 'C' AND "
                        + $" PFK.DEPTID = {DeptID})";
                    break;
            }
        }
    }
}
