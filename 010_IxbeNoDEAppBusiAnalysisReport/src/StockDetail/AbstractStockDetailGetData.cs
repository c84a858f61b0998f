/*
 * Base class for per-document stock detail extraction: it holds the filter strings and column
 * expressions that subclasses splice into INSERT ... SELECT statements aimed at one shared
 * temporary table. The code needs Initial and SetRptParms first, then InitialFullField, then
 * InitialOrgDate and BuildFullFilter, and only then a subclass's GetFullSql, because each later
 * step reads fields or RptParam set by an earlier one. The report's custom filter, or
 * ParentReportCustomerFilter when set, supplies the date ranges and the material, stock, lot,
 * status and forbid conditions. The column-list helpers fix the column order that every subclass
 * SELECT must follow.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Orm.DataEntity;
using System.Text;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 库存明细表数据准备服务——公共代码
    /// 方法:根据单据类型的不同,提供不同的库存处理逻辑和取数方式
    /// </summary>
    public class AbstractStockDetailGetData : SysReportBaseService
    {
        #region 全局变量
        #region 临时表和条件
        /// <summary>
        /// Name of the temporary table that every generated INSERT targets; set by Initial.
        /// </summary>
        protected string tmpFullTbl = string.Empty;
        /// <summary>
        /// Full WHERE condition built by BuildFullFilter; it always starts with the stock
        /// organization IN clause, and subclasses append it as AND (...) after a date filter, so it
        /// must be filled before GetFullSql runs.
        /// </summary>
        protected string comFilter = string.Empty;
        /// <summary>
        /// Inclusive range from the start of the begin date to the end of the end date, used for
        /// document rows in the report period.
        /// </summary>
        protected string qzDateFilter = string.Empty;
        /// <summary>
        /// Half-open range from the earliest organization start date up to, but not including, the
        /// begin date; used for opening-balance rows.
        /// </summary>
        protected string qcDateFilter = string.Empty;
        /// <summary>
        /// Document status condition, plus the cancel status condition for forms other than the two
        /// stock count forms; kept apart from comFilter.
        /// </summary>
        protected string billStatusFilter = string.Empty;
        /// <summary>
        /// Stock organization id list, spliced unquoted inside IN(...).
        /// </summary>
        protected string stkOrgFilter = string.Empty;
        /// <summary>
        /// Forbid status condition; empty when forbidden materials are shown.
        /// </summary>
        protected string forbidFilter = string.Empty;
        #endregion
        #region 各字段名
        /// <summary>
        /// SQL column expressions filled by InitialFullField; the TS, TSE, TM and TBS aliases they
        /// use must exist in each subclass's FROM clause.
        /// </summary>
        protected string FFullStockOrgId = string.Empty;
        protected string FFullOwnerType = string.Empty;
        protected string FFullOwnerId = string.Empty;
        /// <summary>
        /// Drives both date filters, so it must be set before InitialOrgDate and BuildFullFilter.
        /// </summary>
        protected string FFullDate = string.Empty;//业务日期
        /// <summary>
        /// Entry table name written as a quoted literal into each detail row's FENTRYTABLE; the
        /// base leaves it empty for subclasses to set.
        /// </summary>
        protected string FEntryTable = string.Empty;
        protected string FEntryIdKey = string.Empty;
        protected string FMaterialId = string.Empty;
        protected string FStockId = string.Empty;
        protected string FLotNo = string.Empty;
        protected string FDocumnetStatus = string.Empty;
        protected string FMaterialForbid = string.Empty;
        #endregion

        #region 基础资料过滤条件
        /// <summary>
        /// Per-dimension range conditions, kept separately as well as being merged into comFilter.
        /// </summary>
        protected string mtrlFilter = string.Empty;
        protected string stkFilter = string.Empty;
        protected string lotFilter = string.Empty;
        #endregion

        #region 其他全局变量
        /// <summary>
        /// Keyed by organization id; InitialOrgDate replaces it, and only its values are read, to
        /// find the earliest start date.
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();//库存组织起始日期
        protected Dictionary<long, bool> dctOrgClosed = new Dictionary<long, bool>();
        /// <summary>
        /// Set by SetRptParms; InitialOrgDate and BuildFullFilter read CustomFilter from it, so it
        /// must be set before either runs.
        /// </summary>
        protected IRptParams RptParam;
        /// <summary>
        /// Form id of the document handled; BuildFullFilter leaves out the cancel status condition
        /// for the two stock count form ids.
        /// </summary>
        public string FBillFormId { get; set; }
        /// <summary>
        /// When not null, replaces RptParam's custom filter as the source of all filter values.
        /// </summary>
        public DynamicObject ParentReportCustomerFilter { get; set; }
        #endregion
        #endregion


        #region 通用代码，可直接引用的部分

        //单据转换SQL语句——以下字段必须保持数量一次和类型兼容
        protected string SelListFieldSql()
        {
            // Yields the first five columns of GetInsertSql's list: the entry table as a quoted
            // literal and the entry id as a column expression. It ends with no comma, so the
            // subclass SELECT continues with " ,".
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(QCSelListFieldSql());
            sb.AppendLine(string.Format(" , '{0}' AS FENTRYTABLE, ", FEntryTable));
            sb.AppendLine(string.Format(" {0} AS FBILLENTRYID ", FEntryIdKey));
            //注意：不应增加备注等超长字段，报表库会报错
            return sb.ToString();
        }

        //期初SQL语句
        protected string QCSelListFieldSql()
        {
            StringBuilder sb = new StringBuilder();
            // Organization and owner columns shared by detail and opening selects; there is no
            // trailing comma, so callers begin the next item with a comma.
            sb.AppendLine(string.Format(" {0} AS FSTOCKORGID, ", FFullStockOrgId));
            sb.AppendLine(string.Format(" {0} AS FOWNERTYPEID, ", FFullOwnerType));
            sb.AppendLine(string.Format(" {0} AS FOWNERID ", FFullOwnerId));
            //注意：不应增加备注等超长字段，报表库会报错
            return sb.ToString();
        }

        //插入库存明细表的语句
        protected string GetInsertSql()
        {
            StringBuilder sb = new StringBuilder();
            // This column order is the contract for every subclass SELECT. INSERT ... SELECT fills
            // columns by position, so a missing, extra or reordered expression shifts values into
            // the wrong columns or fails.
            sb.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0} ( ", tmpFullTbl));
            sb.AppendLine(" FSTOCKORGID,FOWNERTYPEID,FOWNERID,FENTRYTABLE,FBILLENTRYID,");
            sb.AppendLine(" FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT, ");
            sb.AppendLine(" FMATERIALID,FCURRID,FAUXPROPID,FDATE,FCREATEDATE,FLOTNO, ");
            sb.AppendLine(" FSTOCKID,FDEPARTMENTID,FSTOCKLOCID,FSTOCKSTATUSID, ");
            sb.AppendLine(" FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,FEXPIRYDATE,FBOMID,");
            sb.AppendLine(" FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,FSRCBILLNO,FSRCBILLTYPE,FCUSTID,FRECDEPTID,FBILLTYPE,FMTONO,FNOTES, ");
            sb.AppendLine(" FBASEQCQTY,FBASEQCPRICE,FSECQCQTY, ");
            sb.AppendLine(" FBASEINQTY,FBASEINPRICE,FSECINQTY, ");
            sb.AppendLine(" FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY  ");
            sb.AppendLine(" ) ");
            return sb.ToString();
        }

        //插入期初
        protected string GetInsertQcSql()
        {
            //追加的字段:FSRCBILLNO,FSRCBILLTYPE,FCUSTID,FRECDEPTID,FBILLTYPE
            string strSql = " INSERT /*+ APPEND */ INTO {0} (FSTOCKORGID,FOWNERTYPEID,FOWNERID,FDATE,FORDERBY,FSTOCKIO,FMATERIALID,FAUXPROPID\r\n                ,FLOTNO,FMTONO,FSTOCKID,FSTOCKLOCID,FSTOCKSTATUSID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,FEXPIRYDATE,FBOMID,FBASEQCQTY,FSECQCQTY) ";

            // Opening rows fill only this narrower list, so columns absent here, such as prices
            // and amounts, are left to the table's defaults.
            return string.Format(strSql, tmpFullTbl);
        }

        /// <summary>
        /// Every non-aggregated expression in an opening select must appear here with identical
        /// text, including the ISNULL wrappers. TS.FDATE is a key, so opening rows are summed per
        /// date and not to one total. Subclasses strip the MTO term with an exact string Replace,
        /// so changing its spacing stops that removal.
        /// </summary>
        protected string GetGroupbyQcSql()
        {
            return " GROUP BY TS.FSTOCKORGID,TSE.FOWNERTYPEID,TSE.FOWNERID,TS.FDATE,TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0),\r\n                ISNULL(TSE.FLOT_TEXT,' '),ISNULL(TSE.FMTONO, ' '),TSE.FSTOCKID,ISNULL(TSE.FSTOCKLOCID,0),TSE.FSTOCKSTATUSID,TSE.FKEEPERTYPEID,\r\n                TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0) ";
        }
        #endregion


        #region 通用实现部分

        /// <summary>
        /// 内容初始化
        /// </summary>
        /// <param name="fullTblName">库存明细临时表名</param>
        /// <param name="stkOrgIdCollect">过滤条件</param>
        public virtual void Initial(string fullTblName, string stkOrgIdCollect)
        {
            tmpFullTbl = fullTblName;//库存明细临时表名
            stkOrgFilter = stkOrgIdCollect;//库存组织
        }

        public void SetRptParms(IRptParams filter)
        {
            RptParam = filter;
        }

        /// <summary>
        /// 初始化备份临时表结果的各字段
        /// </summary>
        public virtual void InitialFullField()
        {
            // Defaults assume header alias TS, entry alias TSE, material TM and stock TBS.
            // Material and stock filters compare numbers, not ids, which is why LinkMaterialTable
            // and LinkStockTable add joins.
            FFullStockOrgId = "TS.FSTOCKORGID";
            FFullOwnerType = "TSE.FOWNERTYPEID";
            FFullOwnerId = "TSE.FOWNERID";
            FFullDate = "TS.FDATE";
            FMaterialId = "TM.FNUMBER";
            FMaterialForbid = "TM.FFORBIDSTATUS";
            FStockId = "TBS.FNUMBER";
            FLotNo = "TSE.FLOT_TEXT";
            FDocumnetStatus = "TS.FDOCUMENTSTATUS";
            FEntryIdKey = "TSE.FENTRYID";
            FEntryTable = ""; //请继承此方法并初始化
        }

        /// <summary>
        /// 初始化库存组织开始日期
        /// </summary>
        public virtual void InitialOrgDate(Dictionary<long, DateTime> dct, Dictionary<long, bool> closed)
        {
            // Stores the given dictionaries by reference, then moves the start of the opening
            // range back to the earliest organization start date.
            this.dctOrgDate = dct;
            this.dctOrgClosed = closed;
            DynamicObject objCustomerFilter = RptParam.FilterParameter.CustomFilter;
            if (ParentReportCustomerFilter != null)
            {
                objCustomerFilter = ParentReportCustomerFilter;
            }
            // Example: with begin date day 20 and organization start dates day 5 and day 12,
            // mintime becomes day 5, and the range covers day 5 00:00:00 up to but excluding day
            // 20 00:00:00. With an empty dictionary mintime equals begintime and the range selects
            // nothing.
            DateTime begintime = Convert.ToDateTime(objCustomerFilter["BeginDate"]);
            DateTime mintime = begintime;
            foreach (DateTime item in this.dctOrgDate.Values)
            {
                if (item < mintime)
                {
                    mintime = item;
                }
            }
            //最近开账日期
            qcDateFilter = string.Format(" {0}>={1} AND {0}<{2} ",
                                        FFullDate,
                                        GetKsqlDatetime(DateTimeFormatUtils.BeginDateTimeOfDay(mintime)),
                                        GetKsqlDatetime(DateTimeFormatUtils.BeginDateTimeOfDay(begintime)));
        }

        /// <summary>
        /// 该方法必须在初始化完全临时表之前调用
        /// </summary>
        public virtual void BuildFullFilter()
        {
            //完全临时表过滤条件，如需在子类中增加其它条件，请使用JoinFilterString方法
            string allFilter = string.Empty, tempFilter = string.Empty;
            // Chooses the filter source the same way InitialOrgDate does.
            DynamicObject objCustomerFilter = RptParam.FilterParameter.CustomFilter;
            if (ParentReportCustomerFilter != null)
            {
                objCustomerFilter = ParentReportCustomerFilter;
            }
            //库存组织(始终存在)
            allFilter = string.Format(" {0} IN({1}) ", FFullStockOrgId, stkOrgFilter);

            //物料
            tempFilter = this.GetDynamicObjectFilter(this.FMaterialId, (DynamicObject)objCustomerFilter["BeginMaterialId"], (DynamicObject)objCustomerFilter["EndMaterialId"]);
            this.mtrlFilter = tempFilter;
            allFilter = this.JoinFilterString(allFilter, tempFilter);

            //仓库
            tempFilter = this.GetDynamicObjectFilter(this.FStockId, (DynamicObject)objCustomerFilter["BeginStockId"], (DynamicObject)objCustomerFilter["EndStockId"]);
            this.stkFilter = tempFilter;
            allFilter = this.JoinFilterString(allFilter, tempFilter);

            //批次
            if (objCustomerFilter["BeginLotNo_Text"] != null
                && objCustomerFilter["BeginLotNo_Text"].ToString().Trim().Length > 0)
            {
                // Lot bounds are compared as text with single quotes doubled; each bound is added
                // only when it has non-blank text.
                tempFilter = string.Format(" {0}>='{1}' ", this.FLotNo, objCustomerFilter["BeginLotNo_Text"].ToString().Replace("'", "''"));
                this.lotFilter = this.JoinFilterString(this.lotFilter, tempFilter);
                allFilter = this.JoinFilterString(allFilter, tempFilter);
            }
            if (objCustomerFilter["EndLotNo_Text"] != null
                && objCustomerFilter["EndLotNo_Text"].ToString().Trim().Length > 0)
            {
                tempFilter = string.Format(" {0}<='{1}' ", this.FLotNo, objCustomerFilter["EndLotNo_Text"].ToString().Replace("'", "''"));
                this.lotFilter = this.JoinFilterString(this.lotFilter, tempFilter);
                allFilter = this.JoinFilterString(allFilter, tempFilter);
            }
            // lotFilter is only ever appended to above, so it is reset here when both bounds are
            // blank.
            if ((objCustomerFilter["BeginLotNo_Text"] == null || objCustomerFilter["BeginLotNo_Text"].ToString().Trim().Length < 1) && (objCustomerFilter["EndLotNo_Text"] == null || objCustomerFilter["EndLotNo_Text"].ToString().Trim().Length < 1))
            {
                this.lotFilter = "";
            }

            //单据状态
            if (objCustomerFilter["BillStatus"] != null && !string.IsNullOrWhiteSpace(objCustomerFilter["BillStatus"].ToString()))
            {
                // BillStatus is a comma-separated list; for example, A,B becomes
                // TS.FDOCUMENTSTATUS IN ('A','B').
                tempFilter = string.Format("{0} IN ('{1}')", FDocumnetStatus, objCustomerFilter["BillStatus"].ToString().Replace("'", "''").Replace(",", "','"));
                allFilter = this.JoinFilterString(allFilter, tempFilter);
                this.billStatusFilter = tempFilter;
            }

            //禁用的物料
            if (!Convert.ToBoolean(objCustomerFilter["ShowForbidMaterial"]))
            {
                // This condition references TM., which makes FilterIncludeMaterial true, so
                // subclasses join the material table even when no material range is set.
                tempFilter = string.Format("{0}='A'", FMaterialForbid);
                this.forbidFilter = tempFilter;
                allFilter = this.JoinFilterString(allFilter, tempFilter);
            }
            else
            {
                this.forbidFilter = "";
            }

            //关闭的单据
            if (FBillFormId != "STK_StockCountGain" && FBillFormId != "STK_StockCountLoss")
            {
                // Added to both comFilter and billStatusFilter.
                tempFilter = string.Format(" TS.FCANCELSTATUS='A' ");
                allFilter = this.JoinFilterString(allFilter, tempFilter);
                this.billStatusFilter = this.JoinFilterString(billStatusFilter, tempFilter);
            }

            comFilter = allFilter;

            // Example: begin day 3 and end day 9 give a range from day 3 00:00:00 through the end
            // of day 9 as returned by EndDateTimeOfDay.
            qzDateFilter = string.Format(" {0}>={1} AND {0}<={2} ",
                                        FFullDate,
                                        GetKsqlDatetime(DateTimeFormatUtils.BeginDateTimeOfDay(Convert.ToDateTime(objCustomerFilter["BeginDate"]))),
                                        GetKsqlDatetime(DateTimeFormatUtils.EndDateTimeOfDay(Convert.ToDateTime(objCustomerFilter["EndDate"]))));
        }

        /// <summary>
        /// 由继承类实现的具体单据取数方法
        /// </summary>
        public virtual void GetFullSql(List<SqlObject> lstSql)
        {

        }

        /// <summary>
        /// 关联物料表,用于过滤时需要使用物料编码的情况
        /// </summary>
        protected void LinkMaterialTable(StringBuilder sb)
        {
            // comFilter references TM. columns only if a material range or the forbid condition
            // was added; without this join those references would not resolve.
            if (this.FilterIncludeMaterial())
            {
                //物料
                sb.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FMATERIALID=TM.FMATERIALID ");
            }
        }

        protected void LinkStockTable(StringBuilder sb)
        {
            // Same rule for TBS. references from a stock range.
            if (this.FilterIncludeStock())
            {
                //仓库
                sb.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FSTOCKID=TBS.FSTOCKID ");
            }
        }

        /// <summary>
        /// 过滤条件中是否包括物料维度
        /// </summary>
        protected bool FilterIncludeMaterial()
        {
            // Plain substring search on the finished comFilter. Because it begins with a space, a
            // real match always lies past index 0. This must run after BuildFullFilter.
            if (comFilter.IndexOf("TM.") > 0)
            {
                return true;
            }
            return false;
        }

        protected bool FilterIncludeStock()
        {
            if (comFilter.IndexOf("TBS.") > 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region PRIVATE

        /// <summary>
        /// 获取动态对象上指定KEY的值，不存在时返回空串
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Treats a null object, a null value and whitespace-only text alike as missing.
            if (dy != null
                && dy[key] != null
                && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 从动态对象上提取过滤条件
        /// </summary>
        /// <param name="filterKey">SQL中的过滤字段</param>
        /// <param name="from">动态对象开始</param>
        /// <param name="to">动态对象结束</param>
        /// <returns></returns>
        protected string GetDynamicObjectFilter(string filterKey, DynamicObject from, DynamicObject to)
        {
            string tempFilter = string.Empty;
            // Example: from number M01 and to number M09 give TM.FNUMBER>='M01' \n AND
            // (TM.FNUMBER<='M09'); with only the upper bound set, the result is just the <= part.
            if (GetDataByKey(from, "Number").Length > 0)
                tempFilter = string.Format("{0}>='{1}'", filterKey, from["Number"].ToString().Replace("'", "''"));
            if (GetDataByKey(to, "Number").Length > 0)
                tempFilter = this.JoinFilterString(tempFilter,
                    string.Format("{0}<='{1}'", filterKey, to["Number"].ToString().Replace("'", "''")));
            return tempFilter;
        }

        /// <summary>
        /// 组合过滤条件
        /// </summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // When one filter is empty, the other is returned. Otherwise the second is
            // parenthesized, so X and Y give X AND (Y), with a line break before AND.
            if (StringUtils.IsEmpty(filter1)) return filter2;
            if (StringUtils.IsEmpty(filter2)) return filter1;
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        protected string GetKsqlDatetime(DateTime dateTime, bool isShortDate = false)
        {
            // The short form is a quoted date; the default uses the ODBC {ts '...'} timestamp
            // escape with seconds precision.
            if (isShortDate)
            {
                return "'" + dateTime.ToString("yyyy-MM-dd") + "'";
            }
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        #endregion
    }
}
