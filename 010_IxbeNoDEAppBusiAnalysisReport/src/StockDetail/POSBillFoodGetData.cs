/*
 * Builds the SQL that feeds point-of-sale food sales into the stock detail report as outbound
 * movements of the ingredients they use. GetFullSql adds eight INSERT…SELECT statements to the
 * caller's list, in a fixed order. They cover plain dishes and flavour (feel) add-ons, each split
 * into sold and cancelled bills, and each with a per-line detail insert and a grouped
 * opening-balance insert. Every statement is built from the same pattern. The inherited insert
 * heads, the table link and the date, material, stock and forbid filter strings come from the base
 * class, which Initial prepares after pointing its date column at TS.ORDERTIME.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// Turns POS_BILLFOOD rows into stock-detail rows by expanding each dish into its ingredients,
    /// either from the food's material list or from an order's custom cost card, and locating them
    /// in the department stock.
    /// </summary>
    public class POSBillFoodGetData: AbstractStockDetailGetData
    {
		/// <summary>
		/// 子类进行数据初始化
		/// </summary>
		/// <param name="fullTblName">库存初始化表名</param>
		public override void Initial(string fullTblName, string stkOrgIdCollect)
		{
            // This is set before the base call so that anything the base initialisation builds
            // from FFullDate already uses the bill's order time instead of a document date column.
            FFullDate = "TS.ORDERTIME";
            base.Initial(fullTblName, stkOrgIdCollect);
		}
        /// <summary>
        /// Fills lstSql with the dish and flavour statements; it only appends and never clears, so
        /// any statements the caller already queued stay in front.
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // Each statement is a separate StringBuilder so that every SqlObject holds one
            // complete INSERT…SELECT.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql()); //插入引导
            strSql.AppendLine(" SELECT ");
            // The shop id is written as both the stock organisation and the owner, with a fixed
            // owner type, so each shop owns the stock it consumes.
            strSql.AppendLine("TS.FSHOPID AS FSTOCKORGID, 'BD_OwnerOrg' AS FOWNERTYPEID, TS.FSHOPID AS FOWNERID,");
            strSql.AppendLine("0 AS FSTOCKERID,0 AS FSTOCKERGROUPID,");
            // Detail rows use FORDERBY 0 and direction 'O', which marks every sold ingredient as
            // an outbound movement.
            strSql.AppendLine(" 0 AS FORDERBY, ");
            strSql.AppendLine(" 'O' AS FSTOCKIO, ");
            // Custom rows take their price from TDCMS, the material stock record of the card
            // entry's material, so this column is null when the card entry has no matching record.
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCMS.FREFCOST ELSE TMS.FREFCOST END AS FIOPRICE, \t\t\t                    --单据上的出入库单价 ");
            // ISUSERDEFINE = 1 takes the per-unit quantity from the custom cost card entry (TDCE);
            // otherwise it comes from the standard material list (TSE). The unit price is the
            // FREFCOST of that same material. For example, FREFCOST 2.5, QTY 3 and a card quantity of 0.2 give an
            // amount of 2.5 * 3 * 0.2 = 1.5.
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCMS.FREFCOST * TS.QTY * TDCE.FQTY ELSE TMS.FREFCOST * TS.QTY * TSE.FQTY END AS FIOAMOUNT,\t\t\t        --单据上的出入库金额 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCE.FMATERIALID ELSE TSE.FMATERIALID END AS FMATERIALID, \t\t\t\t--物料ID ");
            // The currency id and auxiliary property are fixed constants rather than read from the
            // bill.
            strSql.AppendLine(" 1 AS FCURRID,\t\t                        --币别 ");
            strSql.AppendLine(" 0 AS FAUXPROPID,\t\t                        --辅助属性ID ");
            // AppendFormat adds no line break, so the trailing space and comma are what separate
            // this column from the one appended next.
            strSql.AppendFormat(" {0} AS FDATE, ", "TS.ORDERTIME"); 
            strSql.AppendLine(" TS.ORDERTIME AS FCREATEDATE,\t\t\t\t    --创建日期 ");
            strSql.AppendLine(" ' ' AS FLOTNO,\t\t    --批次 ");
            strSql.AppendLine(" TDPT.FDEPTSTOCKID AS FSTOCKID,\t\t\t\t\t--仓库ID ");
            strSql.AppendLine(" 0 AS FSTOCKLOCID,\t--仓位值ID ");
            strSql.AppendLine(" 0 AS FSTOCKSTATUSID,\t\t--仓库状态 ");
            // Keeper, BOM and lot have no source on a POS bill; the order time fills both the
            // production date and the expiry date so neither is left null.
            strSql.AppendLine(" 0 AS FKEEPERTYPEID,0 AS FKEEPERID,TS.ORDERTIME AS FPRODUCEDATE,TS.ORDERTIME AS FEXPIRYDATE,0 AS FBOMID, --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            strSql.AppendFormat(" '{0}' AS FFORMID, ", "POS_BILLFOOD");
            // The bill name is a localised resource string placed inside single quotes, so the
            // report shows the translated label in each row.
            strSql.AppendFormat(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("食品销售单", "016003000000341", SubSystemType.REPORT));
            strSql.AppendLine(" TS.BILLID AS FBILLID, ");
            // POS bills carry no bill number or bill type here, so both are empty strings and only
            // FBILLID links a row back to its bill.
            strSql.AppendLine(" '' AS FBILLNO, ");
            strSql.AppendLine(" '' AS FBILLTYPE, ");
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" 0 AS FSECINQTY, ");
            // The outbound quantity is the dish quantity times the per-unit ingredient quantity;
            // for example, QTY 4 and a card quantity of 0.25 give 1. The same value goes into the
            // base unit column and the secondary unit column.
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TS.QTY * TDCE.FQTY ELSE TS.QTY * TSE.FQTY END AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TS.QTY * TDCE.FQTY ELSE TS.QTY * TSE.FQTY END AS FSECOUTQTY  ");
            strSql.AppendLine(" FROM POS_BILLFOOD TS ");
            strSql.AppendLine(" --食品成本卡	取到物料，部门 ");
            // For a plain dish (ISUSERDEFINE = 0), every material-list row of the food joins,
            // giving one output row per ingredient. For a custom dish, only the row with the
            // lowest FENTRYID joins. For example, with entries 11, 12 and 13, a custom dish keeps
            // only 11. That single row still supplies the department, while the ingredients come
            // from the card entries.
            strSql.AppendLine(" INNER JOIN t_TALNOVEL_MaterialList TSE ON TS.FOODID = TSE.FOODID AND (TS.ISUSERDEFINE = 0 OR TSE.FENTRYID = (SELECT MIN(FENTRYID) FROM t_TALNOVEL_MaterialList WHERE FOODID = TS.FOODID)) ");
            strSql.AppendLine(" --部门表		根据部门取到部门仓 ");
            // The department decides the stock: the ingredient is taken out of the department's
            // own stock FDEPTSTOCKID.
            strSql.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TSE.FDEPTID = TDPT.FDEPTID ");
            strSql.AppendLine(" --物料参考成本 ");
            // This is an inner join on the material-list material, so a row is dropped when that
            // material has no material stock record, even when the dish is custom and reports card
            // materials.
            strSql.AppendLine(" INNER JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID  ");
            // The inherited link is spliced in between the inner joins, so any alias it needs from
            // TS, TSE, TDPT or TMS must already be joined at this point.
            LinkMaterialTable(strSql);
            // Only department stocks whose FSTOCKPROPERTY is '5' are kept; a department whose
            // stock has another property contributes no rows.
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TDPT.FDEPTSTOCKID=TBS.FSTOCKID AND FSTOCKPROPERTY = '5'");
            // The card is matched on both order and shop, so a card from another shop for the same
            // order id is not used.
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.ORDERID = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            // Each card entry becomes its own row, which is how a custom dish expands into its
            // individual ingredients.
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            strSql.AppendLine(" LEFT JOIN t_BD_MaterialStock TDCMS ON TDCE.FMATERIALID = TDCMS.FMATERIALID");
            strSql.AppendLine(" WHERE ");
            // The shared date filter is written against TS.FDATE, so the alias is rewritten to
            // TS.ORDERTIME. It must be a full condition, because it comes straight after WHERE and
            // every later filter is joined with AND.
            strSql.AppendLine(qzDateFilter.Replace("TS.FDATE", "TS.ORDERTIME"));
            // The material, stock and forbid filters are optional. An empty string adds nothing,
            // and a non-empty one is wrapped in parentheses so that an OR inside it cannot escape
            // the AND chain.
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", stkFilter));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            // Only bills not cancelled are counted here; cancelled bills are handled by the cancel
            // statements, which add a cause-table condition.
            strSql.AppendLine(" AND TS.ISCANCELED = 0 ");

            // The parameter list is empty because every value, including the filters, is written
            // straight into the SQL text.
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

            // The calls that follow alternate detail and opening statements: cancelled dishes,
            // then flavours, then cancelled flavours. Each statement repeats the filters above, so
            // changes to joins or filters have to be copied into all eight.
            GetQcDataSql(lstSql);

            GetCancelFoodSql(lstSql);

            GetCancelFoodQCSql(lstSql);

            GetFoodFeelSql(lstSql);

            GetFoodFeelQCSql(lstSql);

            GetCancelFoodFeelSql(lstSql);

            GetCancelFoodFeelQCSql(lstSql);
        }

        /// <summary>
        /// 生成初始化sql
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Builds the opening-balance insert for sold dishes. It uses the same joins and
            // filters as the detail statement but sums the quantities, and it omits price, amount
            // and the TDCMS join because no price is written.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql()); //插入期初数据引导

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine("TS.FSHOPID AS FSTOCKORGID, 'BD_OwnerOrg' AS FOWNERTYPEID, TS.FSHOPID AS FOWNERID,");
            // Opening rows get FORDERBY -200 and direction 'I', so an ascending sort on FORDERBY
            // puts them before the detail rows, which carry 0.
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            // The CASE on ISUSERDEFINE is valid after aggregation only because ISUSERDEFINE and
            // both material ids appear in the GROUP BY.
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCE.FMATERIALID ELSE TSE.FMATERIALID END AS FMATERIALID, \t\t\t\t--物料ID ");
            strSql.AppendLine(" 0 AS FAUXPROPID, ");
            strSql.AppendLine(" ' ' AS FLOTNO, ");
            strSql.AppendLine(" TDPT.FDEPTSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" 0 AS FSTOCKLOCID, ");
            strSql.AppendLine(" 0 AS FSTOCKSTATUSID, ");
            // For example, two plain bills for the same shop, material and stock, with QTY 2 and
            // QTY 3 and a material-list quantity of 0.5, sum to 2 × 0.5 + 3 × 0.5 = 2.5.
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN SUM(TS.QTY * TDCE.FQTY) ELSE SUM(TS.QTY * TSE.FQTY) END AS FBASEQCQTY,   --期初基本单位数量 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN SUM(TS.QTY * TDCE.FQTY) ELSE SUM(TS.QTY * TSE.FQTY) END AS FSECQCQTY   --期初单位数量 ");
            strSql.AppendLine(" FROM POS_BILLFOOD TS ");
            strSql.AppendLine(" --食品成本卡	取到物料，部门 ");
            strSql.AppendLine(" INNER JOIN t_TALNOVEL_MaterialList TSE ON TS.FOODID = TSE.FOODID AND (TS.ISUSERDEFINE = 0 OR TSE.FENTRYID = (SELECT MIN(FENTRYID) FROM t_TALNOVEL_MaterialList WHERE FOODID = TS.FOODID)) ");
            strSql.AppendLine(" --部门表		根据部门取到部门仓 ");
            strSql.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TSE.FDEPTID = TDPT.FDEPTID ");
            strSql.AppendLine(" --物料参考成本 ");
            strSql.AppendLine(" INNER JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID  ");
            LinkMaterialTable(strSql);
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TDPT.FDEPTSTOCKID=TBS.FSTOCKID AND FSTOCKPROPERTY = '5'");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.ORDERID = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter.Replace("TS.FDATE", "TS.ORDERTIME"));
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", stkFilter));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            strSql.AppendLine(" AND TS.ISCANCELED = 0 ");
            // The grouping key keeps custom and plain rows apart and splits them by stock and
            // material, so one shop can produce several opening rows for the same material from
            // different stocks.
            strSql.AppendLine("GROUP BY TS.FSHOPID,TSE.FMATERIALID,TDPT.FDEPTSTOCKID,TS.ISUSERDEFINE,TDCE.FMATERIALID");
            // This opening statement is appended right after the sold-dish detail statement,
            // keeping the detail-then-opening order that the other pairs follow.
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Same as the sold-dish detail statement, but for cancelled bills; the only additions are
        /// the cancel-cause join and ISCANCELED = 1.
        /// </summary>
        public void GetCancelFoodSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql()); //插入引导
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine("TS.FSHOPID AS FSTOCKORGID, 'BD_OwnerOrg' AS FOWNERTYPEID, TS.FSHOPID AS FOWNERID,");
            strSql.AppendLine("0 AS FSTOCKERID,0 AS FSTOCKERGROUPID,");
            strSql.AppendLine(" 0 AS FORDERBY, ");
            strSql.AppendLine(" 'O' AS FSTOCKIO, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCMS.FREFCOST ELSE TMS.FREFCOST END AS FIOPRICE, \t\t\t                    --单据上的出入库单价 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCMS.FREFCOST * TS.QTY * TDCE.FQTY ELSE TMS.FREFCOST * TS.QTY * TSE.FQTY END AS FIOAMOUNT,\t\t\t        --单据上的出入库金额 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCE.FMATERIALID ELSE TSE.FMATERIALID END AS FMATERIALID, \t\t\t\t--物料ID ");
            strSql.AppendLine(" 1 AS FCURRID,\t\t                        --币别 ");
            strSql.AppendLine(" 0 AS FAUXPROPID,\t\t                        --辅助属性ID ");
            strSql.AppendFormat(" {0} AS FDATE, ", "TS.ORDERTIME");
            strSql.AppendLine(" TS.ORDERTIME AS FCREATEDATE,\t\t\t\t    --创建日期 ");
            strSql.AppendLine(" ' ' AS FLOTNO,\t\t    --批次 ");
            strSql.AppendLine(" TDPT.FDEPTSTOCKID AS FSTOCKID,\t\t\t\t\t--仓库ID ");
            strSql.AppendLine(" 0 AS FSTOCKLOCID,\t--仓位值ID ");
            strSql.AppendLine(" 0 AS FSTOCKSTATUSID,\t\t--仓库状态 ");
            strSql.AppendLine(" 0 AS FKEEPERTYPEID,0 AS FKEEPERID,TS.ORDERTIME AS FPRODUCEDATE,TS.ORDERTIME AS FEXPIRYDATE,0 AS FBOMID, --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            strSql.AppendFormat(" '{0}' AS FFORMID, ", "POS_BILLFOOD");
            strSql.AppendFormat(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("食品销售单", "016003000000341", SubSystemType.REPORT));
            strSql.AppendLine(" TS.BILLID AS FBILLID, ");
            strSql.AppendLine(" '' AS FBILLNO, ");
            strSql.AppendLine(" '' AS FBILLTYPE, ");
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" 0 AS FSECINQTY, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TS.QTY * TDCE.FQTY ELSE TS.QTY * TSE.FQTY END AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TS.QTY * TDCE.FQTY ELSE TS.QTY * TSE.FQTY END AS FSECOUTQTY  ");
            strSql.AppendLine(" FROM POS_BILLFOOD TS ");
            strSql.AppendLine(" --食品成本卡	取到物料，部门 ");
            // The MIN(FENTRYID) rule applies here as well, so a cancelled custom dish still joins
            // a single material-list row for its department.
            strSql.AppendLine(" INNER JOIN t_TALNOVEL_MaterialList TSE ON TS.FOODID = TSE.FOODID AND (TS.ISUSERDEFINE = 0 OR TSE.FENTRYID = (SELECT MIN(FENTRYID) FROM t_TALNOVEL_MaterialList WHERE FOODID = TS.FOODID)) ");
            strSql.AppendLine(" --部门表		根据部门取到部门仓 ");
            strSql.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TSE.FDEPTID = TDPT.FDEPTID ");
            strSql.AppendLine(" --物料参考成本 ");
            strSql.AppendLine(" INNER JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID  ");
            strSql.AppendLine(" --取消原因表 ");
            // A cancelled bill is reported only when it has a cause row whose ISOUT is 0.
            // Cancelled bills with no cause, or with another ISOUT value, produce no stock
            // movement.
            strSql.AppendLine(" INNER JOIN POS_Cause PC ON TS.CauseID = PC.FID AND PC.ISOUT = 0 ");
            LinkMaterialTable(strSql);
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TDPT.FDEPTSTOCKID=TBS.FSTOCKID AND FSTOCKPROPERTY = '5'");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.ORDERID = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            strSql.AppendLine(" LEFT JOIN t_BD_MaterialStock TDCMS ON TDCE.FMATERIALID = TDCMS.FMATERIALID");
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter.Replace("TS.FDATE", "TS.ORDERTIME"));
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", stkFilter));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            // Rows still get direction 'O', so these cancelled bills appear as outbound
            // consumption just like sales.
            strSql.AppendLine(" AND TS.ISCANCELED = 1 ");

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Opening-balance counterpart of GetCancelFoodSql: it applies the same cause condition and
        /// grouped sums as GetQcDataSql.
        /// </summary>
        private void GetCancelFoodQCSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql()); //插入期初数据引导

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine("TS.FSHOPID AS FSTOCKORGID, 'BD_OwnerOrg' AS FOWNERTYPEID, TS.FSHOPID AS FOWNERID,");
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCE.FMATERIALID ELSE TSE.FMATERIALID END AS FMATERIALID, \t\t\t\t--物料ID ");
            strSql.AppendLine(" 0 AS FAUXPROPID, ");
            strSql.AppendLine(" ' ' AS FLOTNO, ");
            strSql.AppendLine(" TDPT.FDEPTSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" 0 AS FSTOCKLOCID, ");
            strSql.AppendLine(" 0 AS FSTOCKSTATUSID, ");
            // The sums follow the same per-unit rule as the detail rows, limited here to cancelled
            // bills whose cause has ISOUT 0.
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN SUM(TS.QTY * TDCE.FQTY) ELSE SUM(TS.QTY * TSE.FQTY) END AS FBASEQCQTY,   --期初基本单位数量 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN SUM(TS.QTY * TDCE.FQTY) ELSE SUM(TS.QTY * TSE.FQTY) END AS FSECQCQTY   --期初单位数量 ");
            strSql.AppendLine(" FROM POS_BILLFOOD TS ");
            strSql.AppendLine(" --食品成本卡	取到物料，部门 ");
            strSql.AppendLine(" INNER JOIN t_TALNOVEL_MaterialList TSE ON TS.FOODID = TSE.FOODID AND (TS.ISUSERDEFINE = 0 OR TSE.FENTRYID = (SELECT MIN(FENTRYID) FROM t_TALNOVEL_MaterialList WHERE FOODID = TS.FOODID)) ");
            strSql.AppendLine(" --部门表		根据部门取到部门仓 ");
            strSql.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TSE.FDEPTID = TDPT.FDEPTID ");
            strSql.AppendLine(" --物料参考成本 ");
            strSql.AppendLine(" INNER JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID  ");
            strSql.AppendLine(" --取消原因表 ");
            // Because this is an inner join, the opening totals leave out the same cancelled bills
            // that the detail statement leaves out.
            strSql.AppendLine(" INNER JOIN POS_Cause PC ON TS.CauseID = PC.FID AND PC.ISOUT = 0 ");
            LinkMaterialTable(strSql);
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TDPT.FDEPTSTOCKID=TBS.FSTOCKID AND FSTOCKPROPERTY = '5'");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.ORDERID = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter.Replace("TS.FDATE", "TS.ORDERTIME"));
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", stkFilter));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            // This statement and its detail twin are the only ones that select cancelled dishes;
            // the sold statements exclude them with ISCANCELED = 0.
            strSql.AppendLine(" AND TS.ISCANCELED = 1 ");
            strSql.AppendLine("GROUP BY TS.FSHOPID,TSE.FMATERIALID,TDPT.FDEPTSTOCKID,TS.ISUSERDEFINE,TDCE.FMATERIALID");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Detail statement for the flavour add-ons of sold dishes. It reaches ingredients through
        /// the flavour table instead of the food's material list, and labels the rows with their
        /// own form id.
        /// </summary>
        public void GetFoodFeelSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql()); //插入引导
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine("TS.FSHOPID AS FSTOCKORGID, 'BD_OwnerOrg' AS FOWNERTYPEID, TS.FSHOPID AS FOWNERID,");
            strSql.AppendLine("0 AS FSTOCKERID,0 AS FSTOCKERGROUPID,");
            strSql.AppendLine(" 0 AS FORDERBY, ");
            strSql.AppendLine(" 'O' AS FSTOCKIO, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCMS.FREFCOST ELSE TMS.FREFCOST END AS FIOPRICE, \t\t\t                    --单据上的出入库单价 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCMS.FREFCOST * TS.QTY * TDCE.FQTY ELSE TMS.FREFCOST * TS.QTY * TSE.FQTY END AS FIOAMOUNT,\t\t\t        --单据上的出入库金额 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCE.FMATERIALID ELSE TSE.FMATERIALID END AS FMATERIALID, \t\t\t\t--物料ID ");
            strSql.AppendLine(" 1 AS FCURRID,\t\t                        --币别 ");
            strSql.AppendLine(" 0 AS FAUXPROPID,\t\t                        --辅助属性ID ");
            strSql.AppendFormat(" {0} AS FDATE, ", "TS.ORDERTIME");
            strSql.AppendLine(" TS.ORDERTIME AS FCREATEDATE,\t\t\t\t    --创建日期 ");
            strSql.AppendLine(" ' ' AS FLOTNO,\t\t    --批次 ");
            strSql.AppendLine(" TDPT.FDEPTSTOCKID AS FSTOCKID,\t\t\t\t\t--仓库ID ");
            strSql.AppendLine(" 0 AS FSTOCKLOCID,\t--仓位值ID ");
            strSql.AppendLine(" 0 AS FSTOCKSTATUSID,\t\t--仓库状态 ");
            strSql.AppendLine(" 0 AS FKEEPERTYPEID,0 AS FKEEPERID,TS.ORDERTIME AS FPRODUCEDATE,TS.ORDERTIME AS FEXPIRYDATE,0 AS FBOMID, --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            // A separate form id and bill name let flavour consumption be told apart from the
            // dish's own ingredients in the report.
            strSql.AppendFormat(" '{0}' AS FFORMID, ", "POS_BILLFOODFEEL");
            strSql.AppendFormat(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("食品销售单口味表", "016003000000342", SubSystemType.REPORT));
            strSql.AppendLine(" TS.BILLID AS FBILLID, ");
            strSql.AppendLine(" '' AS FBILLNO, ");
            strSql.AppendLine(" '' AS FBILLTYPE, ");
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" 0 AS FSECINQTY, ");
            // In the plain branch the quantity is the dish quantity times the flavour entry
            // quantity; for example, QTY 2 and an entry quantity of 0.1 give 0.2.
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TS.QTY * TDCE.FQTY ELSE TS.QTY * TSE.FQTY END AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TS.QTY * TDCE.FQTY ELSE TS.QTY * TSE.FQTY END AS FSECOUTQTY  ");
            strSql.AppendLine(" FROM POS_BILLFOOD TS  ");
            // Flavour records are joined by order id only, so every flavour row of an order
            // multiplies each bill line of that order that passes the filters.
            strSql.AppendLine(" INNER JOIN POSBILLFOODFEEL BFF ON TS.ORDERID = BFF.FORDERID ");
            strSql.AppendLine(" --食品成本卡	取到物料，部门 ");
            // T_TALNOVEL_FeelEntry stands in the TSE role here, so the quantity, material and
            // department columns below read flavour-entry fields.
            strSql.AppendLine(" INNER JOIN T_TALNOVEL_FeelEntry TSE ON BFF.FFEELID = TSE.FID ");
            strSql.AppendLine(" --部门表		根据部门取到部门仓 ");
            // The flavour entry names its department through FDEPARTMENTID, and that department's
            // stock is the one charged.
            strSql.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TSE.FDEPARTMENTID = TDPT.FDEPTID ");
            strSql.AppendLine(" --物料参考成本 ");
            strSql.AppendLine(" INNER JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID  ");
            LinkMaterialTable(strSql);
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TDPT.FDEPTSTOCKID=TBS.FSTOCKID AND FSTOCKPROPERTY = '5'");
            // The custom cost card is still matched on the dish's order, so the ISUSERDEFINE
            // branch reads the dish card even for flavour rows.
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.ORDERID = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            strSql.AppendLine(" LEFT JOIN t_BD_MaterialStock TDCMS ON TDCE.FMATERIALID = TDCMS.FMATERIALID");
            strSql.AppendLine(" WHERE ");
            // The flavour statements apply the same date rewrite and optional filters as the dish
            // statements, so the same time range and restrictions hold across all eight.
            strSql.AppendLine(qzDateFilter.Replace("TS.FDATE", "TS.ORDERTIME"));
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", stkFilter));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            // Sold flavours only; cancelled ones are picked up by GetCancelFoodFeelSql.
            strSql.AppendLine(" AND TS.ISCANCELED = 0 ");


            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// Opening-balance counterpart of GetFoodFeelSql, grouped by the same key as the dish
        /// opening statements.
        /// </summary>
        private void GetFoodFeelQCSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql()); //插入期初数据引导

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine("TS.FSHOPID AS FSTOCKORGID, 'BD_OwnerOrg' AS FOWNERTYPEID, TS.FSHOPID AS FOWNERID,");
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCE.FMATERIALID ELSE TSE.FMATERIALID END AS FMATERIALID, \t\t\t\t--物料ID ");
            strSql.AppendLine(" 0 AS FAUXPROPID, ");
            strSql.AppendLine(" ' ' AS FLOTNO, ");
            strSql.AppendLine(" TDPT.FDEPTSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" 0 AS FSTOCKLOCID, ");
            strSql.AppendLine(" 0 AS FSTOCKSTATUSID, ");
            // The sums multiply the dish quantity by the flavour entry quantity in the plain
            // branch, or by the card entry quantity when ISUSERDEFINE is 1.
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN SUM(TS.QTY * TDCE.FQTY) ELSE SUM(TS.QTY * TSE.FQTY) END AS FBASEQCQTY,   --期初基本单位数量 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN SUM(TS.QTY * TDCE.FQTY) ELSE SUM(TS.QTY * TSE.FQTY) END AS FSECQCQTY   --期初单位数量 ");
            strSql.AppendLine(" FROM POS_BILLFOOD TS  ");
            // Unlike the dish statements, no MIN(FENTRYID) restriction is applied, so every entry
            // of the joined flavour takes part.
            strSql.AppendLine(" INNER JOIN POSBILLFOODFEEL BFF ON TS.ORDERID = BFF.FORDERID ");
            strSql.AppendLine(" --食品成本卡	取到物料，部门 ");
            strSql.AppendLine(" INNER JOIN T_TALNOVEL_FeelEntry TSE ON BFF.FFEELID = TSE.FID ");
            strSql.AppendLine(" --部门表		根据部门取到部门仓 ");
            strSql.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TSE.FDEPARTMENTID = TDPT.FDEPTID ");
            strSql.AppendLine(" --物料参考成本 ");
            strSql.AppendLine(" INNER JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID  ");
            LinkMaterialTable(strSql);
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TDPT.FDEPTSTOCKID=TBS.FSTOCKID AND FSTOCKPROPERTY = '5'");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.ORDERID = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter.Replace("TS.FDATE", "TS.ORDERTIME"));
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", stkFilter));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            strSql.AppendLine(" AND TS.ISCANCELED = 0 ");
            // The grouping uses TSE.FMATERIALID, which here is the flavour entry's material, so
            // flavour and dish totals for the same material become separate rows.
            strSql.AppendLine("GROUP BY TS.FSHOPID,TSE.FMATERIALID,TDPT.FDEPTSTOCKID,TS.ISUSERDEFINE,TDCE.FMATERIALID");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Detail statement for flavours on cancelled bills. It combines the flavour joins with the
        /// cause condition used by GetCancelFoodSql.
        /// </summary>
        public void GetCancelFoodFeelSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql()); //插入引导
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine("TS.FSHOPID AS FSTOCKORGID, 'BD_OwnerOrg' AS FOWNERTYPEID, TS.FSHOPID AS FOWNERID,");
            strSql.AppendLine("0 AS FSTOCKERID,0 AS FSTOCKERGROUPID,");
            strSql.AppendLine(" 0 AS FORDERBY, ");
            strSql.AppendLine(" 'O' AS FSTOCKIO, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCMS.FREFCOST ELSE TMS.FREFCOST END AS FIOPRICE, \t\t\t                    --单据上的出入库单价 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCMS.FREFCOST * TS.QTY * TDCE.FQTY ELSE TMS.FREFCOST * TS.QTY * TSE.FQTY END AS FIOAMOUNT,\t\t\t        --单据上的出入库金额 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCE.FMATERIALID ELSE TSE.FMATERIALID END AS FMATERIALID, \t\t\t\t--物料ID ");
            strSql.AppendLine(" 1 AS FCURRID,\t\t                        --币别 ");
            strSql.AppendLine(" 0 AS FAUXPROPID,\t\t                        --辅助属性ID ");
            strSql.AppendFormat(" {0} AS FDATE, ", "TS.ORDERTIME");
            strSql.AppendLine(" TS.ORDERTIME AS FCREATEDATE,\t\t\t\t    --创建日期 ");
            strSql.AppendLine(" ' ' AS FLOTNO,\t\t    --批次 ");
            strSql.AppendLine(" TDPT.FDEPTSTOCKID AS FSTOCKID,\t\t\t\t\t--仓库ID ");
            strSql.AppendLine(" 0 AS FSTOCKLOCID,\t--仓位值ID ");
            strSql.AppendLine(" 0 AS FSTOCKSTATUSID,\t\t--仓库状态 ");
            strSql.AppendLine(" 0 AS FKEEPERTYPEID,0 AS FKEEPERID,TS.ORDERTIME AS FPRODUCEDATE,TS.ORDERTIME AS FEXPIRYDATE,0 AS FBOMID, --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            // These rows reuse the flavour form id and name, so cancelled flavour rows carry the
            // same label as sold flavour rows.
            strSql.AppendFormat(" '{0}' AS FFORMID, ", "POS_BILLFOODFEEL");
            strSql.AppendFormat(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("食品销售单口味表", "016003000000342", SubSystemType.REPORT));
            strSql.AppendLine(" TS.BILLID AS FBILLID, ");
            strSql.AppendLine(" '' AS FBILLNO, ");
            strSql.AppendLine(" '' AS FBILLTYPE, ");
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" 0 AS FSECINQTY, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TS.QTY * TDCE.FQTY ELSE TS.QTY * TSE.FQTY END AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TS.QTY * TDCE.FQTY ELSE TS.QTY * TSE.FQTY END AS FSECOUTQTY  ");
            strSql.AppendLine(" FROM POS_BILLFOOD TS  ");
            strSql.AppendLine(" INNER JOIN POSBILLFOODFEEL BFF ON TS.ORDERID = BFF.FORDERID ");
            strSql.AppendLine(" --食品成本卡	取到物料，部门 ");
            strSql.AppendLine(" INNER JOIN T_TALNOVEL_FeelEntry TSE ON BFF.FFEELID = TSE.FID ");
            strSql.AppendLine(" --部门表		根据部门取到部门仓 ");
            strSql.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TSE.FDEPARTMENTID = TDPT.FDEPTID ");
            strSql.AppendLine(" --物料参考成本 ");
            strSql.AppendLine(" INNER JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID  ");
            strSql.AppendLine(" --取消原因表 ");
            // The same ISOUT = 0 cause condition as the dish cancel statements decides whether a
            // cancelled flavour counts as consumption.
            strSql.AppendLine(" INNER JOIN POS_Cause PC ON TS.CauseID = PC.FID AND PC.ISOUT = 0 ");
            LinkMaterialTable(strSql);
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TDPT.FDEPTSTOCKID=TBS.FSTOCKID AND FSTOCKPROPERTY = '5'");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.ORDERID = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            strSql.AppendLine(" LEFT JOIN t_BD_MaterialStock TDCMS ON TDCE.FMATERIALID = TDCMS.FMATERIALID");
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter.Replace("TS.FDATE", "TS.ORDERTIME"));
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", stkFilter));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            // Cancelled bills only; this statement and GetCancelFoodFeelQCSql are the last two
            // appended by GetFullSql.
            strSql.AppendLine(" AND TS.ISCANCELED = 1 ");

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Opening-balance counterpart of GetCancelFoodFeelSql, and the last statement GetFullSql
        /// adds.
        /// </summary>
        private void GetCancelFoodFeelQCSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql()); //插入期初数据引导

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine("TS.FSHOPID AS FSTOCKORGID, 'BD_OwnerOrg' AS FOWNERTYPEID, TS.FSHOPID AS FOWNERID,");
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN TDCE.FMATERIALID ELSE TSE.FMATERIALID END AS FMATERIALID, \t\t\t\t--物料ID ");
            strSql.AppendLine(" 0 AS FAUXPROPID, ");
            strSql.AppendLine(" ' ' AS FLOTNO, ");
            strSql.AppendLine(" TDPT.FDEPTSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" 0 AS FSTOCKLOCID, ");
            strSql.AppendLine(" 0 AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN SUM(TS.QTY * TDCE.FQTY) ELSE SUM(TS.QTY * TSE.FQTY) END AS FBASEQCQTY,   --期初基本单位数量 ");
            strSql.AppendLine(" CASE WHEN TS.ISUSERDEFINE = 1 THEN SUM(TS.QTY * TDCE.FQTY) ELSE SUM(TS.QTY * TSE.FQTY) END AS FSECQCQTY   --期初单位数量 ");
            strSql.AppendLine(" FROM POS_BILLFOOD TS  ");
            strSql.AppendLine(" INNER JOIN POSBILLFOODFEEL BFF ON TS.ORDERID = BFF.FORDERID ");
            strSql.AppendLine(" --食品成本卡	取到物料，部门 ");
            // Flavour entries stand in for TSE here too, so the quantity and material come from
            // the flavour while the cause and cancel conditions come from the bill.
            strSql.AppendLine(" INNER JOIN T_TALNOVEL_FeelEntry TSE ON BFF.FFEELID = TSE.FID ");
            strSql.AppendLine(" --部门表		根据部门取到部门仓 ");
            strSql.AppendLine(" INNER JOIN T_BD_DEPARTMENT TDPT ON TSE.FDEPARTMENTID = TDPT.FDEPTID ");
            strSql.AppendLine(" --物料参考成本 ");
            strSql.AppendLine(" INNER JOIN t_BD_MaterialStock TMS ON TSE.FMATERIALID = TMS.FMATERIALID  ");
            strSql.AppendLine(" --取消原因表 ");
            // Cancelled flavour totals require the same cause row with ISOUT 0 as their detail
            // rows.
            strSql.AppendLine(" INNER JOIN POS_Cause PC ON TS.CauseID = PC.FID AND PC.ISOUT = 0 ");
            LinkMaterialTable(strSql);
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TDPT.FDEPTSTOCKID=TBS.FSTOCKID AND FSTOCKPROPERTY = '5'");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCard TDC ON TS.ORDERID = TDC.FORDERID AND TS.FSHOPID = TDC.FSALEORGID");
            strSql.AppendLine(" LEFT JOIN T_DEFIN_CustomCostCardEntry TDCE ON TDCE.FID = TDC.FID");
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter.Replace("TS.FDATE", "TS.ORDERTIME"));
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(String.Format(" AND ({0}) ", stkFilter));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            strSql.AppendLine(" AND TS.ISCANCELED = 1 ");
            // The grouping key matches the other opening statements, so all opening rows share one
            // layout for the inherited insert head.
            strSql.AppendLine("GROUP BY TS.FSHOPID,TSE.FMATERIALID,TDPT.FDEPTSTOCKID,TS.ISUSERDEFINE,TDCE.FMATERIALID");
            // With this statement appended, lstSql holds all eight statements, and none of them
            // carry parameters.
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
       

    }
}
