/*
 * Report-side plug-in with two private helpers. GetPKValue finds a bill's FID from its FBILLNO
 * through IQueryService. SetSumRowBackcolor shades rows of the FList grid whose FORDERBY is below
 * 100. OnLoad only defers to the base class.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [System.ComponentModel.Description("采购价格分析报表客户端插件")]
    public class PUR_SupplyPriceAnalysisRpt : AbstractSysReportPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

        }

        #region 获取表单ID
        /// <summary>
        /// 根据单据编号得到单据内码
        /// </summary>
        /// <param name="billNo"></param>
        /// <param name="FormID"></param>
        /// <returns></returns>
        private long GetPKValue(string billNo, string FormID)
        {
            long result = 0;//必须初始化，没有初始化可能会出错
            // A blank or whitespace-only bill number skips the query and returns 0, the same
            // result as a number with no match.
            if (billNo.Trim().Length > 0)
            {
                IQueryService queryService = ServiceFactory.GetService<IQueryService>(this.Context);
                // Single quotes are doubled before the number is placed into the filter text, e.g.
                // AB'1 becomes FBILLNO = 'AB''1'.
                QueryBuilderParemeter civilParam = new QueryBuilderParemeter()
                {
                    FormId = FormID,
                    SelectItems = SelectorItemInfo.CreateItems("FBILLNO,FID"),
                    FilterClauseWihtKey = string.Format(" FBILLNO = '{0}' ", billNo.Replace("'", "''"))
                };

                DynamicObjectCollection data = queryService.GetDynamicObjectCollection(this.Context, civilParam);
                if (data.Count > 0)
                {
                    // When several rows match, only the first row's FID is used.
                    result = Convert.ToInt64(data[0]["FID"].ToString());
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 汇总行背景色设置
        /// </summary>
        /// <param name="row">-1时为全部行</param>
        private void SetSumRowBackcolor(int row = -1)
        {
            EntryGrid ekGrid = this.View.GetControl<EntryGrid>("FList");
            bool isSum = false;

            // A row index covers just that row (row 3 gives initRow 3 and endRow 4); -1 widens the
            // range to every entry row of FList.
            int initRow = row;
            int endRow = initRow + 1;
            List<KeyValuePair<int, string>> dctRowCol = new List<KeyValuePair<int, string>>();
            if (row == -1)
            {
                initRow = 0;
                endRow = this.View.Model.GetEntryRowCount("FList");
            }
            for (int i = initRow; i < endRow; i++)
            {
                // A FORDERBY below 100 marks a summary row, e.g. 50 is shaded #CCCCCC while 150
                // gets an empty colour string.
                isSum = (Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i)) < 100) ? true : false;
                dctRowCol.Add(new KeyValuePair<int, string>(i, (isSum ? "#CCCCCC" : "")));
            }
            // All colours are sent to the grid in one call, one row/colour pair per row in the
            // range.
            ekGrid.SetRowBackcolor(dctRowCol);
        }
    }
}
