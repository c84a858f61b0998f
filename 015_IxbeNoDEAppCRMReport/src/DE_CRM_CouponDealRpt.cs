/*
 * Lists coupons that were used on a POS bill, one row per coupon. Each row joins the coupon to its
 * bill, bill state, guest, name, food, organization, card numbers and summed card payments.
 * BuilderReportSqlAndTempTable builds a single SELECT INTO that creates the platform-named temp
 * table. That statement takes its WHERE fragment from BuildFilters, its outer filter from
 * get_advancedWhere and its sort column from SortString. GetDataByKey turns custom filter values
 * into strings where empty means unset, and both BuildFilters and GetReportTitles read the same
 * CustomFilter through it. GetReportHeaders exposes the SQL's output aliases as grid columns.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 券交易查询--服务端插件
    /// </summary>
    [Description("券交易查询服务端插件")]
    public class DE_CRM_CouponDealRpt: SysReportBaseService
    {
        /// <summary>
        /// Because IsCreateTempTableByPlugin is set, the SQL in BuilderReportSqlAndTempTable must
        /// create the table it is given. FID, the coupon's own ID, is named as the primary key.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("券交易查询", Context.UserLocale.LCID);
            this.IsCreateTempTableByPlugin = true;      // 是否由插件创建临时表，否则传入的tablename为空
            this.ReportProperty.IsUIDesignerColumns = false;    // 报表锁定列

            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.SimpleAllCols = false;
            this.ReportProperty.PrimaryKeyFieldName = "FID";        // 指定主键字段名，如果指定，取汇总值方法GetSummaryTotal统一根据主键字段名取汇总值
            this.ReportProperty.IsDefaultOnlyDspSumAndDetailData = true; // 是否默认只显示汇总和明细数据
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // 加工报表数据 tableName,创建临时表名称，返回ds取数
            base.BuilderReportSqlAndTempTable(filter, tableName);
            var customFilter = filter.FilterParameter;//自定义过滤

            // The default order is by coupon ID, and a SortString chosen by the user replaces it.
            // The formatted KSQL_SEQ text fills placeholder {4} as an extra column of the outer
            // select.
            string sortStr = string.Format(KSQL_SEQ, " C.FID ");//序时簿排序字段
            if (customFilter.SortString.Length > 0)//如果有排序字段，则按用户选中的字段列排序
            {
                sortStr = string.Format(KSQL_SEQ, " " + filter.FilterParameter.SortString.ToString() + " ");
            }

            // These extra columns are inserted at {0}: use organization, bill shop day and a
            // five-digit bill number. Adding 100000 and dropping the first character pads STREAMID
            // with zeros, so 42 gives 100042 and then 00042. FBillNo uses the same expression.
            string fieldStr = "C.FUSEORGID AS FOrgID, B.SHOPDAY AS FBusinessDate, SUBSTRING(CONVERT(CHAR(6), 100000 + BS.STREAMID), 2, 5) AS FBillNumber ";

            // Only coupons with a use bill and type 1 to 4 appear. The inner joins drop any coupon
            // whose bill, state-49 bill state or guest row is missing. Code columns become
            // captions in SQL, and unmatched codes become empty text. TB adds each distinct card
            // number recorded for the same bill and shop, so a bill with two card numbers gives
            // two rows per coupon. t1 sums Debit minus Credit per shop and bill over balance rows
            // whose settle type has category 49. For example, rows of 100−20 and 30−0 give FActPay
            // 110.00.
            string sql = string.Format(
                            @"/*dialect*/
                            select * , {4} into {1} from (
                                    SELECT C.FID
                                    , C.FNUMBER--券编号
                                    , case C.FCOUPONMEDIUM when 1 then '实物券' when 2 then '电子券' else '' end as 'FCOUPONMEDIUM'--券介质
                                    , CL.FNAME--券名称
                                    , case C.FCOUPONKIND when 1 then '普通券' when 2 then '营销券' when 3 then '积分兑换券' else '' end AS FFCOUPONKIND--券种类
                                    , case C.FCOUPONTYPE when 1 then '代金券' when 2 then '折扣率券' when 4 then '食品券' when 5 then '充值券' else '' end AS FFCOUPONTYPE--券优惠方式
                                    , cast(C.FDENOMINATION as decimal(18,2)) AS FDENOMINATION--面额
                                    , cast(C.FDISCRATE as decimal(18,2)) AS FDISCRATE--折扣率
                                    , ISNULL(CF.FNAME,'') as 'FOODNAME'--抵换食品
                                    , C.FPUBLISHDATE--券生效日期
                                    , C.FENDTIME--券有效期至
                                    , CO.FNAME as 'FORGNAME'--使用组织
                                    , C.FUseTime--使用日期
                                    , B.BILLID
                                    , SUBSTRING(CONVERT(CHAR(6), 100000 + BS.STREAMID), 2, 5) AS FBillNo--账单编号
                                    , C.FPOSUSEBILLID as FBillId
                                    , cast(BS.BILLAMT as decimal(18,2)) AS FBillAmt--账单金额
                                    , cast(t1.ActPay as decimal(18,2)) AS FActPay--账单卡储值消费金额
                                    , g.fguestno FGuestNo--会员编号
                                    , g.fguestname FGuestName--会员名称
                                    , TB.FCARDNUMBER--会员卡号
                                    , {0} FROM dbo.T_CRM_Coupon AS C
                                     INNER JOIN dbo.POS_BILL AS B
                                      ON B.FSHOPID = C.FUSEORGID AND B.BILLID = C.FPOSUSEBILLID
                                     INNER JOIN dbo.POS_BILLSTATE AS BS
                                      ON BS.FSHOPID = B.FSHOPID AND BS.BILLSTATEID = B.BILLSTATEID AND BS.BILLSTATE = 49
                                     INNER JOIN V_CRM_GUEST g ON C.FGuestID = g.FID
                                     LEFT OUTER JOIN dbo.T_CRM_Coupon_L AS CL
                                     ON CL.FID = C.FID
                                      LEFT OUTER JOIN dbo.POS_FoodDEF_L AS CF
                                     ON CF.FOODID = C.FCOUPONFOODID
                                      LEFT OUTER JOIN dbo.T_org_organizations_L AS CO
                                     ON C.FUSEORGID = CO.FORGID
                                       LEFT OUTER JOIN  (select distinct FPOSBILLID,FORGID,FCARDNUMBER from T_CRM_CARDJOURNALACCOUNT) TB 
                                       ON B.BILLID=TB.FPOSBILLID and B.FSHOPID = TB.FORGID
                                     LEFT OUTER JOIN(SELECT FSHOPID, BillID, SUM(ActPay) AS ActPay FROM (SELECT  bb.FSHOPID, BillID, bt.FNumber as FSETTLETYPENUMBER,
                                         btl.FName as FSETTLETYPENAME, bb.OrgAmt, bb.Rate, bb.Debit, bb.Credit, bb.Debit - bb.Credit AS ActPay

                                         FROM POS_BillBalance bb

                                         LEFT JOIN T_BD_SETTLETYPE bt ON bb.BlncType = bt.FNumber

                                         LEFT JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID and btl.FlocaleID = 2052

                                         WHERE bb.BlncType in (select FNUMBER from T_BD_SETTLETYPE where FSETTLECATEGORY = 49)) t0 GROUP BY FSHOPID, BillID) t1
                                        ON B.BillID = t1.BillID AND B.FSHOPID = t1.FSHOPID
                                     WHERE(C.FCOUPONTYPE in ('1', '2', '3', '4')) AND(C.FPOSUSEBILLID IS NOT NULL) {2} 
                               )C {3} 
                            ", fieldStr, tableName, BuildFilters(filter), get_advancedWhere(filter), sortStr);

            // This runs only for its effect of creating and filling tableName.
            DBUtils.ExecuteDynamicObject(this.Context, sql);
        }


        /// <summary>
        /// 根据关键字取出动态对象值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Yields empty text for a null object, a null or blank value, or a key that throws
            // when read; otherwise it returns the value's ToString. BuildFilters and
            // GetReportTitles treat Length > 0 as "set".
            var str = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    str = dy[key].ToString();
                }
            }
            catch
            {
                str = string.Empty;
            }
            return str;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the text stays inside one quoted literal: a'b becomes
            // a''b. A null value is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 构建过滤条件
        /// </summary>
        private string BuildFilters(IRptParams filter)
        {
            // Conditions start with AND because the SQL places this fragment after a fixed WHERE.
            // Organizations come from the multi-select FOrgIdMul, and each entry's FOrgIdMul_Id is
            // joined with commas into an IN list. With no selection, 1<>1 makes the report empty.
            string whereStr = string.Empty;
            var customFilter = filter.FilterParameter.CustomFilter;
            if (GetDataByKey(customFilter, "FOrgIdMul").Length > 0)
            {
                var orgIds = ((DynamicObjectCollection)customFilter["FOrgIdMul"]).Select(s => s["FOrgIdMul_Id"]).ToList();
                whereStr += string.Format(" AND C.FUSEORGID in ({0})", string.Join(",", orgIds));
            }
            else
            {
                whereStr += string.Format(" AND 1<>1 ");
            }
            if (GetDataByKey(customFilter, "FBeginDate").Length > 0)
            {
                whereStr += string.Format(" AND C.FUseTime >= '{0}'", EscapeSql(customFilter["FBeginDate"].ToString()));
            }
            if (GetDataByKey(customFilter, "FEndDate").Length > 0)
            {
                // The end date is moved one day forward and compared with <, so coupons used at
                // any time on the end day are kept.
                whereStr += string.Format(" AND C.FUseTime < DATEADD(DAY,1,'{0}') ", EscapeSql(customFilter["FEndDate"].ToString()));
            }
            if (GetDataByKey(customFilter, "FBeginCouponNo").Length > 0)
            {
                // Coupon number bounds take the Number of the selected coupon objects and are
                // compared as strings.
                whereStr += string.Format(" AND C.FNUMBER >= '{0}'", EscapeSql(((DynamicObject)customFilter["FBeginCouponNo"])["Number"].ToString()));
            }
            if (GetDataByKey(customFilter, "FEndCouponNo").Length > 0)
            {
                whereStr += string.Format(" AND C.FNUMBER <= '{0}'", EscapeSql(((DynamicObject)customFilter["FEndCouponNo"])["Number"].ToString()));
            }

            if (GetDataByKey(customFilter, "FCouponKind").Length > 0)
            {
                var couponKind = customFilter["FCouponKind"].ToString();
                // A kind of 0 means no kind condition is added.
                if (couponKind != "0")
                {
                    whereStr += string.Format(" AND C.FCOUPONKIND = '{0}' ", EscapeSql(couponKind));
                }
            }
            if (GetDataByKey(customFilter, "FCouponType").Length > 0)
            {
                var couponType = customFilter["FCouponType"].ToString();
                // Type 0 excludes types 3 and 6 instead of selecting one type. Combined with the
                // SQL's own limit of types 1 to 4, that leaves types 1, 2 and 4. An empty type
                // adds nothing, so type 3 can still appear.
                if (couponType != "0")
                {
                    whereStr += string.Format(" AND C.FCOUPONTYPE = '{0}' ", EscapeSql(couponType));
                }
                else
                {
                    whereStr += string.Format(" AND C.FCOUPONTYPE not in ('3','6')", couponType);
                }
            } 
            if (GetDataByKey(customFilter, "FBeginGuestNo").Length > 0)
            {
                // Guest bounds read the GuestNo property of the chosen guest objects and compare
                // it with the guest view's fguestno.
                whereStr += string.Format(" AND FGuestNo >= '{0}'", EscapeSql(((DynamicObject)customFilter["FBeginGuestNo"])["GuestNo"].ToString()));
            }
            if (GetDataByKey(customFilter, "FEndGuestNo").Length > 0)
            {
                whereStr += string.Format(" AND FGuestNo <= '{0}'", EscapeSql(((DynamicObject)customFilter["FEndGuestNo"])["GuestNo"].ToString()));
            }
            if (GetDataByKey(customFilter, "FBeginCardNo").Length > 0)
            {
                // Card bounds filter on TB's card number. When either bound is set, coupons whose
                // bill has no journal card row drop out, because their TB columns are null.
                whereStr += string.Format(" AND TB.FCARDNUMBER >= '{0}'", EscapeSql(((DynamicObject)customFilter["FBeginCardNo"])["Number"].ToString()));
            }
            if (GetDataByKey(customFilter, "FEndCardNo").Length > 0)
            {
                whereStr += string.Format(" AND TB.FCARDNUMBER <= '{0}'", EscapeSql(((DynamicObject)customFilter["FEndCardNo"])["Number"].ToString()));
            }
            if (GetDataByKey(customFilter, "FBeginPosBillNo").Length > 0)
            {
                // Bill number bounds use the raw filter values and compare them with the bill
                // state's STREAMID.
                whereStr += string.Format(" AND BS.STREAMID >= '{0}'", EscapeSql(customFilter["FBeginPosBillNo"].ToString()));
            }
            if (GetDataByKey(customFilter, "FEndPosBillNo").Length > 0)
            {
                whereStr += string.Format(" AND BS.STREAMID <= '{0}'", EscapeSql(customFilter["FEndPosBillNo"].ToString()));
            }
            return whereStr;
        }
        /// <summary>
        /// The keys match the SQL's output aliases. FID, BILLID, FBillId, FOrgID, FBusinessDate and
        /// FBillNumber are produced by the SQL but get no header here.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            header.AddChild("FNUMBER", new LocaleValue("券编号"));
            header.AddChild("FNAME", new LocaleValue("券名称"));
            header.AddChild("FCOUPONMEDIUM", new LocaleValue("券介质"));
            header.AddChild("FFCOUPONKIND", new LocaleValue("券种类"));
            header.AddChild("FFCOUPONTYPE", new LocaleValue("券优惠方式"));
            header.AddChild("FDENOMINATION", new LocaleValue("面额"));
            header.AddChild("FDISCRATE", new LocaleValue("折扣率"));
            header.AddChild("FOODNAME", new LocaleValue("抵换食品"));
            header.AddChild("FPUBLISHDATE", new LocaleValue("券生效日期"));
            header.AddChild("FENDTIME", new LocaleValue("券有效期至"));
            header.AddChild("FGuestNo", new LocaleValue("会员编号"));
            header.AddChild("FGuestName", new LocaleValue("会员名称"));
            header.AddChild("FCARDNUMBER", new LocaleValue("会员卡号"));
            header.AddChild("FBillNo", new LocaleValue("账单编号"));
            header.AddChild("FUseTime", new LocaleValue("使用日期"));
            header.AddChild("FORGNAME", new LocaleValue("使用组织"));
            header.AddChild("FBillAmt", new LocaleValue("账单金额"));
            header.AddChild("FActPay", new LocaleValue("账单卡储值消费金额"));

            return header;
        }

        /// <summary>
        /// The trimmed advanced filter text becomes a WHERE over the outer derived table C, so it
        /// uses output names such as FBillAmt. A blank string yields an empty string and no clause.
        /// </summary>
        private string get_advancedWhere(IRptParams filter)
        {
           // 是否有高级过滤条件
            var advancedWhere = "";
            advancedWhere = filter.FilterParameter.FilterString.Trim();
            if (!string.IsNullOrEmpty(advancedWhere))
            {
                advancedWhere = " where " + advancedWhere;
            }
            return advancedWhere;
        }

        /// <summary>
        /// Starts from the base titles and adds the custom ones only when CustomFilter exists,
        /// creating a title set if the base returned null. Dates print as short dates, or empty
        /// text when unset. Kind and type print their raw codes. The four ranges come from
        /// GetObjRange using the Number and Name properties.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            //筛选条件的字符串对象可以先构建好，然后传入报表服务中统一进行处理，此处方式仅供参考
            ReportTitles reportTitles = base.GetReportTitles(filter);
            //自定义过滤条件
            var customFilter = filter.FilterParameter.CustomFilter;
            if (customFilter != null)
            {
                if (reportTitles == null)
                {
                    reportTitles = new ReportTitles();
                }
                reportTitles.AddTitle("FBeginDate", GetDataByKey(customFilter, "FBeginDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString() : string.Empty);
                reportTitles.AddTitle("FEndDate", GetDataByKey(customFilter, "FEndDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString() : string.Empty);
                reportTitles.AddTitle("FCouponKind", Convert.ToString(customFilter["FCouponKind"]));
                reportTitles.AddTitle("FCouponType", Convert.ToString(customFilter["FCouponType"]));
                reportTitles.AddTitle("FGuestNo", this.GetObjRange(customFilter, "FBeginGuestNo", "FEndGuestNo", "Number", "Name"));
                reportTitles.AddTitle("FCardNo", this.GetObjRange(customFilter, "FBeginCardNo", "FEndCardNo", "Number", "Name"));
                reportTitles.AddTitle("FBillNo", this.GetObjRange(customFilter, "FBeginPosBillNo", "FEndPosBillNo", "Number", "Name"));
                reportTitles.AddTitle("FCouponNo", this.GetObjRange(customFilter, "FBeginCouponNo", "FEndCouponNo", "Number", "Name"));
            }
            return reportTitles;
        }
    }
}
