/*
 * Edits one stored flag, the FIsPosNullCbx checkbox, kept as '1' or '0' in
 * T_TALNOVEL_ThirdRecParam. After binding, InitData reads the first row through GetTakeAwaySetData
 * and ticks the box when the stored value is '1'. The TBSAVE toolbar button turns the box back
 * into '1' or '0', and SaveData replaces the table's contents with one new row.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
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
    /// 门店对账参数对账参数设置插件
    /// </summary>
    [Description("门店对账参数对账参数设置插件")]
    public class ThirdReconciliateParamSet : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            InitData();
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // Upper-casing the key makes the toolbar match case-insensitive.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSAVE":
                    // An unset value saves as 0; otherwise a ticked box saves as 1 and an unticked
                    // one as 0.
                    string fisposnullcbx = View.Model.GetValue("FIsPosNullCbx") == null ? "0" : (Convert.ToBoolean(View.Model.GetValue("FIsPosNullCbx")) ? "1" : "0");
                    SaveData(fisposnullcbx);
                    break;
            }
        }

        private void SaveData(string fisposnullcbx)
        {
            StringBuilder strSql = new StringBuilder();
            // Delete then insert keeps T_TALNOVEL_ThirdRecParam at one row; both statements run in one
            // batch.
            strSql.Append($"delete  from T_TALNOVEL_ThirdRecParam;");
            // NEWID and GETDATE are evaluated by SQL Server, giving the row a fresh id and the
            // server's current time.
            strSql.Append($"INSERT  INTO T_TALNOVEL_ThirdRecParam (Fid,FISPOSNULLCBX,FMODIFYDATE) VALUES(NEWID(),@FISPOSNULLCBX,GETDATE());");
            var parameters = new SqlParam[]
            {
                new SqlParam("@FISPOSNULLCBX", KDDbType.String,fisposnullcbx)
            };
            DBUtils.Execute(this.Context, strSql.ToString(), parameters);
            // Shown only after Execute returns; an exception skips the message.
            View.ShowMessage("保存成功！");
        }

        private void InitData()
        {
            DynamicObject takeAwaySetData = GetTakeAwaySetData();

            // With no stored row the checkbox keeps its default value.
            if (takeAwaySetData == null)
                return;
            // Only the exact text 1 maps to True; null, 0 or any other value maps to False.
            View.Model.SetValue("FIsPosNullCbx", takeAwaySetData["FISPOSNULLCBX"] == null ? "False" : takeAwaySetData["FISPOSNULLCBX"].ToString() == "1" ? "True" : "False");
            View.UpdateView("FIsPosNullCbx");
        }

        #region 外卖单参数
        private DynamicObject GetTakeAwaySetData()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append($"select FISPOSNULLCBX from  T_TALNOVEL_ThirdRecParam where fid IS NOT null;");
            DynamicObjectCollection ordObj = DBUtils.ExecuteDynamicObject(this.Context, strSql.ToString());
            // Only the first row is used, in line with the single row that SaveData leaves behind.
            if (ordObj.Count() > 0)
            {
                return ordObj[0];
            }
            return null;
        }

        #endregion
    }
}
