/*
 * Holds the settings passed to POSServiceHelper.BackupLog. Each LogEventArgs names the key column
 * used to count and match rows, the live and backup tables, and the user parameter holding the
 * archive threshold. The two form ids name the main and backup log reports.
 */
namespace IxbeNo.DE.Dining.Report.PlugIn
{
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Metadata;
    using System;

    internal class POSConst
    {
        internal static readonly LogEventArgs PostRule = new LogEventArgs
        {
            PrimaryKey = "flogsId",
            LogTableName = "SYS_Logs",
            BakLogTableName = "SYS_LogsBK",
            BakRuleName = "POSLogBKRule"
        };
        internal const string MainLogForm = "DE_TALNOVEL_SysLogReport";
        internal const string BakLogForm = "DE_TALNOVEL_SysLogReportBK";
        /// <summary>
        /// SysRule targets the operate-log tables, while the toolbar shown archives with PostRule.
        /// </summary>
        internal static readonly LogEventArgs SysRule = new LogEventArgs
        {
            PrimaryKey = "fid",
            LogTableName = "t_bas_operateLog",
            BakLogTableName = "t_bas_operateLogBK",
            BakRuleName = FormConst.OperateLogBKRule
        };
    }
}

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    using System;

    internal class LogEventArgs : EventArgs
    {
        public string PrimaryKey { get; set; }

        public string LogTableName { get; set; }

        public string BakLogTableName { get; set; }

        public string BakRuleName { get; set; }
    }
}
