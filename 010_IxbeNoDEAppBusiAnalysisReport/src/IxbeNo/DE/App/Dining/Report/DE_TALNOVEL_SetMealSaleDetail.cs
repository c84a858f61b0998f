/*
 * Configures a set-meal sale detail report on top of the shared base class. It supplies the
 * caption, the bill key column, per-row decimal-precision bindings, the selected column list, the
 * filter condition, the title lines, the column headers and the summary columns. GetFilterString
 * works in one of two ways. When the report is opened from a parent report, it builds the
 * condition from the parent's quick filter and the clicked row. Otherwise it hands three parallel
 * lists to the base overload, which maps filter-form fields to report columns; FRadioGroup chooses
 * business-date mode ("0") or order-time mode ("1"). GetReportTitles reads the same custom filter
 * to show the chosen ranges above the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 套餐销售明细报表
    /// </summary>
    [Description("套餐销售明细报表—服务端插件")]
    public class DE_TALNOVEL_SetMealSaleDetail : DE_TALNOVEL_SetMealSaleDetailCommon
    {
        /// <summary>
        /// The caption is a localized resource looked up by key; the Chinese text is only the
        /// fallback when no translation exists for the user's language.
        /// </summary>
        protected override string Caption
        {
            get
            {
                return ResManager.LoadKDString("套餐销售明细报表", "016032000000697", SubSystemType.TALNOVEL);
            }
        }

        /// <summary>
        /// FBillID is one of the columns selected in QryString, so this bill key column is present
        /// in the rows returned.
        /// </summary>
        protected override string BillKeyFieldName
        {
            get { return "FBillID"; }
        }

        /// <summary>
        /// Takes the list returned by the base property and appends one binding per amount or
        /// quantity column. Each binding points at FDecimal, so that column's per-row value sets
        /// the digits shown. For example, FPrice gets an entry with ByDecimalControlFieldName
        /// "FPrice" and DecimalControlFieldName "FDecimal".
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                var decimalControlList = base.DecimalControlList;

                DecimalControlField decimalControlField = null;
                // All 14 names here also appear in QryString, and FDecimal is selected too. A new
                // numeric column added to the query needs an entry here to get row-based
                // precision.
                List<string> DecimalFields = new List<string>() {"FPrice","FQty","FTotalAmt","FCancelQty","FCancelAmt","FSaleQty","FSaleAmt","FFreeQty","FFreeAmt",
                    "FAbsQty","FAbsAmt","FSchemeDeductedAmt","FDiscedAmt","FDiscAmt"};
                foreach (var DecimalField in DecimalFields)
                {
                    // A fresh DecimalControlField is created on each pass; reusing one instance
                    // would put the same object into the list repeatedly, and each pass would
                    // overwrite the previous field name.
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = DecimalField;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    decimalControlList.Add(decimalControlField);
                }

                return decimalControlList;
            }
        }

        /// <summary>
        /// Builds the comma-separated column list for the query. It starts with the inherited
        /// FGOrder value, and each later Append carries its own leading comma, so new columns must
        /// follow that pattern.
        /// </summary>
        protected override string QryString
        {
            get
            {
                StringBuilder sbQry = new StringBuilder();

                sbQry.Append(FGOrder);
                sbQry.Append(",FOrgID");
                sbQry.Append(",FOrgName");
                sbQry.Append(",FMainOrderId");
                sbQry.Append(",FoodID");
                sbQry.Append(",FoodNO");
                sbQry.Append(",FoodName");
                sbQry.Append(",FKindDeptName");
                sbQry.Append(",FFoodKindName");
                sbQry.Append(",FGrpName");
                sbQry.Append(",FShopDay");
                sbQry.Append(",FBillID");
                sbQry.Append(",FBillNO");
                sbQry.Append(",FTimePeriodName");
                sbQry.Append(",FFloorNo");
                sbQry.Append(",FFloorName");
                sbQry.Append(",FRoomNo");
                sbQry.Append(",FRoomName");
                sbQry.Append(",FUserID");
                sbQry.Append(",FUserNo");
                sbQry.Append(",FUserName");
                // Two columns go in one call here: the order time and its hour, which
                // GetReportHeaders types as datetime and int.
                sbQry.Append(",FSendToKitTime,FSendToKitHour");
                sbQry.Append(",FPrice");
                sbQry.Append(",FQty");
                sbQry.Append(",FTotalAmt");
                sbQry.Append(",FCancelQty");
                sbQry.Append(",FCancelAmt");
                sbQry.Append(",FSaleQty");
                sbQry.Append(",FSaleAmt");
                sbQry.Append(",FFreeQty");
                sbQry.Append(",FFreeAmt");
                sbQry.Append(",FSchemeEntryName");
                sbQry.Append(",FSchemeDeductedAmt");
                sbQry.Append(",FAbsQty");
                sbQry.Append(",FAbsAmt");
                sbQry.Append(",FDiscedAmt");
                sbQry.Append(",FDiscAmt");
                // FDecimal has no header in GetReportHeaders; it is selected only so the precision
                // bindings in DecimalControlList can read it per row.
                sbQry.Append(",FDecimal");
                sbQry.Append(",FCancelName");
                sbQry.Append(",FFreeName");

                return sbQry.ToString();
            }
        }

        /// <summary>
        /// Returns the SQL-style condition for the report's rows. The drill-through path returns
        /// early, so the default field mapping below runs only when there is no parent report
        /// filter.
        /// </summary>
        protected override string GetFilterString(IRptParams filter)
        {
            // Set before either path runs, so a drill-through call sets it as well.
            IsPostBack = true;

            #region 自查看来源代码，进行钻取
            //是否查看来源报表，如果是
            bool IsDo = false;

            // A non-null parent filter means this report was opened from another report's row;
            // that row's values become the condition.
            FilterParameter reportFilter = filter.GetParentReportFilter();
            if (reportFilter != null && !IsDo)
            {
                // The parent row's keys decide which parent layout it came from: a row without
                // FMoreCont takes the first branch, and a row with it takes the second.
                Dictionary<string, object> currentRow = filter.GetParentReportCurrentRow();
                String filterString = "";
                if (!currentRow.ContainsKey("FMoreCont"))
                {
                    //运营日报表
                    filterString = string.Format("1 = 1 {0} And {1} and {2}", reportFilter.QuickFilterString,
                    this.GetSingleByKey(currentRow, "FOrgID"),
                    this.GetSingleByKey(currentRow, "FFoodNumber"));

                    // Parent custom parameters are cleared so they do not carry over into this
                    // report's query.
                    filter.CustomParams.Clear();
                    //替换过滤值
                    filterString = filterString.Replace("b.FShopID", "FOrgID");
                    filterString = filterString.Replace("b.SHOPDAY", "FSHOPDAY");	//营业日
                    filterString = filterString.Replace("T.FNUMBER", "FTimePeriodNO");	//时段
                    filterString = filterString.Replace("b.FFloorNUMBER", "FFloorNO");	//楼层
                    filterString = filterString.Replace("b.RoomNo", "FRoomNO");	//房台
                    filterString = filterString.Replace("bf.FFoodDeptNumber", "FKindDeptNO");	//食品部门
                    filterString = filterString.Replace("bf.KINDNO", "FFoodKindNO");	//食品类别
                    filterString = filterString.Replace("bf.FFoodGroupNumber", "FGrpNO");	//食品组别
                    // Both the parent's "bf.FOODNO" and the FFoodNumber key used in the
                    // GetSingleByKey condition end up as FoodNo. Because Replace matches
                    // substrings, any other text containing these names is rewritten too.
                    filterString = filterString.Replace("bf.FOODNO", "FoodNo");	//食品编码
                    filterString = filterString.Replace("FFoodNumber", "FoodNo");	//食品编码

                    IsDo = true;
                }
                else
                {
                    //套餐销售明细报表
                    filter.FilterParameter.CustomFilter["FOrgID"] = currentRow["FOrgID"];
                    filter.FilterParameter.CustomFilter["FBeginDate"] = currentRow["FBusinessDate"];
                    filter.FilterParameter.CustomFilter["FEndDate"] = currentRow["FBusinessDate"];
                    filter.FilterParameter.CustomFilter["FBeginBillNumber"] = currentRow["FBillNumber"];
                    filter.FilterParameter.CustomFilter["FEndBillNumber"] = currentRow["FBillNumber"];
                    StringBuilder sb = new StringBuilder();
                    // Begin and end take the same value, so the condition narrows to one business
                    // day and one bill. For example, bill "A'1" yields "FBillNO >= 'A''1' and
                    // FBillNO <= 'A''1'", with the single quote doubled inside the SQL literal.
                    sb.Append("1 = 1 ");
                    // The org value is inserted without quotes, as bare numeric text.
                    sb.AppendFormat(" and FOrgID={0} ", currentRow["FOrgID"].ToString());
                    sb.AppendFormat(" and  FShopDay >= '{0}' ", currentRow["FBusinessDate"].ToString().Replace("'", "''"));
                    sb.AppendFormat(" and  FShopDay <= '{0}' ", currentRow["FBusinessDate"].ToString().Replace("'", "''"));
                    sb.AppendFormat(" and  FBillNO >= '{0}' ", currentRow["FBillNumber"].ToString().Replace("'", "''"));
                    sb.AppendFormat(" and  FBillNO <= '{0}' ", currentRow["FBillNumber"].ToString().Replace("'", "''"));

                    filterString = sb.ToString();
                }
                return filterString;
            }
            #endregion

            // Stays a single space when FRadioGroup is neither "0" nor "1", so no extra condition
            // is added.
            string returnResult = " ";

            #region 查询默认过滤值
            // Mode "0" filters by business date; mode "1" further down filters by order time.
            if (filter.FilterParameter.CustomFilter["FRadioGroup"].ToString() == "0")
            {
                //根据营业日期
                var fieldList = new List<String> {
                                "FOrgId",
                                "FBeginDate",
                                "FEndDate",
                                "FActionTimeTimeFrom",
                                "FActionTimeTimeTo",
                                "FBeginPeriodId,Number",//开始时段
                                "FEndPeriodId,Number",//结束时段
                                "FBeginFloorId,Number",//开始楼层
                                "FEndFloorId,Number",//结束楼层
                                "FBeginRoomId,Number",//开始房台
                                "FEndRoomId,Number",//结束房台
                                "FBeginFoodDeptId,Number",//开始食品部门
                                "FEndFoodDeptId,Number",//结束食品部门
                                "FBeginFoodKindId,Number",//开始食品类别
                                "FEndFoodKindId,Number",//结束食品类别
                                "FBeginFoodGroupId,Number",//开始食品组别
                                "FEndFoodGroupId,Number",//结束食品组别
                                "FBeginFoodId,Number",//开始食品编码
                                "FEndFoodId,Number",//结束食品编码
                                "FBeginBillId",//开始账单编码
                                "FEndBillId",//结束账单编码
                                "FBeginUserId,FNumber",//开始餐厅员工
                                "FEndUserId,FNumber"//结束餐厅员工
                            };

                // A column appears twice when it holds both bounds. Index 1 (FBeginDate,
                // BeginDate) and index 2 (FEndDate, EndDate) both map to FShopDay, giving a lower
                // and an upper bound on the same column.
                var mappingFieldList = new List<String> {
                                "FOrgId",
                                "FShopDay",
                                "FShopDay",
                                "FActionTimeTime",
                                "FActionTimeTime",
                                "FTimePeriodNO",//开始时段
                                "FTimePeriodNO",//结束时段
                                "FFloorNO",//开始楼层
                                "FFloorNO",//结束楼层
                                "FRoomNO",//开始房台
                                "FRoomNO",//结束房台
                                "FKindDeptNO",//开始食品部门
                                "FKindDeptNO",//结束食品部门
                                "FFoodKindNO",//开始食品类别
                                "FFoodKindNO",//结束食品类别
                                "FGrpNO",//开始食品组别
                                "FGrpNO",//结束食品组别
                                "FOODNO",//开始食品编码
                                "FOODNO",//结束食品编码
                                "FBillNO",//开始账单编码
                                "FBillNO",//结束账单编码
                                "FUSERNO",//开始餐厅员工
                                "FUSERNO"//结束餐厅员工

                            };
                // The Begin and End roles tell the base overload which side of the range each
                // value sets. Inserting or removing an entry in only one of the three lists shifts
                // every later pairing.
                var fieldTypeList = new List<FieldType> {
                                FieldType.Org,
                                FieldType.BeginDate,
                                FieldType.EndDate,
                                FieldType.BeginTime,
                                FieldType.EndTime,
                                FieldType.BeginBasedata,//开始时段
                                FieldType.EndBasedata,//结束时段
                                FieldType.BeginBasedata,//开始楼层
                                FieldType.EndBasedata,//结束楼层
                                FieldType.BeginBasedata,//开始房台
                                FieldType.EndBasedata,//结束房台
                                FieldType.BeginBasedata,//开始食品部门
                                FieldType.EndBasedata,//结束食品部门
                                FieldType.BeginBasedata,//开始食品类别
                                FieldType.EndBasedata,//结束食品类别
                                FieldType.BeginBasedata,//开始食品组别
                                FieldType.EndBasedata,//结束食品组别
                                FieldType.BeginBasedata,//开始食品编码
                                FieldType.EndBasedata,//结束食品编码
                                FieldType.BeginBasedata,//开始账单编码
                                FieldType.EndBasedata,//结束账单编码
                                FieldType.BeginBasedata,//开始餐厅员工
                                FieldType.EndBasedata //结束餐厅员工
                            };

                // The base overload turns the three aligned lists into the returned condition
                // string.
                returnResult = this.GetFilterString(filter, fieldList, mappingFieldList, fieldTypeList, true);
            }
            else if (filter.FilterParameter.CustomFilter["FRadioGroup"].ToString() == "1")
            {
                //根据下单时间
                var fieldList = new List<String> {
                                "FOrgId", //组织
                                "FActionStartDatetime",  //开始日期
                                "FActionEndDatetime",  //结束日期
                                "FActionTimeTimeFrom",  //开始时间
                                "FActionTimeTimeTo",  //结束时间
                                "FBeginPeriodId,Number",//开始时段
                                "FEndPeriodId,Number",//结束时段
                                "FBeginFloorId,Number",//开始楼层
                                "FEndFloorId,Number",//结束楼层
                                "FBeginRoomId,Number",//开始房台
                                "FEndRoomId,Number",//结束房台
                                "FBeginFoodDeptId,Number",//开始食品部门
                                "FEndFoodDeptId,Number",//结束食品部门
                                "FBeginFoodKindId,Number",//开始食品类别
                                "FEndFoodKindId,Number",//结束食品类别
                                "FBeginFoodGroupId,Number",//开始食品组别
                                "FEndFoodGroupId,Number",//结束食品组别
                                "FBeginFoodId,Number",//开始食品编码
                                "FEndFoodId,Number",//结束食品编码
                                "FBeginBillId",//开始账单编码
                                "FEndBillId",//结束账单编码
                                "FBeginUserId,FNumber",//开始餐厅员工
                                "FEndUserId,FNumber"//结束餐厅员工
                            };

                // Only indexes 1 and 2 differ from the mode "0" mapping; the remaining 21 columns
                // are the same.
                var mappingFieldList = new List<String> {
                                "FOrgId",
                                "FSendToKitTime",
                                "FSendToKitTime",
                                "FActionTimeTime",
                                "FActionTimeTime",
                                "FTimePeriodNO",//开始时段
                                "FTimePeriodNO",//结束时段
                                "FFloorNO",//开始楼层
                                "FFloorNO",//结束楼层
                                "FRoomNO",//开始房台
                                "FRoomNO",//结束房台
                                "FKindDeptNO",//开始食品部门
                                "FKindDeptNO",//结束食品部门
                                "FFoodKindNO",//开始食品类别
                                "FFoodKindNO",//结束食品类别
                                "FGrpNO",//开始食品组别
                                "FGrpNO",//结束食品组别
                                "FOODNO",//开始食品编码
                                "FOODNO",//结束食品编码
                                "FBillNO",//开始账单编码
                                "FBillNO",//结束账单编码
                                "FUSERNO",//开始餐厅员工
                                "FUSERNO"//结束餐厅员工

                            };
                // The roles are the same 23 entries as in mode "0", so the date pair still acts as
                // begin and end bounds, now on the order time column.
                var fieldTypeList = new List<FieldType> {
                                FieldType.Org, //组织
                                FieldType.BeginDate,  //开始日期
                                FieldType.EndDate,  //结束日期
                                FieldType.BeginTime,  //开始时间
                                FieldType.EndTime,  //结束时间
                                FieldType.BeginBasedata,//开始时段
                                FieldType.EndBasedata,//结束时段
                                FieldType.BeginBasedata,//开始楼层
                                FieldType.EndBasedata,//结束楼层
                                FieldType.BeginBasedata,//开始房台
                                FieldType.EndBasedata,//结束房台
                                FieldType.BeginBasedata,//开始食品部门
                                FieldType.EndBasedata,//结束食品部门
                                FieldType.BeginBasedata,//开始食品类别
                                FieldType.EndBasedata,//结束食品类别
                                FieldType.BeginBasedata,//开始食品组别
                                FieldType.EndBasedata,//结束食品组别
                                FieldType.BeginBasedata,//开始食品编码
                                FieldType.EndBasedata,//结束食品编码
                                FieldType.BeginBasedata,//开始账单编码
                                FieldType.EndBasedata,//结束账单编码
                                FieldType.BeginBasedata,//开始餐厅员工
                                FieldType.EndBasedata //结束餐厅员工
                            };

                returnResult = this.GetFilterString(filter, fieldList, mappingFieldList, fieldTypeList, true);
            }
            #endregion

            // Either the mapped condition or the single-space default.
            return returnResult;
        }

        /// <summary>
        /// Builds the title lines above the grid from the custom filter. When no org is chosen it
        /// returns the base titles unchanged, so none of the range titles below are added.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterCondtion = filter.FilterParameter.CustomFilter;
            if (filterCondtion["FOrgId"] == null || string.IsNullOrWhiteSpace(filterCondtion["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles rep = new ReportTitles();

            //过滤值统一设置
            string FOrgId = this.GetDataByKey(filterCondtion, "FOrgId");
            if (FOrgId.Length > 0)
            {
                // Not every filter type declares FRadioGroup; when it is missing, the else branch
                // shows business-date titles with no action time range.
                if (filterCondtion.DynamicObjectType.Properties.ContainsKey("FRadioGroup"))
                {
                    if (filterCondtion["FRadioGroup"].ToString() == "0")
                    {
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCondtion, "FBeginDate")))
                        {
                            // Business-date bounds are shown as short dates, while mode "1" below
                            // uses the full DateTime.ToString, which includes the time portion of
                            // the order time bounds.
                            rep.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterCondtion, "FBeginDate")).ToShortDateString());
                        }
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCondtion, "FEndDate")))
                        {
                            rep.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterCondtion, "FEndDate")).ToShortDateString());
                        }
                    }
                    else if (filterCondtion["FRadioGroup"].ToString() == "1")
                    {
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCondtion, "FActionStartDatetime")))
                        {
                            rep.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterCondtion, "FActionStartDatetime")).ToString());
                        }
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCondtion, "FActionEndDatetime")))
                        {
                            rep.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterCondtion, "FActionEndDatetime")).ToString());
                        }
                    }
                    // The action time range title is added only when the filter declares
                    // FRadioGroup, and it is added for either mode value.
                    rep.AddTitle("FActionTimeRange", this.GetTimeRange(filterCondtion, "FActionTimeTimeFrom", "FActionTimeTimeTo"));
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCondtion, "FBeginDate")))
                    {
                        rep.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterCondtion, "FBeginDate")).ToShortDateString());
                    }
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCondtion, "FEndDate")))
                    {
                        rep.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterCondtion, "FEndDate")).ToShortDateString());
                    }
                }
                // Each base-data range is shown through GetObjRange using the Number and Name
                // properties of its begin and end objects. The user range at the end uses FNumber
                // instead.
                rep.AddTitle("FFloorRange", this.GetObjRange(filterCondtion, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                rep.AddTitle("FRoomRange", this.GetObjRange(filterCondtion, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                rep.AddTitle("FFoodDeptRange", this.GetObjRange(filterCondtion, "FBeginFoodDeptId", "FEndFoodDeptId", "Number", "Name"));
                rep.AddTitle("FFoodKindRange", this.GetObjRange(filterCondtion, "FBeginFoodKindId", "FEndFoodKindId", "Number", "Name"));
                rep.AddTitle("FFoodGrpRange", this.GetObjRange(filterCondtion, "FBeginFoodGroupId", "FEndFoodGroupId", "Number", "Name"));
                rep.AddTitle("FFoodRange", this.GetObjRange(filterCondtion, "FBeginFoodId", "FEndFoodId", "Number", "Name"));
                // Bill numbers written by the drill-through path take priority when the filter
                // type declares both properties. For bill "A001" the title reads " A001--A001 ".
                // Otherwise the range comes from the bill ID fields through GetRange.
                if (filterCondtion.DynamicObjectType.Properties.ContainsKey("FBeginBillNumber") && filterCondtion.DynamicObjectType.Properties.ContainsKey("FEndBillNumber"))
                {
                    rep.AddTitle("FBillRange", string.Format(" {0}--{1} ", filterCondtion["FBeginBillNumber"].ToString(), filterCondtion["FEndBillNumber"].ToString()));
                }
                else
                {
                    rep.AddTitle("FBillRange", this.GetRange(filterCondtion, "FBeginBillId", "FEndBillId"));
                }
                rep.AddTitle("FUserRange", this.GetObjRange(filterCondtion, "FBeginUserId", "FEndUserId", "FNumber", "Name"));
                rep.AddTitle("FPeriodRange", this.GetObjRange(filterCondtion, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
            }
            return rep;
        }

        /// <summary>
        /// Header keys match columns selected in QryString. Selected columns without a header here,
        /// such as FBillID, FOrgID and FDecimal, are read but get no column from this method. The
        /// list read from ColumnInfo is not used further in this method.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            var list = filter.FilterParameter.ColumnInfo;

            // Each label is a localized resource combined with the user's locale LCID, so the
            // column titles follow the user's language.
            header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FMainOrderId", new LocaleValue(ResManager.LoadKDString("主订单编码", "016032000000627", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FOODNO", new LocaleValue(ResManager.LoadKDString("食品编码", "016032000000679", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FoodName", new LocaleValue(ResManager.LoadKDString("食品名称", "016032000000680", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FKindDeptName", new LocaleValue(ResManager.LoadKDString("食品部门", "016032000000681", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FFoodKindName", new LocaleValue(ResManager.LoadKDString("食品类别", "016032000000682", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FGrpName", new LocaleValue(ResManager.LoadKDString("食品组别", "016032000000683", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            // FShopDay is typed as smalldatetime, while the order time at FSendToKitTime is a full
            // datetime and FSendToKitHour is an int.
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime);
            header.AddChild("FTimePeriodName", new LocaleValue(ResManager.LoadKDString("时段", "016032000000626", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FBillNO", new LocaleValue(ResManager.LoadKDString("账单编号", "016032000000627", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FFloorNo", new LocaleValue(ResManager.LoadKDString("楼层编码", "016032000000628", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, false);
            header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层名称", "016032000000629", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FRoomNo", new LocaleValue(ResManager.LoadKDString("房台编码", "016032000000630", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称", "016032000000631", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, false);
            header.AddChild("FUSERNO", new LocaleValue(ResManager.LoadKDString("下单员工编码", "016032000000698", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FUserName", new LocaleValue(ResManager.LoadKDString("下单员工名称", "016032000000699", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FSendToKitTime", new LocaleValue(ResManager.LoadKDString("操作时间", "016032000000667", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime);
            header.AddChild("FSendToKitHour", new LocaleValue(ResManager.LoadKDString("操作钟点", "016032000001068", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlInt);
            // The amount and quantity columns from here to the end are typed SqlDecimal; they are
            // the same 14 columns bound to FDecimal in DecimalControlList.
            header.AddChild("FPrice", new LocaleValue(ResManager.LoadKDString("平均单价", "016032000000684", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FQty", new LocaleValue(ResManager.LoadKDString("下单数量", "016032000000685", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FTotalAmt", new LocaleValue(ResManager.LoadKDString("下单金额", "016032000000686", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FCancelQty", new LocaleValue(ResManager.LoadKDString("取消数量", "016032000000687", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FCancelAmt", new LocaleValue(ResManager.LoadKDString("取消金额", "016032000000688", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FCancelName", new LocaleValue(ResManager.LoadKDString("取消理由", "016032000000700", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FSaleQty", new LocaleValue(ResManager.LoadKDString("销售数量", "016032000000689", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FSaleAmt", new LocaleValue(ResManager.LoadKDString("销售金额", "016032000000690", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FFreeQty", new LocaleValue(ResManager.LoadKDString("招待数量", "016032000000691", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FFreeAmt", new LocaleValue(ResManager.LoadKDString("招待金额", "016032000000692", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FFreeName", new LocaleValue(ResManager.LoadKDString("招待理由", "016032000000701", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            // The discount scheme name sits beside its deducted amount, and the two discount
            // amounts after it are the columns added to the summary in GetSummaryColumnInfo.
            header.AddChild("FSchemeEntryName", new LocaleValue(ResManager.LoadKDString("优惠名称", "016032000001064", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID));
            header.AddChild("FSchemeDeductedAmt", new LocaleValue(ResManager.LoadKDString("优惠金额", "016032000001065", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FAbsQty", new LocaleValue(ResManager.LoadKDString("净售数量", "016032000000694", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FAbsAmt", new LocaleValue(ResManager.LoadKDString("净售金额", "016032000000695", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FDiscedAmt", new LocaleValue(ResManager.LoadKDString("折扣金额", "016032000001062", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FDiscAmt", new LocaleValue(ResManager.LoadKDString("折后金额", "016032000001063", SubSystemType.TALNOVEL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);

            return header;
        }

        /// <summary>
        /// 获取汇总配置信息
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // 先调用基类方法，拿到分组配置
            var list = base.GetSummaryColumnInfo(filter);

            // 设置汇总列
            string[] summaryRowFields = { "FDiscedAmt", "FDiscAmt" };
            // One SummaryField is created per name, each with SUM, and appended after the base
            // entries; any other summed columns come from the base list.
            SummaryField fieldInfo = null;
            foreach (var item in summaryRowFields)
            {
                fieldInfo = new SummaryField(item, BOSEnums.Enu_SummaryType.SUM);
                list.Add(fieldInfo);
            }

            // Returns the base list extended with the two SUM entries for FDiscedAmt and FDiscAmt.
            return list;
        }
    }
}
