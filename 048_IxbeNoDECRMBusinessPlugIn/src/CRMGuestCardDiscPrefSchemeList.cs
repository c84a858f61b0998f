/*
 * List-side counterpart of the scheme form: a click on the disable item (TBFORBID) is cancelled
 * whenever ValidateSchemaInList returns true.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 会员折扣优惠方案表 列表
    /// </summary>
    [Description("会员折扣优惠方案列表插件")]
    public class CRMGuestCardDiscPrefSchemeList : AbstractListPlugIn
    {

        /// <summary>
        /// 单据界面条形菜单点击事件（ 菜单、快捷栏菜单以及按钮栏菜单）
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The base handler runs first for every item, including disable clicks that end up
            // cancelled.
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":  //禁用
                    e.Cancel = this.ValidateSchemaInList("T_CRM_DiscPrefScheme", "FDISCOUNTSCHEME", "会员折扣优惠方案");
                    break;
                default:
                    break;
            }
        }
    }
}
