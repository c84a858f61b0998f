/*
 * Builds a cash-deposit-slip report by paging slips from a remote open-platform API, adding shop
 * names and per-day POS and slip totals from the local database, and loading the rows into the
 * report's result table. BuilderReportSqlAndTempTable reads the date range and organisation filter
 * and stores the organisation id list in orgidListString. GetCashPayOrderData later reads that
 * field for both the API call and the POS query, so the field must be filled first.
 * CreateCashOrderDataAndTmpTbl bulk-inserts the fetched rows into a session temp table. The
 * builder then copies them into the framework's table with a row number and drops the temp table.
 * A sort string from the filter is used only after IsValidSortString accepts it.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report.Biz
{
    [Description("食神云现金存款单列表")]
    /// <summary>
    /// 现金存款单列表服务器插件
    /// </summary>
    public class ShopCashPayOrderRpt : SysReportBaseService
    {
        #region 变量定义
        /// <summary>
        /// 门店组织列表数据
        /// </summary>
        private string orgidListString = string.Empty;
        #endregion

        /// <summary>
        /// Sets a normal report whose column layout comes from the designer setting, which is why
        /// this class supplies no GetReportHeaders; the base Initialize runs after these properties
        /// are set.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.IsUIDesignerColumns = true;
            base.Initialize();
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // All database work for one build runs inside a single SessionScope, which is disposed
            // when the block ends.
            using (new SessionScope())
            {
                string sort = "";
                // The user's sort text is only spliced into SQL when every comma-separated term is
                // one of these columns, optionally followed by ASC or DESC. For example,
                // "FCashAmount desc" is accepted, while "FCashAmount; x" fails and falls back to
                // the default.
                if (filter.FilterParameter.SortString.Length > 0
                    && IsValidSortString(filter.FilterParameter.SortString,
                        "FID", "FCashDate", "FCashAmount", "FPosAmount", "FSubTotal", "FBank", "FImage",
                        "FSerialNumber", "FRemark", "mch_status", "Fmch_statusname", "FCompanyID", "FShopId",
                        "FShopName", "FCreateTime", "Ordertype", "FBusDate", "FSourceOrderId"))
                {
                    sort = filter.FilterParameter.SortString;
                }
                else
                {
                    sort = "FCashDate Desc,FCreateTime Desc";
                }
                // KSQL_SEQ holds the ROW_NUMBER expression that numbers rows as FIDENTITYID in the
                // chosen order. It is placed into the SELECT INTO below.
                base.KSQL_SEQ = string.Format(@"ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sort);
                DynamicObject customFilter = filter.FilterParameter.CustomFilter;
                //获取查询日期
                DateTime begindate = Convert.ToDateTime(customFilter["FBeginDate"]).Date;
                // Both bounds are cut to midnight, so the time of day the user entered is dropped
                // before the dates go to the API and the POS query.
                DateTime enddate = Convert.ToDateTime(customFilter["FEndDate"]).Date;
                //获取组织信息
                DynamicObjectCollection collection = customFilter["Orgid"] as DynamicObjectCollection;
                // The field is reset on each build so that ids from an earlier build don't carry
                // over.
                orgidListString = string.Empty;
                foreach (var item in collection)
                {
                    orgidListString += item["Orgid_id"] + ",";
                }
                orgidListString = orgidListString.TrimEnd(',');
                //生成现金存款单临时表
                string tempTbl = this.CreateCashOrderDataAndTmpTbl(begindate, enddate);


                // SELECT INTO creates tableName from the temp table's rows with the numbering
                // column in front; the dialect prefix marks the statement as raw database SQL.
                string sql = string.Format(@"/*dialect*/select {0},a.* into {1}
                                        from (select * from {2}) a
                                        ", base.KSQL_SEQ, tableName, tempTbl);
                DBUtils.Execute(this.Context, sql);
                // The temp table is dropped only after its rows have been copied into tableName.
                this.DeleteTbl(tempTbl);
                // The base call comes last, after tableName has been filled.
                base.BuilderReportSqlAndTempTable(filter, tableName);
            }
        }

        /// <summary>
        /// Titles echo the same truncated filter dates as the build, formatted with the current
        /// culture, so they include a midnight time part.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            //获取查询日期
            DateTime begindate = Convert.ToDateTime(customFilter["FBeginDate"]).Date;
            DateTime enddate = Convert.ToDateTime(customFilter["FEndDate"]).Date;
            reportTitles.AddTitle("FBeginDate", begindate.ToString());
            reportTitles.AddTitle("FEndDate", enddate.ToString());
            return reportTitles;
        }

        /// <summary>
        /// Only the cash amount column gets a grand total.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            return new List<SummaryField>()
            {
                new SummaryField("FCashAmount",Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
            };
        }

        /// <summary>
        /// 将查询现金存款单数据插入临时表
        /// </summary>
        /// <param name="begindate">开始日期</param>
        /// <param name="enddate">结束日期</param>
        /// <returns>临时表名称</returns>
        private string CreateCashOrderDataAndTmpTbl(DateTime begindate, DateTime enddate)
        {
            // The temp table is created first, and its name is given to the in-memory table so
            // that the bulk insert lines up with it.
            string tempTbl = this.CreateCashOrderTempTable();
            DataTable cashOrderTable = this.CreateCashOrderTable(tempTbl);

            List<Dictionary<string, object>> data = GetCashPayOrderData(begindate, enddate);

            foreach (var shopCheckBill in data)
            {
                DataRow dr = cashOrderTable.NewRow();
                dr["FID"] = shopCheckBill["FID"];
                dr["FCashDate"] = shopCheckBill["FCashDate"];
                dr["FCashAmount"] = shopCheckBill["FCashAmount"];
                dr["FSubTotal"] = shopCheckBill["FSubTotal"];
                dr["FPosAmount"] = shopCheckBill["FPosAmount"];
                dr["FBank"] = shopCheckBill["FBank"];
                dr["FImage"] = shopCheckBill["FImage"];
                dr["FRemark"] = shopCheckBill["FRemark"];
                dr["FSerialNumber"] = shopCheckBill["FSerialNumber"];
                dr["mch_status"] = shopCheckBill["mch_status"];
                // The status text is derived from the numeric status. A null status converts to 0,
                // which gives an empty name.
                dr["Fmch_statusname"] = GetStatusName(Convert.ToInt32(shopCheckBill["mch_status"]));
                dr["FShopId"] = shopCheckBill["FShopId"];
                dr["FShopName"] = shopCheckBill["FShopName"];
                dr["FCreateTime"] = shopCheckBill["FCreateTime"];
                dr["Ordertype"] = shopCheckBill["Ordertype"];
                dr["FBusDate"] = shopCheckBill["FBusDate"];
                cashOrderTable.Rows.Add(dr);
            }
            // FCompanyID and FSourceOrderId are never set, so they stay DBNull; the temp table
            // allows NULL in both.
            DBUtils.BulkInserts(this.Context, cashOrderTable);
            return tempTbl;
        }

        /// <summary>
        /// 获取开放平台数据
        /// </summary>
        private List<Dictionary<string,object>> GetCashPayOrderData(DateTime begindate, DateTime enddate)
        {
            // IncomeSettings supplies the platform base address, app id and secret used below.
            IncomeSettings income = new IncomeSettings(Context);
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            string result;
            ShopIncomeApiHelper helper = new ShopIncomeApiHelper();
            Dictionary<string, string> heads = new Dictionary<string, string>();
            string ApiAccess = @"bossReport/out/cloud/cash/getOrder.action";
            string requestUrl = string.Empty;
            // Joins the base address and API path with exactly one slash: a base ending in "/" is
            // appended to directly, otherwise a slash is inserted.
            if (income.FPlatformOpenUrl.EndsWith("/"))
            {
                requestUrl = string.Format("{0}{1}", income.FPlatformOpenUrl, ApiAccess);
            }
            else
            {
                requestUrl = string.Format("{0}/{1}", income.FPlatformOpenUrl, ApiAccess);
            }

            // Requests pages of up to 1000 slips, starting at page 1.
            int pagesize = 1000;
            int pageno = 1;
            // The same parameter dictionary is reused for every page; only pagesize and pageno
            // change inside the loop. The dates are sent in the current culture's ToString format.
            heads["shopIds"] = orgidListString;
            heads["appId"] = income.FPlatformAppID;
            heads["begindate"] = begindate.ToString();
            heads["enddate"] = enddate.ToString();
            while (true)
            {
                heads["pagesize"] = pagesize.ToString();
                heads["pageno"] = pageno.ToString();
                // The secret is passed with each GET request, and the raw response text is parsed
                // below.
                result = helper.GetOpenApiData(requestUrl, heads, income.FPlatformSecret, OpenApiHttpMethod.GET);

                //列表
                JObject objlist = JsonConvert.DeserializeObject<JObject>(result);
                // Any response without a code of "200" aborts the whole report, with the
                // platform's "message" text included in the error.
                if (objlist["code"] == null || objlist["code"].ToString() != "200")
                {
                    throw new Exception($"食神商户平台访问错误：{objlist["message"].ToString()}{Environment.NewLine}请确认参数：【金蝶食神开发者参数配置】的在线平台AppID、在线平台地址和在线平台秘钥");
                }


                //查询组织信息
                string orgSql = string.Format(@"select a.FORGID,b.FNAME from T_ORG_Organizations a
                                                   LEFT JOIN T_ORG_ORGANIZATIONS_L b ON a.FORGID=b.FORGID
                                                   where a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A'",orgidListString);
                // Loads id and name for approved, enabled organisations; it is re-run for every
                // page. The result is used only to look up shop names.
                DynamicObjectCollection orgColl = DBUtils.ExecuteDynamicObject(Context, orgSql);

                //查询POS系统业务日期和门店的收银汇总情况
                string posSql = string.Format(@"select a.SHOPDAY, a.FSHOPID, sum(isnull(b.ORGAMT,0)) as ORGAMTSUM  FROM dbo.POS_BILLInfo a
                                                INNER JOIN POS_BILLBALANCE b ON a.BILLID=b.BILLID AND a.FSHOPID = b.FSHOPID 
                                                INNER JOIN T_BD_SETTLETYPE y ON y.FNUMBER=b.blnctype
                                                WHERE b.BLNCTYPE <> 'BAMT' 
                                                AND y.FDOCUMENTSTATUS='C'
                                                AND y.FFORBIDSTATUS='A'
                                                AND y.FSETTLECATEGORY = '1'
                                                AND a.SHOPDAY BETWEEN '{0}' and '{1}'
                                                AND a.FSHOPID in ({2})
                                                group by a.SHOPDAY,a.FSHOPID ;", begindate.ToString(), enddate.ToString(), orgidListString);
                // Sums ORGAMT per shop and shop day for POS bills in the date range and shop list.
                // It skips BAMT balances and counts only settle types that are approved, enabled
                // and in category '1'.
                DynamicObjectCollection posColl = DBUtils.ExecuteDynamicObject(Context, posSql);

                // The "data" array is deserialised into slips, each of which may carry child
                // orders.
                List<ShopIncomeResult> listIncome = JsonConvert.DeserializeObject<List<ShopIncomeResult>>(objlist["data"].ToString());
                List<ShopIncomeResult> newListIncome = new List<ShopIncomeResult>();
                foreach (var shopdata in listIncome)  //返回的结果指派到ShopIncomeResult，返回结果和返回实体结果不同的不需要，只需要返回实体里用到的字段数据
                {
                    ShopIncomeResult shopincomeresult = new ShopIncomeResult();
                    shopincomeresult.Fid = shopdata.Fid;
                    shopincomeresult.FCashDate = shopdata.FCashDate;
                    // A slip's cash amount becomes its own amount plus the sum of its child
                    // orders. For example, 100 with children of 20 and 30 gives "150", stored as
                    // text.
                    shopincomeresult.FCashAmount = (Convert.ToDecimal(shopdata.FCashAmount) + shopdata.childOrder.Sum(c => Convert.ToDecimal(c.FCashAmount))).ToString();
                    shopincomeresult.FBank = shopdata.FBank;
                    shopincomeresult.FImage = shopdata.FImage;
                    shopincomeresult.FSerialNumber = shopdata.FSerialNumber;
                    shopincomeresult.FRemark = shopdata.FRemark;
                    shopincomeresult.mch_status = shopdata.mch_status;
                    shopincomeresult.FShopId = shopdata.FShopId;
                    shopincomeresult.FCreateTime = shopdata.FCreateTime;
                    shopincomeresult.Ordertype = shopdata.Ordertype;
                    shopincomeresult.FBusDate = shopdata.FBusDate;
                    newListIncome.Add(shopincomeresult);
                }

                //上面处理过的List<ShopIncomeResult> 进一步把List转dictonary,让这些数据在KSQL去使用
                var subTotal = newListIncome.GroupBy(o => new { o.FBusDate, o.FShopId }).Select(a => new { a.Key.FBusDate, a.Key.FShopId, FSubTotal = a.Sum(c => Convert.ToDecimal(c.FCashAmount)) }).ToList();
                // A page with no slips adds nothing, but it still reaches the page-size check
                // below.
                if (newListIncome.Count > 0)
                {
                    foreach (var orderentity in newListIncome)
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object>();
                        dict["FID"] = orderentity.Fid;
                        dict["FCashDate"] = orderentity.FCashDate;
                        dict["FCashAmount"] = orderentity.FCashAmount;

                        //获取会计日的单据合计
                        foreach(var item in subTotal)
                        {
                            // Matches on shop id and on business day compared as yyyy-MM-dd,
                            // ignoring time of day. This per-page value is replaced by the
                            // all-pages subtotal after the loop.
                            if(item.FShopId == orderentity.FShopId)
                            {
                                DateTime SubtotalBusDate = Convert.ToDateTime(item.FBusDate.ToString());
                                DateTime FBusdate = Convert.ToDateTime(orderentity.FBusDate);
                                if(SubtotalBusDate.ToString("yyyy-MM-dd") == FBusdate.ToString("yyyy-MM-dd"))
                                {
                                    dict["FSubTotal"] = item.FSubTotal;
                                }
                            }
                          
                        }

                        //获取会计日的POS销售登入合计
                        dict["FPosAmount"] = 0;
                        foreach (var item in posColl)
                        {
                            // For the same shop and business day, the POS total replaces the
                            // default 0. A slip with no matching POS row keeps 0.
                            if (item["FSHOPID"].ToString() == orderentity.FShopId)
                            {
                                DateTime SubtotalBusDate = Convert.ToDateTime(item["SHOPDAY"].ToString());
                                DateTime FBusdate = Convert.ToDateTime(orderentity.FBusDate);
                                if (SubtotalBusDate.ToString("yyyy-MM-dd") == FBusdate.ToString("yyyy-MM-dd"))
                                {
                                    dict["FPosAmount"] = item["ORGAMTSUM"];
                                }
                            }
                        }
                        dict["FBank"] = orderentity.FBank; //银行账户名称
                        dict["FImage"] = orderentity.FImage;  //回单图片路径
                        dict["FSerialNumber"] = orderentity.FSerialNumber; //流水号
                        dict["FRemark"] = orderentity.FRemark; //备注
                        dict["mch_status"] = orderentity.mch_status; //状态
                        dict["FShopId"] = orderentity.FShopId; //组织ID
                        // A slip whose shop is not among approved, enabled organisations gets
                        // an empty shop name.
                        dict["FShopName"] = orgColl.FirstOrDefault(s => s["FORGID"].ToString() == orderentity.FShopId)?["FNAME"] ?? string.Empty; //门店名称
                        dict["FCreateTime"] = orderentity.FCreateTime; //创建日期
                        dict["Ordertype"] = orderentity.Ordertype;  //单据类型
                        dict["FBusDate"] = orderentity.FBusDate; //业务日期
                        list.Add(dict);
                    }
                }
                // A page shorter than 1000 ends paging. A page of exactly 1000 triggers one more
                // request, which may return an empty page.
                if (newListIncome.Count() < pagesize)
                {
                    break;
                }
                pageno = pageno + 1;
            }
            // Business-day subtotals are taken over the slips of all pages.
            foreach (var dayGroup in list.GroupBy(d => new { Shop = Convert.ToString(d["FShopId"]), Day = Convert.ToDateTime(d["FBusDate"]).ToString("yyyy-MM-dd") }))
            {
                decimal daySubTotal = dayGroup.Sum(d => Convert.ToDecimal(d["FCashAmount"]));
                foreach (var d in dayGroup)
                {
                    d["FSubTotal"] = daySubTotal;
                }
            }
            return list;
        }


        /// <summary>
        /// 创建现金存款单的临时表，因为需要将查询开放平台数据插入至临时表，通过临时表来关联查询
        /// </summary>
        /// <returns>临时表名称</returns>
        private string CreateCashOrderTempTable()
        {
            // Column order and types match the in-memory table in CreateCashOrderTable. FBank,
            // FImage, FSerialNumber and FShopName are NOT NULL, so a row carrying a null in any of
            // them is rejected on insert.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("(");
            builder.AppendLine("FID varchar(40) NOT NULL,"); //ID
            builder.AppendLine("FCashDate datetime NOT NULL,");  //存款日期
            builder.AppendLine("FCashAmount decimal(20,4) NOT NULL DEFAULT 0,"); //现金存款额
            builder.AppendLine("FPosAmount decimal(20,4) NOT NULL DEFAULT 0,");  //POS系统银行业务
            builder.AppendLine("FSubTotal decimal(20,4) NOT NULL DEFAULT 0,"); //小计
            builder.AppendLine("FBank varchar(80) NOT NULL,"); //银行账户名称
            builder.AppendLine("FImage varchar(200) NOT NULL,"); //回单图片路径
            builder.AppendLine("FSerialNumber varchar(80) NOT NULL,");  //流水号
            builder.AppendLine("FRemark varchar(40) DEFAULT '',"); //备注
            builder.AppendLine("mch_status int NOT NULL,"); //状态
            builder.AppendLine("Fmch_statusname varchar(10) DEFAULT '',");
            builder.AppendLine("FCompanyID bigint NULL,"); //公司ID
            builder.AppendLine("FShopId Int NOT NULL,"); //组织ID
            builder.AppendLine("FShopName varchar(40) NOT NULL,"); //门店
            builder.AppendLine("FCreateTime datetime NOT NULL,"); //创建日期
            builder.AppendLine("Ordertype int NOT NULL,");  //单据类型
            builder.AppendLine("FBusDate datetime NOT NULL,");  //业务日期
            builder.AppendLine("FSourceOrderId bigint NULL"); //对账单ID
            builder.AppendLine("    )");
            // The framework returns the generated session table name, and every later step uses
            // that name rather than "CashOrderTmpTbl".
            return DBUtils.CreateSessionTemplateTable(this.Context, "CashOrderTmpTbl", builder.ToString());
        }

        /// <summary>
        /// 创建现金存款单的内存表结构
        /// </summary>
        /// <returns>数据表</returns>
        private DataTable CreateCashOrderTable(string tbl)
        {
            // Columns mirror the temp table definition. FShopId is int here, so the string shop id
            // from the API is converted when it is assigned to a row.
            DataTable dt = new DataTable(tbl);
            DataColumn col = new DataColumn("FID", typeof(string));
            dt.Columns.Add(col);
            col = new DataColumn("FCashDate", typeof(DateTime));
            dt.Columns.Add(col);
            col = new DataColumn("FCashAmount", typeof(decimal));
            dt.Columns.Add(col);
            col = new DataColumn("FPosAmount", typeof(decimal));   //POS系统银行业务
            dt.Columns.Add(col);
            col = new DataColumn("FSubTotal", typeof(decimal)); //营业会计日合计
            dt.Columns.Add(col);
            col = new DataColumn("FBank", typeof(string));
            dt.Columns.Add(col);
            col = new DataColumn("FImage", typeof(string));
            dt.Columns.Add(col);
            col = new DataColumn("FSerialNumber", typeof(string));
            dt.Columns.Add(col);
            col = new DataColumn("FRemark", typeof(string));
            dt.Columns.Add(col);
            col = new DataColumn("mch_status", typeof(int));
            dt.Columns.Add(col);
            col = new DataColumn("Fmch_statusname", typeof(string));
            dt.Columns.Add(col);
            col = new DataColumn("FCompanyID", typeof(long));
            dt.Columns.Add(col);
            col = new DataColumn("FShopId", typeof(int));   
            dt.Columns.Add(col);
            col = new DataColumn("FShopName", typeof(string));
            dt.Columns.Add(col);
            col = new DataColumn("FCreateTime", typeof(DateTime));
            dt.Columns.Add(col);
            col = new DataColumn("Ordertype", typeof(int));
            dt.Columns.Add(col);
            col = new DataColumn("FBusDate", typeof(DateTime));
            dt.Columns.Add(col);
            col = new DataColumn("FSourceOrderId", typeof(long));
            dt.Columns.Add(col);
            return dt;
        }

        /// <summary>
        /// 删除查询生成的临时表
        /// </summary>
        /// <param name="tempTbl">临时表名称</param>
        private void DeleteTbl(string tempTbl)
        {
            // Removes the temp table once its rows have been copied into the report table.
            string sql = string.Format(@"
                                       drop table {0} 
                                       ", tempTbl);
            DBUtils.Execute(this.Context, sql);
        }

        /// <summary>
        /// 校验排序字符串只包含报表列名及排序方向
        /// </summary>
        private static bool IsValidSortString(string sort, params string[] columns)
        {
            // Each comma-separated term is checked on its own; any failing term rejects the whole
            // string.
            foreach (string term in sort.Split(','))
            {
                string[] parts = term.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // For example, "FCashDate Desc,FCreateTime Desc" gives two terms of two parts each
                // and passes. A trailing comma leaves an empty term, which fails.
                if (parts.Length == 0 || parts.Length > 2) return false;
                if (!columns.Contains(parts[0], StringComparer.OrdinalIgnoreCase)) return false;
                if (parts.Length == 2
                    && !parts[1].Equals("ASC", StringComparison.OrdinalIgnoreCase)
                    && !parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)) return false;
            }
            return true;
        }

        /// <summary>
        /// 获取状态文本
        /// </summary>
        private string GetStatusName(int status)
        {
            // Any status other than 1, 2 or 3 yields an empty string.
            string result = "";
            // 1、未提交;2、已提交;3、已核对;
            switch (status)
            {
                case 1:
                    result = "未提交";
                    break;
                case 2:
                    result = "已提交";
                    break;
                case 3:
                    result = "已核对";
                    break;
            }
            return result;
        }
    }



}
