using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 备货计划生成单据: the application bill and the production plan made from the ticked result rows of
    /// positive need (numbered and drafted as the purchase requisitions are), and the general setting of which
    /// bill a BOM-based plan makes.
    /// </summary>
    public partial class StockUpPlan
    {
        /// <summary>
        /// 生成单据方式: the whole group's (organisation 0) stock-up setting of the central distribution
        /// parameters; "1" makes application bills, anything else purchase requisitions.
        /// </summary>
        private string GetCreateBillType(Context ctx)
        {
            return Convert.ToString(IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemProfile(ctx, 0, "DE_SCMS_SystemParameter", "FStockUpCreate", "2"));
        }

        /// <summary>
        /// 生成申请单: one application bill of the stock-up organisation, a row a result row, drafted.
        /// </summary>
        private void AddApplyGoodsBill(Context ctx, ref StringBuilder tipMessage)
        {
            long applyOrgId = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(ctx, "DE_SCMS_ApplyGools");
            DynamicObject bill = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());
            bill["DocumentStatus"] = "Z";
            bill["CancelStatus"] = "A";
            bill["CloseStatus"] = "A";
            bill["RequestType"] = "Material";
            bill["ApplicationOrgId_Id"] = applyOrgId;
            bill["ReceiveOrgId_Id"] = applyOrgId;
            bill["AppDate"] = TimeServiceHelper.GetSystemDateTime(ctx);
            bill["CreatorId_Id"] = ctx.UserId;
            bill["ApplicantId_Id"] = ctx.UserId;
            DynamicObjectCollection rows = bill["FEntity"] as DynamicObjectCollection;
            foreach (DynamicObject result in GetResultRowsToMake())
            {
                DynamicObject row = new DynamicObject(rows.DynamicCollectionItemPropertyType);
                row["Seq"] = rows.Count + 1;
                row["MaterialId_Id"] = Convert.ToInt64(result["AssortMaterialID_Id"]);
                row["UnitID_Id"] = Convert.ToInt64(result["AssortUnitID_Id"]);
                row["BaseUnitid_Id"] = Convert.ToInt64(result["MaterialBaseUnitID_Id"]);
                row["ReqQty"] = row["ApproveQty"] = Convert.ToDecimal(result["ReqQty"]);
                row["FBaseUnitQty"] = UnitConvertQty(ctx, Convert.ToInt64(result["AssortMaterialID_Id"]), Convert.ToInt64(result["AssortUnitID_Id"]), Convert.ToDecimal(result["ReqQty"]), Convert.ToInt64(result["MaterialBaseUnitID_Id"]));
                row["ArrivalDate"] = Convert.ToDateTime(result["AssortDeliveryDate"]);
                row["AuxpropId_Id"] = Convert.ToInt64(result["AuxpropId_Id"]);
                rows.Add(row);
            }
            if (rows.Count == 0)
            {
                tipMessage.AppendLine("无可生成申请单的物料!");
                return;
            }
            DraftBill(ctx, meta, bill, "申请单", ref tipMessage);
        }

        /// <summary>
        /// 生成生产计划单: one production plan of the stock-up organisation for the self-made (class "2")
        /// materials of the result. True when it was drafted or nothing was to be made.
        /// </summary>
        private bool AddProductPlanBill(Context ctx, ref StringBuilder tipMessage)
        {
            long applyOrgId = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(ctx, "DE_CK_MachiningPlan");
            DynamicObject bill = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());
            bill["DocumentStatus"] = "Z";
            bill["CancelStatus"] = "A";
            bill["PlanOrgId_Id"] = applyOrgId;
            bill["Date"] = TimeServiceHelper.GetSystemDateTime(ctx);
            DynamicObjectCollection rows = bill["FEntity"] as DynamicObjectCollection;
            foreach (DynamicObject result in GetResultRowsToMake().Where(r => Convert.ToString(((r["AssortMaterialID"] as DynamicObject)["MaterialBase"] as DynamicObjectCollection)[0]["ERPCLSID"]) == "2"))
            {
                DynamicObject row = new DynamicObject(rows.DynamicCollectionItemPropertyType);
                row["Seq"] = rows.Count + 1;
                row["MaterialId_Id"] = Convert.ToInt64(result["AssortMaterialID_Id"]);
                row["UnitId_Id"] = Convert.ToInt64(result["AssortUnitID_Id"]);
                row["PlanQty"] = Convert.ToDecimal(result["ReqQty"]);
                row["BaseUnitId_Id"] = Convert.ToInt64(result["MaterialBaseUnitID_Id"]);
                row["BaseQty"] = UnitConvertQty(ctx, Convert.ToInt64(result["AssortMaterialID_Id"]), Convert.ToInt64(result["AssortUnitID_Id"]), Convert.ToDecimal(result["ReqQty"]), Convert.ToInt64(result["MaterialBaseUnitID_Id"]));
                row["AuxPropId_Id"] = Convert.ToInt64(result["AuxpropId_Id"]);
                row["PlanDate"] = Convert.ToDateTime(result["AssortDeliveryDate"]);
                rows.Add(row);
            }
            if (rows.Count == 0)
            {
                tipMessage.AppendLine("无可生成生产计划单的物料!");
                return true;
            }
            return DraftBill(ctx, meta, bill, "生产计划单", ref tipMessage);
        }

        /// <summary>Numbers and drafts the bill; the tip names it, or the errors when the draft fails.</summary>
        private bool DraftBill(Context ctx, FormMetadata meta, DynamicObject bill, string billName, ref StringBuilder tipMessage)
        {
            DynamicObject[] bills = new DynamicObject[] { bill };
            bill["BillNo"] = BusinessDataServiceHelper.GetBillNo(ctx, meta.BusinessInfo, bills, new Dictionary<string, object>(), "")[0].BillNo;
            IOperationResult result = BusinessDataServiceHelper.Draft(ctx, meta.BusinessInfo, bills, null, "");
            tipMessage.AppendLine(result.IsSuccess ? string.Format("生成{0}{1}成功!", billName, bill["BillNo"]) : string.Format("生成{0}失败!", billName));
            foreach (var error in result.ValidationErrors) tipMessage.AppendLine(error.Message);
            return result.IsSuccess;
        }

        /// <summary>The result rows ticked and of positive need, in their order.</summary>
        private DynamicObject[] GetResultRowsToMake()
        {
            return (this.View.Model.DataObject["AssortResult"] as DynamicObjectCollection)
                .Where(r => Convert.ToBoolean(r["ChkItem"]) && Convert.ToDecimal(r["ReqQty"]) > 0 && r["AssortMaterialID"] is DynamicObject).ToArray();
        }
    }
}
