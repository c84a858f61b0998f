/*
 * Edits freeze settings held in table T_CRM_FreezeSet. On load the first row's values fill the
 * form. The custom save button validates the form and then replaces the table contents with one
 * row built from the form values.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Transactions;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 会员卡相关参数设置插件
    /// </summary>
    [Description("会员卡相关参数设置插件")]
    public class CRMMembershipSet : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            var settingRows = GetData();
            if (settingRows.Count > 0)
            {
                // FIsFreeze is stored as a number, and only the value 1 is read as enabled.
                var isFreeze = Convert.ToInt16(settingRows[0]["FIsFreeze"]) == 1;
                View.Model.SetValue("FIsFreeze", isFreeze);
                View.Model.SetValue("FStoreFreezeRate", settingRows[0]["FStoreFreezeRate"]);
                View.Model.SetValue("FStoreFreezeNum", settingRows[0]["FStoreFreezeNum"]);
                View.UpdateView("FIsFreeze");
                View.UpdateView("FStoreFreezeRate");
                View.UpdateView("FStoreFreezeNum");

            }
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                // The cancel is set whether or not the save succeeded, so only this handler acts
                // on the button.
                case "JALMEREN_tbSave":   // 保存
                    {
                        if (Save())
                        {
                            View.ShowMessage("保存成功！", MessageBoxType.Notice);
                        }
                        // 当前插件已处理该事件，不向后传递
                        e.Cancel = true;

                        break;
                    }
            }

            base.BarItemClick(e);
        }
        private bool Save()
        {
            bool isSuccess = false;
            // A null value counts as 0. A ticked checkbox converts to 1 through Convert.ToUInt16,
            // and a negative number makes that conversion throw OverflowException.
            int isFreeze = Model.GetValue("FIsFreeze") == null ? 0 : Convert.ToUInt16(Model.GetValue("FIsFreeze"));
            decimal storeFreezeRate = Model.GetValue("FStoreFreezeRate") != null ? Convert.ToDecimal(Model.GetValue("FStoreFreezeRate")) : 0;
            int storeFreezeNum = Model.GetValue("FStoreFreezeNum") == null ? 0 : Convert.ToUInt16(Model.GetValue("FStoreFreezeNum"));
            if (isFreeze == 1)
            {
                // When freezing is enabled, both the rate and the count must be above 0. When it
                // is disabled, any values are stored as they are.
                if (storeFreezeRate <= 0 || storeFreezeNum <= 0)
                {
                    View.ShowWarnningMessage("选择启用时,参数都必须大于0!");
                    return false;
                }
            }

            // Deleting before inserting leaves the table with exactly the one new row. The values
            // are formatted straight into the statement text.
            var sql = string.Format("/*dialect*/ delete from T_CRM_FreezeSet;insert into T_CRM_FreezeSet(FIsFreeze,FStoreFreezeRate,FStoreFreezeNum) values({0},{1},{2})"
                , isFreeze, storeFreezeRate, storeFreezeNum);
           
            // Success means the combined statement reported more than zero affected rows.
            isSuccess = DBUtils.Execute(this.Context, sql) > 0;

            return isSuccess;


        }

        /// <summary>
        /// Returns every row of the settings table. AfterBindData reads only the first one and does
        /// nothing when the table is empty.
        /// </summary>
        private DynamicObjectCollection GetData()
        {
            string sql = "/*dialect*/ select * from T_CRM_FreezeSet";
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.Context, sql);
            return result;
        }
    }
}
