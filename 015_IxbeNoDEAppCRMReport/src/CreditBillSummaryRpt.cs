/*
 * Builds a summary of credit bills and repayments for each combination of credit organization,
 * agreement and customer. Initialize creates one working temporary table. Each query run inserts
 * filtered, aggregated rows into that table, copies them with a row number into the result table
 * the framework names, and then empties the working table so it can be reused. The custom filter
 * panel, the advanced filter string and the sort string are turned into SQL text by the private
 * helpers and spliced into one batch. Closing the report instance drops the temporary tables
 * before the base class finishes its cleanup.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// Report plug-in whose query text is produced by GetRptDataSql. tmpRptTbl, KSQL_SEQ,
    /// GetDataByKey, SetDecimalControl, BuildRptTitle and DropTmpTbl are inherited members used
    /// here.
    /// </summary>
    [Description("挂账回款汇总报表")]
    public class CreditBillSummaryRpt :CreditBillSummaryRptCommon
    {
        private bool onlyShowSummary;
        private string orderBy;
        private int flag;
        /// <summary>
        /// Sort expression for numbering the output rows. Each GetRptDataSql call sets it from the
        /// user's sort string, or to FAgreeOrgID when no sort string is given.
        /// </summary>
        string sumOrderby = string.Empty;
        string tempStatusTable = string.Empty;//收款退款状态临时表
        string tOrderTable = string.Empty;//订货单临时表
        string tReciveTable = string.Empty;//出库通知单临时表
        string tInStockTable = string.Empty;//销售出库临时表
        string tReturnTable = string.Empty;//退货通知单临时表
        string tFilterOrderTable = string.Empty;//过滤五种类型订货单的临时表

        string tSummaryTable = string.Empty;

        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSql = new StringBuilder();
        IDBService service = ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// The working table is created once per report instance, so every later query reuses the
        /// same tmpRptTbl name. SetDecimalControl and CreateDataTable both run before
        /// base.Initialize.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.IsGroupSummary = true;//开启分组
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.SimpleAllCols = true;
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("挂账回款汇总报表", "016024000000531", SubSystemType.CRM), base.Context.UserLocale.LCID);

            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            // Report opened when the user drills down from a summary row.
            this.ReportProperty.DetailReportId = "DE_CRM_CreditReceivedDetailRpt";

            SetDecimalControl();//取精度方法 添加到initialize
            CreateDataTable();           
            base.Initialize();
        }
        /// <summary>
        /// 生成报表临时表临时数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // tableName is the framework's result table. The batch built by GetRptDataSql creates
            // it with SELECT INTO, so it must not exist beforehand.
            this.SetRptData(tableName, filter);
        }
        public override void CloseReport()
        {
            base.CloseReport();
        }
        /// <summary>
        /// 关闭报表实例
        /// </summary>
        public override void CloseReportInstance()
        {
            // Drops this instance's temporary tables first, then lets the base class close the
            // instance.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 得到报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {          
            return this.BuildRptTitle(filter);
        }
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The header keys match the column names that GetRptDataSql selects into the result
            // table. The four count and amount columns are declared with decimal storage.
            ReportHeader result = new ReportHeader();

            #region 通用
            result.AddChild("FCreditOrgName", new LocaleValue(ResManager.LoadKDString("挂账组织", "", SubSystemType.FM), base.Context.UserLocale.LCID));
            result.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("客户编码", "", SubSystemType.FM), base.Context.UserLocale.LCID));
            result.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("客户名称", "", SubSystemType.FM), base.Context.UserLocale.LCID));
            result.AddChild("FGuestLevelNAME", new LocaleValue(ResManager.LoadKDString("客户级别", "", SubSystemType.FM), base.Context.UserLocale.LCID));
            result.AddChild("FAgreeNo", new LocaleValue(ResManager.LoadKDString("协议编码", "", SubSystemType.FM), base.Context.UserLocale.LCID));
            result.AddChild("FAgreeName", new LocaleValue(ResManager.LoadKDString("协议名称", "", SubSystemType.FM), base.Context.UserLocale.LCID));
            result.AddChild("FAgreeTypeName", new LocaleValue(ResManager.LoadKDString("协议类型", "", SubSystemType.FM), base.Context.UserLocale.LCID));
            result.AddChild("FAgreeOrgName", new LocaleValue(ResManager.LoadKDString("协议组织", "", SubSystemType.FM), base.Context.UserLocale.LCID));
            result.AddChild("FBillCount", new LocaleValue(ResManager.LoadKDString("消费账单数", "", SubSystemType.FM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            result.AddChild("FAOnAccountAmt", new LocaleValue(ResManager.LoadKDString("挂账总额", "", SubSystemType.FM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            result.AddChild("FCReceivedAmt", new LocaleValue(ResManager.LoadKDString("回款总额", "", SubSystemType.FM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            result.AddChild("FCReceivableAmt", new LocaleValue(ResManager.LoadKDString("未回款总额", "", SubSystemType.FM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            #endregion
            return result;
        }

        
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The generated text becomes one SqlObject with an empty parameter list. All filter
            // values are therefore embedded in the SQL text, and the insert, the copy and the
            // truncate run as one batch.
            List<SqlObject> list = new List<SqlObject>();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(GetRptDataSql(tableName, filter));
            list.Add(new SqlObject(sql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, list);
        }

        
        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            // Stores the platform-issued temporary table name in the inherited tmpRptTbl field,
            // which GetRptDataSql later fills and truncates.
            this.tmpRptTbl = service.CreateTemporaryTableName(this.Context);
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("CREATE TABLE {0} ( ", this.tmpRptTbl));
            sql.AppendLine("     FCreditOrgID  NVARCHAR(100) NULL, ");
            sql.AppendLine("     FCreditOrgName  NVARCHAR(100) NULL, ");
            sql.AppendLine("     FAgreeID  INT  NULL, ");
            sql.AppendLine("     FAgreeNo  NVARCHAR(100)  NULL, ");
            sql.AppendLine("     FAgreeName NVARCHAR(100) NULL, ");
            sql.AppendLine("     FAgreeTypeID  NVARCHAR(36)  NULL, ");
            sql.AppendLine("     FAgreeTypeName  NVARCHAR(100)  NULL, ");
            sql.AppendLine("     FAgreeOrgID  INT  NULL, ");
            sql.AppendLine("     FAgreeOrgName  NVARCHAR(100) NULL, ");
            sql.AppendLine("     FGuestID  INT  NULL, ");
            sql.AppendLine("     FGuestNo  NVARCHAR(100)  NULL, ");
            sql.AppendLine("     FGuestName  NVARCHAR(100)  NULL, ");
            sql.AppendLine("     FGuestLevelID  NVARCHAR(36)  NULL, ");
            sql.AppendLine("     FGuestLevelNAME  NVARCHAR(100)  NULL, ");
            sql.AppendLine("     FAOnAccountAmt DECIMAL(23,10) DEFAULT(0), ");
            sql.AppendLine("     FBillCount  DECIMAL(23,10) DEFAULT(0), ");
            sql.AppendLine("     FCReceivedAmt DECIMAL(23,10) DEFAULT(0), ");
            sql.AppendLine("     FCReceivableAmt  DECIMAL(23,10) DEFAULT(0), ");
            sql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            sql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sql.AppendLine(" ) ");
            // RequiresNew makes the CREATE TABLE run and commit in its own transaction,
            // independent of any transaction already active on the caller.
            using (KDTransactionScope kDTransactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sql.ToString());
                kDTransactionScope.Complete();
            }
        }

        protected string GetRptDataSql(string tableName, IRptParams filter)
        {            
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            StringBuilder sbSql = new StringBuilder();
            // Rows go first into the working table, not into tableName. They are copied into
            // tableName with row numbers further down.
            sbSql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sbSql.AppendLine(" (");
            sbSql.AppendLine("     FCreditOrgID, ");
            sbSql.AppendLine("     FCreditOrgName, ");
            sbSql.AppendLine("     FAgreeID, ");
            sbSql.AppendLine("     FAgreeNo, ");
            sbSql.AppendLine("     FAgreeName, ");
            sbSql.AppendLine("     FAgreeTypeID, ");
            sbSql.AppendLine("     FAgreeTypeName, ");
            sbSql.AppendLine("     FAgreeOrgID, ");
            sbSql.AppendLine("     FAgreeOrgName, ");
            sbSql.AppendLine("     FGuestID, ");
            sbSql.AppendLine("     FGuestNo, ");
            sbSql.AppendLine("     FGuestName, ");
            sbSql.AppendLine("     FGuestLevelID, ");
            sbSql.AppendLine("     FGuestLevelNAME, ");
            sbSql.AppendLine("     FAOnAccountAmt, ");
            sbSql.AppendLine("     FBillCount, ");
            sbSql.AppendLine("     FCReceivedAmt, ");
            sbSql.AppendLine("     FCReceivableAmt, ");
            sbSql.AppendLine("     FPriceDecimal,--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal,--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal, --数量精度控制字段");
            sbSql.AppendLine("     FORDER, --排序");
            sbSql.AppendLine("     FSUMSORT --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(" )");
            // B lists every agreement once per organization: issued copies under their issue
            // organization and the agreement itself under its use organization. Each of these rows
            // is multiplied by the agreement's customer entries. C sums the amounts of audited
            // credit bills, and D counts only those not written off. Both skip any bill number
            // that a change bill names as its source. Both are joined on organization, agreement
            // and customer. Customers without bills keep zeros through ISNULL. Only audited,
            // non-forbidden agreements pass the inner WHERE.
            string sql = @"
                SELECT E.* FROM (
                    SELECT B.FCreditOrgID
	                    ,TORGL1.FNAME AS FCreditOrgName					    --挂账门店名称
	                    ,B.FAgreeID											--协议ID
	                    ,TCA.FNUMBER AS FAgreeNo							--协议编码
	                    ,TCAL.FNAME AS FAgreeName							--协议名称
	                    ,TCA.FAGREETYPEID AS FAgreeTypeID 					--协议类型ID
	                    ,TBALA.FDATAVALUE AS FAgreeTypeName					--协议类型名称
	                    ,TCA.FUSEORGID AS FAgreeOrgID						--协议使用组织ID
	                    ,TORGL2.FNAME AS FAgreeOrgName						--协议使用组织名称
	                    ,B.FGuestID											--客户ID
	                    ,TCG.FNUMBER AS FGuestNo							--客户编码
	                    ,TCGL.FNAME AS FGuestName							--客户名称
	                    ,TCG.FLEVELID AS FGuestLevelID						--客户级别ID
	                    ,TBALG.FDATAVALUE AS FGuestLevelName                --客户级别名称
	                    ,ISNULL(C.FBillAmount,0) FAOnAccountAmt				--挂账金额
	                    ,ISNULL(D.FBillCount,0) FBillCount					--消费账单数
	                    ,ISNULL(C.FCReceivedAmt,0) FCReceivedAmt			--回款金额
                        ,ISNULL(C.FCReceivableAmt,0) FCReceivableAmt		--未回款总额
	                    ,2 AS FPriceDecimal									--单价精度控制字段
	                    ,2 AS FAmountDecimal								--金额精度控制字段
	                    ,2 AS FQtyDecimal									--数量精度控制字段
	                    ,0 AS FORDER										--排序
	                    ,0 AS FSUMSORT										--0：明细行，100:小计 101：合计，
                    FROM (
	                    SELECT A.FCreditOrgID
	                    ,A.FAgreeID
	                    ,TCAE.FAGREEGUESTID AS FGuestID
	                    ,TCA.FDOCUMENTSTATUS
                        ,TCA.FFORBIDSTATUS
	                    FROM (
		                    --获取所有协议分发后的FID
		                    SELECT FID AS FAgreeID,FISSUEORGID AS FCreditOrgID FROM T_CRM_AGREEMANAGE_ISSUE 
		                    UNION ALL
		                    SELECT FID AS FAgreeID,FUSEORGID AS FCreditOrgID FROM T_CRM_AGREEMANAGE 
		                    ) A 
	                    LEFT JOIN T_CRM_AGREEMANAGE TCA ON TCA.FID = A.FAgreeID
	                    LEFT JOIN T_CRM_AGREEMANAGEENTRY TCAE ON TCAE.FID = TCA.FID 
                    ) B 
                    LEFT JOIN (
	                    SELECT 
		                    FSTOREORGID AS FCreditOrgID,					--挂账门店ID
		                    FAGREEMENTID AS FAgreeID,						--协议ID
		                    FGUESTID AS FGuestID,							--客户编码
		                    SUM(FCREDITAMOUNT) AS FBillAmount,				--账单金额
                            SUM(FREDEIVEDAMOUNT) AS FCReceivedAmt,			--回款金额
                            SUM(FRECEIVABLEAMOUNT) AS FCReceivableAmt      --未回款总额
	                    FROM T_CRM_CREDITBILL
	                    --去掉被变更单变更的挂账单  
	                    WHERE {3} 
	                    AND FBILLNO NOT IN (SELECT DISTINCT FSOURCEBILLNO FROM T_CRM_CreditBillChangeBill) 
                        AND FDOCUMENTSTATUS = 'C' 
	                    GROUP BY FSTOREORGID,FAGREEMENTID,FGUESTID
                    ) C ON B.FCreditOrgID = C.FCreditOrgID AND B.FAgreeID =C.FAgreeID AND B.FGuestID = C.FGuestID
                    LEFT JOIN (
	                    SELECT 
		                    FSTOREORGID AS FCreditOrgID,					--挂账门店ID
		                    FAGREEMENTID AS FAgreeID,						--协议ID
		                    FGUESTID AS FGuestID,							--客户编码
		                    COUNT(FPosBillNo)  AS FBillCount				--账单数
	                    FROM T_CRM_CREDITBILL
	                    --去掉被变更单变更的挂账单  
	                    WHERE {3} 
	                    AND FBILLNO NOT IN (SELECT DISTINCT FSOURCEBILLNO FROM T_CRM_CreditBillChangeBill) 
                        AND FDOCUMENTSTATUS = 'C' AND FISWRITEOFF = 0  --去掉被冲销的记录，只取其一
	                    GROUP BY FSTOREORGID,FAGREEMENTID,FGUESTID
                    ) D ON B.FCreditOrgID = D.FCreditOrgID AND B.FAgreeID = D.FAgreeID AND B.FGuestID = D.FGuestID

                    --客户(餐饮) 
                    LEFT JOIN T_CRM_GUEST TCG ON B.FGUESTID = TCG.FID 
                    LEFT JOIN T_CRM_GUEST_L TCGL ON TCG.FID = TCGL.FID AND TCGL.FLOCALEID = {0}
                    --客户级别
                    LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALG ON TBALG.FENTRYID = TCG.FLEVELID AND TBALG.FLOCALEID = {0}
                    --签单协议
                    LEFT JOIN T_CRM_AGREEMANAGE TCA ON B.FAgreeID = TCA.FID
                    LEFT JOIN T_CRM_AGREEMANAGE_L TCAL ON TCA.FID = TCAL.FID AND TCAL.FLOCALEID = {0}
                    --协议类型
                    LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALA ON TBALA.FENTRYID = TCA.FAGREETYPEID AND TBALA.FLOCALEID = {0}
                    --挂账组织
                    LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL1 ON B.FCreditOrgID = TORGL1.FORGID AND TORGL1.FLOCALEID = {0}
                    --协议组织
                    LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL2 ON TCA.FUSEORGID = TORGL2.FORGID AND TORGL2.FLOCALEID = {0}
                    WHERE B.FDOCUMENTSTATUS = 'C' AND B.FFORBIDSTATUS = 'A' 
                )E WHERE 1=1 {1} {2}";

            // {0} is the user's locale id for every localized-name join. {1} holds the custom
            // filter conditions and {2} the advanced filter, both applied to E. {3} is the date
            // range, inserted right after WHERE in both C and D.
            sbSql.AppendLine(string.Format(sql, this.Context.UserLocale.LCID.ToString(), GetWhere1(filter), getAdvancedWhere(filter), GetWhere2(filter)));

            // A user-chosen sort takes precedence. Otherwise rows are numbered by agreement
            // organization.
            if (filter.FilterParameter.SortString.Length > 0)
            {
                //自定义排序已有表名
                sumOrderby = filter.FilterParameter.SortString;
            }
            else
            {
                sumOrderby = "FAgreeOrgID";
            }
            // Sets the inherited KSQL_SEQ to a ROW_NUMBER expression. For example, with no sort
            // string it yields ROW_NUMBER() OVER(ORDER BY FAgreeOrgID ) FIDENTITYID.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            sbSql.AppendLine(" SELECT FAgreeOrgID,FAgreeNo, FAgreeOrgName, FAgreeID, FAgreeName, FAgreeTypeID, FAgreeTypeName, FGuestID, FGuestNo, ");
            sbSql.AppendLine(" FGuestName, FGuestLevelID, FGuestLevelNAME, FCreditOrgID ,FCreditOrgName,FAOnAccountAmt, ");
            sbSql.AppendLine(" FBillCount, FCReceivedAmt,FCReceivableAmt,FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT ");
            // FIDENTITYID comes from KSQL_SEQ. FORDER is not copied into the result table.
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}",KSQL_SEQ,tableName, tmpRptTbl));
            sbSql.AppendLine(string.Format(" {0}", orderBy));
            // Emptying the working table after the copy lets the next query in the same instance
            // insert into it without duplicating earlier rows.
            sbSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));

            return sbSql.ToString();
        }
        /// <summary>
        /// 是否只显示有挂账消费客户
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere1(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            #region 挂账组织
            // The organization list is built only when the FOrgId filter value has text. Otherwise
            // orgIds stays empty.
            string orgIds = GetDataByKey(customFilter, "FOrgId").Length > 0 ? GetOrgIdList(customFilter["FOrgId"]) : string.Empty;
            if (orgIds.Length > 0)
            {
                // For example, an FOrgId value of "1001, 1002" yields AND E.FCreditOrgID IN
                // (1001,1002).
                sbSql.AppendLine(string.Format(" AND E.FCreditOrgID IN ({0})", orgIds));
            }
            else
            {
                // No usable organization id makes the condition always false, so the report
                // returns no rows rather than rows for every organization.
                sbSql.AppendLine(string.Format(" AND 1<>1"));
            }
            #endregion

            #region 客户编码
            if (GetDataByKey(customFilter, "FBeginGuestNo").Length > 0)
            {
                // Takes the GuestNo property of the selected customer object and doubles any
                // single quote so the value stays inside the SQL string literal. Both ends of the
                // range are inclusive string comparisons.
                sbSql.AppendLine(string.Format(" AND E.FGuestNo >= '{0}'", string.Format("{0}", ((DynamicObject)customFilter["FBeginGuestNo"])["GuestNo"]).Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FEndGuestNo").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND E.FGuestNo <= '{0}'", string.Format("{0}", ((DynamicObject)customFilter["FEndGuestNo"])["GuestNo"]).Replace("'", "''")));
            }
            #endregion

            #region 协议编码

            if (GetDataByKey(customFilter, "FBeginAgreementNo").Length > 0)
            {
                // Agreement codes are compared the same way, using the Number property of the
                // selected agreement object.
                sbSql.AppendLine(string.Format(" AND E.FAgreeNo >= '{0}'", string.Format("{0}", ((DynamicObject)customFilter["FBeginAgreementNo"])["Number"]).Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FEndAgreementNo").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND E.FAgreeNo <= '{0}'", string.Format("{0}", ((DynamicObject)customFilter["FEndAgreementNo"])["Number"]).Replace("'", "''")));
            }
            #endregion

            #region 消费账单数>0
            // When the show option is on, customers whose agreement has no counted bill in the
            // date range are dropped.
            if (Convert.ToBoolean(GetDataByKey(customFilter, "FIsShow")))
            {
                sbSql.AppendLine(" AND E.FBillCount > 0 ");
            }
            #endregion
            return sbSql.ToString();
        }

        /// <summary>
        /// Splits the text form of the value on commas and keeps only the pieces that parse as a
        /// long. For example, "100, abc,200" becomes "100,200". Input with no numeric piece returns
        /// an empty string.
        /// </summary>
        private static string GetOrgIdList(object value)
        {
            List<string> ids = new List<string>();
            foreach (string item in string.Format("{0}", value).Split(','))
            {
                long id;
                if (long.TryParse(item.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }

        private string GetWhere2(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            //筛选单据日期:FDATE   
            sbSql.AppendLine(String.Format(" FDATE >= '{0}' AND FDATE < DATEADD(DD, 1, '{1}')  ", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString()));
            return sbSql.ToString();
        }

        /// <summary>
        /// Prefixes the listed column names with the E alias so the user's advanced filter applies
        /// to the outer derived table.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string strSql = "";
            strSql = filter.FilterParameter.FilterString.Trim();
            strSql = strSql.Replace("FCreditOrgName", "E.FCreditOrgName");
            strSql = strSql.Replace("FGuestNo", "E.FGuestNo");
            strSql = strSql.Replace("FGuestName", "E.FGuestName");
            strSql = strSql.Replace("FGuestLevelID", "E.FGuestLevelID");
            strSql = strSql.Replace("FAgreeNo", "E.FAgreeNo");
            strSql = strSql.Replace("FAgreeTypeID", "E.FAgreeTypeID");
            strSql = strSql.Replace("FAgreeName", "E.FAgreeName");
            strSql = strSql.Replace("FAgreeOrgName", "E.FAgreeOrgName");
            strSql = strSql.Replace("FBillCount", "E.FBillCount");
            strSql = strSql.Replace("FAOnAccountAmt", "E.FAOnAccountAmt");
            strSql = strSql.Replace("FCReceivedAmt", "E.FCReceivedAmt");
            // A non-empty filter is joined to the outer WHERE 1=1 with AND. An empty one adds
            // nothing.
            if (strSql != "")
            {
                strSql = " AND " + strSql;
            }
            return strSql;
        }

        /// <summary>
        /// 设置合计栏数据对象
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Total-row sums are produced for the bill amount, the bill count and the received
            // amount.
            List<SummaryField> result = new List<SummaryField>();
            SummaryField key = new SummaryField("FAOnAccountAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(key);
            key = new SummaryField("FBillCount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(key);
            key = new SummaryField("FCReceivedAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(key);
            return result;
        }
        

    }
}
