/*
 * Base class for the pick-list report. It holds the state that the data build fills and that
 * titles, header and cleanup read later: the temp table name, picking organization, store list,
 * store-to-route map, sort string and date range. Its helpers read filter values as text, register
 * the decimal-precision columns, build the report titles and drop the temp table.
 */
using IxbeNo.DE.Common;
using IxbeNo.FIN.App.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using System.Transactions;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 配送拣货查询报表通用类
    /// </summary>
    public class PickListQueryRptCommon : Kingdee.BOS.Contracts.Report.SysReportBaseService
    {
        #region 全局变量
        /// <summary>
        /// Set by CreateShowTable and read by DropTmpTbl.
        /// </summary>
        protected string tmpShowTbl = string.Empty;//展示表


        protected string moreFilter = string.Empty;
        protected string PickOrgId = string.Empty;  //拣货组织
        /// <summary>
        /// 列配置，门店组织名称
        /// </summary>
        protected List<string> listOrgName = new List<string>();
        /// <summary>
        /// 配置对应的门店配送线路
        /// </summary>
        protected Dictionary<string, string> dicOrgName_Line = new Dictionary<string, string>();
        protected string sortString = string.Empty; //排序字段字符串
        /// <summary>
        /// Shown as the date-type title.
        /// </summary>
        protected string DateTypeName = "业务日期";

        /// <summary>
        /// The date fields are assigned only when the filter has a date. The title builder reads
        /// them under the same condition.
        /// </summary>
        protected DateTime dtBeginDate;
        protected DateTime dtEndDate;

        #endregion



        #region 公用方法区

        /// <summary>
        /// Returns an empty string for a null object, a null value or whitespace-only text.
        /// Otherwise it returns the value's text.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            return (null != dy && null != dy[key] && !string.IsNullOrWhiteSpace(dy[key].ToString())) ? dy[key].ToString() : string.Empty;
        }


        /// <summary>
        /// Both FInStockQty and FSumQty take their decimal places from the per-row FQtyDecimal
        /// value.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> list = new List<DecimalControlField>();

            DecimalControlField field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FInStockQty";
            list.Add(field);

            DecimalControlField field3 = new DecimalControlField();
            field3.DecimalControlFieldName = "FQtyDecimal";
            field3.ByDecimalControlFieldName = "FSumQty";
            list.Add(field3);

            this.ReportProperty.DecimalControlFieldList = list;
        }



        /// <summary>
        /// 报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            string dateSroce = string.Empty; ;
            DynamicObject objCustomFilter = filter.FilterParameter.CustomFilter;

            ReportTitles titles = new ReportTitles();

            string titleOrgName = string.Empty;
            // Titles are added only when the data build found at least one store. Otherwise the
            // collection is returned empty.
            if (listOrgName.Count > 0)
            {
                titleOrgName = $"{string.Join(";", listOrgName)}";
                titles.AddTitle("FOrgScope", titleOrgName);

                if (GetDataByKey(objCustomFilter, "BeginDate").Trim() != string.Empty)
                {
                    // The date scope is "begin~end", "~end" when only an end date is set, or just
                    // "begin".
                    dateSroce = dtBeginDate.ToString();
                }
                if (GetDataByKey(objCustomFilter, "EndDate").Trim() != string.Empty)
                {
                    dateSroce = $"{dateSroce}~{dtEndDate.ToString()}";
                }

                // Looks up the picking organization's name in the user's locale. The default is an
                // empty string when no row is found.
                string tsql = $"select top 1 FNAME from T_ORG_Organizations_L WHERE FORGID = {PickOrgId} and FLOCALEID = {base.Context.UserLocale.LCID.ToString()}";
                string pick = DBUtils.ExecuteScalar<string>(base.Context, tsql, "");

                titles.AddTitle("FPicKOrgName", pick);
                titles.AddTitle("FDateType", this.DateTypeName);
                titles.AddTitle("FDateScope", dateSroce);
                // The material and group scopes are written as text ranges by GetTitleScrope.
                titles.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)objCustomFilter["BeginMaterialId"], (DynamicObject)objCustomFilter["EndMaterialId"]));
                titles.AddTitle("FCategoryScope", GetTitleScrope((DynamicObject)objCustomFilter["MaterialGroup"], (DynamicObject)objCustomFilter["EndGroup"]));
            }

            return titles;
        }

        /// <summary>
        /// With both bounds the result is "Number(Name)--Number(Name)". With one bound it is
        /// "Number(Name)--" or "--Number(Name)". With neither it is the localized text for all. A
        /// bound counts as present only when its Number is not blank.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string scope = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)// 范围
            {
                scope = $"{GetDataByKey(from, "Number")}({GetDataByKey(from, "Name")})";
                scope += $"--";
                scope += $"{GetDataByKey(to, "Number")}({GetDataByKey(to, "Name")})";
            }
            else if (GetDataByKey(from, "Number").Length > 0)// 范围
            {
                scope = $"{GetDataByKey(from, "Number")}({GetDataByKey(from, "Name")})";
                scope += $"--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scope = $"--";
                scope += $"{GetDataByKey(to, "Number")}({GetDataByKey(to, "Name")})";
            }
            else
                scope = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM);
            return scope;
        }


        /// <summary>
        /// 关闭窗口时，删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Removes the show table named by tmpShowTbl.
            IDBService service = ServiceHelper.GetService<IDBService>();

            service.DeleteTemporaryTableName(base.Context, new string[] { this.tmpShowTbl });

        }



        #endregion 公用方法区

    }
}
