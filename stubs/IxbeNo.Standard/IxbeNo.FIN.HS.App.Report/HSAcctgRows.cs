// Stand-in for the platform maker's standard modules: the inventory accounting rows an HS report
// reads: the audited in/out sequence rows (T_HS_OutInStockSeq, or its history or view) of the
// accounting records (T_HS_OUTACCTG) of the filter's accounting system, organisation and policy
// (T_HS_CALDIMENSIONS) in its periods (filter fields ACCTGSYSTEMID_ID, ACCTGORGID_ID,
// ACCTPOLICYID_ID, Year, Period, EndYear, EndPeriod).
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.FIN.Core.Object;

namespace IxbeNo.FIN.HS.App.Report
{
    internal class HSAcctgRows
    {
        public HSAcctgRows(Context ctx, DynamicObject filter)
        {
            long system = filter.GetValue<long>("ACCTGSYSTEMID_ID");
            long org = filter.GetValue<long>("ACCTGORGID_ID");
            long policy = filter.GetValue<long>("ACCTPOLICYID_ID");
            Start = new YearPeriod { Year = filter.GetValue<int>("Year", 1), Period = filter.GetValue<int>("Period", 1) };
            End = new YearPeriod { Year = filter.GetValue<int>("EndYear", Start.Year), Period = filter.GetValue<int>("EndPeriod", Start.Period) };
            string seq = ReportCommonFunction.ExchangeHistoryTable(ctx, system, org, policy, Start, End,
                new Tuple<string, string, string>("T_HS_OutInStockSeq", "T_HS_OutInStockSeq_H", "V_HS_OutInStockSeq"));
            From = string.Format(@" FROM T_HS_OUTACCTG T0
                INNER JOIN T_HS_CALDIMENSIONS CALD ON T0.FDIMENSIONID = CALD.FDIMENSIONID
                INNER JOIN {0} T1 ON T0.FID = T1.FACCTGID AND T1.FDOCUMENTSTATUS = 'C'
                WHERE CALD.FACCTSYSTEMID = @system AND CALD.FFINORGID = @org AND CALD.FACCTPOLICYID = @policy
                AND T0.FYEAR * 100 + T0.FPERIOD BETWEEN @from AND @to ", seq);
            Params = new List<SqlParam>
            {
                new SqlParam("@system", KDDbType.Int64, system),
                new SqlParam("@org", KDDbType.Int64, org),
                new SqlParam("@policy", KDDbType.Int64, policy),
                new SqlParam("@from", KDDbType.Int32, Start.Year * 100 + Start.Period),
                new SqlParam("@to", KDDbType.Int32, End.Year * 100 + End.Period)
            };
        }

        public YearPeriod Start { get; private set; }
        public YearPeriod End { get; private set; }
        /// <summary>FROM ... WHERE ... over the rows; T0 the accounting record, T1 the sequence row.</summary>
        public string From { get; private set; }
        public List<SqlParam> Params { get; private set; }

        public string PeriodText
        {
            get { return string.Format("{0}.{1}--{2}.{3}", Start.Year, Start.Period, End.Year, End.Period); }
        }

        /// <summary>A column group: its caption over the quantity, price and amount columns PREFIXQTY,
        /// PREFIXPRICE, PREFIXAMOUNT.</summary>
        public static void AddQtyPriceAmount(Kingdee.BOS.Core.List.ListHeader header, string caption, string prefix)
        {
            var group = header.AddChild();
            group.Caption = new LocaleValue(caption);
            group.AddChild(prefix + "QTY", new LocaleValue("数量"), SqlStorageType.SqlDecimal);
            group.AddChild(prefix + "PRICE", new LocaleValue("单价"), SqlStorageType.SqlDecimal);
            group.AddChild(prefix + "AMOUNT", new LocaleValue("金额"), SqlStorageType.SqlDecimal);
        }

        /// <summary>SUM(...) of the quantity or amount column of the rows going in ("1"), out ("0"),
        /// or in less out (null).</summary>
        public static string Sum(string column, string inOut)
        {
            if (inOut == null) return string.Format("SUM(CASE T1.FINOUTINDEX WHEN '1' THEN T1.{0} WHEN '0' THEN -T1.{0} ELSE 0 END)", column);
            return string.Format("SUM(CASE WHEN T1.FINOUTINDEX = '{1}' THEN T1.{0} ELSE 0 END)", column, inOut);
        }
    }
}
