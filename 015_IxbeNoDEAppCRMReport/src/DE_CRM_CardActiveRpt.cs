/*
 * Builds a member card activity report from the card table and its journal. It first stages the
 * cards and their member, level, localized card name and creator organization into a temporary
 * table, then copies the display columns into the framework's report table.
 * BuilderReportSqlAndTempTable drives this: GetRptData names the staging table in the shared field
 * tmpRptTbl and returns its SELECT INTO, with GetWhere adding the filter conditions, and the
 * staging table is truncated after the copy. Initialize, GetReportTitles and GetReportHeaders set
 * report properties, title values and columns from the same custom filter object.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.App;
using IxbeNo.DE.Core.Report;

using System.ComponentModel;
using Kingdee.BOS.Resource;


#endregion

namespace IxbeNo.DE.App.CRM.Report
{

    [Description("会员卡活跃状况分析报表")]
    public class DE_CRM_CardActiveRpt : SysReportBaseService
	{
        /// <summary>
        /// Staging table name, set by GetRptData and then read by BuilderReportSqlAndTempTable for
        /// the final SELECT and the TRUNCATE; it stays empty until GetRptData has run.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        # region 界面初始化
        public override void Initialize()
        {
            this.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("会员卡活跃状况分析报表", base.Context.UserLocale.LCID);
            // Decimal precision mapping is set before base.Initialize runs, on the same
            // ReportProperty object.
            this.SetDecimalControl();
            base.Initialize();
        }
        #endregion
        #region 设置标题
        public override ReportTitles GetReportTitles(IRptParams filter)
	    {
            string fStopActiveState = "";
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Without a creator organization in the custom filter, none of the custom titles below
            // are produced and the base titles are used instead.
            if (customFilter["FCreatorOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FCreatorOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }

	        ReportTitles result = new ReportTitles();
            // The end date title is added only when a non-blank end date exists, shown in the
            // culture's short date form.
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
                result.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
            result.AddTitle("FStopDays",this.GetEnmString(filter, "FStopDays"));
            result.AddTitle("FCardRange", this.GetObjRange(customFilter, "FBeginCardNo", "FEndCardNo", "Number", "Name"));
            result.AddTitle("Fname", this.GetObjRange(customFilter, "FBeginName", "FEndName", "Number", "Name"));
            result.AddTitle("FGuestRange", this.GetObjRange(customFilter, "FBeginGuestNo", "FEndGuestNo", "Number", "Name"));
            // Codes 1, 2 and 3 match the activity cases built in GetWhere; any other value leaves
            // the title as an empty string.
            if (this.GetEnmString(filter, "FStopActiveState") == "1")
                fStopActiveState = "未进未出";
            else if(this.GetEnmString(filter, "FStopActiveState") == "2")
                fStopActiveState = "只进未出";
            else if(this.GetEnmString(filter, "FStopActiveState") == "3")
                fStopActiveState = "只出未进";
            result.AddTitle("FStopActiveState", fStopActiveState);
            return result;
		}
		#endregion
		#region 设置报表列头
		public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader reportHeader = new ReportHeader();
            // Each key here must match a column alias selected in GetRptFieldSql, because the
            // final SELECT writes exactly those names into the report table; the last five are
            // decimal columns.
            reportHeader.AddChild("FCreatorOrgName", new LocaleValue(ResManager.LoadKDString("开卡组织", "016024000000467", SubSystemType.K3, new object[0]),base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("会员编码", "016024000000468", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("会员名称", "016024000000469", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FGuestLevelName", new LocaleValue(ResManager.LoadKDString("会员级别", "016024000000470", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FCardNo", new LocaleValue(ResManager.LoadKDString("会员卡号", "016024000000471", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FCardSeriNo", new LocaleValue(ResManager.LoadKDString("卡身编号", "016024000000472", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FCURRENTBALANCE", new LocaleValue(ResManager.LoadKDString("卡当前余额", "016024000000473", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal,true);
            reportHeader.AddChild("FPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("本金余额", "016024000000474", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("赠送余额", "016024000000475", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FUSABLETOTALSCORE", new LocaleValue(ResManager.LoadKDString("可用积分", "016024000000476", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FUSABLEBALANCE", new LocaleValue(ResManager.LoadKDString("可用余额", "016024000000477", SubSystemType.K3, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return reportHeader;
        }
        #endregion
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // KSQL_SEQ is a format template from the base class; filling it with FCardNo DESC
            // gives the extra sequence column selected into tableName, so rows are numbered in
            // descending card number order.
            KSQL_SEQ = string.Format(KSQL_SEQ, " FCardNo DESC ");

            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("/*dialect*/");
            // GetRptData must be appended before the final SELECT is built, since it is what
            // assigns tmpRptTbl; both statements then run in the single Execute call below.
            strSql.AppendLine(GetRptData(filter));

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(GetRptFieldSql());
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", KSQL_SEQ, tableName, tmpRptTbl));
            DBUtils.Execute(base.Context, strSql.ToString());

            strSql.Clear();
            // Once the copy into tableName has run, the staging rows are no longer needed, so the
            // staging table is emptied in a second call.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(base.Context, strSql.ToString());
        }

        private string GetRptData(IRptParams filter)
        {
            var dbService = ServiceHelper.GetService<IDBService>();
            // Each call asks the database service for a fresh temporary table name and overwrites
            // the shared field with it.
            tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();

            // The inner query is wrapped as derived table a so the user filter string below can
            // refer to output aliases such as FGuestNo and FCardSeriNo.
            strSql.Append("SELECT * ");
            strSql.AppendLine(string.Format(" INTO {0}", tmpRptTbl));
            // DISTINCT removes duplicate rows from the joins; FUSABLEBALANCE is current balance
            // plus credit amount, for example 100 plus 50 credit gives 150. Guest, level and card
            // name joins are LEFT, so cards keep their row without them, while both organization
            // joins are INNER and drop cards whose creator or use organization is not found. Only
            // cards with document status 'C' are read, and every {0} is the user's locale id.
            strSql.Append(@"
                            FROM (
               SELECT  

               DISTINCT FGuestNo,G.FGuestName,O.FCreatorOrgId,O.FCreatorOrgNo,O.FCreatorOrgName
               ,Gc.fid,GC.FNUMBER FCardNo,FCardSeriNo
               ,GL.FGuestLevel,GL.FGuestLevelName
               ,GC.FCURRENTBALANCE,GC.FPRINCIPALBALANCE,GC.FPRESENTBALANCE,GC.FUSABLETOTALSCORE,GC.FCURRENTBALANCE+GC.FCreditAmount FUSABLEBALANCE
               ,GC.FFORBIDSTATUS FCardForbidState,G.FGuestForbidState FGuestForbidState 
                
                FROM T_CRM_GUESTCARD GC
                LEFT JOIN (SELECT A.FID,FNumber FGuestNo,FName FGuestName,FLEVELID FGuestLevel,FFORBIDSTATUS FGuestForbidState FROM T_CRM_GUEST A LEFT JOIN T_CRM_GUEST_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) G ON GC.FGUESTID=G.FID 
                LEFT JOIN (SELECT FENTRYID FGuestLevel,FDATAVALUE FGuestLevelName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='9d69a3b847634a2dbeec2bea1e8edd88')) GL ON G.FGuestLevel=GL.FGuestLevel
                LEFT JOIN (SELECT Fid,FLocaleID,FNAME FCardSeriNo FROM  T_CRM_GuestCard_L) AL ON GC.FID=AL.FID AND AL.FLocaleID={0}
                INNER JOIN (SELECT A.FORGID FCreatorOrgId,FNUMBER FCreatorOrgNo,FNAME FCreatorOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) O ON GC.FCREATEORGID=O.FCreatorOrgId   
				INNER JOIN  (select FORGID FUseOrgId from T_ORG_ORGANIZATIONS ) org on org.FUseOrgId=GC.FUSEORGID
                WHERE FDOCUMENTSTATUS='C'
                    ");
            // GetWhere returns conditions that each begin with AND, so they extend the WHERE
            // clause above directly.
            strSql.Append(string.Format(" {0} ", this.GetWhere(filter)));
            strSql.Append(" ) as a");

            // The framework's filter string is applied outside the derived table, against the
            // staged column names.
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                strSql.Append(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }
            
            // Every {0} placeholder in the built text is replaced with the user's LCID, and the
            // statement is returned in parentheses.
            return string.Format("({0}) ", string.Format(strSql.ToString(), base.Context.UserLocale.LCID));
        }

        /// <summary>
        /// Builds the AND-prefixed conditions for the staging query from the custom filter, and
        /// clears the quick filter on the passed filter object as a side effect.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder builder = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            var parentFilter = filter.GetParentReportFilter();
            // Organization ids go through ToIdList, so each comma-separated part must parse as a
            // long or a FormatException is thrown.
            if (GetDataByKey(customFilter, "FCreatorOrgId").Length > 0)
            {
                builder.AppendLine(string.Format(" AND O.FCreatorOrgId IN ({0}) ", ToIdList(customFilter["FCreatorOrgId"].ToString())));
            }
			if (GetDataByKey(customFilter, "FUseOrgId").Length > 0)
            {
                builder.AppendLine(string.Format(" AND org.FUseOrgId IN ({0}) ", ToIdList(customFilter["FUseOrgId"].ToString())));
            }
            // Card number bounds compare as strings, so the range is lexicographic; single quotes
            // are doubled, turning O'Neil into O''Neil. Either bound may be given alone for an
            // open range.
            if (GetDataByKey(customFilter,"FBeginCardNo").Length>0 && ((DynamicObject)customFilter["FBeginCardNo"])["Number"] != null)
            {
                builder.AppendLine(string.Format(" AND GC.FNUMBER >= '{0}' ", ((DynamicObject)customFilter["FBeginCardNo"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FEndCardNo").Length > 0 && ((DynamicObject)customFilter["FEndCardNo"])["Number"] != null)
            {
                builder.AppendLine(string.Format(" AND GC.FNUMBER <= '{0}' ", ((DynamicObject)customFilter["FEndCardNo"])["Number"].ToString().Replace("'", "''")));
            }
            // The name range applies to FCardSeriNo, which the query fills from the card's
            // localized name.
            if (GetDataByKey(customFilter, "FBeginName").Length > 0 && ((DynamicObject)customFilter["FBeginName"])["Name"] != null)
            {
                builder.AppendLine(string.Format(" AND FCardSeriNo >= '{0}' ", ((DynamicObject)customFilter["FBeginName"])["Name"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FEndName").Length > 0 && ((DynamicObject)customFilter["FEndName"])["Name"] != null)
            {
                builder.AppendLine(string.Format(" AND FCardSeriNo <= '{0}' ", ((DynamicObject)customFilter["FEndName"])["Name"].ToString().Replace("'", "''")));
            }
            // Member bounds read the GuestNo property of the selected object, unlike the card
            // bounds, which read Number.
            if (GetDataByKey(customFilter, "FBeginGuestNo").Length > 0 && ((DynamicObject)customFilter["FBeginGuestNo"])["GuestNo"] != null)
            {
                builder.AppendLine(string.Format(" AND FGuestNo >= '{0}' ", ((DynamicObject)customFilter["FBeginGuestNo"])["GuestNo"].ToString().Replace("'", "''")));
            }
            if(GetDataByKey(customFilter, "FEndGuestNo").Length>0 && ((DynamicObject)customFilter["FEndGuestNo"])["GuestNo"] != null)
            {
                builder.AppendLine(string.Format(" AND FGuestNo <= '{0}' ", ((DynamicObject)customFilter["FEndGuestNo"])["GuestNo"].ToString().Replace("'", "''")));
            }
            // With no activity state chosen, the else branch adds 1<>1 and the report comes back
            // empty.
            if (GetDataByKey(customFilter, "FStopActiveState").Length > 0)
            {
                string StopAciveDays = "";
                // With end date E and 30 stop days, the window is FDate >= DATEADD(DAY,-30,E) AND
                // FDate < E, so E itself is excluded. A null stop-day value converts to 0 and
                // gives an empty window, and without an end date no window is added, so the whole
                // journal is checked.
                if (GetDataByKey(customFilter, "FEndDate").Length > 0)
                    StopAciveDays = string.Format(" AND FDate>= DATEADD(DAY,-{1},'{0}') AND FDate < '{0}'", Convert.ToDateTime(customFilter["FEndDate"]).ToString("yyyy-MM-dd HH:mm:ss"), Convert.ToInt32(customFilter["FStopDays"]));

                switch (customFilter["FStopActiveState"].ToString())
                {
                    // Case 1 keeps cards with no journal row in the window; case 2 keeps cards
                    // with an 'A' row and no 'B' row; case 3 is the reverse. Any other code adds
                    // no activity condition.
                    case "1":
                        builder.AppendLine(string.Format(" AND not exists(SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE GC.FID=FGUESTCARDID {0}) ", StopAciveDays));
                        break;
                    case "2":
                        builder.AppendLine(string.Format(" AND  exists(SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE GC.FID=FGUESTCARDID AND FOPTYPE='A' AND FOPTYPE <>'B' {0} ) AND not exists(SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE GC.FID=FGUESTCARDID AND FOPTYPE='B' {0} ) ", StopAciveDays));
                        break;
                    case "3":
                        builder.AppendLine(string.Format(" AND  exists(SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE GC.FID=FGUESTCARDID AND FOPTYPE='B' AND FOPTYPE <>'A' {0} ) AND not exists(SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE GC.FID=FGUESTCARDID AND FOPTYPE='A' {0} ) ", StopAciveDays));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                builder.AppendLine(" AND 1<>1 ");
            }
            // Both forbid keys must hold a value, since ToString is called on them directly. When
            // the card flag is false, only cards with status 'A' remain.
            if (customFilter["FCardForbidState"].ToString().ToUpper() == "FALSE")
            {
                builder.AppendLine("AND GC.FFORBIDSTATUS = 'A' ");
            }
            if (customFilter["FGuestForbidState"].ToString().ToUpper() == "FALSE")
            {
                // ISNULL lets cards with no matched member pass the member forbid test.
                builder.AppendLine("AND isnull(G.FGuestForbidState,'A')='A' ");
            }
            // Clearing the quick filter string changes the shared filter object for any later use
            // of it.
            filter.FilterParameter.QuickFilterString = "";
            return builder.ToString();
        }

        /// <summary>
        /// 获取过滤字段信息
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {
            // Only these columns are copied from staging into the report table; ids and forbid
            // states stay in the staging table and must be added here and in the headers to be
            // shown.
            StringBuilder builder = new StringBuilder();

            builder.AppendLine(" FCreatorOrgName,FGuestNo,FGuestName,FGuestLevelName,FCardNo,FCardSeriNo,FCURRENTBALANCE,FPRINCIPALBALANCE,FPRESENTBALANCE,FUSABLETOTALSCORE,FUSABLEBALANCE ");

            return builder.ToString();
        }
        
        #region 关闭报表
		public override void CloseReport()
        {
            base.CloseReport();
        }
        #endregion

        #region 报表保留小数位
        protected void SetDecimalControl()
        {
            // The list is assigned to the property before the later Adds, but it is the same list
            // object, so all five amount columns map to the FAmountDecimal precision field.
            List<DecimalControlField> decimalList = new List<DecimalControlField>();
            DecimalControlField control = new DecimalControlField();
            control.ByDecimalControlFieldName = "FCURRENTBALANCE";
            control.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(control);
            this.ReportProperty.DecimalControlFieldList = decimalList;

            control = new DecimalControlField();
            control.ByDecimalControlFieldName = "FPRINCIPALBALANCE";
            control.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(control);

            control = new DecimalControlField();
            control.ByDecimalControlFieldName = "FPRESENTBALANCE";
            control.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(control);

            control = new DecimalControlField();
            control.ByDecimalControlFieldName = "FUSABLETOTALSCORE";
            control.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(control);

            control = new DecimalControlField();
            control.ByDecimalControlFieldName = "FUSABLEBALANCE";
            control.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(control);
        }
        #endregion

        /// <summary>
        /// Formats a range title as Number(Name)--Number(Name). With only one side set, the other
        /// side is left blank, so from 001 named X alone gives 001(X)--; with neither set it
        /// returns the localized "all" text. A missing name gives empty parentheses.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string str = string.Empty;
            if ((this.GetDataByKey(from, "Number").Length > 0) && (this.GetDataByKey(to, "Number").Length > 0))
            {
                str = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                str = str + "--";
                return (str + string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name")));
            }
            if (this.GetDataByKey(from, "Number").Length > 0)
            {
                str = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                return (str + "--");
            }
            if (this.GetDataByKey(to, "Number").Length > 0)
            {
                str = "--";
                return (str + string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name")));
            }
            return ResManager.LoadKDString("全部", "016053000000042", SubSystemType.K3, new object[0]);
        }

        /// <summary>
        /// Splits on commas, drops empty parts, trims and reparses each as a long, so "1, 2,,3"
        /// becomes "1,2,3"; any non-numeric part throws.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string part in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                list.Add(Convert.ToInt64(part.Trim()).ToString());
            }
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// Returns the value's text, or empty for a null object, null or whitespace value, or any
        /// exception such as an unknown key; GetWhere uses a non-empty result as a presence test.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string strData = string.Empty;
            try
            {
                if ((dy != null) && (dy[key] != null) && (!string.IsNullOrWhiteSpace(dy[key].ToString())))
                {
                    strData = dy[key].ToString();
                }
            }
            catch
            {
                strData = string.Empty;
            }
            return strData;
        }
    }

}
