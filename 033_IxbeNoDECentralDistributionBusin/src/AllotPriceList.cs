/*
 * Adapts the distribution price list's list view when it is opened with the custom parameter
 * IsFromPriceList set to "True". In that mode it appends a filter supplied by the caller, hides
 * most toolbar buttons, blocks row double-click, and turns the close button into an event raised
 * on the parent form. PrepareFilterParameter reads the open parameters and stores the mode flag
 * and the QueryPage key in fields. AfterBindData, BarItemClick and ListRowDoubleClick only read
 * those fields, so they act on the mode only after PrepareFilterParameter has set it.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("配送价目表列表插件")]
    public class AllotPriceList : AbstractListPlugIn
    {
        /// <summary>
        /// Key taken from the QueryPage open parameter and passed to the parent as the first
        /// CustomEvents argument on close; it stays empty if that parameter is absent.
        /// </summary>
        string sQueryPage = "";
        /// <summary>
        /// Price-list mode flag; it is false until PrepareFilterParameter reads IsFromPriceList.
        /// </summary>
        bool isPriceList = false;

        /// <summary>
        /// 绑定数据结束时，控制按钮显示
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // The toolbar is cut down only in price-list mode; otherwise the standard buttons stay
            // as bound.
            if (isPriceList == true)
            {
                View.GetMainBarItem("tbReturn").Visible = false;
                View.GetMainBarItem("tbSplitNew").Visible = false;  //新增
                View.GetMainBarItem("tbView").Visible = false;  //查看
                View.GetMainBarItem("tbModify").Visible = false;  //修改
                View.GetMainBarItem("tbDelete").Visible = false;  //删除
                View.GetMainBarItem("tbSplitSubmit").Visible = false;  //提交
                View.GetMainBarItem("tbSubmit").Visible = false;
                View.GetMainBarItem("tbSplitApprove").Visible = false;  //审核
                View.GetMainBarItem("tbSplitForbid").Visible = false;  //禁用
                View.GetMainBarItem("tbSplitAllocate").Visible = false;  //分配
                View.GetMainBarItem("tbSplitIssue").Visible = false;  //下推
                View.GetMainBarItem("tbSplitPrint").Visible = false;  //打印
                View.GetMainBarItem("tbInputAndOutPut").Visible = false;  //导入导出
                View.GetMainBarItem("tbInput").Visible = false;
                View.GetMainBarItem("tbAccessory").Visible = false;  //附件
                View.GetMainBarItem("tbSplitEffective").Visible = false;
                View.GetMainBarItem("tbPara").Visible = false;
                View.GetMainBarItem("tbSplitBussinessOpt").Visible = false;
            }
        }

        /// <summary>
        /// 过滤条件准备（是来自价目表的查询，过滤条件数据组织）
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);

            // Read from ListView's open parameter, while the later QueryPage and QueryFilter reads
            // go through View. A missing parameter leaves the flag unchanged.
            object objFlag = (this.ListView.OpenParameter as DynamicFormOpenParameter).GetCustomParameter("IsFromPriceList");
            if (objFlag != null)
            {
                // The comparison ignores case, so "true" or "TRUE" enables the mode, and any other
                // text such as "1" disables it.
                this.isPriceList = StringUtils.EqualsIgnoreCase(objFlag.ToString(), "True");
            }
            if (isPriceList == true)
            {
                object objQueryPage = this.View.OpenParameter.GetCustomParameter("QueryPage");
                if (objQueryPage != null)
                {
                    sQueryPage = objQueryPage.ToString();
                }

                //收集过滤条件
                object objFilter = this.View.OpenParameter.GetCustomParameter("QueryFilter");
                // A blank or whitespace-only filter is skipped, so no empty condition is appended.
                if (objFilter != null && !string.IsNullOrWhiteSpace(objFilter.ToString()))
                {
                    e.AppendQueryFilter(objFilter.ToString());
                }

            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // Upper-casing makes the match independent of the key's case, e.g. "tbClose" matches
            // TBCLOSE.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBCLOSE":
                    if (isPriceList == true)
                    {
                        IDynamicFormViewService view = this.View.ParentFormView as IDynamicFormViewService;
                        // Raises CloseWindowBySum on the parent view with sQueryPage as the key;
                        // e.Cancel then stops the list's own close handling.
                        view.CustomEvents(sQueryPage, "CloseWindowBySum", "");
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void ListRowDoubleClick(ListRowDoubleClickArgs e)
        {
            if (isPriceList == true)
            {
                // Suppresses the default double-click action while in price-list mode, in line
                // with the hidden view and modify buttons.
                e.Cancel = true;
            }
        }
    }
}
