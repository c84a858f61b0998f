/*
 * Validates food-kind records before they are saved. For a record opened for edit, the department
 * check lists each organization the record is allocated to whose allocation policy locks FDept but
 * which holds no audited, enabled department with the record's department id. The FEntity rows are
 * then grouped by printer id. A printer used on several rows goes through IsNullMutex with
 * FFloorInfo and a message naming that printer, and each printer is checked against Pos_PServer in
 * the same way as the department. A failing check shows its message and cancels the save, and once
 * the save is cancelled the remaining printer allocation checks are skipped.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 食品类型插件
    /// </summary>
    [Description("食品类别维护表单插件")]
    public class POSFoodKindEdit : Kingdee.BOS.Core.Bill.PlugIn.AbstractBillPlugIn
    {
        /// <summary>
        /// 保存之前校验
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // strMsg gathers messages from CheckDepartment and CheckPrinter through ref.
            var strMsg = string.Empty;
            // A return of true means a problem was found, not that the check passed.
            if (CheckDepartment(ref strMsg))
            {
                this.View.ShowErrMessage(strMsg);
                e.Cancel = true;
            }
            var entityrows = this.GetEntryItems("FEntity");
            // Rows are grouped by printer id so that each printer is checked once, however many
            // rows use it.
            var rowGroup = entityrows.ToLookup(obj => obj["Printer_Id"]);
            foreach (var group in rowGroup)
            {
                var rows = group.ToList();
                // All rows in a group share the printer id, so the first row's Printer object
                // stands for the whole group.
                var printer = rows.First()["Printer"] as DynamicObject;
                if (rows.Count() > 1)
                {
                    string strMsgExt = string.Format(ResManager.LoadKDString("印机：{0} {1}", "016035000000015", SubSystemType.POS), printer["Number"], printer["Name"]);
                    // A failing group cancels the save; a passing one keeps a cancel set earlier.
                    if (this.IsNullMutex(group, new List<string>() { "FFloorInfo" }, strMsgExt)) e.Cancel = true;
                }
                // This is skipped once the save is cancelled, so at most one printer's allocation
                // errors are shown, and none at all if the department check failed.
                if (!e.Cancel && CheckPrinter(ref strMsg, Convert.ToInt64(printer["Id"]), printer["Name"].ToString()))
                {
                    this.View.ShowErrMessage(strMsg);
                    e.Cancel = true;
                }
            }
            base.BeforeSave(e);
        }

        /// <summary>
        /// 检查所属部门是否已存在
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        private bool CheckDepartment(ref string strMsg)
        {
            // Only records opened for edit are checked; for any other status the method returns
            // false.
            if (this.View.OpenParameter.Status == OperationStatus.EDIT)
            {
                var id = Convert.ToInt64(this.View.Model.DataObject["Id"]);

                // destOrgId holds the department id (DeptID_Id) and is matched against FMASTERID
                // of departments in the query.
                var destOrgId = Convert.ToInt64(this.View.Model.DataObject["DeptID_Id"]);
                // The query returns the names of organizations this record (FSOURCEID) is
                // allocated to. It keeps only targets of a policy for this form that carries and
                // locks FDept (the codes the printer query labels as carry and not modifiable). It
                // then keeps those where no department with this master id is audited ('C') and
                // not forbidden ('A').
                var sql = string.Format(@"SELECT  ORGL.FNAME
FROM    T_ORG_BASEDATAALLOCATEENTRY TOBA
        INNER JOIN dbo.T_ORG_ORGANIZATIONS_L ORGL ON TOBA.FDESTORGID = ORGL.FORGID
        INNER JOIN ( SELECT TOBT.FTARGETORGID--下游字段的组织分配策略
                     FROM   T_ORG_BDCtrlPolicy TOB
                            INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
                            INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                              AND FKEY = 'FDept'
                                                              AND FCONTROLTYPEID = 1
                                                              AND FLOCKED = 1
                     WHERE  FBASEDATATYPEID = 'DE_TALNOVEL_PosFoodKind'
                   ) a ON a.FTARGETORGID = toba.FDESTORGID
WHERE   NOT EXISTS ( SELECT 1
                     FROM   T_BD_DEPARTMENT DEPT
                     WHERE  DEPT.FUSEORGID = TOBA.FDESTORGID
                            AND DEPT.FDOCUMENTSTATUS = 'C'
                            AND DEPT.FFORBIDSTATUS = 'A'
                            AND FMASTERID = {0} )
        AND FFORMID = 'DE_TALNOVEL_PosFoodKind'
        AND TOBA.FSOURCEID = {1}", destOrgId, id);

                // The first column of each row, the organization name, becomes one message line.
                var lst = DBUtils.ExecuteEnumerable(this.Context, sql).Select(x => x[0].ToString()).ToArray();
                if (lst.Length > 0)
                {
                    foreach (var item in lst)
                    {
                        strMsg += string.Format("部门未分配至组织【{0}】，或已分配的部门未审核或被禁用！{1}", item, Environment.NewLine);
                    }
                    // A single organization missing the department is enough to report failure.
                    return true;
                }
            }
            return false;
        }
      
        /// <summary>
        /// 检查所属印机是否已分配至组织
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        private bool CheckPrinter(ref string strMsg, long printerId, string printerName)
        {
            if (this.View.OpenParameter.Status == OperationStatus.EDIT)
            {
                var id = Convert.ToInt64(this.View.Model.DataObject["Id"]);
                var entityrows = this.GetEntryItems("FEntity");
                // With no entry rows there is no printer to check, so the check passes.
                if (!entityrows.Any())
                {
                    return false;
                }

                // Same shape as the department query, with FPrinter as the locked property and
                // Pos_PServer records with master id printerId taking the place of departments.
                var sql = string.Format(@"SELECT  ORGL.FNAME
FROM    T_ORG_BASEDATAALLOCATEENTRY TOBA
        INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON TOBA.FDESTORGID = ORGL.FORGID
        INNER JOIN ( SELECT TOBT.FTARGETORGID--下游组织印机的分配策略
                     FROM   T_ORG_BDCtrlPolicy TOB
                            INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
                            INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                              AND FKEY = 'FPrinter'
                                                              AND FCONTROLTYPEID = 1--携带
                                                              AND FLOCKED = 1--不可修改
                     WHERE  FBASEDATATYPEID = 'DE_TALNOVEL_PosFoodKind'
                   ) a ON a.FTARGETORGID = toba.FDESTORGID
WHERE   NOT EXISTS ( SELECT 1
                     FROM   Pos_PServer PS
                     WHERE  PS.FUSEORGID = TOBA.FDESTORGID
                            AND PS.FDOCUMENTSTATUS = 'C'
                            AND PS.FFORBIDSTATUS = 'A'
                            AND FMASTERID = {0} )
        AND FFORMID = 'DE_TALNOVEL_PosFoodKind'
        AND TOBA.FSOURCEID = {1}", printerId, id);

                var lst = DBUtils.ExecuteEnumerable(this.Context, sql).Select(x => x[0].ToString()).ToArray();
                if (lst.Length > 0)
                {
                    foreach (var item in lst)
                    {
                        // Each line names the printer and one organization that lacks a usable
                        // copy of it.
                        strMsg += string.Format("印机【{0}】未分配至组织【{1}】，或已分配的印机未审核或被禁用！{2}", printerName , item, Environment.NewLine);
                    }
                    return true;
                }
            }
            return false;
        }
    
    }
}
