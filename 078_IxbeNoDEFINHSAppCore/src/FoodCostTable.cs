/*
 * Holds the table names and the column-list SQL bodies for the work tables of a food cost
 * calculation: per-food sales and cost totals, flavour (feel) quantities, per-food and per-flavour
 * material usage, material accounting cost, department material usage, inventory prices, auxiliary
 * amounts, substitute materials and a material list with prices. Each Create method returns only
 * the column list, starting with "(", so it can be written straight after a table name, as
 * CreateTable in FoodCostTest does with "create table {0}{1}". The methods share no state and can
 * be called in any order. No body declares a primary or unique key, so duplicate rows are kept
 * unless the filling SQL groups them.
 */
using System.Text;

namespace IxbeNo.DE.FIN.HS.App.Core
{
    public class FoodCostTable
    {
        /// <summary>
        /// Nothing in this class links a name to a body, so the caller picks which Create method
        /// goes with which name.
        /// </summary>
        public const string FoodSummary = "T_DEHS_FOODSUMMARY";

        public const string FoodFeelSummary = "T_DEHS_FOODFEELSUMMARY";

        public const string FoodMaterial = "T_DEHS_FOODMATERIAL";

        public const string FoodFeelMaterial = "T_DEHS_FOODFEELMATERIAL";

        public const string MaterialAcctgCost = "T_DEHS_MATERIALACCTGCOST";

        public const string DeptMaterialCost = "T_DEHS_DEPTMATERIALCOST";

        public const string DeptMaterialMultiDeptCost = "T_DEHS_MULTIDEP";

        public const string InventoryPrice = "T_DEHS_INVENTORYPRICE";

        public const string AuxMaterial = "T_DEHS_AUXMATERIAL";

        public const string AuxDept = "T_DEHS_AUXDEPT";

        public const string AuxShare = "T_DEHS_AUXSHARE";

        public const string FoodAux = "T_DEHS_FOODAUX";

        public const string SubstituteMaterial = "T_DEHS_SUBSTITUTEMATERIAL";

        public const string NoOutMaterial = "T_DEHS_NOOUTMATERIAL";

        public const string NoOutMaterialPrice = "T_DEHS_NOOUTMATERIALPRICE";

        public const string FoodCost = "T_DEHS_FOODCOST";

        public const string TempFoodCost = "TempFoodCost";


        #region 食品汇总表(表规格，物料嘉化的时候食品的汇总数据)
        /// <summary>
        /// Per-food totals keyed by shop, department, food and combo: quantities, income, standard
        /// and actual cost, profit and the actual-to-standard ratio. The table only stores these
        /// values and computes none of them.
        /// </summary>
        public static string CreateFoodSummaryTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("(");
            // Each column line needs AppendLine because its -- comment runs to the end of the
            // line; without the line break the next column definition would be commented out too.
            sb.AppendLine("SHOPID int NOT NULL,                                         --门店ID");
            sb.AppendLine("DEPTID int NOT NULL,                                         --部门ID");
            sb.AppendLine("FOODID int NOT NULL  DEFAULT ((0)),                          --食品Id");
            sb.AppendLine("COMBOID int NOT NULL  DEFAULT ((0)),                         --套餐Id");
            // decimal(23,10) keeps 10 digits after the point and 13 before it, so 1234567890123.5
            // fits, but a value of 10^13 or more fails with an arithmetic overflow.
            sb.AppendLine("SALEPRICE decimal (23, 10) NULL  DEFAULT ((0)),              --销售单价");
            sb.AppendLine("ORDERQTY decimal (23, 10) NULL  DEFAULT ((0)),               --下单数量");
            sb.AppendLine("CANCELQTY decimal (23, 10) NULL  DEFAULT((0)),               --取消数量");
            // Example of the stated rules: ORDERQTY 10 and CANCELQTY 2 give SALEQTY 8, and
            // PRODUCTCANCELQTY 1 then gives PRODUCTQTY 9. A default only fills a column left out
            // of an insert; an explicit NULL stays NULL.
            sb.AppendLine("SALEQTY decimal (23, 10) NULL  DEFAULT((0)),                 --销售数量=下单数量-取消数量");
            // This is the only quantity column declared NOT NULL, so an insert must give it a
            // value or leave it out to take 0.
            sb.AppendLine("PRODUCTCANCELQTY decimal (23, 10) NOT NULL  DEFAULT ((0)),   --出品取消数量");
            sb.AppendLine("PRODUCTQTY decimal (23, 10) NULL  DEFAULT ((0)),             --出品数量=销售数量+出品取消数量");
            sb.AppendLine("COSTQTY decimal (23, 10) NULL  DEFAULT ((0)),                --成本数量（规格）");
            sb.AppendLine("INCOMEAMT decimal (23, 10) NULL  DEFAULT ((0)),              --收益金额");
            sb.AppendLine("STANDARDCOSTPRICE decimal (23, 10) NULL  DEFAULT ((0)),      --标准成本单价");
            sb.AppendLine("STANDARDCOSTAMOUNT decimal (23, 10) NULL  DEFAULT ((0)),     --标准成本金额");
            sb.AppendLine("ACTUALCOSTPRICE decimal (23, 10) NULL  DEFAULT ((0)),        --实际成本单价");
            sb.AppendLine("ACTUALCOSTAMOUNT decimal (23, 10) NULL  DEFAULT ((0)),       --实际成本金额");
            sb.AppendLine("PROFITAMOUNT decimal (23, 10) NULL  DEFAULT ((0)),           --利润额");
            sb.AppendLine("PROFITRATE decimal (23, 10) NULL  DEFAULT ((0)),             --利润率");
            // The last column has no trailing comma, so a column added after it needs a comma on
            // this line first.
            sb.AppendLine("ASRATE decimal (23, 10) NULL  DEFAULT ((0))                  --实际标准比");
            sb.AppendLine(" )");

            return sb.ToString();
        }
        #endregion

        #region 食品口味汇总表
        /// <summary>
        /// Flavour-level rows: one flavour id with its cost quantity and income. Unlike the food
        /// summary, FOODID and COMBOID here allow NULL and have no default.
        /// </summary>
        public static string CreateFoodFeelSummaryTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  (");
            sb.AppendLine("   SHOPID INT NOT NULL ,");
            sb.AppendLine("   DEPTID int NOT NULL ,");
            sb.AppendLine("   FOODID INT NULL ,");
            sb.AppendLine("   COMBOID INT NULL ,");
            sb.AppendLine("   FEELID INT ,                             --食品口味要求ID");
            sb.AppendLine("   QTY DECIMAL(23,10) DEFAULT (0) ,         --口味成本数量");
            sb.AppendLine("   INCOMEAMT DECIMAL(23,10) DEFAULT (0)");
            sb.AppendLine("  )");
            return sb.ToString();
        }
        #endregion

        #region 食品物料汇总表
        /// <summary>
        /// Per-food material usage: each row ties a food or combo to one material in its base unit,
        /// with the per-portion amount, the standard and actual quantities, and the standard and
        /// actual unit price and cost.
        /// </summary>
        public static string CreateFoodMaterialTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" (");
            sb.AppendLine("   SHOPID INT NOT NULL ,");
            sb.AppendLine("   DEPTID int NOT NULL ,");
            sb.AppendLine("   FOODID INT NOT NULL ,");
            sb.AppendLine("   COMBOID INT NOT NULL ,");
            // MATERIALID and BASEUNITID take 0 when they are left out of an insert, so a row can
            // exist with material 0.
            sb.AppendLine("   MATERIALID int DEFAULT ((0)),      --物料ID ");
            sb.AppendLine("   BASEUNITID int DEFAULT ((0)) ,      --物料基本单位ID ");
            sb.AppendLine("   UNITQTY decimal(23,10) DEFAULT (0) ,         --每份食品标准物料用量 ");
            sb.AppendLine("   STANDARDQTY decimal(23,10) DEFAULT (0) ,         --标准用量 ");
            sb.AppendLine("   ACTUALQTY decimal(23,10) DEFAULT (0) ,         --实际用量 ");
            sb.AppendLine("   STANDARDCOSTPRICE decimal (23, 10) DEFAULT ((0)),         --标准成本单价 ");
            sb.AppendLine("   STANDARDCOST decimal (23, 10) DEFAULT ((0)),              --标准成本 ");
            sb.AppendLine("   ACTUALCOSTPRICE decimal (23, 10) DEFAULT ((0)),           --实际成本单价 ");
            sb.AppendLine("   ACTUALCOST decimal (23, 10) DEFAULT ((0))              --实际成本 ");
            sb.AppendLine(" )");
            return sb.ToString();
        }
        #endregion

        #region 食品口味物料汇总表
        /// <summary>
        /// Same columns as the food material body plus FEELID, so material usage is recorded per
        /// flavour as well as per food and combo.
        /// </summary>
        public static string CreateFoodFeelMaterialTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" (");
            sb.AppendLine("   SHOPID INT NOT NULL ,");
            sb.AppendLine("   DEPTID int NOT NULL ,");
            sb.AppendLine("   FOODID INT NOT NULL ,");
            sb.AppendLine("   COMBOID INT NOT NULL ,");
            sb.AppendLine("   FEELID INT ,                             --食品口味要求ID");
            sb.AppendLine("   MATERIALID int DEFAULT ((0)),            --物料ID ");
            sb.AppendLine("   BASEUNITID int DEFAULT ((0)),            --物料基本单位ID ");
            sb.AppendLine("   UNITQTY decimal(23,10) DEFAULT (0) ,       ");
            sb.AppendLine("   STANDARDQTY decimal(23,10) DEFAULT (0) ,       --标准用量 ");
            sb.AppendLine("   ACTUALQTY decimal(23,10) DEFAULT (0) ,         --实际用量 ");
            sb.AppendLine("   STANDARDCOSTPRICE decimal (23, 10) DEFAULT ((0)),         --标准成本单价 ");
            sb.AppendLine("   STANDARDCOST decimal (23, 10) DEFAULT ((0)),              --标准成本 ");
            sb.AppendLine("   ACTUALCOSTPRICE decimal (23, 10) DEFAULT ((0)),           --实际成本单价 ");
            sb.AppendLine("   ACTUALCOST decimal (23, 10) DEFAULT ((0))                 --实际成本 ");
            sb.AppendLine(" )");
            return sb.ToString();
        }
        #endregion

        #region 物料核算成本表
        /// <summary>
        /// Accounting cost per shop, stock and material in its base unit: quantity, amount and
        /// average price. Only FBASEUNITID is NOT NULL; the other keys default to 0.
        /// </summary>
        public static string CreateMaterialAcctgCostTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  (");
            sb.AppendLine("   FSHOPID INT DEFAULT (0) ,");
            sb.AppendLine("   FSTOCKID INT DEFAULT (0) ,");
            sb.AppendLine("   FMATERIALID INT DEFAULT (0) ,");
            sb.AppendLine("   FBASEUNITID INT NOT NULL ,");
            sb.AppendLine("   FQTY DECIMAL(23,10) DEFAULT (0) ,");
            sb.AppendLine("   FAcctgAmount DECIMAL(23,10) DEFAULT (0) ,");
            sb.AppendLine("   FAVGAcctgPrice DECIMAL(23,10) DEFAULT (0)");
            sb.AppendLine("  )");
            return sb.ToString();
        }
        #endregion

        #region 物料部门成本表
        /// <summary>
        /// Standard and actual total use and a rate, per shop, department, stock, material and base
        /// unit. All five key columns are NOT NULL with no default, so an insert must supply each
        /// of them.
        /// </summary>
        public static string CreateDeptMaterialCostTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("    (");
            sb.AppendLine("      FSHOPID INT NOT NULL ,");
            sb.AppendLine("      FDEPTID INT NOT NULL ,");
            sb.AppendLine("      FSTOCKID INT NOT NULL ,");
            sb.AppendLine("      FMATERIALID INT NOT NULL ,");
            sb.AppendLine("      FBASEUNITID INT NOT NULL ,");
            // Holds at most 20 characters.
            sb.AppendLine("      FCOSTPROPERTY varchar(20) ,");
            sb.AppendLine("      FSTANDARDTOTALUSEQTY DECIMAL(23, 10) DEFAULT ((0)) ,");
            sb.AppendLine("      FACTUALTOTALUSEQTY DECIMAL(23, 10) DEFAULT ((0)) ,");
            sb.AppendLine("      FRATE DECIMAL(23, 10) DEFAULT ((0))");
            sb.AppendLine("    ) ");
            return sb.ToString();
        }
        #endregion

        #region 部门共用物料实际总用量表
        /// <summary>
        /// The same totals and rate as the department body, but without FDEPTID and FCOSTPROPERTY,
        /// so rows are keyed only by shop, stock, material and base unit.
        /// </summary>
        public static string CreateDeptMaterialMultiDeptCost()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("    (");
            sb.AppendLine("      FSHOPID INT NOT NULL ,");
            sb.AppendLine("      FSTOCKID INT  NOT NULL ,");
            sb.AppendLine("      FMATERIALID INT NOT NULL ,");
            sb.AppendLine("      FBASEUNITID INT NOT NULL ,");
            sb.AppendLine("      FSTANDARDTOTALUSEQTY DECIMAL(23, 10) DEFAULT ( (0) ) ,");
            sb.AppendLine("      FACTUALTOTALUSEQTY DECIMAL(23, 10) DEFAULT ( (0) ) ,");
            sb.AppendLine("      FRATE DECIMAL(23, 10) DEFAULT ( (0) )");
            sb.AppendLine("    ) ");
            return sb.ToString();
        }
        #endregion

        #region 库存物料价格
        /// <summary>
        /// Prices keyed by stock organisation, department and material. Unlike the cost bodies
        /// above, there is no base unit column beside FPRICE.
        /// </summary>
        public static string CreateInventoryPriceTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("    (");
            sb.AppendLine("      FSTOCKORGID INT NOT NULL ,");
            sb.AppendLine("      FDEPTID INT NOT NULL ,");
            sb.AppendLine("      FMATERIALID INT NOT NULL ,");
            sb.AppendLine("      FPRICE DECIMAL(23, 10) DEFAULT ((0)) ");
            sb.AppendLine("    ) ");
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Auxiliary totals per shop, stock and material: the total quantity, the average price,
        /// the quantity split into master, substitute and auxiliary use, and the auxiliary amount.
        /// Nothing here makes the three parts add up to FTOTALQTY.
        /// </summary>
        public static string CreateAuxCostTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  (");
            sb.AppendLine("   FSHOPID INT DEFAULT (0) ,");
            sb.AppendLine("   FSTOCKID INT NOT NULL ,");
            sb.AppendLine("   FMATERIALID INT DEFAULT (0) ,");
            sb.AppendLine("   FTOTALQTY DECIMAL(23,10) DEFAULT (0) , ");
            sb.AppendLine("   FAVGAcctgPrice DECIMAL(23,10) DEFAULT (0) ,");
            sb.AppendLine("   FQTYASMASTER DECIMAL(23,10) DEFAULT (0) , ");
            sb.AppendLine("   FQTYASSUBSTITUTE DECIMAL(23,10) DEFAULT (0) , ");
            sb.AppendLine("   FQTYASAUX DECIMAL(23,10) DEFAULT (0) ,");
            sb.AppendLine("   FAUXAMOUNT DECIMAL(23,10) DEFAULT (0) ");
            sb.AppendLine("  )");
            return sb.ToString();
        }

        /// <summary>
        /// Auxiliary amount per shop, department, stock and material. Only department and stock are
        /// NOT NULL.
        /// </summary>
        public static string CreateAuxDeptTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  (");
            sb.AppendLine("   FSHOPID INT DEFAULT (0) ,");
            sb.AppendLine("   FDEPTID INT NOT NULL ,");
            sb.AppendLine("   FSTOCKID INT NOT NULL ,");
            sb.AppendLine("   FMATERIALID INT DEFAULT (0) ,");
            sb.AppendLine("   FAUXAMOUNT DECIMAL(23,10) DEFAULT (0) ");
            sb.AppendLine("  )");
            return sb.ToString();
        }

        /// <summary>
        /// Auxiliary amount per shop and department, with a food quantity and a price. FDEPTID
        /// allows NULL, and nothing here derives FAUXPRICE from the other two columns.
        /// </summary>
        public static string CreateAuxShareTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("    (");
            sb.AppendLine("      FSHOPID INT NOT NULL ,");
            sb.AppendLine("      FDEPTID INT NULL ,");
            sb.AppendLine("      FAUXAMOUNT DECIMAL(23, 10) DEFAULT ( 0 ) ,");
            sb.AppendLine("      FFOODQTY DECIMAL(23, 10) DEFAULT ( 0 ) ,");
            sb.AppendLine("      FAUXPRICE DECIMAL(23, 10) DEFAULT ( 0 )");
            sb.AppendLine("    )");

            return sb.ToString();
        }

        /// <summary>
        /// Per-food auxiliary cost (quantity, actual unit price and actual cost). Only SHOPID is
        /// required.
        /// </summary>
        public static string CreateFoodAuxTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("    (");
            sb.AppendLine("      SHOPID INT NOT NULL ,");
            sb.AppendLine("      DEPTID INT NULL ,");
            sb.AppendLine("      FOODID INT NULL ,");
            sb.AppendLine("      COMBOID INT NULL ,");
            sb.AppendLine("      COSTQTY DECIMAL(23, 10) NULL DEFAULT ( (0) ) ,");
            sb.AppendLine("      ACTUALCOSTPRICE DECIMAL(23, 10) NULL DEFAULT ( (0) ) ,");
            sb.AppendLine("      ACTUALCOST DECIMAL(23, 10) NULL DEFAULT ( (0) )");
            sb.AppendLine("    ) ");
            return sb.ToString();
        }

        /// <summary>
        /// Substitute material usage per food and combo. It has standard and actual quantities and
        /// actual price and cost, but no standard price or cost. COMBOID defaults to 0, while
        /// DEPTID and FOODID default to NULL. FoodSubstituteMaterialCost fills the key columns and
        /// STANDARDQTY and copies that value into ACTUALQTY.
        /// </summary>
        public static string CreateSubstituteMaterialTableSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" (");
            sb.AppendLine("   SHOPID INT NOT NULL ,");
            sb.AppendLine("   DEPTID int NULL ,");
            sb.AppendLine("   FOODID INT NULL ,");
            sb.AppendLine("   COMBOID INT DEFAULT (0) ,");
            sb.AppendLine("   MATERIALID int DEFAULT ((0)),       --物料ID ");
            sb.AppendLine("   BASEUNITID int DEFAULT ((0)) ,      --物料基本单位ID ");
            sb.AppendLine("   STANDARDQTY decimal(23,10) DEFAULT (0) ,         --标准用量 ");
            sb.AppendLine("   ACTUALQTY decimal(23,10) DEFAULT (0) ,           --实际用量 ");
            sb.AppendLine("   ACTUALCOSTPRICE decimal (23, 10) DEFAULT ((0)),  --实际成本单价 ");
            sb.AppendLine("   ACTUALCOST decimal (23, 10) DEFAULT ((0))        --实际成本 ");
            sb.AppendLine(" )");
            return sb.ToString();
        }

        /// <summary>
        /// Food cost rows with F-prefixed columns: the food summary measures plus FID, accounting
        /// id, organisation, shop day and a user-define flag. FID and FACCTGID are NOT NULL with no
        /// default, so every insert must supply them.
        /// </summary>
        public static string CreateTempFoodCost()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("(");
            sb.AppendLine("FID bigint NOT NULL,");
            sb.AppendLine("FACCTGID int NOT NULL,");
            sb.AppendLine("FORGID int NOT NULL  DEFAULT ((0)),");
            sb.AppendLine("FSHOPDAY datetime NULL,");
            sb.AppendLine("FDEPTID int NOT NULL  DEFAULT ((0)),");
            sb.AppendLine("FFOODID int NOT NULL  DEFAULT ((0)),");
            sb.AppendLine("FISUSERDEFINE int NOT NULL  DEFAULT ((0)),");
            sb.AppendLine("FSALEPRICE decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FORDERQTY decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FCANCELQTY decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FSALEQTY decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FPRODUCTCANCELQTY decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FPRODUCTQTY decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FCOSTQTY decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FINCOMEAMT decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FSTANDARDCOSTPRICE decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FSTANDARDCOSTAMOUNT decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FACTUALCOSTPRICE decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FACTUALCOSTAMOUNT decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FPROFITAMOUNT decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FPROFITRATE decimal (23, 10) NULL  DEFAULT ((0)),");
            sb.AppendLine("FASRATE decimal (23, 10) NULL  DEFAULT ((0)),");
            // FCOMBOID comes last rather than beside the food id, so an insert that lists no
            // columns must give its values in this order.
            sb.AppendLine("FCOMBOID int NOT NULL  DEFAULT ((0))");
            sb.AppendLine(" )");
            return sb.ToString();
        }

        /// <summary>
        /// Only shop, material and base unit. The price body below adds FPrice to the same three
        /// columns.
        /// </summary>
        public static string CreateNoOutMaterialTalbeSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("(");
            sb.AppendLine("FSHOPID INT DEFAULT (0) ,");
            sb.AppendLine("FMATERIALID INT DEFAULT (0) ,");
            sb.AppendLine("FBASEUNITID INT NOT NULL ");
            sb.AppendLine(" )");
            return sb.ToString();
        }

        public static string CreateNoOutMaterialPriceTalbeSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("(");
            sb.AppendLine("FSHOPID INT DEFAULT (0) ,");
            sb.AppendLine("FMATERIALID INT DEFAULT (0) ,");
            sb.AppendLine("FBASEUNITID INT NOT NULL ,");
            sb.AppendLine("FPrice DECIMAL(23,10) DEFAULT (0)");
            sb.AppendLine(" )");
            return sb.ToString();
        }
    }
}
