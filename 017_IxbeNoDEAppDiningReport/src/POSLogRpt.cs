/*
 * Builds a POS operation log report on the Kingdee report base class. ViewTable joins the log
 * table named by MainTable to users, organizations and log types, and wraps the result as the
 * derived table tmpTbl. QryString, GetFilterString and GetReportHeaders all refer to column names
 * of that derived table. Custom filter settings are mapped to tmpTbl columns, and the titles
 * summarize those settings. A subclass can change the source table by overriding MainTable.
 */
namespace IxbeNo.DE.App.Dining.Report
{
    using Kingdee.BOS;
    using Kingdee.BOS.Core.Report;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Resource;
    using IxbeNo.DE.Core.Report;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;

    [Description("餐饮日志帐表—服务端插件")]
    public class POSLogRpt : SimpleRptBase
    {
        protected override string Caption =>
            ResManager.LoadKDString("POS操作日志", "016032000000664", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]);

        /// <summary>
        /// FLogsID is the key column; it is also the first selected column and the first header.
        /// </summary>
        protected override string BillKeyFieldName =>
            "FLogsID";

        /// <summary>
        /// The SELECT keeps every log column through sl.* and adds aliases such as FUSERNO and
        /// FLogTypeId that the filter mapping uses. The user's LCID is appended as a number.
        /// Because the WHERE tests a column of the left-joined org name table, logs with no org
        /// name row in the user's locale drop out.
        /// </summary>
        protected override string ViewTable
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(" SELECT sl.*,su.FName AS FUserName,su.FNUMBER FUSERNO,sltl.FID as FLogTypeId,sltl.FName as FTYPENAME,too.FNUMBER AS FOrgNumber,tool.FName AS FOrgName");
                builder.AppendFormat(" FROM {0} sl LEFT JOIN T_SEC_USER su ON sl.FOperatorID=su.FUserID", this.MainTable);
                builder.Append(" LEFT JOIN T_ORG_ORGANIZATIONS too ON sl.ForgID=too.ForgID");
                builder.Append(" LEFT JOIN T_ORG_ORGANIZATIONS_L tool ON too.FOrgId=tool.ForgID");
                builder.Append(" LEFT JOIN SYS_LogType slt ON sl.FlogType=slt.FNumber");
                // Log type names are taken in the same locale as the org name.
                builder.Append(" LEFT JOIN sys_logType_L sltl ON slt.FID=sltl.FID AND sltl.FLocaleID=tool.FlocaleID");
                builder.AppendFormat(" WHERE tool.FlocaleID={0}", base.Context.UserLocale.LCID);
                return $"({builder.ToString()}) tmpTbl";
            }
        }

        /// <summary>
        /// Virtual so that a derived report can read rows of the same shape from another table.
        /// </summary>
        protected virtual string MainTable =>
            "SYS_logs";

        /// <summary>
        /// The list is comma-separated with no trailing comma, so a subclass can append ",Column"
        /// to it.
        /// </summary>
        protected override string QryString
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("FLogsID,");
                builder.Append("FOrgName,");
                builder.Append("FUserName,");
                builder.Append("FLogTime,");
                builder.Append("FTypeName,");
                builder.Append("FLogText,");
                builder.Append("FHostName,");
                builder.Append("FHostIP");
                return builder.ToString();
            }
        }

        /// <summary>
        /// The three lists are aligned by index: entry i gives the custom filter key, the tmpTbl
        /// column it tests and the comparison kind. For example, index 1 maps
        /// "BeginOperatorID,FNumber" to FUSERNO as BaseBegin, and index 2 maps the end operator to
        /// the same column as BaseEnd, so together they form a user number range. The two dates
        /// bound FLogTime in the same way. Adding a filter needs an entry in all three lists.
        /// </summary>
        protected override string GetFilterString(IRptParams filter)
        {
            List<string> list = new List<string> { "OrgId", "BeginOperatorID,FNumber", "EndOperatorID,FNumber", "LogType_ID", "BeginDate", "EndDate", "LogText", "HostName", "HostIP" };
            List<string> queryFields = new List<string> { "FOrgId", "FUSERNO", "FUSERNO", "FLogTypeId", "FLogTime", "FLogTime", "FLogText", "FHostName", "FHostIP" };
            List<FieldType> queryFieldsType = new List<FieldType> { FieldType.Enum, FieldType.BaseBegin, FieldType.BaseEnd, FieldType.Enum, FieldType.DateBegin, FieldType.DateEnd, FieldType.Text, FieldType.Text, FieldType.Text };
            return this.GetFilterString(filter, list, queryFields, queryFieldsType, true);
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // A missing or blank organization leaves the titles to the base class.
            if ((customFilter["OrgId"] == null) || string.IsNullOrWhiteSpace(customFilter["OrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles titles = new ReportTitles();
            // If the organization value reads as empty here, the titles object is returned with no
            // entries.
            if (this.GetDataByKey(customFilter, "OrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "BeginDate")))
                {
                    // Dates are parsed and shown in short date form, and a blank date adds no
                    // title.
                    titles.AddTitle("FTBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "EndDate")))
                {
                    titles.AddTitle("FTEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                }
                titles.AddTitle("FTHostName", this.GetTitle(customFilter, "HostName"));
                titles.AddTitle("FTHostIP", this.GetTitle(customFilter, "HostIP"));
                titles.AddTitle("FLogText", this.GetTitle(customFilter, "LogText"));
                // The operator title shows the range between the begin and end operator values.
                titles.AddTitle("FTOperatorID", this.GetObjRange(customFilter, "BeginOperatorID", "EndOperatorID", "FNumber", "Name"));
                titles.AddTitle("FTLogType", this.GetObjectTitle(customFilter, "LogType", "TypeName"));
            }
            return titles;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader result = new ReportHeader();
            // Each header key matches a QryString column. FLogsID is a bigint and is the only
            // header added with false as the last argument.
            result.AddChild("FLogsID", new LocaleValue(ResManager.LoadKDString("日志ID", "016032000000665", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlBigInt, false);
            result.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            result.AddChild("FUserName", new LocaleValue(ResManager.LoadKDString("操作用户", "016032000000666", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            result.AddChild("FLogTime", new LocaleValue(ResManager.LoadKDString("操作时间", "016032000000667", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            result.AddChild("FTypeName", new LocaleValue(ResManager.LoadKDString("操作场景", "016032000000668", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            result.AddChild("FLogText", new LocaleValue(ResManager.LoadKDString("操作描述", "016032000000669", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            result.AddChild("FHostName", new LocaleValue(ResManager.LoadKDString("机器名称", "016032000000670", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            result.AddChild("FHostIP", new LocaleValue(ResManager.LoadKDString("IP地址", "016032000000671", Kingdee.BOS.Resource.SubSystemType.TALNOVEL, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            return result;
        }
    }
}
