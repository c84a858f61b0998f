/*
 * Adds two toolbar actions to the canteen meal-plan list, and both work on the rows the user has
 * selected. The first turns each audited, not yet processed bill into material estimate requests,
 * making one service call per meal time that has food rows, and collects a success or failure line
 * for each step into a single batch result dialog. The second reads the food rows of the selected
 * bills, builds one worksheet per organization name, writes them to an .xls file in the server
 * temp folder and opens the download form on it. Both read their data with direct SQL over the
 * five meal-time entry tables joined to the bill header.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.ServiceHelper.Excel;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.GM.Business.PlugIn
{
    /// <summary>
    /// 食堂网点报餐单列表插件
    /// </summary>
    [System.ComponentModel.Description("食堂网点报餐单列表插件")]
    public class CateringMealPlanList : AbstractListPlugIn
    {
        #region 按钮操作
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is upper-cased first, so the comparison ignores the case of the configured
            // item key; any other key does nothing beyond the base call.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBGENERATEESTIMATEGOODS":
                    GenerateEstimateGoods();
                    break;
                case "TBEXPORTEXCEL":
                    ExportDataToExcel();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 生成食堂网点物料预估要货单
        /// </summary>
        private void GenerateEstimateGoods()
        {
            if (this.ListView.SelectedRowsInfo.Count == 0)
            {
                this.View.ShowErrMessage("请选择报餐单！");
                return;
            }
            StringBuilder sbErrorInfo = new StringBuilder();
            //操作结果
            OperateResultCollection operateResults = new OperateResultCollection();
            // GetData returns the data rows behind the selected list rows. FIDs are de-duplicated
            // below, and only the first row carrying each FID is read for the header fields, so
            // each bill is handled once even if several selected rows carry its FID.
            var selectIds = base.ListModel.GetData(this.ListView.SelectedRowsInfo);

            var ids = selectIds.Select(p =>Convert.ToInt64(p["FID"])).Distinct().ToList();
            foreach (var id in ids)
            {
                var bill=selectIds.Where(p => Convert.ToInt64(p["FID"]) == id).FirstOrDefault();
                if (bill == null)
                {
                    continue;
                }
                // The checks run in order: status must be "C", then the generated flag must be
                // false, then the bill must have food rows. The first failing check adds one
                // failure line and skips the bill, so a bill gets at most one of these messages.
                if (bill["FDOCUMENTSTATUS"].ToString() != "C")
                {
                    OperateResult operateResult_error = new OperateResult();
                    operateResult_error.Message =string.Format("报餐单{0}未审核,不能生成物料预估要货单！",bill["FBillNo"].ToString());
                    operateResult_error.Name = "生成物料预估要货单";
                    operateResult_error.SuccessStatus = false;
                    operateResult_error.PKValue = "Exists";
                    operateResults.Add(operateResult_error);
                    continue;
                }
                if (Convert.ToBoolean(bill["FIsGenerateEstimateGoods"]))
                {
                    OperateResult operateResult_error = new OperateResult();
                    operateResult_error.Message = string.Format("报餐单{0}已生成物料预估要货单,不能生成物料预估要货单！", bill["FBillNo"].ToString());
                    operateResult_error.Name = "生成物料预估要货单";
                    operateResult_error.SuccessStatus = false;
                    operateResult_error.PKValue = "Exists";
                    operateResults.Add(operateResult_error);
                    continue;
                }

                
                // Reads the bill's food rows straight from the database, already summed per
                // organization, meal time, department and food.
                var foodInfos = GetFoodData(this.Context,Convert.ToInt64(bill["FID"]));

                if (foodInfos == null || foodInfos.Count == 0)
                {
                    OperateResult operateResult_error = new OperateResult();
                    operateResult_error.Message = string.Format("报餐单{0}没有食品数据,不能生成物料预估要货单！", bill["FBillNo"].ToString());
                    operateResult_error.Name = "生成物料预估要货单";
                    operateResult_error.SuccessStatus = false;
                    operateResult_error.PKValue = "Exists";
                    operateResults.Add(operateResult_error);
                    continue;
                }

                // These literals must match the meal-time values that GetFoodData's SQL assigns to
                // each entry table, because the filter below compares against them, ignoring case.
                // A meal time with no food rows is skipped and produces no result line.
                List<string> mealTimes = new List<string>() { "5dae59baa39292", "5dae5a0ea39294", "5dae5a2aa39296", "5dae5a6ba39298", "5dae5a84a3929a" };

                foreach (var mealTime in mealTimes)
                {
                    var searchFoods = foodInfos.Where(p=>p.FMealTimes.EqualsIgnoreCase(mealTime)).ToList();
                    if (searchFoods==null || searchFoods.Count==0)
                    {
                        continue;
                    }

                    // Each meal time gets its own call with a fresh GUID as the catering number,
                    // the bill's catering date as the demand date, and the distinct organizations
                    // of that meal's rows. A bill with only breakfast and lunch rows therefore
                    // makes two calls and adds two result lines.
                    List<long> foodsOrgids = searchFoods.Select(p=>p.FOrgID).Distinct().ToList();
                    string caterNo = Guid.NewGuid().ToString();
                    var demDate = Convert.ToDateTime(bill["FCateringDate"]);
                    bool isSuccess = UnitsApplyGoodsServiceHelper.GetMaterialGroupBy(this.View.Context, searchFoods, foodsOrgids, null, caterNo, demDate, Convert.ToDecimal(1));
                    // The meal-time name in the message is looked up separately through
                    // GetMealTimesName. A failure for one meal time does not stop the remaining
                    // meal times of the same bill.
                    if (isSuccess)
                    {
                        OperateResult operateResult = new OperateResult();
                        operateResult.Message = string.Format("报餐单{0}{1}生成物料预估要货单成功！", bill["FBillNo"].ToString(), GetMealTimesName(this.Context,mealTime));
                        operateResult.Name = "生成物料预估要货单";
                        operateResult.SuccessStatus = true;
                        operateResult.PKValue = "Exists";
                        operateResults.Add(operateResult);
                    }
                    else
                    {
                        OperateResult operateResult_error = new OperateResult();
                        operateResult_error.Message = string.Format("报餐单{0}{1}生成物料预估要货单失败，请检查报餐单该餐次数据是否正确！", bill["FBillNo"].ToString(), GetMealTimesName(this.Context, mealTime));
                        operateResult_error.Name = "生成物料预估要货单";
                        operateResult_error.SuccessStatus = false;
                        operateResult_error.PKValue = "Exists";
                        operateResults.Add(operateResult_error);
                        continue;
                    }
                }

            }

            // Lines from all bills are shown together in one batch dialog once every bill has been
            // processed.
            if (operateResults.Count > 0)
            {
                this.View.ShowOperateResult(operateResults, "BOS_BatchTips");
            }
        }

        /// <summary>
        /// 导出Excel
        /// </summary>
        private void ExportDataToExcel()
        {
            if (this.ListView.SelectedRowsInfo.Count == 0)
            {
                this.View.ShowErrMessage("请选择报餐单！");
                return;
            }

            var selectIds = base.ListModel.GetData(this.ListView.SelectedRowsInfo);

            var ids = selectIds.Select(p => Convert.ToInt64(p["FID"])).Distinct().ToList();
            // Bill IDs and organization IDs are collected separately from the selection; the
            // organization IDs only decide which sheets are built.
            var orgids = selectIds.Select(p => Convert.ToInt64(p["FOrgID"])).Distinct().ToList();
            Dictionary<string, List<ExportFoodData>> exportFoodData = GetExportFoodData(this.Context, orgids, ids);

            // An empty result means none of the selected bills has entry rows in the five
            // meal-time tables.
            if (exportFoodData.Count == 0)
            {
                this.View.ShowWarnningMessage("没有食品数据，不能导出！", "", MessageBoxOptions.OK, null, MessageBoxType.Advise);
                return;
            }

            DataSet ds = new DataSet();

            foreach (var dd in exportFoodData)
            {
                // Each dictionary entry becomes a table named after its organization. The columns
                // are created with field names, so the Chinese captions are added as an ordinary
                // first row of the table.
                DataTable dt = ds.Tables.Add(dd.Key);
                dt.Columns.Add("FDate");
                dt.Columns.Add("FMealTimes");
                dt.Columns.Add("FDeptName");
                dt.Columns.Add("FFoodKindName");
                dt.Columns.Add("FFoodNo");
                dt.Columns.Add("FFoodName");
                dt.Columns.Add("FPrice");
                dt.BeginInit();

                DataRow row = dt.NewRow();
                row["FDate"] = "日期";
                row["FMealTimes"] = "餐次";
                row["FDeptName"] = "档口部门";
                row["FFoodKindName"] = "食品分类";
                row["FFoodNo"] = "食品编码";
                row["FFoodName"] = "食品名称";
                row["FPrice"] = "食品价格";
                dt.Rows.Add(row);

                foreach (var item in dd.Value)
                {
                    DataRow foodRow = dt.NewRow();
                    // Only the date part is kept, formatted with the current culture's short date
                    // pattern.
                    foodRow["FDate"] = item.FDate.ToShortDateString();
                    foodRow["FMealTimes"] = item.FMealTimes;
                    foodRow["FDeptName"] = item.FDeptName;
                    foodRow["FFoodKindName"] = item.FFoodKindName;
                    foodRow["FFoodNo"] = item.FFoodNo;
                    foodRow["FFoodName"] = item.FFoodName;
                    foodRow["FPrice"] = item.FPrice;
                    dt.Rows.Add(foodRow);
                }
                dt.EndInit();
            }
            string paramFilePath = "{0}_{1}";
            string fileTitle = "食堂网点报餐单";
            // The name is the title plus a 16-digit timestamp down to hundredths of a second.
            // Slashes are then stripped and GetValidFileName cleans the rest before .xls is
            // appended.
            string fileName = string.Format(paramFilePath, fileTitle, DateTime.Now.ToString("yyyyMMddHHmmssff"));
            string[] invalidChars = new string[] { "/", "\\" };
            foreach (string invalidChar in invalidChars)
            {
                fileName = fileName.Replace(invalidChar, "");
            }
            fileName = PathUtils.GetValidFileName(fileName);
            // The workbook is written to the physical path on the server, while the download form
            // receives the matching virtual path as its url parameter.
            string physicsPath = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, fileName) + ".xls";
            string virtualPath = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, fileName) + ".xls";
            ExcelOperation excelOperation = new ExcelOperation(this.View);
            excelOperation.BeginExport();
            excelOperation.ExportToFile(ds, null);
            excelOperation.EndExport(physicsPath, SaveFileType.xls);
            DynamicFormShowParameter paramDownload = new DynamicFormShowParameter();
            paramDownload.FormId = "BOS_FileDownLoad";
            paramDownload.OpenStyle.ShowType = ShowType.Modal;
            paramDownload.CustomParams.Add("IsExportData", "true");
            paramDownload.CustomParams.Add("url", virtualPath);
            this.View.ShowForm(paramDownload);

        }
        #endregion

        /// <summary>
        /// 获取食品数据
        /// </summary>
        /// <param name="Context"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private List<FoodInfo> GetFoodData(Context Context, long id)
        {
            // Unions the five meal-time entry tables, tagging each with its meal-time value, then
            // sums FMEALNUMBER per bill, organization, meal time, department and food. For
            // example, two lunch rows with the same department and food and 3 and 4 meals become
            // one row with FQty 7.
            string strSql = string.Format(@"select a.FBillNo,a.FID,a.FORGID,b.FMealTimes,b.FDEPTID,b.FFOODID,SUM(b.FMEALNUMBER) FQty from T_GM_CateringMealPlan a inner join 
                (
                select FID,'5dae59baa39292' as FMealTimes,FDEPTID,FFOODID,FMEALNUMBER from T_GM_BreakFastMealEntry  
                union all 
                select FID,'5dae5a0ea39294' as FMealTimes,FDEPTID,FFOODID,FMEALNUMBER  from T_GM_LunchMealEntry 
                union all 
                select FID,'5dae5a2aa39296' as FMealTimes,FDEPTID,FFOODID,FMEALNUMBER  from T_GM_DinnerMealEntry 
                union all 
                select FID,'5dae5a6ba39298' as FMealTimes,FDEPTID,FFOODID,FMEALNUMBER  from T_GM_MidnightOneMealEntry 
                union all 
                select FID,'5dae5a84a3929a' as FMealTimes,FDEPTID,FFOODID,FMEALNUMBER  from T_GM_MidnightTwoMealEntry 
                ) b on a.FID=b.FID
                where a.FID = {0}
                group by a.FBillNo,a.FID,a.FORGID,b.FMealTimes,b.FDEPTID,b.FFOODID", id);

            DynamicObjectCollection results= DBServiceHelper.ExecuteDynamicObject(Context, strSql);
            // Each grouped row becomes one FoodInfo, and the bill ID is not carried over. An empty
            // result gives an empty list, which the caller reports as having no food data.
            var foodInfos = results.Select(p => new FoodInfo()
            {
                FOrgID = Convert.ToInt64(p["FORGID"]),
                FDeptID=Convert.ToInt64(p["FDEPTID"]),
                FFoodID=Convert.ToInt64(p["FFOODID"]),
                FQty = Convert.ToDecimal(p["FQty"]),
                FMealTimes = p["FMealTimes"].ToString(),
                FBillNo = p["FBillNo"].ToString()
            }).ToList();

            return foodInfos;
        }

        /// <summary>
        /// 获取导出的食品数据
        /// </summary>
        /// <param name="Context"></param>
        /// <param name="orgIds"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        private Dictionary<string, List<ExportFoodData>> GetExportFoodData(Context Context,List<long> orgIds, List<long> ids)
        {
            Dictionary<string, List<ExportFoodData>> exportFoodData = new Dictionary<string, List<ExportFoodData>>();

            // Unlike GetFoodData, this query does no grouping: every entry row becomes one export
            // line with its sale price, and each table gives its meal time directly as a Chinese
            // name. Organization, department, food kind and food names come from left joins, so a
            // missing name keeps the row and leaves that name empty.
            string strSql = @"select a.FORGID,org.FName FOrgName,a.FDate,b.FMealTimes,dept.FName FDeptName,kind.FName FFoodKindName,b.FFoodNo,food.FName FFoodName,FSALEPRICE 
                from T_GM_CateringMealPlan a inner join 
                (
                select FID,'早餐' as FMealTimes,FDEPTID,FFOODKINDID,FFOODID,FFoodNo,FSALEPRICE from T_GM_BreakFastMealEntry  
                union all 
                select FID,'午餐' as FMealTimes,FDEPTID,FFOODKINDID,FFOODID,FFoodNo,FSALEPRICE  from T_GM_LunchMealEntry 
                union all 
                select FID,'晚餐' as FMealTimes,FDEPTID,FFOODKINDID,FFOODID,FFoodNo,FSALEPRICE  from T_GM_DinnerMealEntry 
                union all 
                select FID,'夜宵' as FMealTimes,FDEPTID,FFOODKINDID,FFOODID,FFoodNo,FSALEPRICE  from T_GM_MidnightOneMealEntry 
                union all 
                select FID,'特殊餐次' as FMealTimes,FDEPTID,FFOODKINDID,FFOODID,FFoodNo,FSALEPRICE  from T_GM_MidnightTwoMealEntry 
                ) b on a.FID=b.FID
                INNER JOIN TABLE(fn_StrSplit(@ID,',',1)) c on a.FID = c.FID 
                left join T_ORG_ORGANIZATIONS_L org on org.FOrgID=a.FOrgID
                left join T_BD_DEPARTMENT_L dept on dept.FDeptID=b.FDeptID
                left join POS_FOODKIND_L kind on kind.FID=b.FFOODKINDID
                left join POS_FOODDEF_L food on food.FoodID=b.FFOODID ";

            // All selected bill IDs travel as one integer-table parameter that the query joins on,
            // instead of being formatted into the SQL text.
            SqlParam resultparam = new SqlParam("@ID", Kingdee.BOS.KDDbType.udt_inttable, ids.ToArray());
            DynamicObjectCollection foodInfos = DBServiceHelper.ExecuteDynamicObject(Context, strSql, null, null, System.Data.CommandType.Text, new SqlParam[1] { resultparam });

            // Rows are split by organization ID, and the first matching row's name becomes the
            // sheet key. An organization without rows adds no entry.
            foreach (var orgid in orgIds)
            {
                string orgName = foodInfos.Where(p => Convert.ToInt64(p["FOrgID"]) == orgid).Select(p=>p["FOrgName"].ToString()).FirstOrDefault();
                var searchFoods=foodInfos.Where(p => Convert.ToInt64(p["FOrgID"]) == orgid)
                    .Select(p => new ExportFoodData()
                    {
                        FDate = Convert.ToDateTime(p["FDate"]),
                        FMealTimes = p["FMealTimes"].ToString(),
                        FDeptName=Convert.ToString(p["FDeptName"]),
                        FFoodKindName= Convert.ToString(p["FFoodKindName"]),
                        FFoodNo= Convert.ToString(p["FFoodNo"]),
                        FFoodName= Convert.ToString(p["FFoodName"]),
                        FPrice= Convert.ToDecimal(p["FSALEPRICE"]),
                    }).ToList();

                if (searchFoods.Count == 0)
                {
                    continue;
                }

                // Keys are organization names, so Add throws if two selected organizations return
                // the same name.
                exportFoodData.Add(orgName, searchFoods);
            }
            return exportFoodData;
        }

        /// <summary>
        /// 根据餐次内码获取餐次名称
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="mealTimes"></param>
        /// <returns></returns>
        private string GetMealTimesName(Context ctx,string mealTimes)
        {
            // Resolves a meal-time value to its display text by reading FDATAVALUE for the
            // matching FENTRYID, passed as a string parameter. The query runs once for each result
            // line that needs a name.
            string strSql = @"select FDATAVALUE from T_BAS_ASSISTANTDATAENTRY_L where FENTRYID=@EntryId";
            SqlParam entryParam = new SqlParam("@EntryId", Kingdee.BOS.KDDbType.String, mealTimes);
            return Kingdee.BOS.ServiceHelper.DBServiceHelper.ExecuteScalar<string>(ctx, strSql, "", new SqlParam[1] { entryParam });
        }

    }
}
