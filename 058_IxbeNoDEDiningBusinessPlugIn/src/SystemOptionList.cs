/*
 * Adds a toolbar action to the option list that publishes the selected options to an O2O service.
 * The click handler first checks the custom button permission. SyncToO2O then collects the
 * selected primary keys as ints, fetches the CRM access parameters and a token, and posts the ids
 * to the parameter's URL. The result, or the exception message, is shown to the user.
 */
using Kingdee.BOS.Core.List.PlugIn;
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("选项配置列表插件")]
    public class SystemOptionList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbSyncToO2O":
                    {
                        // The permission check comes before the selection check, so a user without
                        // the right sees that notice even when no rows are selected.
                        if (!IxbeNo.DE.Common.DECommon.CustomBarItemHasPermission(this, e))
                        {
                            View.ShowMessage("您没有“选项配置”的“同步O2O”权限！", MessageBoxType.Notice);
                            return;
                        }
                        SyncToO2O();
                        break;
                    }
            }
        }

        //发布至O2O
        private void SyncToO2O()
        {
            int[] selectIds = null;
            int count = 0;
            string s = string.Empty;
            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                // Each selected row's primary key is parsed as an int here, before the try block.
                selectIds = ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = selectIds.Count();
            }
            if (count == 0)
            {
                s = "请选择需发布的选项配置！";
                View.ShowWarnningMessage(s, string.Empty, MessageBoxOptions.OK, null, MessageBoxType.Advise);
                return;
            }
            // Failures while reading the parameters, getting the token or posting all land in the
            // catch below and are shown with the exception message, while a false return from
            // PostToO2O shows only the plain failure text.
            try
            {
                CRMAccessParamInfo crmAccessParam = CommonServiceHelper.GetCRMAccessParameter(base.Context);
                string token = CommonServiceHelper.GetToken(base.Context, crmAccessParam);
                //传输最新的选项信息

                if (SysOptionServiceHelper.PostToO2O(Context, selectIds, crmAccessParam.Url, token))
                {
                    View.ShowMessage("发布成功！", MessageBoxType.Notice);
                }
                else
                {
                    View.ShowErrMessage("发布失败！", "", MessageBoxType.Notice);
                }
            }
            catch (System.Exception ex)
            {
                View.ShowErrMessage("发布失败！" + ex.Message, "", MessageBoxType.Notice);
            }
        }
    }
}
