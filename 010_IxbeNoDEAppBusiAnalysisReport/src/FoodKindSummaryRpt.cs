/*
 * Serves the food-category business summary report, which adds up per-bill amounts into one row
 * per organization, business day and FDecimal value. The select list wraps every amount in Sum(),
 * and GroupByString supplies the matching GROUP BY. The titles, headers, precision rules and
 * column sums follow the same CrossKindInfo.Item1 walk as the detail report. Its filter covers
 * only organization, business date, period, floor, room and invoice state.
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
	[Description("食品类别营业汇总报表服务端插件"), DisplayName("食品类别营业汇总报表服务端插件")]
	public class FoodKindSummaryRpt : FoodKindRptCommon
	{
		/// <summary>
		/// Sets DetailReportId and DetailReportType before calling base.Initialize(); the detail
		/// report sets ReportType instead.
		/// </summary>
		public override void Initialize()
		{
			base.ReportProperty.DetailReportId = "DE_TALNOVEL_FoodKindDetailRpt";
			base.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
			base.Initialize();
		}

		/// <summary>
		/// 报表标题
		/// </summary>
		protected override string Caption { get => ResManager.LoadKDString("食品类别营业汇总报表", "016032000000661", SubSystemType.DE, new object[0]); }

		protected override string BillKeyFieldName => "FOrgID";

		/// <summary>
		/// Every non-aggregated column in QryString appears here: FOrgID, FOrgName, FShopDay and
		/// FDecimal. FDateName and FDateNameIndex are computed only from FShopDay. Because FDecimal
		/// is a group key, one organization and day with two different FDecimal values yields two
		/// rows.
		/// </summary>
		protected override string GroupByString => "Group by ForgID,FOrgName,FShopDay,FDecimal";

		protected override string QryString
		{
			get
			{
				StringBuilder strField = new StringBuilder();
				strField.Append("FOrgID");
				strField.Append(",FOrgName");
				strField.Append(",FShopDay");
				strField.Append(",RIGHT(DATENAME(DW, FShopDay),1) FDateName");
				strField.Append(",Datepart(DW, FShopDay) FDateNameIndex");
				foreach (var tuple in CrossKindInfo.Item1)
				{
					// Each category column is summed and aliased back to its own name, so headers,
					// precision rules and summary fields can still refer to Item2 and Item3. A
					// tuple with Item2 FK1 adds ",Sum(FK1) FK1".
					strField.AppendFormat(",Sum({0}) {0}", tuple.Item2);
					strField.AppendFormat(",Sum({0}) {0}", tuple.Item3);
				}
				strField.Append(",Sum(FTotal) FTotal");
				strField.Append(",Sum(FFoodDiscAmt) FFoodDiscAmt");
				strField.Append(",FDecimal");
				return strField.ToString();
			}
		}


		/// <summary>
		/// Uses the same parallel-list layout as the detail report, with 10 entries here. There is
		/// no parent-report or FRadioGroup branch, and no time-of-day, user, cooker or bill
		/// filters.
		/// </summary>
		protected override string GetFilterString(IRptParams filter)
		{

			var fieldName = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FBeginPeriodId,Number", "FEndPeriodId,Number", "FBeginFloorId,Number", "FEndFloorId,Number", "FBeginRoomId,Number", "FEndRoomId,Number", "FInvState" };
			var rowName = new List<string>() { "FOrgId", "FShopDay", "FShopDay", "FTimePeriodNo", "FTimePeriodNo", "FFloorNO", "FFloorNO", "FRoomNO", "FRoomNO", "FInvState" };
			var fieldTypes = new List<FieldType>() { FieldType.BaseData, FieldType.DateFrom, FieldType.DateTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseDataNumberFrom, FieldType.BaseDataNumberTo, FieldType.BaseData };
			return this.GetFilterString(filter, fieldName, rowName, fieldTypes,true);
		}

		/// <summary>
		/// 定义保留小数字段的列表及配置项
		/// 添加时注意字段大小写
		/// </summary>
		protected override List<DecimalControlField> DecimalControlList
		{
			get
			{
				// Adds to the base list: FTotal, FFoodDiscAmt and both columns of each tuple take
				// their precision from FDecimal, which is why FDecimal is both selected and
				// grouped.
				var list = base.DecimalControlList; // 获取已有的字段集合
				DecimalControlField field = null;
				var decimalFieldLists = new List<string>() { "FTotal", "FFoodDiscAmt" };
				foreach (var item in decimalFieldLists)
				{
					field = new DecimalControlField();
					field.ByDecimalControlFieldName = item;
					field.DecimalControlFieldName = "FDecimal";
					list.Add(field);
				}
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
		/// Uses the same organization guard as the detail report. The titles then cover only the
		/// business-date range in short form, plus floor, room and period ranges and the
		/// invoice-state text.
		/// </summary>
		public override ReportTitles GetReportTitles(IRptParams filter)
		{
			DynamicObject customFilter = filter.FilterParameter.CustomFilter;

			if (customFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString()))
			{
				return base.GetReportTitles(filter); // 快速过滤回钻时不需要处理 没有返回为null
			}

			ReportTitles result = new ReportTitles();
			if ( this.GetDataByKey(customFilter, "FOrgId").Length > 0)
			{
				if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
				{
					result.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
				}
				if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
				{
					result.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
				}

				result.AddTitle("FFloorRange", this.GetObjRange(customFilter, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
				result.AddTitle("FRoomRange", this.GetObjRange(customFilter, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
				result.AddTitle("FPeriodRange", this.GetObjRange(customFilter, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
				result.AddTitle("FInvState", this.GetEnmString(filter, "FInvState"));
			}
			return result;

		}

		
		/// <summary>
		/// 表头显示控制
		/// </summary>
		/// <returns></returns>
		public override ReportHeader GetReportHeaders(IRptParams filter)
		{
			var columns = filter.FilterParameter.ColumnInfo;

			// Totals come before the category columns here, the reverse of the detail report.
			// There is no bill number column because each row covers a whole day.
			var header = new ReportHeader();
			header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
			header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);

			header.AddChild("FTotal", new LocaleValue(ResManager.LoadKDString("食品类别合计", "016032000000656", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
			header.AddChild("FFoodDiscAmt", new LocaleValue(ResManager.LoadKDString("食品类别实收合计", "016032000000700", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

			// Each tuple gives two decimal columns captioned Item1 and Item1 plus 实收, keyed by the
			// summed aliases from QryString.
			foreach (var tuple in CrossKindInfo.Item1)
			{
				header.AddChild(tuple.Item2, new LocaleValue(tuple.Item1, base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
				header.AddChild(tuple.Item3, new LocaleValue(tuple.Item1 + "实收", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
			}


			return header;
		}


		/// <summary>
		/// Rows default to organization, then business day order; both are group keys.
		/// </summary>
		public FoodKindSummaryRpt() => DefaultOrder = "FOrgID,FShopDay";


		/// <summary>
		/// The grand totals are SUMs over the already summed day rows, covering FTotal,
		/// FFoodDiscAmt and both columns of each tuple.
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
