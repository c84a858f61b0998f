/*
 * Hides the tbSplitAllocate main toolbar item on the store information form each time data is
 * bound, after the base binding has run.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    [Description("门店信息维护单据插件")]
    public class StoresInfoEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 界面显示时
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            this.View.GetMainBarItem("tbSplitAllocate").Visible = false;
        }
    }
}
