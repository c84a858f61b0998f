/*
 * Builds the header titles of an order-monitoring report from the report's custom filter. When a
 * stock organization is set, it looks up the localized names of those organizations. It then lists
 * the chosen out-stock lines and receiving stores, using "全部" when none are chosen, and formats
 * the begin-to-end date range. Filter values are read as strings through GetDataByKey, which comes
 * from OutStockRptCommon.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using System;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Extends OutStockRptCommon so it can use the inherited GetDataByKey helper and the temporary
    /// detail-table helpers.
    /// </summary>
    public class OrderMonitorRptCommon : OutStockRptCommon
    {

        /// <summary>
        /// 报表通用名称获取
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            var filterParameter = filter.FilterParameter.CustomFilter; ;
            ReportTitles _title = new ReportTitles();

            // Every title is added inside this branch, so when the filter has no stock
            // organization the returned ReportTitles holds no titles at all.
            if (this.GetDataByKey(filterParameter, "StockOrgId").Length > 0)
            {
                // Splits the value on commas, trims each part and keeps only parts that parse as
                // long, so the IN list holds only numbers; for example " 100, abc,200" becomes
                // "100,200".
                string org = string.Join(",", GetDataByKey(filterParameter, "StockOrgId").Split(',')
                    .Select(p => p.Trim())
                    .Where(p => { long id; return long.TryParse(p, out id); }));
                string sql = $"select FNAME from T_ORG_Organizations_L WHERE FORGID in ({org}) and FLOCALEID = {base.Context.UserLocale.LCID.ToString()}";
                var result = DBUtils.ExecuteDynamicObject(this.Context, sql);
                // Names come from the organization name table for the user's locale and are joined
                // with commas in the order the query returns them.
                string titleScope = string.Join(",", result.Select(p => CommonExpand.GetDynamicValue<string>(p, "FNAME", null)).ToList());
                _title.AddTitle("FOutStockOrg", titleScope);
                //出库线路范围

                var lines = filterParameter["OutStockLineId"] as DynamicObjectCollection;
                if (lines.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in lines)
                    {
                        // Each selected row holds a line object under OutStockLineId; its Name is
                        // appended with ';' and the last ';' is trimmed, so lines A and B give
                        // "A;B".
                        sb.Append(CommonExpand.GetDynamicValue<DynamicObject>(item, "OutStockLineId", null)["Name"].ToString() + ";");
                    }
                    _title.AddTitle("FOutStockLineScope", sb.ToString().TrimEnd(';'));
                }
                else
                {
                    _title.AddTitle("FOutStockLineScope", "全部");
                }

                //收货门店
                var dor = filterParameter["OrgId"] as DynamicObjectCollection;
                // Follows the same pattern as the out-stock lines: store names come from each
                // row's OrgId object, or "全部" is used when the collection is empty.
                if (dor.Count > 0)
                {
                    StringBuilder storeNames = new StringBuilder();
                    foreach (var item in dor)
                    {
                        storeNames.Append(CommonExpand.GetDynamicValue<DynamicObject>(item, "OrgId", null)["Name"].ToString() + ";");
                    }
                    _title.AddTitle("FStoreScope", storeNames.ToString().TrimEnd(';'));
                }
                else
                {
                    _title.AddTitle("FStoreScope", "全部");
                }
                //日期范围
                _title.AddTitle("FDayScope", Convert.ToDateTime(this.GetDataByKey(filterParameter, "BeginDate")).ToShortDateString() + "至" + Convert.ToDateTime(this.GetDataByKey(filterParameter, "EndDate")).ToShortDateString());
            }
            return _title;
        }

        protected string tmpRptTbl = string.Empty;

    }
}
