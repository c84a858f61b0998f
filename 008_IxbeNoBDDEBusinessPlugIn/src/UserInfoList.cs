using System.ComponentModel;
using System.Security.Cryptography;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    [Description("用户信息维护列表插件")]
    public class UserInfoList : AbstractListPlugIn
    {
        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // 按钮事件
            switch (e.BarItemKey)
            {
                // 重置POS密码
                case "tbResetPOSPassword":
                    // Exactly one selected row is required, and its key is passed on. Zero or
                    // several rows show the error instead.
                    if (this.ListView.SelectedRowsInfo.Count == 1)
                    {
                        BillShowParameter parm = new BillShowParameter();
                        parm.FormId = "SEC_ResetPOSPassword";
                        parm.ParentPageId = View.OpenParameter.PageId;
                        // Uses the selected row. Unlike the form plugin, no
                        // salt parameter is passed.
                        parm.PKey = this.ListView.SelectedRowsInfo[0].PrimaryKeyValue;
                        parm.Status = Kingdee.BOS.Core.Metadata.OperationStatus.VIEW;
                        this.View.ShowForm(parm);
                    }
                    else
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("请选择单个用户后重置密码！"
                                                       , "016103000000768", SubSystemType.SYC));
                    }
                    break;
            }
        }
    }
}
