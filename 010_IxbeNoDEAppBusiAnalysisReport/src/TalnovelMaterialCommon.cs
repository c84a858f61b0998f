/*
 * Supplies SQL text and small helpers for material cost reports built on SysReportBaseService. Two
 * queries pick the most recent nonzero unit price per material, one from stock-in documents and
 * one from stock-out documents. A third computes an opening weighted average price from inventory
 * balance rows. These methods only return strings and execute nothing here. GetPriceSource turns a
 * price-source code into a localized caption, and GetKsqlDatetime formats a DateTime as KSQL
 * timestamp text.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [Description("餐饮物料成本公共"), DisplayName("餐饮物料成本")]
    public class TalnovelMaterialCommon : SysReportBaseService
    {
        /// <summary>
        /// The subsystem passed along with every resource id in GetPriceSource.
        /// </summary>
        private const SubSystemType PriceSourceSubSystem = (SubSystemType)13;

        protected DynamicObject StkOrgAcctPeriod;
        #region 入库价格
        /// <summary>
        /// 入库价格--出入最新价格
        /// </summary>
        /// <returns></returns>
        public string GetInStockPriceSQL()
        {
            // Unions four stock-in sources: purchase in-stock cost price times the header exchange
            // rate (a missing rate counts as 1), miscellaneous in-stock price, allocation receipt
            // cost price and production in-stock price. Rows are dropped if their price is zero or
            // null, their status is 'Z', or their cancel status is not 'A'. ROW_NUMBER per
            // material by FCREATEDATE descending, with rowid = 1, keeps the latest row. If two
            // documents share the same create time, which one wins is not fixed. Example: cost
            // price 2 at rate 7 gives FIOPRICE 14.
            var sql = @"
                            select * from (
                                select ROW_NUMBER() over(partition by fmaterialId order by fdate desc) as rowid,FMATERIALID,FIOPRICE,FDATE from 
                                (
                                SELECT convert(decimal(23,10),ISNULL(TSEF.FCOSTPRICE,0)*ISNULL(TSF.FEXCHANGERATE,1)) AS FIOPRICE,TS.FCREATEDATE AS FDATE, 
                                TSE.FMATERIALID AS FMATERIALID
                                FROM T_STK_INSTOCKENTRY TSE
                                INNER JOIN T_STK_INSTOCKENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID
                                INNER JOIN T_STK_INSTOCK TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A'
                                INNER JOIN T_STK_INSTOCKFIN TSF ON TSE.FID=TSF.FID
                                AND ISNULL(TSEF.FCOSTPRICE,0)<>0
                                UNION ALL
                                SELECT ISNULL(TSE.FPRICE,0) AS FIOPRICE,TS.FCREATEDATE AS FDATE,
                                TSE.FMATERIALID AS FMATERIALID
                                FROM T_STK_MISCELLANEOUSENTRY TSE
                                INNER JOIN T_STK_MISCELLANEOUS TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A'
                                AND ISNULL(TSE.FPRICE,0)<>0 
                                UNION ALL                                
                                SELECT ISNULL(TSE.FCostPrice,0) AS FIOPRICE,TS.FCREATEDATE AS FDATE,
                                TSS.FMATERIALID AS FMATERIALID
                                FROM T_SCMS_ALLOTRECEIPTENTRY_f TSE
                                INNER JOIN T_SCMS_ALLOTRECEIPT TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A'
                                INNER JOIN T_SCMS_ALLOTRECEIPTENTRY TSS on TSS.FID=TSE.FID and TSS.FENTRYID=TSE.FENTRYID
                                AND ISNULL(TSE.FCostPrice,0)<>0
                                UNION ALL
                                SELECT ISNULL(TSE.FPRICE,0) AS FIOPRICE,TS.FCREATEDATE AS FDATE,
                                TSE.FMATERIALID AS FMATERIALID
                                FROM T_PRD_INSTOCKENTRY TSE
                                INNER JOIN T_PRD_INSTOCK TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A'
                                AND ISNULL(TSE.FPRICE,0)<>0
                                ) as a 
                                ) as result where rowid = 1
                            ";
            return sql;
        }
        /// <summary>
        /// 出库价格--出入最新价格
        /// </summary>
        /// <returns></returns>
        public string GetOutStockPriceSQL()
        {
            // Has the same shape over stock-out sources: sales out-stock cost price times exchange
            // rate, miscellaneous delivery price and production pick price. It applies the same
            // status and nonzero filters and keeps one latest row per material. The pick source
            // joins its _A table on entry id only.
            var sql = @"
                            select * from (
                                select ROW_NUMBER() over(partition by fmaterialId order by fdate desc) as rowid,FMATERIALID,FIOPRICE,FDATE from 
                                (
                                SELECT convert(decimal(23,10),ISNULL(TSEF.FCOSTPRICE,0)*ISNULL(TSF.FEXCHANGERATE,1)) AS FIOPRICE,TS.FCREATEDATE AS FDATE, 
                                TSE.FMATERIALID AS FMATERIALID
                                FROM T_SAL_OUTSTOCKENTRY TSE
                                INNER JOIN T_SAL_OUTSTOCKENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID
                                INNER JOIN T_SAL_OUTSTOCK TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A'
                                INNER JOIN T_SAL_OUTSTOCKFIN TSF ON TSE.FID=TSF.FID
                                AND ISNULL(TSEF.FCOSTPRICE,0)<>0
                                UNION ALL
                                SELECT ISNULL(TSE.FPRICE,0) AS FIOPRICE,TS.FCREATEDATE AS FDATE,
                                TSE.FMATERIALID AS FMATERIALID 
                                FROM T_STK_MISDELIVERYENTRY TSE
                                INNER JOIN T_STK_MISDELIVERY TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A'
                                AND ISNULL(TSE.FPRICE,0)<>0 
                                UNION ALL 
                                SELECT ISNULL(TSE.FPRICE,0) AS FIOPRICE,TS.FCREATEDATE AS FDATE,
                                TSE.FMATERIALID AS FMATERIALID 
                                FROM T_PRD_PICKMTRLDATA TSE
                                 INNER JOIN T_PRD_PICKMTRLDATA_A TSEA ON TSE.FENTRYID=TSEA.FENTRYID
                                 INNER JOIN T_PRD_PICKMTRL TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A'
                                 AND ISNULL(TSE.FPRICE,0)<>0
                                 ) as a
                                 ) as result where rowid = 1
                            ";
            return sql;
        }

        #endregion

        #region 计划价相关
        /// <summary>
        /// 期初加权平均价
        /// </summary>
        /// <returns></returns>
        public string GetQcAvgPriceSql()
        {
            // Computes the average as SUM(FAMOUNT)/SUM(FQTY) over balance rows with FENDINITKEY
            // '0'. It groups by material, accounting system, finance organization, policy, year,
            // period and stock organization. Example: amounts 100 and 50 over quantities 10 and 5
            // give 150/15 = 10. A zero quantity sum yields 0 instead of a division error. The
            // WHERE line is an SQL comment, so rows for every period come back. NEWID gives each
            // row a new FGUID on every run.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
                                SELECT NEWID() AS FGUID,
                                    CASE WHEN SUM(ISNULL(THIB.FQTY,0))=0 THEN 0 ELSE convert(decimal(23,10),SUM(THIB.FAMOUNT)/SUM(THIB.FQTY)) END AS FIOPRICE,
                                    SUM(THIB.FAMOUNT) AS FQCAMOUNT,
                                    THS.FMATERIALID,
                                    FACCTSYSTEMID,
                                    FFINORGID,
                                    FACCTPOLICYID,
                                    FYEAR,
                                    FPERIOD,
                                    FSTOCKORGID
                                    FROM T_HS_INIVSTOCKDIMENSION THS
                                    INNER JOIN T_HS_INIVBALANCE THIB ON THS.FENTRYID=THIB.FDIMEENTRYID AND THIB.FENDINITKEY='0'
                                    INNER JOIN T_HS_OUTACCTG THO ON THIB.FID=THO.FID
                                    INNER JOIN T_HS_CALDIMENSIONS TCH ON TCH.FDIMENSIONID=THO.FDIMENSIONID
                                    LEFT JOIN T_BD_LOTMASTER TBLM ON ISNULL(THS.FLOT,0)=TBLM.FLOTID
                                    --WHERE TCH.FACCTSYSTEMID={0} AND TCH.FFINORGID={1} AND TCH.FACCTPOLICYID = {2} AND THO.FYEAR={3} AND THO.FPERIOD={4} 
                                    GROUP BY  THS.FMATERIALID,
                                    FACCTSYSTEMID,
                                    FFINORGID,
                                    FACCTPOLICYID,
                                    FYEAR,
                                    FPERIOD,
                                    FSTOCKORGID
                                ");
            return sbSql.ToString();
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// Maps codes "1" to "4" to localized captions. Any other value, including null, falls to
        /// default and returns an empty string.
        /// </summary>
        protected string GetPriceSource(string value)
        {
            string PriceSource = string.Empty;
            switch (value)
            {
                case "1"://最新入库价
                    PriceSource = ResManager.LoadKDString("最新入库价", "016003000000198", PriceSourceSubSystem, new object[0]);
                    break;
                case "2"://最新出库价
                    PriceSource = ResManager.LoadKDString("最新出库价", "016003000000199", PriceSourceSubSystem, new object[0]);
                    break;
                case "3"://参考单价
                    PriceSource = ResManager.LoadKDString("参考单价", "016003000000200", PriceSourceSubSystem, new object[0]);
                    break;
                case "4"://期初加权平均价
                    PriceSource = ResManager.LoadKDString("期初加权平均价", "016003000000201", PriceSourceSubSystem, new object[0]);
                    break;
                default:
                    break;
            }
            return PriceSource;
        }

        /// <summary>
        /// Builds a KSQL timestamp literal such as {ts 'yyyy-MM-dd HH:mm:ss'}, using a 24-hour
        /// clock. Fractions of a second are dropped, so 14:05:07.900 becomes 14:05:07.
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }
        #endregion
    }
}
