/*
 * List plug-in for pick bills with three hooks. Unaudit is refused when SPPickMtrlServiceHelper
 * reports associated downstream bills for the selection. The TBIMPORT button calls
 * CreateMaterialUsed and refreshes the list on success. When the list opens with ListType 1 and a
 * CASEKey parameter, the query is narrowed by bill type id and the titles are changed.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.Common;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.CentralKitchen.ServiceHelper;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// 领料单列表插件
    /// </summary>
    public class SPPickMtrlList:AbstractListPlugIn
    {
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            var selectedRowsInfo = this.ListView.SelectedRowsInfo;
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "UNAUDIT":
                    // All selected primary keys go to the helper in one call, and a true result
                    // cancels the whole unaudit, not just the affected rows.
                    var isAssociatedUnAudit = SPPickMtrlServiceHelper.BillIsAssociatedUnAudit(this.Context, selectedRowsInfo.GetPrimaryKeyValues());
                    if (isAssociatedUnAudit)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("单据存在审核中或已审核的下游其他入库单，不能反审核，请先反审核关联的其他入库单！", "016017000001056", SubSystemType.SCM), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBIMPORT" :
                    var result = SPPickMtrlServiceHelper.CreateMaterialUsed(this.Context);
                    // A false result shows nothing and does not refresh.
                    if (result)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("导入成功！", "016017000001057", SubSystemType.SCM), MessageBoxType.Notice);
                        this.ListView.Refresh();
                    }
                    break;
            }
        }

        public override void PrepareFilterParameter(FilterArgs e)
        {
            // Other list types, and a missing or empty CASEKey, get no extra filter; the early
            // return also skips the base call below.
            if (this.ListView.OpenParameter.ListType == 1)
            {
                var caseType = Convert.ToString(this.View.OpenParameter.GetCustomParameter("CASEKey"));
                if (string.IsNullOrEmpty(caseType))
                {
                    return;
                }
                if (caseType == "JDLLDLB")
                {
                    this.ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("简单领料单列表", "016061000001201", SubSystemType.SCM)));
                    this.ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("简单领料单列表", "016061000001201", SubSystemType.SCM)));
                    // JDLLDLB keeps only rows whose FBILLTYPE equals the fixed id, while JDSCLLDLB
                    // or JDJGLLDLB keep every other type. Any other CASEKey adds no filter.
                    e.AppendQueryFilter(string.Format(" FBILLTYPE = '{0}' ", "584fb674619368"));
                }
                else if (caseType == "JDSCLLDLB" || caseType == "JDJGLLDLB")
                {
                    this.ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("简单加工领料单列表", "016061000001202", SubSystemType.SCM)));
                    this.ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("简单加工领料单列表", "016061000001202", SubSystemType.SCM)));
                    e.AppendQueryFilter(string.Format(" FBILLTYPE <> '{0}' ", "584fb674619368"));  //不是简单领料单的就是加工领料单
                }
            }
            base.PrepareFilterParameter(e);
        }
    }
}
