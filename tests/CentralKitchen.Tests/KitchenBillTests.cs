/*
 * Opens kitchen bill forms with plug-ins from the kitchen business assembly and checks view
 * status, control properties, titles and logged records. Where a form is not otherwise known, the
 * test first registers minimal form metadata parsed from JSON. The tests cover four cases: the
 * work instruction's upload filter by instruction type, the kitchen title chosen from the parent
 * form's TopClassId, refusal of a duplicate mobile number on employee save, and refusal of
 * duplicate codes on the inspection definition.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>038's kitchen bill plug-ins on AbstractCKBillPlugin (behind 046's licence check).</summary>
    public class KitchenBillTests
    {
        private const string Asm = "IxbeNo.DE.CentralKitchen.Business.PlugIn";
        /// <summary>
        /// This is the TopClassId the equipment plug-in looks for on the parent form; a parent
        /// carrying it makes the child take the kitchen title.
        /// </summary>
        private const string KitchenTopClass = "60349f61a516b1";

        [Fact]
        public void WorkInstructionOpensViewOnlyAndItsTypeSetsTheUploadFilter()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "engineering_instruction.sql");
            // Instruction 1 opens in EDIT status, with the image filter set on the file-name
            // control.
            HostFormView view = host.OpenForm("CK_EngineeringInstruction", new[] { Asm + ".EngineeringInstructionEdit, " + Asm }, OperationStatus.EDIT, 1L);
            Assert.Equal("图片|*.jpg;*.png;*.bmp;*.gif;*.jpeg", view.Controls["FInstructionFileName"].CustomProperties["UploadFilter"]);

            // Instruction type 3 switches to a pdf filter, turns the form view-only and refreshes
            // the file-name control.
            host.ChangeField(view, "FInstructionType", 3);

            Assert.Equal(OperationStatus.VIEW, view.OpenParameter.Status);
            Assert.Equal("pdf文件|*.pdf", view.Controls["FInstructionFileName"].CustomProperties["UploadFilter"]);
            Assert.Contains("update: FInstructionFileName", view.Records);
        }

        [Fact]
        public void KitchenFormsTakeTheKitchenTitleOthersKeepTheirs()
        {
            var host = KitchenHost.New();
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"CK_Equipment\",\"Name\":\"设备\",\"Entities\":[{\"Key\":\"FBillHead\",\"TableName\":\"T_ENG_EQUIPMENT\"}]}"));
            string[] plugIn = { Asm + ".EquipmentViewControl, " + Asm };
            HostFormView kitchenMenu = host.OpenForm("DE_DemoBill", new string[0]);
            // Only kitchenMenu carries the top class id; the other parent is a plain demo bill.
            kitchenMenu.OpenParameter.TopClassId = KitchenTopClass;

            HostFormView kitchen = host.OpenForm("CK_Equipment", plugIn, parent: kitchenMenu);
            HostFormView other = host.OpenForm("CK_Equipment", plugIn, parent: host.OpenForm("DE_DemoBill", new string[0]));

            Assert.Contains("title: 加工设备 - 查看", kitchen.Records);
            Assert.Contains("inner title: 加工设备", kitchen.Records);
            Assert.DoesNotContain(other.Records, r => r.StartsWith("title:"));
            // The non-kitchen form gets no title record and is expected to hide FProjName.
            Assert.Equal(false, other.Controls["FProjName"].CustomProperties["visible"]);
        }

        [Fact]
        public void SavedEmployeeTakingAnotherActiveEmployeesMobileIsRefused()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "employee_mobile.sql");
            // The metadata gives T_HR_EMPINFO only the mobile and document status fields, which
            // the duplicate check reads.
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"BD_Empinfo\",\"Name\":\"员工\",\"Entities\":[{\"Key\":\"FBillHead\",\"TableName\":\"T_HR_EMPINFO\",\"PkFieldName\":\"FID\",\"Fields\":["
                + "{\"Key\":\"FMobile\",\"FieldName\":\"FMOBILE\",\"PropertyName\":\"Mobile\"},{\"Key\":\"FDocumentStatus\",\"FieldName\":\"FDOCUMENTSTATUS\",\"PropertyName\":\"DocumentStatus\"}]}]}"));
            HostFormView view = host.OpenForm("BD_Empinfo", new[] { Asm + ".EmployeeViewControl, " + Asm }, OperationStatus.EDIT, 1L);

            // Its own number finds only itself; another active employee's number is a duplicate.
            Assert.True(view.InvokeFormOperation("Save"));
            host.ChangeField(view, "FMobile", "13800000002");

            Assert.False(view.InvokeFormOperation("Save"));
            // The refused save logs its error on the view instead of throwing.
            Assert.Contains("error: 存在相同手机号，请重新填写", view.Records);
        }

        [Fact]
        public void InspectionDefinitionWithRepeatedCodesIsNotSaved()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "inspection_define.sql");
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"JALMEREN_InspectionItems\",\"Name\":\"巡检定义\",\"Entities\":["
                + "{\"Key\":\"FBillHead\",\"TableName\":\"T_CK_InspectionTableDefine\",\"PkFieldName\":\"FID\",\"Fields\":[]},"
                + "{\"Key\":\"FEntity1\",\"Entry\":true,\"TableName\":\"T_CK_InspectionDefineDTL\",\"PkFieldName\":\"FENTRYID\",\"PropertyName\":\"FEntity1\",\"Fields\":["
                + "{\"Key\":\"FProNo\",\"FieldName\":\"FPRONO\",\"PropertyName\":\"ProNo\"},{\"Key\":\"FProType\",\"FieldName\":\"FPROTYPE\",\"PropertyName\":\"ProType\",\"Type\":\"int\"}]}]}"));
            // Two entry rows share the code 001 and the same type.
            var rows = new[] { new KeyValuePair<string, string>("FEntity1", "ProNo=001;ProType=0"), new KeyValuePair<string, string>("FEntity1", "ProNo=001;ProType=0") };
            HostFormView view = host.OpenForm("JALMEREN_InspectionItems", new[] { Asm + ".InspectionItemsViewControl, " + Asm }, entryRows: rows);

            Assert.False(view.InvokeFormOperation("Save"));
            Assert.Contains("message: 巡检项目明细中存在编码相同行，请重新填写！", view.Records);
            // Zero detail rows in the table confirm that the refusal came before anything was
            // written.
            Assert.Equal(0, Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<int>(host.Context, "SELECT COUNT(*) FROM T_CK_InspectionDefineDTL", 0));
        }
    }
}
