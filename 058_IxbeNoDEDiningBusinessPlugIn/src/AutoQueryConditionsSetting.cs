/*
 * Loads and saves the single stored row of automatic lookup settings in
 * T_TALNOVEL_JALMEREN_AUTOQUERYSET. When the form loads, QureyData copies four checkbox flags and
 * the radio group value from the first row into the model. The save toolbar button calls SaveData,
 * which writes the current model values back by deleting every row and inserting one row with Fid
 * 1001. Checkbox states are kept as the strings "1" and "0" in the table and as booleans in the
 * model. Exceptions from loading or from toolbar handling are shown in an error box and not
 * rethrown.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("自动查找条件设置动态表单插件")]
    public class AutoQueryConditionsSetting : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                // Fills the controls from the stored row as soon as the form loads.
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
                // Keys are compared upper-cased, so the case used in the toolbar metadata does not
                // matter.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBBTNSAVE":
                        {
                            SaveData();
                            break;
                        }
                    case "TBBTNCANCEL":
                        {
                            // "Cancel" is returned only when an opener exists, and the form closes
                            // in either case.
                            if (this.View.ParentFormView != null)
                            {
                                this.View.ReturnToParentWindow("Cancel");
                            }
                            this.View.Close();
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }
        /// <summary>
        /// 保存自定义常用设置值
        /// </summary>
        private void SaveData()
        {
            // A checkbox value becomes "TRUE" or "FALSE" after ToString().ToUpper(). Below, only
            // "TRUE" is stored as "1" and every other value is stored as "0".
            var zfsj = this.View.Model.GetValue("FCheckBoxZfsj").ToString().ToUpper();
            var zffs = this.View.Model.GetValue("FCheckBoxZffs").ToString().ToUpper();
            var zflsh = this.View.Model.GetValue("FCheckBoxZflsh").ToString().ToUpper();
            var zfje = this.View.Model.GetValue("FCheckBoxZfje").ToString().ToUpper();
            var cztj = this.View.Model.GetValue("F_JALMEREN_RadioGroup").ToString();
            //1.清除   2.插入
            StringBuilder sbsql = new StringBuilder();
            // Delete and insert run as one batch, so after any save the table holds exactly one
            // row with Fid 1001, however many times the user saves.
            sbsql.Append("delete  T_TALNOVEL_JALMEREN_AUTOQUERYSET;");
            sbsql.Append("INSERT  INTO T_TALNOVEL_JALMEREN_AUTOQUERYSET (Fid,FQueryCondition,FCheckBoxZfsj,FCheckBoxZffs,FCheckBoxZflsh,FCheckBoxZfje) VALUES(1001,@cztj,@zfsj,@zffs,@zflsh,@zfje);");
            var arr = new SqlParam[]
            {
                    new SqlParam("@cztj", KDDbType.String, cztj),
                    new SqlParam("@zfsj", KDDbType.String, zfsj == "TRUE" ? "1" : "0"),
                    new SqlParam("@zffs", KDDbType.String, zffs == "TRUE" ? "1" : "0"),
                    new SqlParam("@zflsh", KDDbType.String, zflsh == "TRUE" ? "1" : "0"),
                    new SqlParam("@zfje", KDDbType.String, zfje == "TRUE" ? "1" : "0"),

            };
            // Runs both statements with the five parameters bound by name.
            DBUtils.Execute(this.Context, sbsql.ToString(), arr);
            this.View.ShowMessage("自动查找条件设置保存成功！");
        }
        /// <summary>
        /// 查询自定义常用设置
        /// </summary>
        private void QureyData()
        {
            StringBuilder sbsql = new StringBuilder();
            // Every row with a non-null fid comes back, but only the first row, dc[0], is read.
            sbsql.Append("select * from  T_TALNOVEL_JALMEREN_AUTOQUERYSET where fid IS NOT null;");
            DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(this.Context, sbsql.ToString());
            if (dc.Count() > 0)
            {
                var zfsj = Convert.ToString(dc[0]["FCheckBoxZfsj"]);
                var zffs = Convert.ToString(dc[0]["FCheckBoxZffs"]);
                var zflsh = Convert.ToString(dc[0]["FCheckBoxZflsh"]);
                var zfje = Convert.ToString(dc[0]["FCheckBoxZfje"]);
                // Only the exact string "1" ticks a box. "0", an empty value, or a null column
                // (Convert.ToString gives "") all leave it cleared.
                this.View.Model.SetValue("FCheckBoxZfsj", zfsj == "1" ? true : false);
                this.View.Model.SetValue("FCheckBoxZffs", zffs == "1" ? true : false);
                this.View.Model.SetValue("FCheckBoxZflsh", zflsh == "1" ? true : false);
                this.View.Model.SetValue("FCheckBoxZfje", zfje == "1" ? true : false);
                this.View.Model.SetValue("F_JALMEREN_RadioGroup", dc[0]["FQueryCondition"].ToString());
            }
            else
            {
                // If the table is empty, the controls keep their form defaults and the user is
                // told to contact an administrator.
                this.View.ShowMessage("默认配置为空，请联系管理员！");
            }
        }
    }
}
