/*
 * Builds a report that lists takeout food entries with their executing organization, food, kind,
 * department, sale channel, takeout name and price, and execution date. The report framework calls
 * GetReportTitles for the title band, GetReportHeaders for the column layout, and
 * BuilderReportSqlAndTempTable to fill the result table. GetWhere turns the custom filter form
 * into a chain of AND clauses, and GetRptDataSql appends them to fixed joins in a SELECT ... INTO
 * statement that SetRptData runs once. GetDataByKey and GetTitleScrope read filter values and
 * format range text. A drill-through path builds conditions from a parent set-meal report row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 外卖上下架食品一览表
    /// </summary>
    [Description("外卖上下架食品一览表服务插件")]
    public class TakeoutFoodSaleStatusRpt : SysReportBaseService
    {
        

        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        /// <summary>
        /// 获取报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {

            // The custom filter holds the filter form's fields by key; GetDataByKey returns an
            // empty string for missing or blank values, so titles are added only when an
            // organization has been chosen and the title set is otherwise returned empty.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles title= new ReportTitles();
            //核算组织
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // Dates are printed with ToShortDateString, so their format follows the current
                // thread culture.
                title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());

                // Each range title comes from GetTitleScrope, e.g. begin D01 (Kitchen) and end D05
                // (Bar) gives "D01(Kitchen)--D05(Bar)".
                title.AddTitle("FFoodDeptScope",
                 GetTitleScrope(customFilter["FBeginFoodDeptId"] as DynamicObject
                , customFilter["FEndFoodDeptId"] as DynamicObject));

                title.AddTitle("FFoodKindScope",
                 GetTitleScrope(customFilter["FBeginFoodKindId"] as DynamicObject
                , customFilter["FEndFoodKindId"] as DynamicObject));

                title.AddTitle("FFoodScope",
                 GetTitleScrope(customFilter["FBeginFoodId"] as DynamicObject
                , customFilter["FEndFoodId"] as DynamicObject));
            }
            return title;
        }

        /// <summary>
        /// 获取报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The column layout is kept in BuildRptHeader so its keys can be matched against the
            // columns produced by GetRptDataSql.
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The same condition text is stored on the filter parameter here and then built again
            // by GetRptDataSql when the data SQL is assembled.
            filter.FilterParameter.QuickFilterString = GetWhere(filter);
            SetRptData(tableName, filter);

        }

        #region 02 辅助方法
        /// <summary>
        /// 按条件获取数据库查到结果/
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // Runs the statement as a one-item batch with no parameters; because it is a SELECT
            // ... INTO, SQL Server creates tableName itself, so that table must not exist
            // beforehand.
            List<SqlObject> rptSqlText = new List<SqlObject>();
            StringBuilder rptsql = new StringBuilder();
            rptsql.AppendLine(GetRptDataSql(tableName, filter));
            rptSqlText.Add(new SqlObject(rptsql.ToString(), new List<Kingdee.BOS.SqlParam> { }));
            DBUtils.ExecuteBatch(this.Context, rptSqlText);
        }

        /// <summary>
        /// 获取数据查询SQL
        /// 统计条件+动态排序
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            StringBuilder rptsql = new StringBuilder();
            // The dialect marker makes the platform send the statement as native SQL Server text,
            // which the CONVERT style and ROW_NUMBER below rely on.
            rptsql.AppendLine("/*dialect*/");
            rptsql.AppendLine(" SELECT  ORGL.FNAME FORGNAME ,");
            rptsql.AppendLine("         F.FNUMBER FFOODNUMBER ,");
            rptsql.AppendLine("         FL.FNAME FFOODNAME ,");
            rptsql.AppendLine("         ASL.FDATAVALUE FChannelName,");
            rptsql.AppendLine("         F.FPRICE ,");
            rptsql.AppendLine("         C.FTAKEOUTFOODNAME,");
            rptsql.AppendLine("         C.FTAKEOUTFOODPRICE,");
            // Style 23 renders the date as yyyy-mm-dd text, so FEXECUTEDATE lands in the table as
            // a string, matching its SqlVarchar header column.
            rptsql.AppendLine("         CONVERT(VARCHAR(50), A.FEXECUTEDATE, 23) FEXECUTEDATE,");
            rptsql.AppendLine("         FKL.FNAME FFoodKindName,");
            // The trailing comma is completed by the ROW_NUMBER column that follows, which closes
            // the select list.
            rptsql.AppendLine("         DL.FNAME FFoodKindDeptName,");


            // sumOrderby must be set before it is formatted into ROW_NUMBER; rows are numbered by
            // organization id, and order among rows of the same organization is left to the
            // database.
            sumOrderby = "ORGL.FORGID";

            // FIDENTITYID gives each result row a sequence number, starting at 1, in the report
            // table.
            rptsql.AppendLine(string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby));

            // The INTO clause is placed after the select list and before FROM, as SELECT ... INTO
            // requires.
            rptsql.AppendLine(string.Format("         INTO {0}", tableName));
            // Header a joins its organization entries b and their food entries c, so each result
            // row is one food entry under one executing organization.
            rptsql.AppendLine(" FROM    T_DE_TakeoutFoodSaleStatus a");
            rptsql.AppendLine("         INNER JOIN T_DE_TakeoutFoodSale_Orgs b ON a.fid = b.FID");
            rptsql.AppendLine("         INNER JOIN T_DE_TakeoutFoodSale_Food c ON b.FEntryID = c.FEntryID");
            rptsql.AppendLine("         INNER JOIN dbo.T_ORG_ORGANIZATIONS_L ORGL ON B.FEXECUTEORGID = ORGL.FORGID");
            // Filtering every name table by the user's LCID keeps one name row per record, so the
            // joins do not multiply rows across languages.
            rptsql.AppendLine(string.Format("                                                      AND ORGL.FLOCALEID = {0}", this.Context.UserLocale.LCID));
            rptsql.AppendLine("         INNER JOIN POS_FOODDEF F ON C.FFOODID = F.FOODID");
            rptsql.AppendLine("         INNER JOIN POS_FOODDEF_L FL ON F.FOODID = FL.FOODID");
            rptsql.AppendLine(string.Format("                                        AND FL.FLOCALEID = {0}", this.Context.UserLocale.LCID));
            // Inner joins with status C and forbid status A drop any food whose kind or kind
            // department is not in that state, even if the takeout entry itself matches.
            rptsql.AppendLine("         INNER JOIN POS_FOODKIND FK ON F.KINDNO = FK.FID AND FK.FDOCUMENTSTATUS = 'C' AND FK.FFORBIDSTATUS = 'A'");
            rptsql.AppendLine(" INNER JOIN POS_FOODKIND_L FKL ON FK.FID = FKL.FID AND FKL.FLOCALEID = " + Context.UserLocale.LCID);
            //食品部门
            rptsql.AppendLine("         INNER JOIN T_BD_DEPARTMENT D ON FK.DEPTID = D.FDEPTID AND D.FDOCUMENTSTATUS = 'C' AND D.FFORBIDSTATUS = 'A'");
            rptsql.AppendLine(" INNER JOIN T_BD_DEPARTMENT_L DL ON D.FDEPTID = DL.FDEPTID AND DL.FLOCALEID = " + Context.UserLocale.LCID);

            //外卖渠道
            rptsql.AppendLine("         INNER JOIN T_BAS_ASSISTANTDATAENTRY_L ASL ON A.FCHANNELID = ASL.FENTRYID");



            // Only headers with document status C and cancel status A are listed.
            rptsql.AppendLine(" WHERE   a.FDOCUMENTSTATUS = 'C'");
            rptsql.AppendLine("         AND a.FCANCELSTATUS = 'A'");

            // Every clause from GetWhere starts with AND, so they chain directly after the fixed
            // WHERE conditions; when opened from a parent report it adds nothing.
            rptsql.AppendLine(this.GetWhere(filter));


            

            return rptsql.ToString();
        }

        #endregion


        #region 拼接报表表头
        /// <summary>
        /// 拼接报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Header keys name the temp table columns to display; FORGNAME is given the user's
            // LCID explicitly while the others use the default locale value.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", SubSystemType.POS), this.Context.UserLocale.LCID));
            header.AddChild("FFoodNumber", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000066", SubSystemType.POS)), SqlStorageType.SqlVarchar, true);
            header.AddChild("FFoodName", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", SubSystemType.POS)), SqlStorageType.SqlVarchar, true);
            header.AddChild("FPrice", new LocaleValue(ResManager.LoadKDString("食品单价", "016003000000309", SubSystemType.POS)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFoodKindName", new LocaleValue(ResManager.LoadKDString("食品类别", "016003000000067", SubSystemType.POS)), SqlStorageType.SqlVarchar, true);
            header.AddChild("FFoodKindDeptName", new LocaleValue(ResManager.LoadKDString("食品部门", "016003000000067", SubSystemType.POS)), SqlStorageType.SqlVarchar, true);
            header.AddChild("FEXECUTEDATE", new LocaleValue(ResManager.LoadKDString("执行日期", "016003000000309", SubSystemType.POS)), SqlStorageType.SqlVarchar, true);

            header.AddChild("FTakeoutFoodName", new LocaleValue(ResManager.LoadKDString("外卖食品名称", "016003000000067", SubSystemType.POS)), SqlStorageType.SqlVarchar, true);
            header.AddChild("FTakeoutFoodPrice", new LocaleValue(ResManager.LoadKDString("外卖食品单价", "016003000000309", SubSystemType.POS)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FChannelName", new LocaleValue(ResManager.LoadKDString("上架渠道", "016003000000309", SubSystemType.POS)), SqlStorageType.SqlVarchar, true);
            return header;
        }

        #endregion
        /// <summary>
        /// 获取where条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // When the report is opened from a parent report, no custom conditions are produced
            // and only the fixed status filters apply.
            FilterParameter parentFilterParm = filter.GetParentReportFilter();
            if (parentFilterParm != null)
            {
                return "";
            }
            StringBuilder whereStr = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            //核算组织
            string orgIds = GetIdList(GetDataByKey(customFilter, "FOrgId"));
            if (orgIds.Length > 0)
            {
                whereStr.Append(string.Format(" AND B.FEXECUTEORGID IN ({0})", orgIds));
            }
            else
            {
                // With no organization chosen, the always-false condition makes the query return
                // no rows instead of all organizations.
                whereStr.Append("  AND 1<>1");
            }
            //时间段
            if (customFilter["FBeginDate"] != null && customFilter["FBeginDate"].ToString() != "0")
            {
                // Both date bounds are inclusive; a value whose text is "0" is treated as unset,
                // and the date is written as a quoted literal using DateTime's default string
                // form.
                whereStr.Append(string.Format(" AND A.FEXECUTEDATE >= '{0}'", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate"))));
            }
            if (customFilter["FEndDate"] != null && customFilter["FEndDate"].ToString() != "0")
            {
                whereStr.Append(string.Format(" AND A.FEXECUTEDATE <= '{0}'", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate"))));
            }


            //食品部门
            if (GetDataByKey(customFilter, "FBeginFoodDeptId").Length > 0)
            {
                // Ranges compare code numbers as text, so "D10" sorts before "D9"; single quotes
                // are doubled so a number containing one stays inside the literal.
                whereStr.Append(string.Format(" AND d.FNumber >= '{0}'", (customFilter["FBeginFoodDeptId"] as DynamicObject)["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customFilter, "FEndFoodDeptId").Length > 0)
            {
                whereStr.Append(string.Format(" AND d.FNumber <= '{0}'", (customFilter["FEndFoodDeptId"] as DynamicObject)["Number"].ToString().Replace("'", "''")));
            }

            //食品分类

            if (GetDataByKey(customFilter, "FBeginFoodKindId").Length > 0)
            {
                // Food kind bounds apply to FK, the kind joined to each food through KINDNO.
                whereStr.Append(string.Format(" AND FK.FNumber >= '{0}'", (customFilter["FBeginFoodKindId"] as DynamicObject)["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customFilter, "FEndFoodKindId").Length > 0)
            {
                whereStr.Append(string.Format(" AND FK.FNumber <= '{0}'", (customFilter["FEndFoodKindId"] as DynamicObject)["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customFilter, "FBeginFoodId").Length > 0)
            {
                // Food bounds compare F.FNUMBER, the food definition's own code, and like the
                // other ranges include both ends.
                whereStr.Append(string.Format(" AND F.FNUMBER >= '{0}'", (customFilter["FBeginFoodId"] as DynamicObject)["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customFilter, "FEndFoodId").Length > 0)
            {
                whereStr.Append(string.Format(" AND F.FNUMBER <= '{0}'", (customFilter["FEndFoodId"] as DynamicObject)["Number"].ToString().Replace("'", "''")));
            }
            return whereStr.ToString();
        }
        #region 拼接WHERE

        /// <summary>
        /// 高级过滤或套哪个报表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {

            // For a parent set-meal summary report this returns the drill-through condition;
            // otherwise it maps filter field keys in the advanced filter string to table aliases.
            FilterParameter parentFilterParm = filter.GetParentReportFilter();
            Dictionary<string, object> currParentRow = filter.GetParentReportCurrentRow();
            string parentFormID;
            if (parentFilterParm != null)
            {
                parentFormID = parentFilterParm.SchemeEntity.FormID;
                //如果上级报表是套餐销售统计表
                if (parentFormID.ToUpper() == "DE_TALNOVEL_SETMEALSALESUMMARY") //套餐销售统计表
                {
                    // Custom params are cleared before the drill-through condition is returned.
                    filter.CustomParams.Clear();
                    return GetSetMealFilterString(parentFilterParm, currParentRow);
                }
            }
            string filterStr = "";
            ///高级过滤条件
            filterStr = filter.FilterParameter.FilterString.Trim();
            filterStr = filterStr.Replace("FOrgNumber", "org.FNUMBER");
            filterStr = filterStr.Replace("FOrgName", "orgl.FNAME");
            filterStr = filterStr.Replace("FFloorNumber", "b.FFloorNUMBER");
            filterStr = filterStr.Replace("FFloorName", "fl.FNAME");
            filterStr = filterStr.Replace("FRoomNumber", "b.RoomNO");
            filterStr = filterStr.Replace("FRoomName", "rml.FNAME");

            // Key replacements run in this order on plain text, so a longer key such as
            // FFoodKindName is handled separately from FFoodName and neither is a substring of the
            // other.
            filterStr = filterStr.Replace("FFoodDeptNumber", "bf.FFoodDeptNumber");
            filterStr = filterStr.Replace("FFoodDeptName", "dl.FNAME");
            filterStr = filterStr.Replace("FFoodKindNumber", "bf.KINDNO");
            filterStr = filterStr.Replace("FFoodKindName", "fkl.FNAME");
            filterStr = filterStr.Replace("FFoodNumber", "bf.foodno");
            filterStr = filterStr.Replace("FFoodName", "bf.foodname");
            if (filterStr != "")
            {
                // The AND prefix lets the result be appended after an existing WHERE, like the
                // clauses from GetWhere.
                filterStr = " AND " + filterStr;
            }
            return filterStr;
        }
        /// <summary>
        /// 套餐销售报表加入进来
        /// </summary>
        /// <param name="parentFilterParm"></param>
        /// <param name="currParentRow"></param>
        /// <returns></returns>
        private string GetSetMealFilterString(FilterParameter parentFilterParm, Dictionary<string, object> currParentRow)
        {
            string strFilter = "";
            #region 获取对应绑定的套餐对应的组合食品，套餐在账单表是没有直接保存的，所以一定要再转换一下
            StringBuilder setMealComb = new StringBuilder();
            // The parent row's FFoodId is placed as-is in the IN list; this lookup finds the
            // component foods (FOGNO) of that set meal.
            setMealComb.Append(string.Format(@"/*dialect*/
                            SELECT  FOGNO AS FFoodId                                   
                            FROM    POS_FOODCOMBINE          
                            WHERE   FOODID IN ( {0} )
                            ", currParentRow["FFoodId"]
                ));
            DynamicObjectCollection setMealCombCollection = DBUtils.ExecuteDynamicObject(this.Context, setMealComb.ToString(), null, null, CommandType.Text);
            string strSetMealComb = "";
            foreach (DynamicObject o in setMealCombCollection)
            {
                strSetMealComb = strSetMealComb + o["FFoodId"] + ",";
            }
            // Drops the trailing comma from the joined list, e.g. "11,12," becomes "11,12".
            strSetMealComb = strSetMealComb.Substring(0, strSetMealComb.Length - 1);
            #endregion
            #region 根据对应的套餐食品查询账单，因为性能问题，只能再查一下账单，再获取账单对应账单食品
            //因为套餐在账单表是没有直接保存的

            setMealComb.Clear();
            // The builder is reused for a second lookup that finds the bills (MAINORDERID)
            // containing the set meal food.
            setMealComb.Append(string.Format(@"/*dialect*/
                            SELECT  MAINORDERID
                            FROM    POS_BILLFOOD
                            WHERE   FOODID IN ( {0} )
                            ", currParentRow["FFoodId"]
                ));
            DynamicObjectCollection billCollection = DBUtils.ExecuteDynamicObject(this.Context, setMealComb.ToString(), null, null, CommandType.Text);
            string billFoodComb = "";
            foreach (DynamicObject o in billCollection)
            {
                billFoodComb = billFoodComb + o["MAINORDERID"] + ",";
            }
            billFoodComb = billFoodComb.Substring(0, billFoodComb.Length - 1);
            // Combines the parent report's quick filter with the component food list and the bill
            // list into one condition.
            strFilter = string.Format(" {0} and bf.FoodID IN ( {1} ) and MAINORDERID IN ( {2} ) ", parentFilterParm.QuickFilterString, strSetMealComb, billFoodComb);
            #endregion
            return strFilter;
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// summary order by 
        /// </summary>
        private string sumOrderby = string.Empty;
        /// <summary>
        /// 根据Key取值,如果没有返回空
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string GetIdList(string value)
        {
            // Splits on commas, skips empty pieces and keeps only parts that parse as long, e.g.
            // "100001, abc,100002" gives "100001,100002" and input with no numbers gives an empty
            // string.
            List<string> ids = new List<string>();
            foreach (string part in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return string.Join(",", ids);
        }

        private static string GetSingleByKey(Dictionary<string, object> dict, string key)
        {
            // Produces key='value' when the key holds non-blank text, e.g. FOrgId='1', and key IS
            // NULL when it is missing, null or whitespace.
            if (dict.ContainsKey(key) &&
                dict[key] != null &&
                !string.IsNullOrWhiteSpace(dict[key].ToString()))
            {
                return string.Format("{0}='{1}'", key, dict[key]);
            }
            return string.Format("{0} IS NULL", key);
        }
        #endregion

        /// <summary>
        /// 列表过滤条件
        /// </summary>
        List<string> lstFilter = new List<string>();
        /// <summary>
        /// 根据动态对象取值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetDataByKey(DynamicObject dy, string key)
        {
            // Null object, null value and whitespace text all give an empty string, so callers
            // test Length > 0 to mean a value was set.
            if (dy != null && dy[key] != null &&
                !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 所有过滤条件的字符串形式
        /// </summary>
        Dictionary<string, string> dctFilter = new Dictionary<string, string>();

        /// <summary>
        /// Formats a from/to pair as "from--to", "from--", "--to" or a localized "all" text when
        /// neither end has a number.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string scrope = string.Empty;
            // Only Number decides which case applies; Name is read for display and may be empty,
            // giving e.g. "F01()".
            if (GetDataByKey(from, "Number").Length > 0 &&
                 GetDataByKey(to, "Number").Length > 0)
            {
                scrope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scrope += "--";
                scrope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scrope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scrope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scrope = "--";
                scrope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // The "all" text is loaded as a localized resource, so it follows the user's
                // language.
                scrope = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.POS);
            }
            return scrope;
        }

        /// <summary>
        /// Adds no cleanup of its own beyond the base implementation.
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }
    }

    /// <summary>
    /// Values are distinct powers of two so they can be combined, e.g. InStock | POOrder equals 3.
    /// </summary>
    [Flags]

    public enum SrcType
    {
        /// <summary>
        /// 入库单
        /// </summary>
        [Description("入库单")] InStock = 1,
        /// <summary>
        /// 采购订单
        /// </summary>
        [Description("采购订单")] POOrder = 2
    }
}
