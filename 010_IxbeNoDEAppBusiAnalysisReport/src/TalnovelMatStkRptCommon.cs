using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 餐饮物料收发报表通用类(新): the base of the newer catering receipt and issue summary and detail
    /// (TalnovelMatStkSumRpt, TalnovelMatStkDetRpt): TalnovelStockRptCommon with their further options
    /// (a drill-down's parent filter text, opening rows hidden where nothing happened and nothing was
    /// held), titles before there are pages, flex values read as text, the page table's indexes and
    /// the build's own work tables.
    /// </summary>
    public class TalnovelMatStkRptCommon : TalnovelStockRptCommon
    {
        protected string ParentReportFilterString = string.Empty;
        protected bool _isFromSummary;
        protected bool _secondFilter;
        protected bool isNoHappenNoQCNoShow;
        /// <summary>The opening quantities come from the inventory accounting's stock.</summary>
        protected bool IsHsStockFields;
        private Dictionary<string, string> stockLocGroups;

        protected bool IsSplitPageByOrg
        {
            get { return !isNotSplitPageByOrg; }
        }

        protected override void SetFilter(IRptParams filter)
        {
            base.SetFilter(filter);
            DynamicObject shown = ShownFilter(filter);
            isNoHappenNoQCNoShow = Flag(shown, "NoHappenNoQCNoShow");
            IsHsStockFields = Flag(shown, "IsHsStockFields");
        }

        /// <summary>The titles of the page shown; none (an empty list) before there are pages.</summary>
        protected new ReportTitles BuildRptTitle(IRptParams filter)
        {
            return base.BuildRptTitle(filter) ?? new ReportTitles();
        }

        /// <summary>The name of an opening price source, as the stock daily report names them.</summary>
        protected string GetEnumName(Context ctx, string value)
        {
            return GetQCPriceSource(Convert.ToInt32(value));
        }

        /// <summary>An auxiliary property's values as "property:value", separated by ';'.</summary>
        protected new string GetAuxPropExtValues(Context ctx, long auxPropId)
        {
            return string.Join(";", base.GetAuxPropExtValues(ctx, auxPropId));
        }

        /// <summary>A stock location's values as "group:value;" of each flex group it has a value in.</summary>
        protected string GetStockLocExtValues(Context ctx, long stockLocId)
        {
            if (stockLocId <= 0) return string.Empty;
            if (stockLocGroups == null)
            {
                stockLocGroups = new Dictionary<string, string>();
                var numbers = new Dictionary<string, string>();
                GetAllFlexValues(ctx, ref stockLocGroups, ref numbers);
            }
            DynamicObject location = DBUtils.ExecuteDynamicObject(ctx, "SELECT * FROM T_BAS_FLEXVALUESDETAIL WHERE FID = @Id", null, null,
                System.Data.CommandType.Text, new SqlParam("@Id", KDDbType.Int64, stockLocId)).FirstOrDefault();
            if (location == null) return string.Empty;
            string locationText = string.Empty;
            foreach (var group in stockLocGroups.Where(g => location.DynamicObjectType.Properties.Contains(g.Key)))
            {
                string value = DBUtils.ExecuteScalar<string>(ctx, "SELECT FNAME FROM T_BAS_FLEXVALUESENTRY_L WHERE FENTRYID = @Entry AND FLOCALEID = @LocaleId", null,
                    new SqlParam("@Entry", KDDbType.Int64, Convert.ToInt64(location[group.Key])), new SqlParam("@LocaleId", KDDbType.Int32, ctx.UserLocale.LCID));
                if (!string.IsNullOrEmpty(value)) locationText += group.Value + ":" + value + ";";
            }
            return locationText;
        }

        /// <summary>The page table's indexes: by row and by material.</summary>
        protected void CreateRptTableIndex()
        {
            DBUtils.Execute(Context, string.Format("CREATE INDEX IG_{0} ON {0} (FGUID)", tmpRptTbl));
            DBUtils.Execute(Context, string.Format("CREATE INDEX IM_{0} ON {0} (FMATERIALID)", tmpRptTbl));
        }

        /// <summary>Drops the work tables the page's build made besides the page table.</summary>
        protected void DropBuilderSessionTempTable()
        {
            Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.IDBService>().DeleteTemporaryTableName(Context,
                new[] { tmpDetailRptTbl, tempAuxTableName, tempStockLocTableName }.Where(t => !string.IsNullOrEmpty(t)).ToArray());
            tmpDetailRptTbl = tempAuxTableName = tempStockLocTableName = string.Empty;
        }
    }
}
