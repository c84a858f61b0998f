/*
 * Builds the shared SQL pieces that the detail-report data classes use to fill a temporary report
 * table with bill rows and opening-balance rows. A caller first sets the table name and the
 * stock-organisation id list with Initial. It then passes the report parameters with SetRptParms
 * and fixes the column expressions with InitialFullField. Next it calls InitialOrgDate and
 * BuildFullFilter, which read those parameters and column names to produce the opening-balance
 * date range, the period date range and the common WHERE clause. Subclasses override GetFullSql to
 * assemble INSERT ... SELECT statements from these pieces and append them to the caller's list; no
 * SQL is run here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.App.BusiAnalysis.Report.RptDetail
{
    /// <summary>
    /// 业务分析详细(按门店)
    /// </summary>
    public class AbstractBADetailGetData:SysReportBaseService
    {
        /// <summary>
        /// 临时报表过滤后的数据表：个类型共享
        /// </summary>
        protected string tmpFullTbl = string.Empty;
        /// <summary>
        /// 公共过滤条件:结果表
        /// </summary>
        protected string comFilter = string.Empty;
        /// <summary>
        /// 过滤条件部分截掉了日期过滤：针对期初数据
        /// </summary>
        protected string qzDateFilter = string.Empty;
        /// <summary>
        /// 期初数据过滤条件：针对单据日期
        /// </summary>
        protected string qcDateFilter = string.Empty;
        /// <summary>
        /// 库存组织过滤条件
        /// </summary>
        protected string stkOrgFilter = string.Empty;
        /// <summary>
        /// 禁用物料是否过滤
        /// </summary>
        protected string forbidFilter = string.Empty;

        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FFullStockOrgId = string.Empty;
        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FFullOwnerType = string.Empty;
        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FFullOwnerId = string.Empty;
        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FFullDate = string.Empty;
        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FMaterialId = string.Empty;
        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FStockId = string.Empty;
        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FLotNo = string.Empty;
        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FDocumnetStatus = string.Empty;
        /// <summary>
        /// 临时表用词条：字段名
        /// </summary>
        protected string FMaterialForbid = string.Empty;
        /// <summary>
        /// 物料过滤
        /// </summary>
        protected string mtrlFilter = string.Empty;
        /// <summary>
        /// 仓库过滤
        /// </summary>
        protected string stkFilter = string.Empty;
        /// <summary>
        /// 批号过滤
        /// </summary>
        protected string lotFilter = string.Empty;
        /// <summary>
        /// 过滤条件
        /// </summary>
        protected IRptParams RptParam = null;
        /// <summary>
        /// 根据库存组织的起始日期过滤
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long,DateTime>();

        /// <summary>
        /// 报表SQL构建： SELECT 部分立即SQL段
        /// </summary>
        /// <returns></returns>
        protected string SelListFieldSql()
        {
            // Emits the three key columns with no trailing comma, so each caller begins its next
            // select item with a leading comma. Their order must match the first three columns of
            // GetInsertSql and GetInsertQcSql.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" {0} AS FSTOCKORGID, ", this.FFullStockOrgId));
            sb.AppendLine(string.Format(" {0} AS FOWNERTYPEID, ", this.FFullOwnerType));
            sb.AppendLine(string.Format(" {0} AS FOWNERID ", this.FFullOwnerId));

            return sb.ToString();
        }

        /// <summary>
        /// 获取报表SQL insert头
        /// </summary>
        /// <returns></returns>
        protected string GetInsertSql()
        {
            // Column list for detail rows. INSERT ... SELECT matches columns by position, so the
            // SELECT that follows must supply values in exactly this order and count.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" INSERT INTO {0} ( ",this.tmpFullTbl));
            sb.AppendLine(" FSTOCKORGID,FOWNERTYPEID,FOWNERID, ");
            sb.AppendLine(" FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT, ");
            sb.AppendLine(" FMATERIALID,FCURRID,FAUXPROPID,FDATE,FCREATEDATE,FLOTNO, ");
            sb.AppendLine(" FSTOCKID,FSTOCKLOCID,FSTOCKSTATUSID,FDEPTID,");
            sb.AppendLine(" FFORMID,FBILLNAME,FBILLID,FBILLNO,FBILLTYPE, ");
            sb.AppendLine(" FBASEQCQTY,FBASEQCPRICE,FSECQCQTY, ");
            sb.AppendLine(" FBASEINQTY,FBASEINPRICE,FSECINQTY,FINAMOUNT, ");
            sb.AppendLine(" FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FOUTAMOUNT,");
            sb.AppendLine(" FQtyDecimal,FPriceDecimal,FAmountDecimal");
            sb.AppendLine(" ) ");
            return sb.ToString();
        }

        /// <summary>
        /// 获取报表SQL insert头： 针对期初数据
        /// </summary>
        /// <returns></returns>
        protected string GetInsertQcSql()
        {
            // Shorter column list for opening-balance rows, with 13 columns: the 3 key columns
            // from SelListFieldSql plus 10 items the subclass selects. Temp-table columns not
            // listed here are left to their defaults.
            string format = @" INSERT INTO {0} (FSTOCKORGID,FOWNERTYPEID,FOWNERID,
        FORDERBY,FSTOCKIO,FMATERIALID,FAUXPROPID,FLOTNO,
        FSTOCKID,FSTOCKLOCID,FSTOCKSTATUSID, 
        FBASEQCQTY,FSECQCQTY) ";
            return string.Format(format, this.tmpFullTbl);
        }

        /// <summary>
        /// 获取报表SQL 期初数据汇总
        /// </summary>
        /// <returns></returns>
        protected string GetGroupbyQcSql()
        {
            // Groups on the same expressions the opening-balance SELECT outputs, including the
            // ISNULL wrappers. A null lot, location or aux property therefore falls into the same
            // group as ' ', 0 or 0, and SUM gives one balance per key. It assumes the query
            // aliases the header as TS and the entry as TSE.
            return @" GROUP BY TS.FSTOCKORGID,TS.FOWNERTYPEID,TS.FOWNERID,TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0),
                ISNULL(TSE.FLOT_TEXT,' '),TSE.FSTOCKID,ISNULL(TSE.FSTOCKLOCID,0),TSE.FSTOCKSTATUSID ";
        }

        /// <summary>
        /// 报表数据处理的初始化：这个类型只需要层存和库存组织就足够了
        /// </summary>
        /// <param name="fullTblName"></param>
        /// <param name="stkOrgIdCollect"></param>
        public virtual void Initial(string fullTblName, string stkOrgIdCollect)
        {
            // fullTblName is spliced into both INSERT headers. BuildFullFilter places
            // stkOrgIdCollect inside IN( ), so it must be a non-empty comma-separated id list for
            // the SQL to parse.
            this.tmpFullTbl = fullTblName;
            this.stkOrgFilter = stkOrgIdCollect;
        }

        /// <summary>
        /// 传入报表过滤条件
        /// </summary>
        /// <param name="filter"></param>
        public void SetRptParms(IRptParams filter)
        {
            // Must be called before InitialOrgDate and BuildFullFilter, since both dereference
            // RptParam.
            this.RptParam = filter;
        }

        /// <summary>
        /// 初始化报表用到的所有字段
        /// 用于：报表SQL和业务数据提取
        /// </summary>
        public virtual void InitialFullField()
        {
            //主键：主线
            this.FFullStockOrgId = "TS.FSTOCKORGID";
            // These aliases are fixed: TS for the header, TSE for the entry, TM for material and
            // TBS for stock. Every subclass query must use them, and the TM. and TBS. prefixes are
            // what FilterIncludeMaterial and FilterIncludeStock search for.
            this.FFullOwnerType = "TS.FOWNERTYPEID";
            this.FFullOwnerId = "TS.FOWNERID";
            // FFullDate must be set before InitialOrgDate and BuildFullFilter run; otherwise their
            // date conditions start with an empty column name.
            this.FFullDate = "TS.FDATE";

            //其他
            this.FMaterialId = "TM.FNUMBER";
            this.FMaterialForbid = "TM.FFORBIDSTATUS";
            // Material and stock are filtered by their code (FNUMBER), which is the value
            // GetDynamicObjectFilter compares against the Number range.
            this.FStockId = "TBS.FNUMBER";
            this.FLotNo = "TSE.FLOT_TEXT";
            this.FDocumnetStatus = "TS.FDOCUMENTSTATUS";
        }

        /// <summary>
        /// 各个类型报表处理：根据库存组织确定拉取数据的起始范围
        /// </summary>
        /// <param name="dct"></param>
        public virtual void InitialOrgDate(Dictionary<long, DateTime> dct)
        {
            // Only the dictionary's values are read below, and the caller's reference is stored as
            // is.
            this.dctOrgDate = dct;

            DynamicObject fc = this.RptParam.FilterParameter.CustomFilter;
            // When the report is opened from a parent report, the date comes from the parent's
            // filter instead of this report's own. That case is a non-refresh call with more than
            // one custom parameter, one of them ParentReportFilter.
            if (!this.RptParam.IsRefresh && this.RptParam.CustomParams.Count() > 1 && this.RptParam.CustomParams.ContainsKey("ParentReportFilter"))
            {
                fc = ((FilterParameter)this.RptParam.CustomParams["ParentReportFilter"]).CustomFilter;
            }

            // BeginDate is converted to a date; its time of day is dropped later by
            // BeginDateTimeOfDay.
            DateTime begDate = Convert.ToDateTime(fc["BeginDate"]);

            // Starts from the begin date and lowers it to any earlier organisation start date.
            // With an empty dictionary, or with every start date on or after BeginDate, the range
            // below is empty.
            DateTime minOrgDate = begDate;  //最小日期：用于期初
            foreach (DateTime dt in this.dctOrgDate.Values)
            {
                if (dt < minOrgDate)
                    minOrgDate = dt;
            }

            // Half-open range from the start of the earliest day up to the start of the begin day,
            // so opening balances cover everything before the period. Example: if one organisation
            // starts ten days before BeginDate, the range spans those ten days and ends just
            // before BeginDate's 00:00:00.
            this.qcDateFilter = string.Format(" {0}>={1} AND {0}<{2} ",
                this.FFullDate,
                GetKsqlDatetime(DateTimeFormatUtils.BeginDateTimeOfDay(minOrgDate)),
                GetKsqlDatetime(DateTimeFormatUtils.BeginDateTimeOfDay(begDate))
                );
        }

        /// <summary>
        /// 使用统一的Sql过滤条件构建方法
        /// </summary>
        public virtual void BuildFullFilter()
        {
            string filter = string.Empty, singlFilter = string.Empty;
            string mtrlkey = string.Empty, stkkey = string.Empty,lotkey=string.Empty;

            DynamicObject fc = this.RptParam.FilterParameter.CustomFilter;
            // Uses the same parent-report test as InitialOrgDate. In that case
            // ParentReportCurrentRow must also be present, and its material, stock and lot replace
            // the range filters.
            if (!this.RptParam.IsRefresh && this.RptParam.CustomParams.Count() > 1 && this.RptParam.CustomParams.ContainsKey("ParentReportFilter"))
            {
                fc = ((FilterParameter)this.RptParam.CustomParams["ParentReportFilter"]).CustomFilter;
                Dictionary<string, Object> parentData = (Dictionary<string, Object>)this.RptParam.CustomParams["ParentReportCurrentRow"];
                // A material id of 0 or below counts as absent. The condition compares the
                // internal id but still goes through the TM alias, so the material join is
                // triggered.
                if (parentData.ContainsKey("FMATERIALID") && parentData["FMATERIALID"] != null && Convert.ToInt64(parentData["FMATERIALID"]) > 0)
                    mtrlkey = string.Format(" TM.FMATERIALID={0} ", parentData["FMATERIALID"].ToString());
                if (parentData.ContainsKey("FSTOCKID") && parentData["FSTOCKID"] != null && Convert.ToInt64(parentData["FSTOCKID"]) > 0)
                    stkkey = string.Format(" TBS.FSTOCKID={0} ", parentData["FSTOCKID"].ToString());
                // The lot is compared as text with single quotes doubled, so a lot A'1 becomes
                // 'A''1' inside the literal.
                if (parentData.ContainsKey("FLOTNO") && parentData["FLOTNO"] != null && !string.IsNullOrEmpty(parentData["FLOTNO"].ToString()))
                    lotkey = string.Format(" {0}='{1}' ", this.FLotNo, parentData["FLOTNO"].ToString().Replace("'", "''"));
            }

            // Every filter starts with this WHERE clause. comFilter is therefore never empty, and
            // subclasses can append their date range with a leading AND.
            filter = string.Format(" WHERE {0} IN({1}) ", this.FFullStockOrgId, this.stkOrgFilter);

            //物料过滤
            if (mtrlkey.Length > 0)
            {
                singlFilter = mtrlkey;
            }
            else
            {
                singlFilter = this.GetDynamicObjectFilter(this.FMaterialId,
                    (DynamicObject)fc["BeginMaterialId"], (DynamicObject)fc["EndMaterialId"]);
            }
            // mtrlFilter and stkFilter keep each condition on its own while filter accumulates all
            // of them. An empty condition leaves filter unchanged through JoinFilterString.
            this.mtrlFilter = singlFilter;
            filter = this.JoinFilterString(filter, singlFilter);

            //仓库过滤
            if (stkkey.Length > 0)
            {
                singlFilter = stkkey;
            }
            else
            {
                singlFilter = this.GetDynamicObjectFilter(this.FStockId,
                    (DynamicObject)fc["BeginStockId"], (DynamicObject)fc["EndStockId"]);
            }
            this.stkFilter = singlFilter;
            filter = this.JoinFilterString(filter, singlFilter);

            //批号过滤
            if (lotkey.Length > 0)
            {
                singlFilter = lotkey;
                this.lotFilter = singlFilter;
                filter = this.JoinFilterString(filter, singlFilter);
            }
            else
            {
                // Either end of the lot range may be set alone; when both are set, lotFilter and
                // filter each receive both bounds.
                if (fc["BeginLotNo_Text"] != null && fc["BeginLotNo_Text"].ToString().Trim().Length > 0)
                {
                    singlFilter = string.Format(" {0}>='{1}' ", this.FLotNo, fc["BeginLotNo_Text"].ToString().Replace("'", "''"));
                    this.lotFilter = this.JoinFilterString(this.lotFilter, singlFilter);
                    filter = this.JoinFilterString(filter, singlFilter);
                }
                if (fc["EndLotNo_Text"] != null && fc["EndLotNo_Text"].ToString().Trim().Length > 0)
                {
                    singlFilter = string.Format(" {0}<='{1}' ", this.FLotNo, fc["EndLotNo_Text"].ToString().Replace("'", "''"));
                    this.lotFilter = this.JoinFilterString(this.lotFilter, singlFilter);
                    filter = this.JoinFilterString(filter, singlFilter);
                }
            }

            //单据状态过滤
            if (fc["BillStatus"].ToString() != "All")
            {
                // A specific status keeps only bills in that status; the All choice below still
                // drops status Z.
                singlFilter = string.Format("{0}='{1}'", this.FDocumnetStatus, fc["BillStatus"].ToString().Replace("'", "''"));
                filter = this.JoinFilterString(filter, singlFilter);
            }
            else
            {
                singlFilter = string.Format("{0}<>'Z'", this.FDocumnetStatus);
                filter = this.JoinFilterString(filter, singlFilter);
            }

            //是否过滤禁用物料
            if (!Convert.ToBoolean(fc["ShowForbidMaterial"]))
            {
                // Only materials with forbid status A are kept unless the user asks to show
                // forbidden ones. This condition uses TM, so on its own it makes LinkMaterialTable
                // add the material join.
                singlFilter = string.Format("{0}='A'", this.FMaterialForbid);
                this.forbidFilter = singlFilter;
                filter = this.JoinFilterString(filter, singlFilter);
            }

            //取消状态过滤
            singlFilter = string.Format(" TS.FCANCELSTATUS='A' ");
            filter = this.JoinFilterString(filter, singlFilter);

            // comFilter holds every condition except dates. Subclasses pair it with qzDateFilter
            // for period rows and with qcDateFilter for opening rows.
            this.comFilter = filter;//公共过滤条件：除日期外
            // Closed range over whole days, from 00:00:00 of BeginDate to the end of EndDate's
            // day, so bills dated on EndDate are included.
            this.qzDateFilter = string.Format(" {0}>={1} AND {0}<={2} ",
                this.FFullDate,
                GetKsqlDatetime(DateTimeFormatUtils.BeginDateTimeOfDay(Convert.ToDateTime(fc["BeginDate"]))),
                GetKsqlDatetime(DateTimeFormatUtils.EndDateTimeOfDay(Convert.ToDateTime(fc["EndDate"])))
                );//日期过滤条件
        }

        /// <summary>
        /// 生成业务数据获取SQL
        /// 数据种类存在变量：由子类动态解析提供
        /// SQL执行一次即可：当前类型全状态数据执行一次后，通过内存查询组装成其他不同状态数据
        /// 子类重载时执行:对附属列表字段设置，如基本条件过滤，展开方式，展开状态，及独立业务SQL执行等
        /// </summary>
        public virtual void GetFullSql(List<SqlObject> lstSql)
        {
            
        }

        /// <summary>
        /// 连接物料表：在过滤条件中要包含物料条件才行
        /// </summary>
        /// <param name="sb"></param>
        protected void LinkMaterialTable(StringBuilder sb)
        {
            // The join is added only when comFilter references TM. Being an INNER JOIN, it also
            // drops entries whose material row is missing. Callers must append it after their own
            // joins and before comFilter.
            if (this.FilterIncludeMaterial())
            {
                sb.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FMATERIALID=TM.FMATERIALID ");
            }
        }

        /// <summary>
        /// 连接仓库表：在过滤条件中要包含仓库条件才行
        /// </summary>
        /// <param name="sb"></param>
        protected void LinkStockTable(StringBuilder sb)
        {
            // Same rule as LinkMaterialTable, keyed on the TBS alias.
            if (this.FilterIncludeStock())
            {
                sb.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FSTOCKID=TBS.FSTOCKID ");
            }
        }

        /// <summary>
        /// 判断物料过滤条件是否包含当前物料
        /// </summary>
        /// <returns></returns>
        protected bool FilterIncludeMaterial()
        {
            // comFilter always begins with " WHERE", so a match can never be at index 0 and the >
            // 0 test is enough. Any TM. reference counts, whether from a range, a parent-row key
            // or the forbidden-status check.
            if (this.comFilter.IndexOf("TM.") > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断仓库过滤条件是否包含当前仓库
        /// </summary>
        /// <returns></returns>
        protected bool FilterIncludeStock()
        {
            if (this.comFilter.IndexOf("TBS.") > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 基础资料不空：值存在获取就好 
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value as text, or an empty string when the object or value is null or
            // its text is empty or whitespace.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                return dy[key].ToString();
            return string.Empty;
        }

        /// <summary>
        /// 对动态单据体 枚举
        /// </summary>
        /// <param name="filterKey"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetDynamicObjectFilter(string filterKey, DynamicObject from, DynamicObject to)
        {
            string filter = string.Empty;
            // Either bound may be missing. From M001 to M009 gives TM.FNUMBER>='M001' \n AND
            // (TM.FNUMBER<='M009'); with neither bound the result is empty and adds no condition.
            if (this.GetDataByKey(from, "Number").Length > 0)
            {
                filter = string.Format("{0}>='{1}'", filterKey, from["Number"].ToString().Replace("'", "''"));
            }
            if (this.GetDataByKey(to, "Number").Length > 0)
            {
                filter = JoinFilterString(filter, string.Format("{0}<='{1}'", filterKey, to["Number"].ToString().Replace("'", "''")));
            }

            return filter;
        }

        /// <summary>
        /// 拼接sql条件
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // Empty sides are skipped, so joining onto an empty string never yields a leading AND.
            // The right side is wrapped in parentheses: " WHERE x" and "y" give " WHERE x \n AND
            // (y)".
            if (StringUtils.IsEmpty(filter1))
                return filter2;
            if (StringUtils.IsEmpty(filter2))
                return filter1;
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// 获取SqlServer时间格式字符串
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime, bool isShortDate = false)
        {
            // The short form gives a quoted date. The default gives an ODBC timestamp escape {ts
            // 'yyyy-MM-dd HH:mm:ss'}, which is how every date condition in this class is written.
            if (isShortDate)
                return "'" + dateTime.ToString("yyyy-MM-dd") + "'";
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

    }
}
