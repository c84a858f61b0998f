/*
 * Bill plug-in that, on the TBCOPYBUMP button, has BumpFoodServiceHelper.CopyBump copy the current
 * bill by its id. It then shows the returned text inside a localized success message.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 撞菜食品关系表维护-单据插件
    /// </summary>
    [Description("撞菜食品关系表维护单据插件")]
    public class BumpFoodEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 按钮Click事件
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // The key is upper-cased first, so the case of the button key does not matter.
            switch (e.BarItemKey.ToUpper())
            {
                //复制子撞菜食品
                case "TBCOPYBUMP":
                    DynamicObject dyData = this.View.Model.DataObject;
                    long billid = Convert.ToInt64(dyData["Id"]);
                    // The string CopyBump returns is shown as is, in the {0} slot of the message.
                    string strMsg = BumpFoodServiceHelper.CopyBump(this.Context, billid);
                    this.View.ShowMessage(string.Format(ResManager.LoadKDString("复制成功！已复制到以下主撞菜食品：{0}", "016103000000749", SubSystemType.BD) ,strMsg));
                    break;
            }
        }
    }
}
