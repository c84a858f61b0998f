/*
 * Hides the tbSplitAllocate main toolbar item on the store information list each time its data is
 * bound, after the base binding has run.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    [Description("门店信息维护列表插件")]
    public class StoresInfoList : AbstractListPlugIn
    {
        /// <summary>
        /// 加载数据后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            this.View.GetMainBarItem("tbSplitAllocate").Visible = false;
        }
    }
}
