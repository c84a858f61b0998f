/*
 * Base report service for a customer agreement summary. It holds the state its report logic
 * shares: temporary table names, filter strings, organisation and date lookups, and flags for
 * hiding rows. It sets decimal-place control for four amount columns. BuildRptTitle reads the
 * custom filter object through GetDataByKey, which never throws and returns an empty string for
 * missing values, and formats header text with the range and status helpers. Other helpers join
 * SQL filter fragments and render dates as timestamp literals, and DropTmpTbl releases the report
 * temporary table once the report is finished with it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 客户协议汇总表
    /// </summary>
    public class AgreementSummaryRptCommon : SysReportBaseService
	{
		#region 字段
		/// <summary>
		/// 报表要显示的临时表表明 
		/// </summary>
		protected string tmpRptTbl = string.Empty;

		/// <summary>
		/// 业务数据临时表 
		/// </summary>
		protected string tmpListTbl = string.Empty;

        /// <summary>
        /// 在汇总查询界面中，传入的条件，
        /// </summary>
		protected string moreFilter = string.Empty;

		/// <summary>
		/// 范围内所有的库存组织
		/// </summary>
		protected string stockOrgId = string.Empty;

		/// <summary>
		/// 范围内所有的库存组织字符串
		/// </summary>
		protected string stkOrgIdCollect = string.Empty;

		/// <summary>
		/// 能否查看金额及成本信息
		/// </summary>
		protected bool canViewAmount = true;

		/// <summary>
		/// 用于build 范围汇总 的查询条件
		/// </summary>
		protected string parentFilter = string.Empty;

		/// <summary>
		/// 物料基本属性,辅助属性
		/// </summary>
		protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

		/// <summary>
		/// 各组织帐套日期 
		/// </summary>
		protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

		protected DataTable pageDt;

		/// <summary>
		/// 范围内最小的日期，一般为汇总查询的开始日期
		/// </summary>
		protected DateTime beginDate;
		/// <summary>
		/// 不显示无发生额
		/// </summary>
		protected bool isNoHappenNoShow;
		/// <summary>
		/// 不显示无入库数量
		/// </summary>
		protected bool isNoQtyNoShow;
		/// <summary>
		/// 不显示无结存数量
		/// </summary>
		protected bool isNoBalanceNoShow;

		protected DynamicObject StkOrgAcctPeriod;

        public DynamicObjectCollection objCell;
		#endregion
		#region 处理小数位
		/// <summary>
		/// 设置小数位显示
		/// </summary>
		protected void SetDecimalControl()
		{
			// Each entry ties a displayed amount column to the column that holds its number of
			// decimal places.
			List<DecimalControlField> lstDControlField = new List<DecimalControlField>();
			DecimalControlField dc = new DecimalControlField();

			dc = new DecimalControlField();
			// All four amount columns below take their precision from the same FAmountDecimal
			// column.
			dc.ByDecimalControlFieldName = "FCreditAmount";
			dc.DecimalControlFieldName = "FAmountDecimal";
			lstDControlField.Add(dc);

			dc = new DecimalControlField();
			dc.ByDecimalControlFieldName = "FAOnAccountAmt";
			dc.DecimalControlFieldName = "FAmountDecimal";
			lstDControlField.Add(dc);

			dc = new DecimalControlField();
			dc.ByDecimalControlFieldName = "FCReceivedAmt";
			dc.DecimalControlFieldName = "FAmountDecimal";
			lstDControlField.Add(dc);

			dc = new DecimalControlField();
			dc.ByDecimalControlFieldName = "FCReceivableAmt";
			dc.DecimalControlFieldName = "FAmountDecimal";
			lstDControlField.Add(dc);

			// Assigning the list replaces any decimal-control list already set on the report
			// property.
			base.ReportProperty.DecimalControlFieldList = lstDControlField;
		}
		#endregion

		#region 属性

		/// <summary>
		/// 报表标题
		/// </summary>
		/// <param name="filter"></param>
		/// <returns></returns>
		public ReportTitles BuildRptTitle(IRptParams filter)
		{
			// 标题
			DynamicObject customFilter = filter.FilterParameter.CustomFilter;
			// If no organisation is chosen, this empty title collection is returned as is.
			ReportTitles rptTitles = new ReportTitles();

			// Every header title depends on FOrgId having a non-blank value in the custom filter.
			if (string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FOrgId")) != true)
			{
				// GetDataByKey returns an empty string when the date is missing; that date's title
				// is then left empty.
				rptTitles.AddTitle("FBeginDate", GetDataByKey(customFilter, "FBeginDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString() : string.Empty);
				// The end date is handled like the begin date: a missing value yields an empty
				// title, otherwise the short date string.
				rptTitles.AddTitle("FEndDate", GetDataByKey(customFilter, "FEndDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString() : string.Empty);
			
				// Either bound may be null, because GetTitleScrope reads both through
				// GetDataByKey.
				rptTitles.AddTitle("FGuestRange", this.GetTitleScrope((DynamicObject)customFilter["FBeginGuestNo"], (DynamicObject)customFilter["FEndGuestNo"]));

				if (customFilter["FGuestLevel"] != null)
				{
					// The null check guards the selected item itself, and its FDataValue supplies
					// the text shown in the header.
					rptTitles.AddTitle("FGuestLevel", ((DynamicObject)customFilter["FGuestLevel"])["FDataValue"].ToString());
				}
				if (customFilter["FAgreementType"] != null)
				{
					rptTitles.AddTitle("FAgreementType", ((DynamicObject)customFilter["FAgreementType"])["FDataValue"].ToString());
				}
				// GetTitleInvStatus maps "A" and "B" to their status texts and any other value to
				// the text for all.
				rptTitles.AddTitle("FReceivedStatus", this.GetTitleInvStatus(customFilter["FReceivedStatus"].ToString()));
			}
			return rptTitles;
		}

		/// <summary>
		/// 获取查询条件的 key  DynamicObject 转为字符串并处理空数据问题
		/// </summary>
		/// <param name="dy"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		protected string GetDataByKey(DynamicObject dy, string key)
		{
			string result = string.Empty;
			try
			{
				// A value that is only whitespace is treated as missing, so callers can test for
				// absence with Length > 0.
				if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
				{
					result = dy[key].ToString();
				}
			}
			catch
			{
				// Any exception, such as one from a key the object does not define, is turned into
				// an empty string.
				result = string.Empty;
			}
			return result;
		}
		/// <summary>
		/// 获取查询资料编码的范围
		/// </summary>
		/// <param name="from">开始资料</param>
		/// <param name="to">截至资料</param>
		/// <returns></returns>
		protected string GetTitleScrope(DynamicObject from, DynamicObject to)
		{
			string dateRange = string.Empty;
			// The four branches give "C001(A)--C009(B)" when both bounds have a Number,
			// "C001(A)--" with only a start, "--C009(B)" with only an end, or the localised text
			// for all when neither has one.
			if (this.GetDataByKey(from,"Number").Length > 0 && this.GetDataByKey(to,"Number").Length > 0)
			{
                // The name in parentheses comes from the same object as the number, and an empty
                // name gives "C001()".
                dateRange = string.Format("{0}({1})", this.GetDataByKey(from,"Number"), this.GetDataByKey(from,"Name"));
				dateRange = dateRange + "--";
                dateRange = dateRange + string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
			}
			else if (this.GetDataByKey(from, "Number").Length > 0)
			{
				dateRange = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
				dateRange = dateRange + "--";
			}
			else if (this.GetDataByKey(to, "Number").Length > 0)
			{
				dateRange = "--";
                dateRange = dateRange + string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
			}
			else
			{
				// An unbounded range shows the localised resource text rather than a pair of
				// dashes.
				dateRange = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.SCM, new object[0]);
			}
			return dateRange;
        }

        /// <summary>
        /// 获取查询字符串的范围
        /// </summary>
        /// <param name="from">开始值</param>
        /// <param name="to">截至值</param>
        /// <returns></returns>
        protected string GetTitleScropeStr(string from, string to)
        {
            string dateRange = string.Empty;
            // The branches match GetTitleScrope but join the raw strings: "A10" and "A20" give
            // "A10--A20", and "A10" alone gives "A10--".
            if (from.Length > 0 && to.Length > 0)
            {
                dateRange = string.Format("{0}", from);
                dateRange = dateRange + "--";
                dateRange = dateRange + string.Format("{0}", to);
            }
            else if (from.Length > 0)
            {
                dateRange = string.Format("{0}", from);
                dateRange = dateRange + "--";
            }
            else if (to.Length > 0)
            {
                dateRange = "--";
                dateRange = dateRange + string.Format("{0}", to);
            }
            else
            {
                dateRange = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.SCM, new object[0]);
            }
            return dateRange;
        }
        
        /// <summary>
        /// 获取查询用户账号的范围
        /// </summary>
        /// <param name="from">开始用户</param>
        /// <param name="to">截至用户</param>
        /// <returns></returns>
        protected string GetTitleScropeUser(DynamicObject from, DynamicObject to)
		{
			string dateRange = string.Empty;
			// The logic matches GetTitleScrope, except that the user account takes the place of
			// the number as the value tested and shown.
			if (this.GetDataByKey(from,"UserAccount").Length > 0 && this.GetDataByKey(to,"UserAccount").Length > 0)
			{
				dateRange = string.Format("{0}({1})", this.GetDataByKey(from, "UserAccount"), this.GetDataByKey(from, "Name"));
				dateRange = dateRange + "--";
				dateRange = dateRange + string.Format("{0}({1})", this.GetDataByKey(to, "UserAccount"), this.GetDataByKey(to, "Name"));
			}
			else if (this.GetDataByKey(from, "UserAccount").Length > 0)
			{
				dateRange = string.Format("{0}({1})", this.GetDataByKey(from, "UserAccount"), this.GetDataByKey(from, "Name"));
				dateRange = dateRange + "--";
			}
			else if (this.GetDataByKey(to, "UserAccount").Length > 0)
			{
				dateRange = "--";
				dateRange = dateRange + string.Format("{0}({1})", this.GetDataByKey(to, "UserAccount"), this.GetDataByKey(to, "Name"));
			}
			else
			{
				dateRange = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.SCM, new object[0]);
			}
			return dateRange;
		}
		/// <summary>
		/// 多条件查询，用 AND 语句连接
		/// </summary>
		/// <param name="filter1"></param>
		/// <param name="filter2"></param>
		/// <returns></returns>
		protected string JoinFilterString(string filter1, string filter2)
		{
			// An empty fragment is dropped, so joining with an empty string returns the other
			// fragment unchanged.
			if (StringUtils.IsEmpty(filter1))
			{
				return filter2;
			}
			if (StringUtils.IsEmpty(filter2))
			{
				return filter1;
			}
			// For "a=1" and "b=2" this returns "a=1 \n AND (b=2)": the second fragment is wrapped
			// in parentheses and the first is left as is.
			return string.Format("{0} \n AND ({1})", filter1, filter2);
		}
		/// <summary>
		/// 将日期转换为数据库能用的格式 
		/// </summary>
		/// <param name="dateTime"></param>
		/// <returns></returns>
		protected string GetKsqlDatetime(DateTime dateTime)
		{
			// The result is an ODBC-style timestamp escape with a 24-hour clock to the second, so
			// any fraction of a second is dropped.
			return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
		}
		/// <summary>
		/// 非条件查询组合
		/// </summary>
		/// <param name="strWhere"></param>
		/// <param name="strAdvance"></param>
		/// <returns></returns>
		protected string ContactString(string strWhere, string strAdvance)
		{
			string strAllWhere = "";
			// The two parts are joined with no separator, so a non-empty strAdvance has to bring
			// its own connector: "a=1" and " AND b=2" give "a=1 AND b=2".
			if (strWhere.Length > 0)
			{
				strAllWhere = strWhere;
				if (strAdvance.Length > 0)
				{
					strAllWhere = strAllWhere + strAdvance;
                }
			}
			else
			{
				// With an empty strWhere, strAdvance is returned alone, including any connector it
				// starts with.
				strAllWhere = strAdvance;
			}
			return strAllWhere;
		}
		/// <summary>
		/// 获取结清状态
		/// </summary>
		/// <param name="selItem"></param>
		/// <returns></returns>
		protected string GetTitleInvStatus(string selItem)
		{
			string records = string.Empty;
			switch (selItem)
			{
				case "A":
					// The resource text is wrapped in a LocaleValue for the current user's locale
					// and then cast back to a string for the title.
					records = (string)new LocaleValue(ResManager.LoadKDString("已结清", "016024000000540", SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID);
					break;
				case "B":
					records = (string)new LocaleValue(ResManager.LoadKDString("未结清", "016024000000541", SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID);
					break;
				default:
					records = (string)new LocaleValue(ResManager.LoadKDString("全部", "016024000000525", SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID);
				   break;
			}
			return records;
		}
       
		#endregion
		/// <summary>
		/// 设置过滤条件
		/// </summary>
		/// <param name="filter"></param>
		protected virtual void SetFilter(IRptParams filter)
		{
		}
		/// <summary>
		/// 删除临时表
		/// </summary>
		protected void DropTmpTbl()
		{
			// The database service is obtained from the application service helper each time this
			// method is called.
			IDBService dbs = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
			// Only the table named in tmpRptTbl is passed for deletion, and tmpListTbl is not
			// released here.
			dbs.DeleteTemporaryTableName(base.Context, new string[]
			{
				this.tmpRptTbl
			});
		}
	}
}
