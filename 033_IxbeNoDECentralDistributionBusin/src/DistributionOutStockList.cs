/*
 * Adjusts an outbound bill list. It filters rows by bill type according to CASEKey for list types
 * 1 and 3, and renames the price and amount columns in the distribution case. It also cancels a
 * push when the selected rows span several bill types. For one bill type, it trims the business
 * flow query targets to the receivable form. Before filtering, this view's CASEKey may be
 * overwritten based on the parent view's key.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    ///
    /// 配送出库单列表插件
    ///
    [Description("配送出库单列表插件")]
    public class DistributionOutStockList : DEAbstractListPlugIn
    {

        /// 
        /// 准备过滤参数，按打开参数设置列表标题和单据类型过滤
        /// 
        public override void PrepareFilterParameter(FilterArgs e)
        {
            // Unlike the other list plug-ins, both list type 1 and list type 3 are filtered here.
            if (this.ListView.OpenParameter.ListType != 1 && this.ListView.OpenParameter.ListType != 3)
            {
                base.PrepareFilterParameter(e);
                return;//非账户列表运行，仅处理账户列表数据
            }

            // When the parent view's CASEKey is "PSTHD", this view's own CASEKey is overwritten
            // with "PSCKDLB" before it is read below. That forces the distribution filter
            // regardless of the key the view was opened with. Other non-empty parent keys leave it
            // unchanged.
            if (this.View.ParentFormView != null && !ObjectUtils.IsNullOrEmpty(this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey")))
            {// 是从单据转换过来查看的配送出库单页面，此时需要按配送出库过滤
                if (((Object)this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey")).ToString() == "PSTHD")
                    this.View.OpenParameter.SetCustomParameter("CASEKey", "PSCKDLB");
            }
            string strKey= Convert.ToString(this.View.OpenParameter.GetCustomParameter("CASEKey"));//得到Open参数值
            if (string.IsNullOrEmpty(strKey))
            {
                return;
            }
            if (strKey == "PSCKDLB")//配送出库单
            {
                this.ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("配送出库单列表", "016061000001031", SubSystemType.BOS)));
                this.ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("配送出库单列表", "016061000001031", SubSystemType.BOS)));
                // "PSCKDLB" keeps rows whose bill type is in the two-ID list. "XSCKDLB" uses not
                // in with the same list, so the two views never share a row.
                e.AppendQueryFilter(string.Format(" FBILLTYPEID in {0} ", "('ee5d5daffb2b424a9fa831a46fac2d5a','5aa7b5ad43a3df')"));
            }
            else if (strKey == "XSCKDLB")//销售出库单
            {
                this.ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("销售出库单列表", "016061000001032", SubSystemType.BOS)));
                this.ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("销售出库单列表", "016061000001032", SubSystemType.BOS)));
                e.AppendQueryFilter(string.Format(" FBILLTYPEID not in {0} ", "('ee5d5daffb2b424a9fa831a46fac2d5a','5aa7b5ad43a3df')"));
            }
            base.PrepareFilterParameter(e);
        }
        /// 
        /// 创建列表列，配送出库时修改价格、金额列的标题
        /// 
        public override void ListCreateColumns(ListCreateColumnsEventArgs e)
        {
            // Headers change only for list type 1 opened with a parent view. Within that, this
            // view's key must be "PSCKDLB" or the parent's key must be "PSCKD". A null key on
            // either view compares as an empty string.
            if (this.ListView.OpenParameter.ListType == 1 &&       
             ((IDynamicFormView)this.ListView).ParentFormView != null)
            {
                if ((this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : ((Object)this.View.OpenParameter.GetCustomParameter("CASEKey")).ToString()) == "PSCKDLB" ||
                  (((IDynamicFormView)this.ListView).ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : ((Object)((IDynamicFormView)this.ListView).ParentFormView.OpenParameter.GetCustomParameter("CASEKey")).ToString()) == "PSCKD")//得到Open参数值
                {
                    // Find returns the first column whose dataIndex matches, or null when the
                    // column is absent. In that case the header is left as it was.
                    object Item = e.Columns.Find(s => (s as JSONObject)["dataIndex"].ToString() == "FTaxNetPrice");
                    if (Item != null)
                    {
                        (Item as JSONObject)["header"] = "配送价";
                    }

                    // The replacement headers are fixed strings written straight into the column
                    // JSON, without a resource lookup.
                    object Item1 = e.Columns.Find(s => (s as JSONObject)["dataIndex"].ToString() == "FAmount");
                    if (Item1 != null)
                    {
                        (Item1 as JSONObject)["header"] = "配送金额";
                    }
                }
            }
            // The base runs after the headers are edited.
            base.ListCreateColumns(e);
        }

        ///
        /// 列表插件按钮点击事件
        ///
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The base handler runs first. The check below can still cancel the click afterwards.
            base.BarItemClick(e);

            // The bill-type check runs only for the push toolbar item, compared
            // case-insensitively, and only when more than one primary key is selected.
            if (e.BarItemKey.ToUpperInvariant() == "TBBUSINESSPUSH" && this.ListView.SelectedRowsInfo.GetPrimaryKeyValues().Length > 1)
            {
                // ToLookup groups the selected rows by BillTypeID, so Count is the number of
                // distinct bill types. For example, rows of types A, A, B give 2 groups, so the
                // push is cancelled and the error is shown.
                var entries = this.ListView.SelectedRowsInfo.Cast<ListSelectedRow>().ToLookup(obj => obj.BillTypeID);
                if (entries.Count > 1)
                {
                    e.Cancel = true;
                    this.ListView.ShowErrMessage(ResManager.LoadKDString("不能同时选择多单据类型下推！", "016061000000929", SubSystemType.BOS));
                    return;
                }
            }
        }

        ///列表插件业务新建操作界面显示前
        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            // The target list is trimmed only for a business flow query started on a current row
            // of the one fixed bill type. Other cases keep the list the base produced.
            base.OnShowConvertOpForm(e);
            //仅保留应收单选项
            if (ListView.CurrentSelectedRowInfo.BillTypeID == "5aa7b5ad43a3df" && e.ConvertOperation == FormOperationEnum.BusinessFlowQuery)
            {
                // If Bills is not a List of ConvertBillElement, the cast gives null and nothing is
                // changed. Otherwise only AR_receivable targets are kept, matched
                // case-insensitively; with no match the list becomes empty.
                var billTypes = e.Bills as List<ConvertBillElement>;
                if (billTypes != null && billTypes.Count > 0)
                {
                    e.Bills = billTypes.Where(c => c.FormID.Equals("AR_receivable", StringComparison.OrdinalIgnoreCase)).ToList();
                }
            }
        }
    }
}
