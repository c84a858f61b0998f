/*
 * Defines the card operation journal report on top of CardJournalRpt by supplying the SQL source,
 * selected columns, filter mapping, titles, column headers, decimal rules and totals that the base
 * report class works with. ViewTable builds one row per journal entry with document status 'C',
 * adds card, guest, organization, bill type and operation type details, and computes signed
 * principal, present and score changes. QryString selects columns from that derived table by the
 * aliases defined in the SQL. GetReportHeaders, DecimalControlList and GetSummaryColumnInfo use
 * the same aliases, so renaming a column in the SQL means changing it in each of these members.
 * GetFilterString either reuses a parent report's quick filter or maps this report's own filter
 * fields onto view columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Util;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary> 
    /// 会员卡操作流水报表
    /// </summary> 
    [Description("会员卡操作流水报表")]
    public class CardOptJournalRpt : CardJournalRpt
    {
        /// <summary>
        /// Report caption, loaded through ResManager by its resource ID in the CRM subsystem.
        /// </summary>
        protected override string Caption
        {
            get
            {
                return ResManager.LoadKDString("会员卡操作流水报表", "016024000000488", SubSystemType.CRM);
            }
        }

        /// <summary>
        /// Key column of the report rows; FID here is the journal entry ID, selected as CF.FID in
        /// ViewTable, so it must stay in both the SQL and QryString.
        /// </summary>
        protected override string BillKeyFieldName
        {
            get { return "FID"; }
        }

        /// <summary>
        /// Each change column takes the manual adjustment amount when it is nonzero. Otherwise it
        /// takes the income amount when that is nonzero, and otherwise the negated expense. For
        /// example, with FMODUPRINCIPALAMT 0, FREALFILLINGAMOUNT 0, FRELCONSUMEAMOUNT 30 and
        /// FACTUALREFUNDAMOUNT 5, FPricipalChange is -35. With FREALFILLINGAMOUNT 100 it is 100,
        /// whatever the consumption on the same row. Present and score changes follow the same
        /// pattern with their own columns.
        /// </summary>
        protected override string ViewTable
        {
            get
            {
                // Bill type, done organization, guest card and card creator organization are inner
                // joins, so a journal row lacking any of these matches drops out of the report.
                // Guest, guest level, card type and operation type are left joins and leave nulls
                // instead. Localized names are read at the fixed locale ID 2052, whatever the
                // user's locale. FDecimal is the constant 2 on every row. FGuestForbidState turns
                // the status letter into a number by ASCII difference: 'A' gives 0 and 'B' gives
                // 1.
                string viewTable = @"SELECT FGUESTCARDID,FCardNo,FCardSeriNo--,FCARDNUMBER --,w.FWaiterID,w.FWaiterNo,w.FWaiterName
,FGuestNo,G.FGuestName,FGuestForbidState, FCardState, FCardForbidState,FCardFreezeState, FCardRptLostState,
GL.FGuestLevel,GL.FGuestLevelName,GCL.FGuestCardType,GCL.FGuestCardTypeName,GC.FSTARTTIME,GC.FENDTIME,GC.FACTIVEDATE,
O.FCreatorOrgId,O.FCreatorOrgNo,O.FCreatorOrgName,CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName,
FDATE,CFOPT.FOptType,CFOPT.FOptTypeName,CF.FID,FBILLNO,CFBT.FBILLFORMID FFormId
,CF.FShopday,CF.FPOSFLOWID,CF.FPosBillAmt,CFBT.FBILLTYPEID,CFBT.FBILLTYPENAME,
CFBT.FBILLNAME,CF.FLASTPRINCIPALBALANCE,CF.FLASTPRESENTBALANCE,CF.FLASTUSABLETOTALSCORE,
case when FMODUPRINCIPALAMT <> 0 then  FMODUPRINCIPALAMT
	 else (case when  CF.FREALFILLINGAMOUNT <> 0 then +( CF.FREALFILLINGAMOUNT) else -(CF.FRELCONSUMEAMOUNT+CF.FACTUALREFUNDAMOUNT) end)
	 end FPricipalChange,
case when FMODUPRESENTAMT <> 0 then FMODUPRESENTAMT
	 else (case when  CF.FPRESENTAMOUNT <>0 then  CF.FPRESENTAMOUNT else -( CF.FPRESENTCONSUMEAMOUNT) end )
	 end FPresentChange,
case when FMODUSCORE <>0 then FMODUSCORE
	 else (case when CF.FPOINTDECIMAL <>0 then CF.FPOINTDECIMAL else -(CF.FDEDUCTIONDECIMAL) end)
	 end FScoreChange,
--case when FMODUPRINCIPALAMT>0 then FMODUPRINCIPALAMT else CF.FREALFILLINGAMOUNT 	end FREALFILLINGAMOUNT, --本金收入
--case when FMODUPRESENTAMT>0 then FMODUPRESENTAMT else CF.FPRESENTAMOUNT end FPRESENTAMOUNT,		--赠金收入
--case when FMODUSCORE>0 then FMODUSCORE else CF.FPOINTDECIMAL end FPOINTDECIMAL,				--积分收入
--case when FMODUPRINCIPALAMT<0 then FMODUPRINCIPALAMT 	else CF.FRELCONSUMEAMOUNT+CF.FACTUALREFUNDAMOUNT end FRELCONSUMEAMOUNT,  --本金支出
--case when FMODUPRESENTAMT<0 then FMODUPRESENTAMT else CF.FPRESENTCONSUMEAMOUNT end FPRESENTCONSUMEAMOUNT,				--赠金支出
--case when FMODUSCORE<0 then FMODUSCORE else CF.FDEDUCTIONDECIMAL end FDEDUCTIONDECIMAL,					--积分支出

CF.FCURRENTBALANCE,CF.FPRINCIPALBALANCE,CF.FPRESENTBALANCE,CF.FUSABLETOTALSCORE,2 FDecimal  
FROM T_CRM_CARDJOURNALACCOUNT CF
--Left join (Select FUserID FWaiterID,FName FWaiterName,FNumber FWaiterNo from T_SEC_USER) w on CF.FWaiter = w.FWaiterID 
INNER JOIN (SELECT A.FBILLTYPEID,AL.FNAME FBILLTYPENAME,A.FBILLFORMID,B.FNAME FBILLNAME 
			FROM T_BAS_BILLTYPE A INNER JOIN T_BAS_BILLTYPE_L AL ON A.FBILLTYPEID=AL.FBILLTYPEID AND AL.FLOCALEID=2052 
			INNER JOIN T_META_OBJECTTYPE_L B ON A.FBILLFORMID=B.FID AND B.FLOCALEID=2052
		) CFBT ON CF.FBillTypeID=CFBT.FBILLTYPEID 
LEFT JOIN (SELECT A.FENUMID,FVALUE FOptType,FCAPTION FOptTypeName FROM T_META_FORMENUMITEM A INNER join T_META_FORMENUMITEM_L AL ON A.FENUMID=AL.FENUMID AND AL.FLocaleID=2052 
			WHERE A.FENUMID IN (SELECT FENUMID FROM T_META_FORMENUMITEM WHERE FID ='f887c583-ef32-48ed-8204-922dd07f3091')
		) CFOPT ON CF.FOptype=CFOPT.FOptType 
INNER JOIN (SELECT A.FORGID FDoneOrgId,FNUMBER FDoneOrgNo,FNAME FDoneOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID=2052
		) CFO ON CF.FOrgID=CFO.FDoneOrgId 

INNER JOIN (SELECT A.FID,FNUMBER FCardNo,FNAME FCardSeriNo,FCARDTYPEID,
			FDOCUMENTSTATUS  FCardState,
			FFORBIDSTATUS FCardForbidState,
			FFREEZESTATUS FCardFreezeState,
			FRPTLOSTSTATUS FCardRptLostState,
			FSTARTTIME,FENDTIME,FCREATEORGID,FACTIVEDATE,FUSEORGID 
			FROM T_CRM_GuestCard A 
			LEFT JOIN T_CRM_GuestCard_L AL ON A.FID=AL.FID AND AL.FLocaleID=2052
		) GC ON CF.FGuestCardID=GC.FID 

INNER JOIN (SELECT A.FORGID FCreatorOrgId,FNUMBER FCreatorOrgNo,FNAME FCreatorOrgName 
			FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID=2052
		) O ON GC.FCREATEORGID=O.FCreatorOrgId 
LEFT JOIN (SELECT A.FID,FNumber FGuestNo,FName FGuestName,FLEVELID FGuestLevel,
			Ascii(FFORBIDSTATUS)-Ascii('A') FGuestForbidState 
			FROM T_CRM_GUEST A LEFT JOIN T_CRM_GUEST_L AL ON A.FID=AL.FID AND AL.FLocaleID=2052
		) G ON CF.FGUESTID=G.FID  
LEFT JOIN (SELECT FENTRYID FGuestLevel,FDATAVALUE FGuestLevelName 
			FROM T_BAS_ASSISTANTDATAENTRY_L 
			WHERE FLOCALEID=2052 AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='9d69a3b847634a2dbeec2bea1e8edd88')
		) GL ON G.FGuestLevel=GL.FGuestLevel 
LEFT JOIN (SELECT FENTRYID FGuestCardType,FDATAVALUE FGuestCardTypeName 
			FROM T_BAS_ASSISTANTDATAENTRY_L 
			WHERE FLOCALEID=2052 AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='a5e912a75ed143d39d8eb68cb4008208')
		) GCL ON GC.FCARDTYPEID=GCL.FGuestCardType
		WHERE CF.FDOCUMENTSTATUS='C' ";
                // The result is a parenthesized subquery aliased tmpTbl, so it can only be placed
                // where SQL accepts a table source, and outer references must use the aliases
                // defined inside.
                return string.Format("({0}) tmpTbl", viewTable);
            }
        }

        /// <summary>
        /// Comma-separated column list read from tmpTbl; every name must exist as an alias in
        /// ViewTable or the query fails. FDecimal is selected so the decimal control entries can
        /// read it. FID, FFormId, FBILLTYPEID, FBILLTYPENAME, FSTARTTIME and FENDTIME are selected
        /// although GetReportHeaders builds no column for them.
        /// </summary>
        protected override string QryString
        {
            get
            {
                StringBuilder qrystr = new StringBuilder();
                qrystr.Append(" FID");
                qrystr.Append(",FCardNo");
                qrystr.Append(",FCardSeriNo");
                qrystr.Append(",FGuestNo");
                qrystr.Append(",FGuestName");
                qrystr.Append(",FGuestLevelName");
                qrystr.Append(",FGuestCardTypeName");
                qrystr.Append(",FSTARTTIME");
                qrystr.Append(",FENDTIME");
                qrystr.Append(",FCreatorOrgName");
                qrystr.Append(",FACTIVEDATE");
                qrystr.Append(",FDoneOrgName");
                qrystr.Append(",FDATE");
                qrystr.Append(",FOptTypeName");
                qrystr.Append(",FFormId");
                qrystr.Append(",FBILLNAME");
                qrystr.Append(",FBILLTYPEID");
                qrystr.Append(",FBILLTYPENAME");
                qrystr.Append(",FBILLNO");
                qrystr.Append(",FShopday");
                qrystr.Append(",FPOSFLOWID");
                qrystr.Append(",FPosBillAmt");
                qrystr.Append(",FLASTPRINCIPALBALANCE");
                qrystr.Append(",FLASTPRESENTBALANCE");
                qrystr.Append(",FLASTUSABLETOTALSCORE");
                qrystr.Append(",FPricipalChange");
                qrystr.Append(",FPresentChange");
                qrystr.Append(",FScoreChange");
                qrystr.Append(",FCURRENTBALANCE");
                qrystr.Append(",FPRINCIPALBALANCE");
                qrystr.Append(",FPRESENTBALANCE");
                qrystr.Append(",FUSABLETOTALSCORE");
                qrystr.Append(",FDecimal");
                return qrystr.ToString();
            }
        }

        /// 获取过滤条件
        protected override string GetFilterString(IRptParams filter)
        {
            FilterParameter dynamicFilter = filter.GetParentReportFilter();
            string addFilter;

            // When GetParentReportFilter returns a filter with a non-blank quick filter string,
            // that string is reused. It is joined with And to the condition GetSingleByKey builds
            // from the current parent row's FCardNo, and this report's own filter fields are not
            // consulted.
            if ((dynamicFilter != null) && !string.IsNullOrWhiteSpace(dynamicFilter.QuickFilterString))
            {
                Dictionary<string, object> currentRow = filter.GetParentReportCurrentRow();
                string key = this.GetSingleByKey(currentRow, "FCardNo");
                addFilter = string.Format("{0} And {1}", dynamicFilter.QuickFilterString, key);
                // CustomParams is emptied before returning, so later reads of filter.CustomParams
                // in this request see an empty collection.
                filter.CustomParams.Clear();
                return addFilter;
            }

            // The three lists are read in parallel by index, so each must keep 19 entries in the
            // same order: the nth filter field maps to the nth view column and is compared as the
            // nth FieldType. Example: index 2, FBeginDate, targets FDATE as BeginDate, and index
            // 3, FEndDate, targets FDATE again as EndDate, which gives a date range on one column.
            List<string> lstFilter = new List<string>()
            {
                "FCreatorOrgId",
                "FDoneOrgId",
                "FBeginDate",
                "FEndDate",
                "FBeginCardNo,Number",
                "FEndCardNo,Number",
                "FBeginGuestNo,GuestNo",
                "FEndGuestNo,GuestNo",
                "FBeginShopDay",
                "FEndShopDay",
                "FBeginPosBillNo",
                "FEndPosBillNo",
                "FCardState",
                "FOptType",
                "FCardForbidState",
                "FCardFreezeState",
                "FCardRptLostState",
                "FNoCurrentBalance",
                "FCurrentAmt"
            };
            // FNoCurrentBalance pairs with FCurrentBalance. The last entry names three change
            // columns in one string and pairs with FCurrentAmt as a Decimal. Filter entries such
            // as "FBeginCardNo,Number" carry a second part after the comma, which reaches the base
            // method unchanged.
            List<string> lstTable = new List<string>()
            {
                "FCreatorOrgId",
                "FDoneOrgId","FDATE","FDATE",
                "FCardNo","FCardNo",
                "FGuestNo","FGuestNo",
                "FShopday","FShopday",
                "FPOSFLOWID","FPOSFLOWID",
                "FCardState",
                "FOptType",
                "FCardForbidState",
                "FCardFreezeState",
                "FCardRptLostState",
                "FCurrentBalance",
                "FPricipalChange,FPresentChange,FScoreChange"
            };
            // Range bounds come as Begin/End pairs on the same column. Inserting or removing an
            // entry in one list without the other two shifts every later mapping.
            List<FieldType> lstType = new List<FieldType>()
            {
                FieldType.Number,
                FieldType.Number,
                FieldType.BeginDate,
                FieldType.EndDate,
                FieldType.BeginString,
                FieldType.EndString,
                FieldType.BeginString,
                FieldType.EndString,
                FieldType.BeginDate,
                FieldType.EndDate,
                FieldType.BeginString,
                FieldType.EndString,
                FieldType.List,
                FieldType.List,
                FieldType.List,
                FieldType.List,
                FieldType.List,
                FieldType.Decimal,
                FieldType.Decimal
            };
            // The base overload of GetFilterString turns the three aligned lists into the
            // condition string returned here.
            return this.GetFilterString(filter, lstFilter, lstTable, lstType, true);
        }

        /// <summary>
        /// Without a creator organization in the custom filter, the titles come from the base
        /// class. Otherwise the titles built here replace them entirely rather than adding to them.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dynamicFilter = filter.FilterParameter.CustomFilter;
            if ((dynamicFilter["FCreatorOrgId"] == null) || string.IsNullOrWhiteSpace(dynamicFilter["FCreatorOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles reportTitles = new ReportTitles();
            // Each date title is added only when the filter holds a non-blank value, and it is
            // shown as a short date in the current culture. A value that Convert.ToDateTime cannot
            // parse makes it throw.
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynamicFilter, "FBeginDate")))
                reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dynamicFilter, "FBeginDate")).ToShortDateString());
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynamicFilter, "FEndDate")))
                reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dynamicFilter, "FEndDate")).ToShortDateString());
            // Card and guest range titles are added whether or not a range was entered.
            // GetObjRange receives the begin and end filter keys plus the property names to read
            // from them.
            reportTitles.AddTitle("FCardRange", this.GetObjRange(dynamicFilter, "FBeginCardNo", "FEndCardNo", "Number", "Name"));
            reportTitles.AddTitle("FGuestRange", this.GetObjRange(dynamicFilter, "FBeginGuestNo", "FEndGuestNo", "GuestNo", "Name"));
            // Card state and operation type titles come from GetEnmString, which receives the
            // whole filter parameter rather than the custom filter object.
            reportTitles.AddTitle("FCardState", this.GetEnmString(filter, "FCardState"));
            reportTitles.AddTitle("FOptType", this.GetEnmString(filter, "FOptType"));
            return reportTitles;
        }

        /// <summary>
        /// Columns appear in the order of the AddChild calls: flat columns first, then three
        /// two-level groups for principal, present and score, each with before, change and after
        /// columns, then the card balance last. Each key must match an alias in QryString.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            var colInfo = filter.FilterParameter.ColumnInfo;

            // Every caption is loaded as a CRM resource string and tagged with the current user's
            // locale LCID.
            header.AddChild("FCardNo", new LocaleValue(ResManager.LoadKDString("会员卡号", "016024000000465", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCardSeriNo", new LocaleValue(ResManager.LoadKDString("卡身编号", "016024000000466", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("会员编码", "016024000000468", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("会员名称", "016024000000469", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FGuestLevelName", new LocaleValue(ResManager.LoadKDString("会员级别", "016024000000470", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FGuestCardTypeName", new LocaleValue(ResManager.LoadKDString("卡类别", "016024000000471", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCreatorOrgName", new LocaleValue(ResManager.LoadKDString("开卡组织", "016024000000475", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FACTIVEDATE", new LocaleValue(ResManager.LoadKDString("开卡日期", "016024000000476", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FDoneOrgName", new LocaleValue(ResManager.LoadKDString("业务发生组织", "016024000000492", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDATE", new LocaleValue(ResManager.LoadKDString("业务时间", "016024000000493", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FOptTypeName", new LocaleValue(ResManager.LoadKDString("业务类型", "016024000000494", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FBILLNAME", new LocaleValue(ResManager.LoadKDString("单据名称", "016024000000495", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FBILLNO", new LocaleValue(ResManager.LoadKDString("单据编号", "016024000000497", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FShopday", new LocaleValue(ResManager.LoadKDString("营业日期", "016024000001069", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FPOSFLOWID", new LocaleValue(ResManager.LoadKDString("账单流水号", "016024000001070", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FPosBillAmt", new LocaleValue(ResManager.LoadKDString("账单金额", "016024000001071", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCARDNUMBER", new LocaleValue(ResManager.LoadKDString("源卡号", "016024000000499", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, false);
            // AddChild with no arguments creates a group node without a key. Its caption is set
            // separately, and the columns added to it appear under that caption.
            var subHeader = header.AddChild();
            subHeader.Caption = new LocaleValue(ResManager.LoadKDString("本金", "016024000000490", SubSystemType.CRM), base.Context.UserLocale.LCID);
            subHeader.AddChild("FLASTPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("操作前", "016024000000479", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            subHeader.AddChild("FPricipalChange", new LocaleValue(ResManager.LoadKDString("变动", "016024000000479", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            subHeader.AddChild("FPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("操作后", "016024000000479", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // subHeader is reassigned to each new group, so the following AddChild calls attach
            // only to the most recent group.
            subHeader = header.AddChild();
            subHeader.Caption = new LocaleValue(ResManager.LoadKDString("赠金", "016024000000490", SubSystemType.CRM), base.Context.UserLocale.LCID);
            subHeader.AddChild("FLASTPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("操作前", "016024000000480", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            subHeader.AddChild("FPresentChange", new LocaleValue(ResManager.LoadKDString("变动", "016024000000480", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            subHeader.AddChild("FPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("操作后", "016024000000480", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            subHeader = header.AddChild();
            subHeader.Caption = new LocaleValue(ResManager.LoadKDString("积分", "016024000000490", SubSystemType.CRM), base.Context.UserLocale.LCID);
            subHeader.AddChild("FLASTUSABLETOTALSCORE", new LocaleValue(ResManager.LoadKDString("操作前", "016024000000481", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            subHeader.AddChild("FScoreChange", new LocaleValue(ResManager.LoadKDString("变动", "016024000000481", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            subHeader.AddChild("FUSABLETOTALSCORE", new LocaleValue(ResManager.LoadKDString("操作后", "016024000000481", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // This column is added to header rather than subHeader, so the card balance sits at
            // the top level after the three groups.
            header.AddChild("FCURRENTBALANCE", new LocaleValue(ResManager.LoadKDString("操作后卡余额", "016024000000486", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// 小数控制列表
        protected override List<DecimalControlField> DecimalControlList
        {
            // Starts from the base list and appends one entry per amount column. Each entry names
            // the amount column and sets FDecimal as its decimal control field. Because ViewTable
            // sets FDecimal to 2 on every row, all eleven columns, score columns included, share
            // that one value.
            get
            {
                List<DecimalControlField> decimalControlFieldList = base.DecimalControlList;
                DecimalControlField decimalControlField = null;
                List<string> columns = new List<string>() {
                        "FPosBillAmt"
                        ,"FLASTPRINCIPALBALANCE"
                        ,"FLASTPRESENTBALANCE"
                        ,"FLASTUSABLETOTALSCORE"
                        ,"FPricipalChange"
                        ,"FPresentChange"
                        ,"FScoreChange"
                        ,"FCURRENTBALANCE"
                        ,"FPRINCIPALBALANCE"
                        ,"FPRESENTBALANCE"
                        ,"FUSABLETOTALSCORE"
                    };
                foreach (string column in columns)
                {
                    // A new DecimalControlField is created on each pass, so every list entry is a
                    // separate object.
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = column;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    decimalControlFieldList.Add(decimalControlField);
                }
                return decimalControlFieldList;
            }
        }
        /// <summary>
        /// 获取汇总字段
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only the three change columns and the after-operation card balance are summed. The
            // before and after balances of principal, present and score are left out, so no total
            // is produced for them. For example, two rows with principal changes 100 and -35 give
            // a FPricipalChange total of 65.
            List<SummaryField> result = new List<SummaryField>();
            //设置汇总列
            string[] fieldKeys = new string[]
            {
               "FPricipalChange",
               "FPresentChange",
               "FScoreChange",
               "FCURRENTBALANCE"
            };

            SummaryField summaryField = null;
            foreach (string fieldKey in fieldKeys)
            {
                summaryField = new SummaryField(fieldKey, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                result.Add(summaryField);
            }
            return result;
        }
    }
}
