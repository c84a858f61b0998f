/*
 * Filter dialog for the material receipt price change report. It gets its organization permission
 * and query helpers from MaterialReceiptPriceTransactionFilterCommon, and its AfterBindData and
 * TreeNodeClick overrides do nothing beyond calling the base, so the base platform handles all
 * binding and scheme-node behaviour.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Report.PlugIn
{
    #region 物料收货价格异动表——过滤插件
    [Description("物料收货价格异动表——过滤插件")]
    public class MaterialReceiptPriceTransactionFilter : MaterialReceiptPriceTransactionFilterCommon
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
        }

        /// <summary>
        /// Protected state open to subclasses; neither the constructor nor any method shown here
        /// fills or reads these two fields.
        /// </summary>
        protected List<long> lstRcvOrg = new List<long>();
        protected string selOrgId = string.Empty;
    }
    #endregion
}
