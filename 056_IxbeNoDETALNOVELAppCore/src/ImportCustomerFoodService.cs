/*
 * Creates custom-dish cost card headers from till sales lines and rebuilds sales-bill material
 * rows from such a card. ImportCustomerFood sends one batch that inserts a header for each new
 * custom dish line and then flags those lines as imported. UpdatePOSSalesBillData works on SQL
 * Server only. It replaces a card's material rows on the matching sales bills inside a
 * transaction, staging them in POS_MIDDLETABLESALESMATERIAL. Both methods turn any exception into
 * a false return.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using System.Text;
using IxbeNo.DE.TALNOVEL.Contracts;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 导入自建食品成本服务实现类
    /// </summary>
    public class ImportCustomerFoodService : IImportCustomerFoodService
    {
        /// <summary>
        /// Returns true once the batch has run and false on any exception; the exception itself is
        /// discarded.
        /// </summary>
        public bool ImportCustomerFood(Context ctx)
        {
            SaveService store = new SaveService();
            StringBuilder strSql = new StringBuilder();

            try
            {
                #region 导入自建食品成本卡
                //1.插入自建食品成本卡表头数据
                strSql.AppendLine(" INSERT INTO T_DEFIN_CustomCostCard( ");
                strSql.AppendLine(" FID, FMASTERID, FFOODNAME, FDATE, FFOODNUMBER, FCARDSTATUS,  ");
                strSql.AppendLine(" FSALEORGID, FCREATEORGID, FUSEORGID, FORDERID, FFOODKINDID, FDEPTID, ");
                strSql.AppendLine(" FDOCUMENTSTATUS, FFORBIDSTATUS");
                // These two lines are SQL comments, each ended by its line break, so their columns
                // are not part of the insert.
                strSql.AppendLine(" --FNUMBER, FDOCUMENTSTATUS, FFORBIDSTATUS, FCREATORID, FCREATEDATE, ");
                strSql.AppendLine(" --FMODIFIERID, FMODIFYDATE, FAPPROVERID, FAPPROVERDATE, FFORBIDDERID, FFORBIDDATE ");
                strSql.AppendLine(" ) ");
                // New ids continue from the current maximum FID plus a row number ordered by order
                // id. If the table is empty or its maximum is 0, they start from 100000. Example:
                // with a maximum of 100050 and three new lines, the ids are 100051 to 100053.
                strSql.AppendLine(" SELECT (SELECT CASE WHEN ISNULL(MAX(FID),0) = 0 THEN 100000 ELSE MAX(FID) END AS FID FROM T_DEFIN_CustomCostCard) + ROW_NUMBER() OVER(ORDER BY ORDERID ASC) AS FID,");
                // The order id fills both FMASTERID and FORDERID, and the shop fills the sale,
                // create and use organisations. Each card starts with status 'B', document status
                // 'Z' and forbid status 'A'.
                strSql.AppendLine(" TPBF.ORDERID, TPBF.FOODNAME, TPBF.ORDERTIME, TPBF.FOODID, 'B' AS FCARDSTATUS,  ");
                strSql.AppendLine(" TPBF.FSHOPID AS FSALEORGID, TPBF.FSHOPID AS FCREATEORGID, TPBF.FSHOPID AS FUSEORGID, TPBF.ORDERID,");
                strSql.AppendLine(" PFD.KINDNO, PFK.DEPTID,");
                strSql.AppendLine(" 'Z', 'A' ");
                strSql.AppendLine(" FROM POS_BILLFOOD TPBF ");
                // Left joins keep lines whose food or kind definition is missing; their kind and
                // department then come out null.
                strSql.AppendLine(" LEFT JOIN POS_FoodDEF PFD ON TPBF.FOODID = PFD.FOODID");
                strSql.AppendLine(" LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
                // Together with the IS NULL test below, this join skips any line whose order and
                // shop already have a card, so reruns do not add duplicate headers.
                strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TCCB ON TCCB.FORDERID = TPBF.ORDERID AND TCCB.FSALEORGID = TPBF.FSHOPID ");
                strSql.AppendLine(" WHERE TPBF.ISUSERDEFINE = 1 AND TPBF.ISIMPORTCUSTCOSTCARD = 0 ");
                strSql.AppendLine(" AND TCCB.FORDERID IS NULL ");
                //2.更新POS点单食品的已导入成本卡标识
                strSql.AppendLine(" UPDATE POS_BILLFOOD AS TPBF SET( ");
                strSql.AppendLine(" ISIMPORTCUSTCOSTCARD ");
                strSql.AppendLine(" ) ");
                strSql.AppendLine(" = ");
                strSql.AppendLine(" ( ");
                // The subquery is tied to the till line by order and shop, and the outer filter
                // limits the update to custom dishes not yet flagged that have a card.
                strSql.AppendLine(" SELECT DISTINCT 1 FROM T_DEFIN_CustomCostCard AS TCCB");
                strSql.AppendLine(" WHERE TCCB.FORDERID = TPBF.ORDERID AND TCCB.FSALEORGID = TPBF.FSHOPID ");
                strSql.AppendLine(" ) ");
                strSql.AppendLine(" WHERE TPBF.ISUSERDEFINE = 1 AND TPBF.ISIMPORTCUSTCOSTCARD = 0 ");
                strSql.AppendLine(" AND EXISTS (SELECT 1 FROM T_DEFIN_CustomCostCard AS TCCB2 WHERE TCCB2.FORDERID = TPBF.ORDERID AND TCCB2.FSALEORGID = TPBF.FSHOPID) ");
                #endregion

                DBUtils.Execute(ctx, strSql.ToString());

                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// 自建食品成本卡反审核时，重新计算POS销售单的物料明细（仅SQL Server）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public bool UpdatePOSSalesBillData(Context ctx, long FID)
        {
            StringBuilder strSql = new StringBuilder();

            try
            {
                #region 自建食品成本卡反月结
                // On any other database type nothing runs and the method still returns true.
                if (ctx.DatabaseType == DatabaseType.MS_SQL_Server)
                {
                    strSql.AppendLine("/*dialect*/");
                    // The block runs only if at least one sales bill for this card's shop and
                    // order has material rows with FRELATEDQTY null or 0, or has no material rows
                    // at all; the left join then yields null.
                    strSql.AppendLine("IF (");
                    strSql.AppendLine("   SELECT COUNT(0) ");
                    strSql.AppendLine("   FROM T_TALNOVEL_POSSalesBill S  ");
                    strSql.AppendLine("   INNER JOIN T_TALNOVEL_POSSalesBillEntry SE ON SE.FID = S.FID  ");
                    strSql.AppendLine("   INNER JOIN T_DEFIN_CUSTOMCOSTCARD C ON C.FSALEORGID = S.FORGID AND C.FORDERID = SE.FOrderID ");
                    strSql.AppendLine("   LEFT JOIN T_TALNOVEL_POSSalesBillMaterial M ON M.FID = S.FID  ");
                    strSql.AppendLine($" WHERE C.FID = {FID} AND ISNULL(M.FRELATEDQTY,0) = 0");
                    strSql.AppendLine("   ) > 0");
                    strSql.AppendLine("BEGIN");
                    strSql.AppendLine(" SET XACT_ABORT ON");
                    strSql.AppendLine(" BEGIN TRANSACTION");
                    strSql.AppendLine(" ----通过FOrgID和FOrderID关联，先删除以FID为筛选条件的数据");
                    // Deletes the bill material rows that came from this card, and only while the
                    // card's status is 'A'.
                    strSql.AppendLine(" DELETE  M");
                    strSql.AppendLine(" FROM T_TALNOVEL_POSSalesBill S");
                    strSql.AppendLine(" INNER JOIN T_TALNOVEL_POSSalesBillEntry SE ON SE.FID = S.FID");
                    strSql.AppendLine(" INNER JOIN T_DEFIN_CUSTOMCOSTCARD C ON C.FSALEORGID = S.FORGID AND C.FORDERID = SE.FOrderID");
                    strSql.AppendLine(" LEFT JOIN T_TALNOVEL_POSSalesBillMaterial M ON M.FID = S.FID ");
                    strSql.AppendLine($" WHERE C.FID = {FID} AND M.FCustFoodID = {FID} AND C.FCARDSTATUS = 'A'");

                    strSql.AppendLine(" ----通过自定义食品成本卡计算物料存入物料中间表");
                    // Stages, per bill and material, the card quantity times the sold quantity.
                    // Example: a card line of 0.3 and two sales entries of 4 and 1 in one bill
                    // give 1.5.
                    strSql.AppendLine(" INSERT POS_MIDDLETABLESALESMATERIAL(FID,FCustFoodID, FMATERIALID, FQTY)");
                    strSql.AppendLine(" SELECT S.FID,\t    \t\t\t        --单据内码");
                    strSql.AppendLine("        C.FID as FCustFoodID ,\t\t\t\t    --自定义食品成本卡ID");
                    strSql.AppendLine("        CE.FMATERIALID,\t\t\t\t    --物料ID");
                    strSql.AppendLine("        SUM(CE.FQTY*SE.FQTY) FQTY\t\t--数量");
                    strSql.AppendLine(" FROM T_DEFIN_CustomCostCardEntry CE");
                    strSql.AppendLine(" INNER JOIN T_DEFIN_CustomCostCard C ON C.FID = CE.FID ");
                    strSql.AppendLine(" INNER JOIN T_TALNOVEL_POSSalesBillEntry SE ON SE.FOrderID = C.FORDERID ");
                    strSql.AppendLine(" INNER JOIN T_TALNOVEL_POSSalesBill S ON S.FORGID = C.FSALEORGID AND S.FID = SE.FID ");
                    strSql.AppendLine($" WHERE C.FID = {FID} AND C.FCARDSTATUS = 'A'");
                    strSql.AppendLine(" GROUP BY S.FID, C.FID,CE.FMATERIALID\t ");
                    strSql.AppendLine("----合并物料组装POS销售单物料明细");
                    // Copies the staged rows into the bill material table, summing once more per
                    // bill, card and material.
                    strSql.AppendLine("INSERT T_TALNOVEL_POSSalesBillMaterial (FID,FCustFoodID,FMATERIALID,FQTY )");
                    strSql.AppendLine("SELECT FID,");
                    strSql.AppendLine("\t\t  FCustFoodID,");
                    strSql.AppendLine("\t\t  FMATERIALID,");
                    strSql.AppendLine("\t\t  SUM(FQTY) FQTY");
                    strSql.AppendLine("FROM POS_MIDDLETABLESALESMATERIAL");
                    strSql.AppendLine("GROUP BY FID,FCustFoodID,FMATERIALID");

                    // Empties the staging table inside the same transaction, so the next run
                    // starts with no staged rows.
                    strSql.AppendLine("TRUNCATE TABLE POS_MIDDLETABLESALESMATERIAL");
                    strSql.AppendLine("COMMIT TRANSACTION");
                    // This is tested after COMMIT and undoes nothing; SET XACT_ABORT ON above rolls
                    // the whole transaction back when a statement fails.
                    strSql.AppendLine("IF @@ERROR > 0 ROLLBACK TRANSACTION ");
                    strSql.AppendLine("END");
                    // Sends the whole script as one command, so the guard, the transaction and its
                    // statements run together on the server.
                    DBUtils.Execute(ctx, strSql.ToString());
                }

                #endregion

                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
