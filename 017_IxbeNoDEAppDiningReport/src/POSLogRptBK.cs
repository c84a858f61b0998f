/*
 * Reuses the whole log report over an archive table. It overrides MainTable so that the inherited
 * ViewTable joins read sys_logsbk. It adds FBKDatetime, which reaches tmpTbl through sl.*, to the
 * selected columns and appends a matching datetime header after the inherited ones. Filters and
 * titles come unchanged from the base class.
 */
namespace IxbeNo.DE.App.Dining.Report
{
    using Kingdee.BOS;
    using Kingdee.BOS.Core.Report;
    using Kingdee.BOS.Resource;
    using System.ComponentModel;

    [Description("餐饮日志帐表归档—服务端插件")]
    public class POSLogRptBK : POSLogRpt
    {
        protected override string Caption =>
            ResManager.LoadKDString("POS操作日志归档", "016032000000672", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]);

        protected override string MainTable =>
            "sys_logsbk";

        protected override string QryString =>
            $"{base.QryString},{"FBKDatetime"}";

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader reportHeaders = base.GetReportHeaders(filter);
            reportHeaders.AddChild("FBKDatetime", new LocaleValue(ResManager.LoadKDString("归档时间", "016032000000673", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            return reportHeaders;
        }
    }
}
