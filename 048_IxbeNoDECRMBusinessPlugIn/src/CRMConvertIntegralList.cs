/*
 * List plug-in for points conversion schemes with two toolbar actions. The forbid click is
 * cancelled when ValidateSchemaInList returns true for T_CRM_SetConvertIntegral and
 * FCONVERTINTEGRALSCHEME. Publishing sends the selected scheme IDs to the platform in three steps:
 * it reads the access parameters, fetches a portal token and then posts the schemes. Each exit
 * shows a warning, error or success message.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("积分兑换方案列表插件")]
    public class CRMConvertIntegralList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":
                    {
                        e.Cancel = this.ValidateSchemaInList("T_CRM_SetConvertIntegral", "FCONVERTINTEGRALSCHEME", "积分兑换方案");
                        break;
                    }
                case "TBSENDCUSTOMERPLATFORM":
                    {
                        SyncToPosOnline();
                        break;
                    }
            }
        }

        private void SyncToPosOnline()
        {
            int[] selectedSchemeIds = null;
            int selectedSchemeCount = 0;
            string retMessage = string.Empty;
            //选中的方案ID
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // The primary keys of the selected rows are parsed as int to form the scheme ID
                // list that is posted.
                selectedSchemeIds = this.ListView.SelectedRowsInfo.Select(r => { return int.Parse(r.PrimaryKeyValue); }).ToArray();
                selectedSchemeCount = selectedSchemeIds.Count();
            }
            // With nothing selected, a warning is shown and no platform call is made.
            if (selectedSchemeCount == 0)
            {
                //请选择需发布到商户平台的方案
                retMessage = "请选择需发布到商户平台的方案！";
                this.View.ShowWarnningMessage(retMessage);
                return;
            }
            StringBuilder bld = new StringBuilder();
            try
            {
                //参数设置中配置的在线接口参数
                PlatformAccessParamInfo PlatformParams = CommonServiceHelper.GetPlatformAccessParameter(Context);
                string errMsg = string.Empty;
                //刷新Token
                string accessToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(Context, PlatformParams, ref errMsg);
                // GetPortalToken signals failure with a blank token and puts the reason in errMsg,
                // which is shown; errMsg is then reused by the post call.
                if (string.IsNullOrWhiteSpace(accessToken))
                {
                    this.View.ShowErrMessage(errMsg);
                    return;
                }
                // A false result stops with the failure text plus errMsg; only a true result
                // reaches the success message.
                if (!YunDianTongPosOnlineServiceHelper.PostConvertIntegralScheme(Context, selectedSchemeIds, accessToken, PlatformParams, ref errMsg))
                {
                    bld.AppendLine("发布失败！" + errMsg);
                    this.View.ShowErrMessage(bld.ToString());
                    return;
                }
                bld.AppendLine("发布成功！");
                this.View.ShowMessage(bld.ToString());
            }
            catch (Exception ex)
            {
                // Exceptions from the parameter read, the token call or the post end here; bld
                // holds any text appended before the throw, shown ahead of the exception message.
                this.View.ShowErrMessage("发布异常！" + bld.ToString() + ex.Message);
            }
        }
    }
}
