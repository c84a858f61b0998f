/*
 * These tests run the central kitchen service plug-ins in two ways: convert rules through
 * host.Push, and operations such as Save, Audit and UnAudit through host.RunOperation. Data comes
 * from a SQL script or from tables created inline, and bills are loaded by primary key or built in
 * memory by ProcessSequence and OperationReport. Assertions read the pushed target bills, the
 * validation errors, or table rows read back after the operation. In the errors, DataEntityIndex
 * is the bill's zero-based position in the batch passed in.
 */
using System;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>013's convert and operation plug-ins.</summary>
    public class ServicePlugInTests
    {
        /// <summary>
        /// Some plug-ins sit in the ProcWorkShop sub-namespace, so their strings add
        /// ".ProcWorkShop" after Asm.
        /// </summary>
        private const string Asm = "IxbeNo.DE.App.CentralKitchen.ServicePlugIn";

        [Fact]
        public void ProcedureTaskPushGivesTheOperationReportOneRowPerTaskOutput()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "procedure_task.sql");

            // The selected row gives the source bill's primary key 1, entry 11, row index 0 and
            // the source form id.
            var result = host.Push("JALMEREN_ProcedureTask", "SFC_OPTRPT", new[] { Asm + ".ProcWorkShop.ProcedureTaskToMoRpt, " + Asm },
                new[] { new ListSelectedRow("1", "11", 0, "JALMEREN_ProcedureTask") });

            // One target bill has one row per output of the task entry: materials 3001 and 3002.
            // Each material is filled in as a base-data object, so its Number can be read;
            // operation description and order number come from the task.
            var bill = Assert.Single(result.TargetDataEntities).DataEntity;
            var rows = (DynamicObjectCollection)bill["OptRptEntry"];
            Assert.Equal(new object[] { 3001L, 3002L }, rows.Select(r => r["MaterialId_Id"]).ToArray());
            Assert.Equal("M3002", ((DynamicObject)rows[1]["MaterialId"])["Number"]);
            Assert.Equal("切配", rows[0]["OperDescription"]);
            Assert.Equal("MO0001", rows[0]["MoNumber"]);
        }

        [Fact]
        public void PreparationPushToMaterialRequestKeepsOnlyRowsStillToPick()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "prepare_mtrl.sql");
            string[] plugIn = { Asm + ".MO2AskGoods, " + Asm };
            var map = new System.Collections.Generic.Dictionary<string, string> { { "MaterialId", "FMATERIALID" } };

            // The map fills the target's MaterialId from the source column FMATERIALID. Of
            // PM0001's rows, only 3002's is still to pick, so one bill results.
            var result = host.Push("PRD_PREPAREMTRL", "DE_SCMS_ApplyGools", plugIn, new[] { new ListSelectedRow("1", null, 0, "PRD_PREPAREMTRL") }, map);

            Assert.Equal(3002L, Convert.ToInt64(Assert.Single(result.TargetDataEntities).DataEntity["MaterialId"]));
            // PM0002's only row is picked in full.
            Assert.Empty(host.Push("PRD_PREPAREMTRL", "DE_SCMS_ApplyGools", plugIn, new[] { new ListSelectedRow("2", null, 0, "PRD_PREPAREMTRL") }).TargetDataEntities);
        }

        [Fact]
        public void PreparationPushOfTwoBillsKeepsTheRowsStillToPickOfBoth()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "prepare_mtrl.sql");
            // PM0002's row: need 3, picked 1.
            DBUtils.Execute(host.Context, "UPDATE T_PRD_PREPAREMTRLENTRY SET FPICKEDQTY = 1, FSELPICKEDQTY = 1 WHERE FENTRYID = 21");
            var map = new System.Collections.Generic.Dictionary<string, string> { { "MaterialId", "FMATERIALID" } };

            // Both bills are pushed in one call and each row still to pick becomes its own target
            // bill, in selection order. That gives 3002 from PM0001 and 3001 from PM0002, whose
            // row needs 3 with 1 picked.
            var result = host.Push("PRD_PREPAREMTRL", "DE_SCMS_ApplyGools", new[] { Asm + ".MO2AskGoods, " + Asm },
                new[] { new ListSelectedRow("1", null, 0, "PRD_PREPAREMTRL"), new ListSelectedRow("2", null, 1, "PRD_PREPAREMTRL") }, map);

            Assert.Equal(new[] { 3002L, 3001L }, result.TargetDataEntities.Select(b => Convert.ToInt64(b.DataEntity["MaterialId"])).ToArray());
        }

        [Fact]
        public void UnAuditOfScaleDataSetsOnlyItsRecordBackToNotExecuted()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "elec_scale_data.sql");
            var scaleData = new DynamicObject(new DynamicObjectType("JALMEREN_ElectronicScaleData"));
            // Only record 2 is passed to UnAudit.
            scaleData["Id"] = 2L;

            IOperationResult result = host.RunOperation("JALMEREN_ElectronicScaleData", "UnAudit", new[] { Asm + ".ElecScaleDataUnAudit, " + Asm }, new[] { scaleData });

            Assert.True(result.IsSuccess);
            var status = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FID, FEXECUTESTATUS FROM T_TALNOVEL_ElecScaleData ORDER BY FID");
            // Record 1 keeps status "1" and only record 2 goes back to "0", so the update is
            // limited to the bills passed in.
            Assert.Equal(new[] { "1", "0" }, status.Select(r => (string)r["FEXECUTESTATUS"]).ToArray());
        }

        /// <summary>
        /// Builds a process sequence bill in memory with head 1, name 薯条 and BOM 9. Arguments come
        /// in pairs of material type and material id, each pair giving one FMaterialEntity row. The
        /// collection property is registered before head["FMaterialEntity"] is read so the row
        /// collection exists. Each material is named "M" plus its id, the name the error message
        /// shows.
        /// </summary>
        private static DynamicObject ProcessSequence(params object[] typeAndMaterial)
        {
            var rowType = new DynamicObjectType("FMaterialEntity");
            var head = new DynamicObject(new DynamicObjectType("JALMEREN_ProcessSequenceSet"));
            head.DynamicObjectType.RegisterCollectionProperty("FMaterialEntity", rowType);
            head["Id"] = 1L;
            head["Name"] = "薯条";
            head["FBOMId_Id"] = 9L;
            var rows = (DynamicObjectCollection)head["FMaterialEntity"];
            for (int i = 0; i < typeAndMaterial.Length; i += 2)
            {
                var material = new DynamicObject(new DynamicObjectType("BD_MATERIAL"));
                material["Id"] = typeAndMaterial[i + 1];
                material["Name"] = "M" + typeAndMaterial[i + 1];
                var row = new DynamicObject(rowType);
                row["FMaterialType"] = typeAndMaterial[i];
                row["FMaterialId"] = material;
                rows.Add(row);
            }
            return head;
        }

        [Fact]
        public void ProcessSequenceSaveRefusesAMaterialOutsideTheBomAndLetsBomChildrenAndTypeOneRowsPass()
        {
            var host = KitchenHost.New();
            // The BOM children as 033's stock-up setup makes them.
            DBUtils.Execute(host.Context, "CREATE TABLE IF NOT EXISTS T_ENG_BOMCHILD (FID BIGINT, FMATERIALID BIGINT, FENTRYID BIGINT, FUNITID BIGINT, "
                + "FNUMERATOR DECIMAL(23,10), FDENOMINATOR DECIMAL(23,10), FSCRAPRATE DECIMAL(23,10), FFIXSCRAPQTY DECIMAL(23,10))");
            // BOM 9 is left with a single child, material 3001.
            DBUtils.Execute(host.Context, "DELETE FROM T_ENG_BOMCHILD WHERE FID = 9");
            DBUtils.Execute(host.Context, "INSERT INTO T_ENG_BOMCHILD (FID, FMATERIALID) VALUES (9, 3001)");
            string[] save = { Asm + ".ProcessSequenceSetSave, " + Asm };

            // Both rows of the bad bill are type 2, and 3002 is not a child of BOM 9. In the good
            // bill, 3001 is a child and the type 1 row passes even with material 9999, which is in
            // no BOM.
            IOperationResult bad = host.RunOperation("JALMEREN_ProcessSequenceSet", "Save", save, new[] { ProcessSequence(2, 3001L, 2, 3002L) });
            IOperationResult good = host.RunOperation("JALMEREN_ProcessSequenceSet", "Save", save, new[] { ProcessSequence(2, 3001L, 1, 9999L) });

            Assert.False(bad.IsSuccess);
            // The one error names the row's material M3002 and the head's name as the parent.
            Assert.Equal("物料明细中的【M3002】在父项物料【薯条】的物料清单中不存在，不允许保存！", Assert.Single(bad.ValidationErrors).Message);
            Assert.True(good.IsSuccess);
        }

        [Fact]
        public void ProcessSequenceSaveChecksEveryBillOfTheBatch()
        {
            var host = KitchenHost.New();
            DBUtils.Execute(host.Context, "CREATE TABLE IF NOT EXISTS T_ENG_BOMCHILD (FID BIGINT, FMATERIALID BIGINT, FENTRYID BIGINT, FUNITID BIGINT, "
                + "FNUMERATOR DECIMAL(23,10), FDENOMINATOR DECIMAL(23,10), FSCRAPRATE DECIMAL(23,10), FFIXSCRAPQTY DECIMAL(23,10))");
            DBUtils.Execute(host.Context, "DELETE FROM T_ENG_BOMCHILD WHERE FID = 9");
            DBUtils.Execute(host.Context, "INSERT INTO T_ENG_BOMCHILD (FID, FMATERIALID) VALUES (9, 3001)");

            // The first bill passes and the second holds 3002, so a single error comes back with
            // DataEntityIndex 1, showing every bill of the batch is checked.
            IOperationResult result = host.RunOperation("JALMEREN_ProcessSequenceSet", "Save", new[] { Asm + ".ProcessSequenceSetSave, " + Asm },
                new[] { ProcessSequence(2, 3001L), ProcessSequence(2, 3002L) });

            Assert.False(result.IsSuccess);
            Assert.Equal("1 物料明细中的【M3002】在父项物料【薯条】的物料清单中不存在，不允许保存！", Assert.Single(result.ValidationErrors.Select(e => e.DataEntityIndex + " " + e.Message)));
        }

        /// <summary>
        /// Builds an operation report in memory from triples: task entry id, task output detail id
        /// and finished quantity, each triple giving one OptRptEntry row.
        /// </summary>
        private static DynamicObject OperationReport(params object[] entryDetailQty)
        {
            var rowType = new DynamicObjectType("OptRptEntry");
            var head = new DynamicObject(new DynamicObjectType("SFC_OPTRPT"));
            head.DynamicObjectType.RegisterCollectionProperty("OptRptEntry", rowType);
            var rows = (DynamicObjectCollection)head["OptRptEntry"];
            for (int i = 0; i < entryDetailQty.Length; i += 3)
            {
                var row = new DynamicObject(rowType);
                row["ProceTaskInfoEntryID"] = entryDetailQty[i];
                row["ProceTaskOpDetailID"] = entryDetailQty[i + 1];
                row["FinishQty"] = entryDetailQty[i + 2];
                rows.Add(row);
            }
            return head;
        }

        [Fact]
        public void OperationReportAuditFinishesATaskThatTheBatchsReportsCompleteTogether()
        {
            var host = KitchenHost.New();
            // The two task tables are dropped and recreated so the test controls them fully. Task
            // entry 11 starts at status '1', with outputs 101 planned 10 and 102 planned 4,
            // neither finished.
            DBUtils.Execute(host.Context, "DROP TABLE IF EXISTS T_CK_PROCETASKINFO, T_CK_PROCETASKOUTPUT");
            DBUtils.Execute(host.Context, "CREATE TABLE T_CK_PROCETASKINFO (FENTRYID BIGINT NOT NULL PRIMARY KEY, FTASKSTATUS CHAR(1))");
            DBUtils.Execute(host.Context, "CREATE TABLE T_CK_PROCETASKOUTPUT (FDETAILID BIGINT NOT NULL PRIMARY KEY, FENTRYID BIGINT, FPLANQTY DECIMAL(23,10), FFINISHQTY DECIMAL(23,10))");
            DBUtils.Execute(host.Context, "INSERT INTO T_CK_PROCETASKINFO VALUES (11, '1')");
            DBUtils.Execute(host.Context, "INSERT INTO T_CK_PROCETASKOUTPUT VALUES (101, 11, 10, 0), (102, 11, 4, 0)");

            // The first report gives 6 of output 101 and all of 102, the second the other 4 of 101 in two rows.
            IOperationResult result = host.RunOperation("SFC_OPTRPT", "Audit", new[] { Asm + ".ProcWorkShop.ProceRptAuditCallBack, " + Asm },
                new[] { OperationReport(11L, 101L, 6m, 11L, 102L, 4m), OperationReport(11L, 101L, 2m, 11L, 101L, 2m) });

            Assert.True(result.IsSuccess);
            // The audit moves task 11 to "2" because the batch's totals together reach both plans:
            // output 101 gets 6 + 2 + 2 = 10 and output 102 gets 4. Neither report alone finishes
            // 101.
            Assert.Equal("2", DBUtils.ExecuteScalar<string>(host.Context, "SELECT FTASKSTATUS FROM T_CK_PROCETASKINFO WHERE FENTRYID = 11"));
        }

        [Fact]
        public void MachiningPlanPushGivesTheOrderItsHighestBomItsCoProductAndTheCalendarsFinishDate()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "machining_plan.sql");
            // The map names target fields on the left, with tree-entry fields prefixed
            // "FTreeEntity.", and the source columns they come from on the right.
            var map = new System.Collections.Generic.Dictionary<string, string> { { "PrdOrgId", "FPRDORGID" }, { "FTreeEntity.MaterialId", "FMATERIALID" },
                { "FTreeEntity.BaseUnitQty", "FPRODBASEQTY" }, { "FTreeEntity.UnitId", "FUNITID" }, { "FTreeEntity.BaseUnitId", "FUNITID" },
                { "FTreeEntity.WorkShopID", "FWORKSHOPID" }, { "FTreeEntity.PlanStartDate", "FDELIVERYDATE" } };

            var result = host.Push("DE_SCMH_ApplyGoodsSum", "PRD_MO", new[] { Asm + ".MachiningPlan2PRDMO, " + Asm },
                new[] { new ListSelectedRow("1", "11", 0, "DE_SCMH_ApplyGoodsSum") }, map);

            // One order results, with the row's material 3401 followed by its co-product 3402.
            var rows = (DynamicObjectCollection)Assert.Single(result.TargetDataEntities).DataEntity["TreeEntity"];
            Assert.Equal(new object[] { 3401L, 3402L }, rows.Select(r => r["MaterialId_Id"]).ToArray());
            // Material 3401's BOM is filled with 4402, the highest of its BOMs in the seed.
            Assert.Equal(4402L, rows[0]["BomId_Id"]);
            // 30 of the co-product per 100 of 200 made, received up to 10% over and 5% short.
            Assert.Equal(new[] { 60m, 66m, 57m }, new[] { "BaseUnitQty", "BaseStockInLimitH", "BaseStockInLimitL" }.Select(p => Convert.ToDecimal(rows[1][p])).ToArray());
            // Lead time 3 working days from Friday 2024-03-01 over the workshop's weekend.
            Assert.All(rows, r => Assert.Equal(new DateTime(2024, 3, 6), r["PlanFinishDate"]));

            // Two rows of one summary: one order, each row once with its co-product; a row asking for nothing, or no row, none.
            var two = host.Push("DE_SCMH_ApplyGoodsSum", "PRD_MO", new[] { Asm + ".MachiningPlan2PRDMO, " + Asm },
                new[] { new ListSelectedRow("3", "31", 0, "DE_SCMH_ApplyGoodsSum"), new ListSelectedRow("3", "32", 1, "DE_SCMH_ApplyGoodsSum") }, map);
            // Rows 31 and 32 of summary 3 give one order of four rows, each row's material
            // followed by its own co-product.
            Assert.Equal(new object[] { 3401L, 3402L, 3501L, 3502L }, ((DynamicObjectCollection)Assert.Single(two.TargetDataEntities).DataEntity["TreeEntity"]).Select(r => r["MaterialId_Id"]).ToArray());
            // Row 33 asks for nothing, so no order is made; an empty selection also makes none.
            Assert.Empty(host.Push("DE_SCMH_ApplyGoodsSum", "PRD_MO", new[] { Asm + ".MachiningPlan2PRDMO, " + Asm },
                new[] { new ListSelectedRow("3", "33", 0, "DE_SCMH_ApplyGoodsSum") }, map).TargetDataEntities);
            Assert.Empty(host.Push("DE_SCMH_ApplyGoodsSum", "PRD_MO", new[] { Asm + ".MachiningPlan2PRDMO, " + Asm }, new ListSelectedRow[0], map).TargetDataEntities);
        }

        [Fact]
        public void MachiningPlanPushLeavesOutOnlyTheRowsWhoseOwnMaterialIsClassSixOrNotProduced()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "machining_plan.sql");
            // The co-product 3502, on no row, is of class 6, and row 32's 3501 is not produced.
            DBUtils.Execute(host.Context, "REPLACE INTO t_BD_MaterialBase (FMATERIALID, FERPCLSID, FISPRODUCE) VALUES (3502, '6', '1'), (3501, '2', '0')");
            var map = new System.Collections.Generic.Dictionary<string, string> { { "PrdOrgId", "FPRDORGID" }, { "FTreeEntity.MaterialId", "FMATERIALID" },
                { "FTreeEntity.BaseUnitQty", "FPRODBASEQTY" }, { "FTreeEntity.WorkShopID", "FWORKSHOPID" }, { "FTreeEntity.PlanStartDate", "FDELIVERYDATE" } };

            var result = host.Push("DE_SCMH_ApplyGoodsSum", "PRD_MO", new[] { Asm + ".MachiningPlan2PRDMO, " + Asm },
                new[] { new ListSelectedRow("3", "31", 0, "DE_SCMH_ApplyGoodsSum"), new ListSelectedRow("3", "32", 1, "DE_SCMH_ApplyGoodsSum") }, map);

            // Row 32's own material 3501 is no longer produced, so row 32 and its co-product 3502
            // are left out. Row 31 keeps 3401 and its co-product 3402.
            Assert.Equal(new object[] { 3401L, 3402L }, ((DynamicObjectCollection)Assert.Single(result.TargetDataEntities).DataEntity["TreeEntity"]).Select(r => r["MaterialId_Id"]).ToArray());
        }

        [Fact]
        public void OperationReportSaveRefusesAnAuditedReportAndRowsReportingNothingOrReworkingMoreThanFinished()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "operation_report.sql");

            // Bills 1, 2 and 3 are loaded and saved as one batch, and each error's DataEntityIndex
            // gives the bill's position in it.
            IOperationResult result = host.RunOperation("SFC_OPTRPT", "Save", new[] { Asm + ".ProcWorkShop.OperationReportSave, " + Asm },
                new[] { 1, 2, 3 }.Select(pk => host.LoadDataEntity("SFC_OPTRPT", pk)).ToArray());

            Assert.False(result.IsSuccess);
            // Bill 1 (index 0) passes. Bill 2 is refused as a whole because it is already
            // submitted or audited. Bill 3 gets one error per bad row: row 1 reports nothing, and
            // row 2 reworks 3 with only 2 finished.
            Assert.Equal(new[] { "1 工序汇报GXHB0002已提交或审核，不能保存！", "2 第1行：汇报数量和工时不能小于0，也不能同时为0！", "2 第2行：返工数量3不能大于完工数量2！" },
                result.ValidationErrors.Select(e => e.DataEntityIndex + " " + e.Message).ToArray());
        }

        [Fact]
        public void MatCustSaveChecksTheSupplyChainRulesAndSetsTheOrganisationsNonStockFlag()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "mat_cust_save.sql");
            string[] save = { Asm + ".MatCustSave, " + Asm };
            DynamicObject good = host.LoadDataEntity("DE_SP_MATCUST", 1);

            Assert.True(host.RunOperation("DE_SP_MATCUST", "Save", save, new[] { good }).IsSuccess);
            // The flag is read from the same object that was saved, so the plug-in writes NonStock
            // onto the bill passed in, here false.
            Assert.False((bool)good["NonStock"]);
            IOperationResult bad = host.RunOperation("DE_SP_MATCUST", "Save", save, new[] { host.LoadDataEntity("DE_SP_MATCUST", 2) });
            // Bill 2 gets five messages in this order: four row-level failures first, then the
            // bill date against the stock org's closing date.
            Assert.Equal(new[] { "第1行：物料未分配到生产组织！", "第1行：源单POS0009已作废！", "第1行：实发数量5超过申请数量4！",
                "第1行：仓库启用了仓位管理，仓位不能为空！", "单据日期2024-02-29不能早于或等于库存组织的关账日期2024-02-29！" }, bad.ValidationErrors.Select(e => e.Message).ToArray());
        }

        [Fact]
        public void ProcedureSendAuditMakesTheReceiptTransferAndPickOfTheWorkshopsStocks()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "procedure_send_out.sql");
            string[] audit = { Asm + ".ProcWorkShop.ProceSendAudit, " + Asm };

            // Bill 1 audits; bill 2's out workshop has no stock, so its audit fails.
            Assert.True(host.RunOperation("JALMEREN_ProcedureSendOut", "Audit", audit, new[] { host.LoadDataEntity("JALMEREN_ProcedureSendOut", 1) }).IsSuccess);
            // GXZS0002's out workshop has no stock: nothing more is made.
            Assert.False(host.RunOperation("JALMEREN_ProcedureSendOut", "Audit", audit, new[] { host.LoadDataEntity("JALMEREN_ProcedureSendOut", 2) }).IsSuccess);

            // CONCAT_WS joins each row's columns with commas, and ROUND drops the quantities'
            // decimals. The three queries read receipts, direct transfers and picks into one list.
            string rows = string.Join(" | ", DBUtils.ExecuteDynamicObject(host.Context, @"SELECT CONCAT_WS(',', H.FDOCUMENTSTATUS, H.FBILLTYPE, E.FSTOCKID, E.FSTOCKSTATUSID, ROUND(E.FREALQTY)) R
                FROM T_PRD_INSTOCK H JOIN T_PRD_INSTOCKENTRY E ON E.FID = H.FID UNION ALL SELECT CONCAT_WS(',', H.FDOCUMENTSTATUS, H.FBILLTYPEID, E.FSRCSTOCKID, E.FDESTSTOCKID, ROUND(E.FQTY))
                FROM T_STK_TRANSFERDIRECT H JOIN T_STK_TRANSFERDIRECTENTRY E ON E.FID = H.FID UNION ALL SELECT CONCAT_WS(',', H.FDOCUMENTSTATUS, E.FSTOCKID, E.FWORKSHOPID, E.FMOENTRYID, E.FPPBOMENTRYID, ROUND(E.FACTUALQTY))
                FROM T_PRD_PICKMTRL H JOIN T_PRD_PICKMTRLDATA E ON E.FID = H.FID").Select(r => (string)r["R"]));
            // Only bill 1's documents exist, each audited with quantity 4: a receipt into stock
            // 1021, a transfer from 1021 to 1022, and a pick from 1022 for workshop 22 against
            // order entry 501 and BOM entry 601.
            Assert.Equal("C,de29f16214744c21b374044d629595f2,1021,10000,4 | C,ce8f49055c5c4782b65463a3f863bb4a,1021,1022,4 | C,1022,22,501,601,4", rows);
        }
    }
}
