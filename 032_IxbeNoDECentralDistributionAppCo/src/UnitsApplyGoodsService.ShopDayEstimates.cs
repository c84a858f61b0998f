/*
 * Builds and runs the SQL queries behind a shop's goods-ordering estimate. It gathers
 * point-of-sale amounts on sampled past days, forecast turnover between an apply date and an
 * arrival date, and per-material net consumption, in-transit and stock quantities. It also finds
 * materials that lack data on some sampled days. Three string helpers turn id collections and day
 * lists into parenthesized IN lists that are spliced into the SQL text, while dates, organization
 * ids and the locale go in as SqlParam values. Each query method stands alone and returns raw rows
 * or a dictionary, and GetMathQty rounds a quantity by precision and rounding mode.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public partial class UnitsApplyGoodsService : IUnitsApplyGoodsService
    {
        /// <summary>
        /// Reads the OrmKey field of each row and joins the values with commas, unquoted, so they
        /// suit numeric ids only. Ids 101 and 205 give "(101,205)". An empty collection returns ""
        /// rather than "()".
        /// </summary>
        public String ReturnKSQLStr(DynamicObjectCollection Dycol, string OrmKey)
        {
            List<string> strList = new List<string>();
            strList = Dycol.Select(o => (o[OrmKey]).ToString()).ToList();
            string strNums = "";
            strNums = string.Join(",", strList);
            if (strNums != "")
            {

                return "(" + strNums + ")";
            }

            return strNums;

        }
        /// <summary>
        /// Wraps each day string in single quotes, doubling any quote inside it, and brackets the
        /// whole list. Items a and b give "( 'a', 'b') ", and a single item a gives "( 'a') ". An
        /// empty list returns "". Entries are kept whole, unlike ReturnKSQLBillShopDayShort.
        /// </summary>
        public String ReturnKSQLBillShopDay(List<string> BillShopDay)
        {
            string strTime = "";



            for (int i = 0; i < BillShopDay.Count; i++)
            {
                if (i == 0)
                {
                    strTime += "( ";
                }
                strTime += "'" + (BillShopDay[i]).ToString().Replace("'", "''") + "'";
                if (i < BillShopDay.Count - 1)
                {
                    strTime += ", ";

                }
                if (i == BillShopDay.Count - 1)
                {
                    strTime += ") ";

                }
            }

            return strTime;
        }

        /// <summary>
        /// Works like ReturnKSQLBillShopDay but keeps only the first 10 characters of each entry.
        /// This matches CONVERT(VARCHAR(10), date, 120), which yields yyyy-mm-dd in the queries
        /// that compare against this list. Substring throws ArgumentOutOfRangeException for any
        /// entry shorter than 10 characters.
        /// </summary>
        public String ReturnKSQLBillShopDayShort(List<string> BillShopDay)
        {
            string strTime = "";



            for (int i = 0; i < BillShopDay.Count; i++)
            {
                if (i == 0)
                {
                    strTime += "( ";
                }
                strTime += "'" + (BillShopDay[i].Substring(0, 10)).ToString().Replace("'", "''") + "'";
                if (i < BillShopDay.Count - 1)
                {
                    strTime += ", ";

                }
                if (i == BillShopDay.Count - 1)
                {
                    strTime += ") ";

                }
            }

            return strTime;
        }

        /// <summary>
        /// ROUNDTYPE 1 rounds half away from zero, 2 rounds up and 3 rounds down, each at PRECISION
        /// decimal places; any other value returns 0. For 1.234 at precision 2, type 1 gives 1.23,
        /// type 2 gives ceiling(123.4)=124, so 1.24, and type 3 gives 1.23. Ceiling moves toward
        /// positive infinity, so -1.234 with type 2 gives -1.23.
        /// </summary>
        private decimal GetMathQty(decimal RequiredQty, int PRECISION, int ROUNDTYPE)
        {
            decimal reVal = 0;
            switch (ROUNDTYPE)
            {
                case 1:
                    reVal = Math.Round(RequiredQty, PRECISION, MidpointRounding.AwayFromZero);
                    break;
                case 2:
                    // Scales the value by 10^PRECISION so that whole-number Ceiling or Floor acts
                    // at the wanted decimal place, then divides back. Math.Pow returns a double,
                    // which is converted to decimal; past 28 places the conversion overflows.
                    Decimal reValP = Convert.ToDecimal(Math.Pow(10, PRECISION));
                    decimal ceils = Math.Ceiling(reValP * RequiredQty);
                    reVal = Convert.ToDecimal(ceils / reValP);
                    break;
                case 3:
                    Decimal reValF = Convert.ToDecimal(Math.Pow(10, PRECISION));
                    decimal floors = Math.Floor(reValF * RequiredQty);
                    reVal = Convert.ToDecimal(floors / reValF);
                    break;
            }
            return reVal;
        }

        /// <summary>
        /// Returns the id and localized name of every organization whose document status is 'C' and
        /// forbid status is 'A'.
        /// </summary>
        public DynamicObjectCollection GetORGANIZATIONS(Context ctx)
        {
            // The join to the _L table keeps the user's language only, so each organization
            // gives one row.
            string strSQL = "SELECT DISTINCT TOO.forgid,fname FROM T_ORG_ORGANIZATIONS TOO INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON TOO.forgid = TOOL.forgid AND TOOL.FLOCALEID = @LOCALEID " +
                "WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ;";
            var strObj = DBUtils.ExecuteDynamicObject(ctx, strSQL, null, null, CommandType.Text, new SqlParam("@LOCALEID", KDDbType.Int32, ctx.UserLocale.LCID));
            return strObj;
        }

        /// <summary>
        /// Returns, per shop, the POS sales on the listed business days (usedTomalamt) and the
        /// forecast turnover dated between the two dates (estimateTomalamt). Each UNION branch
        /// fills one column and puts 0 in the other, and the outer GROUP BY adds them into one row
        /// per shop. Shop 5 with sales 300 and estimate 450 yields (5,300,0) and (5,0,450), which
        /// become (5,300,450).
        /// </summary>
        public DynamicObjectCollection GetEstimateAmount(Context ctx,DateTime ApplyGoodsTime, DateTime NextArrivalGoodsDate, List<String> BillShopDay, DynamicObjectCollection Organization)
        {
            var strTime = ReturnKSQLBillShopDay(BillShopDay);
            // Organization rows must carry an FOrganization_Id field, and the resulting list is
            // used in both branches of the UNION.
            var strWhereOrg = ReturnKSQLStr(Organization, "FOrganization_Id");
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("/*dialect*/  ");
            stb.AppendLine(" SELECT T.FORGID AS FSHOPID,TOOL.FNAME,SUM(usedTomalamt) AS usedTomalamt,SUM(estimateTomalamt) AS estimateTomalamt from( ");
            stb.AppendLine(" SELECT TDP.FORGID,ISNULL(SUM(FAMOUNT),0) AS usedTomalamt,0 AS estimateTomalamt");
            stb.AppendLine(" FROM T_TALNOVEL_POSSalesBill TDP ");
            stb.AppendLine(" INNER JOIN T_TALNOVEL_POSSalesBillEntry TDPE ON TDPE.FID = TDP.FID ");
            stb.AppendLine(" WHERE TDP.FISENDDAY = 1 AND TDP.FDOCUMENTSTATUS = 'C' ");
            // The day list keeps full strings here, so each entry is compared against
            // FBUSINESSDATE as written.
            stb.AppendLine(" AND TDP.FBUSINESSDATE IN " + strTime);
            stb.AppendLine(" AND TDP.FORGID IN " + strWhereOrg);
            stb.AppendLine(" GROUP BY TDP.FORGID ");

            stb.AppendLine(" UNION select TDE.FOrgId,0 AS usedTomalamt,ISNULL(SUM(festimateAmount),0) AS estimateTomalamt FROM  T_DE_EstimateTurnover TDE ");
            stb.AppendLine(" INNER JOIN T_DE_EstimateTurnoverentry TDEE  ON TDEE.Fid = TDE.FID ");

            // FDATASOURCE <> 1 leaves out forecast bills whose data source is 1.
            stb.AppendLine(" where TDE.fbillstatus = 'C' AND TDE.fcancelstatus = 'A' AND TDE.FDATASOURCE <> 1 AND TDE.FOrgId IN " + strWhereOrg);
            stb.AppendLine(" AND TDEE.festimatedate between @APPLYDATE and @ARRIVALDATE");
            stb.AppendLine(" GROUP BY TDE.FOrgId ) T");
            // Shops whose organization is not forbid status 'A', or that have no name in the
            // user's locale, drop out of the result.
            stb.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS TOO ON T.FORGID = TOO.FORGID AND TOO.FFORBIDSTATUS = 'A'  ");
            stb.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON TOOL.FORGID = TOO.FORGID AND TOOL.FLOCALEID = @LOCALEID ");
            stb.AppendLine(" GROUP BY T.FORGID,TOOL.FNAME");
            List<SqlParam> sqlParams = new List<SqlParam>()
            {
                new SqlParam("@APPLYDATE", KDDbType.DateTime, ApplyGoodsTime),
                new SqlParam("@ARRIVALDATE", KDDbType.DateTime, NextArrivalGoodsDate),
                new SqlParam("@LOCALEID", KDDbType.Int32, ctx.UserLocale.LCID)
            };
            var result = DBUtils.ExecuteDynamicObject(ctx, stb.ToString(), null, null, CommandType.Text, sqlParams.ToArray());

            return result;
        }

        //获得物料分析数据
        public DynamicObjectCollection GetEstimateMaterial(Context ctx,List<String> BillShopDay, string Orgid, DateTime ApplyGoodsDate, DateTime ArrivalGoodsDate, List<long> listmaterialGroupId)
        {
            //这里面是以日期为基础 去算
            var strTime = ReturnKSQLBillShopDayShort(BillShopDay);
            // Returns, per material of the current organization, the net consumption on the
            // sampled days, the quantity still in transit to the shop, safety stock and on-hand
            // stock. It only returns materials with positive consumption.
            StringBuilder stb = new StringBuilder();



            // Net consumption per material is the MatCust fbaseqty minus count gains plus count
            // losses. For example, 10 used, 3 gained and 1 lost gives 8. The consumption branches
            // only count materials listed in T_DEBD_MaterialDining with rack status 'A'.
            // In-transit is shipped minus received base quantity on outstock bills received by the
            // shop between the apply and arrival dates. Stock is inventory with status id 10000.
            // Rows are mapped to master ids, then back to the current organization's material
            // rows.
            stb.Append($@"/*dialect*/
              SELECT * FROM(   
                 SELECT TBM.FMATERIALID,SUM(baseqty) as baseqty,SUM(inwaybaseqty) as inwaybaseqty,SUM(FSAFESTOCK) as FSAFESTOCK,SUM(stockbaseqty) as stockbaseqty FROM( 
                     SELECT TBM.FMASTERID,baseqty,inwaybaseqty,FSAFESTOCK,stockbaseqty FROM( 
                         SELECT FMATERIALID,SUM(qty) AS baseqty,SUM(inwayqty) AS inwaybaseqty,SUM(FSAFESTOCK) AS FSAFESTOCK ,SUM(stockqty) AS stockbaseqty FROM( 
                             SELECT FMATERIALID,SUM(BOMTOTALQTY) AS qty,0 AS inwayqty,0 AS FSAFESTOCK ,0 AS stockqty FROM( 
                                 SELECT TDMD.FMATERIALID,fbaseqty AS BOMTOTALQTY 
                                 FROM T_SP_MATCUSTDATA TSMD 
                                 INNER JOIN T_SP_MatCust TSM ON TSM.FID = TSMD.FID AND TSM.FDOCUMENTSTATUS = 'C' AND TSM.FCANCELSTATUS = 'A' 
                                 INNER JOIN T_DEBD_MaterialDining TDMD ON TDMD.FMATERIALID = TSMD.FMATERIALID AND TDMD.FRACKSTATUS = 'A'
                                 AND FStockOrgId = @FORGID
                                 AND CONVERT(VARCHAR(10),TSM.FDATE,120) IN {strTime}
                                UNION ALL select TSSGE.FMATERIALID ,-FBASEGAINQTY AS BOMTOTALQTY 
                                 FROM T_STK_STKCOUNTGAIN TSSG
                                 INNER JOIN T_STK_STKCOUNTGAINENTRY TSSGE ON TSSGE.FID = TSSG.FID 
                                 INNER JOIN T_DEBD_MaterialDining TDMD ON TDMD.FMATERIALID = TSSGE.FMATERIALID AND TDMD.FRACKSTATUS = 'A'
                                 WHERE TSSG.fdocumentStatus = 'C'
                                 AND TSSG.FSTOCKORGID = @FORGID
                                 AND CONVERT(VARCHAR(10),TSSG.FDATE,120) IN {strTime}
                                UNION ALL select TSSLE.FMATERIALID ,FBASELOSSQTY AS BOMTOTALQTY 
                                 FROM T_STK_STKCOUNTLOSS TSSL
                                 INNER JOIN  T_STK_STKCOUNTLOSSENTRY TSSLE ON TSSLE.FID = TSSL.FID
                                 INNER JOIN T_DEBD_MaterialDining TDMD ON TDMD.FMATERIALID = TSSLE.FMATERIALID AND TDMD.FRACKSTATUS = 'A'
                                 WHERE TSSL.fdocumentStatus = 'C'
                                 AND TSSL.FSTOCKORGID = @FORGID
                                 AND CONVERT(VARCHAR(10),TSSL.FDATE,120) IN {strTime}
                                 ) T GROUP BY FMATERIALID 
                           UNION ALL 
                              SELECT FMATERIALID,0 AS qty, SUM(FBaseUnitQty -  FBaseRealRecQty ) inwayqty,0 AS FSAFESTOCK ,0 AS stockqty
                             FROM  T_SAL_OUTSTOCK TSO 
                             INNER JOIN (SELECT TSOE.FID,FMATERIALID,FBaseUnitQty, FBaseRealRecQty  FROM T_SAL_OUTSTOCKENTRY TSOE 
                             INNER JOIN T_SAL_OUTSTOCKENTRY_R TSOER ON TSOE.FENTRYID = TSOER.FENTRYID  ) T ON TSO.FID = T.FID
                             WHERE FDATE >= @APPLYDATE AND FDATE <= @ARRIVALDATE
                             AND FRECORGID = @FORGID
                             AND FBaseUnitQty > FBaseRealRecQty  AND FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' GROUP BY FMATERIALID 
                           UNION ALL 
                             SELECT TBM.FMATERIALID,0 AS qty,0 AS inwayqty,TBMS.FSAFESTOCK ,SUM(TSI.FBASEQTY) stockqty
                             FROM t_stk_inventory TSI 
                             INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID AND TBM.FFORBIDSTATUS = 'A' AND TBM.FDOCUMENTSTATUS = 'C' 
                              AND TBM.FUSEORGID = @FORGID
                             INNER JOIN T_BD_MATERIALSTOCK TBMS ON TBM.FMASTERID = TBMS.FMATERIALID 
                             WHERE TSI.FSTOCKSTATUSID = 10000 AND FSTOCKORGID = @FORGID
                             GROUP BY TBM.FMATERIALID,TBMS.FSAFESTOCK 
                         ) ST GROUP BY FMATERIALID   
                     ) SST 
                    INNER JOIN t_bd_material TBM ON SST.FMATERIALID = TBM.FMATERIALID AND TBM.FFORBIDSTATUS = 'A' AND TBM.FDOCUMENTSTATUS = 'C' ");
            // The group filter joins the ON clause of the material join, and an empty list means
            // every group is kept.
            if (listmaterialGroupId.Count > 0)
            {
                stb.AppendLine($"AND TBM.FMATERIALGROUP in ({string.Join(",", listmaterialGroupId)}) ");
            }

            // The inner filter keeps materials with consumption or in-transit quantity, but the
            // final WHERE keeps only those with baseqty > 0.
            stb.AppendLine($@"WHERE baseqty > 0 OR inwaybaseqty > 0 
                 ) SSST 
             INNER JOIN t_bd_material TBM ON SSST.FMASTERID = TBM.FMASTERID  AND TBM.FUSEORGID = @FUSEORGID
             AND TBM.FFORBIDSTATUS = 'A' AND TBM.FDOCUMENTSTATUS = 'C'
             GROUP BY FMATERIALID ) SSSST WHERE baseqty > 0
             ORDER BY FMATERIALID;");

            // Orgid is a string bound as Int64 for the shop, while @FUSEORGID is the logged-in
            // organization whose material rows are returned.
            List<SqlParam> sqlParams = new List<SqlParam>()
            {
                new SqlParam("@FORGID", KDDbType.Int64,Orgid),
                new SqlParam("@APPLYDATE", KDDbType.DateTime,ApplyGoodsDate),
                new SqlParam("@ARRIVALDATE", KDDbType.DateTime,ArrivalGoodsDate),
                new SqlParam("@FUSEORGID",KDDbType.Int64, ctx.CurrentOrganizationInfo.ID)
            };
            var result = DBUtils.ExecuteDynamicObject(ctx, stb.ToString(),null, null, CommandType.Text, sqlParams.ToArray());
            return result;
        }

        /// <summary>
        /// Sums each forecast amount times its FSAFEPARAM per shop for entries dated between the
        /// two dates. Keys are the organization id as a string. When there are no rows the method
        /// returns null, not an empty dictionary. listShopId must hold at least one id, since it is
        /// spliced as-is into the IN clause.
        /// </summary>
        public Dictionary<String,decimal> GetEstimateAmountInfo(Context ctx, List<Int64> listShopId, DateTime ApplyGoodsTime, DateTime NextArrivalGoodsDate)
        {
            Dictionary<String, decimal> dic = null;
            StringBuilder stb = new StringBuilder();

            stb.AppendLine(" select TDE.forgid,SUM(TDEE.festimateAmount*TDEE.FSAFEPARAM) as amount");
            stb.AppendLine(" FROM  T_DE_EstimateTurnover TDE  ");
            stb.AppendLine(" INNER JOIN T_DE_EstimateTurnoverentry TDEE  ON TDEE.Fid = TDE.FID  ");
            stb.AppendLine(" where TDE.fbillstatus = 'C' AND TDE.fcancelstatus = 'A' AND TDE.FDATASOURCE <> 1 ");
            // BETWEEN includes both ends, and the comparison uses the full date-time values of the
            // parameters.
            stb.AppendLine(" AND TDEE.festimatedate BETWEEN @APPLYDATE and @ARRIVALDATE");
            stb.AppendLine($" AND TDE.forgid in ({string.Join(",", listShopId)})");
            stb.AppendLine(" GROUP BY TDE.forgid ");
            List<SqlParam> sqlParams = new List<SqlParam>()
            {
                new SqlParam("@APPLYDATE", KDDbType.DateTime, ApplyGoodsTime),
                new SqlParam("@ARRIVALDATE", KDDbType.DateTime, NextArrivalGoodsDate)
            };
            var dyocl = DBUtils.ExecuteDynamicObject(ctx, stb.ToString(), null, null, CommandType.Text, sqlParams.ToArray());
            if (dyocl.Count > 0)
            {
                // GROUP BY forgid makes each key unique, which ToDictionary requires; a repeated
                // key would throw.
                dic = dyocl.ToDictionary(x => (x["forgid"]).ToString(), x => Convert.ToDecimal(x["amount"]));
            }
            return dic;
        }

        //获得门店有新物料的情况
        public DynamicObjectCollection GetNewMaterialInfo(Context ctx, List<String> BillShopDay, string Orgid)
        {
            // Finds materials whose net consumption is positive on fewer of the sampled days than
            // the list holds. It then returns each such material with every day on which it has
            // any consumption or count record. With 7 days listed, a material positive on 4 of
            // them has num 4 < 7 and is returned.
            string strDay = ReturnKSQLBillShopDayShort(BillShopDay);
            // iDay counts list entries, so a day listed twice raises the threshold without adding
            // a matchable day.
            var iDay = BillShopDay.Count();
            StringBuilder unionSql = new StringBuilder();
            StringBuilder querySql = new StringBuilder();
            // This fragment has no opening parenthesis and ends with ") st INNER JOIN", so each
            // query that uses it must supply the "FROM(" before it. It is reused by both queries
            // below.
            unionSql.AppendLine(" SELECT FMATERIALID,fbaseqty AS BOMTOTALQTY,CONVERT(VARCHAR(10),TSM.FDATE,120) AS haveInfoDay ");
            unionSql.AppendLine(" FROM T_SP_MATCUSTDATA TSMD ");
            unionSql.AppendLine(" INNER JOIN T_SP_MatCust TSM ON TSM.FID = TSMD.FID AND TSM.FDOCUMENTSTATUS = 'C' AND TSM.FCANCELSTATUS = 'A' ");
            unionSql.AppendLine(" AND FStockOrgId = @FORGID");
            unionSql.AppendLine(" AND CONVERT(VARCHAR(10),TSM.FDATE,120) IN " + strDay);
            unionSql.AppendLine(" UNION ALL select FMATERIALID ,-FBASEGAINQTY AS BOMTOTALQTY,CONVERT(VARCHAR(10),TSSG.FDATE,120) AS haveInfoDay ");
            unionSql.AppendLine(" FROM T_STK_STKCOUNTGAIN TSSG, T_STK_STKCOUNTGAINENTRY TSSGE ");
            unionSql.AppendLine(" WHERE TSSG.fid = TSSGE.fid AND TSSG.fdocumentStatus = 'C'");
            unionSql.AppendLine(" AND TSSG.FSTOCKORGID = @FORGID");
            unionSql.AppendLine(" AND CONVERT(VARCHAR(10),TSSG.FDATE,120) IN " + strDay);
            unionSql.AppendLine(" UNION ALL  select FMATERIALID ,FBASELOSSQTY AS BOMTOTALQTY,CONVERT(VARCHAR(10),TSSL.FDATE,120) AS haveInfoDay");
            unionSql.AppendLine(" FROM T_STK_STKCOUNTLOSS TSSL, T_STK_STKCOUNTLOSSENTRY TSSLE ");
            unionSql.AppendLine(" WHERE TSSL.fid = TSSLE.fid AND TSSL.fdocumentStatus = 'C'");
            unionSql.AppendLine(" AND TSSL.FSTOCKORGID = @FORGID");
            unionSql.AppendLine(" AND CONVERT(VARCHAR(10),TSSL.FDATE,120) IN " + strDay);
            unionSql.AppendLine(" ) st INNER JOIN t_bd_material TBM ON st.FMATERIALID = TBM.FMATERIALID AND TBM.FFORBIDSTATUS = 'A' AND TBM.FDOCUMENTSTATUS = 'C' ");

            querySql.AppendLine("/*dialect*/ ");
            querySql.AppendLine(" SELECT FMATERIALID FROM ( ");
            querySql.AppendLine(" SELECT FMATERIALID,COUNT(haveInfoDay) AS num FROM ( ");
            querySql.AppendLine(" SELECT TBM.FMASTERID,haveInfoDay,SUM(BOMTOTALQTY) AS qty FROM( ");
            querySql.Append(unionSql.ToString());
            querySql.AppendLine(" GROUP BY TBM.FMASTERID,haveInfoDay ) sst ");
            // The current organization id is written into the text as a number, mapping master ids
            // back to that organization's material rows.
            querySql.AppendLine(@" INNER JOIN t_bd_material TBM ON sst.FMASTERID = TBM.FMASTERID  AND TBM.FUSEORGID =" + ctx.CurrentOrganizationInfo.ID);
            querySql.AppendLine(" WHERE qty > 0 ");
            querySql.AppendLine(" GROUP BY FMATERIALID ) ssst ");
            // num counts the days with positive net quantity per material, and materials present
            // on every listed day are excluded.
            querySql.AppendLine(" WHERE num < " + iDay + "");
            SqlParam[] sqlParams = new SqlParam[] { new SqlParam("@FORGID", KDDbType.Int64, Orgid) };
            //最终的数据是这个
            var Dya = DBUtils.ExecuteDynamicObject(ctx, querySql.ToString(), null, null, CommandType.Text, sqlParams);
            //没有的时候返回空
            if (Dya.Count() == 0)
            {
                // An empty first result is returned as-is, which also keeps the next step from
                // building an empty IN list.
                return Dya;
            }
            //这里表示不为空
            var strMat = ReturnKSQLStr(Dya, "FMATERIALID");
            querySql.Clear();
            querySql.AppendLine("/*dialect*/ ");
            querySql.AppendLine(" SELECT FMATERIALID,haveInfoDay FROM(");
            // DISTINCT gives one row per material and day. This query does not filter on qty, so
            // days with zero or negative net quantity also appear.
            querySql.AppendLine(" SELECT DISTINCT TBM.FMASTERID,haveInfoDay FROM(");

            querySql.AppendLine(unionSql.ToString());
            querySql.AppendLine(@" ) sst INNER JOIN t_bd_material TBM ON sst.FMASTERID = TBM.FMASTERID  AND TBM.FUSEORGID =" + ctx.CurrentOrganizationInfo.ID);
            querySql.AppendLine($" where FMATERIALID in {strMat} ");
            querySql.AppendLine(" Order BY FMATERIALID ");
            // The same parameter array is reused because the fragment again needs only @FORGID.
            var DyaHaveInfo = DBUtils.ExecuteDynamicObject(ctx, querySql.ToString(), null, null, CommandType.Text, sqlParams);

            //返回表是包含涉及到日期的。
            return DyaHaveInfo;
        }

        /// <summary>
        /// Returns the shop's end-of-day POS sales total per business day, keyed by a yyyy-mm-dd
        /// string. Days with no matching bill give no row. The IN list holds 10-character day
        /// strings compared directly with FBUSINESSDATE, whereas GetEstimateAmount passes the full
        /// strings.
        /// </summary>
        public DynamicObjectCollection GetHistoryDayAmount(Context ctx, List<String> BillShopDay,string Orgid)
        {
            var strDay = ReturnKSQLBillShopDayShort(BillShopDay);
            StringBuilder stb = new StringBuilder();
            stb.Append($@"/*dialect*/SELECT CONVERT(VARCHAR(10),TDP.FBUSINESSDATE,120) BUSINESSDATE,SUM(TDPE.FAMOUNT) AMT 
                FROM T_TALNOVEL_POSSalesBill TDP 
                INNER JOIN T_TALNOVEL_POSSalesBillEntry TDPE ON TDPE.FID = TDP.FID 
                WHERE TDP.FISENDDAY = 1 AND TDP.FDOCUMENTSTATUS = 'C' 
                AND TDP.FBUSINESSDATE IN {strDay}
                AND TDP.FORGID = @FORGID
                GROUP BY CONVERT(VARCHAR(10),TDP.FBUSINESSDATE,120) ;");

            SqlParam[] sqlParams = new SqlParam[] { new SqlParam("@FORGID", KDDbType.Int64, Orgid) };
            var result = DBUtils.ExecuteDynamicObject(ctx, stb.ToString(), null, null, CommandType.Text, sqlParams);
            return result;
        }

    }
}
