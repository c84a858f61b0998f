/*
 * Spreads the cost of auxiliary materials (cost property 2) over the dishes sold. FoodAuxCostCal
 * creates three session temporary tables and runs fixed steps, each reading what the previous one
 * wrote. Per shop, stock and material it subtracts the recipe and POS-substitution quantities from
 * the issued quantity and prices the remainder. It splits that amount evenly over the stock's
 * departments and turns each department total into a price per unit sold. Finally it writes one
 * cost row per non-combo food line. Example: 100 issued, 60 by recipe and 10 substituted leaves
 * 30; at 10 each that is 300.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.FIN;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.FIN.HS.App.Core
{
    /// <summary>
    /// 拆分辅助材料
    /// <seealso cref="FoodCostCalService"/>
    /// </summary>
    public class FoodAuxCost
    {
        FoodAcctgParameters acctgParameters;
        Context ctx;
        /// <summary>
        /// The context creates the session temporary tables and runs every statement, so all steps
        /// share its database session.
        /// </summary>
        public FoodAuxCost(Context ctx, FoodAcctgParameters acctgParameters)
        {
            this.ctx = ctx;
            this.acctgParameters = acctgParameters;
        }

        public void FoodAuxCostCal(string materialAcctgCost, string deptMaterialCostTableName, string foodSummaryTableName, string foodAuxTableName,string substituteMaterialTableName)
        {
            // CreateSessionTemplateTable returns the physical names of the three work tables,
            // which the later steps receive. The steps must keep this order: UpdateQtyAsAux needs
            // both consumed quantities, and CalAuxshare needs the per-department amounts.
            string tmpAuxMaterial = DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_AUXMATERIAL", FoodCostTable.CreateAuxCostTableSql());
            string tmpAuxShare = DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_AUXSHARE", FoodCostTable.CreateAuxShareTableSql());
            string tmpAuxDept = DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_AUXDEPT", FoodCostTable.CreateAuxDeptTableSql());
            //1、将门店出库成本初始化
            InitializeAuxCost(tmpAuxMaterial, materialAcctgCost);
            //2、辅助材料：计算总耗用数量(各部门标准配方加总）
            UpdateQtyAsMaster(tmpAuxMaterial, deptMaterialCostTableName);
            //3、辅助材料：(pos替换)
            UpdateQtyAsSubstitute(tmpAuxMaterial, substituteMaterialTableName);
            //3、更新辅助材料耗用数量
            UpdateQtyAsAux(tmpAuxMaterial);
            //4、按部门分摊到每个部门，门店的销售数量
            CalAuxDept(tmpAuxMaterial, tmpAuxDept);
            //5、门店材料单价，按餐厅耗用数量计算均价
            CalAuxshare(tmpAuxDept, tmpAuxShare, foodSummaryTableName);
            //6、生成辅助材料表
            ExpandFoodAux(foodSummaryTableName, foodAuxTableName, tmpAuxShare);
        }

        /// <summary>
        /// pos替换制作出来的菜品，计算标准配方时，已经扣了这部分材料，所以标准配方耗用数量对这部分菜辅材算成本有影响而POS计算辅助菜品时会按全部销售数量计算成本
        /// </summary>
        /// <param name="tmpAuxMaterial"></param>
        /// <param name="substituteMaterialTableName"></param>
        private void UpdateQtyAsSubstitute(string tmpAuxMaterial, string substituteMaterialTableName)
        {
            // Substitute rows are keyed by department, so each department is mapped to its stock
            // (FDEPTSTOCKID) to match the work table's shop, stock and material key; departments
            // sharing a stock are summed together.
            StringBuilder strSb = new StringBuilder();
            strSb.AppendFormat("MERGE INTO {0} T", tmpAuxMaterial);
            strSb.AppendLine(" USING");
            strSb.AppendLine("  (SELECT ");
            strSb.AppendLine("          DM.SHOPID FSHOPID,");
            strSb.AppendLine("          p.FDEPTSTOCKID as FSTOCKID ,");
            strSb.AppendLine("          DM.MATERIALID as FMATERIALID ,");
            strSb.AppendLine("          sum(DM.ACTUALQTY) ACTUALQTY ");
            strSb.AppendFormat("   FROM   {0} DM ", substituteMaterialTableName);
            strSb.AppendLine("     INNER JOIN T_BD_DEPARTMENT p ON p.FDEPTID = DM.DEPTID");
            strSb.AppendLine("     group by DM.SHOPID,p.FDEPTSTOCKID,DM.MATERIALID ");
            strSb.AppendLine("          ) AS SRC");
            // Only matched rows change; a material with no substitution keeps the column's initial
            // value from the table definition.
            strSb.AppendLine("ON  src.FSHOPID = t.FSHOPID AND src.FSTOCKID=T.FSTOCKID AND src.FMATERIALID = t.FMATERIALID");
            strSb.AppendLine("WHEN MATCHED THEN");
            strSb.AppendLine("  UPDATE SET");
            strSb.AppendLine("          t.FQTYASSUBSTITUTE = src.ACTUALQTY;");

            Kingdee.BOS.App.Data.DBUtils.ExecuteWithTime(ctx, strSb.ToString());
        }

        /// <summary>
        /// 将门店出库成本初始化
        /// </summary>
        /// <param name="tmpAuxMaterial"></param>
        /// <param name="materialAcctgCost"></param>
        private void InitializeAuxCost(string tmpAuxMaterial, string materialAcctgCost)
        {
            // Only materials whose dining setting has cost property 2 enter the work table, with
            // the issued quantity as FTOTALQTY and the average accounting price copied unchanged.
            StringBuilder strSb = new StringBuilder();
            strSb.AppendFormat(" INSERT INTO {0}", tmpAuxMaterial);
            strSb.AppendLine("        (FSHOPID ,");
            strSb.AppendLine("         FSTOCKID ,");
            strSb.AppendLine("         FMATERIALID ,");
            strSb.AppendLine("         FTOTALQTY ,");
            strSb.AppendLine("         FAVGAcctgPrice) ");
            strSb.AppendLine("        SELECT  ");
            strSb.AppendLine("               MA.FSHOPID , ");
            strSb.AppendLine("               MA.FSTOCKID ,");
            strSb.AppendLine("               MA.FMATERIALID ,");
            strSb.AppendLine("               MA.FQTY,");
            strSb.AppendLine("               MA.FAVGAcctgPrice");
            strSb.AppendFormat("        FROM    {0} MA ", materialAcctgCost);
            strSb.AppendLine("        INNER JOIN T_DEBD_MaterialDining MD ON MD.FMATERIALID = MA.FMATERIALID AND MD.FCOSTPROPERTY = 2 ");//辅助材料
            Kingdee.BOS.App.Data.DBUtils.ExecuteWithTime(ctx, strSb.ToString());
        }

        /// <summary>
        /// 更新标准配方的耗用数量
        /// </summary>
        /// <param name="tmpAuxMaterial"></param>
        /// <param name="deptMaterialCostTableName"></param>
        private void UpdateQtyAsMaster(string tmpAuxMaterial, string deptMaterialCostTableName)
        {
            StringBuilder strSb = new StringBuilder();
            strSb.AppendFormat("MERGE INTO {0} T", tmpAuxMaterial);
            strSb.AppendLine(" USING");
            strSb.AppendLine("  (SELECT ");
            strSb.AppendLine("          DM.FSHOPID ,");
            strSb.AppendLine("          DM.FSTOCKID ,");
            strSb.AppendLine("          DM.FMATERIALID ,");
            strSb.AppendLine("          sum(DM.FSTANDARDTOTALUSEQTY) FSTANDARDTOTALUSEQTY ");
            strSb.AppendFormat("   FROM   {0} DM ", deptMaterialCostTableName);
            // Recipe rows are filtered to cost property 2 again and summed across departments,
            // because the work table has no department column.
            strSb.AppendLine("     where DM.FCOSTPROPERTY = 2");
            strSb.AppendLine("     group by FSHOPID,FSTOCKID,FMATERIALID ");
            strSb.AppendLine("          ) AS SRC");
            strSb.AppendLine("ON  src.FSHOPID = t.FSHOPID AND src.FSTOCKID=T.FSTOCKID AND src.FMATERIALID = t.FMATERIALID");
            strSb.AppendLine("WHEN MATCHED THEN");
            strSb.AppendLine("  UPDATE SET");
            strSb.AppendLine("          t.FQTYASMASTER = src.FSTANDARDTOTALUSEQTY;");

            Kingdee.BOS.App.Data.DBUtils.ExecuteWithTime(ctx, strSb.ToString());
        }

        /// <summary>
        /// 更新辅助材料耗用数量
        /// </summary>
        /// <param name="tmpAuxMaterial"></param>
        private void UpdateQtyAsAux(string tmpAuxMaterial)
        {
            StringBuilder strSb = new StringBuilder();
            strSb.AppendFormat("UPDATE  {0} ", tmpAuxMaterial);
            // The remainder is floored at zero, so recipe plus substitution above the issued
            // quantity (100 - 90 - 20) gives 0, not a negative. The second statement runs after
            // the first in the same batch, so FAUXAMOUNT uses the new FQTYASAUX: 30 x 10 = 300.
            strSb.AppendLine("SET     FQTYASAUX = CASE WHEN FTOTALQTY - FQTYASMASTER - FQTYASSUBSTITUTE > 0");
            strSb.AppendLine("                         THEN FTOTALQTY - FQTYASMASTER - FQTYASSUBSTITUTE");
            strSb.AppendLine("                         ELSE 0");
            strSb.AppendLine("                    END ;");
            strSb.AppendFormat("UPDATE  {0} SET   FAUXAMOUNT = FQTYASAUX * FAVGAcctgPrice", tmpAuxMaterial);
            Kingdee.BOS.App.Data.DBUtils.ExecuteWithTime(ctx, strSb.ToString());
        }

        /// <summary>
        /// 按部门分摊到每个部门，门店的销售数量
        /// </summary>
        /// <param name="tmpAuxMaterial"></param>
        /// <param name="tmpAuxDept"></param>
        private void CalAuxDept(string tmpAuxMaterial, string tmpAuxDept)
        {
            //部门ID要根据仓库找，仓库不能为0
            StringBuilder strSb = new StringBuilder();
            strSb.AppendFormat(" INSERT INTO {0}", tmpAuxDept);
            strSb.AppendLine("        (FSHOPID ,");
            strSb.AppendLine("         FDEPTID ,");
            strSb.AppendLine("         FSTOCKID ,");
            strSb.AppendLine("         FMATERIALID ,");
            strSb.AppendLine("         FAUXAMOUNT) ");
            strSb.AppendLine("SELECT  a.FSHOPID ,");
            strSb.AppendLine("        m.FDEPTID ,");
            strSb.AppendLine("        a.FSTOCKID ,");
            strSb.AppendLine("        a.FMATERIALID ,");
            // deptQty is a COUNT reached through an inner join, so it is at least 1 and never
            // divides by zero. A stock with no qualifying department puts no row for that material
            // into this table.
            strSb.AppendLine("        a.FAUXAMOUNT / t.deptQty AS FAUXAMOUNT");
            strSb.AppendFormat(" FROM    {0} a", tmpAuxMaterial);
            // This department join uses the same status filter as deptQty, so only approved,
            // enabled departments on the stock get a row. For example, 2 approved departments
            // plus 1 forbidden one gives 2 rows of 300/2.
            strSb.AppendLine("        INNER JOIN T_BD_DEPARTMENT m ON m.FDEPTSTOCKID = a.FSTOCKID AND m.FDOCUMENTSTATUS='C' AND m.FFORBIDSTATUS='A'");
            strSb.AppendLine("        INNER JOIN ( SELECT FUSEORGID ,");
            strSb.AppendLine("                            FDEPTSTOCKID ,");
            strSb.AppendLine("                            COUNT(*) AS deptQty");
            // FDEPTSTOCKID > 0 keeps departments without a stock out of the count; counts are per
            // using organization, matched to the shop.
            strSb.AppendLine("                     FROM   T_BD_DEPARTMENT WHERE FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FDEPTSTOCKID>0 ");//排除禁用和未审核的部门
            strSb.AppendLine("                     GROUP BY FUSEORGID ,");
            strSb.AppendLine("                            FDEPTSTOCKID");
            strSb.AppendLine("                   ) t ON t.FUSEORGID = a.FSHOPID");
            strSb.AppendLine("                          AND a.FSTOCKID = t.FDEPTSTOCKID");
            Kingdee.BOS.App.Data.DBUtils.ExecuteWithTime(ctx, strSb.ToString());
        }

        /// <summary>
        /// 门店材料单价，按餐厅耗用数量计算均价=所有部门分摊后的金额加总/部门销售总数量
        /// </summary>
        /// <param name="tmpAuxDept"></param>
        /// <param name="tmpAuxShare"></param>
        /// <param name="foodSummaryTableName"></param>
        private void CalAuxshare(string tmpAuxDept, string tmpAuxShare, string foodSummaryTableName)
        {
            // The three statements run as one batch in this order: rows must exist before their
            // quantity is merged in, and the price needs both the amount and the quantity.
            List<SqlObject> sqls = new List<SqlObject>();
            sqls.Add(new SqlObject(InitializeAuxshare(tmpAuxShare, tmpAuxDept), new List<SqlParam>()));
            sqls.Add(new SqlObject(UpdateFoodQty(tmpAuxShare, foodSummaryTableName), new List<SqlParam>()));
            sqls.Add(new SqlObject(UpdateAuxPrice(tmpAuxShare), new List<SqlParam>()));
            DBUtils.ExecuteBatch(ctx, sqls);
        }

        /// <summary>
        /// 更新门店
        /// </summary>
        /// <param name="tmpAuxShare"></param>
        /// <param name="tmpAuxDept"></param>
        /// <returns></returns>
        private string InitializeAuxshare(string tmpAuxShare, string tmpAuxDept)
        {
            StringBuilder strSb = new StringBuilder();
            strSb.AppendFormat(" INSERT INTO {0} ", tmpAuxShare);
            strSb.AppendLine("        ( FSHOPID ,");
            strSb.AppendLine("          FDEPTID ,");
            strSb.AppendLine("          FAUXAMOUNT ,");
            strSb.AppendLine("          FFOODQTY ,");
            strSb.AppendLine("          FAUXPRICE");
            strSb.AppendLine("        )");
            // Grouping drops stock and material, leaving one row per shop and department with its
            // total auxiliary amount; quantity and price start at 0.
            strSb.AppendLine("        SELECT  FSHOPID ,");
            strSb.AppendLine("                FDEPTID ,");
            strSb.AppendLine("                SUM(FAUXAMOUNT) FAUXAMOUNT ,");
            strSb.AppendLine("                0 AS FFOODQTY ,");
            strSb.AppendLine("                0 AS FAUXPRICE");
            strSb.AppendFormat("        FROM    {0} ", tmpAuxDept);
            strSb.AppendLine("        GROUP BY FSHOPID ,");
            strSb.AppendLine("                FDEPTID");
            return strSb.ToString();
        }

        /// <summary>
        /// 更新门店辅材料的销售数量
        /// </summary>
        /// <param name="tmpAuxShare"></param>
        /// <param name="foodSummaryTableName"></param>
        /// <returns></returns>
        private string UpdateFoodQty(string tmpAuxShare, string foodSummaryTableName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" MERGE INTO {0} T ", tmpAuxShare);
            sb.AppendLine(" USING");
            sb.AppendLine("    ( SELECT    FS.SHOPID ,");
            sb.AppendLine("                FS.DEPTID ,");
            sb.AppendLine("                SUM(COSTQTY) FFOODQTY");
            sb.AppendFormat("      FROM      {0} FS ", foodSummaryTableName);
            // Combo header rows, where FOODID equals COMBOID, are left out, matching the rows
            // ExpandFoodAux later prices. A department's output costs therefore add back up to its
            // FAUXAMOUNT, up to rounding.
            sb.AppendLine("                where fs.FOODID<>COMBOID");
            sb.AppendLine("      GROUP BY  FS.SHOPID ,");
            sb.AppendLine("                FS.DEPTID");
            sb.AppendLine("    ) AS SRC");
            // The unqualified FSHOPID can only be the target's column, since the source exposes
            // SHOPID.
            sb.AppendLine(" ON SRC.SHOPID = FSHOPID");
            sb.AppendLine("    AND SRC.DEPTID = T.FDEPTID");
            sb.AppendLine(" WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.FFOODQTY = SRC.FFOODQTY;");
            sb.AppendLine("    ");
            return sb.ToString();
        }

        /// <summary>
        /// 更新辅材料单价
        /// </summary>
        /// <param name="tmpAuxShare"></param>
        /// <returns></returns>
        private string UpdateAuxPrice(string tmpAuxShare)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" UPDATE {0} ", tmpAuxShare);
            // A department with no counted sales keeps price 0 instead of dividing by zero.
            // Example: 150 over 50 units sold gives 3 per unit.
            sb.AppendLine(" SET    FAUXPRICE = CASE WHEN FFOODQTY > 0 THEN FAUXAMOUNT / FFOODQTY");
            sb.AppendLine("                         ELSE 0");
            sb.AppendLine("                    END ");
            return sb.ToString();
        }

        /// <summary>
        /// 生成辅助材料表
        /// </summary>
        /// <param name="foodSummaryTableName"></param>
        /// <param name="foodAuxTableName"></param>
        /// <param name="tmpAuxShare"></param>
        private void ExpandFoodAux(string foodSummaryTableName, string foodAuxTableName, string tmpAuxShare)
        {
            StringBuilder strSb = new StringBuilder();
            strSb.AppendFormat("INSERT INTO {0} ", foodAuxTableName);
            strSb.AppendLine("        (SHOPID ,");
            strSb.AppendLine("         DEPTID ,");
            strSb.AppendLine("         FOODID ,");
            strSb.AppendLine("         COMBOID ,");
            strSb.AppendLine("         COSTQTY ,");
            strSb.AppendLine("         ACTUALCOSTPRICE ,");
            strSb.AppendLine("         ACTUALCOST) ");
            strSb.AppendLine("     SELECT    FS.SHOPID ,");
            strSb.AppendLine("                FS.DEPTID ,");
            strSb.AppendLine("                FS.FOODID ,");
            strSb.AppendLine("                FS.COMBOID ,");
            strSb.AppendLine("                FS.COSTQTY ,");
            strSb.AppendLine("                A.FAUXPRICE AS ACTUALCOSTPRICE ,");
            // Each food line costs its quantity times the department price, so 20 units at 3 gives
            // 60.
            strSb.AppendLine("                FS.COSTQTY * A.FAUXPRICE ACTUALCOST");
            strSb.AppendFormat("      FROM      {0} FS ", foodSummaryTableName);
            // The inner join leaves out food lines whose shop and department have no share row.
            strSb.AppendFormat("                INNER  JOIN {0} A ON A.FSHOPID = fs.SHOPID", tmpAuxShare);
            strSb.AppendLine("                                                 AND A.FDEPTID = FS.DEPTID");
            strSb.AppendLine("                 where fs.FOODID<>fs.COMBOID ");
            Kingdee.BOS.App.Data.DBUtils.ExecuteWithTime(ctx, strSb.ToString());
        }
    }
}
