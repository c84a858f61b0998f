/*
 * Builds a member-card consumption report for one member: a filter-driven SQL query fills a
 * temporary table, and the column, title and summary definitions describe that table's rows. The
 * filter's radio value picks one of two layouts: one row per POS bill, or quantities and prices
 * totalled per food item. BuilderReportSqlAndTempTable stores that layout in summaryType.
 * GetReportHeaders, GetSummaryColumnInfo and GetReportTitles all read summaryType, so they match
 * the latest build; before any build they use the food-list default. Organisation IDs from the
 * filter go through ToIdList before they are placed in SQL text, and CloseReport drops the
 * temporary table.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.Contracts.Report;

namespace IxbeNo.DE.App.CRM.Report.CardJournal
{
    /// <summary>
    /// 会员消费情况明细服务端插件
    /// </summary>
    [Description("会员卡消费情况明细服务端插件")]
    public class CardConsumeSummaryRpt : SysReportBaseService
    {
        private string FNUMBER = string.Empty;

        /// <summary>
        /// Current layout, written only by BuilderReportSqlAndTempTable. Until the first build it
        /// keeps the food-list value.
        /// </summary>
        private SummaryType summaryType = SummaryType.SUAMMAYBYFOODLIST;

        /// <summary>
        /// 初始化服务端插件
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.DetailReportId = "DE_CRM_MemberCardConsumeSummaryRpt"; //对明细表的引用
            this.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;//对明细表按照报表方式打开
            this.ReportProperty.ReportName = new LocaleValue("会员卡消费情况明细", Context.UserLocale.LCID);//报表名称
            // Group summaries are turned on so that the sums from GetSummaryColumnInfo appear as
            // subtotals.
            this.ReportProperty.IsGroupSummary = true;
            SetDecimal();
            base.Initialize();
        }

        /// <summary>
        /// Links each numeric column to a precision column that the SQL selects as a constant. The
        /// bill amounts use FAmountDecimal, which the bill query sets to 2. FSUMQTY uses
        /// FQTYDecimalControl, which the food query sets to 0, so quantities show as whole numbers.
        /// FPRICE and FTOTALPRICE use FPRICEDecimalControl, which is 2. Renaming any of these
        /// aliases in the SQL means changing this list as well.
        /// </summary>
        public void SetDecimal()
        {
            List<DecimalControlField> list = new List<DecimalControlField>();
            DecimalControlField control = new DecimalControlField();
            control.ByDecimalControlFieldName = "FFOODAMT";
            control.DecimalControlFieldName = "FAmountDecimal";
            list.Add(control);
            control = new DecimalControlField();
            control.ByDecimalControlFieldName = "FBILLAMT";
            control.DecimalControlFieldName = "FAmountDecimal";
            list.Add(control);
            DecimalControlField foodDecimalControl = new DecimalControlField();
            foodDecimalControl.ByDecimalControlFieldName = "FSUMQTY";
            foodDecimalControl.DecimalControlFieldName = "FQTYDecimalControl";
            list.Add(foodDecimalControl);
            foodDecimalControl = new DecimalControlField();
            foodDecimalControl.ByDecimalControlFieldName = "FPRICE";
            foodDecimalControl.DecimalControlFieldName = "FPRICEDecimalControl";
            list.Add(foodDecimalControl);
            foodDecimalControl = new DecimalControlField();
            foodDecimalControl.ByDecimalControlFieldName = "FTOTALPRICE";
            foodDecimalControl.DecimalControlFieldName = "FPRICEDecimalControl";
            list.Add(foodDecimalControl);
            this.ReportProperty.DecimalControlFieldList = list;
        }

        /// <summary>
        /// 获取汇总字段
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>汇总字段类集合</returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            var list = new List<SummaryField>();
            // The summed columns depend on the layout: bill mode totals food fee and bill amount,
            // food mode totals quantity and total price. Any other value returns an empty list.
            switch (summaryType)
            {
                case SummaryType.SUAMMAYBYBILLLIST://按账单列表显示
                    var sumCol = new SummaryField("FFOODAMT", BOSEnums.Enu_SummaryType.SUM);
                    list.Add(sumCol);
                    sumCol = new SummaryField("FBILLAMT", BOSEnums.Enu_SummaryType.SUM);
                    list.Add(sumCol);
                    break;
                case SummaryType.SUAMMAYBYFOODLIST://按食品列表显示
                    var foodSumCol = new SummaryField("FSUMQTY", BOSEnums.Enu_SummaryType.SUM);
                    list.Add(foodSumCol);
                    foodSumCol = new SummaryField("FTOTALPRICE", BOSEnums.Enu_SummaryType.SUM);
                    list.Add(foodSumCol);
                    break;
                default:
                    break;
            }
            return list;
        }




        /// <summary>
        /// Builds the where-condition for the food query from three filter keys. Both date keys map
        /// to ORDERTIME, so the begin and end dates bound that one column, while FOrgID maps to
        /// t.FOrgID in the journal table.
        /// </summary>
        protected string GetFilterString(IRptParams filter)
        {
            List<string> filterFields = new List<string>() { "FOrgID", "FBeginDate", "FEndDate" };
            List<string> whereFields = new List<string>() { "t.FOrgID", "ORDERTIME", "ORDERTIME" };
            List<FieldType> filterFieldsType = new List<FieldType>()
            {
             FieldType.BASEFIELD,
             FieldType.BEGINDATEFIELD,
             FieldType.ENDDATEFIELD,
            };
            //获取条件 类型为基本类型为一个参数对应数据源中的一个字段，类型为范围时，为两个参数对应到数据源中的一个字段 
            return this.GetFilterString(filter, filterFields, whereFields, filterFieldsType, true);
        }




        /// <summary>
        /// 获取报表的标题区--RM-83941-会员消费情况明细表获取报表标题中显示门店信息问题记录
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>标题区标题类</returns>
        /// <remarks>
        /// 标题区信息未赋值的不显示,调整返回当前机构、开始日期、结束日期、会员ID、会员姓名、创建组织、发卡日期、手机号。
        /// </remarks>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles headerTitle = new ReportTitles();
            var objs = filter.FilterParameter.CustomFilter;
            // Without an organisation in the filter, the base titles are returned and none of the
            // custom titles are added.
            if (objs["FOrgId"] == null || string.IsNullOrWhiteSpace(objs["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            headerTitle.AddTitle("FOrgId", GetOrgName(this.GetDataByKey(objs, "FOrgId").ToString()));
            var beginDateKey = "FBeginDate";
            var endDateKey = "FEndDate";
            // Dates are added only when present and are shown with ToShortDateString, so their
            // format follows the current culture.
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(objs, beginDateKey)))
            {
                headerTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(objs, beginDateKey)).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(objs, endDateKey)))
            {
                headerTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(objs, endDateKey)).ToShortDateString());
            }
            // Reports the layout of the latest build; 0 is the bill list, as in the build's DTONS
            // mapping.
            headerTitle.AddTitle("FVIEWTYPE", (int)this.summaryType == 0 ? "账单列表" : "食品列表");

            var guestKey = "FGuestId";
            // Member details appear only when a member object was chosen. Level and creating
            // organisation are nested objects, each added only if present.
            var guest = objs[guestKey] as DynamicObject;
            if (guest != null)
            {
                headerTitle.AddTitle("FGuestName", guest["Name"].ToString());
                headerTitle.AddTitle("FGuestId", guest["GuestNo"].ToString());
                headerTitle.AddTitle("FCreateDate", guest["CreateDate"].ToString());
                headerTitle.AddTitle("FMobile", guest["Mobile"].ToString());
                headerTitle.AddTitle("FIsMember", guest["IsMember"].ToString());
                var level = guest["LevelID"] as DynamicObject;
                if (level != null)
                {
                    headerTitle.AddTitle("FLevelId", level["Name"].ToString());
                }

                var createOrg = guest["CreateOrgId"] as DynamicObject;
                if (createOrg != null)
                {
                    headerTitle.AddTitle("FCreateOrgId", createOrg["Name"].ToString());
                }


            }
            return headerTitle;
        }
        /// <summary>
        /// 获取报表的列信息
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>数据集合</returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            // Column keys must match the aliases the SQL produces for the same layout. Bill mode
            // defines 16 columns and food mode 10; only the amount and quantity columns are given
            // the decimal storage type.
            switch (this.summaryType)
            {
                case SummaryType.SUAMMAYBYBILLLIST://按账单列表显示
                    header.AddChild("FORGID", new LocaleValue(ResManager.LoadKDString("组织编码", "0160240000050034", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织名称", "0160240000050035", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FCARDNUMBER", new LocaleValue(ResManager.LoadKDString("会员卡号", "0160240000050020", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FSERIALNO", new LocaleValue(ResManager.LoadKDString("卡身编号", "0160240000050021", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FNAME", new LocaleValue(ResManager.LoadKDString("会员名称", "0160240000050022", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FBusinessDate", new LocaleValue(ResManager.LoadKDString("营业日期", "0160240000050023", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FBillNumber", new LocaleValue(ResManager.LoadKDString("账单编号", "0160240000050024", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FFloorNumber", new LocaleValue(ResManager.LoadKDString("楼层编码", "0160240000050025", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层名称", "0160240000050026", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FRoomNumber", new LocaleValue(ResManager.LoadKDString("房台编码", "0160240000050027", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称", "0160240000050028", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FPersonQty", new LocaleValue(ResManager.LoadKDString("人数", "0160240000050029", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FFOODAMT", new LocaleValue(ResManager.LoadKDString("食品费", "0160240000050030", SubSystemType.KDGC), Context.UserLocale.LCID), Kingdee.BOS.SqlStorageType.Sqlo_new_decimalN);
                    header.AddChild("FBILLAMT", new LocaleValue(ResManager.LoadKDString("账单金额", "0160240000050031", SubSystemType.KDGC), Context.UserLocale.LCID), Kingdee.BOS.SqlStorageType.Sqlo_new_decimalN);
                    header.AddChild("FPayTime", new LocaleValue(ResManager.LoadKDString("结账时间", "0160240000050032", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("PAYTYPE", new LocaleValue(ResManager.LoadKDString("付款方式", "0160240000050033", SubSystemType.KDGC), Context.UserLocale.LCID));
                    break;
                case SummaryType.SUAMMAYBYFOODLIST://按食品列表显示
                    header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织结构", "0160240000050026", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FOODID", new LocaleValue(ResManager.LoadKDString("食品编号", "0160240000050010", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FOODNO", new LocaleValue(ResManager.LoadKDString("食品编码", "0160240000050011", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FOODNAME", new LocaleValue(ResManager.LoadKDString("食品名称", "0160240000050012", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FOODGROUPNAME", new LocaleValue(ResManager.LoadKDString("食品组别", "0160240000050014", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FOODTYPENAME", new LocaleValue(ResManager.LoadKDString("食品类别", "0160240000050015", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FKINDDEPTNAME", new LocaleValue(ResManager.LoadKDString("食品部门", "0160240000050025", SubSystemType.KDGC), Context.UserLocale.LCID));
                    header.AddChild("FSUMQTY", new LocaleValue(ResManager.LoadKDString("消费数量", "01602400000500013", SubSystemType.KDGC), Context.UserLocale.LCID), Kingdee.BOS.SqlStorageType.Sqlo_new_decimalN);
                    header.AddChild("FPRICE", new LocaleValue(ResManager.LoadKDString("价格", "0160240000050016", SubSystemType.KDGC), Context.UserLocale.LCID), Kingdee.BOS.SqlStorageType.Sqlo_new_decimalN);
                    header.AddChild("FTOTALPRICE", new LocaleValue(ResManager.LoadKDString("总价格", "0160240000050017", SubSystemType.KDGC), Context.UserLocale.LCID), Kingdee.BOS.SqlStorageType.Sqlo_new_decimalN);
                    break;
            }
            return header;
        }

        /// <summary>
        /// 加载临时表
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The query is written in SQL Server syntax, so it runs only on that database type. In
            // every case the base method is still called at the end.
            var business = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (business)
            {
                var myParam = filter.FilterParameter.CustomFilter;
                FNUMBER = string.Empty;
                var guestObj = myParam["FGuestId"] as DynamicObject;
                if (guestObj != null)
                {
                    // Only the member's number is kept; it is matched against T_CRM_GUEST.FNUMBER
                    // in both queries.
                    FNUMBER = guestObj["GuestNo"].ToString();
                }
                var radioValue = myParam["FRadioGroup"];
                // Radio value 0 selects the bill list. A missing value or one that is not an
                // integer throws here, before any SQL runs.
                this.summaryType = (SummaryType)int.Parse(radioValue.ToString());
                this.BusinessInfo.DTONS = (int)this.summaryType == 0 ? "BILLLIST" : "FOODLIST";
                // The organisation filter may hold several comma-separated IDs. For example, "101,
                // 102" becomes "101,102" for the IN lists.
                string reOrgId = ToIdList(myParam["FOrgID"].ToString());
                string reBeginDate = Convert.ToString(myParam["FBeginDate"]);
                string reEndDate = Convert.ToString(myParam["FEndDate"]);
                List<SqlParam> paramList = new List<SqlParam>();
                // Dates are bound as strings and compared directly with the SHOPDAY columns.
                paramList.Add(new SqlParam("@BeginDate", KDDbType.String, reBeginDate));
                paramList.Add(new SqlParam("@EndDate", KDDbType.String, reEndDate));
                // With no member chosen, GuestNo is empty, so no single guest is matched rather
                // than all guests.
                paramList.Add(new SqlParam("@GuestNo", KDDbType.String, FNUMBER));
                StringBuilder sb = new StringBuilder();
                // Each case replaces this with the base sequence template filled with its own sort
                // column. The result is placed in the select list as {0}.
                string seqSql = KSQL_SEQ;
                switch (this.summaryType)
                {
                    case SummaryType.SUAMMAYBYBILLLIST://按账单列表显示
                        // The framework's group-by string is cleared because bill mode returns
                        // ungrouped bill rows.
                        filter.FilterParameter.GroupbyString = string.Empty;
                        // Placeholder {0} takes the formatted sequence expression and {1} the
                        // temporary table name, so the SELECT ... INTO creates the report table.
                        sb.AppendLine(@"select cj.FCARDNUMBER, cl.FNAME, t.FNUMBER, c.FGUESTID, --会员卡号，卡身编号，客户名称，客户编码，客户ID
                                            psb.FBILLID, psb.FBILLNO,cj.FPOSBILLNO , cj.FSERIALNO  -- , CONVERT(varchar, cj.FSHOPDAY, 111) as FBILLSHOPDAY                                
                                            , bq.* ,
                                            2    as FPriceDecimal,--单价精度,
			                                2      as FAmountDecimal,--金额精度,
			                                2       as FQtyDecimal--数量精度
                                              ,  {0} into {1}");
                        var SQL_01 = sb.ToString();
                        // Links the member to their cards, names, card journal entries and POS
                        // sales bills. It then joins a derived table of bill state rows for the
                        // chosen shops and dates, matched on business date, bill number and
                        // organisation.
                        var fromWhereSql = @"
                                            from T_CRM_GUEST t
                                            inner join T_CRM_GUESTCARD c on t.FID=c.FGUESTID
                                            inner join T_CRM_GUEST_L cl on t.FID=cl.FID
                                            inner join T_CRM_CARDJOURNALACCOUNT cj on cj.FGUESTID=t.FID
                                            inner join T_TALNOVEL_POSSalesBill psb on psb.FID=cj.FPOSBILLID
                                            --账单查询SQL构造
                                            inner join ( SELECT b.FShopID as FOrgID, ol.FName as FOrgName, --组织
			                                             b.ShopDay as FBusinessDate, --营业日期
			                                              substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,  --账单号
			                                              f.FNumber as FFloorNumber,fl.FName as FFloorName,--楼层
			                                              b.RoomNo as FRoomNumber, rl.FName as FRoomName,--房台
			                                              isnull(bs.PersonNum,0) as FPersonQty,--人数
			                                              isnull(bs.orderamt,0) AS FFoodAmt,--食品费
			                                              isnull(bs.BillAmt,0) AS FBillAmt, ----账单金额，
			                                              bs.DoneTime as FCheckoutTime, bs.DoneTime as FPayTime,--结账时间，付款时间
			                                              bs.PAYTYPE --,
			                                      
				                                              FROM POS_BillState bs LEFT JOIN POS_Bill b ON b.BillID = bs.BillID and b.FShopID = bs.FShopID 
                                                              LEFT JOIN T_ORG_ORGANIZATIONS o ON o.FORGID=b.FShopID 
				                                              LEFT JOIN T_ORG_ORGANIZATIONS_L ol ON ol.FORGID=o.FORGID
				                                              LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber  and r.FUseOrgID = b.FShopID  
				                                              LEFT JOIN  POS_Rooms_L rl on rl.FID=r.FID 
				                                              LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo and r.FUseOrgID = f.FUseOrgID 
				                                              LEFT JOIN POS_Floor_L fl ON fl.FID = f.FID 
					                                             where
					                                              b.FShopID IN ({0}) 
					                                             AND b.SHOPDAY >= @BeginDate AND b.SHOPDAY <= @EndDate
					                                            and bs.STREAMID > 0) 
	                                                bq on bq.FBusinessDate=cj.FSHOPDAY and bq.FBillNumber=cj.FPOSBILLNO and bq.FOrgID=cj.FORGID
                                            where t.FNUMBER=@GuestNo and t.FUSEORGID in ({0})
                                            and cj.FSHOPDAY >= @BeginDate AND cj.FSHOPDAY <= @EndDate";
                        // This inner format uses up the {0} in fromWhereSql with the organisation
                        // ID list first. The outer format at the end can then reuse {0} for the
                        // sequence expression without clashing.
                        sb.AppendLine(string.Format(fromWhereSql, reOrgId));
                        //格式化排序依据
                        seqSql = string.Format(KSQL_SEQ, " cj.FSHOPDAY asc");
                        break;
                    case SummaryType.SUAMMAYBYFOODLIST://按食品列表显示
                        // Totals quantity per food, price and the name columns, with FTOTALPRICE
                        // equal to the summed quantity times the unit price. For example, 3 units
                        // at 12.5 give FSUMQTY 3 and FTOTALPRICE 37.5. Only journal rows with
                        // FOPTYPE 'B' are counted.
                        sb.AppendLine(@"select  f.FOODNAME, SUM(f.qty) as FSUMQTY,f.FOODID
                                            , f.FOODNO,fgl.FNAME as FOODGROUPNAME, KL.FNAME as FOODTYPENAME,
                                            DL.FNAME as FKINDDEPTNAME, org.FNAME as FORGNAME,            
                                            d.FPRICE, SUM(f.qty)*d.FPRICE as FTOTALPRICE,
                                            0 as FQTYDecimalControl,  --数量精度控制字段
                                            2 as FPRICEDecimalControl,  --价格精度控制字段
                                            {0} into {1}
                                            from T_CRM_CARDJOURNALACCOUNT t 
                                            inner join POS_BILLFOOD f on t.FORGID=f.FSHOPID and t.FPOSBILLID=f.BILLID
                                            left join POS_FOODDEF d on f.FOODID=d.FOODID
                                            left join POS_FOODKIND k on d.KINDNO=k.FID
                                            inner join POS_FOODKIND_L KL on k.FID=KL.FID
                                            left join t_TALNOVEL_FoodGroup fg on fg.FID=d.FFOODGROUP
                                            inner join T_TALNOVEL_FOODGROUP_L fgl on fgl.FID=fg.FID
                                            left join T_BD_DEPARTMENT dept on dept.FDEPTID = k.DEPTID 
                                            inner join T_BD_DEPARTMENT_L DL on DL.FDEPTID=dept.FDEPTID
                                            left join T_ORG_ORGANIZATIONS_L org on org.FORGID =t.FORGID
                                            where FOPTYPE='B' ");
                        // Limits the journal rows to card numbers owned by the member with number
                        // @GuestNo. The line ends in "and" so that the next appended condition
                        // joins it.
                        sb.AppendLine(@"and FCARDNUMBER in (select c.FNUMBER from T_CRM_GUEST t
						                    left join T_CRM_GUESTCARD c on t.FID=c.FGUESTID
						                    left join T_CRM_GUEST_L cl on t.FID=cl.FID
						                    left join T_CRM_CARDJOURNALACCOUNT cj on cj.FGUESTID=t.FID
						                    where t.FNUMBER=@GuestNo group by c.FNUMBER, cl.FNAME, t.FNUMBER) and ");



                        // The organisation and ORDERTIME conditions are added here, before the
                        // group by.
                        sb.AppendLine(GetFilterString(filter));
                        sb.AppendLine(@"group by foodname, f.FOODID, FOODNO, d.FFOODGROUP, KL.FNAME, fgl.FNAME, d.FPRICE , DL.FNAME ,org.FNAME");
                        sb.AppendLine("order by  FKINDDEPTNAME,FOODTYPENAME, FOODNAME");
                        //格式化排序依据
                        seqSql = string.Format(KSQL_SEQ, "DL.FNAME asc");
                        break;
                }

                var sql = sb.ToString();
                // The trace output is the query before formatting, so it still contains the {0}
                // and {1} placeholders.
                System.Diagnostics.Trace.WriteLine(sql);
                // After this, {0} holds the sequence expression and {1} the table name. The ID
                // list was numeric-only before it was put into the text, so the second format
                // finds no stray braces.
                sql = string.Format(sql, seqSql, tableName);
                // The dates and member number are sent as bound parameters, not as text in the
                // SQL.
                DBUtils.Execute(Context, sql, paramList);

            }
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }


        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            // The temporary table is dropped before the base close runs.
            this.DropTempTable();
            base.CloseReport();
        }

        /// <summary>
        /// Looks up organisation names in the user's language for the given ID list. If several
        /// rows come back, the last one read wins. An empty ID returns an empty string without
        /// running a query.
        /// </summary>
        private string GetOrgName(string id)
        {
            var result = string.Empty;
            if (string.IsNullOrEmpty(id))
            {
                return result;
            }
            var service = ServiceFactory.GetService<IQueryService>(Context);
            QueryBuilderParemeter p = new QueryBuilderParemeter()
            {
                FormId = "ORG_Organizations",
                SelectItems = SelectorItemInfo.CreateItems("FNAME,FNUMBER"),
                FilterClauseWihtKey = string.Format(" FORGID in ({0}) and FLOCALEID = {1}", ToIdList(id), Context.UserLocale.LCID.ToString())
            };


            var objds = service.GetDynamicObjectCollection(Context, p, null);
            foreach (DynamicObject o in objds)
            {
                result = o["FNAME"].ToString();
            }

            return result;
        }

        private static string ToIdList(string value)
        {
            // Splits on commas, drops empty entries, trims each one and parses it as a long using
            // the invariant culture. For example, "12, 34,,56" yields "12,34,56". Text that is not
            // a number throws FormatException, and a value outside the long range throws
            // OverflowException.
            var ids = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => long.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture));
            return string.Join(",", ids);
        }

    }
}
