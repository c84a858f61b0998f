/*
 * Builds a summary report of outstanding balances on signed agreements. The report shows an
 * opening balance, the period's on-account and received counts and amounts, and a closing balance.
 * BuilderReportSqlAndTempTable copies the filter's begin and end dates into private fields before
 * handing over to the base BuilderReportSqlAndTempTable. ViewTable passes those fields to
 * GetRptDataSQL to form the source subquery. QryString selects from that subquery, GetFilterString
 * narrows it by organisation, agreement, customer and agreement type, and DefaultOrder sorts it.
 * Headers, summed columns, titles and decimal precision settings describe how the rows are shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.DE.Core.Report;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.App.CRM.Report
{
	/// <summary>
	/// 签单协议欠费余额汇总表。
	/// </summary>
	[Description("签单协议欠费余额汇总报表")]
	public class DE_CRM_AgreementBalanceSummaryRpt : DE_CRM_AgreeBalanceComm
	{
		#region 私有变量

		/// <summary>
		/// Assigned from the custom filter in BuilderReportSqlAndTempTable and read by ViewTable;
		/// until that method runs they hold DateTime.MinValue.
		/// </summary>
		private DateTime beginDate;
		private DateTime endDate;

		#endregion 私有变量

		#region override

		public DE_CRM_AgreementBalanceSummaryRpt()
		{
			// FOrgId is used for sorting and is selected in QryString, though it has no header
			// column of its own.
			DefaultOrder = "FOrgId,FAgreeID,FGuestNo";
		}

		/// <summary>
		/// All report properties are filled in before base.Initialize is called, including the
		/// precision list built by SetDecimalControl.
		/// </summary>
		public override void Initialize()
		{
			ReportProperty.IsGroupSummary = true;
			//报表类型,保留数据库字段精度
			ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
			ReportProperty.SimpleAllCols = true;
			ReportProperty.IsGroupSummary = true;
			ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("签单协议欠费余额汇总报表","016024000000531",SubSystemType.CRM), Context.UserLocale.LCID);

            ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
			// Names the detail report paired with this summary, using the same agreement key given
			// by BillKeyFieldName.
			ReportProperty.DetailReportId = "DE_CRM_AgreeBalanceDtl";
			ReportProperty.DecimalControlFieldList = SetDecimalControl();

			base.Initialize();
		}

		protected override string Caption
		{
			get
			{
				return "签单协议欠费余额汇总报表";
			}
		}

		protected override string BillKeyFieldName
		{
			get
			{
				return "FAgreeID";
			}
		}

		/// <summary>
		/// 制定报表的表头。
		/// filter：本报表的过滤器,可以从此对象里读取到用户在WEB端输入的表头信息。
		/// return：返回拼装后的表头信息
		/// </summary>
		/// <returns></returns>
		public override ReportHeader GetReportHeaders(IRptParams filter)
		{
			// Twelve visible columns: six text columns, then six numeric ones declared with a
			// storage type, counts as Int and amounts as Decimal. The same six numeric columns are
			// summed in GetSummaryColumnInfo.
			ReportHeader header = new ReportHeader();
			//协议组织
			header.AddChild("FAgreeOrgName", new LocaleValue(ResManager.LoadKDString("协议组织","",SubSystemType.BOS), Context.UserLocale.LCID));
			//协议编码
			header.AddChild("FAgreeID", new LocaleValue(ResManager.LoadKDString("协议编码","",SubSystemType.BOS), Context.UserLocale.LCID));
			//协议名称
			header.AddChild("FAgreeName", new LocaleValue(ResManager.LoadKDString("协议名称","",SubSystemType.BOS), Context.UserLocale.LCID));
			//协议类型
			header.AddChild("FAgreeTypeName", new LocaleValue(ResManager.LoadKDString("协议类型","",SubSystemType.BOS), Context.UserLocale.LCID));
			//客户编码
			header.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("客户编码", "", SubSystemType.BOS), Context.UserLocale.LCID));
			//客户名称
			header.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("客户名称","",SubSystemType.BOS), Context.UserLocale.LCID));
			//期初欠费余额
			header.AddChild("FBeginBalanceAmt", new LocaleValue(ResManager.LoadKDString("期初欠费余额", "", SubSystemType.BOS), Context.UserLocale.LCID),SqlStorageType.Sqlserver_Decimal,true);
			//本期挂账笔数
			header.AddChild("FAOnAccountCnt", new LocaleValue(ResManager.LoadKDString("本期挂账笔数", "", SubSystemType.BOS), Context.UserLocale.LCID), SqlStorageType.Sqlserver_Int, true);
			//本期挂账额
			header.AddChild("FAOnAccountAmt", new LocaleValue(ResManager.LoadKDString("本期挂账总额", "", SubSystemType.BOS), Context.UserLocale.LCID),SqlStorageType.Sqlserver_Decimal,true);
			//本期回款笔数
            header.AddChild("FCReceivedCnt", new LocaleValue(ResManager.LoadKDString("本期回款笔数", "", SubSystemType.BOS), Context.UserLocale.LCID), SqlStorageType.Sqlserver_Int, true);
			//本期回款额
			header.AddChild("FCReceivedAmt", new LocaleValue(ResManager.LoadKDString("本期回款总额", "", SubSystemType.BOS), Context.UserLocale.LCID),SqlStorageType.Sqlserver_Decimal,true);
			//本期欠费余额
			header.AddChild("FEndBalanceAmt", new LocaleValue(ResManager.LoadKDString("本期欠费余额", "", SubSystemType.BOS), Context.UserLocale.LCID),SqlStorageType.Sqlserver_Decimal,true);
			return header;
		}

		public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
		{
			// Every numeric header column gets a SUM entry here; the text columns get no summary
			// entry.
			List<SummaryField> list = new List<SummaryField>();
			//期初欠费余额
			SummaryField col = new SummaryField("FBeginBalanceAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			list.Add(col);
			//本期挂账笔数
			col = new SummaryField("FAOnAccountCnt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			list.Add(col);
			//本期挂账额
			col = new SummaryField("FAOnAccountAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			list.Add(col);
			//本期回款笔数
			col = new SummaryField("FCReceivedCnt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			list.Add(col);
			//本期回款额
			col = new SummaryField("FCReceivedAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			list.Add(col);
			//本期欠费余额
			col = new SummaryField("FEndBalanceAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			list.Add(col);

			return list;
			
		}

		public override ReportTitles GetReportTitles(IRptParams filter)
		{
			DynamicObject myCustomFilter = filter.FilterParameter.CustomFilter;
			ReportTitles title = new ReportTitles();
			// A date title is added only when the filter holds a non-blank value; a non-blank
			// value that can't be parsed makes Convert.ToDateTime throw FormatException.
			if (!string.IsNullOrWhiteSpace(GetDataByKey(myCustomFilter, "FBeginDate")))
			{
				title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(myCustomFilter, "FBeginDate")).ToShortDateString());
			}
			if (!string.IsNullOrWhiteSpace(GetDataByKey(myCustomFilter, "FEndDate")))
			{
				title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(myCustomFilter, "FEndDate")).ToShortDateString());
			}
			// Both range titles are added in all cases, even when neither bound of the range is
			// set.
			title.AddTitle("FGuestRange", this.GetObjRange(myCustomFilter, "FBeginGuestNo", "FEndGuestNo", "Number", "Name"));
			title.AddTitle("FAgreeRange", this.GetObjRange(myCustomFilter, "FBeginAgreeId", "FEndAgreeId", "Number", "Name"));
			return title;
		}

		/// <summary>
		/// 报表取数的数据源子查询。
		/// </summary>
		protected override string ViewTable
		{
			get
			{
				// The upper bound is moved one day past the chosen end date, so an end date of the
				// 10th reaches GetRptDataSQL as the 11th. beginDate is passed unchanged, and the
				// result is wrapped as a derived table aliased tmp.
				return string.Format("({0}) tmp ", GetRptDataSQL(beginDate, endDate.AddDays(1), Context.UserLocale.LCID));
			}
		}

		protected override string QryString
		{
			get
			{
                // FAmountDecimal and FQtyDecimal are selected though not displayed, because
                // SetDecimalControl points every amount and count column at them.
                var sb = new StringBuilder();
				sb.AppendLine(" FOrgId");
				sb.AppendLine(" ,FAgreeOrgName");
				sb.AppendLine(" ,FAgreeID");
				sb.AppendLine(" ,FAgreeName");
				sb.AppendLine(" ,FAgreeTypeID");
				sb.AppendLine(" ,FAgreeTypeName");
				sb.AppendLine(" ,FGuestNo");
				sb.AppendLine(" ,FGuestName");
				sb.AppendLine(" ,FBeginBalanceAmt");
                sb.AppendLine(" ,FAOnAccountCnt");
				sb.AppendLine(" ,FAOnAccountAmt");
                sb.AppendLine(" ,FCReceivedCnt");
				sb.AppendLine(" ,FCReceivedAmt");
				sb.AppendLine(" ,FEndBalanceAmt");
				sb.AppendLine(" ,FAmountDecimal");
				sb.AppendLine(" ,FQtyDecimal");
				return sb.ToString();
			}
		}

		protected override string GetFilterString(IRptParams filter)
		{
            return FixFilter(filter);
        }

        private string FixFilter(IRptParams filter)
		{
            #region 过滤
            // The three lists are parallel: entry i in each describes one condition, so they must
            // keep the same length and order. The begin and end agreement captions both map to
            // FAgreeID, and the begin and end customer captions both map to FGuestNo. Within each
            // of these pairs the two entries differ only in STRING versus STRING_END. Organisation
            // and agreement type are ENUM conditions.
            List<string> fieldCaptionList = new List<string> { "FOrgId"
                                                           , "FBeginAgreeId,Number"
                                                           , "FEndAgreeId,Number"
                                                           , "FBeginGuestNo,GuestNo"
                                                           , "FEndGuestNo,GuestNo"
                                                           , "FAgreeTypeID,FNumber"};
            List<string> fieldSqlList = new List<string> { "FOrgId"
                                                           , "FAgreeID"
                                                           , "FAgreeID"
                                                           , "FGuestNo"
                                                           , "FGuestNo"
                                                           , "FAgreeTypeID"};
            //1枚举类型
            List<FieldType> fieldTypeList = new List<FieldType> { FieldType.ENUM
                                                            , FieldType.STRING
                                                            , FieldType.STRING_END
                                                            , FieldType.STRING
                                                            , FieldType.STRING_END
                                                            , FieldType.ENUM};

            return this.GetFilterString(filter, fieldCaptionList, fieldSqlList, fieldTypeList, true);
            #endregion 过滤
        }

		/// <summary>
		/// 读取过滤条件中的起止日期后构建报表临时表。
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="tableName"></param>
		public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
		{
			//自定义过滤参数
			DynamicObject customFilter = filter.FilterParameter.CustomFilter;
			// Convert.ToDateTime returns DateTime.MinValue for a null string and throws
			// FormatException for an empty or unparseable one.
			beginDate = Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate"));
			endDate = Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate"));
			// The date fields are assigned before this call, and ViewTable reads them. Moving the
			// assignments after the call would leave ViewTable with the previous request's dates,
			// or with the default ones.
			base.BuilderReportSqlAndTempTable(filter, tableName);
		}

		/// <summary>
		/// 小数精度控制字段列表
		/// </summary>
		/// <returns>小数精度控制字段列表</returns>
		protected List<DecimalControlField> SetDecimalControl()
		{
			//小数精度控制
			List<DecimalControlField> list = new List<DecimalControlField>();
			//金额
			DecimalControlField field = new DecimalControlField();
			//精度引用字段
			field = new DecimalControlField();
			//按金额精度处理的字段名
			field.ByDecimalControlFieldName = "FBeginBalanceAmt";
			//精度字段名
			field.DecimalControlFieldName = "FAmountDecimal";
			//放入集合中
			list.Add(field);
			// Count columns take their precision from FQtyDecimal, and amount columns from
			// FAmountDecimal. Every column named here must also be selected in QryString.
			list.Add(new DecimalControlField { ByDecimalControlFieldName = "FAOnAccountCnt", DecimalControlFieldName = "FQtyDecimal" });
			list.Add(new DecimalControlField { ByDecimalControlFieldName = "FAOnAccountAmt", DecimalControlFieldName = "FAmountDecimal" });
			list.Add(new DecimalControlField { ByDecimalControlFieldName = "FCReceivedCnt", DecimalControlFieldName = "FQtyDecimal" });
			list.Add(new DecimalControlField { ByDecimalControlFieldName = "FCReceivedAmt", DecimalControlFieldName = "FAmountDecimal" });
            list.Add(new DecimalControlField { ByDecimalControlFieldName = "FEndBalanceAmt", DecimalControlFieldName = "FAmountDecimal" });
			return list;
		}

		protected override List<DecimalControlField> DecimalControlList
		{
			get
			{
				// A new list is built on each read, so callers don't share one instance with
				// ReportProperty.DecimalControlFieldList.
				return SetDecimalControl();
			}
		}

		#endregion override
	}
}
