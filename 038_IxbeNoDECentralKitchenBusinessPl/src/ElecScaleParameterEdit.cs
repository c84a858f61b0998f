/*
 * Loads the two electronic-scale switches from T_TALNOVEL_ElecScaleParameter into the form after
 * binding, and writes them back when the toolbar save item is clicked. An optional "Parameter"
 * open argument hides the other switch's control, so the form can show just one. The table stores
 * each flag as the text "0" or "1", while the form holds it as "False" or "True". SetValue
 * converts the stored text for display, and SaveData converts it back, replacing the table's
 * contents with a single new row.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// Settings form for the two electronic-scale switches, stored as a single row in
    /// T_TALNOVEL_ElecScaleParameter.
    /// </summary>
    [Description("电子秤数据参数设置表单插件")]
    public class ElecScaleParameterEdit : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // "Parameter" names the switch to keep; any other value, or no parameter at all,
            // leaves both controls visible.
            object parameter = this.View.OpenParameter.GetCustomParameter("Parameter");
            if (parameter != null)
            {
                if (parameter.ToString() == "FMORptAduitToInSpectAndPrdIn")
                {
                    this.View.GetControl("FPurchaseOrderToInStock").Visible = false;
                }
                else if (parameter.ToString() == "FPurchaseOrderToInStock")
                {
                    this.View.GetControl("FMORptAduitToInSpectAndPrdIn").Visible = false;
                }
            }
            // Values are loaded after the visibility change, so a hidden control still gets its
            // stored value.
            this.SetValue();
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Only the "tbSave" item writes to the database; other bar items get just the base
            // handling.
            if (e.BarItemKey == "tbSave")
            {
                this.SaveData();
            }
        }

        private void SetValue()
        {
            string sqlText = "SELECT FMORptAduitToInSpectAndPrdIn,FPurchaseOrderToInStock FROM T_TALNOVEL_ElecScaleParameter";
            // Only the first returned row is read; if the table is empty, both fields keep their
            // bound defaults.
            DynamicObjectCollection parameterRows = DBUtils.ExecuteDynamicObject(this.Context, sqlText, null, null, CommandType.Text, new SqlParam[0]);
            if (parameterRows != null && parameterRows.Count > 0)
            {
                // Any stored value other than "0", including "1", shows as checked; for example,
                // "0" becomes "False".
                this.View.Model.SetValue("FMORptAduitToInSpectAndPrdIn", (parameterRows[0]["FMORptAduitToInSpectAndPrdIn"].ToString() == "0") ? "False" : "True");
                this.View.UpdateView("FMORptAduitToInSpectAndPrdIn");
                this.View.Model.SetValue("FPurchaseOrderToInStock", (parameterRows[0]["FPurchaseOrderToInStock"].ToString() == "0") ? "False" : "True");
                this.View.UpdateView("FPurchaseOrderToInStock");
            }
        }

        private void SaveData()
        {
            // A null value saves as "0"; otherwise Convert.ToBoolean maps true to "1" and false to
            // "0".
            string moRptToInspectFlag = (this.View.Model.GetValue("FMORptAduitToInSpectAndPrdIn") == null) ? "0" : (Convert.ToBoolean(this.View.Model.GetValue("FMORptAduitToInSpectAndPrdIn")) ? "1" : "0");
            string purOrderToInStockFlag = (this.View.Model.GetValue("FPurchaseOrderToInStock") == null) ? "0" : (Convert.ToBoolean(this.View.Model.GetValue("FPurchaseOrderToInStock")) ? "1" : "0");
            StringBuilder sql = new StringBuilder();
            // Every row is deleted before the insert, and both statements go to the database in
            // one batch, so a successful save leaves exactly one row.
            sql.Append("delete  from T_TALNOVEL_ElecScaleParameter;");
            sql.AppendFormat("INSERT INTO T_TALNOVEL_ElecScaleParameter (FID,FMORptAduitToInSpectAndPrdIn,FPurchaseOrderToInStock,FMODIFYDATE) VALUES(NEWID(),'{0}','{1}',GETDATE());", moRptToInspectFlag, purOrderToInStockFlag);
            DBUtils.Execute(this.Context, sql.ToString());
            // The notice is shown only after Execute returns, so an exception from Execute skips
            // it.
            this.View.ShowMessage("保存成功！", MessageBoxType.Notice);
        }
    }
}
