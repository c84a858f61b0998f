/*
 * Serves the per-bill food-category business report. It builds the SELECT list, the WHERE clause,
 * page titles, column headers, precision rules and column sums, which the inherited report
 * pipeline turns into a temp table and grid. Every column-dependent member walks the same
 * CrossKindInfo.Item1 sequence, so each tuple adds two amount columns, Item2 and Item3, to the
 * query, headers, precision list and sums alike. The filter comes either from the current row of a
 * parent report or from the filter form, where FRadioGroup picks business-date or action-datetime
 * ranges. Before the base class builds the SQL, a sort on the weekday column is rewritten to sort
 * by weekday number.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
	[Description("食品类别营业明细报表服务端插件"), DisplayName("食品类别营业明细报表服务端插件")]
	public class FoodKindDetailRpt : FoodKindRptCommon
	{
		/// <summary>
		/// Sets the detail report id and a normal report type on ReportProperty before calling
		/// base.Initialize().
		/// </summary>
		public override void Initialize()
		{
			base.ReportProperty.DetailReportId = "DE_DA_BizSummaryRpt";
			base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
			base.Initialize();

        }


		/// <summary>
		/// 报表标题
		/// </summary>
		protected override string Caption { get => ResManager.LoadKDString("食品类别营业明细报表", "016032000000661", SubSystemType.DE, new object[0]);}

        /// <summary>
        /// FOrgID is given as the key field name; it is also the first selected column and the
        /// first part of DefaultOrder.
        /// </summary>
        protected override string BillKeyFieldName => "FOrgID";

        /// <summary>
        /// Builds the comma-separated select list, one row per bill: the org, day and bill columns,
        /// two weekday expressions, both columns of every category tuple, the totals, and FDecimal,
        /// which the precision rules in DecimalControlList read. For example, a single tuple whose
        /// Item2 is FK1 and Item3 is FK1Disc adds ",FK1,FK1Disc" between FDateNameIndex and FTotal.
        /// </summary>
        protected override string QryString
        {
            get
            {
                StringBuilder strField = new StringBuilder();
                strField.Append("FOrgID");
                strField.Append(",FOrgName");
                strField.Append(",FShopDay");
                strField.Append(",FBILLNO");
				// FDateName keeps only the last character of the SQL Server weekday name.
				// FDateNameIndex exposes the same DATEPART(DW) number that
				// BuilderReportSqlAndTempTable substitutes when sorting by FDateName.
				strField.Append(",RIGHT(DATENAME(DW, FShopDay),1) FDateName");
				strField.Append(",Datepart(DW, FShopDay) FDateNameIndex");
				// Item2 and Item3 are inserted as column names exactly as they are. The same tuple
				// order drives GetReportHeaders, DecimalControlList and GetSummaryColumnInfo.
				foreach (var tuple in CrossKindInfo.Item1)
				{
					strField.AppendFormat(",{0}", tuple.Item2);
					strField.AppendFormat(",{0}", tuple.Item3);
				}
				strField.Append(", FTotal");
				strField.Append(", FFoodDiscAmt");
				strField.Append(",FDecimal");
				return strField.ToString();
            }
        }


        /// <summary>
        /// Rows sort by organization, then business day by default; both columns are selected in
        /// QryString.
        /// </summary>
        public FoodKindDetailRpt() => DefaultOrder = "FOrgID,FShopDay";
		/// <summary>
		/// Returns the WHERE condition text. When the report is opened from a parent report with a
		/// quick filter, that branch wins and the filter form is ignored. Otherwise FRadioGroup
		/// picks which date fields of the form apply.
		/// </summary>
		protected override string GetFilterString(IRptParams filter)
		{
			var parentFilterParameter = filter.GetParentReportFilter();
			// In the parent branch, the parent's own quick filter is ANDed with two conditions
			// that GetSingleByKey builds from the parent's current row, one on FOrgID and one on
			// FShopDay, giving "parentFilter And orgCondition and dayCondition".
			if (parentFilterParameter != null && !string.IsNullOrWhiteSpace(parentFilterParameter.QuickFilterString))
			{
				var pkRow = filter.GetParentReportCurrentRow();
				var quickFilter = string.Format("{0} And {1} and {2}", parentFilterParameter.QuickFilterString, this.GetSingleByKey(pkRow, "FOrgID"), this.GetSingleByKey(pkRow, "FShopDay"));// 只分析当前选中行
				filter.CustomParams.Clear(); // 为保证BOTP关联获取数据使用数据池时，要求过滤信息是Json格式，所以在这里做一个清空
				return quickFilter;
			}

			// Stays a single space when FRadioGroup is neither "0" nor "1", so no form condition
			// is added.
			string filterstring = " ";
			DynamicObject customFilter = filter.FilterParameter.CustomFilter;
			if (customFilter["FRadioGroup"].ToString() == "0")
			{
				// fieldName, rowName and fieldTypes are parallel lists of 18 entries. Entry i
				// reads form field fieldName[i], filters row column rowName[i] and uses
				// fieldTypes[i] as its comparison kind, so any added filter must go into all three
				// lists at the same position. In this mode, index 1 "FBeginDate" maps to FShopDay
				// as DateFrom and index 2 "FEndDate" maps to FShopDay as DateTo. Entries
				// containing a comma carry a second part (Number, FNumber or FStaffNumber) after
				// the form field key.
				var fieldName = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FActionTimeTimeFrom", "FActionTimeTimeTo", "FBeginPeriodId,Number", "FEndPeriodId,Number", "FBeginFloorId,Number", "FEndFloorId,Number", "FBeginRoomId,Number", "FEndRoomId,Number", "FBeginUserId,FNumber", "FEndUserId,FNumber", "FBeginCookerId,FStaffNumber", "FEndCookerId,FStaffNumber", "FBeginBillId", "FEndBillId", "FInvState" };
				var rowName = new List<string>() { "FOrgId", "FShopDay", "FShopDay", "FActionTimeTime", "FActionTimeTime", "FTimePeriodNo", "FTimePeriodNo", "FFloorNO", "FFloorNO", "FRoomNO", "FRoomNO", "FUSERNO", "FUSERNO", "FCookerNo", "FCookerNo", "FBillNO", "FBillNO", "FInvState" };
				var fieldTypes = new List<FieldType>() { FieldType.BaseData, FieldType.DateFrom, FieldType.DateTo, FieldType.TimeFrom, FieldType.TimeTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseData };
				filterstring = this.GetFilterString(filter, fieldName, rowName, fieldTypes,true);
			}
			else if (customFilter["FRadioGroup"].ToString() == "1")
			{
				// Same 18-entry layout as business-date mode, except that indexes 1 and 2 read
				// FActionStartDatetime and FActionEndDatetime and bound FActionTime instead of
				// FShopDay.
				var fieldName = new List<string>() { "FOrgId", "FActionStartDatetime", "FActionEndDatetime", "FActionTimeTimeFrom", "FActionTimeTimeTo", "FBeginPeriodId,Number", "FEndPeriodId,Number", "FBeginFloorId,Number", "FEndFloorId,Number", "FBeginRoomId,Number", "FEndRoomId,Number", "FBeginUserId,FNumber", "FEndUserId,FNumber", "FBeginCookerId,FStaffNumber", "FEndCookerId,FStaffNumber", "FBeginBillId", "FEndBillId", "FInvState" };
				var rowName = new List<string>() { "FOrgId", "FActionTime", "FActionTime", "FActionTimeTime", "FActionTimeTime", "FTimePeriodNo", "FTimePeriodNo", "FFloorNO", "FFloorNO", "FRoomNO", "FRoomNO", "FUSERNO", "FUSERNO", "FCookerNo", "FCookerNo", "FBillNO", "FBillNO", "FInvState" };
				var fieldTypes = new List<FieldType>() { FieldType.BaseData, FieldType.DateFrom, FieldType.DateTo, FieldType.TimeFrom, FieldType.TimeTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseData };
				filterstring = this.GetFilterString(filter, fieldName, rowName, fieldTypes,true);
			}
			return filterstring;
		}

		/// <summary>
		/// 定义保留小数字段的列表及配置项
		/// 添加时注意字段大小写
		/// </summary>
		protected override List<DecimalControlField> DecimalControlList
		{
			get
			{
				// Appends to the list returned by base.DecimalControlList rather than creating a
				// new one, so the base precision entries are kept.
				var list = base.DecimalControlList; // 获取已有的字段集合
				DecimalControlField field = null;
				// Each entry names an amount column as the controlled field and FDecimal as the
				// column that sets its precision, which is why QryString must select FDecimal.
				var decimalFieldLists = new List<string>() { "FTotal", "FFoodDiscAmt" };
				foreach (var item in decimalFieldLists)
				{
					field = new DecimalControlField();
					field.ByDecimalControlFieldName = item;
					field.DecimalControlFieldName = "FDecimal";
					list.Add(field);
				}
				// Adds two entries per category tuple, one for Item2 and one for Item3, matching
				// the columns QryString selects.
				foreach (var tuple in CrossKindInfo.Item1)
				{
					field = new DecimalControlField();
					field.ByDecimalControlFieldName = tuple.Item2;
					field.DecimalControlFieldName = "FDecimal";
					list.Add(field);
					field = new DecimalControlField();
					field.ByDecimalControlFieldName = tuple.Item3;
					field.DecimalControlFieldName = "FDecimal";
					list.Add(field); ;
				}
				return list;
			}
		}
		/// <summary>
		/// Builds the title lines shown above the grid from the filter form. A filter with no
		/// organization value gets the base titles instead.
		/// </summary>
		public override ReportTitles GetReportTitles(IRptParams filter)
		{
			DynamicObject customFilter = filter.FilterParameter.CustomFilter;

			if (customFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString()))
			{
				return base.GetReportTitles(filter); // 快速过滤回钻时不需要处理 没有返回为null
			}

			ReportTitles result = new ReportTitles();
			// If GetDataByKey yields an empty organization string, the result holds no titles at
			// all.
			if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
			{
				// A filter object without an FRadioGroup property is handled like business-date
				// mode, but gets no time-of-day range title.
				if (customFilter.DynamicObjectType.Properties.ContainsKey("FRadioGroup"))
				{
					if (customFilter["FRadioGroup"].ToString() == "0")
					{
						if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
						{
							result.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
						}
						if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
						{
							result.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
						}
					}
					else if (customFilter["FRadioGroup"].ToString() == "1")
					{
						// Action-datetime mode reuses the FBeginDate and FEndDate title keys but
						// prints the full date and time via ToString(), whereas business-date mode
						// prints only ToShortDateString().
						if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FActionStartDatetime")))
						{
							result.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FActionStartDatetime")).ToString());
						}
						if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FActionEndDatetime")))
						{
							result.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FActionEndDatetime")).ToString());
						}
					}
					// Added for any FRadioGroup value. For values other than "0" and "1", it is
					// the only time-related title.
					result.AddTitle("FActionTimeRange", this.GetTimeRange(customFilter, "FActionTimeTimeFrom", "FActionTimeTimeTo"));
				}
				else
				{
					if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
					{
						result.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
					}
					if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
					{
						result.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
					}
				}

				// Floor, room, period, user and cooker ranges are shown by number and name through
				// GetObjRange. The bill range uses GetRange on the raw values, and FInvState is
				// shown as its enum text.
				result.AddTitle("FFloorRange", this.GetObjRange(customFilter, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
				result.AddTitle("FRoomRange", this.GetObjRange(customFilter, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
				result.AddTitle("FPeriodRange", this.GetObjRange(customFilter, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
				result.AddTitle("FBillRange", this.GetRange(customFilter, "FBeginBillId", "FEndBillId"));
				result.AddTitle("FUserRange", this.GetObjRange(customFilter, "FBeginUserId", "FEndUserId", "FNumber", "Name"));
				result.AddTitle("FCookerRange", this.GetObjRange(customFilter, "FBeginCookerId", "FEndCookerId", "FStaffNumber", "Name"));
				result.AddTitle("FInvState", this.GetEnmString(filter, "FInvState"));
			}
			return result;

		}

		/// <summary>
		/// 创建sql、创建临时表、插入数据 一体执行
		/// </summary>
		/// <param name="filter">过滤条件信息</param>
		/// <param name="tableName">临时表名，提供给界面展示报表使用</param>
		public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
		{
			// 处理 星期在前面的bug
			filter.FilterParameter.SortString = filter.FilterParameter.SortString.Replace("FDateName ", "Datepart(DW, FShopDay) ");
			// The sort string is rewritten before this call so that the base builds its SQL with
			// the new order. FDateName holds only one character of the weekday name, so sorting on
			// it gives text order. The replacement turns "FDateName DESC" into "Datepart(DW,
			// FShopDay) DESC", a numeric weekday order. Only "FDateName" followed by a space is
			// matched.
			base.BuilderReportSqlAndTempTable(filter,tableName);  

        }
		/// <summary>
		/// 表头显示控制
		/// </summary>
		/// <returns></returns>
		public override ReportHeader GetReportHeaders(IRptParams filter)
		{
			var columns = filter.FilterParameter.ColumnInfo;

			// Only these columns get a header entry; FOrgID, FDateName, FDateNameIndex and
			// FDecimal are selected by QryString but get none here.
			var header = new ReportHeader();
			header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
			header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
			header.AddChild("FBILLNO", new LocaleValue(ResManager.LoadKDString("账单编号", "016032000000625", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
			// Category columns sit between the bill number and the totals. Each tuple's Item1
			// captions the Item2 column, and Item1 with 实收 appended captions the Item3 column;
			// both are decimal.
			foreach (var tuple in CrossKindInfo.Item1)
			{
				header.AddChild(tuple.Item2, new LocaleValue(tuple.Item1, base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
				header.AddChild(tuple.Item3, new LocaleValue(tuple.Item1+"实收", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
			}

			header.AddChild("FTotal", new LocaleValue(ResManager.LoadKDString("食品类别合计", "016032000000656", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
			header.AddChild("FFoodDiscAmt", new LocaleValue(ResManager.LoadKDString("食品类别实收合计", "016032000000700", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);


			return header;
		}
		/// <summary>
		/// Requests SUM totals for FTotal, FFoodDiscAmt and both columns of every category tuple;
		/// the org, day and bill columns get none.
		/// </summary>
		public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
		{
			var result = new List<SummaryField>();

			var summaryFields = new String[] { "FTotal", "FFoodDiscAmt" };

			SummaryField summaryField = null;
			foreach (var item in summaryFields)
			{
				summaryField = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
				result.Add(summaryField);
			}
			foreach (var tuple in CrossKindInfo.Item1)
			{
				summaryField = new SummaryField(tuple.Item2, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
				result.Add(summaryField);
				summaryField = new SummaryField(tuple.Item3, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
				result.Add(summaryField);

			}
			return result;
		}
	}

}
