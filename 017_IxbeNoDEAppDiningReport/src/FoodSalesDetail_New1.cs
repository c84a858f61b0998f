/*
 * Builds the food sales detail report as a subclass of SalesRpt_New1, supplying the caption, row
 * key, selected column list, decimal-precision links, report titles, sum columns and the filter
 * text the base class uses. GetFilterString does most of the work: when the report is opened by
 * drilling down from a parent report, it reads the parent's filter and clicked row and picks one
 * of four ways to build the condition, based on the parent form ID and whether the row has an
 * FMoreCont key. Otherwise it maps the report's own filter panel to columns through three parallel
 * lists. Parent filter text is rewritten by ordinal, case-sensitive string replacement, from the
 * parent's column aliases to this report's column names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.Dining.Report
{
	/// <summary>
	/// 食品销售明细报表
	/// </summary>
	[Description("食品销售明细报表—服务端插件（新）")]
	public class FoodSalesDetail_New1 : SalesRpt_New1
	{

		/// <summary>
		/// 表头标题
		/// </summary>
		protected override string Caption
		{
			get
			{
				return ResManager.LoadKDString("食品销售明细报表", "016032000000697", SubSystemType.TALNOVEL);
			}
		}

		/// <summary>
		/// 数据行ID字段
		/// </summary>
		protected override string BillKeyFieldName
		{
			get
			{
				// FBillID is also selected in QryString, so each result row carries its own key
				// value.
				return "FBillID";
			}
		}

		protected override List<DecimalControlField> DecimalControlList
		{
			get
			{
				// The base list is extended, so precision links defined by SalesRpt_New1 are kept
				// alongside the ones added here.
				List<DecimalControlField> result = base.DecimalControlList;

				DecimalControlField fd = null;
				List<string> decimalControlFieldNameList = new List<string>
                {
                    "FPrice",
                    "FQty",
                    "FTotalAmt",
                    "FCancelQty",
                    "FCancelAmt",
                    "FSaleQty",
                    "FSaleAmt",
                    "FFreeQty",
                    "FFreeAmt",
                    "FAbsQty",
                    "FAbsAmt",
                    "FSchemeDeductedAmt",
                    "FDiscedAmt",
                    "FDiscAmt"
                };
				// Each of the fourteen quantity and amount columns takes its decimal places from
				// the same row's FDecimal column, so FDecimal must stay in QryString.
				foreach (var byDecimalControlFieldName in decimalControlFieldNameList)
				{
					fd = new DecimalControlField()
					{
						ByDecimalControlFieldName = byDecimalControlFieldName,
						DecimalControlFieldName = "FDecimal",
					};
					result.Add(fd);
				}
				return result;
			}
		}

		protected override string QryString
		{
			get
			{
				StringBuilder selectSql = new StringBuilder();

				// Each later column is appended with a leading comma after the base FGOrder text,
				// giving a comma-separated list with no trailing comma, for example
				// "<FGOrder>,FOrgID,FOrgName,...".
				selectSql.Append(this.FGOrder);
				selectSql.Append(",FOrgID");
				selectSql.Append(",FOrgName");
				selectSql.Append(",Fmainorderid");
				selectSql.Append(",FoodID");
				selectSql.Append(",FoodNO");
				selectSql.Append(",FoodName");
				selectSql.Append(",FUnit");
				selectSql.Append(",FKindDeptName");
				selectSql.Append(",FFoodKindName");
				selectSql.Append(",FFoodSubKindName");
				selectSql.Append(",FFoodType");
				selectSql.Append(",FShopDay");
				selectSql.Append(",FBillID");
				selectSql.Append(",FBillNO");
				selectSql.Append(",FTimePeriodName");
				selectSql.Append(",FFloorNo");
				selectSql.Append(",FFloorName");
				selectSql.Append(",FRoomNo");
				selectSql.Append(",FRoomName");
				selectSql.Append(",FUserID");
				selectSql.Append(",FUserNo");
				selectSql.Append(",FUserName");
				selectSql.Append(",FSendToKitTime,FSendToKitHour");
				selectSql.Append(",FPrice");
				selectSql.Append(",FQty");
				selectSql.Append(",FTotalAmt");
				selectSql.Append(",FCancelQty");
				selectSql.Append(",FCancelAmt");
				selectSql.Append(",FSaleQty");
				selectSql.Append(",FSaleAmt");
				selectSql.Append(",FFreeQty");
				selectSql.Append(",FFreeAmt");
				selectSql.Append(",FSchemeEntryName");
				selectSql.Append(",FSchemeDeductedAmt");
				selectSql.Append(",FAbsQty");
				selectSql.Append(",FAbsAmt");
				selectSql.Append(",FDiscedAmt");
				selectSql.Append(",FDiscAmt");
				// Referenced by every entry added in DecimalControlList.
				selectSql.Append(",FDecimal");
				selectSql.Append(",FCancelName");
				selectSql.Append(",FFreeName");
			
				return selectSql.ToString();
			}
		}

        /// <summary>
        /// 获取过滤条件字符串
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string GetFilterString(IRptParams filter)
        {
            IsPostBack = true;
            bool isModify = false;//是否已修改
            // A parent report filter means this report was opened by drilling down from another
            // report's row; the branches below return before the filter-panel path is reached.
            if (filter.GetParentReportFilter() != null
                && isModify == false)
            {
                FilterParameter parentFilterParm = filter.GetParentReportFilter();

                string formId = parentFilterParm.SchemeEntity.FormID;

                Dictionary<string, object> currParentRow = filter.GetParentReportCurrentRow();

                // Each branch fills filterString, and every path in this block returns it.
                string filterString = "";

                // 清空过滤条件中的分组条件
                filter.FilterParameter.GroupbyString = "";

                // 点击组合分析行，获取组合加菜对应销售菜品的信息
                if (formId == "DE_TALNOVEL_SetMealSaleDetail")
                {
                    (filter.CustomParams as Dictionary<string, object>).Clear();
                    // The set-meal branch returns at once and does not fall through to the shared
                    // return below.
                    filterString = GetSetMealFilterString(parentFilterParm, currParentRow);
                    return filterString;
                }
                // 点击食品销售汇总表行，获取对应菜品的销售明细
                else if (formId == "BHR_DE_TALNOVEL_FoodSalesSummary")
                {
                    DynamicObject parentCustomFilter = parentFilterParm.CustomFilter;
                    // Org IDs are joined unquoted with commas. For example, org entries 100001 and
                    // 100002 give "FOrgID IN(100001,100002)".
                    DynamicObjectCollection org = parentCustomFilter["FOrgId"] as DynamicObjectCollection;
                    // The dates go inside single-quoted literals, so EscapeSqlText doubles any
                    // quote in them. The food condition comes from GetSingleByKey using the parent
                    // row's FFoodNumber.
                    filterString = string.Format(
                        "1 = 1 AND FOrgID IN({0}) And FSHOPDAY >= '{1}' and FSHOPDAY <= '{2}' AND {3}",
                         string.Join(",", org.Select(p => p["FOrgId_Id"])),
                         EscapeSqlText(parentCustomFilter["FBeginDate"]),
                         EscapeSqlText(parentCustomFilter["FEndDate"]),
                         this.GetSingleByKey(currParentRow, "FFoodNumber")
                        );
                    // Renames the parent's food-number column in the condition built by
                    // GetSingleByKey to this report's FoodNo column.
                    filterString = filterString.Replace("FFoodNumber", "FoodNo");
                }
                // 点击X查看更多条件时过滤条件拼接方式
                else if (!currParentRow.ContainsKey("FMoreCont"))
                {
                    // Starts from the parent's quick filter text and adds org and food conditions
                    // taken from the clicked row.
                    filterString = string.Format("1 = 1 And {0} And {1} and {2}",
                        parentFilterParm.QuickFilterString,
                        this.GetSingleByKey(currParentRow, "FOrgID"),
                        this.GetSingleByKey(currParentRow, "FFoodNumber"));
                    (filter.CustomParams as Dictionary<string, object>).Clear();
                    // Qualified aliases are replaced before the bare names below. If "FShopID"
                    // were replaced first, "b.FShopID" would become "b.FOrgID" and would no longer
                    // be mapped to plain FOrgID.
                    filterString = filterString.Replace("b.FShopID", "FOrgID");
                    filterString = filterString.Replace("b.SHOPDAY", "FSHOPDAY");
                    filterString = filterString.Replace("T.FNUMBER", "FTimePeriodNO");
                    filterString = filterString.Replace("b.FFloorNUMBER", "FFloorNO");
                    filterString = filterString.Replace("b.RoomNo", "FRoomNO");
                    filterString = filterString.Replace("bf.FFoodDeptNumber", "FKindDeptNO");
                    filterString = filterString.Replace("bf.KINDNO", "FFoodKindNO");
                    filterString = filterString.Replace("bf.FFoodGroupNumber", "FGrpNO");
                    filterString = filterString.Replace("bf.FOODNO", "FoodNo");

                    // Replace matches substrings, so any longer identifier that contains one of
                    // these names is rewritten as well. Differently cased text, such as FSHOPID,
                    // is left unchanged.
                    filterString = filterString.Replace("FFoodNumber", "FoodNo");
                    filterString = filterString.Replace("FShopID", "FOrgID");
                    filterString = filterString.Replace("FFoodDeptNo", "FKindDeptNO");
                    filterString = filterString.Replace("FFoodNo", "FoodNo");
                    filterString = filterString.Replace("FOrgNo", "FOrgNumber");
                    filterString = filterString.Replace("FFoodDeptName", "FKindDeptName");
                    filterString = filterString.Replace("FFoodName", "FoodName");

                    isModify = true;
                }
                // 点击查看更多追溯后台的单据
                else
                {
                    // Copies the clicked row's org, business date and bill number into this
                    // report's own custom filter. The date is used as both the begin and end date,
                    // which limits the range to a single day.
                    filter.FilterParameter.CustomFilter["FOrgID"] = currParentRow["FOrgID"];
                    filter.FilterParameter.CustomFilter["FBeginDate"] = currParentRow["FBusinessDate"];
                    filter.FilterParameter.CustomFilter["FEndDate"] = currParentRow["FBusinessDate"];
                    filter.FilterParameter.CustomFilter["FBeginBillNumber"] = currParentRow["FBillNumber"];
                    StringBuilder sb = new StringBuilder();
                    sb.Append("1 = 1 ");
                    // Convert.ToInt64 throws if the row's org value is not numeric.
                    sb.AppendFormat(" and FOrgID={0} ", Convert.ToInt64(currParentRow["FOrgID"]));
                    sb.AppendFormat(" and  FShopDay >= '{0}' ", EscapeSqlText(currParentRow["FBusinessDate"]));
                    sb.AppendFormat(" and  FShopDay <= '{0}' ", EscapeSqlText(currParentRow["FBusinessDate"]));
                    // Using the same bill number as both the lower and upper bound selects one
                    // bill. For example, bill A'1 becomes FBillNO >= 'A''1' and FBillNO <= 'A''1'.
                    sb.AppendFormat(" and  FBillNO >= '{0}' ", EscapeSqlText(currParentRow["FBillNumber"]));
                    sb.AppendFormat(" and  FBillNO <= '{0}' ", EscapeSqlText(currParentRow["FBillNumber"]));

                    filterString = sb.ToString();
                }
                return filterString;
            }

            // 过滤字符串初始化为" "，避免判空出错
            string filter_string = " ";
            // Filter-panel path: entry i of key_list, field_list and type_list together describe
            // one condition. All three lists must keep the same length (ten) and the same order.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            List<string> key_list = new List<string>()
			{
				"FOrgId"
				,"FBeginDate"
				,"FEndDate"
				,"FBeginPeriodId,Number"
                ,"FBeginFoodDeptId,Number" // 菜品部门
                ,"FBeginFoodKindId,Number" // 菜品大类
                ,"FBeginFoodGroupId,Number" // 菜品小类
                , "FBeginFoodId,Number"
				,"FBeginBillId"
				,"FBeginUserId,FNumber"

			};

            // FBeginDate and FEndDate both map to FShopDay and differ only in their FieldType,
            // which is DateTime for the start and EndDate for the end.
            List<string> field_list = new List<string>()
			{
				"FOrgId"
				,"FShopDay"
				,"FShopDay"
				,"FTimePeriodNO"
				,"FKindDeptNO"
				,"FFoodKindNO"
				,"FFoodSubKindNo"
				,"FOODNO"
				,"FBillNO"
				,"FUSERNO"

			};

            var type_list = new List<FieldType>()
			{
                FieldType.Normalized,
				FieldType.DateTime,
                FieldType.EndDate,
				FieldType.Normalized,
                FieldType.Normalized,
                FieldType.Normalized,
				FieldType.Normalized,
                FieldType.Normalized,
				FieldType.Denormalized,
                FieldType.Normalized
			};
            // Hands the three parallel lists to the base-class overload, which builds the final
            // condition text.
            filter_string = this.GetFilterString(filter, key_list, field_list, type_list, true);

            return filter_string;
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject parentCustomFilter = filter.FilterParameter.CustomFilter;
            // With no organisation chosen, the base titles are used unchanged.
            if (parentCustomFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(parentCustomFilter["FOrgId"].ToString()))
                return base.GetReportTitles(filter);
            ReportTitles result = new ReportTitles();
            if (this.GetDataByKey(parentCustomFilter, "FOrgId").Length > 0)
            {
                // The begin and end dates are shown only when present. ToShortDateString formats
                // them in the current culture.
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(parentCustomFilter, "FBeginDate")))
                    result.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(parentCustomFilter, "FBeginDate")).ToShortDateString());
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(parentCustomFilter, "FEndDate")))
                    result.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(parentCustomFilter, "FEndDate")).ToShortDateString());

                // Range titles come from GetMulFilterString, except the bill range, which uses
                // GetEnmString.
                result.AddTitle("FFoodDeptRange", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                result.AddTitle("FFoodKindRange", this.GetMulFilterString(filter, "FBeginFoodKindId"));
                result.AddTitle("FFoodGrpRange", this.GetMulFilterString(filter, "FBeginFoodGroupId"));
                result.AddTitle("FFoodRange", this.GetMulFilterString(filter, "FBeginFoodId"));
                result.AddTitle("FBillRange", this.GetEnmString(filter, "FBeginBillId"));
                result.AddTitle("FUserRange", this.GetMulFilterString(filter, "FBeginUserId"));

                result.AddTitle("FPeriodRange", this.GetMulFilterString(filter, "FBeginPeriodId"));
            }

            return result;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Keeps the base sum columns and adds SUM totals for the two discount amounts.
            List<SummaryField> result = base.GetSummaryColumnInfo(filter);
            SummaryField sf = null;
             

			//折让金额
			string[] fields = new string[] { "FDiscedAmt" ,"FDiscAmt"};
			foreach (var item in fields)
			{
				sf = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
				result.Add(sf);
			}

			return result;
		}

        /// <summary>
        /// 组合加菜产生的销售数据
        /// </summary>
        /// <param name="parentFilterParm"></param>
        /// <param name="currParentRow"></param>
        /// <returns></returns>
        private string GetSetMealFilterString(FilterParameter parentFilterParm, Dictionary<string, object> currParentRow)
        {
            string filterStr = "";
            #region 报表数据
            // 主单菜品ID
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.Append(@"/*dialect*/
                            SELECT  FOGNO AS FFoodId                                   
                            FROM    POS_FOODCOMBINE          
                            WHERE   FOODID IN ( @FoodId )
                            ");

            // The food ID is passed as a bound string parameter rather than pasted into the SQL
            // text.
            DynamicObjectCollection numRet = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, sbSQL.ToString(), null, null, CommandType.Text,
                new SqlParam[] { new SqlParam("@FoodId", KDDbType.String, Convert.ToString(currParentRow["FoodId"])) });

            string strId = "";
            // Joins each FFoodId value with a comma and then drops the final comma. For example,
            // rows 12 and 15 give "12,15".
            foreach (var data in numRet)
            {
                strId += data["FFoodId"] + ",";
            }
            // With no matching rows the list becomes NULL, and FoodID IN ( NULL ) matches no
            // detail rows.
            strId = strId.Length > 0 ? strId.Substring(0, strId.Length - 1) : "NULL";


            // Combines the parent quick filter with conditions on org, bill and main order from
            // the clicked row, plus the food IDs found above, inserted unquoted.
            filterStr = string.Format("1 = 1 {0} And {1} and FoodID IN ( {2} ) and {3} and {4}",
                        parentFilterParm.QuickFilterString,
                        this.GetSingleByKey(currParentRow, "FOrgID"),
                       strId,
                        this.GetSingleByKey(currParentRow, "FBillID"),
                         this.GetSingleByKey(currParentRow, "Fmainorderid"));
            // Same alias mapping as the drill-down branch, with qualified names replaced before
            // FFoodNumber.
            filterStr = filterStr.Replace("b.FShopID", "FOrgID");
            filterStr = filterStr.Replace("b.SHOPDAY", "FSHOPDAY");
            filterStr = filterStr.Replace("T.FNUMBER", "FTimePeriodNO");
            filterStr = filterStr.Replace("b.FFloorNUMBER", "FFloorNO");
            filterStr = filterStr.Replace("b.RoomNo", "FRoomNO");
            filterStr = filterStr.Replace("bf.FFoodDeptNumber", "FKindDeptNO");
            filterStr = filterStr.Replace("bf.KINDNO", "FFoodKindNO");
            filterStr = filterStr.Replace("bf.FFoodGroupNumber", "FGrpNO");
            filterStr = filterStr.Replace("bf.FOODNO", "FoodNo");

            filterStr = filterStr.Replace("FFoodNumber", "FoodNo");
            return filterStr;
            #endregion
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(object value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, for
            // example O'Brien becomes O''Brien. A null value throws NullReferenceException at
            // ToString.
            return value.ToString().Replace("'", "''");
        }
    }
}
