/*
 * Updates the pick quantities of the source summary bills after picking. For each id in listFid,
 * the shared view loads the bill. Each entry row, keyed by material and receiving organization, is
 * set first from the pick list and then from the changed data. All bills are then saved and
 * audited in one batch.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public partial class PickListEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 改写源单: 拣货完成后, 各门店要货申请汇总单的拣货数量先取审批数量, 再计入拣货改写的数量, 保存后审核
        /// </summary>
        private void ReWriteBack(ref StringBuilder tipMessage)
        {
            DynamicObjectCollection pickListDyCol = GetPickList();
            DynamicObjectCollection alterDataDyCol = GetAlterData();
            IBillView billView = CreateView(BillNumber);
            FormMetadata meta = billView.OpenParameter.FormMetaData;
            List<DynamicObject> listObj = new List<DynamicObject>();
            // The same view serves every id, and each bill's DataObject is collected after all its
            // rows are set.
            foreach (string fid in listFid)
            {
                ModifyBill(billView, fid);
                foreach (DynamicObject dyEntityObj in billView.Model.DataObject["FEntity"] as DynamicObjectCollection)
                {
                    long materialId = GetIdByKey(dyEntityObj, "MaterialId_Id");
                    long orgId = GetIdByKey(dyEntityObj, "FRecOrgId_Id");
                    SetSourceBillDefaultValue(billView, pickListDyCol, dyEntityObj, materialId, orgId);
                    SetAlterPickQty(billView, dyEntityObj, alterDataDyCol, materialId, orgId);
                }
                listObj.Add(billView.Model.DataObject);
            }
            SaveOperation(listObj, meta, ref tipMessage);
            // The audit follows the save without checking it, and both append to the same
            // tipMessage.
            AuditOperation(listObj, meta, ref tipMessage);
        }
    }
}
