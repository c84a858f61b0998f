/*
 * Builds a member consumption ranking on the Kingdee BOS report service, totalled either per
 * member ("Guest") or per member card ("Card"), as picked by the FRGCOUNT filter value.
 * BuilderReportSqlAndTempTable first calls GetRptData or GetRptData2. Each of these puts a new
 * temporary table name into tmpRptTbl and returns an aggregating SELECT INTO whose conditions come
 * from GetWhere. It then appends a second SELECT that numbers those rows by the ranking column
 * into the platform's result table, runs both in one batch and truncates the intermediate table.
 * For each FRGCOUNT value, the columns declared in GetReportHeaders match the fields selected by
 * GetRptFieldSql or GetRptFieldSql2, so a column added to one side needs adding to the other.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// Report service for the consumption ranking. tmpRptTbl holds the intermediate table name set
    /// by GetRptData or GetRptData2 and is read later in the same BuilderReportSqlAndTempTable
    /// call, so it is per-call state shared between those methods.
    /// </summary>
    [Description("会员消费排行报表")]
    public class DE_CRM_ConsumeRankRpt : SysReportBaseService
    {
        /// <summary>
        /// 输出表名
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>
        /// Sets report properties and decimal control before handing over to the base
        /// initialisation, so the base class sees them already in place.
        /// </summary>
        public override void Initialize()
        {

            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("会员消费排行报表", this.Context.UserLocale.LCID);
            // Registers the precision rule for FPosBillAmt before base.Initialize runs.
            SetDecimalControl();
            base.Initialize();
        }

        /// <summary>
        /// 显示报表抬头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;
            // Without a creator organisation the base titles are returned unchanged. GetWhere
            // would then filter every row out anyway with "1<>1".
            if (filterObj["FCreatorOrgId"] == null || string.IsNullOrWhiteSpace(filterObj["FCreatorOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }

            ReportTitles titles = new ReportTitles();
            // GetDataByKey returns an empty string for null, missing or blank values, so a date
            // title is added only when that date was filled in; it is shown in the short date form
            // of the current culture.
            if (!string.IsNullOrWhiteSpace(GetDataByKey(filterObj, "FBeginDate")))
            {
                titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(filterObj, "FBeginDate")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(GetDataByKey(filterObj, "FEndDate")))
            {
                titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(filterObj, "FEndDate")).ToShortDateString());
            }

            // Each range title passes the begin key, end key, and the Number and Name property
            // names of the selected base-data objects to GetObjRange.
            titles.AddTitle("FCardRange", this.GetObjRange(filterObj, "FBeginCardNo", "FEndCardNo", "Number", "Name")); 
            titles.AddTitle("Fname", this.GetObjRange(filterObj, "FBeginName", "FEndName", "Number", "Name")); 
            titles.AddTitle("FGuestRange", this.GetObjRange(filterObj, "FBeginGuestNo", "FEndGuestNo", "Number", "Name")); 

            // The card state title is built from the FCardState filter entry through GetEnmString.
            titles.AddTitle("FCardState", this.GetEnmString(filter, "FCardState")); 
            return titles;
        }


        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader dh = new ReportHeader();
            var rr = filter.FilterParameter.ColumnInfo;
            var customParameters = filter.FilterParameter.CustomFilter;

            // FRGCOUNT decides the column set: "Guest" gives seven columns and "Card" gives ten.
            // Any other value leaves the header empty.
            var rptType = GetDataByKey(customParameters, "FRGCOUNT");

            switch (rptType) {
                case "Guest":
                    dh.AddChild("FRank", new LocaleValue(ResManager.LoadKDString("排名", "016024000000465", SubSystemType.POS),this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    dh.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("会员编码", "016024000000468", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
                    dh.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("会员名称", "016024000000469", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    dh.AddChild("FGuestLevelName", new LocaleValue(ResManager.LoadKDString("会员级别", "016024000000470", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    dh.AddChild("FDoneOrgName", new LocaleValue(ResManager.LoadKDString("消费组织", "016024000000492", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    dh.AddChild("FPosBillAmt", new LocaleValue(ResManager.LoadKDString("消费金额", "016024000000493", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                    dh.AddChild("FConsumeInteger", new LocaleValue(ResManager.LoadKDString("消费次数", "016024000000499", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
                    break;

                // The card layout repeats the guest columns and inserts card number, card body
                // number and card type between member level and consuming organisation, in the
                // order that GetRptFieldSql2 selects them.
                case "Card":
                    dh.AddChild("FRank", new LocaleValue(ResManager.LoadKDString("排名", "016024000000465", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    dh.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("会员编码", "016024000000468", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
                    dh.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("会员名称", "016024000000469", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    dh.AddChild("FGuestLevelName", new LocaleValue(ResManager.LoadKDString("会员级别", "016024000000470", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    dh.AddChild("FCardNo", new LocaleValue(ResManager.LoadKDString("会员卡号", "016024000000471", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
                    dh.AddChild("FCardSeriNo", new LocaleValue(ResManager.LoadKDString("卡身编号", "016024000000472", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
                    dh.AddChild("FGuestCardTypeName", new LocaleValue(ResManager.LoadKDString("卡类别", "016024000000473", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);


                    dh.AddChild("FDoneOrgName", new LocaleValue(ResManager.LoadKDString("消费组织", "016024000000492", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    dh.AddChild("FPosBillAmt", new LocaleValue(ResManager.LoadKDString("消费金额", "016024000000493", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                    dh.AddChild("FConsumeInteger", new LocaleValue(ResManager.LoadKDString("消费次数", "016024000000499", SubSystemType.POS), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

                    break;
            }
            return dh;
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            var customParameters = filter.FilterParameter.CustomFilter;
            // GetRankField only ever returns FConsumeInteger or FPosBillAmt, so the ranking column
            // is one of those two known names and never raw filter text.
            var rankType = GetRankField(GetDataByKey(customParameters, "FRGRank"));            //排行依据：消费金额/消费次数
            var rptType = GetDataByKey(customParameters, "FRGCOUNT");               //Card=按会员卡统计，Guest=按会员统计
            
            //拼接排名的相关SQL
            string seqSql = string.Format(KSQL_SEQ, string.IsNullOrEmpty(rankType) ? "FPosBillAmt DESC" : rankType + " DESC ");


            var strSql = new StringBuilder();
            // The dialect marker makes the batch run as native database SQL, which the SELECT
            // INTO, ROW_NUMBER and DATEADD syntax below depend on.
            strSql.AppendLine("/*dialect*/");
            // Calling GetRptData or GetRptData2 here is what assigns tmpRptTbl. It has to happen
            // before the FROM clause below is formatted with that name.
            if (rptType == "Guest")
            {
                strSql.AppendLine(this.GetRptData(filter));
            }
            else if (rptType == "Card")
            {
                strSql.AppendLine(this.GetRptData2(filter));
            }
           
            // The second statement reads the aggregated rows back from the intermediate table and
            // adds the rank and the KSQL_SEQ column.
            strSql.AppendLine(" SELECT "); 
            string sort = string.IsNullOrEmpty(rankType) ? "FPosBillAmt" : rankType;
            if (rptType == "Guest")
            {
                strSql.AppendLine(this.GetRptFieldSql(sort));
            }
            else if (rptType == "Card")
            {
                strSql.AppendLine(this.GetRptFieldSql2(sort)); 
            }
            // seqSql comes from the KSQL_SEQ template, formatted with the same descending ranking
            // order. The result is written INTO the table name supplied by the platform.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, tmpRptTbl));
            // Both statements run as one batch: the SELECT INTO for tmpRptTbl, then the ranking
            // SELECT INTO tableName.
            DBUtils.Execute(this.Context, strSql.ToString());

            strSql.Clear();
            // Once the rows are copied into tableName, the intermediate table is emptied.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(this.Context, strSql.ToString());
        }
        #region GetRptData 

        /// <summary>
        /// 创建临时表并返回写入数据的SQL
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetRptData(IRptParams filter)
        {
            // Each call asks the database service for a fresh temporary table name, so tmpRptTbl
            // changes on every report run.
            IDBService  iDBService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = iDBService.CreateTemporaryTableName(Context);

            var strSql = new StringBuilder();

            // "SELECT * INTO" creates the intermediate table with whatever columns the grouped
            // subquery produces.
            strSql.Append(@"SELECT * ");
            //临时表
            strSql.AppendLine(string.Format(" INTO {0}", tmpRptTbl));
            // Journal rows with FOPTYPE 'B' are joined to their consuming organisation, member,
            // level name, card and card-creating organisation. Organisation and card use inner
            // joins, so a row without a matching card or organisation drops out; member and level
            // use left joins and may come back null. Each {0} is replaced later with the user's
            // locale id, which selects the localised names.
            strSql.Append(@"
                            FROM (

                              SELECT 
			   
                FGuestNo,G.FGuestName,G.FGuestForbidState FGuestForbidState
               ,GL.FGuestLevel,GL.FGuestLevelName
               ,MIN(GC.FCardForbidState) FCardForbidState
               ,CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName 
               ,SUM(CF.FCONSUMEAMOUNT) FPosBillAmt 
               ,COUNT(distinct(CF.FPOSFLOWID)) FConsumeInteger
               
                FROM T_CRM_CARDJOURNALACCOUNT CF
                INNER JOIN (SELECT A.FORGID FDoneOrgId,FNUMBER FDoneOrgNo,FNAME FDoneOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) CFO ON CF.FOrgID=CFO.FDoneOrgId
                LEFT JOIN (SELECT A.FID,FNumber FGuestNo,FName FGuestName,FLEVELID FGuestLevel,FFORBIDSTATUS FGuestForbidState FROM T_CRM_GUEST A LEFT JOIN T_CRM_GUEST_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) G ON CF.FGUESTID=G.FID 
                LEFT JOIN (SELECT FENTRYID FGuestLevel,FDATAVALUE FGuestLevelName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='9d69a3b847634a2dbeec2bea1e8edd88')) GL ON G.FGuestLevel=GL.FGuestLevel
                INNER JOIN (SELECT A.FID,FNUMBER FCardNo,FNAME FCardSeriNo,FCARDTYPEID, FDOCUMENTSTATUS  FCardState,FFORBIDSTATUS FCardForbidState,FSTARTTIME,FENDTIME,FCREATEORGID,FACTIVEDATE FROM T_CRM_GuestCard A LEFT JOIN T_CRM_GuestCard_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) GC ON CF.FGuestCardID=GC.FID
                INNER JOIN (SELECT A.FORGID FCreatorOrgId,FNUMBER FCreatorOrgNo,FNAME FCreatorOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) O ON GC.FCREATEORGID=O.FCreatorOrgId
                 WHERE  CF.FOPTYPE='B' 
                    ");
            // GetWhere's conditions all begin with AND, so they chain onto the FOPTYPE condition
            // above. They reference aliases such as O, CFO and the card columns, which exist only
            // inside this subquery.
            strSql.Append(string.Format(" {0} ", this.GetWhere(filter)));

            // Totals are per member and consuming organisation. A member who spent in two
            // organisations gives two rows and two ranks. MIN picks one forbid state across all of
            // a member's cards.
            strSql.Append(@"
                            GROUP BY  
                FGuestNo,G.FGuestName,FGuestForbidState,GL.FGuestLevel,GL.FGuestLevelName
               ,CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName 
                        ) as a");


            // The platform filter string is applied to the grouped rows in the outer query, so it
            // can refer to aggregated columns such as FPosBillAmt.
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                strSql.Append(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }
            // Every {0} in the assembled text, including those in the joins, is substituted with
            // the user's LCID in a single pass. The statement is then wrapped in parentheses.
            return string.Format("({0}) ", string.Format(strSql.ToString(), this.Context.UserLocale.LCID));
        }

        private string GetRptData2(IRptParams filter)
        {
            // Same pattern as GetRptData: a new intermediate table name is stored in tmpRptTbl for
            // the caller to read back.
            IDBService iDBService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = iDBService.CreateTemporaryTableName(Context);

            var strSql = new StringBuilder();

            strSql.Append(@"SELECT * ");
            //临时表
            strSql.AppendLine(string.Format(" INTO {0}", tmpRptTbl));
            // Unlike the guest query, journal rows must also have FDOCUMENTSTATUS 'C'. The card
            // type name is added through a second assistant-data join on the card's FCARDTYPEID.
            strSql.Append(@"
                            FROM (

                              SELECT 
			    FCardNo,FCardSeriNo
               ,FGuestNo,G.FGuestName,G.FGuestForbidState FGuestForbidState
               ,GL.FGuestLevel,GL.FGuestLevelName
               ,GCL.FGuestCardType,GCL.FGuestCardTypeName,GC.FCardForbidState FCardForbidState       
               ,O.FCreatorOrgId,O.FCreatorOrgNo,O.FCreatorOrgName       
               ,CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName 
               , SUM(CF.FCONSUMEAMOUNT) FPosBillAmt 
                ,COUNT(distinct(CF.FPOSFLOWID)) FConsumeInteger

                FROM T_CRM_CARDJOURNALACCOUNT CF
                INNER JOIN (SELECT A.FORGID FDoneOrgId,FNUMBER FDoneOrgNo,FNAME FDoneOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) CFO ON CF.FOrgID=CFO.FDoneOrgId
                LEFT JOIN (SELECT A.FID,FNumber FGuestNo,FName FGuestName,FLEVELID FGuestLevel,FFORBIDSTATUS FGuestForbidState FROM T_CRM_GUEST A LEFT JOIN T_CRM_GUEST_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) G ON CF.FGUESTID=G.FID 
                LEFT JOIN (SELECT FENTRYID FGuestLevel,FDATAVALUE FGuestLevelName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='9d69a3b847634a2dbeec2bea1e8edd88')) GL ON G.FGuestLevel=GL.FGuestLevel
                INNER JOIN (SELECT A.FID,FNUMBER FCardNo,FNAME FCardSeriNo,FCARDTYPEID, FDOCUMENTSTATUS  FCardState,FFORBIDSTATUS FCardForbidState,FSTARTTIME,FENDTIME,FCREATEORGID,FACTIVEDATE FROM T_CRM_GuestCard A LEFT JOIN T_CRM_GuestCard_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) GC ON CF.FGuestCardID=GC.FID
                INNER JOIN (SELECT A.FORGID FCreatorOrgId,FNUMBER FCreatorOrgNo,FNAME FCreatorOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) O ON GC.FCREATEORGID=O.FCreatorOrgId
                LEFT JOIN (SELECT FENTRYID FGuestCardType,FDATAVALUE FGuestCardTypeName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='a5e912a75ed143d39d8eb68cb4008208')) GCL ON GC.FCARDTYPEID=GCL.FGuestCardType
                 WHERE CF.FDOCUMENTSTATUS='C'  and CF.FOPTYPE='B' 
                    ");
            // The conditions from GetWhere go in at the same place as in the guest query and use
            // the same aliases.
            strSql.Append(string.Format(" {0} ", this.GetWhere(filter)));

            // Grouping by card and by creator organisation gives one row per card and consuming
            // organisation. A member with three cards can therefore appear up to three times in
            // the ranking.
            strSql.Append(@"
                            GROUP BY  
               FCardNo,FCardSeriNo,FGuestNo,G.FGuestName,FGuestForbidState,GL.FGuestLevel,GL.FGuestLevelName
               ,GCL.FGuestCardType,GCL.FGuestCardTypeName,FCardForbidState        
               ,O.FCreatorOrgId,O.FCreatorOrgNo,O.FCreatorOrgName       
               ,CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName 
                        ) as a");


            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                strSql.Append(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }
            return string.Format("({0}) ", string.Format(strSql.ToString(), this.Context.UserLocale.LCID));
        }

        #endregion
        #region 参数过滤
        private string GetWhere(IRptParams filter)
        {
            #region 过滤参数
            // Builds a chain of " AND ..." conditions for the inner WHERE. A missing creator
            // organisation, consuming organisation or card state adds "1<>1", which makes the
            // report return no rows instead of every row.
            StringBuilder strSql = new StringBuilder();
            var customParameters = filter.FilterParameter.CustomFilter;

            var paretFilter = filter.GetParentReportFilter();

            // ToIdList keeps only numeric ids, so the IN list holds integers only. For example,
            // "100,abc,200" becomes "100,200".
            if (this.GetDataByKey(customParameters, "FCreatorOrgId").Length > 0)
            {
                strSql.AppendLine(string.Format(" AND O.FCreatorOrgId IN ({0}) ", ToIdList(customParameters["FCreatorOrgId"].ToString())));
            }
            else { strSql.AppendLine(" AND 1<>1 "); }


            if (this.GetDataByKey(customParameters, "FDoneOrgId").Length > 0)
            {
                strSql.AppendLine(string.Format(" AND CFO.FDoneOrgId IN ({0}) ", ToIdList(customParameters["FDoneOrgId"].ToString())));
            }
            else { strSql.AppendLine(" AND 1<>1 "); }

            // Only the date part of the filter is compared, and the begin date is inclusive.
            if (this.GetDataByKey(customParameters, "FBeginDate").Length > 0)
            {
                strSql.AppendLine(string.Format(" AND FDATE >= '{0}'", EscapeSql(customParameters["FBeginDate"].ToString())));
            }

            if (this.GetDataByKey(customParameters, "FEndDate").Length > 0)
            {
                // The end date is inclusive of its whole day: for end date D the condition is
                // FDATE earlier than D plus one day, so entries late on D still count.
                strSql.AppendLine(string.Format(" AND FDATE < DATEADD(DAY,1,'{0}') ", EscapeSql(customParameters["FEndDate"].ToString())));
            }

            // Range bounds come from the selected base-data object's Number. A bound whose object
            // has no Number is left out, so that side stays open.
            if (this.GetDataByKey(customParameters, "FBeginCardNo").Length > 0 && (customParameters["FBeginCardNo"] as DynamicObject)["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND FCardNo >= '{0}' ", EscapeSql((customParameters["FBeginCardNo"] as DynamicObject)["Number"].ToString())));
            }
            if (this.GetDataByKey(customParameters, "FEndCardNo").Length > 0 && (customParameters["FEndCardNo"] as DynamicObject)["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND FCardNo <= '{0}' ", EscapeSql((customParameters["FEndCardNo"] as DynamicObject)["Number"].ToString())));
            }
            // The name range compares FCardSeriNo against the selected object's Name, not its
            // Number.
            if (this.GetDataByKey(customParameters, "FBeginName").Length > 0 && (customParameters["FBeginName"] as DynamicObject)["Name"] != null)
            {
                strSql.AppendLine(string.Format(" AND FCardSeriNo >= '{0}' ", EscapeSql((customParameters["FBeginName"] as DynamicObject)["Name"].ToString())));
            }
            if (this.GetDataByKey(customParameters, "FEndName").Length > 0 && (customParameters["FEndName"] as DynamicObject)["Name"] != null)
            {
                strSql.AppendLine(string.Format(" AND FCardSeriNo <= '{0}' ", EscapeSql((customParameters["FEndName"] as DynamicObject)["Name"].ToString())));
            }
            // Member range bounds read the "GuestNo" property of the selected object.
            if (this.GetDataByKey(customParameters, "FBeginGuestNo").Length > 0 && (customParameters["FBeginGuestNo"] as DynamicObject)["GuestNo"] != null)
            {
                strSql.AppendLine(string.Format(" AND FGuestNo >= '{0}' ", EscapeSql((customParameters["FBeginGuestNo"] as DynamicObject)["GuestNo"].ToString())));
            }
            if (this.GetDataByKey(customParameters, "FEndGuestNo").Length > 0 && (customParameters["FEndGuestNo"] as DynamicObject)["GuestNo"] != null)
            {
                strSql.AppendLine(string.Format(" AND FGuestNo <= '{0}' ", EscapeSql((customParameters["FEndGuestNo"] as DynamicObject)["GuestNo"].ToString())));
            }

            // FCardState arrives as a comma-separated list. Each item is escaped and quoted, so
            // "A,C" becomes 'A','C' inside the IN clause.
            if (this.GetDataByKey(customParameters, "FCardState").Length > 0)
            {
                string[] arrStr = customParameters["FCardState"].ToString().Split(',');
                string strTemp = "";
                for (int i = 0; i < arrStr.Length; i++)
                {
                    if (i == 0)
                    {
                        strTemp = "'" + EscapeSql(arrStr[i]) + "'";
                    }
                    else
                    {
                        strTemp = strTemp + ",'" + EscapeSql(arrStr[i]) + "'";
                    }
                }
                strSql.AppendLine(string.Format(" AND FCardState IN ({0}) ", strTemp));
            }
            else { strSql.AppendLine(" AND 1<>1 "); }

            // When the forbid-state option reads "false" in any casing, only cards with forbid
            // state 'A' are kept. Any other value leaves all states in.
            if (customParameters["FCardForbidState"].ToString().ToUpper() == "FALSE")
            {
                strSql.AppendLine("AND FCardForbidState = 'A' ");
            }
            // The same rule applies to the member's own forbid state.
            if  (customParameters["FGuestForbidState"].ToString().ToUpper() == "FALSE")
            {
                strSql.AppendLine("AND FGuestForbidState = 'A' ");
            }


            // The quick filter string is cleared on the shared filter object, so later platform
            // processing of this run no longer applies it.
            filter.FilterParameter.QuickFilterString = "";

            #endregion 过滤参数
            return strSql.ToString();
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. Null gives an empty string.
        /// </summary>
        private string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        private string GetRankField(string value)
        {
            // The comparison ignores case, so "fconsumeinteger" also ranks by visit count. Null,
            // empty or any other value falls back to ranking by amount.
            if (string.Equals(value, "FConsumeInteger", StringComparison.OrdinalIgnoreCase))
            {
                return "FConsumeInteger";
            }
            return "FPosBillAmt";
        }

        private string ToIdList(string value)
        {
            List<string> ids = new List<string>();
            // Splits on commas and trims each part. Parts that do not parse as a 64-bit integer,
            // including overflowing numbers, are dropped silently.
            foreach (string part in value.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // When no part is valid the result is "0", so the IN clause still stays valid SQL.
            return ids.Count > 0 ? string.Join(",", ids) : "0";
        }
        #endregion

        /// <summary>
        /// 返回结构定义列
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql(string ranktype)
        {
            StringBuilder strSql = new StringBuilder();
            // ROW_NUMBER gives each row a distinct rank even when totals tie. The order among tied
            // rows is not fixed by this ORDER BY.
            strSql.AppendLine(" ROW_NUMBER() OVER ( ORDER BY " + ranktype + "  DESC ) FRank , ");
            strSql.AppendLine(" FGuestNo, ");
            strSql.AppendLine(" FGuestName, ");
            strSql.AppendLine(" FGuestLevelName, ");
            strSql.AppendLine(" FDoneOrgName, ");
            strSql.AppendLine(" FPosBillAmt, ");
            strSql.AppendLine(" FConsumeInteger ");          
            return strSql.ToString();
        }

        protected string GetRptFieldSql2(string ranktype)
        {
            StringBuilder strSql = new StringBuilder();
            // Same ranking expression as GetRptFieldSql, with the card number, card body number
            // and card type name columns added in header order.
            strSql.AppendLine(" ROW_NUMBER() OVER ( ORDER BY " + ranktype + "  DESC ) FRank , ");
            strSql.AppendLine(" FGuestNo, ");
            strSql.AppendLine(" FGuestName, ");
            strSql.AppendLine(" FGuestLevelName, ");
            strSql.AppendLine(" FCardNo, ");
            strSql.AppendLine(" FCardSeriNo, ");
            strSql.AppendLine(" FGuestCardTypeName, ");           
            strSql.AppendLine(" FDoneOrgName, ");
            strSql.AppendLine(" FPosBillAmt, ");
            strSql.AppendLine(" FConsumeInteger ");            
            return strSql.ToString();
        }


        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 设置金额小数处理
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalControlField = new List<DecimalControlField>();
            DecimalControlField posBillAmtDecimal = new DecimalControlField();
            // Ties the precision of FPosBillAmt to the value in a field named FDecimal. Initialize
            // calls this so the rule is set before the base report initialises.
            posBillAmtDecimal.ByDecimalControlFieldName = "FPosBillAmt";
            posBillAmtDecimal.DecimalControlFieldName = "FDecimal";            
            decimalControlField.Add(posBillAmtDecimal);
            this.ReportProperty.DecimalControlFieldList = decimalControlField;
        }

        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
            // Both ends present gives "Number(Name)--Number(Name)". Only one end gives a half-open
            // form, for example "A01(Alpha)--".
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = String.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
                result += String.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = String.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                // With only an upper bound, the text starts with "--" and then shows that bound.
                result = "--";
                result += String.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // With neither bound, the localised text for "all" is returned instead of an empty
                // range.
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.POS);
            }
            return result;
        }

        /// <summary>
        /// Returns the value's text, or an empty string when the object is null, the value is null
        /// or blank, or the indexer throws, for example for a key the object does not have. Callers
        /// can therefore test Length without checking for null.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = dy[key].ToString();
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }

    }
}
