/*
 * Builds a Kingdee BOS report that lists the cash-check serial rows for one check code, with the
 * shop name shown in the user's language. BuilderReportSqlAndTempTable first calls init, which
 * copies the open parameters into the fields. It then fills the temp table that the platform hands
 * it. GetReportHeaders and GetReportTitles read those same fields. Until init runs, the fields
 * hold their defaults: an empty check code and settle category 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    /// 门店收银对账单明细流水插件
    /// </summary>
    [Description("门店收银对账单明细流水插件")]
    public class ShopIncomeCheckBillSerialList : SysReportBaseService
    {
        #region 变量
        private string FBusDate = "";
        private string FCheckCode = "";
        /// <summary>
        /// Decides which optional columns GetReportHeaders adds. Category 1 hides both serial and
        /// depositor, 113 shows both, and any other value shows only the serial.
        /// </summary>
        private int FSettleCategory = 1;//结算种类
        #endregion
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Must run before the SQL is built, because FCheckCode is bound as the query parameter
            // below.
            init(filter);
            StringBuilder strb = new StringBuilder();
            // tableName and the locale ID are formatted straight into the text, while the check
            // code goes in as a parameter. Style 111 renders dates as yyyy/mm/dd, and FIDENTITYID
            // numbers the rows in that date order. Because of the inner join, rows are dropped
            // when their shop has no name in the user's locale. As an example of the derived
            // column, income 500 with 320 taken in gives a not-taken-in amount of 180.
            strb.AppendFormat(@"/*dialect*/SELECT ROW_NUMBER() OVER(ORDER BY FBusDate) FIDENTITYID,FShopName,FBusDate, FStreamId,FShopDayIncome,FShopDayTakedIn,FShopDayNotTakedIn,FSerial,FBnkDepositor,FRemark   into {0}  from 
                                (select orgl.FNAME as FShopName,CONVERT(varchar(100),a.FBusDate, 111) as FBusDate,a.FStreamId,a.FShopDayIncome,a.FShopDayTakedIn,
                                (a.FShopDayIncome-a.FShopDayTakedIn) as FShopDayNotTakedIn,a.FSerial,a.FBnkDepositor,a.FRemark
                                 from POS_BILL_IncomeChk_serial a
                                 inner join T_ORG_ORGANIZATIONS_L orgl on a.fshopid=orgl.FORGID and orgl.FLOCALEID={1}
                                 where a.FCheckCode=@FCheckCode
                                ) b",
                     tableName, Context.UserLocale.LCID);
            List<SqlParam> paramList = new List<SqlParam>
            {
                new SqlParam("@FCheckCode", KDDbType.String, FCheckCode)
            };
            DBUtils.Execute(Context, strb.ToString(), paramList);
            // Called only after the temp table has been filled by the statement above.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }
        /// <summary>
        /// 报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            header.AddChild("FShopName", new LocaleValue("所属门店", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FBusDate", new LocaleValue("营业日期", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FStreamId", new LocaleValue("账单编号", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FShopDayIncome", new LocaleValue("账单金额", Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FShopDayTakedIn", new LocaleValue("已入账款", Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FShopDayNotTakedIn", new LocaleValue("未入账款", Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            // For example, with category 2 the column order is the money columns, then FSerial,
            // then FRemark.
            if (FSettleCategory != 1)
            {
                header.AddChild("FSerial", new LocaleValue("流水", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
                if (FSettleCategory == 113)
                {
                    header.AddChild("FBnkDepositor", new LocaleValue("存款人", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
                }
            }
            header.AddChild("FRemark", new LocaleValue("备注", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            return header;
        }
        /// <summary>
        /// 参数初始化
        /// </summary>
        /// <param name="filter"></param>
        private void init(IRptParams filter)
        {
            // Casts that throw if CustomParams is not a dictionary or if any key is missing.
            // FSettleCategory must be integer text, or Convert throws a FormatException.
            Dictionary<string, object> obj = (Dictionary<string, object>)((Dictionary<string, object>)(filter.CustomParams))["OpenParameter"];
            FBusDate = obj["FBusDate"].ToString();
            FCheckCode = obj["FCheckCode"].ToString();
            FSettleCategory = Convert.ToInt32(obj["FSettleCategory"].ToString());
        }
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles title = new ReportTitles();
            // The title shows whatever check code init last stored.
            title.Add(new ReportTitle("FCheckCode", FCheckCode));
            return title;
        }
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only the three money columns are totalled. The not-taken-in total equals the income
            // total minus the taken-in total.
            List<SummaryField> summaries = new List<SummaryField>
            {
                new SummaryField("FShopDayIncome", BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("FShopDayTakedIn", BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("FShopDayNotTakedIn", BOSEnums.Enu_SummaryType.SUM)
            };
            return summaries;
        }
    }
}
