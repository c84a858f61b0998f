/*
 * Edits one global ordering option stored in T_TALNOVEL_OrderWholeParameter. On bind, the stored
 * value sets the FGmManagementCbx checkbox. On any toolbar click, SaveData replaces the table
 * contents with a single row and, in the same SQL batch, removes a fixed T_META_SUBSYSTEM row,
 * adding it back only when the box is checked.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 订货组织参数设置
    /// </summary>
    [Description("订货管理整体参数设置插件")]
    public class OrderWholeParameterEdit : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            SetControlValue();
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Every bar item click saves, whatever its key.
            SaveData();
        }

        private void SetControlValue()
        {
            string sql = @"SELECT FGmManagementCbx FROM T_TALNOVEL_OrderWholeParameter";
            // Any nonzero stored value maps to a checked box; zero maps to unchecked.
            int GmManagementCbx = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);

            this.View.Model.SetValue("FGmManagementCbx", GmManagementCbx == 0 ? "False" : "True");
            this.View.UpdateView("FGmManagementCbx");
        }

        private void SaveData()
        {
            // A null checkbox value is saved as "0"; otherwise the boolean becomes "1" or "0".
            string cbxValue = this.View.Model.GetValue("FGmManagementCbx") == null ? "0" : Convert.ToBoolean(this.View.Model.GetValue("FGmManagementCbx")) ? "1" : "0";

            StringBuilder strSql = new StringBuilder();
            // Deleting all rows before the insert keeps the table at one row, which is the row
            // SetControlValue reads back.
            strSql.Append(@"delete  from T_TALNOVEL_OrderWholeParameter;");
            strSql.Append(@"INSERT  INTO T_TALNOVEL_OrderWholeParameter (Fid,FGMMANAGEMENTCBX,FMODIFYDATE) VALUES(NEWID(),@FGMMANAGEMENTCBX,GETDATE());");

            SqlParam[] parameters = {
                            new SqlParam("@FGMMANAGEMENTCBX",KDDbType.String,cbxValue)
                        };
            // The subsystem row is always deleted and re-inserted only when the box is checked, so
            // unchecking removes that menu entry.
            strSql.Append(@"DELETE T_META_SUBSYSTEM WHERE FID='5da16805882a74';");
            //更新订货子系统门店子系统菜单开关
            if (cbxValue == "1")
            {
                strSql.Append(@"INSERT INTO T_META_SUBSYSTEM(FID,FTOPCLASSID,FNUMBER,FSEQ,FVISIBLE,FISDEFAULT,FCHECKBOX,FMAPSCCMETAFOLDER,FFUNCPERMISSIONCTRL,FFIELDPERMISSIONCTRL) VALUES ('5da16805882a74','9ef093d3cc40420b9698f586668e52e9',N'CYTCGL',165,null,0,0,N'http://svn.example/DataModel/Public/Start/BasicData/MetaData/GM','1','1') ;");
            }

            // All statements go to the database in one Execute call, and the message tells the
            // user to log in again for the change to take effect.
            DBUtils.Execute(this.Context, strSql.ToString(), parameters);
            View.ShowMessage(@"参数设置成功，请重新登录（注意清除缓存）使参数生效！");
        }
    }
}
