/*
 * Serves as the shared base for a store dispatch gross-profit detail report service, holding
 * filter state, temporary table names and helper routines for derived report classes. SetFilter
 * copies the custom filter, or a parent report's filter on drill-down, into fields. Those fields
 * then steer GetDeleteSql, while moreFilter steers GetMoreDeleteSql. Both only queue SQL against
 * tmpRptTbl for a caller to run. GetUpdateAuxProp reads the same table to build display text for
 * auxiliary properties, so tmpRptTbl, empty by default, must hold a populated table name before
 * these helpers or DropTmpTbl are used. BuildRptTitle, SetDecimalControl and the two Create*Tbl
 * methods set up titles, column precision and further scratch tables.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using IxbeNo.FIN.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 门店配送毛利明细表
    /// </summary>
    public class DispatchGrossProfitRptCommon : SysReportBaseService
    {
        protected DataTable pageDt;
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
        /// <summary>
        /// Temporary table names start empty. CreateListTbl and CreateQcpTbl assign tmpListTbl and
        /// tmpQcpTbl, while the delete, aux-property and drop helpers read tmpRptTbl.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;

        /// <summary>
        /// Raw SQL condition text. When it is non-empty, GetMoreDeleteSql removes FORDERBY -200 and
        /// 0 rows of tmpRptTbl that fail it.
        /// </summary>
        protected string moreFilter = string.Empty;

        /// <summary>
        /// Filled by SetFilter. The three flags decide which DELETE statements GetDeleteSql queues.
        /// </summary>
        protected DateTime beginDate;
        protected string stockOrgId = string.Empty;
        /// <summary>
        /// SetFilter gives stkOrgIdCollect and stockOrgId the same StockOrgId text.
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;
        protected bool isNoHappenNoShow;
        protected bool isNoQtyNoShow;
        protected bool isNoBalanceNoShow;
        protected bool canViewAmount = true;
        protected DynamicObject StkOrgAcctPeriod;
        protected string parentFilter = string.Empty;
        protected SendReceiveRptPager pagerParm;
        /// <summary>
        /// Keyed by material id text followed directly by aux property id text, e.g. material 12
        /// and aux 345 give "12345". The value is a semicolon-joined list of aux value names.
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>
        /// Ties the three amount columns (cost, dispatch, profit) to the precision held in
        /// FAmountDecimal. The assignment replaces whatever decimal control list ReportProperty
        /// already had.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> DecimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField ctrlField = new DecimalControlField();
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            ctrlField.ByDecimalControlFieldName = "FCOSTAMOUNT";
            DecimalControlFieldList.Add(ctrlField);

            ctrlField = new DecimalControlField();
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            ctrlField.ByDecimalControlFieldName = "FDISPATCHAMOUNT";
            DecimalControlFieldList.Add(ctrlField);

            ctrlField = new DecimalControlField();
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            ctrlField.ByDecimalControlFieldName = "FPROFITAMOUNT";
            DecimalControlFieldList.Add(ctrlField);


            this.ReportProperty.DecimalControlFieldList = DecimalControlFieldList;
        }
        /// <summary>
        /// 设置报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            // Reads the report's own custom filter, not a parent filter. When ApplyOrgId is
            // missing or blank, an empty title set is returned and no other title is added.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();
            if (this.GetDataByKey(customFilter, "ApplyOrgId").Length <= 0)
            {
                return title;
            }

            title.AddTitle("FApplyOrgName", string.Format("{0}({1})", ((customFilter["ApplyOrgId"]).ToString()), ((customFilter["ApplyOrgId"]).ToString())));
            title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
            title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString());
            // Material and stock ranges are each rendered by GetTitleScrope from the begin and end
            // base-data objects.
            title.AddTitle("FMaterialScope", this.GetTitleScrope((customFilter["BeginMaterialId"] as DynamicObject), (customFilter["EndMaterialId"] as DynamicObject)));
            title.AddTitle("FStockScope", this.GetTitleScrope((customFilter["BeginStockId"] as DynamicObject), (customFilter["EndStockId"] as DynamicObject)));
            //单据状态

            switch ((customFilter["BillStatus"]).ToString().ToUpper())
            {
                // The status code is upper-cased before matching, so "all" or "c" also match. Any
                // code outside ALL and A–D adds no FBillStatus title.
                case "ALL":
                    title.AddTitle("FBillStatus", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM));
                    break;
                case "A":
                    title.AddTitle("FBillStatus", ResManager.LoadKDString("创建", "016003000000055", SubSystemType.SCM));
                    break;
                case "B":
                    title.AddTitle("FBillStatus", ResManager.LoadKDString("审核中", "016003000000056", SubSystemType.SCM));
                    break;
                case "C":
                    title.AddTitle("FBillStatus", ResManager.LoadKDString("已审核", "016003000000057", SubSystemType.SCM));
                    break;
                case "D":
                    title.AddTitle("FBillStatus", ResManager.LoadKDString("重新审核", "016003000000058", SubSystemType.SCM));
                    break;
            }
            //汇总单位
            switch ((customFilter["SummaryBasis"]).ToString().ToUpper())
            {
                // Only summary bases "1" and "2" add an FGroupBy title; any other value leaves it
                // out.
                case "1":
                    title.AddTitle("FGroupBy", ResManager.LoadKDString("收获门店+物料", "016003000000253", SubSystemType.SCM));
                    break;

                case "2":
                    title.AddTitle("FGroupBy", ResManager.LoadKDString("收获门店+物料类型", "016003000000254", SubSystemType.SCM));
                    break;
            }
            return title;
        }
        /// <summary>
        /// 获取字典的value
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns text only when the object, the value and its string form are all non-blank.
            // Otherwise it returns an empty string, so callers test Length > 0 instead of null.
            if (dy != null && dy[key] != null && (!String.IsNullOrWhiteSpace((dy[key]).ToString())))
            {
                return (dy[key]).ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取报表范围范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // The range is chosen by Number alone. With from M01/Steel and to M09/Zinc the result
            // is "M01(Steel)--M09(Zinc)". With only from it is "M01(Steel)--", with only to it is
            // "--M09(Zinc)", and with neither it is the localized "all" text. A blank Name yields
            // "M01()".
            string ret = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                ret = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                ret += "--";
                ret += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                ret = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                ret += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                ret = "--";
                ret += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                ret = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM);//"全部";
            }
            return ret;
        }

        /// <summary>
        /// 连接查询条件
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // If either side is empty, the other is returned unchanged. Otherwise only the second
            // condition is parenthesised, giving "A \n AND (B)", and the first is inserted as
            // given.
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// Builds an escaped timestamp literal of the form {ts 'yyyy-MM-dd HH:mm:ss'} for embedding
        /// in query text. Fractions of a second are dropped.
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 获取并处理过滤条件
        /// </summary>
        /// <param name="filter"></param>
        protected virtual void SetFilter(IRptParams filter)
        {
            #region 获取过滤条件

            // Starts from the current report's custom filter.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // When a report is opened with ParentReportFilter among more than one custom parameter
            // and this is not a refresh, the parent report's filter replaces it. A refresh keeps
            // the current report's own filter.
            if (!filter.IsRefresh && filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                customFilter = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;

            }


            // The organisation value is kept as raw text for later splicing into SQL.
            stkOrgIdCollect = (customFilter["StockOrgId"]).ToString();
            stockOrgId = (customFilter["StockOrgId"]).ToString();


            beginDate = Convert.ToDateTime(customFilter["BeginDate"]);
            isNoBalanceNoShow = Convert.ToBoolean(customFilter["NoBalanceNoShow"]);
            // The flags are read through ToString, so the stored values must convert to "True" or
            // "False".
            isNoHappenNoShow = Convert.ToBoolean((customFilter["NoHappenNoShow"]).ToString());
            isNoQtyNoShow = Convert.ToBoolean((customFilter["NoQtyNoShow"]).ToString());


            #endregion

        }

        /// <summary>
        /// Passes only tmpRptTbl to the platform's temporary-table cleanup.
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dBService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dBService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
        }

        /// <summary>
        /// Builds dctMtrlAuxVal in stages, returning early and leaving it unchanged whenever a
        /// stage finds no rows. First it takes the distinct material/aux pairs from FORDERBY=0
        /// rows. It then loads those aux ids' flex detail rows and gathers their FF-column values.
        /// Next it loads localized value names for those values. Finally, for each pair, it joins
        /// the names that match that pair's own flex values.
        /// </summary>
        protected void GetUpdateAuxProp()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(" SELECT DISTINCT FMATERIALID,FAUXPROPID FROM {0} WHERE FORDERBY=0 AND FAUXPROPID>0 ", this.tmpRptTbl));

            DynamicObjectCollection matAuxObj = DBUtils.ExecuteDynamicObject(this.Context, strSql.ToString());

            if (matAuxObj == null || matAuxObj.Count() == 0)
            {
                return;
            }

            List<long> auxPropIds = new List<long>();
            // Ids can repeat because DISTINCT covers the pair, not the aux id. Repeats are
            // harmless inside the IN list.
            auxPropIds = matAuxObj.Select(p => Convert.ToInt64(p["FAUXPROPID"])).ToList();

            strSql.Clear();
            // The ids are numeric, so they are joined without quotes.
            strSql.AppendLine(string.Format(" SELECT * FROM T_BD_FLEXSITEMDETAILV WHERE FID IN({0}) ", string.Join(",",auxPropIds)));
            DynamicObjectCollection flexObj = DBUtils.ExecuteDynamicObject(this.Context, strSql.ToString());
            if (flexObj == null || flexObj.Count() == 0)
            {
                return;
            }

            List<string> flexIds = new List<string>();
            foreach (DynamicObject dy in flexObj)
            {
                foreach (var item in dy.DynamicObjectType.Properties)
                {
                    // Any column whose upper-cased name contains "FF" anywhere is treated as a
                    // value column. Blank values and values already collected are skipped.
                    if (item.Name.ToUpperInvariant().IndexOf("FF") >= 0)
                    {
                        if (dy[item.Name] != null && (!string.IsNullOrWhiteSpace((dy[item.Name]).ToString())) && !flexIds.Contains((dy[item.Name]).ToString()))
                        {
                            flexIds.Add((dy[item.Name]).ToString());
                        }
                    }

                }

            }
            strSql.Clear();
            strSql.AppendLine(" SELECT DISTINCT MAV.FMATERIALID,MAVL.FNAME,MAV.FID ");
            strSql.AppendLine(" FROM V_BD_MATERIALAUXPTYVALUE MAV ");
            strSql.AppendLine(" INNER JOIN V_BD_MATERIALAUXPTYVALUE_L MAVL ON MAV.FENTRYID=MAVL.FENTRYID ");
            // The collected values are strings, so each is single-quoted with embedded quotes
            // doubled.
            strSql.AppendLine(string.Format(" AND MAV.FID IN('{0}') ", string.Join("','", flexIds.Select(p => p.Replace("'", "''")))));
            // Restricts names to the current user's language so each value contributes one name.
            strSql.AppendLine(string.Format(" AND MAVL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));

            DynamicObjectCollection matAuxValObj = DBUtils.ExecuteDynamicObject(this.Context, strSql.ToString());

            if (matAuxValObj == null || matAuxValObj.Count() == 0)
            {
                return;
            }
            long materialId = 0;
            long auxpropId = 0;
            foreach (DynamicObject dy in matAuxObj)
            {
                materialId = Convert.ToInt64(dy["FMATERIALID"]);
                auxpropId = Convert.ToInt64(dy["FAUXPROPID"]);
                var flex = flexObj.Where(p => Convert.ToInt64(p["FID"]) == auxpropId).FirstOrDefault();

                List<string> lstTmpFlex = new List<string>();
                // Repeats the FF-column scan for this pair's own flex row only, so names from
                // other aux ids are excluded.
                foreach (var item in flex.DynamicObjectType.Properties)
                {
                    if (item.Name.ToUpperInvariant().IndexOf("FF") >= 0)
                    {
                        if (flex[item.Name] != null && (!string.IsNullOrWhiteSpace((flex[item.Name]).ToString())) && !lstTmpFlex.Contains((flex[item.Name]).ToString()))
                        {
                            lstTmpFlex.Add((flex[item.Name]).ToString());
                        }
                    }
                }



                // Example: material 12 with aux 345 whose flex row holds A1 and B2. Name rows for
                // material 12 with FID A1 or B2, say Red and Large, give "Red;Large", in query
                // result order.
                var values = matAuxValObj.Where(p => Convert.ToInt64(p["FMATERIALID"]) == materialId && lstTmpFlex.Contains((p["FID"]).ToString())).Select(p => (p["FNAME"]).ToString());
                // A key that is already present keeps its first value.
                if (!this.dctMtrlAuxVal.ContainsKey(materialId.ToString() + auxpropId.ToString()))
                {
                    this.dctMtrlAuxVal.Add(materialId.ToString() + auxpropId.ToString(), string.Join(";", values.ToList()));
                }


            }


        }


        /// <summary>
        /// 获取删除查询条件的SQL
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetMoreDeleteSql(List<SqlObject> lstSql)
        {
            // Queues at most one statement and executes nothing itself. moreFilter is spliced raw
            // inside NOT(...), so it must be valid SQL over tmpRptTbl columns. A row whose
            // condition evaluates to SQL NULL is not deleted.
            StringBuilder strSql = new StringBuilder();
            if (this.moreFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" DELETE FROM {0} WHERE (FORDERBY IN(-200,0)) AND NOT({1}) ", this.tmpRptTbl, this.moreFilter));
            }
            if (strSql.Length > 0)
            {
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
        }

        /// <summary>
        /// 删除不符合条件的数据
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetDeleteSql(List<SqlObject> lstSql)
        {
            // Queues up to three deletes in a fixed order: no movement, zero balance, zero
            // quantity. The builder is cleared before each later statement so earlier text is not
            // repeated. For database types other than SQL Server and Oracle, the balance and
            // quantity deletes are not queued.
            StringBuilder strSql = new StringBuilder();

            //无发生额不显示
            if (isNoHappenNoShow)
            {
                // Removes FORDERBY -200 and 0 rows whose base in and out quantities are both zero.
                strSql.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEINQTY=0 AND FBASEOUTQTY=0 AND FORDERBY IN (-200,0) ", this.tmpRptTbl));
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            //期初总计为 0 不显示
            if (isNoBalanceNoShow)
            {
                // For every material/lot/aux group whose FORDERBY=100 row has FJCAMOUNT=0, this
                // removes that group's -100, 0, 100 and 200 rows. Rows at -200 are not touched.
                // SQL Server needs the DELETE alias FROM form.
                if (this.Context.DatabaseType == DatabaseType.MS_SQL_Server) //Sql Server
                {
                    strSql.Clear();

                    strSql.AppendLine("/*dialect*/");
                    strSql.AppendLine(string.Format(" DELETE T0 FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    strSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FJCAMOUNT=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    strSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                }
                else if (this.Context.DatabaseType == DatabaseType.Oracle) //Oracle
                {
                    // Oracle takes the alias after the table name instead. The condition is
                    // otherwise identical to the SQL Server form.
                    strSql.Clear();

                    strSql.AppendLine("/*dialect*/");
                    strSql.AppendLine(string.Format(" DELETE FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    strSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FJCAMOUNT=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    strSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                }
            }
            //期初数量为 0 不显示
            if (isNoQtyNoShow)
            {
                // Same grouping rule as the balance delete, but the group is dropped when its
                // FORDERBY=100 row has FBASEJCQTY=0.
                if (this.Context.DatabaseType == DatabaseType.MS_SQL_Server) //Sql Server
                {
                    strSql.Clear();

                    strSql.AppendLine("/*dialect*/");
                    strSql.AppendLine(string.Format(" DELETE T0 FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    strSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FBASEJCQTY=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    strSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                }
                else if (this.Context.DatabaseType == DatabaseType.Oracle) //Oracle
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
        /// Allocates a new temporary name into tmpListTbl and creates a table of organisation,
        /// owner, material, lot, stock, stock status and source bill columns plus FORDERBY.
        /// </summary>
        protected void CreateListTbl()
        {
            IDBService dBService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpListTbl = dBService.CreateTemporaryTableName(this.Context);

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
            // FLOTNO is NOT NULL with a single-space default, so a row without a lot holds ' '
            // rather than NULL.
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

            // RequiresNew runs the CREATE TABLE in its own transaction, committed independently of
            // any surrounding one.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, strSql.ToString());
                scope.Complete();
            }
        }

        /// <summary>
        /// Allocates tmpQcpTbl and creates a price table keyed by material, aux property and lot.
        /// FIOPRICE keeps ten decimal places, and FDATE is stored as text rather than a date type.
        /// </summary>
        protected void CreateQcpTbl()
        {
            IDBService dBService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpQcpTbl = dBService.CreateTemporaryTableName(this.Context);

            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpQcpTbl));
            strSql.AppendLine("     FGUID VARCHAR(36) NULL, ");
            strSql.AppendLine("     FIOPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine("     FDATE VARCHAR(36) NULL, ");
            strSql.AppendLine("     FMATERIALID INT NULL DEFAULT(0), ");
            strSql.AppendLine("     FAUXPROPID INT NULL DEFAULT(0), ");
            strSql.AppendLine("     FLOTNO NVARCHAR(255) NULL DEFAULT(' ') ");

            strSql.AppendLine(" ) ");

            // As with the list table, the DDL runs and commits in its own new transaction.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, strSql.ToString());
                scope.Complete();
            }
        }

    }
}
