/*
 * Dynamic form for the automatic reconciliation switches. OnLoad copies the stored row into four
 * check boxes. The save button writes them back by deleting every row of
 * T_TALNOVEL_JALMEREN_AUTOCHECKSET and inserting one row with Fid 1001, each switch stored as the
 * text 1 or 0. The cancel button returns Cancel to a parent form when there is one and then
 * closes; errors from loading or either button are shown as error messages.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Holds the automatic reconciliation matching switches, kept as one row in
    /// T_TALNOVEL_JALMEREN_AUTOCHECKSET.
    /// </summary>
    [Description("自动对账设置动态表单插件")]
    public class AutomaticAccountSetting : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                // A failure while reading the settings is reported by the catch below instead of
                // stopping the form.
                QureyData();
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            try
            {
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBBTNSAVE":
                        SaveData();
                        break;
                    case "TBBTNCANCEL":
                        // Only a form opened from a parent returns a result; it closes either way.
                        if (this.View.ParentFormView != null)
                        {
                            this.View.ReturnToParentWindow("Cancel");
                        }
                        this.View.Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }

        #region 数据保存

        /// <summary>
        /// 保存数据
        /// </summary>
        private void SaveData()
        {
            // Each check box is compared by its upper-cased text, so a ticked box gives TRUE and
            // is stored as 1, anything else as 0; a null value throws here and the caller shows
            // the error.
            var zfsj = View.Model.GetValue("FCheckBoxZfsj").ToString().ToUpper();
            var zffs = View.Model.GetValue("FCheckBoxZffs").ToString().ToUpper();
            var zflsh = View.Model.GetValue("FCheckBoxZflsh").ToString().ToUpper();
            var zfje = View.Model.GetValue("FCheckBoxZfje").ToString().ToUpper();

            StringBuilder sbDelete = new StringBuilder();
            // Delete and insert run as one batch, so on success the table holds a single row; with
            // only FCheckBoxZfsj ticked it stores 1, 0, 0, 0.
            sbDelete.Append("delete  T_TALNOVEL_JALMEREN_AUTOCHECKSET;");
            sbDelete.Append("INSERT  INTO T_TALNOVEL_JALMEREN_AUTOCHECKSET (Fid,FCheckBoxZfsj,FCheckBoxZffs,FCheckBoxZflsh,FCheckBoxZfje) " +
                        "VALUES(1001,@zfsj,@zffs,@zflsh,@zfje);");
            // The four flags are passed as string parameters rather than pasted into the SQL text.
            Kingdee.BOS.SqlParam[] paramValues = new Kingdee.BOS.SqlParam[]
                    { new Kingdee.BOS.SqlParam("@zfsj", Kingdee.BOS.KDDbType.String,zfsj=="TRUE"?"1":"0"),
                        new Kingdee.BOS.SqlParam("@zffs", Kingdee.BOS.KDDbType.String, zffs=="TRUE"?"1":"0"),
                        new Kingdee.BOS.SqlParam("@zflsh", Kingdee.BOS.KDDbType.String, zflsh=="TRUE"?"1":"0"),
                        new Kingdee.BOS.SqlParam("@zfje", Kingdee.BOS.KDDbType.String, zfje=="TRUE"?"1":"0")};
            Kingdee.BOS.App.Data.DBUtils.Execute(Context, sbDelete.ToString(), paramValues);
            this.View.ShowMessage("自动对账设置条件保存成功！");
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        private void QureyData()
        {
            StringBuilder sbDelete = new StringBuilder();
            sbDelete.Append("select * from  T_TALNOVEL_JALMEREN_AUTOCHECKSET where fid IS NOT null;");
            // Only the first returned row is used; rows with a null fid are excluded by the query.
            DynamicObjectCollection dy = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, sbDelete.ToString());
            if (dy.Count() > 0)
            {
                string zfsj = Convert.ToString(dy[0]["FCheckBoxZfsj"]);
                string zffs = Convert.ToString(dy[0]["FCheckBoxZffs"]);
                string zflsh = Convert.ToString(dy[0]["FCheckBoxZflsh"]);
                string zfje = Convert.ToString(dy[0]["FCheckBoxZfje"]);
                // Only the stored text 1 ticks a box; 0, empty or any other value leaves it
                // cleared.
                this.View.Model.SetValue("FCheckBoxZfsj", zfsj == "1" ? true : false);
                this.View.Model.SetValue("FCheckBoxZffs", zffs == "1" ? true : false);
                this.View.Model.SetValue("FCheckBoxZflsh", zflsh == "1" ? true : false);
                this.View.Model.SetValue("FCheckBoxZfje", zfje == "1" ? true : false);
            }
            else
            {
                // With no stored row the check boxes keep their current values and the user is
                // told to contact an administrator.
                this.View.ShowMessage("默认配置为空，请联系管理员！");
            }
        }
        #endregion

    }
}
