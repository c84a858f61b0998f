/*
 * Blocks saving or enabling an employee record when an active row in T_HR_EMPINFO (FFORBIDSTATUS
 * 'A') already has the same mobile number. BeforeDoOperation branches on the operation name. Save
 * goes through isSamePhoneNubmer, which leaves the record's own FID out of the search, while
 * Enable runs its own query without that exclusion. Either check shows an error and sets e.Cancel
 * when it finds a match. A missing mobile skips the check, and other operations pass straight
 * through.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Data;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    public class EmployeeViewControl : AbstractCKBillPlugin
    {
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            string operation = e.Operation.FormOperation.Operation;
            string mobile;
            switch (operation)
            {
                case "Save":
                    // A duplicate cancels the save before it reaches the database.
                    if (this.isSamePhoneNubmer())
                    {
                        this.View.ShowErrMessage("存在相同手机号，请重新填写", "", MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                case "Enable":
                    mobile = null;
                    // With no mobile there is nothing to compare, so enabling goes ahead.
                    if (this.Model.GetValue("FMobile") == null)
                    {
                        return;
                    }
                    mobile = this.Model.GetValue("FMobile").ToString();
                    // Unlike the save check, this query does not exclude the record's own FID, so
                    // any active row with this mobile counts as a duplicate.
                    string sqlText = "select FID  from T_HR_EMPINFO where FMOBILE = @FMobile and FFORBIDSTATUS ='A';";
                    // The mobile is passed as the @FMobile parameter rather than spliced into the
                    // SQL text.
                    DynamicObjectCollection employeeRows = DBUtils.ExecuteDynamicObject(this.Context, sqlText, null, null, CommandType.Text, new SqlParam[] { new SqlParam("@FMobile", KDDbType.String, mobile) });
                    if (employeeRows.Count > 0)
                    {
                        this.View.ShowErrMessage("反禁用失败,存在相同手机号", "", MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                // Any other operation runs with no mobile check.
                default:
                    return;
            }
        }

        /// <summary>
        /// True when another active employee has the same mobile number. The record's own saved row
        /// is left out of the search.
        /// </summary>
        private bool isSamePhoneNubmer()
        {
            string mobile = null;
            string documentStatus = this.Model.GetValue("FDocumentStatus").ToString();
            if (this.Model.GetValue("FMobile") == null)
            {
                return false;
            }
            mobile = this.Model.GetValue("FMobile").ToString();
            string sqlText = "select FID  from T_HR_EMPINFO where FMOBILE = @FMobile and FFORBIDSTATUS ='A' and FID <> @FID;";
            // The primary key is converted to Int64 for @FID; for example, a key of 100 keeps row
            // 100 out of the matches.
            long currentId = Convert.ToInt64(this.Model.GetPKValue());
            DynamicObjectCollection employeeRows = DBUtils.ExecuteDynamicObject(base.Context, sqlText, null, null, CommandType.Text, new SqlParam[] { new SqlParam("@FMobile", KDDbType.String, mobile), new SqlParam("@FID", KDDbType.Int64, currentId) });
            // "Z" marks a record never saved, so even one match is a duplicate; a saved record's
            // own row is excluded from the search, so any match is a duplicate too.
            if (documentStatus == "Z")
            {
                if (employeeRows.Count > 0)
                {
                    return true;
                }
            }
            else if (employeeRows.Count > 0)
            {
                return true;
            }
            // Returning false on no match lets the save continue.
            return false;
        }
    }
}
