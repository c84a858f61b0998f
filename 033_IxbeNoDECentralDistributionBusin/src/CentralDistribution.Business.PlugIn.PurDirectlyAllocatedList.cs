/*
 * Sets the list window's titles from a case key before the list builds its filter, and offers a
 * helper that joins selected row keys into a string. When the list opens with ListType 1,
 * PrepareFilterParameter reads the custom parameter "CASEKey" from the list's own open parameter
 * and from its parent form's. It then picks one of two localized titles, or leaves the title alone
 * if neither key matches. The toolbar-click override only forwards to the base class.
 */
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.SCM.ServiceHelper;
using Newtonsoft.Json;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// List plug-in whose only behaviour of its own is choosing the title; everything else comes
    /// from DEAbstractListPlugIn.
    /// </summary>
    [Description("门店采购入库单列表插件")]
    public class PurDirectlyAllocatedList : DEAbstractListPlugIn
    {
        #region 组织界面，过滤单据类型
        /// <summary>
        /// 列表准备过滤条件事件
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            // Titles change only when ListType is 1; other list types keep the title set by the
            // base. A missing CASEKey counts as an empty string. The store purchase title wins if
            // the list's own key is "WGZBDLB" or the parent's key is "WGZBD"; otherwise the
            // purchase title is used for an own key of "CGRKDLB" or a parent key of "CGRKD". The
            // list keys carry an "LB" suffix that the parent keys do not.
            if (ListView.OpenParameter.ListType == 1)
            {
                //如果是直接输入外购直拨单列表-根据标识重新设置title
                //WGZBDLB
                if ((this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "WGZBDLB"
                || (this.View.ParentFormView != null && (this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "WGZBD"))
                {
                    ((IDynamicFormView)ListView).SetFormTitle(new LocaleValue(ResManager.LoadKDString("门店采购入库单列表", "016061000001039", SubSystemType.SCM)));
                    ((IDynamicFormView)ListView).SetInnerTitle(new LocaleValue(ResManager.LoadKDString("门店采购入库单列表", "016061000001039", SubSystemType.SCM)));
                }
                //CGRKD
                else if ((this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "CGRKDLB"
                || (this.View.ParentFormView != null && (this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "CGRKD"))
                {
                    ((IDynamicFormView)ListView).SetFormTitle(new LocaleValue(ResManager.LoadKDString("采购入库单列表", "016061000001040", SubSystemType.SCM)));
                    ((IDynamicFormView)ListView).SetInnerTitle(new LocaleValue(ResManager.LoadKDString("采购入库单列表", "016061000001040", SubSystemType.SCM)));
                }
            }

            // Runs after the title choice, so the base filter preparation happens whichever branch
            // was taken.
            base.PrepareFilterParameter(e);
        }
        /// <summary>
        /// 当单据清单工具栏上菜单或按钮被点击时触发
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            // Adds nothing of its own; toolbar handling is entirely the base class's.
            base.AfterBarItemClick(e);
        }
        /// <summary>
        /// 获取列表选中行的ID
        /// </summary>
        /// <returns></returns>
        private string GetSelectedEntryParentId()
        {
            // The leading "0" keeps the result non-empty, so with no rows selected it returns just
            // "0".
            StringBuilder builder = new StringBuilder();
            builder.Append("0");
            // Each selected row adds a comma and its primary key, so keys 101 and 102 give
            // "0,101,102".
            for (int i = 0; i < this.ListView.SelectedRowsInfo.Count; i++)
            {
                builder.Append(",");
                builder.Append(this.ListView.SelectedRowsInfo[i].PrimaryKeyValue);
            }
            // Keys are joined as they are, with no quoting or duplicate removal.
            return builder.ToString();
        }
        #endregion 
    }
}
