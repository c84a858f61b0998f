/*
 * Narrows a return bill list to one side of a fixed bill type, based on the CASEKey open
 * parameter, and sets matching list titles. Only list type 1 is affected.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    ///
    /// 配送退货单列表插件
    ///
    [Description("配送退货单列表插件")]
    public class DistributionInputStockList : DEAbstractListPlugIn
	{
        ///
        /// 准备过滤参数，按打开参数设置列表标题和单据类型过滤
        ///
        public override void PrepareFilterParameter(FilterArgs e)
        {
            // Any list type other than 1 gets only the base filter, with no title or bill-type
            // condition.
            if (this.ListView.OpenParameter.ListType !=1)
            {
                base.PrepareFilterParameter(e);
                return;//非账户列表运行，仅处理账户列表数据
            }
            // A null parameter becomes an empty string, and the method then returns before adding
            // a filter.
            string strKey=Convert.ToString(this.View.OpenParameter.GetCustomParameter("CASEKey"));
            if (string.IsNullOrEmpty(strKey))
            {
                return;
            }
            // "PSTHDLB" keeps rows of the fixed bill type, and "XSTHDLB" keeps every other type.
            // The same ID is used in both, so the two lists split the rows. Any other key adds
            // nothing.
            if (strKey == "PSTHDLB")//配送退货单
            {
                this.ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("配送退货单列表", "016061000001023", SubSystemType.BOS)));
                this.ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("配送退货单列表", "016061000001023", SubSystemType.BOS)));
                e.AppendQueryFilter(string.Format(" FBILLTYPEID = '{0}' ", "4dab5950aad4424fbe8777d415d4e632"));
            }
            else if (strKey == "XSTHDLB")//销售退货单
            {
                this.ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("销售退货单列表", "016061000001024", SubSystemType.BOS)));
                this.ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("销售退货单列表", "016061000001024", SubSystemType.BOS)));
                e.AppendQueryFilter(string.Format(" FBILLTYPEID <> '{0}' ", "4dab5950aad4424fbe8777d415d4e632"));
            }
            base.PrepareFilterParameter(e);
        }
	}
}
