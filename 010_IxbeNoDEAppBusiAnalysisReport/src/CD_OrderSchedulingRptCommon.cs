/*
 * Shared base for the order-scheduling report. It holds the filter state and the staging-table
 * name that the report plugin fills in and reads, builds the report titles from the custom filter
 * and that state, and reads custom-filter values as trimmed-safe strings.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.App;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.FIN.Core;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 订货排班表服务器端插件
    /// </summary>
    public class CD_OrderSchedulingRptCommon : SysReportBaseService
    {

        /// <summary>
        /// Titles are added only when at least one org or one route is selected; otherwise an empty
        /// ReportTitles is returned. FDateScope uses arg.BeginDate and arg.EndDate, which the
        /// report build has replaced with the first and last dates found in the data.
        /// </summary>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            StringBuilder sw = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();

            var outStockLine = customFilter["OutStockLine"] as DynamicObjectCollection;
            string sOrderScope = string.Empty;
            string sDateScope = string.Empty;

            var orgs = customFilter["FOrgIdMul"] as DynamicObjectCollection;
            if (orgs.Count > 0 || outStockLine.Count() > 0)
            {
                // For report type "1" the scope lists the selected routes' names in the user's
                // locale. Any other type lists the selected orgs' names.
                if (arg.RptType == "1")
                {
                    if (outStockLine.Count() > 0)
                    {
                    sw.AppendLine(string.Format(@"select FID,FNAME from T_SCMS_DistributeRoute_L
                    WHERE FID in ({0})
                    AND FLOCALEID={1} ",
                       string.Join(",", outStockLine.Select(s => Convert.ToInt64(s["OutStockLine_Id"])).ToList()),
                       Context.UserLocale.LCID.ToString()));

                    var Name = DBUtils.ExecuteDataSet(this.Context, sw.ToString()).Tables[0];
                    // Names are joined with ';', so routes named North and South give
                    // "North;South". No rows gives an empty scope.
                    sOrderScope = Name.Rows.Count > 0 ? Name.Rows[0]["FNAME"].ToString() : string.Empty;
                    for (int i = 1; i < Name.Rows.Count; i++)
                    {
                        sOrderScope = string.Format("{0};{1}", sOrderScope, Name.Rows[i]["FNAME"].ToString());
                    }
                    }
                }
                else
                {
                    sOrderScope = string.Join(";", orgs.Select(x => (x["FOrgIdMul"] as DynamicObject)["Name"]));
                }


                title.AddTitle("FOrderScope", sOrderScope);

                sDateScope = string.Format("{0}~{1}", arg.BeginDate.ToShortDateString(), arg.EndDate.ToShortDateString());

                title.AddTitle("FRptType", arg.RptType);

                title.AddTitle("FDateScope", sDateScope);
            }
            return title;
        }

        /// <summary>
        /// Returns an empty string when the object is null or the value is null or whitespace.
        /// Callers can therefore compare or Trim the result without a null check.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Filter state shared across the plugin's methods. MaxCount sets the number of shop
        /// columns in the staging table, the insert DataTable, the final SELECT and the header.
        /// </summary>
        protected class filterArgs
        {
            public filterArgs(string rptType, int maxCount, DateTime beginDate, DateTime endDate)
            {
                RptType = rptType;
                MaxCount = maxCount;
                BeginDate = beginDate;
                EndDate = endDate;
            }

            public filterArgs()
            {

            }

            public string RptType { get; set; }

            public int MaxCount { get; set; }

            public DateTime BeginDate { get; set; }

            public DateTime EndDate { get; set; }
        }

        /// <summary>
        /// An empty name means no staging table has been created on this instance yet.
        /// </summary>
        protected string tmpRptGbTbl = string.Empty;

        protected filterArgs arg = new filterArgs();
    }
}
