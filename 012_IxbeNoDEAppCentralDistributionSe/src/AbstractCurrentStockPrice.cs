/*
 * Recomputes the unit price column FDEPRICE of t_stk_inventory when stock bills go through an
 * operation. A subclass calls DoOperationTransaction from EndOperationTransaction with the
 * property keys of its bill. Each entry is converted to a base-unit quantity and price, and the
 * entries are summed per material, stock org, owner, stock and lot. The sums are written to a
 * session temp table and merged into inventory with the formula that SQLFormat selects.
 * OnPreparePropertys adds AppendProperty to the loaded fields so the keys read there are present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    
    /// <summary>
    /// 餐饮库存取价服务插件：审核、反审核时调用,入库类单据
    /// </summary>
    [Description("餐饮库存取价服务插件：审核、反审核时调用, 入库类单据")]
    public abstract class AbstractCurrentStockPrice : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        protected const string WHERECLAUSEFORMAT = "where FMATERIALID={0} and FSTOCKORGID={1} and FOWNERID={2} and FSTOCKID={3} and FBASEUNITID={4} and FLOT = {5}";
        /// <summary>
        /// Its text is not executed in this class. UpdateInVentoryDEPrice only compares SQLFormat
        /// against this constant to choose the inbound MERGE, whose CASE follows the same formula
        /// with {0} as quantity and {1} as amount.
        /// </summary>
        protected const string InSQLFORMAT = "update t_stk_inventory set FDEPRICE=case when FBASEQTY-({0})>=0 AND FBASEQTY>0 then CONVERT(decimal(23,10),(FBASEQTY-({0}))*FDEPRICE+({1}))/FBASEQTY when FBASEQTY-({0})<0  then ({1})/({0}) else 0 end {2};";

        /// <summary>
        /// SQLFormat returns this for the outbound case; any value other than InSQLFORMAT leads
        /// UpdateInVentoryDEPrice to the outbound MERGE.
        /// </summary>
        protected const string OutSQLFORMAT = "update t_stk_inventory set FDEPRICE=case when FBASEQTY>0 and ((FBASEQTY+({0}))*FDEPRICE-({1}))>0 then CONVERT(decimal(23,10),(FBASEQTY+({0}))*FDEPRICE-({1}))/FBASEQTY else 0 end {2};";


        /// <summary>
        /// Audit selects the inbound formula and every other operation the outbound one, so
        /// unauditing an inbound bill backs its amount out again. Subclasses can swap the two.
        /// </summary>
        protected virtual string SQLFormat
        {
            get
            {
                if (this.FormOperation.Operation == "Audit")
                    return InSQLFORMAT;

                return OutSQLFORMAT;
            }
        }

        /// <summary>
        /// Field keys loaded before the operation. These defaults match DoOperationTransaction's
        /// default unit and quantity keys (UnitID, RealQty); subclasses that pass other keys
        /// replace the list.
        /// </summary>
        protected virtual List<string> AppendProperty
        {
            get
            {
                return new List<string>()
            {
                "FBaseUnitPrice",
                "FMaterialID",
                "FLot",
                "FStockOrgId",
                "FOwnerID",
                "FStockID",
                "FBaseUnitID",
                "FLot",
                "FUnitID",
                "FRealQty","FPrice"
            };
            }
        }

        /// <summary>
        /// 反写即时单价的通用方法
        /// </summary>
        /// <param name="dataEntitys">一行或者多行单据</param>
        /// <param name="inStockStockOrgKey">一维标识</param>
        /// <param name="inStockEntryOwnerMapKey">二维标识：货主</param>
        /// <param name="inStockEntryMapKey">二维标识：单据体</param>
        /// <param name="inStockEntryMaterialMapKey">二维标识：物料</param>
        /// <param name="inStockEntryUnitIDMapKey">二维标识：计价单位</param>
        /// <param name="inStockEntryPriceMapKey">二维标识：价格</param>
        /// <param name="inStockEntryQtyMapKey">二维标识：数量</param>
        /// <param name="inStockEntryBaseUnitIDMapKey">二维标识：基本标识</param>
        /// <param name="inStockEntryStockIDMapKey">二维标识：仓库</param>
        /// <param name="inStockEntryLotKey">二维标识：批号</param>
        protected virtual void DoOperationTransaction(DynamicObject[] dataEntitys, string
            inStockStockOrgKey = "StockOrgId_ID", string inStockEntryOwnerMapKey = "OwnerId",
            string inStockEntryMapKey = "InStockEntry", string inStockEntryMaterialMapKey = "MaterialID",
            string inStockEntryUnitIDMapKey = "UnitID", string inStockEntryPriceMapKey = "Price",
            string inStockEntryQtyMapKey = "RealQty", string inStockEntryBaseUnitIDMapKey = "BaseUnitID",
            string inStockEntryStockIDMapKey = "StockID", string inStockEntryLotKey = "Lot")
        {
            // Entries from all bills are collected into one list, so rows that share a key across
            // bills are summed into one MERGE source row.
            List<InStockEntry> entries = new List<InStockEntry>();
            foreach (var inStockBill in dataEntitys)
            {
                DynamicObjectCollection inStockEntrys = inStockBill[inStockEntryMapKey] as DynamicObjectCollection;
                foreach (var inStockEntry in inStockEntrys)
                {
                    // Material, base unit and entry unit are reference objects, and their
                    // "msterID" value is taken as the id used for unit conversion and grouping.
                    long materialId =  long.Parse(((DynamicObject)inStockEntry[inStockEntryMaterialMapKey])["msterID"].ToString());
                    long baseUnitId = long.Parse(((DynamicObject)inStockEntry[inStockEntryBaseUnitIDMapKey])["msterID"].ToString());
                    long rateUnitId = long.Parse(((DynamicObject)inStockEntry[inStockEntryUnitIDMapKey])["msterID"].ToString());
                    decimal qty = decimal.Parse(inStockEntry[inStockEntryQtyMapKey].ToString());
                    // Zero-quantity rows add nothing to quantity or amount, and skipping them
                    // keeps price * qty / baseUnitQty from being computed for them.
                    if (qty == 0)
                        continue;
                    decimal price=decimal.Parse(inStockEntry[inStockEntryPriceMapKey].ToString());
                    IxbeNo.BD.Contracts.IUnitConvertService unitConvertSvr=ServiceHelper.GetUnitConvertService();
                    // Gets the rate from the entry's unit to the material's base unit. Both the
                    // service and the rate are fetched once per entry.
                    IxbeNo.Core.BD.UnitConvert unitConvert =unitConvertSvr.GetUnitConvertRate(this.Context,
                        new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
                    {
                        MasterId = materialId,
                        SourceUnitId = rateUnitId,
                        DestUnitId = baseUnitId
                    });
                    decimal baseUnitQty = unitConvert.ConvertQty(qty);
                    // Keeps the entry amount unchanged in base units. For example, 2 boxes at 30
                    // with 12 pieces per box give baseUnitQty 24 and baseUnitPrice 30 * 2 / 24 =
                    // 2.5, and 2.5 * 24 = 60 = 30 * 2.
                    decimal baseUnitPrice = price * qty / baseUnitQty;
                    // Stock org comes from the bill header and the other ids from the entry. A
                    // null lot becomes 0, so such rows group together and match inventory rows
                    // whose FLOT is 0.
                    entries.Add(
                        new InStockEntry()
                        {
                            MaterialId = materialId,
                            StockOrgId = Convert.ToInt32(inStockBill[inStockStockOrgKey]),
                            StockId = Convert.ToInt32(((DynamicObject)inStockEntry[inStockEntryStockIDMapKey])["msterID"]),
                            OwnerId = Convert.ToInt32(((DynamicObject)inStockEntry[inStockEntryOwnerMapKey])["msterID"]),
                            Lot = inStockEntry[inStockEntryLotKey] == null ? 0 : Convert.ToInt32(((DynamicObject)inStockEntry[inStockEntryLotKey])["msterID"]),
                            BaseUnitId = baseUnitId,
                            BaseUnitQty = baseUnitQty,
                            BaseUnitPrice = baseUnitPrice
                        });
                }
            }

            // Base unit is not part of the key, and Amount is recovered as price times quantity.
            // For example, entries of 24 at 2.5 and 10 at 3 with the same key give BaseUnitQty 34
            // and Amount 90. The query is lazy and runs in the loop below.
            var groups= entries.GroupBy(inStockEntry =>
                new { inStockEntry.MaterialId, inStockEntry.StockOrgId, inStockEntry.OwnerId,inStockEntry.StockId,inStockEntry.Lot})
                .Select(
                    stockGrp =>
                        new
                        {
                            stockGrp.Key.MaterialId,
                            stockGrp.Key.StockOrgId,
                            stockGrp.Key.OwnerId,
                            stockGrp.Key.StockId,
                            stockGrp.Key.Lot,
                            BaseUnitQty = stockGrp.Select(item => item.BaseUnitQty).Sum(),
                            Amount =stockGrp.Select(item=>item.BaseUnitPrice*item.BaseUnitQty).Sum(),
                        }
                    );

            // Creation, loading, merge and drop of the session table all happen inside this scope.
            using (SessionScope scope = new SessionScope())
            {
                // The returned name is the one used for the DataTable, the MERGE source and the
                // drop.
                string tableName = DBUtils.CreateSessionTemplateTable(this.Context, "T_STK_INVENTORY_DEPRICE", CreateInventoryDEPriceSql());

                var table = CteateInventoryDEPriceTable(tableName);
                DataRow dr;
                foreach (var item in groups)
                {
                    dr = table.NewRow();
                    dr["FMATERIALID"] = item.MaterialId;
                    dr["FSTOCKORGID"] = item.StockOrgId;
                    dr["FOWNERID"] = item.OwnerId;
                    dr["FSTOCKID"] = item.StockId;
                    dr["FLOT"] = item.Lot;
                    dr["FBASEUNITQTY"] = item.BaseUnitQty;
                    dr["FAMOUNT"] = item.Amount;
                    table.Rows.Add(dr);
                }
                // Loaded before the MERGE because the MERGE reads its source from this table. The
                // columns are DECIMAL(23,2), so quantities and amounts are kept there to two
                // decimal places.
                DBUtils.BulkInserts(this.Context,table);

                UpdateInVentoryDEPrice(tableName);

                DBUtils.DropSessionTemplateTable(this.Context, tableName);
                
            }
        }



        /// <summary>
        /// Column list for the session table; its names and order match
        /// CteateInventoryDEPriceTable.
        /// </summary>
        private string CreateInventoryDEPriceSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  (");
            sb.AppendLine("   FMATERIALID int NULL ,");
            sb.AppendLine("   FSTOCKORGID int NULL ,");
            sb.AppendLine("   FOWNERID int NULL ,");
            sb.AppendLine("   FSTOCKID int NULL ,");
            sb.AppendLine("   FLOT int NULL ,");
            sb.AppendLine("   FBASEUNITQTY DECIMAL(23,2) NULL ,");
            sb.AppendLine("   FAMOUNT DECIMAL(23,2) NULL ");
            sb.AppendLine("  )");
            return sb.ToString();
        }

        /// <summary>
        /// Picks the inbound MERGE when SQLFormat equals InSQLFORMAT and the outbound one
        /// otherwise. Only matching inventory rows are updated: a group with no row for its five
        /// keys changes nothing, and FBASEQTY itself is never written.
        /// </summary>
        private void UpdateInVentoryDEPrice(string tableName)
        {
            StringBuilder sb = new StringBuilder();
            if (this.SQLFormat == InSQLFORMAT)
            {
                sb.AppendLine("MERGE INTO t_stk_inventory t");
                sb.AppendLine("USING");
                sb.AppendLine("    ( SELECT    FMATERIALID ,");
                sb.AppendLine("                FSTOCKORGID ,");
                sb.AppendLine("                FOWNERID ,");
                sb.AppendLine("                FSTOCKID ,");
                sb.AppendLine("                FLOT ,");
                sb.AppendLine("                FBASEUNITQTY ,");
                sb.AppendLine("                FAMOUNT");
                sb.AppendFormat("        FROM    {0}  ", tableName);
                sb.AppendLine("      ) s");
                sb.AppendLine("ON t.FMATERIALID = s.FMATERIALID");
                sb.AppendLine("    AND t.FSTOCKORGID = s.FSTOCKORGID");
                sb.AppendLine("    AND t.FOWNERID = s.FOWNERID");
                sb.AppendLine("    AND t.FSTOCKID = s.FSTOCKID");
                sb.AppendLine("    AND t.FLOT = s.FLOT");
                sb.AppendLine("WHEN MATCHED THEN");
                // FBASEQTY minus the grouped quantity is taken as the stock before the receipt.
                // With FBASEQTY 100, FDEPRICE 2, quantity 34 and amount 90, the price becomes (66
                // * 2 + 90) / 100 = 2.22. When stock is below the grouped quantity, e.g. FBASEQTY
                // 20, the price is 90 / 34. When stock is not positive and not below the quantity,
                // the price is 0.
                sb.AppendLine("    UPDATE SET t.FDEPrice = CASE WHEN t.FBASEQTY - s.FBASEUNITQTY >= 0");
                sb.AppendLine("                                      AND t.FBASEQTY > 0");
                sb.AppendLine("                                 THEN CONVERT(DECIMAL(23, 10), ( t.FBASEQTY");
                sb.AppendLine("                                                              - s.FBASEUNITQTY )");
                sb.AppendLine("                                      * t.FDEPRICE + s.FAMOUNT) / FBASEQTY");
                sb.AppendLine("                                 WHEN FBASEQTY - s.FBASEUNITQTY < 0");
                sb.AppendLine("                                 THEN s.FAMOUNT / s.FBASEUNITQTY");
                sb.AppendLine("                                 ELSE 0");
                sb.AppendLine("                            END;");

            }
            else
            {
                sb.AppendLine("MERGE INTO t_stk_inventory t");
                sb.AppendLine("USING");
                sb.AppendLine("    ( SELECT    FMATERIALID ,");
                sb.AppendLine("                FSTOCKORGID ,");
                sb.AppendLine("                FOWNERID ,");
                sb.AppendLine("                FSTOCKID ,");
                sb.AppendLine("                FLOT ,");
                sb.AppendLine("                FBASEUNITQTY ,");
                sb.AppendLine("                FAMOUNT");
                sb.AppendFormat("        FROM    {0}  ", tableName);
                sb.AppendLine("    ) s");
                sb.AppendLine("ON t.FMATERIALID = s.FMATERIALID");
                sb.AppendLine("    AND t.FSTOCKORGID = s.FSTOCKORGID");
                sb.AppendLine("    AND t.FOWNERID = s.FOWNERID");
                sb.AppendLine("    AND t.FSTOCKID = s.FSTOCKID");
                sb.AppendLine("    AND t.FLOT = s.FLOT");
                sb.AppendLine("WHEN MATCHED THEN");
                // FBASEQTY plus the grouped quantity is taken as the stock before removal, and the
                // amount is taken out of its value. With FBASEQTY 66, FDEPRICE 2.22, quantity 34
                // and amount 90, (100 * 2.22 - 90) / 66 = 2, which undoes the inbound example.
                // Zero stock or a non-positive remaining value gives 0.
                sb.AppendLine("    UPDATE SET FDEPRICE = CASE WHEN FBASEQTY > 0");
                sb.AppendLine("                                    AND ( ( FBASEQTY + s.FBASEUNITQTY )");
                sb.AppendLine("                                          * FDEPRICE - s.FAMOUNT ) > 0");
                sb.AppendLine("                               THEN CONVERT(DECIMAL(23, 10), ( FBASEQTY");
                sb.AppendLine("                                                              + s.FBASEUNITQTY )");
                sb.AppendLine("                                    * FDEPRICE - s.FAMOUNT) / FBASEQTY");
                sb.AppendLine("                               ELSE 0");
                sb.AppendLine("                          END;");
            }
            // Runs the single MERGE against the table loaded by BulkInserts.
            DBUtils.Execute(this.Context, sb.ToString());

        }

        /// <summary>
        /// In-memory copy of the session table; it carries the session table's name and the same
        /// seven columns, typed int and decimal.
        /// </summary>
        private DataTable CteateInventoryDEPriceTable(string tableName)
        {
            var table = new DataTable(tableName);
            DataColumn materialIdColumn = new DataColumn("FMATERIALID", typeof(int));
            DataColumn stockOrgIdColumn = new DataColumn("FSTOCKORGID", typeof(int));
            DataColumn ownerIdColumn = new DataColumn("FOWNERID", typeof(int));
            DataColumn stockIdColumn = new DataColumn("FSTOCKID", typeof(int));
            DataColumn lotColumn = new DataColumn("FLOT", typeof(int));
            DataColumn baseUnitQtyColumn = new DataColumn("FBASEUNITQTY", typeof(decimal));
            DataColumn amountColumn = new DataColumn("FAMOUNT",typeof(decimal));
            
            table.Columns.Add(materialIdColumn);
            table.Columns.Add(stockOrgIdColumn);
            table.Columns.Add(ownerIdColumn);
            table.Columns.Add(stockIdColumn);
            table.Columns.Add(lotColumn);
            table.Columns.Add(baseUnitQtyColumn);
            table.Columns.Add(amountColumn);
            return table;
        }

        #region PlugIn 重写
        /// <summary>
        /// Adds each AppendProperty key as listed, repeats included, without calling the base
        /// method.
        /// </summary>
        public override void OnPreparePropertys(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreparePropertysEventArgs e)
        {
            foreach (var item in AppendProperty)
            {
                e.FieldKeys.Add(item);
            }
        }
        #endregion



    }
}
