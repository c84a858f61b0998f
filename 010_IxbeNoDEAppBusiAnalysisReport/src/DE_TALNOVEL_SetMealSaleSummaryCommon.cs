/*
 * Serves as the shared base for a set-meal sales summary report service. Its fields hold state
 * that subclasses fill in, such as temporary table names, filter fragments, organization dates,
 * the "hide when empty" switches and a pager. Its methods set decimal precision for the report's
 * quantity, price and amount columns, build the report title lines from the custom filter, and
 * give small helpers for joining SQL conditions and writing timestamps. SetFilter is an empty hook
 * for subclasses to override, and DropTmpTbl releases the temporary report table name when the
 * work is done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.SCM;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.ServiceHelper;
using IxbeNo.SCM.App;
using IxbeNo.SCM.Common;
using IxbeNo.SCM.Contracts;
using IxbeNo.SCM.ServiceHelper;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Metadata.FormElement;
using IxbeNo.FIN.Core;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core;
using IxbeNo.DE.App.BusiAnalysis;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    ///【套餐销售汇总表】
    /// </summary>
    public class DE_TALNOVEL_SetMealSaleSummaryCommon : SysReportBaseService
    {
        #region 声明
        protected System.Data.DataTable pageDt;
        // 临时表
        protected string tmpRptTbl = string.Empty,
            tmpListTbl = string.Empty,
            tmpQcpTbl = string.Empty,
            tmpFullTbl = string.Empty;
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;

        // 可查看金额
        protected bool canViewAmount = true;
        // 父组织过滤
        protected string parentFilter = string.Empty;

        // 辅助属性
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        // 保存所有库存组织当月开始日期
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        // 开始日期
        protected DateTime beginDate;

        // 不显示无发生
        protected bool isNoHappenNoShow = false,
            // 不显示无数量
            isNoQtyNoShow = false,
            // 不显示无余额
            isNoBalanceNoShow = false;

        protected DynamicObject StkOrgAcctPeriod;
        //分页处理类
        protected SendReceiveRptPager pagerParm;
        #endregion

        #region 设置小数点控制

        /// <summary>
        /// Links each value column to the column that gives its decimal places. The five quantity
        /// columns use FQtyDecimal, FAvgPrice uses FPriceDecimal, and the nine amount columns use
        /// FAmountDecimal.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> dcList = new List<DecimalControlField>
            {
                //FQty	FFreeQty	FNetSalesQty	FCancelQty	FSalesQty
                new DecimalControlField
                {
                    // ByDecimalControlFieldName is the column to be rounded, and
                    // DecimalControlFieldName is the column that supplies its precision.
                    ByDecimalControlFieldName ="FQty",
                    DecimalControlFieldName = "FQtyDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FCancelQty",
                    DecimalControlFieldName = "FQtyDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FSalesQty",
                    DecimalControlFieldName = "FQtyDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FFreeQty",
                    DecimalControlFieldName = "FQtyDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FNetSalesQty",
                    DecimalControlFieldName = "FQtyDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FAvgPrice",
                    DecimalControlFieldName = "FPriceDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FAmt",
                    DecimalControlFieldName = "FAmountDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FCancelAmt",
                    DecimalControlFieldName = "FAmountDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FSalesAmt",
                    DecimalControlFieldName = "FAmountDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FFreeAmt",
                    DecimalControlFieldName = "FAmountDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FSchemeDeductedAmt",
                    DecimalControlFieldName = "FAmountDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FNetSalesAmt",
                    DecimalControlFieldName = "FAmountDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FDiscAmt",
                    DecimalControlFieldName = "FAmountDecimal"
                },
                new DecimalControlField
                {
                    ByDecimalControlFieldName ="FAfterDiscAmt",
                    DecimalControlFieldName = "FAmountDecimal"
                },
            };
            // Assigning the list replaces whatever list ReportProperty held before, so a subclass
            // that needs more columns must add them before this point or assign its own list after
            // it.
            this.ReportProperty.DecimalControlFieldList = dcList;
        }

        #endregion

        #region BuildRptTitle

        /// <summary>
        /// Returns an empty ReportTitles when no organization is chosen in the custom filter.
        /// Otherwise it adds the two dates and seven range titles: period, floor, room, food
        /// department, food kind, food group and food.
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            //组织条件
            var customFilter = filter.FilterParameter.CustomFilter;
            var titles = new ReportTitles();
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // A blank date comes back as string.Empty, and Convert.ToDateTime cannot parse
                // that. So both FBeginDate and FEndDate must be set whenever FOrgId is set.
                titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());

                // Each begin/end pair is cast to DynamicObject. A null entry is allowed, because
                // GetDataByKey treats a null object as empty, but a value of another type would
                // throw on the cast.
                titles.AddTitle("FPeriodScope", GetTitleScrope((DynamicObject)customFilter["FBeginPeriodId"], (DynamicObject)customFilter["FEndPeriodId"]));
                titles.AddTitle("FFloorScope", GetTitleScrope((DynamicObject)customFilter["FBeginFloorId"], (DynamicObject)customFilter["FEndFloorId"]));
                titles.AddTitle("FRoomScope", GetTitleScrope((DynamicObject)customFilter["FBeginRoomId"], (DynamicObject)customFilter["FEndRoomId"]));
                titles.AddTitle("FFoodDeptScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodDeptId"], (DynamicObject)customFilter["FEndFoodDeptId"]));
                titles.AddTitle("FFoodKindScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodKindId"], (DynamicObject)customFilter["FEndFoodKindId"]));
                titles.AddTitle("FFoodGroupScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodGroupId"], (DynamicObject)customFilter["FEndFoodGroupId"]));
                titles.AddTitle("FFoodScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodId"], (DynamicObject)customFilter["FEndFoodId"]));
            }
            return titles;
        }

        /// <summary>
        /// Gives string.Empty when the object is null, the key's value is null, or its text is
        /// blank or whitespace only, so callers can test with Length &gt; 0. Text that is not blank
        /// is returned without trimming.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if(dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Formats a from/to range as "Number(Name)". With both ends it gives, for example,
        /// "01(Hall)--05(Room)". With only the start it gives "01(Hall)--", with only the end
        /// "--05(Room)", and with neither the localized word for "All". An end counts only by its
        /// Number, so a missing Name shows as "01()".
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string scope = string.Empty;
            if (GetDataByKey(from, "Number").Length>0 && GetDataByKey(to, "Number").Length>0)
            {
                scope = $"{GetDataByKey(from, "Number")}({GetDataByKey(from, "Name")})";
                scope += "--";
                scope += $"{GetDataByKey(to, "Number")}({GetDataByKey(to, "Name")})";
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scope = $"{GetDataByKey(from, "Number")}({GetDataByKey(from, "Name")})";
                scope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scope = "--";
                scope += $"{GetDataByKey(to, "Number")}({GetDataByKey(to, "Name")})";
            }
            else {
                // Loads the localized text for "全部" by resource ID, so the title follows the
                // user's language.
                scope = ResManager.LoadKDString("全部", "016053000000042", (SubSystemType)13);
            }
            return scope;
        }

        #endregion

        #region JoinFilterString

        /// <summary>
        /// Returns the other filter when one is empty, so two empty inputs give the empty second
        /// one. For "A" and "B" it gives "A \n AND (B)". Only the second filter is wrapped in
        /// parentheses, so a first filter that contains OR must already be in parentheses when
        /// passed in.
        /// </summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
            if (StringUtils.IsEmpty(filter1)) return filter2;
            if (StringUtils.IsEmpty(filter2)) return filter1;
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// 把日期转为时间戳
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Writes the value as a {ts 'yyyy-MM-dd HH:mm:ss'} timestamp literal for use inside
            // SQL text. Fractional seconds are dropped, so an end-of-day bound set to 23:59:59.999
            // becomes 23:59:59.
            return "{ts \'" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "\'}";
        }

        #endregion

        /// <summary>
        /// Does nothing here. Subclasses override it to read the report parameters into the
        /// protected fields before building data.
        /// </summary>
        protected virtual void SetFilter(IRptParams filter)
        {
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Passes only the name held in tmpRptTbl to IDBService for deletion. tmpListTbl,
            // tmpQcpTbl and tmpFullTbl are not released by this method.
            var db = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            db.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
        }
    }
}
