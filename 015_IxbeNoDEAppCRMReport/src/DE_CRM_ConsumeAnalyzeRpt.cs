/*
 * Builds and runs a member consumption analysis report: it defines the title lines, the column
 * headers and the SQL that fills the report's result table from card journal and POS bill data.
 * BuilderReportSqlAndTempTable drives the query. GetRptData first creates a staging temporary
 * table and records its name in tmpRptTbl, embedding the WHERE fragment produced by GetWhere. The
 * outer SELECT then copies the columns listed by GetRptFieldSql into the platform's result table
 * and empties the staging table. GetDataByKey is the shared, exception-tolerant reader of filter
 * values used by titles, where-clause building and range text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 会员消费分析报表
    /// </summary>
    [Description("会员消费分析报表")]
    public class DE_CRM_ConsumeAnalyzeRpt : SysReportBaseService
    {

        /// <summary>
        /// Marks the report as a normal report with group summaries, sets its localized name and
        /// registers the column precision rules from SetDecimalControl before handing over to the
        /// base initialization.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("会员消费分析报表", this.Context.UserLocale.LCID);
            SetDecimalControl();
            base.Initialize();
        }

       
        /// <summary>
        /// Title values are taken from the custom filter object; the headings themselves come from
        /// the keys passed to AddTitle.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // With no consuming organization chosen, only the base titles are returned and none of
            // the date or range titles are added.
            if (customFilter["FDoneOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FDoneOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles rptTitle = new ReportTitles();
            //营业日期
            if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "FBeginShopDay")))
            {
                // The stored filter value is converted back to a DateTime so that only the date
                // part, in the current culture's short format, appears in the title.
                rptTitle.AddTitle("FBeginShopDay", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginShopDay")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "FEndShopDay")))
            {
                rptTitle.AddTitle("FEndShopDay", Convert.ToDateTime(GetDataByKey(customFilter, "FEndShopDay")).ToShortDateString());
            }

            // Each range title is built from a begin and end base-data filter field, read by their
            // Number and Name properties.
            rptTitle.AddTitle("FCardRange", this.GetObjRange(customFilter, "FBeginCardNo", "FEndCardNo", "Number", "Name"));
            rptTitle.AddTitle("Fname", this.GetObjRange(customFilter, "FBeginName", "FEndName", "Number", "Name"));
            rptTitle.AddTitle("FGuestRange", this.GetObjRange(customFilter, "FBeginGuestNo", "FEndGuestNo", "Number", "Name"));
            rptTitle.AddTitle("FFoodNumberRange", this.GetObjRange(customFilter, "FBeginFoodNumber", "FEndFoodNumber", "Number", "Name"));
            return rptTitle;
        }

        /// <summary>
        /// Declares the visible columns in display order; each key must match a column name
        /// produced by GetRptFieldSql, or the column will find no data in the result table.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            var pams = filter.FilterParameter.ColumnInfo;
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            header.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("会员编码", "016024000000468", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("会员名称", "016024000000469", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FCreatorOrgName", new LocaleValue(ResManager.LoadKDString("开卡组织", "016024000000470", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FCardNo", new LocaleValue(ResManager.LoadKDString("会员卡号", "016024000000471", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FCardSeriNo", new LocaleValue(ResManager.LoadKDString("卡身编号", "016024000000472", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FGuestCardTypeName", new LocaleValue(ResManager.LoadKDString("卡类别", "016024000000473", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FDate", new LocaleValue(ResManager.LoadKDString("消费时间", "016024000000474", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDatetime);
            header.AddChild("FWorkSpaceId", new LocaleValue(ResManager.LoadKDString("工作站", "016024000000475", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FDoneOrgName", new LocaleValue(ResManager.LoadKDString("消费组织", "016024000000476", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FRELCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("卡本金消费", "016024000000477", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FPRESENTCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("赠送额消费", "016024000000478", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FPointDecimal", new LocaleValue(ResManager.LoadKDString("积分消费", "016024000000479", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016024000000480", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime);
            header.AddChild("FPeriod", new LocaleValue(ResManager.LoadKDString("时段", "016024000000481", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FPosBillNo", new LocaleValue(ResManager.LoadKDString("账单编号", "016024000000482", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FPosBillAmt", new LocaleValue(ResManager.LoadKDString("账单金额", "016024000000483", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FSETTLETYPENAME", new LocaleValue(ResManager.LoadKDString("结算方式", "016024000000484", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FSettleAmount", new LocaleValue(ResManager.LoadKDString("结算金额", "016024000000485", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FDISCAMT", new LocaleValue(ResManager.LoadKDString("折扣金额", "016024000000486", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FAFTERDISCAMT", new LocaleValue(ResManager.LoadKDString("折后金额", "016024000000487", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FFOODNO", new LocaleValue(ResManager.LoadKDString("食品编码", "016024000000488", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FoodName", new LocaleValue(ResManager.LoadKDString("食品名称", "016024000000489", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FFoodKindName", new LocaleValue(ResManager.LoadKDString("食品类别", "016024000000490", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FFEEL", new LocaleValue(ResManager.LoadKDString("口味", "016024000000491", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            // The four floor and room columns are added without an explicit storage type, unlike
            // the other columns.
            header.AddChild("FFLOORNUMBER", new LocaleValue(ResManager.LoadKDString("楼层编码", "016024000000492", SubSystemType.CRM), this.Context.UserLocale.LCID));
            header.AddChild("FFLOORNAME", new LocaleValue(ResManager.LoadKDString("楼层名称", "016024000000493", SubSystemType.CRM), this.Context.UserLocale.LCID));
            header.AddChild("FROOMNUMBER", new LocaleValue(ResManager.LoadKDString("房台编码", "016024000000494", SubSystemType.CRM), this.Context.UserLocale.LCID));
            header.AddChild("FROOMNAME", new LocaleValue(ResManager.LoadKDString("房台名称", "016024000000495", SubSystemType.CRM), this.Context.UserLocale.LCID));
            header.AddChild("FORDEREMPNO", new LocaleValue(ResManager.LoadKDString("下单员工编码", "016024000000496", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);
            header.AddChild("FORDEREMPNAME", new LocaleValue(ResManager.LoadKDString("下单员工名称", "016024000000497", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar);

            return header;
        }


        /// <summary>
        /// KSQL_SEQ from the base class is formatted with the sort order, so the row sequence
        /// column numbers rows by business day, newest first.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            KSQL_SEQ = string.Format(KSQL_SEQ, " FShopDay DESC ");
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format("/*dialect*/"));

            strSql.AppendLine(this.GetRptData(filter));
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.GetRptFieldSql());
            // Copies the chosen columns plus the sequence column from the staging table into the
            // platform's result table named by tableName, all in the same batch as the staging
            // insert.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", KSQL_SEQ, tableName, tmpRptTbl));

            DBUtils.Execute(Context, strSql.ToString());
            strSql.Clear();
            //清临时表
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(Context, strSql.ToString());
        }



        /// <summary>
        /// 报表数据
        /// </summary>
        /// <returns></returns>
        private string GetRptData(IRptParams filter)
        {
            // Returns a parenthesized SELECT INTO statement that fills a freshly named temporary
            // table; every {0} placeholder in the text, including those inside joins, is replaced
            // with the user's locale ID at the end.
            IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(this.Context);

            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT * ");
            sbSql.AppendLine(string.Format(" INTO {0}", tmpRptTbl));
            // Each row starts from a card journal entry with FOPTYPE 'B' and is matched to a POS
            // bill by shop, business day and bill number. The bill number is the stream ID
            // zero-padded to five digits: 42 becomes 100042, then substring from position 2 for 5
            // gives '00042'. Settlement lines other than 'BAMT' and food lines are left-joined, so
            // a bill with 2 settlement lines and 3 food lines yields 6 rows. The period join
            // shifts the period's begin and end times onto the bill's day before testing DoneTime.
            // The discounted amount is TotalAmt minus DiscAmt, for example 100 and 15 give 85, or
            // 0 without a food line.
            sbSql.Append(@"
                            FROM (
               SELECT 
               
               FGuestNo,G.FGuestName,O.FCreatorOrgId,O.FCreatorOrgNo,O.FCreatorOrgName
               ,FGUESTCARDID,FCardNo,FCardSeriNo
               ,GCL.FGuestCardType,GCL.FGuestCardTypeName,FDate,s.FNumber FWorkSpaceId              
               ,CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName
               ,FRelConsumeAmount,FPresentConsumeAmount,FPointDecimal
               ,FShopDay,TL.FName as FPeriod,FPosBillNo,FPosBillAmt
               ,t1.FSETTLETYPENAME,t1.ActPay as FSettleAmount
               ,isnull(bf.DiscAmt,0) AS FDISCAMT,isnull(bf.TotalAmt-bf.DiscAmt,0) as FAFTERDISCAMT
               ,bf.FoodNo as FFOODNO,bf.FoodName,fkl.FNAME AS FFoodKindName,bff.FeelName FFEEL
               ,f.FNumber as FFloorNumber,fl.FName as FFloorName
               ,r.FNumber as FRoomNumber, rl.FName as FRoomName
               ,TST.FNUMBER FORDEREMPNO,TST.FNAME FORDEREMPNAME
               ,GC.FCardForbidState FCardForbidState,G.FGuestForbidState FGuestForbidState 

                FROM  T_CRM_CARDJOURNALACCOUNT CF
                INNER JOIN (SELECT A.FORGID FDoneOrgId,FNUMBER FDoneOrgNo,FNAME FDoneOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) CFO ON CF.FORGID=CFO.FDoneOrgId
                LEFT JOIN (SELECT A.FID,FNumber FGuestNo,FName FGuestName,FLEVELID FGuestLevel,FFORBIDSTATUS FGuestForbidState FROM T_CRM_GUEST A LEFT JOIN T_CRM_GUEST_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) G ON CF.FGUESTID=G.FID 
                INNER JOIN (SELECT A.FID,FNUMBER FCardNo,FNAME FCardSeriNo,FCARDTYPEID,(CASE FDOCUMENTSTATUS WHEN 'C' THEN 1 WHEN 'E' THEN 2 ELSE 0 END)|(CASE FRPTLOSTSTATUS WHEN 'B' THEN 4 ELSE 0 END) FCardState,FFORBIDSTATUS FCardForbidState,FSTARTTIME,FENDTIME,FCREATEORGID,FACTIVEDATE FROM T_CRM_GuestCard A LEFT JOIN T_CRM_GuestCard_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) GC ON CF.FGuestCardID=GC.FID
                INNER JOIN (SELECT A.FORGID FCreatorOrgId,FNUMBER FCreatorOrgNo,FNAME FCreatorOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) O ON GC.FCREATEORGID=O.FCreatorOrgId   
                LEFT JOIN (SELECT FENTRYID FGuestCardType,FDATAVALUE FGuestCardTypeName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='a5e912a75ed143d39d8eb68cb4008208')) GCL ON GC.FCARDTYPEID=GCL.FGuestCardType            
                inner join (SELECT PB.BillID,PB.orderempid,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, PB.SHOPDAY,ROOMNO,PB.FSHOPID,BS.DoneTime,bs.CASHSTATION FROM POS_BILL PB INNER JOIN POS_BillState BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID AND PB.BillStateID=BS.BillStateID AND BS.BillState=49) C ON c.FSHOPID=CFO.FDoneOrgId AND c.FBILLNO=FPosBillNo AND c.SHOPDAY=FSHOPDAY
                left join POS_ShopPeriod T ON c.DoneTime BETWEEN dateadd(d,Datediff(d,T.BeginTime,c.DoneTime),T.BeginTime) AND dateadd(y,Datediff(d,T.BeginTime,c.DoneTime),T.endtime) AND c.FShopID=T.FUseOrgId
                LEFT JOIN POS_ShopPeriod_L TL ON TL.FID = T.FID AND TL.FLOCALEID = {0}
                left join POS_StationMacIP s ON s.FNumber =c.CashStation and s.FUseOrgID = c.FShopID
                LEFT OUTER JOIN (SELECT bb.FSHOPID,BillID,bt.FNumber as FSETTLETYPENUMBER,btl.FName as FSETTLETYPENAME,bb.OrgAmt, bb.Rate, bb.Debit, bb.Credit, bb.Debit - bb.Credit AS ActPay FROM POS_BillBalance bb LEFT JOIN T_BD_SETTLETYPE bt ON bb.BlncType = bt.FNumber LEFT JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID AND btl.FLocaleID = {0} WHERE bb.BlncType <>'BAMT' ) t1 ON c.BillID = t1.BillID AND c.FSHOPID = t1.FSHOPID 
                LEFT JOIN POS_BillFood bf ON bf.BillID = c.BillID and bf.FShopID = c.FShopID
                LEFT JOIN POS_FoodKind fk ON bf.KindNo = fk.FNUMBER  AND bf.FShopID = fk.FUSEORGID
                LEFT JOIN POS_FOODKIND_L fkl ON fkl.FID =fk.FID and fkl.FLocaleID = {0}
                LEFT JOIN POS_BillFoodFeel bff ON bff.OrderID = bf.OrderID  and bf.FShopID = bff.FShopID
                LEFT OUTER JOIN POS_Rooms r ON c.RoomNo = r.FNumber AND R.FUSEORGID = c.FSHOPID
                LEFT JOIN  POS_Rooms_L rl on rl.FID=r.FID and rl.FLocaleID = {0}
                LEFT OUTER JOIN POS_Floor f ON f.FID   = r.FFloorInfo
                LEFT JOIN POS_Floor_L fl ON fl.FID = f.FID and fl.FlocaleID = {0}
                LEFT OUTER JOIN T_SEC_USER TST ON BF.OrderEmpID=TST.FUserID  
                WHERE CF.FOPTYPE='B' 

                    ");
            // The GetWhere fragment starts with AND, so it extends the fixed WHERE CF.FOPTYPE='B'
            // condition inside the derived table.
            sbSql.Append(string.Format(" {0} ", this.GetWhere(filter)));
            sbSql.Append(" ) as a");
            // The platform filter string is applied to the outer alias a, so it can only refer to
            // column names exposed by the inner SELECT list.
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                sbSql.Append(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }

            // The wrapping parentheses make the statement a separate block placed before the final
            // SELECT in the same batch.
            return string.Format("({0}) ", string.Format(sbSql.ToString(), Context.UserLocale.LCID));
        }

        /// <summary>
        /// Builds the AND conditions for the inner query from the custom filter; it also clears the
        /// quick filter string on the filter object as a side effect.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbWhere = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            var parentFilter = filter.GetParentReportFilter();
            // A consuming organization is mandatory: if none is chosen, or the value holds no
            // parsable numeric ID, the condition 1<>1 makes the query return no rows.
            if (GetDataByKey(customFilter, "FDoneOrgId").Length > 0)
            {
                string orgIds = JoinIdList(customFilter["FDoneOrgId"].ToString());
                if (orgIds.Length > 0)
                {
                    sbWhere.AppendLine(string.Format(" AND CFO.FDoneOrgId IN ({0}) ", orgIds));
                }
                else
                {
                    sbWhere.AppendLine(" AND 1<>1 ");
                }
            }
            else
            {
                sbWhere.AppendLine(" AND 1<>1 ");
            }
            // The begin day is inclusive. The end day is compared against the following day with a
            // strict less-than, so every time on the end day itself is still included.
            if (GetDataByKey(customFilter, "FBeginShopDay").Length > 0)
            {
                sbWhere.AppendLine(string.Format(" AND FShopDay >= '{0}'", EscapeSql(customFilter["FBeginShopDay"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndShopDay").Length > 0)
            {
                sbWhere.AppendLine(string.Format(" AND FShopDay < DATEADD(DAY,1,'{0}') ", EscapeSql(customFilter["FEndShopDay"].ToString())));
            }
            // Card, serial, member and food ranges compare strings, so ordering is lexical: '9'
            // sorts after '10'. Each bound is added only when both the filter object and its
            // property are present.
            if (GetDataByKey(customFilter, "FBeginCardNo").Length > 0 && ((DynamicObject)customFilter["FBeginCardNo"])["Number"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND FCardNo >= '{0}' ", EscapeSql(((DynamicObject)customFilter["FBeginCardNo"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndCardNo").Length > 0 && ((DynamicObject)customFilter["FEndCardNo"])["Number"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND FCardNo <= '{0}' ", EscapeSql(((DynamicObject)customFilter["FEndCardNo"])["Number"].ToString())));
            }
            // The name range filters on FCardSeriNo, using the Name property of the chosen card
            // objects.
            if (GetDataByKey(customFilter, "FBeginName").Length > 0 && ((DynamicObject)customFilter["FBeginName"])["Name"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND FCardSeriNo >= '{0}' ", EscapeSql(((DynamicObject)customFilter["FBeginName"])["Name"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndName").Length > 0 && ((DynamicObject)customFilter["FEndName"])["Name"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND FCardSeriNo <= '{0}' ", EscapeSql(((DynamicObject)customFilter["FEndName"])["Name"].ToString())));
            }
            // The member range reads the GuestNo property, unlike the other ranges, which read
            // Number or Name.
            if (GetDataByKey(customFilter, "FBeginGuestNo").Length > 0 && ((DynamicObject)customFilter["FBeginGuestNo"])["GuestNo"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND FGuestNo >= '{0}' ", EscapeSql(((DynamicObject)customFilter["FBeginGuestNo"])["GuestNo"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndGuestNo").Length > 0 && ((DynamicObject)customFilter["FEndGuestNo"])["GuestNo"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND FGuestNo <= '{0}' ", EscapeSql(((DynamicObject)customFilter["FEndGuestNo"])["GuestNo"].ToString())));
            }
            if (GetDataByKey(customFilter, "FBeginFoodNumber").Length > 0 && ((DynamicObject)customFilter["FBeginFoodNumber"])["Number"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND bf.FoodNo >= '{0}' ", EscapeSql(((DynamicObject)customFilter["FBeginFoodNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndFoodNumber").Length > 0 && ((DynamicObject)customFilter["FEndFoodNumber"])["Number"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND bf.FoodNo <= '{0}' ", EscapeSql(((DynamicObject)customFilter["FEndFoodNumber"])["Number"].ToString())));
            }

            // When the include-forbidden option is off, its value renders as "False" and only rows
            // with forbid state 'A' are kept; any other value adds no condition.
            if (customFilter["FCardForbidState"].ToString().ToUpper() == "FALSE")
            {
                sbWhere.AppendLine("AND FCardForbidState = 'A' ");
            }

            if (customFilter["FGuestForbidState"].ToString().ToUpper() == "FALSE")
            {
                sbWhere.AppendLine("AND FGuestForbidState = 'A' ");
            }

            // The quick filter is blanked on the shared filter object each time the clause is
            // built.
            filter.FilterParameter.QuickFilterString = "";
            return sbWhere.ToString();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside its SQL string literal: O'Neil
            // becomes O''Neil. A null value stays null and formats as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将逗号分隔的组织内码转换为数值列表
        /// </summary>
        private static string JoinIdList(string value)
        {
            // Splits on commas, trims spaces and single quotes and keeps only parts that parse as
            // long integers. For example, "'100001', '100002',x" yields "100001,100002". An input
            // with no numeric part yields an empty string, which GetWhere turns into a no-rows
            // condition.
            List<long> ids = new List<long>();
            foreach (string part in value.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(' ', '\''), out id))
                {
                    ids.Add(id);
                }
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// 获取报表字段
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {
            StringBuilder sbField = new StringBuilder();

            sbField.AppendLine(" FGuestNo,FGuestName,FCreatorOrgName,FCardNo,FCardSeriNo,FGuestCardTypeName,FDate,FWorkSpaceId,FDoneOrgName, ");
            sbField.AppendLine(" FRELCONSUMEAMOUNT,FPRESENTCONSUMEAMOUNT,FPointDecimal, ");
            sbField.AppendLine(" FShopDay,FPeriod,FPosBillNo,FPosBillAmt,FSETTLETYPENAME,FSettleAmount,FDISCAMT,FAFTERDISCAMT,FFOODNO, ");
            sbField.AppendLine(" FoodName,FFoodKindName,FFEEL,FFLOORNUMBER,FFLOORNAME,FROOMNUMBER, ");
            sbField.AppendLine(" FROOMNAME,FORDEREMPNO,FORDEREMPNAME ");

            return sbField.ToString();
        }

        public override void CloseReport()
        {

            // No report-specific cleanup is done; closing is left entirely to the base class.
            base.CloseReport();

        }

        /// <summary>
        /// 设置精度控制
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry pairs a report column with the field that supplies its number of decimal
            // places; the list is assigned to ReportProperty and then extended with further
            // entries.
            var fList = new List<DecimalControlField>();
            var fControl = new DecimalControlField();
            fControl.ByDecimalControlFieldName = "FPosBillAmt";
            fControl.DecimalControlFieldName = "FDecimal";
            fList.Add(fControl);
            this.ReportProperty.DecimalControlFieldList = fList;
        
            fControl = new DecimalControlField();
            fControl.ByDecimalControlFieldName = "FDISCAMT";
            fControl.DecimalControlFieldName = "FAmountDecimal";
            fList.Add(fControl);

            fControl = new DecimalControlField();
            fControl.ByDecimalControlFieldName = "FAFTERDISCAMT";
            fControl.DecimalControlFieldName = "FAmountDecimal";
            fList.Add(fControl);

            fControl = new DecimalControlField();
            // FPosBillAmt is registered a second time here, this time against FAmountDecimal
            // instead of FDecimal.
            fControl.ByDecimalControlFieldName = "FPosBillAmt";
            fControl.DecimalControlFieldName = "FAmountDecimal";
            fList.Add(fControl);

 
            fControl = new DecimalControlField();
            fControl.ByDecimalControlFieldName = "FConsumeAmount";
            fControl.DecimalControlFieldName = "FAmountDecimal";
            fList.Add(fControl);

            //卡本金消费
            fControl = new DecimalControlField();
            fControl.ByDecimalControlFieldName = "FRELCONSUMEAMOUNT";
            fControl.DecimalControlFieldName = "FAmountDecimal";
            fList.Add(fControl);

            //赠送额消费
            fControl = new DecimalControlField();
            fControl.ByDecimalControlFieldName = "FPRESENTCONSUMEAMOUNT";
            fControl.DecimalControlFieldName = "FAmountDecimal";
            fList.Add(fControl);

            //积分抵扣
            fControl = new DecimalControlField();
            fControl.ByDecimalControlFieldName = "FDEDUCTIONDECIMAL";
            fControl.DecimalControlFieldName = "FAmountDecimal";
            fList.Add(fControl);

        }

        /// <summary>
        /// 临时表名
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>
        /// arg1 - 起始动态对象、arg2-结束动态对象
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Formats a range as "Number(Name)--Number(Name)" and leaves the missing side blank
            // when only one bound is set. For example, from 001 named A with no end gives
            // "001(A)--". When neither bound has a Number, it returns the localized text for all.
            string strScope = string.Empty;

            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                strScope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strScope += "--";
                strScope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                strScope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strScope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                strScope = "--";
                strScope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // The open-ended branches test only Number, so a bound that has a Name but no
                // Number counts as unset.
                strScope = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.CRM);
            }
            return strScope;
        }



        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Always returns a non-null string, so callers can test Length directly. A null
            // object, a missing or blank value, or any exception while reading the key all produce
            // an empty string.
            string strVal = string.Empty;
            try
            {
                // For a base-data filter field the value is a DynamicObject, so a non-empty result
                // only shows that an object is set, not that it has a Number or Name.
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    strVal = dy[key].ToString();
                }
            }
            catch
            {
                strVal = string.Empty;
            }

            return strVal;
        }


    }
}
