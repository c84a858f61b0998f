/*
 * A report service base that keeps the filter state of a goods-application summary report and
 * builds its title, decimal precision and cleanup SQL over a temporary working table named by
 * tmpRptTbl. SetFilter reads the custom filter, or the parent report's filter, into fields.
 * GetDeleteSql and GetMoreDeleteSql then turn those fields into DELETE statements, which they
 * append to a caller's list instead of running them. GetUpdateAuxProp reads tmpRptTbl and fills
 * dctMtrlAuxVal with readable auxiliary-property text. tmpRptTbl must already name a filled table
 * before those methods or DropTmpTbl run. CreateListTbl and CreateQcpTbl each allocate and create
 * a further empty temporary table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 报表基类
    /// </summary>
    public class ApplyGoodsSumRptCommon : SysReportBaseService
    {
        //结存明细引用 所有单据的取数类基类
        protected List<RptDetail.AbstractBADetailGetData> lstRptBill = new List<RptDetail.AbstractBADetailGetData>();
        /// <summary>
        /// Name of the working temporary table that GetUpdateAuxProp, GetDeleteSql and
        /// GetMoreDeleteSql query or delete from, and that DropTmpTbl releases.
        /// </summary>
        protected string tmpRptTbl = String.Empty;
        /// <summary>
        /// Set by CreateListTbl to a newly allocated temporary table name.
        /// </summary>
        protected string tmpListTbl = String.Empty;
        /// <summary>
        /// Set by CreateQcpTbl to a newly allocated temporary table name.
        /// </summary>
        protected string tmpQcpTbl = String.Empty;
        /// <summary>
        /// 启用库存启用表缓存表
        /// </summary>
        protected string tmpFullTbl = String.Empty;
        /// <summary>
        /// 过滤条件
        /// </summary>
        protected string moreFilter = String.Empty;
        /// <summary>
        /// 库存组织
        /// </summary>
        protected string stockOrgId = String.Empty;
        /// <summary>
        /// 多过滤条件时用到
        /// </summary>
        protected string stkOrgIdCollect = String.Empty;
        /// <summary>
        /// 开始日期
        /// </summary>
        protected DateTime beginDate;
        /// <summary>
        /// 无发生额 不显示
        /// </summary>
        protected bool isNoHappenNoShow;
        /// <summary>
        /// 无收发数量 不显示
        /// </summary>
        protected bool isNoQtyNoShow;
        /// <summary>
        /// 无结存 不显示
        /// </summary>
        protected bool isNoBalanceNoShow;
        /// <summary>
        /// 可查看金额
        /// </summary>
        protected bool canViewAmount = true;
        protected DynamicObject StkOrgAcctPeriod;
        //分页类
        protected SendReceiveRptPager pagerParm;
        //后端分页 分页取数时返回的结果集
        protected System.Data.DataTable pageDt;
        /// <summary>传递来的表过滤条件</summary>
        protected string parentFilter = String.Empty;
        /// <summary>
        /// <物料内码,辅助属性>
        /// </summary>
        protected Dictionary<String, string> dctMtrlAuxVal = new Dictionary<string, string>();
        /// <summary>
        /// <组织内码,期初开始日期>
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        /// <summary>
        /// 设置小数精度
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each of the five quantity columns takes its decimal places from the FQtyDecimal
            // column of the same row; assigning the list replaces any earlier
            // DecimalControlFieldList on the report property.
            List<DecimalControlField> lstDecimal = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FAPPTOTALQTY";
            lstDecimal.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FHQSTOCKQTY";
            lstDecimal.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FSTOCKOUTQTY";
            lstDecimal.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FAPPLICATIONQTY";
            lstDecimal.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FOUTLETSTOCKQTY";
            lstDecimal.Add(decimalControlField);
            this.ReportProperty.DecimalControlFieldList = lstDecimal;
        }
        /// <summary>
        /// 设置报表页头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            // Reads the report's own custom filter only, unlike SetFilter, which can switch to a
            // parent report's filter; when ApplyOrgId is blank an empty ReportTitles is returned.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles titles = new ReportTitles();
            if (this.GetDataByKey(customFilter, "ApplyOrgId").Length > 0)
            {
                titles.AddTitle("FApplyOrgName", string.Format("{0}({1})", customFilter["ApplyOrgId"].ToString(), customFilter["ApplyOrgId"].ToString()));
                titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                // Either material bound may be null, because GetDataByKey treats a null object as
                // blank.
                titles.AddTitle("FMaterialScope", this.GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));
                // The status code is upper-cased so that lower-case codes match the cases; a value
                // that matches none of the five adds no FBillStatus title.
                string status = customFilter["BillStatus"].ToString().ToUpper();
                switch (status)
                {
                    case "ALL":
                        // LoadKDString looks up localized text by resource id and falls back to
                        // the Chinese text given here.
                        titles.AddTitle("FBillStatus", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM));
                        break;
                    case "A":
                        titles.AddTitle("FBillStatus", ResManager.LoadKDString("创建", "016003000000055", SubSystemType.SCM));
                        break;
                    case "B":
                        titles.AddTitle("FBillStatus", ResManager.LoadKDString("审核中", "016003000000056", SubSystemType.SCM));
                        break;
                    case "C":
                        titles.AddTitle("FBillStatus", ResManager.LoadKDString("已审核", "016003000000057", SubSystemType.SCM));
                        break;
                    case "D":
                        titles.AddTitle("FBillStatus", ResManager.LoadKDString("重新审核", "016003000000058", SubSystemType.SCM));
                        break;
                }
            }
            return titles;
        }
        /// <summary>
        /// 从动态类中获取指定的键对应的值得字符串形式。当字符串不存在时，默认返回String.Empty
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Null, missing and whitespace-only values all give String.Empty, so callers can test
            // Length > 0; for example a value of " " returns "".
            if ((dy != null && dy[key] != null) && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 组装报表头的物料范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
            // Four cases: both numbers give "M01(NameA)--M09(NameB)", only the start gives
            // "M01(NameA)--", only the end gives "--M09(NameB)", and neither gives the localized
            // text for all; a blank name still prints empty brackets, such as "M01()".
            if (this.GetDataByKey(from, "Number").Length > 0 && this.GetDataByKey(to, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                result = result + "--";
                result = result + string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else if (this.GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                result = result + "--";
            }
            else if (this.GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result = result + string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else
            {
                result = Kingdee.BOS.Resource.ResManager.LoadKDString("全部", "016053000000042", Kingdee.BOS.Resource.SubSystemType.SCM);
            }
            return result;
        }
        /// <summary>
        /// 拼接过滤条件
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // When one side is empty the other is returned unchanged, so with both empty the
            // result is filter2.
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            // Only filter2 is wrapped in brackets. For example "A=1" and "B=2 OR C=3" give "A=1 \n
            // AND (B=2 OR C=3)", while an OR inside filter1 is not grouped.
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// 将DATETIME拼接出Kingdee平台的DATETIME字符窜
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Builds an ODBC-style {ts '...'} timestamp literal with 24-hour time to the second,
            // so milliseconds are dropped.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }




        /// <summary>
        /// 设置查询条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected virtual void SetFilter(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // A drill-through from a parent report passes its filter in CustomParams under
            // ParentReportFilter. That filter is used only on the first load, not on refresh, and
            // only when more than one custom parameter is present.
            if (!filter.IsRefresh && filter.CustomParams.Count > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                FilterParameter parentFilter = filter.CustomParams["ParentReportFilter"] as FilterParameter;
                customFilter = parentFilter.CustomFilter;
            }

            // Both organization fields hold the same string form of StockOrgId.
            this.stkOrgIdCollect = customFilter["StockOrgId"].ToString();
            stockOrgId = customFilter["StockOrgId"].ToString();
            // These fields drive GetDeleteSql, so SetFilter must run before it. NoBalanceNoShow is
            // converted from the raw value, while the other two flags are converted from their
            // string form, such as "True" or "False".
            beginDate = Convert.ToDateTime(customFilter["BeginDate"]);
            isNoBalanceNoShow = Convert.ToBoolean(customFilter["NoBalanceNoShow"]);
            isNoHappenNoShow = Convert.ToBoolean(customFilter["NoHappenNoShow"].ToString());
            isNoQtyNoShow = Convert.ToBoolean(customFilter["NoQtyNoShow"].ToString());
        }
        /// <summary>
        /// 【sql 操作】  操作临时表
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Releases only tmpRptTbl through the platform's temporary-table service; tmpListTbl
            // and tmpQcpTbl are not released here.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(this.Context, new string[] { this.tmpRptTbl });
        }

        /// <summary>
        /// 【sql 操作】 操作临时表
        /// 取辅助属性值
        /// </summary>
        protected void GetUpdateAuxProp()
        {
            //取出辅助属性
            StringBuilder sbSQL = new StringBuilder();
            // Only rows of kind FORDERBY=0 with a positive auxiliary id are read. Each stage below
            // returns early on an empty result and leaves dctMtrlAuxVal unchanged.
            sbSQL.AppendLine(string.Format(" SELECT DISTINCT FMATERIALID,FAUXPROPID FROM {0} WHERE FORDERBY=0 AND FAUXPROPID>0 ", this.tmpRptTbl));
            DynamicObjectCollection lstMtrlAuxDb = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, sbSQL.ToString());
            if (lstMtrlAuxDb == null || lstMtrlAuxDb.Count() == 0)
            {
                return;
            }
            //辅助属性
            List<Int64> lstAuxpropId = new List<long>();
            //取出辅助属性
            lstAuxpropId = lstMtrlAuxDb.Select(p => Convert.ToInt64(p["FAUXPROPID"])).ToList<Int64>();
            sbSQL.Clear();
            // The ids are joined into an inline IN list, for example "101,102", to fetch the
            // flex-item detail rows for those auxiliary ids.
            sbSQL.AppendLine(string.Format(" SELECT * FROM T_BD_FLEXSITEMDETAILV WHERE FID IN({0}) ", string.Join(",", lstAuxpropId)));
            DynamicObjectCollection lstTempAuxDb = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, sbSQL.ToString());
            if (lstTempAuxDb == null || lstTempAuxDb.Count() == 0)
            {
                return;
            }
            // Gathers, without duplicates, every non-blank value in any column whose upper-cased
            // name contains "FF". These values are then matched against the FID of the auxiliary
            // value view.
            List<string> lstFlexField = new List<string>();
            foreach (DynamicObject item in lstTempAuxDb)
            {
                foreach (DynamicProperty property in item.DynamicObjectType.Properties)
                {
                    if (property.Name.ToUpperInvariant().IndexOf("FF") < 0)
                        continue;
                    if (item[property.Name] == null || string.IsNullOrWhiteSpace(item[property.Name].ToString()))
                        continue;
                    if (!lstFlexField.Contains(item[property.Name].ToString()))
                    {
                        lstFlexField.Add(item[property.Name].ToString());
                    }
                }
            }

            sbSQL.Clear();
            // Third query: the names of those auxiliary values, together with the material they
            // belong to, in the current user's locale, taken from Context.UserLocale.LCID.
            sbSQL.AppendLine(" SELECT DISTINCT MAV.FMATERIALID,MAVL.FNAME,MAV.FID ");
            sbSQL.AppendLine(" FROM V_BD_MATERIALAUXPTYVALUE MAV ");
            sbSQL.AppendLine(" INNER JOIN V_BD_MATERIALAUXPTYVALUE_L MAVL ON MAV.FENTRYID=MAVL.FENTRYID ");
            sbSQL.AppendLine(string.Format(" AND MAV.FID IN('{0}') ", string.Join("','", lstFlexField)));
            sbSQL.AppendLine(string.Format(" AND MAVL.FLOCALEID={0} ", this.Context.UserLocale.LCID));
            DynamicObjectCollection lstMtrlAuxDetailDb = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, sbSQL.ToString());
            if (lstMtrlAuxDetailDb == null || lstMtrlAuxDetailDb.Count() == 0)
            {
                return;
            }
            // For each material and auxiliary pair, the flex row for that auxiliary id gives its
            // own set of FF values. Names of value rows that have the same material and an FID in
            // that set are joined with ";".
            Int64 materialId = 0, auxpropId = 0;
            foreach (DynamicObject item in lstMtrlAuxDb)
            {
                materialId = Convert.ToInt64(item["FMATERIALID"]);
                auxpropId = Convert.ToInt64(item["FAUXPROPID"]);
                DynamicObject dicFilter = lstTempAuxDb.Where(p => Convert.ToInt64(p["FID"]) == auxpropId).FirstOrDefault();
                List<string> lstTmpFlex = new List<string>();
                foreach (DynamicProperty property in dicFilter.DynamicObjectType.Properties)
                {
                    if (property.Name.ToUpperInvariant().IndexOf("FF") < 0)
                        continue;
                    if (dicFilter[property.Name] == null || string.IsNullOrWhiteSpace(dicFilter[property.Name].ToString()))
                        continue;
                    if (!lstTmpFlex.Contains(dicFilter[property.Name].ToString()))
                    {
                        lstTmpFlex.Add(dicFilter[property.Name].ToString());
                    }
                }
                // For example, material 12 with value rows named "Red" and "L" whose FIDs are in
                // the set gives "Red;L".
                var temp = lstMtrlAuxDetailDb.Where(p => Convert.ToInt64(p["FMATERIALID"]) == materialId && lstTmpFlex.Contains(p["FID"].ToString())).Select(p => p["FNAME"].ToString());
                // The key is the material id text followed directly by the auxiliary id text, so
                // material 12 with auxiliary 345 gives "12345". An existing key keeps its first
                // value, so a repeated call adds only new pairs.
                if (!dctMtrlAuxVal.ContainsKey(materialId.ToString() + auxpropId.ToString()))
                {
                    dctMtrlAuxVal.Add(materialId.ToString() + auxpropId.ToString(), string.Join(";", temp.ToList()));
                }
            }
        }

        /// <summary>
        /// 【 后处理 】
        /// 用于处理额外的删除规则
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetMoreDeleteSql(List<SqlObject> lstSql)
        {
            StringBuilder sbSQL = new StringBuilder();
            // Rows of kinds -200 and 0 that fail moreFilter are removed, and other kinds are kept;
            // moreFilter is inserted as raw SQL text. When it is empty nothing is added to lstSql.
            if (moreFilter.Length > 0)
            {
                sbSQL.AppendLine(string.Format(" DELETE FROM {0} WHERE (FORDERBY IN(-200,0)) AND NOT({1}) ", this.tmpRptTbl, moreFilter));
            }
            if (sbSQL.Length > 0)
            {
                lstSql.Add(new SqlObject(sbSQL.ToString(), new List<SqlParam>()));
            }
        }
        /// <summary>
        /// 【 后处理 】
        /// 用于生成SQLObject对象用于删除不需要显示的数据
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetDeleteSql(List<SqlObject> lstSql)
        {
            StringBuilder sbSQL = new StringBuilder();
            //PRE_1:无发生不显示
            if (this.isNoHappenNoShow)
            {
                // Removes detail rows of kinds -200 and 0 that have both inbound and outbound base
                // quantity at zero.
                sbSQL.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEINQTY=0 AND FBASEOUTQTY=0 AND FORDERBY IN (-200,0) ", this.tmpRptTbl));
                // This first statement needs no Clear because the builder is new; the later
                // branches clear it before reuse so that statements are not concatenated.
                lstSql.Add(new SqlObject(sbSQL.ToString(), new List<SqlParam>()));
            }
            if (this.isNoBalanceNoShow)
            {
                if (this.Context.DatabaseType == DatabaseType.MS_SQL_Server)
                {
                    sbSQL.Clear();
                    sbSQL.AppendLine("/*dialect*/");
                    // When the FORDERBY=100 row of a material, lot and auxiliary group has
                    // FJCAMOUNT of zero, every row of kinds -100, 0, 100 and 200 in that group is
                    // deleted. Kind -200 rows are kept.
                    sbSQL.AppendLine(string.Format(" DELETE T0 FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", this.tmpRptTbl));
                    sbSQL.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FJCAMOUNT=0 AND T1.FORDERBY=100 ", this.tmpRptTbl));
                    sbSQL.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(sbSQL.ToString(), new List<SqlParam>()));
                }
                else if (this.Context.DatabaseType == DatabaseType.Oracle)
                {
                    sbSQL.Clear();
                    sbSQL.AppendLine("/*dialect*/");
                    sbSQL.AppendLine(string.Format(" DELETE FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", this.tmpRptTbl));
                    sbSQL.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FJCAMOUNT=0 AND T1.FORDERBY=100 ", this.tmpRptTbl));
                    sbSQL.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(sbSQL.ToString(), new List<SqlParam>()));
                }
            }
            if (this.isNoQtyNoShow)
            {
                // Same group removal as above, but keyed on a zero FBASEJCQTY in the FORDERBY=100
                // row.
                if (this.Context.DatabaseType == DatabaseType.MS_SQL_Server)
                {
                    sbSQL.Clear();
                    sbSQL.AppendLine("/*dialect*/");
                    sbSQL.AppendLine(string.Format(" DELETE T0 FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", this.tmpRptTbl));
                    sbSQL.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FBASEJCQTY=0 AND T1.FORDERBY=100 ", this.tmpRptTbl));
                    sbSQL.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(sbSQL.ToString(), new List<SqlParam>()));
                }
                else if (this.Context.DatabaseType == DatabaseType.Oracle)
                {
                    sbSQL.Clear();
                    sbSQL.AppendLine("/*dialect*/");
                    sbSQL.AppendLine(string.Format(" DELETE FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", this.tmpRptTbl));
                    sbSQL.AppendLine(string.Format("AND EXISTS(SELECT 1 FROM {0} T1 WHERE FBASEJCQTY=0 AND T1.FORDERBY=100 ", this.tmpRptTbl));
                    sbSQL.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(sbSQL.ToString(), new List<SqlParam>()));
                }
            }
        }
        /// <summary>
        /// 【sql 操作】  操作临时表
        /// 创建临时表(创建一个保存已查询数据的表,无数据)
        /// </summary>
        protected void CreateListTbl()
        {
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // The platform allocates a unique temporary table name, which is stored before the
            // table is created so that later SQL can refer to it.
            tmpListTbl = dbService.CreateTemporaryTableName(this.Context);
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpListTbl));
            sbSQL.AppendLine("     FGUID VARCHAR(36) NULL, ");
            sbSQL.AppendLine("     FSTOCKORGID  INT  NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FSTOCKORGNUMBER  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FSTOCKORGNAME  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FOWNERTYPEID  VARCHAR(36)  NULL, ");
            sbSQL.AppendLine("     FOWNERTYPENAME  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FOWNERID  INT  NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FOWNERNUMBER  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FOWNERNAME  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FMATERIALTYPEID INT  NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FMATERIALTYPENAME  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FMATERIALID  INT  NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FMATERIALNUMBER  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FMATERIALNAME  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FMATERIALMODEL  NVARCHAR(100)  NULL, ");
            // Lot number is non-null and defaults to a single space, so rows without a lot still
            // compare equal under "=" joins.
            sbSQL.AppendLine("     FLOTNO  NVARCHAR(100) NOT NULL DEFAULT(' '), ");
            sbSQL.AppendLine("     FSTOCKID  INT  NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FSTOCKNUMBER NVARCHAR(100) NULL, ");
            sbSQL.AppendLine("     FSTOCKNAME  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FSTOCKSTATUSID INT NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FSTOCKSTATUSNUMBER NVARCHAR(100) NULL, ");
            sbSQL.AppendLine("     FSTOCKSTATUSNAME NVARCHAR(100) NULL, ");
            sbSQL.AppendLine("     FFORMID  VARCHAR(36)  NULL, ");
            sbSQL.AppendLine("     FBILLNAME  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FBILLID INT NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FBILLNO  NVARCHAR(100)  NULL, ");
            sbSQL.AppendLine("     FBILLTYPE  VARCHAR(36)  NULL, ");
            sbSQL.AppendLine("     FBILLTYPENAME  NVARCHAR(100)  NULL, ");
            // FORDERBY holds the row kind, which defaults to 0; the cleanup SQL elsewhere in this
            // class selects rows by values such as -200, 0 and 100.
            sbSQL.AppendLine("     FORDERBY  INT  NULL DEFAULT(0) ");
            sbSQL.AppendLine(" ) ");
            // The CREATE TABLE runs in a RequiresNew transaction scope, so it commits on its own,
            // apart from any ambient transaction the caller holds.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSQL.ToString());
                scope.Complete();
            }
        }




        /// <summary>
        /// 【sql 操作】  操作临时表
        /// 创建临时表(创建一个保存计算过全期初单价表)
        /// </summary>
        protected void CreateQcpTbl()
        {
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // Uses the same allocate-then-create pattern as CreateListTbl. Prices are kept to 10
            // decimal places, and FDATE is stored as text, not as a date column.
            tmpQcpTbl = dbService.CreateTemporaryTableName(this.Context);
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpQcpTbl));
            sbSQL.AppendLine("     FGUID VARCHAR(36) NULL, ");
            sbSQL.AppendLine("     FIOPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FDATE VARCHAR(36) NULL, ");
            sbSQL.AppendLine("     FMATERIALID INT NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FAUXPROPID INT NULL DEFAULT(0), ");
            sbSQL.AppendLine("     FLOTNO NVARCHAR(255) NULL DEFAULT(' ') ");
            sbSQL.AppendLine(" ) ");
            // The DDL again runs and commits in its own RequiresNew scope, so the table exists
            // even if an outer transaction later rolls back.
            using (KDTransactionScope scope = new KDTransactionScope(
                        System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSQL.ToString());
                scope.Complete();
            }
        }


    }
}
