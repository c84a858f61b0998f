/*
 * Looks up one current purchase price per material, so an estimated unit price can be filled in
 * when batch-entered dining costs are pushed down to estimated receipts. GetPriceFromPriceList
 * builds one SQL statement. It gathers approved, enabled price-list entries that are valid today
 * from two routes: lists used by, and lists issued to, a member organization of the given
 * accounting system, organization and policy. It then ranks the entries per material and keeps the
 * top one. The rows come straight back from the database call as a DynamicObjectCollection.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.FIN.HS.Contracts;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.FIN.HS.App.Core
{
    /// <summary>
    /// 餐饮成本批量录入-下推估价入库单时自动延展估价单价-扩展服务
    /// </summary>
    public class BatchEstimateExpandService : IBatchEstimateExpandService
    {
        /// <summary>
        /// 从采购价目表获取价格
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="materialIds">物料ID列表</param>
        /// <param name="acctgSystemID">核算体系ID</param>
        /// <param name="acctgOrgID">核算组织ID</param>
        /// <param name="acctPolicyID">会计政策ID</param>
        public DynamicObjectCollection GetPriceFromPriceList(Context ctx, List<int> materialIds, long acctgSystemID, long acctgOrgID, long acctPolicyID)
        {
            // FMATERIALID in the result is the material master ID (TM.FMASTERID), paired with the
            // entry's unit, the material's base unit and the price; a material with no qualifying
            // entry yields no row at all.
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(" SELECT FMATERIALID ,");
            sqlBuilder.AppendLine("        FUNITID ,");
            sqlBuilder.AppendLine("        FBASEUNITID ,");
            sqlBuilder.AppendLine("        FPRICE");
            // ROW_NUMBER restarts for each material and orders by FPriority, then by newest
            // FCREATEDATE, so the outer rowno = 1 keeps one row per material. Example: an older
            // list with priority 0 beats a newer list with priority 1; between two priority-1
            // lists the later-created one wins.
            sqlBuilder.AppendLine(" FROM   ( SELECT    ROW_NUMBER() OVER ( PARTITION BY FMATERIALID ORDER BY FPriority, FCREATEDATE DESC ) AS rowno ,");
            sqlBuilder.AppendLine("                    FMATERIALID ,");
            sqlBuilder.AppendLine("                    FUNITID ,");
            sqlBuilder.AppendLine("                    FBASEUNITID ,");
            sqlBuilder.AppendLine("                    FPRICE ");
            sqlBuilder.AppendLine("          FROM      ( SELECT    tm.FMASTERID AS FMATERIALID ,");
            sqlBuilder.AppendLine("                                FUNITID ,");
            sqlBuilder.AppendLine("                                BM.FBASEUNITID ,");
            sqlBuilder.AppendLine("                                FPRICE ,");
            // FPriority is 0 only when the list's FDEFPRICELISTID is '1', which sorts such lists
            // ahead of all others.
            sqlBuilder.AppendLine("                                CASE WHEN PL.FDEFPRICELISTID = '1' THEN 0");
            sqlBuilder.AppendLine("                                     ELSE 1");
            sqlBuilder.AppendLine("                                END AS FPriority ,");
            sqlBuilder.AppendLine("                                pL.FCREATEDATE");
            sqlBuilder.AppendLine("                      FROM      T_PUR_PRICELIST PL");
            sqlBuilder.AppendLine("                                INNER JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID");
            sqlBuilder.AppendLine("                                INNER JOIN T_BD_MATERIAL TM ON PLE.FMATERIALID = TM.FMATERIALID");
            sqlBuilder.AppendLine("                                INNER JOIN T_BD_MATERIALBASE BM ON BM.FMATERIALID=TM.FMATERIALID");
            // This first branch matches the list's use organization against the member
            // organizations of accounting-system entries filtered by the three IDs below.
            sqlBuilder.AppendLine("                                INNER JOIN T_ORG_ACCTSYSDETAIL D ON D.FSUBORGID = PL.FUSEORGID");
            sqlBuilder.AppendLine("                                INNER JOIN T_ORG_ACCTSYSENTRY E ON D.FENTRYID = E.FENTRYID");
            // The material IDs arrive as the @FID integer-table parameter and are matched to the
            // master ID. AppendFormat adds no line break, so the leading spaces of the next
            // fragment are what keep the SQL tokens apart, here and on every other AppendFormat
            // line.
            sqlBuilder.AppendFormat("                              INNER JOIN table(fn_StrSplit(@FID, ',', 1)) M ON M.FID=TM.FMASTERID");
            sqlBuilder.AppendLine("                      WHERE     PL.FDOCUMENTSTATUS = 'C'");
            sqlBuilder.AppendLine("                                AND PL.FFORBIDSTATUS = 'A'");
            // The system, organization and policy IDs are longs formatted straight into the SQL
            // text, not passed as parameters.
            sqlBuilder.AppendFormat("                              AND E.FACCTSYSTEMID = {0}", acctgSystemID);
            sqlBuilder.AppendFormat("                              AND E.FMAINORGID = {0}", acctgOrgID);
            sqlBuilder.AppendFormat("                              AND E.FACCTPOLICYLST = {0}", acctPolicyID);
            // The window includes the effective date and excludes the expiry date, so an entry
            // expiring today is already skipped.
            sqlBuilder.AppendLine("                             	  AND CURDATE( ) >= PLE.FEFFECTIVEDATE AND CURDATE( ) < PLE.FEXPIRYDATE");

            // UNION ALL keeps duplicates, so a list reached by both branches can appear twice; the
            // ranking still returns one row per material.
            sqlBuilder.AppendLine("                      UNION ALL");
            sqlBuilder.AppendLine("                      SELECT    tm.FMASTERID AS FMATERIALID ,");
            sqlBuilder.AppendLine("                                FUNITID ,");
            sqlBuilder.AppendLine("                                BM.FBASEUNITID ,");
            sqlBuilder.AppendLine("                                FPRICE ,");
            sqlBuilder.AppendLine("                                CASE WHEN PL.FDEFPRICELISTID = '1' THEN 0");
            sqlBuilder.AppendLine("                                     ELSE 1");
            sqlBuilder.AppendLine("                                END AS FPriority ,");
            sqlBuilder.AppendLine("                                pL.FCREATEDATE");
            sqlBuilder.AppendLine("                      FROM      T_PUR_PRICELIST PL");
            sqlBuilder.AppendLine("                                INNER JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID");
            // This second branch reaches lists through their issue records, matching the issue
            // organization instead of the use organization; all other filters repeat the first
            // branch.
            sqlBuilder.AppendLine("                                INNER JOIN T_PUR_PRICELIST_ISSUE ISSUE ON PL.FID = ISSUE.FID");
            sqlBuilder.AppendLine("                                INNER JOIN T_BD_MATERIAL TM ON PLE.FMATERIALID = TM.FMATERIALID");
            sqlBuilder.AppendLine("                                INNER JOIN T_BD_MATERIALBASE BM ON BM.FMATERIALID=TM.FMATERIALID");
            sqlBuilder.AppendLine("                                INNER JOIN T_ORG_ACCTSYSDETAIL D ON D.FSUBORGID = ISSUE.FISSUEORGID");
            sqlBuilder.AppendLine("                                INNER JOIN T_ORG_ACCTSYSENTRY E ON D.FENTRYID = E.FENTRYID");
            sqlBuilder.AppendFormat("                              INNER JOIN table(fn_StrSplit(@FID, ',', 1)) M ON M.FID=TM.FMASTERID");
            sqlBuilder.AppendLine("                      WHERE     PL.FDOCUMENTSTATUS = 'C'");
            sqlBuilder.AppendLine("                                AND PL.FFORBIDSTATUS = 'A'");
            sqlBuilder.AppendFormat("                              AND E.FACCTSYSTEMID = {0}", acctgSystemID);
            sqlBuilder.AppendFormat("                              AND E.FMAINORGID = {0}", acctgOrgID);
            sqlBuilder.AppendFormat("                              AND E.FACCTPOLICYLST = {0}", acctPolicyID);
            sqlBuilder.AppendLine("                                AND CURDATE( ) >= PLE.FEFFECTIVEDATE AND CURDATE( ) < PLE.FEXPIRYDATE");


            sqlBuilder.AppendLine("                    ) A");
            sqlBuilder.AppendLine("        ) N");
            sqlBuilder.AppendLine(" WHERE  n.rowno = 1");

            SqlParam[] parameters =
            {
                new SqlParam("@FID", KDDbType.udt_inttable, materialIds.ToArray()),
            };
            return DBUtils.ExecuteDynamicObject(ctx, sqlBuilder.ToString(), null, null, CommandType.Text, parameters);
        }
    }
}
