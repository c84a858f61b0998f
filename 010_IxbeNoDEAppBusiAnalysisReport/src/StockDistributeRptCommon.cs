/*
 * Shared base for stock distribution reports: it turns the report filter into protected fields,
 * builds the report title, creates temporary tables, builds DELETE statements that thin out the
 * rows held in tmpRptTbl, and caches display text for auxiliary properties. SetFilter must run
 * first because the display flags and organisation fields it sets are read by GetDeleteSql and by
 * title-related code. tmpRptTbl must hold a table name before GetUpdateAuxProp, GetMoreDeleteSql,
 * GetDeleteSql or DropTmpTbl run, since each puts that name straight into SQL. The delete helpers
 * only append SqlObject entries to a caller's list and execute nothing themselves. The Create
 * methods run their DDL at once in a separate transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 库存分布报表公共基类
    /// </summary>
    public class StockDistributeRptCommon : SysReportBaseService
    {
        #region 定义变量

        /// <summary>
        /// 表头列表
        /// </summary>
        protected DataTable pageDt;
        /// <summary>
        /// 开帐日期
        /// </summary>
        protected DateTime beginDate;
        /// <summary>
        /// 不显示无发生
        /// </summary>
        protected bool isNoHappenNoShow = false;
        /// <summary>
        /// 不显示零库存
        /// </summary>
        protected bool isNoQtyNoShow = false;
        /// <summary>
        /// 不显示零余额
        /// </summary>
        protected bool isNoBalanceNoShow = false;
        /// <summary>
        /// 库存组织开启期间
        /// </summary>
        protected DynamicObject StkOrgAcctPeriod;

        /// <summary>
        /// List of AbstractBADetailGetData instances, created empty with the object.
        /// </summary>
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();

        /// <summary>
        /// 临时报表信息表
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>
        /// 更多过滤条件
        /// </summary>
        protected string moreFilter = string.Empty;

        /// <summary>
        /// 表头临时表
        /// </summary>
        protected string tmpListTbl = string.Empty;

        /// <summary>
        /// 计价期间收集临时表
        /// </summary>
        protected string tmpQcpTbl = string.Empty;

        /// <summary>
        /// Holds a temporary table name and starts as an empty string.
        /// </summary>
        protected string tmpFullTbl = string.Empty;
        /// <summary>
        /// 更多需要限制的对象
        /// </summary>
        protected string stockOrgId = string.Empty;

        /// <summary>
        /// 库存组织
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;

        /// <summary>
        /// 是否可以查看期初期末金额 true-可以查看 
        /// </summary>
        protected bool canViewAmount = true;

        /// <summary>
        /// 过滤条件
        /// </summary>
        protected string parentFilter = string.Empty;

        /// <summary>
        /// 辅助属性缓存，减少取辅助属性查询次数
        /// KEY 辅助属性ID
        /// VALUE:辅助属性值对象
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        /// <summary>
        /// 库存组织开启日期（非开启组织默认为最大日期）
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>
        /// 分页条件
        /// </summary>
        protected SendReceiveRptPager pagerParm;
        #endregion

        #region 私有方法

        /// <summary>
        /// 设置是否激活小数控制（多级时影响跨级显示）
        /// </summary>
        protected void SetDecimalControl()
        {
            // Pairs the quantity column FQTY with the column FQtyDecimal that carries its decimal
            // precision, so each row's quantity is shown with that row's own precision.
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FQTY";
            decimalControlFieldList.Add(decimalControlField);

            // Assigning a new list replaces any decimal control entries set earlier on
            // ReportProperty rather than adding to them.
            ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        /// <summary>
        /// Builds the header titles from the custom filter, but only when a stock organisation is
        /// selected; otherwise the returned ReportTitles has no entries.
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject objCustomFilter = filter.FilterParameter.CustomFilter;
            ReportTitles tit = new ReportTitles();

            // GetDataByKey returns an empty string for a null, missing or blank value, so this
            // test also guards the index reads below.
            if (GetDataByKey(objCustomFilter, "StockOrgId").Length > 0)
            {
                // The organisation title shows the StockOrgId value twice in the form
                // "value(value)".
                tit.AddTitle("FStockOrgName", string.Format("{0}({1})", objCustomFilter["StockOrgId"].ToString(), objCustomFilter["StockOrgId"].ToString()));

                //物料范围
                tit.AddTitle("FMaterialScope", GetTitleScrope(objCustomFilter["BeginMaterialId"] as DynamicObject, objCustomFilter["EndMaterialId"] as DynamicObject));

                //仓库范围
                tit.AddTitle("FStockScope", GetTitleScrope(objCustomFilter["BeginStockId"] as DynamicObject, objCustomFilter["EndStockId"] as DynamicObject));

                // Calling ToString on a null SummaryBasis throws, so the filter must always supply
                // it; only the value "1" adds the group-by title.
                string SummaryBasis = objCustomFilter["SummaryBasis"].ToString().ToUpper();
                if (SummaryBasis == "1")
                {
                    tit.AddTitle("FGroupBy", ResManager.LoadKDString("组织机构+物料", "016003000000376", SubSystemType.SCM));
                }
            }
            return tit;
        }

        /// <summary>
        /// 获取自定义参数 
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Whitespace-only values count as empty, so callers can test Length > 0 to mean "has a
            // real value".
            if ((dy != null) && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from,
            DynamicObject to)
        {
            string finalText = string.Empty;
            // Four cases: both ends give "from--to", only from gives "F01(Bolt)--", only to gives
            // "--F09(Nut)", and neither gives the localized text for "all"; each end is printed as
            // Number(Name).
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                finalText = string.Format("{0}({1})", GetDataByKey(from, "Number"),
                    GetDataByKey(from, "Name"));
                finalText += "--";
                finalText += string.Format("{0}({1})", GetDataByKey(to, "Number"),
                     GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                finalText = string.Format("{0}({1})", GetDataByKey(from, "Number"),
                    GetDataByKey(from, "Name"));
                finalText += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                finalText = "--";
                finalText += string.Format("{0}({1})", GetDataByKey(to, "Number"),
                     GetDataByKey(to, "Name"));
            }
            else
            {
                // Reached when neither bound has a Number, including when both DynamicObjects are
                // null.
                finalText = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM);
            }
            return finalText;
        }

        /// <summary>
        /// 与过滤条件
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // StringUtils.IsEmpty decides the empty case, so one missing side returns the other
            // side unchanged and two empty sides return filter2.
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }

            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }

            // Only the second filter is wrapped in parentheses; for example "A=1" and "B=2 OR C=3"
            // give "A=1 \n AND (B=2 OR C=3)", and the OR stays bound inside its group.
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Produces an ODBC-style {ts '...'} timestamp literal with 24-hour time and second
            // precision; fractional seconds are dropped.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 设置过滤条件
        /// </summary>
        protected virtual void SetFilter(IRptParams filter)
        {
            
            DynamicObject objCustomFilter = filter.FilterParameter.CustomFilter;
            // When this is not a refresh and the caller passed a ParentReportFilter among more
            // than one custom parameter, the parent's custom filter is read in place of this
            // report's own.
            if (!filter.IsRefresh && filter.CustomParams.Count() > 1
                && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                objCustomFilter = (filter.CustomParams["ParentReportFilter"] as FilterParameter).CustomFilter;
            }
            // Both organisation fields get the same raw StockOrgId text; ToString throws if the
            // value is null.
            this.stkOrgIdCollect = objCustomFilter["StockOrgId"].ToString();
            this.stockOrgId = objCustomFilter["StockOrgId"].ToString();
            // Convert.ToDateTime returns DateTime.MinValue for a null value, so a missing
            // BeginDate does not throw here.
            beginDate = Convert.ToDateTime(objCustomFilter["BeginDate"]);
            isNoBalanceNoShow = Convert.ToBoolean(objCustomFilter["NoBalanceNoShow"]);
            // Convert.ToBoolean on a string accepts only "True" or "False" (any case) and throws
            // on other text, so these flags must be stored as booleans.
            isNoHappenNoShow = Convert.ToBoolean(objCustomFilter["NoHappenNoShow"].ToString());
            isNoQtyNoShow = Convert.ToBoolean(objCustomFilter["NoQtyNoShow"].ToString());
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            var dbService = ServiceHelper.GetService<IDBService>();
            // Only tmpRptTbl is released here; the list and price-period table names are not
            // passed.
            dbService.DeleteTemporaryTableName(Context, new String[] { tmpRptTbl });
        }

        /// <summary> 
        /// 取得辅助属性值
        /// </summary>
        protected void GetUpdateAuxProp()
        {
            //增加辅助属性的特殊处理，取所有辅助属性
            StringBuilder strSql = new StringBuilder();
            //所有不同辅助属性
            strSql.AppendLine(string.Format(" SELECT DISTINCT FMATERIALID,FAUXPROPID FROM {0} WHERE FORDERBY=0 AND FAUXPROPID>0 ", tmpRptTbl));
            // Pulls the distinct material and auxiliary-property pairs from the summary rows
            // (FORDERBY=0) and returns early if none have an auxiliary property.
            DynamicObjectCollection dyAllMtrlAux = DBUtils.ExecuteDynamicObject(Context, strSql.ToString());
            if (dyAllMtrlAux == null || dyAllMtrlAux.Count() == 0)
            {
                return;
            }
            List<long> lstMtrlAuxID = new List<long>();
            // The same FAUXPROPID can appear under several materials, so this list may repeat ids;
            // that is harmless inside the IN list below.
            lstMtrlAuxID = dyAllMtrlAux.Select(p => Convert.ToInt64(p["FAUXPROPID"])).ToList();
            //所有不同辅助属性的辅助属性明细
            strSql.Clear();
            // The ids are numbers converted from the database, so they are joined into the IN list
            // without quotes.
            strSql.AppendLine(string.Format(" SELECT * FROM T_BD_FLEXSITEMDETAILV WHERE FID IN({0}) ", string.Join(",", lstMtrlAuxID)));
            DynamicObjectCollection dyAllMtrlAuxDtl = DBUtils.ExecuteDynamicObject(Context, strSql.ToString());
            if (dyAllMtrlAuxDtl == null || dyAllMtrlAuxDtl.Count() == 0)
            {
                return;
            }
            //辅助属性ID
            List<string> lstAuxPropID = new List<string>();
            //其中属性值字段直接进行合并到lstAuxPropID
            foreach (var tmpAux in dyAllMtrlAuxDtl)
            {
                // Every column whose upper-cased name contains "FF" and has a non-blank value is
                // taken as a flex item value id; the Contains check keeps each id once across all
                // detail rows.
                foreach (var dy in tmpAux.DynamicObjectType.Properties)
                {
                    if (dy.Name.ToUpperInvariant().IndexOf("FF") >= 0 && tmpAux[dy.Name] != null && !string.IsNullOrWhiteSpace(tmpAux[dy.Name].ToString())
                        && !lstAuxPropID.Contains(tmpAux[dy.Name].ToString()))
                    {
                        lstAuxPropID.Add(tmpAux[dy.Name].ToString());
                    }
                }
            }
            //物料属性值明细
            strSql.Clear();
            strSql.AppendLine(" SELECT DISTINCT MAV.FMATERIALID,MAVL.FNAME,MAV.FID ");
            strSql.AppendLine(" FROM V_BD_MATERIALAUXPTYVALUE MAV ");
            strSql.AppendLine(" INNER JOIN V_BD_MATERIALAUXPTYVALUE_L MAVL ON MAV.FENTRYID=MAVL.FENTRYID ");
            // The ids are string values, so each is quoted and any single quote is doubled before
            // joining, for example ids 7 and 9 give IN('7','9').
            strSql.AppendLine(string.Format(" AND MAV.FID IN('{0}') ", string.Join("','", lstAuxPropID.Select(p => p.Replace("'", "''")))));
            // Names are limited to the current user's locale, so each value id yields at most its
            // text in that language.
            strSql.AppendLine(string.Format(" AND MAVL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            DynamicObjectCollection dyAllMtrlAuxVal = DBUtils.ExecuteDynamicObject(Context, strSql.ToString());
            if (dyAllMtrlAuxVal == null || dyAllMtrlAuxVal.Count() == 0)
            {
                return;
            }
            long materialId = 0;
            long auxpropId = 0;
            DynamicObjectCollection dyAux;
            DynamicObject dyResult;
            // Walks the original material and auxiliary-property pairs so that each pair gets its
            // own cache entry.
            foreach (var tmpMtrlAux in dyAllMtrlAux)
            {
                materialId = Convert.ToInt64(tmpMtrlAux["FMATERIALID"]);
                auxpropId = Convert.ToInt64(tmpMtrlAux["FAUXPROPID"]);
                dyAux = dyAllMtrlAuxDtl;
                // FirstOrDefault returns null when a FAUXPROPID has no detail row in
                // T_BD_FLEXSITEMDETAILV; such an id is skipped and gets no cache entry.
                dyResult = dyAux.Where(p => Convert.ToInt64(p["FID"]) == auxpropId).FirstOrDefault();
                if (dyResult == null)
                {
                    continue;
                }
                //所有匹配的辅助属性
                List<string> lstTmpFlex = new List<string>();
                // Repeats the "FF" column scan on just this property's detail row to get the value
                // ids that belong to it.
                foreach (var dy in dyResult.DynamicObjectType.Properties)
                {
                    if (dy.Name.ToUpperInvariant().IndexOf("FF") >= 0 && dyResult[dy.Name] != null && !string.IsNullOrWhiteSpace(dyResult[dy.Name].ToString())
                        && !lstTmpFlex.Contains(dyResult[dy.Name].ToString()))
                    {
                        lstTmpFlex.Add(dyResult[dy.Name].ToString());
                    }
                }
                // Keeps value names that belong to this material and to one of this property's
                // value ids; the query is lazy and runs in the string.Join below.
                var lstAuxVal = dyAllMtrlAuxVal.Where(p => Convert.ToInt64(p["FMATERIALID"]) == materialId && lstTmpFlex.Contains(p["FID"].ToString())).Select(p => p["FNAME"].ToString());
                // The key is the two ids written one after the other, for example material 12 and
                // property 345 give "12345"; the first entry for a key is kept and later ones are
                // skipped.
                if (!dctMtrlAuxVal.ContainsKey(materialId.ToString() + auxpropId.ToString()))
                {
                    dctMtrlAuxVal.Add(materialId.ToString() + auxpropId.ToString(),
                        string.Join(";", lstAuxVal.ToList()));
                }
            }
        }

        protected void GetMoreDeleteSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            // An empty moreFilter adds no statement, so the caller's list stays unchanged.
            if (moreFilter.Length > 0)
            {
                // Removes rows with FORDERBY -200 or 0 for which moreFilter is not true; under SQL
                // null logic, rows where the filter evaluates to unknown are kept.
                strSql.AppendLine(string.Format(" DELETE FROM {0} WHERE (FORDERBY IN(-200,0)) AND NOT({1}) ", tmpRptTbl, moreFilter));
            }
            if (strSql.Length > 0)
            {
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
        }

        protected void GetDeleteSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            // Deletes FORDERBY -200 and 0 rows whose base in and out quantities are both zero; the
            // builder is still empty here, so no Clear is needed.
            if (isNoHappenNoShow)
            {
                strSql.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEINQTY=0 AND FBASEOUTQTY=0 AND FORDERBY IN (-200,0) ", tmpRptTbl));
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }

            // For each material, lot and auxiliary property whose FORDERBY=100 row has a zero
            // FJCAMOUNT, removes the matching rows with FORDERBY -100, 0, 100 and 200.
            if (isNoBalanceNoShow)
            {
                //期末结存金额=0
                if (Context.DatabaseType == DatabaseType.MS_SQL_Server)
                {
                    strSql.Clear();
                    strSql.AppendLine("/*dialect*/");
                    strSql.AppendLine(string.Format(" DELETE T0 FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    strSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FJCAMOUNT=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    // The group match compares FLOTNO and FAUXPROPID with "=", so rows whose value
                    // is NULL on either side are never matched.
                    strSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                }
                else if (Context.DatabaseType == DatabaseType.Oracle)
                {
                    strSql.Clear();
                    strSql.AppendLine("/*dialect*/");
                    strSql.AppendLine(string.Format(" DELETE FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    strSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FJCAMOUNT=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    strSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                }
            }

            // Same pattern as the amount check, but keyed on a zero FBASEJCQTY in the FORDERBY=100
            // row.
            if (isNoQtyNoShow)
            {
                //期末结存数量=0
                if (Context.DatabaseType == DatabaseType.MS_SQL_Server)
                {
                    strSql.Clear();
                    strSql.AppendLine("/*dialect*/");
                    strSql.AppendLine(string.Format(" DELETE T0 FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    strSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FBASEJCQTY=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    strSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    // This is the final step of the method, so returning here only ends it once
                    // the SQL Server statement has been added.
                    return;
                }
                else if (Context.DatabaseType == DatabaseType.Oracle)
                {
                    strSql.Clear();
                    strSql.AppendLine("/*dialect*/");
                    strSql.AppendLine(string.Format(" DELETE FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    strSql.AppendLine(string.Format("AND EXISTS(SELECT 1 FROM {0} T1 WHERE FBASEJCQTY=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    strSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                }
            }
        }

        /// <summary>
        /// 创建列表临时表
        /// </summary>
        protected void CreateListTbl()
        {
            var dbService = ServiceHelper.GetService<IDBService>();
            // The table name comes from IDBService and is stored in tmpListTbl for later SQL
            // against it.
            tmpListTbl = dbService.CreateTemporaryTableName(Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpListTbl));
            strSql.AppendLine("     FGUID VARCHAR(36) NULL, ");
            strSql.AppendLine("     FSTOCKORGID  INT  NULL DEFAULT(0), ");
            strSql.AppendLine("     FSTOCKORGNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FSTOCKORGNAME  NVARCHAR(100)  NULL, ");

            strSql.AppendLine("     FOWNERTYPEID  VARCHAR(36)  NULL, ");
            strSql.AppendLine("     FOWNERTYPENAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FOWNERID  INT  NULL DEFAULT(0), ");
            strSql.AppendLine("     FOWNERNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FOWNERNAME  NVARCHAR(100)  NULL, ");

            strSql.AppendLine("     FMATERIALTYPEID INT  NULL DEFAULT(0), ");
            strSql.AppendLine("     FMATERIALTYPENAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FMATERIALID  INT  NULL DEFAULT(0), ");
            strSql.AppendLine("     FMATERIALNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FMATERIALNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FMATERIALMODEL  NVARCHAR(100)  NULL, ");

            // The lot number column is non-null with a single-space default, so rows without a lot
            // still hold a value.
            strSql.AppendLine("     FLOTNO  NVARCHAR(100) NOT NULL DEFAULT(' '), ");

            strSql.AppendLine("     FSTOCKID  INT  NULL DEFAULT(0), ");
            strSql.AppendLine("     FSTOCKNUMBER NVARCHAR(100) NULL, ");
            strSql.AppendLine("     FSTOCKNAME  NVARCHAR(100)  NULL, ");

            strSql.AppendLine("     FSTOCKSTATUSID INT NULL DEFAULT(0), ");
            strSql.AppendLine("     FSTOCKSTATUSNUMBER NVARCHAR(100) NULL, ");
            strSql.AppendLine("     FSTOCKSTATUSNAME NVARCHAR(100) NULL, ");

            strSql.AppendLine("     FFORMID  VARCHAR(36)  NULL, ");
            strSql.AppendLine("     FBILLNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FBILLID INT NULL DEFAULT(0), ");
            strSql.AppendLine("     FBILLNO  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FBILLTYPE  VARCHAR(36)  NULL, ");
            strSql.AppendLine("     FBILLTYPENAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FORDERBY  INT  NULL DEFAULT(0) ");
            strSql.AppendLine(" ) ");
            // RequiresNew runs the CREATE TABLE in its own transaction, so it commits whether or
            // not any surrounding transaction later rolls back.
            using (var tran = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, strSql.ToString());
                tran.Complete();
            }
        }

        protected void CreateQcpTbl()
        {
            var dbService = ServiceHelper.GetService<IDBService>();
            // The generated name is kept in tmpQcpTbl; each call creates a new table and
            // overwrites the stored name.
            tmpQcpTbl = dbService.CreateTemporaryTableName(Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpQcpTbl));
            strSql.AppendLine("     FGUID VARCHAR(36) NULL, ");
            strSql.AppendLine("     FIOPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            // FDATE is stored as text rather than a date type, so any comparison against it works
            // on strings.
            strSql.AppendLine("     FDATE VARCHAR(36) NULL, ");
            strSql.AppendLine("     FMATERIALID INT NULL DEFAULT(0), ");
            strSql.AppendLine("     FAUXPROPID INT NULL DEFAULT(0), ");

            strSql.AppendLine("     FLOTNO NVARCHAR(255) NULL DEFAULT(' ') ");

            strSql.AppendLine(" ) ");
            // As in CreateListTbl, the DDL commits in its own transaction, independent of any
            // surrounding one.
            using (var tran = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, strSql.ToString());
                tran.Complete();
            }
        }

        #endregion 私有方法
    }
}
