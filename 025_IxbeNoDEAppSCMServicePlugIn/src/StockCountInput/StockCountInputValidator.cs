/*
 * Holds the save validators for a stock count input. NoEndInitialStockOrgValidator rejects a
 * document whose stock organization has not finished inventory initialization.
 * CheckBillAuditValidator loads each document's count scheme and builds a temporary table of stock
 * bills. It filters that table by the scheme's organization, date range, owner, keeper, stock and
 * material, and reports every unaudited bill whose material also appears on the count entries. The
 * two push validators run when enabled in the JALMEREN_StockParameter profile; they take a period
 * from Save.GetDate ending at the backup date and reject the save if open bills fall in it.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.STK;
using IxbeNo.DE.Contracts;
using IxbeNo.SCM.App.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountInput
{
    /// <summary>
    /// 无结束初始化库存校验
    /// </summary>
    public class NoEndInitialStockOrgValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
                long SchemeId = Convert.ToInt64(dataEntity["Id"]);
                // The LEFT JOIN keeps the count input row even when its organization has no STK
                // IsInvEndInitial profile with value '1'. ISNULL(T2.FORGID,0) = 0 then selects
                // exactly those unmatched rows, so a count of 1 means initialization is not
                // finished. SchemeId holds the entity's own Id here.
                string sql = string.Format(@"SELECT count(*) 
            FROM T_STK_STKCOUNTINPUT T1 LEFT JOIN T_BAS_SYSTEMPROFILE T2 
            ON T1.FSTOCKORGID = T2.FORGID AND T2.FCATEGORY = 'STK' AND T2.FACCOUNTBOOKID = 0 
            AND T2.FKEY = 'IsInvEndInitial' AND T2.FVALUE = '1'
            WHERE T1.FID = {0} AND ISNULL(T2.FORGID,0) = 0 ", SchemeId);
                int ret = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);

                if (ret > 0)
                {
                    ValidationErrorInfo error = new ValidationErrorInfo("", SchemeId.ToString(), dataEntity.DataEntityIndex, 0, "STKACCOUNT001", "库存组织没有结束初始化，不允许保存！", "库存组织初始化", ErrorLevel.Error);
                    validateContext.AddError(dataEntity, error);
                }
            }
        }
    }

    /// <summary>
    /// 单据审核校验
    /// </summary>
    public class CheckBillAuditValidator : AbstractValidator
    {
        /// <summary>
        /// Works only when at least one referenced scheme loads; with none, no temporary table is
        /// built and no error is added.
        /// </summary>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // Distinct scheme ids go into one IN list, so all schemes load in a single
            // view-service call.
            string SchemeIds = string.Join(",", dataEntities.Select(p => Convert.ToInt64(p["SchemeId"])).Distinct());
            var viewService = Kingdee.BOS.Contracts.ServiceFactory.GetViewService(ctx);
            var filter = new OQLFilter();
            filter.Add(new OQLFilterHeadEntityItem()
            {
                EntityKey = "FBillHead",
                FilterString = string.Format(" FID IN ({0}) ", SchemeIds)
            });
            var schemes = viewService.Load(ctx, "JALMEREN_StockCountSchemeTemplet", null, filter);
            if (schemes.Length > 0) 
            {
                long[] orgs = dataEntities.Select(p => Convert.ToInt64(p["StockOrgId_Id"])).ToArray();
                List<string> invOperateForms = new List<string>();
                invOperateForms.Add("STK_InvInit");
                // The service receives begin dates per organization from GetPreCloseDateInfo.
                // BuildStockBillData is given the STK_InvInit form list and a filter on status
                // other than 'Z' and 'C', and returns a temporary table name that
                // GetBillSelectString substitutes for T_STK_STKCNTSCHEMEFIELDS.
                StockBillDataService service = new StockBillDataService(ctx, this.GetPreCloseDateInfo(ctx, orgs));
                string FilterSetting = " SETTING[FDOCUMENTSTATUS] <> 'Z' AND SETTING[FDOCUMENTSTATUS] <> 'C' ";
                string tmpTable = service.BuildStockBillData(invOperateForms, FilterSetting);

                //获取库存组织时间范围
                List<OrgDate> orgDateList = this.GetStockOrgDate(ctx, dataEntities);
                string strFilter = "";
                string strSql = "";
                //取得盘点方案特殊字段的业务对象
                var frmService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
                // Its query info supplies the field keys used by the scheme filter and by the
                // selected columns.
                FormMetadata meta = frmService.Load(ctx, "STK_StkCountSchemeFilterFileds", true) as FormMetadata; 
                BusinessInfo info = meta.BusinessInfo;

                foreach (ExtendedDataEntity dataEntity in dataEntities)
                {
                    long SchemeId = Convert.ToInt64(dataEntity["SchemeId"]);
                    DynamicObject scheme = schemes.FirstOrDefault(s => Convert.ToInt64(s["Id"]) == SchemeId);
                    // An entity whose scheme did not load is skipped without an error.
                    if (scheme == null)
                    {
                        continue;
                    }
                    strFilter = this.GetSchemeFilter(ctx, scheme, true, orgDateList);
                    strSql = this.GetBillSelectString(ctx, Convert.ToInt64(dataEntity["Id"]), info, strFilter, tmpTable);

                    // Each returned row is one unaudited bill that shares a material with this
                    // count input, and it produces its own STKACCOUNT002 error naming the bill
                    // type and number.
                    DynamicObjectCollection dycNotAuditBill = DBUtils.ExecuteDynamicObject(ctx, strSql);
                    if (dycNotAuditBill != null && dycNotAuditBill.Count>0 )
                    {
                        foreach (var item in dycNotAuditBill)
                        {
                            var error = new ValidationErrorInfo("", dataEntity["Id"].ToString(), dataEntity.DataEntityIndex, 0, "STKACCOUNT002"
                                    , string.Format("{0}中单据{1}未审核，不允许保存！", item["FBILLNAME"].ToString(), item["FBILLNO"].ToString()), "单据是否审核", ErrorLevel.Error);
                            validateContext.AddError(dataEntity, error);
                        }
                    }
                }
                // Dropped only after every entity is checked, because each per-entity query reads
                // the temporary table.
                CommonService.DropTmpTable(ctx, tmpTable);
            }
        }
        /// <summary>
        /// Gives each organization its latest STK close date as BeginDate. An organization with no
        /// close record gets its start-stock date minus one day, and one with neither gets no
        /// entry. orgIds comes straight from the entities, so an organization shared by two
        /// entities gets two entries.
        /// </summary>
        private List<OrgDate> GetPreCloseDateInfo(Context ctx, IEnumerable<long> orgIds)
        {
            List<OrgDate> ret = new List<OrgDate>();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT FORGID,MAX(FCLOSEDATE) AS FCLOSEDATE ");
            sb.AppendLine("FROM T_STK_CLOSEPROFILE ");
            sb.AppendFormat(" WHERE FCATEGORY = 'STK' AND FORGID IN ({0}) ", string.Join(",", orgIds.ToArray()));
            sb.AppendLine(" GROUP BY FORGID ");

            DataTable dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];
            IxbeNo.SCM.App.Core.StartStockService service = new IxbeNo.SCM.App.Core.StartStockService();
            Dictionary<string, object> stockDates = service.GetBatchStockDate(ctx, orgIds.ToList());

            DateTime endDate = new DateTime(1753, 1, 1);
            foreach (long orgId in orgIds)
            {
                var sRet = dt.Select(string.Format("FORGID = {0} ", orgId));
                // GROUP BY returns at most one row per organization, so exactly one match means
                // the organization has been closed.
                if (sRet.Count() == 1)
                {
                    ret.Add(new OrgDate
                    {
                        OrgId = Convert.ToInt64(orgId),
                        BeginDate = Convert.ToDateTime(sRet[0]["FCLOSEDATE"])
                    });
                }
                else if (stockDates != null && stockDates.Keys.Contains(orgId.ToString()))
                {
                    // The start-stock value is parsed from its string form and moved back one day
                    // with its time kept, so a start on day D gives day D−1.
                    DateTime.TryParse(stockDates[orgId.ToString()].ToString(), out endDate);
                    ret.Add(new OrgDate
                    {
                        OrgId = Convert.ToInt64(orgId),
                        BeginDate = endDate.AddDays(-1)
                    });
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns one OrgDate per entity, in entity order, ending at that entity's Date. It begins
        /// at the close date when one exists, or else at the start-stock date without the one-day
        /// shift used by GetPreCloseDateInfo and Save.GetDate. An entity whose organization has
        /// neither date still gets an entry, with OrgId left as a new OrgDate sets it.
        /// </summary>
        private List<OrgDate> GetStockOrgDate(Context ctx, ExtendedDataEntity[] dyc)
        {
            List<long> orgIds = new List<long>();
            long Orgd = 0;
            //库存组织去重
            for (int i = 0; i < dyc.Length; i++)
            {
                // Organizations are collected once each, so the close-date and start-date lookups
                // receive no repeats.
                Orgd = Convert.ToInt64(dyc[i]["StockOrgId_Id"]);
                if (!orgIds.Contains(Orgd))
                {
                    orgIds.Add(Orgd);
                }
            }
            Dictionary<long, DateTime> closeDates = CommonService.GetStkCloseDate(ctx, orgIds);

            IxbeNo.SCM.App.Core.StartStockService service = new IxbeNo.SCM.App.Core.StartStockService();
            Dictionary<string, object> stockDates = service.GetBatchStockDate(ctx, orgIds);
            Dictionary<long, DateTime> dates = new Dictionary<long, DateTime>();
            // Start dates are kept only for organizations that lack a close date.
            foreach (KeyValuePair<string, object> item in stockDates)
            {
                if (!closeDates.ContainsKey(Convert.ToInt64(item.Key)) && !dates.ContainsKey(Convert.ToInt64(item.Key)))
                {
                    dates.Add(Convert.ToInt64(item.Key), Convert.ToDateTime(item.Value.ToString()));
                }
            }
            List<OrgDate> orgDateList = new List<OrgDate>();
            OrgDate orgDate = null;
            for (int i = 0; i < dyc.Length; i++)
            {
                Orgd = Convert.ToInt64(dyc[i]["StockOrgId_Id"]);
                orgDate = new OrgDate();
                if (closeDates.ContainsKey(Orgd))
                {
                    orgDate.BeginDate = closeDates[Orgd];
                    orgDate.OrgId = Orgd;
                }
                else if (dates.ContainsKey(Orgd))
                {
                    orgDate.BeginDate = dates[Orgd];
                    orgDate.OrgId = Orgd;
                }
                orgDate.EndDate = Convert.ToDateTime(dyc[i]["Date"].ToString());
                orgDateList.Add(orgDate);
            }
            return orgDateList;
        }
        /// <summary>
        /// Builds a SQL filter over the scheme filter fields. It starts with the scheme's use
        /// organization, and isFilterBill also excludes statuses 'Z' and 'C', cancel status 'B' and
        /// STK_InvInit bills. Then come the date range, owner, keeper, stock range and material
        /// range. For example, stocks numbered A to C yield FStockID.FNumber &gt;= 'A' AND
        /// FStockID.FNumber &lt;= 'C', compared as text.
        /// </summary>
        public string GetSchemeFilter(Context ctx, DynamicObject scheme, bool isFilterBill = true
            , List<OrgDate> orgDateList = null)
        {
            StringBuilder StrB = new StringBuilder();
            StrB.AppendFormat(" ISNULL(FStockOrgID,0) = {0} ", scheme["UseOrgId_Id"]);
            if (isFilterBill)
            {
                StrB.Append(" AND ISNULL(FBillStatus,' ') <> 'Z' AND ISNULL(FBillStatus,' ') <> 'C' AND ISNULL(FBillCancelStatus,' ') <> 'B' AND FFormId <> 'STK_InvInit' ");
            }
            //增加过滤年月
            OrgDate orgDate = orgDateList.Where(d => d.OrgId == Convert.ToInt64(scheme["UseOrgId_Id"])).FirstOrDefault();
            // FirstOrDefault takes the first OrgDate for the scheme's organization, so when
            // several entities share that organization the range ends at the first entity's Date;
            // with no match, no date clause is added.
            if (orgDate != null)
            {
                StrB.AppendFormat(" AND FBillDate BETWEEN {0} AND {1} ", this.GetDateFormat(ctx, orgDate.BeginDate)
                    , this.GetDateFormat(ctx, orgDate.EndDate));
            }
            // 货主类型
            if (scheme["OwnerTypeId"] != null && !string.IsNullOrWhiteSpace(scheme["OwnerTypeId"].ToString()))
            {
                StrB.AppendFormat(" AND FOwnerTypeId = '{0}' ", this.QuoteText(scheme["OwnerTypeId"]));
            }
            // 货主
            if (scheme["OwnerId"] != null && Convert.ToInt64(scheme["OwnerId_Id"]) > 0)
            {
                // Owner, keeper, stock and material match on the referenced object's Number, and
                // each condition is added only when its _Id is positive.
                StrB.AppendFormat(" AND FOwnerId.FNumber = '{0}' ", this.QuoteText(((DynamicObject)scheme["OwnerId"])["Number"]));
            }
            // 保管者类型
            if (scheme["KeeperTypeId"] != null && !string.IsNullOrWhiteSpace(scheme["KeeperTypeId"].ToString()))
            {
                StrB.AppendFormat(" AND FKeeperTypeId = '{0}' ", this.QuoteText(scheme["KeeperTypeId"]));
            }
            // 保管者ID
            if (scheme["KeeperId"] != null && Convert.ToInt64(scheme["KeeperId_Id"]) > 0)
            {
                StrB.AppendFormat(" AND FKeeperID.FNumber = '{0}' ", this.QuoteText(((DynamicObject)scheme["KeeperId"])["Number"]));
            }
            // 仓库
            if (scheme["StockId"] != null && Convert.ToInt64(scheme["StockId_Id"]) > 0)
            {
                StrB.AppendFormat(" AND FStockID.FNumber >= '{0}' ", this.QuoteText(((DynamicObject)scheme["StockId"])["Number"]));
            }
            // 仓库To
            if (scheme["StockIdTo"] != null && Convert.ToInt64(scheme["StockIdTo_Id"]) > 0)
            {
                StrB.AppendFormat(" AND FStockID.FNumber <= '{0}' ", this.QuoteText(((DynamicObject)scheme["StockIdTo"])["Number"]));
            }
            //物料
            if (scheme["MaterialId"] != null && Convert.ToInt64(scheme["MaterialId_Id"]) > 0)
            {
                StrB.AppendFormat(" AND FMaterialID.FNumber >= '{0}' ", this.QuoteText(((DynamicObject)scheme["MaterialId"])["Number"]));
            }
            //物料To
            if (scheme["MaterialIdTo"] != null && Convert.ToInt64(scheme["MaterialIdTo_Id"]) > 0)
            {
                StrB.AppendFormat(" AND FMaterialID.FNumber <= '{0}' ", this.QuoteText(((DynamicObject)scheme["MaterialIdTo"])["Number"]));
            }
            string strOrgFilter = StrB.ToString();
            StrB.Clear();
            // The fixed conditions are wrapped in parentheses before the scheme's free
            // FilterString is ANDed on in its own parentheses, so an OR inside either part cannot
            // widen the other.
            StrB.AppendFormat(" ({0}) ", strOrgFilter);
            /*
             * 自由过滤添加括号
             */
            if (scheme["FilterString"] != null && !string.IsNullOrWhiteSpace(scheme["FilterString"].ToString()))
            {
                StrB.AppendFormat(" AND ( {0} ) ", scheme["FilterString"].ToString());
            }
            return StrB.ToString();

        }
        private string QuoteText(object value)
        {
            // Doubles single quotes so a value like a'b becomes a''b inside a quoted SQL literal.
            return Convert.ToString(value).Replace("'", "''");
        }
        private string GetDateFormat(Context ctx, DateTime dt)
        {
            // Oracle gets a to_date call whose mask matches the invariant yyyy-MM-dd HH-mm-ss
            // text, hyphens in the time included. Other databases get DateTime.ToString() in
            // quotes, which follows the current culture.
            return ctx.DatabaseType == DatabaseType.Oracle ? string.Format("to_date('{0}','yyyy-mm-dd hh24-mi-ss')", dt.ToString("yyyy-MM-dd HH-mm-ss", System.Globalization.CultureInfo.InvariantCulture)) : string.Format("'{0}'", dt.ToString());
        }
        /// <summary>
        /// Builds the query for one count input: the scheme-field query selecting bill number, form
        /// id, bill id and material, with the base table name replaced by the temporary table so it
        /// reads the built bill data.
        /// </summary>
        private string GetBillSelectString(Context ctx, long id, BusinessInfo info, string filter, string tmpTableName)
        {

            string strQuery = string.Empty;
            List<SelectorItemInfo> selectorItems = new List<SelectorItemInfo>();
            selectorItems.Add(new SelectorItemInfo("FBillNo"));
            selectorItems.Add(new SelectorItemInfo("FFormId"));
            selectorItems.Add(new SelectorItemInfo("FBillId"));
            selectorItems.Add(new SelectorItemInfo("FMATERIALID"));
            DynamicSqlBuilder dynamicSql = new DynamicSqlBuilder(ctx, info.GetQueryInfo(), filter, "", selectorItems);
            strQuery = dynamicSql.BuildSqlForQuery();
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat("SELECT DISTINCT B.FNAME AS FBILLNAME,A.* from ( {0} ) A ",
                strQuery.Replace("T_STK_STKCNTSCHEMEFIELDS", tmpTableName));
            // The inner joins keep only bills whose material is on an entry of count input id;
            // DISTINCT collapses repeats when several entries share a material.
            strSql.AppendLine(" inner join T_STK_STKCOUNTINPUTENTRY C on C.FMATERIALID=A.FMATERIALID ");
            strSql.AppendFormat(" inner join T_STK_STKCOUNTINPUT D on C.FID=D.FID and D.FID = {0} ", id);
            // The left join adds the bill type name in the user's locale as FBILLNAME, and a bill
            // is kept even when no name row exists.
            strSql.AppendFormat("LEFT JOIN T_META_OBJECTTYPE_L B  ON A.FFORMID=B.FID AND B.FLOCALEID={0}", ctx.UserLocale.LCID);

            return strSql.ToString();
        }
    }

    /// <summary>
    /// 销售小票单不存在未下推食品材料耗用校验
    /// </summary>
    public class POSSalesToMATCUSTBillValidator : AbstractValidator
    {
        /// <summary>
        /// For each entity with IsPushSPMATCUST enabled, looks for open food sales lists between
        /// the GetDate begin and the entity's BackUpDate, and adds one STKACCOUNT003 error for each
        /// entity that fails.
        /// </summary>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
                long OrgId = Convert.ToInt64(dataEntity["StockOrgId_id"]);
                IxbeNo.DE.Contracts.ICommonService service = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
                // Defaults to false and compares case-insensitively with "true"; when the setting
                // is off, the entity is not checked.
                string IsPushData = service.GetSystemProfile(this.Context,OrgId , "JALMEREN_StockParameter", "IsPushSPMATCUST", false).ToString();
                if (StringUtils.EqualsIgnoreCase(IsPushData, "true"))
                {
                    OrgDate orgdate = Save.GetDate(ctx, OrgId, Convert.ToDateTime(dataEntity["BackUpDate"]));
                    if (ExistPOSSalesBill(ctx, OrgId, orgdate))
                    {
                        ValidationErrorInfo error = new ValidationErrorInfo("", dataEntity["Id"].ToString(), dataEntity.DataEntityIndex, dataEntity.RowIndex, "STKACCOUNT003", "在账存期间食品销售清单存在未下推食品材料耗用单的单据，不允许保存！", "单据是否下推", ErrorLevel.Error);
                        validateContext.AddError(dataEntity, error);
                    }
                }
            }
        }

        /// <summary>
        /// 判断源表是否存在未下推食品材料耗用单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private Boolean ExistPOSSalesBill(Context ctx,long orgId, OrgDate date)
        {
            // Counts bills with FCLOSESTATUS 'A' as not yet pushed. Both bounds are written with
            // ToShortDateString, so times are dropped and the dates follow the current culture's
            // format.
            string sql = string.Format("select count(*) from T_TALNOVEL_POSSalesBill WHERE FCLOSESTATUS = 'A' and  FOrgId = {0} and FBUSINESSDATE between '{1}' and '{2}'", orgId,
                date.BeginDate.ToShortDateString(), date.EndDate.ToShortDateString());
            int ret = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
            return ret > 0;
        }
    }

    /// <summary>
    /// 食品报损单不存在未下推食品材料耗用校验
    /// </summary>
    public class FoodDamageToMATCUSTBillValidator : AbstractValidator
    {
        /// <summary>
        /// Follows the same steps as the food sales list check, driven by FIsFoodDamagePush and
        /// reporting STKACCOUNT004.
        /// </summary>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
                long OrgId = Convert.ToInt64(dataEntity["StockOrgId_id"]);
                IxbeNo.DE.Contracts.ICommonService service = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
                string IsPushData = service.GetSystemProfile(this.Context, OrgId, "JALMEREN_StockParameter", "FIsFoodDamagePush", false).ToString();
                if (StringUtils.EqualsIgnoreCase(IsPushData, "true"))
                {
                    OrgDate orgdate = Save.GetDate(ctx, OrgId, Convert.ToDateTime(dataEntity["BackUpDate"]));
                    if (ExistFoodDamageBill(ctx, OrgId, orgdate))
                    {
                        ValidationErrorInfo error = new ValidationErrorInfo("", dataEntity["Id"].ToString(), dataEntity.DataEntityIndex, dataEntity.RowIndex, "STKACCOUNT004", "在账存期间食品报损单存在未下推食品材料耗用单的单据，不允许保存！", "单据是否下推", ErrorLevel.Error);
                        validateContext.AddError(dataEntity, error);
                    }
                }
            }
        }

        /// <summary>
        /// 判断源表是否存在未下推食品材料耗用单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private Boolean ExistFoodDamageBill(Context ctx, long orgId, OrgDate date)
        {
            // Counts food damage bills with FCLOSESTATUS 'A' whose FDATE lies between the begin
            // and end dates, both written as short date strings.
            string sql = string.Format("select count(*) from T_TALNOVEL_FOODDAMAGE WHERE FCLOSESTATUS = 'A' and  FOrgId = {0} and FDATE between '{1}' and '{2}'", orgId,
                 date.BeginDate.ToShortDateString(), date.EndDate.ToShortDateString());
            int ret = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
            return ret > 0;
        }
    }

}
