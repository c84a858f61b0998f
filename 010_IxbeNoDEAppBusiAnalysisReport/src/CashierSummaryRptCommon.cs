/*
 * Provides the shared base for a cashier summary report. GetSettleType loads the settlement types
 * that occur in POS_BillBalance into objCell, and each row becomes a dynamic amount column.
 * SetDecimalControl then gives every fixed amount column, every one of those dynamic columns and
 * FTotal the precision from FAmountDecimal, so GetSettleType must run first. BuildRptTitle turns
 * the custom filter form into header titles through the range and status helpers. The remaining
 * helpers build filter strings and KSQL date literals, and DropTmpTbl hands three temporary table
 * names back to the database service.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 收银员汇总公用
    /// </summary>
    public class CashierSummaryRptCommon : SysReportBaseService
    {
        #region 全局变量


        #region 需要在界面上设置的值
        /// <summary>
        /// 临时表名
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>
        /// 获取报表数据拆分过程的临时表
        /// </summary>
        protected string tmpRptTblA = string.Empty;

        /// <summary>
        /// 保存汇总之前的临时表
        /// </summary>
        protected string tmpRptTblB = string.Empty;

        /// <summary>
        /// 下钻的临时表
        /// </summary>
        protected string tmpListTbl = string.Empty;

        /// <summary>
        /// 更多筛选条件
        /// </summary>
        protected string moreFilter = string.Empty;

        /// <summary>
        /// 库存组织
        /// </summary>
        protected string stockOrgId = string.Empty;

        /// <summary>
        /// 合并报表的库存组织
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;

        /// <summary>
        /// 是否能过查看单价
        /// </summary>
        protected bool canViewAmount = true;
        #endregion

        /// <summary>
        /// 判断是不是从明细账传过来排序
        /// </summary>
        protected string parentFilter = string.Empty;

        /// <summary>
        /// 仓库信息
        /// </summary>
        protected DataTable pageDt;

        /// <summary>
        /// 期初时间
        /// </summary>
        protected DateTime beginDate;

        /// <summary>
        /// 无入库无出库不显示
        /// </summary>
        protected bool isNoHappenNoShow;

        /// <summary>
        /// 无数量不显示
        /// </summary>
        protected bool isNoQtyNoShow;

        /// <summary>
        /// 期初为零不显示
        /// </summary>
        protected bool isNoBalanceNoShow;

        /// <summary>
        /// 库存组织会计期间
        /// </summary>
        protected DynamicObject StkOrgAcctPeriod;

        /// <summary>
        /// 取基本计量单位的辅助属性字典
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        /// <summary>
        /// 取库存组织的日期
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>
        /// 传入进来的报表参数
        /// </summary>
        protected SendReceiveRptPager pagerParm;
        #endregion

        /// <summary>
        /// 设置精度
        /// </summary>

        protected void SetDecimalControl()
        {
            // Each entry pairs a report column with FAmountDecimal, the column that supplies its
            // number of decimal places, so every amount column is rounded by the same per-row
            // precision.
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBillAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FActualAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FCredit";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FIncome";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FCashAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
             
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FInvAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBusinessAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FNoBusinessAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);

            // Adds one entry per settlement-type column loaded by GetSettleType, so objCell must
            // already be filled. A settlement type numbered JSFS01, for example, gives the column
            // ColJSFS01.
            for (int i = 0; i < objCell.Count; i++)
            { 
                decimalControlField = new DecimalControlField();
                decimalControlField.ByDecimalControlFieldName = objCell[i]["FColName"].ToString();
                decimalControlField.DecimalControlFieldName = "FAmountDecimal";
                decimalControlFieldList.Add(decimalControlField); 
            }
            // FTotal is added after the dynamic columns so the row total uses the same precision
            // as the parts it sums.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FTotal";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
   
            

            // Assigning the list replaces any precision settings held before, so all columns must
            // be in this one list.
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        #region 基础资料

 
        /// <summary>
        /// Holds the settlement-type rows from GetSettleType. SetDecimalControl reads it, and the
        /// caller also gets it back to build the dynamic columns.
        /// </summary>
        public DynamicObjectCollection objCell;
        /// <summary>
        /// 获取结算方式
        /// </summary>
        public DynamicObjectCollection GetSettleType()
        {
            

            StringBuilder sqlBuilder = new StringBuilder();
            // The KSQL || operator concatenates strings, so FColName is 'Col' plus the settlement
            // number. That is the same key SetDecimalControl uses for the dynamic column.
            sqlBuilder.AppendLine("SELECT s.FID AS FID ,'Col' || S.FNUMBER AS FColName,S.FNumber as FNumber,sl.FNAME as FNAME FROM T_BD_SETTLETYPE s ");
            // Joins the name table for the user's locale only. A settlement type with no name row
            // in that locale is dropped from the report.
            sqlBuilder.AppendLine(string.Format("INNER JOIN T_BD_SETTLETYPE_L  sl ON sl.FID =s.FID and sl.FLocaleID = {0}", Context.UserLocale.LCID));
            // The DISTINCT subquery keeps each settlement type to a single row, even when it
            // appears on many balance lines, by matching BLNCTYPE to the settlement number.
            sqlBuilder.AppendLine("INNER JOIN (SELECT DISTINCT BLNCTYPE FROM POS_BillBalance) bb ON bb.BLNCTYPE = s.FNUMBER "); //有零售开票单的才出现在报表上
            // Each returned row exposes FID, FColName, FNumber and FNAME. The result is kept in
            // objCell as well as returned.
            objCell = DBUtils.ExecuteDynamicObject(this.Context, sqlBuilder.ToString()
                     , null, null, CommandType.Text, new SqlParam[0]);
            return objCell;
        }
        #endregion
 
        #region 基础方法
        /// <summary>
        /// 生成报表头
        /// </summary>

        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            // CustomFilter carries the values the user entered on the report's filter form.
            DynamicObject dataObj = filter.FilterParameter.CustomFilter;

            ReportTitles title = new ReportTitles();
            // When no organization is set, no titles are added and an empty ReportTitles is
            // returned.
            if (GetDataByKey(dataObj, "FOrgId").Length > 0)//增加库存组织的校验，空引用异常
            {
                // The begin and end dates must be filled whenever the organization is. An empty
                // string from GetDataByKey cannot be converted to a date.
                title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(dataObj, "FBeginDate")).ToShortDateString());

                title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(dataObj, "FEndDate")).ToShortDateString());

                // Each from/to pair becomes one range title, formatted by GetTitleScrope.
                title.AddTitle("FPeriodScope", GetTitleScrope((DynamicObject)dataObj["FBeginPeriodId"], (DynamicObject)dataObj["FEndPeriodId"]));

                title.AddTitle("FFloorScope", GetTitleScrope((DynamicObject)dataObj["FBeginFloorId"], (DynamicObject)dataObj["FEndFloorId"]));

                title.AddTitle("FRoomScope", GetTitleScrope((DynamicObject)dataObj["FBeginRoomId"], (DynamicObject)dataObj["FEndRoomId"]));

                // Cashier objects keep their code under FNumber rather than Number, so they use
                // the user variant of the range formatter.
                title.AddTitle("FCashierScope", GetTitleScropeUser((DynamicObject)dataObj["FBeginCashierId"], (DynamicObject)dataObj["FEndCashierId"]));

                title.AddTitle("FStationScope", GetTitleScrope((DynamicObject)dataObj["FBeginStationId"], (DynamicObject)dataObj["FEndStationId"]));

                // The stored status code is mapped to localized text by GetTitleInvStatus.
                title.AddTitle("FBillStatus", GetTitleInvStatus(dataObj["FBillStatus"].ToString()));

            }
            return title;
        }

        /// <summary>
        /// 根据关键字取值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        protected string GetDataByKey(DynamicObject dy, string key)
        {

            // Returns the value's text only when the object and key give a non-blank value. Null,
            // missing and whitespace-only values all give an empty string, which callers test with
            // Length.
            string result = string.Empty;
            try
            {
                // Any exception thrown while reading the key is caught below and also yields an
                // empty string.
                if ((dy != null) && (dy[key] != null) && (!string.IsNullOrWhiteSpace(dy[key].ToString())))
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

        /// <summary>
        /// 取报表头显示范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Renders number(name) for each end that has a number. For example, from {Number 01,
            // Name Floor1} with an empty to gives "01(Floor1)--".
            string result = string.Empty;

            // An end counts as set only by its Number. A name without a number is ignored.
            if (GetDataByKey(from, "Number").Length > 0 && (GetDataByKey(to, "Number").Length > 0))
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";

                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // When neither end is set, the title shows the localized text for all.
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BOS, new object[0]);
            }
            return result;
        }
        /// <summary>
        /// Works like GetTitleScrope but on plain strings, with no name part. Both arguments must
        /// be non-null because their Length is read directly.
        /// </summary>
        protected string GetTitleScropeStr(string from, string to)
        {
            string result = string.Empty;

            if (from.Length > 0 && (to.Length > 0))
            {
                // With "A" and "B" this produces "A--B", with only "A" it produces "A--", and with
                // only "B" it produces "--B".
                result = string.Format("{0}", from);
                result += "--";

                result += string.Format("{0}", to);
            }
            else if (from.Length > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
            }
            else if (to.Length > 0)
            {
                result = "--";
                result += string.Format("{0}", to);
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BOS, new object[0]);
            }
            return result;
        }
        /// <summary>
        /// 取报表头显示范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        protected string GetTitleScropeUser(DynamicObject from, DynamicObject to)
        {
            // Same range logic as GetTitleScrope, but it reads the code from FNumber. That key is
            // the one the cashier objects on the filter carry.
            string result = string.Empty;

            if (GetDataByKey(from, "FNumber").Length > 0 && (GetDataByKey(to, "FNumber").Length > 0))
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "FNumber"), GetDataByKey(from, "Name"));
                result += "--";

                result += string.Format("{0}({1})", GetDataByKey(to, "FNumber"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "FNumber").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "FNumber"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "FNumber").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "FNumber"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BOS, new object[0]);
            }
            return result;
        }


        /// <summary>
        /// 合并过滤条件
        /// </summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // An empty side is dropped so that no dangling AND appears. Joining "A=1" and "B=2"
            // gives "A=1", a newline and "AND (B=2)".
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            // Only the second filter is parenthesised. The first must already be safe to AND with,
            // or operator precedence changes its meaning.
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }
        
        
        /// <summary>
        /// 日期字段
        /// </summary>
        /// <param name="dateTime"></param>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Wraps the time in the KSQL timestamp escape, {ts '...'}, using a 24-hour clock. The
            // result can be placed straight into SQL text.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 连接条件字符串
        /// </summary>
        /// <param name="strWhere"></param>
        /// <param name="strAdvance"></param>
        protected string ContactString(string strWhere, string strAdvance)
        {
            // Concatenates with no separator, so strAdvance must bring its own leading connector
            // such as " AND ". With an empty strWhere, strAdvance is returned unchanged.
            string strReturn = "";
            if (strWhere.Length > 0)
            {
                strReturn = strWhere;
                if (strAdvance.Length > 0)
                {
                    strReturn += strAdvance;
                }
            }
            else
            {
                strReturn = strAdvance;
            }
            return strReturn;
        }

        /// <summary>
        /// Maps the bill status code to header text: "1" is invoiced and "2" is not invoiced. Any
        /// other value, including the default "0", shows all.
        /// </summary>
        protected string GetTitleInvStatus(string selItem)
        {
            string currentText = string.Empty;
            //<ESRow Description="已开发票/未开发票/全部" DefaultValue="0" EntryType="Enumeration" FieldKey="BillStatus" FieldName="单据状态">
            switch (selItem)
            {
                case "1":
                    // The text is loaded through the resource manager so the header follows the
                    // user's language setting.
                    currentText = new LocaleValue(ResManager.LoadKDString("已开发票", "016003000000111", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
                    break;
                case "2":
                    currentText = new LocaleValue(ResManager.LoadKDString("未开发票", "016003000000112", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
                    break;
                default:
                    currentText = new LocaleValue(ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
                    break;
            }
            return currentText;
        }
        /// <summary>
        /// 设置过滤条件
        /// </summary>
        protected virtual void SetFilter(IRptParams filter)
        {
        }

       
     
       

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Gets the database service and releases the three report temporary tables in one
            // call. Call it only after the report no longer needs their data.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl,tmpRptTblA,tmpRptTblB});
        }
 
        #endregion
    }
}
