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
        private const string Asm = "IxbeNo.DE.App.CentralKitchen.ServicePlugIn";

        [Fact]
        public void ProcedureTaskPushGivesTheOperationReportOneRowPerTaskOutput()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "procedure_task.sql");

            var result = host.Push("JALMEREN_ProcedureTask", "SFC_OPTRPT", new[] { Asm + ".ProcWorkShop.ProcedureTaskToMoRpt, " + Asm },
                new[] { new ListSelectedRow("1", "11", 0, "JALMEREN_ProcedureTask") });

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

            var result = host.Push("PRD_PREPAREMTRL", "DE_SCMS_ApplyGools", plugIn, new[] { new ListSelectedRow("1", null, 0, "PRD_PREPAREMTRL") }, map);

            Assert.Equal(3002L, Convert.ToInt64(Assert.Single(result.TargetDataEntities).DataEntity["MaterialId"]));
            // PM0002's only row is picked in full.
            Assert.Empty(host.Push("PRD_PREPAREMTRL", "DE_SCMS_ApplyGools", plugIn, new[] { new ListSelectedRow("2", null, 0, "PRD_PREPAREMTRL") }).TargetDataEntities);
        }

        [Fact]
        public void UnAuditOfScaleDataSetsOnlyItsRecordBackToNotExecuted()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "elec_scale_data.sql");
            var scaleData = new DynamicObject(new DynamicObjectType("JALMEREN_ElectronicScaleData"));
            scaleData["Id"] = 2L;

            IOperationResult result = host.RunOperation("JALMEREN_ElectronicScaleData", "UnAudit", new[] { Asm + ".ElecScaleDataUnAudit, " + Asm }, new[] { scaleData });

            Assert.True(result.IsSuccess);
            var status = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FID, FEXECUTESTATUS FROM T_TALNOVEL_ElecScaleData ORDER BY FID");
            Assert.Equal(new[] { "1", "0" }, status.Select(r => (string)r["FEXECUTESTATUS"]).ToArray());
        }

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
            DBUtils.Execute(host.Context, "DELETE FROM T_ENG_BOMCHILD WHERE FID = 9");
            DBUtils.Execute(host.Context, "INSERT INTO T_ENG_BOMCHILD (FID, FMATERIALID) VALUES (9, 3001)");
            string[] save = { Asm + ".ProcessSequenceSetSave, " + Asm };

            IOperationResult bad = host.RunOperation("JALMEREN_ProcessSequenceSet", "Save", save, new[] { ProcessSequence(2, 3001L, 2, 3002L) });
            IOperationResult good = host.RunOperation("JALMEREN_ProcessSequenceSet", "Save", save, new[] { ProcessSequence(2, 3001L, 1, 9999L) });

            Assert.False(bad.IsSuccess);
            Assert.Equal("物料明细中的【M3002】在父项物料【薯条】的物料清单中不存在，不允许保存！", Assert.Single(bad.ValidationErrors).Message);
            Assert.True(good.IsSuccess);
        }
    }
}
