using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 创建范围插件：按范围分录批量创建门店订货账户
    /// </summary>
    public partial class CreateScopeEdit
    {
        private const string StoreOrderAccountFormId = "JALMEREN_SCMS_StoreOrderAccount";

        /// <summary>
        /// One store order account per row of the scope (its organisation, and department when
        /// department setup is on), saved, submitted and audited together; the first step that
        /// reports anything stops the rest, its text left in msg.
        /// </summary>
        private void DoImportEntry(ref StringBuilder msg)
        {
            var entity = View.BusinessInfo.GetEntryEntity("F_JALMEREN_CreateScopeEntity");
            var rows = View.Model.GetEntityDataObject(entity);
            if (rows == null || rows.Count == 0)
            {
                return;
            }
            var meta = AppServiceContext.MetadataService.Load(Context, StoreOrderAccountFormId, true) as FormMetadata;
            List<DynamicObject> bills = new List<DynamicObject>();
            foreach (var row in rows)
            {
                IBillView billView = CreateBillView(Context, StoreOrderAccountFormId, 0);
                billView.Model.SetItemValueByID("FCreateOrgId", row["FOrgId_id"], 0);
                billView.Model.SetItemValueByID("FOpeningDepartment", row["FDepId_id"], 0);
                bills.Add(billView.Model.DataObject);
            }
            SaveOperation(bills, meta, ref msg);
            if (msg.Length > 0)
            {
                return;
            }
            SubmitOperation(bills, meta, ref msg);
            if (msg.Length > 0)
            {
                return;
            }
            AuditOperation(bills, meta, ref msg);
        }
    }
}
