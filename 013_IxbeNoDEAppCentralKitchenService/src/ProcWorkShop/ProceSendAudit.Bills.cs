/*
 * Builds the three bills that a process direct-send audit produces from one send document: a
 * production in-stock bill for the out workshop, a direct transfer from the out workshop's stock
 * to the in workshop's, and a production pick bill for the in workshop. Each Create method first
 * looks up the workshop department's use org and department stock. If none is set, it returns a
 * failed result before any view exists. Otherwise it calls NewBill, adds one row per send entry
 * through NewRow and SetStock, and returns CreateBill's result. NewBill replaces the shared
 * billView and dynamicFormView fields, so it must run before NewRow, SetStock or any field update
 * on that bill.
 */
using System;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD.ServiceArgs;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn.ProcWorkShop
{
    /// <summary>
    /// 工序直送审核生成的单据：转出车间完工的产品入库（生产入库单），调拨到转入车间（直接调拨单），
    /// 再由转入车间领给生产订单的用料清单行（生产领料单）。仓库为车间的部门仓库，组织为车间的使用组织。
    /// </summary>
    public partial class ProceSendAudit
    {
        /// <summary>
        /// 生成生产入库单：产品以转出单位入转出车间的仓库
        /// </summary>
        private IOperationResult CreatePrdInStock(DynamicObject obj)
        {
            DynamicObject outDept = GetDeptInfo(obj, "OutDept");
            // A department with no stock, or an id that matches nothing, gives null here, so the
            // bill is abandoned before NewBill runs.
            if (outDept == null) return Failed(obj, "FOutDept", "转出车间未设置部门仓库！");
            // The out workshop's use org fills both the stock org and the production org.
            NewBill(ENTITY_PRD_INSTOCK, "FBillType", PRD_BILLTYPE, outDept["FUSEORGID"], "FStockOrgId", "FPrdOrgId");
            foreach (DynamicObject row in (DynamicObjectCollection)obj[ENTITY])
            {
                int i = NewRow(ENTITY, row, "OutUnit");
                // The quantity stays in the out unit, which is the unit NewRow set on this row.
                this.dynamicFormView.UpdateValue("FRealQty", i, row["OutQty"]);
                SetStock("FStockId", "FStockStatusId", outDept, i);
                this.dynamicFormView.SetItemValueByID("FWorkShopId", obj["OutDept_Id"], i);
                this.dynamicFormView.SetItemValueByID("FProcessId", obj["OutProcess_Id"], i);
            }
            return CreateBill();
        }

        /// <summary>
        /// 生成直接调拨单：产品从转出车间的仓库调入转入车间的仓库
        /// </summary>
        private IOperationResult CreateDeptPickMtrl(DynamicObject obj)
        {
            DynamicObject outDept = GetDeptInfo(obj, "OutDept"), inDept = GetDeptInfo(obj, "InDept");
            // When both departments are missing, only the out workshop is reported, because
            // outDept is tested first.
            if (outDept == null || inDept == null) return Failed(obj, outDept == null ? "FOutDept" : "FInDept", (outDept == null ? "转出" : "转入") + "车间未设置部门仓库！");
            NewBill(ENTITY_DEPT_PICK_MTRL, "FBillTypeID", STK_BILLTYPE, inDept["FUSEORGID"], "FStockOrgId");
            // The bill's stock org is the in workshop's org; the out workshop's org goes
            // separately into the header's stock-out org (row -1).
            this.dynamicFormView.SetItemValueByID("FStockOutOrgId", outDept["FUSEORGID"], -1);
            foreach (DynamicObject row in (DynamicObjectCollection)obj[ENTITY])
            {
                int i = NewRow("FBillEntry", row, "OutUnit");
                this.dynamicFormView.UpdateValue("FQty", i, row["OutQty"]);
                // Each row takes its source stock from the out workshop and its destination from
                // the in workshop, each with that stock's default status.
                SetStock("FSrcStockId", "FSrcStockStatusId", outDept, i);
                SetStock("FDestStockId", "FDestStockStatusId", inDept, i);
            }
            return CreateBill();
        }

        /// <summary>
        /// 生成生产领料单：转入车间从其仓库按转入单位领用，关联生产订单及用料清单行
        /// </summary>
        private IOperationResult CreatePrdPickMtrl(DynamicObject obj)
        {
            DynamicObject inDept = GetDeptInfo(obj, "InDept");
            if (inDept == null) return Failed(obj, "FInDept", "转入车间未设置部门仓库！");
            NewBill(ENTITY_PRD_PICK_MTRL, null, null, inDept["FUSEORGID"], "FStockOrgId", "FPrdOrgId");
            foreach (DynamicObject row in (DynamicObjectCollection)obj[ENTITY])
            {
                int i = NewRow(ENTITY, row, "InUnit");
                // OutQty is in the out unit while this row uses the in unit, so the quantity may
                // need converting.
                decimal qty = Convert.ToDecimal(row["OutQty"]);
                // 转出单位与转入单位不同时，数量按物料的单位换算转为转入单位
                if (Convert.ToInt64(row["OutUnit_Id"]) != Convert.ToInt64(row["InUnit_Id"]))
                {
                    // For example, if the material's conversion makes one out unit equal twelve in
                    // units, an OutQty of 2 becomes 24.
                    qty = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, new GetUnitConvertRateArgs
                    {
                        MaterialId = Convert.ToInt64(row["ProductNumber_Id"]),
                        SourceUnitId = Convert.ToInt64(row["OutUnit_Id"]),
                        DestUnitId = Convert.ToInt64(row["InUnit_Id"])
                    }).ConvertQty(qty);
                }
                this.dynamicFormView.UpdateValue("FActualQty", i, qty);
                SetStock("FStockId", "FStockStatusId", inDept, i);
                this.dynamicFormView.SetItemValueByID("FWorkShopId", obj["InDept_Id"], i);
                this.dynamicFormView.SetItemValueByID("FProcessId", obj["InProcess_Id"], i);
                // Each key is copied under its F-prefixed name, e.g. MoBillNo into FMoBillNo, so
                // the row carries the send row's order and PPBom references.
                foreach (string key in new[] { "MoBillNo", "MoEntryId", "PPBomBillNo", "PPBomEntryId" })
                {
                    this.dynamicFormView.UpdateValue("F" + key, i, row[key]);
                }
            }
            return CreateBill();
        }

        /// <summary>
        /// 新建单据：单据类型、组织及日期（当天）
        /// </summary>
        private void NewBill(string formId, string billTypeKey, string billTypeId, object orgId, params string[] orgKeys)
        {
            this.billView = this.CreateView(formId);
            this.dynamicFormView = (IDynamicFormViewService)this.billView;
            this.dynamicFormView.LoadData();
            // Only the production pick bill passes null here and keeps the view's own bill type.
            if (billTypeKey != null) this.dynamicFormView.SetItemValueByID(billTypeKey, billTypeId, -1);
            foreach (string key in orgKeys)
            {
                // Every given key gets the same org; row index -1 addresses header fields.
                this.dynamicFormView.SetItemValueByID(key, orgId, -1);
            }
            // DateTime.Today has no time part, so the bill date is the start of the current day.
            this.dynamicFormView.UpdateValue("FDate", -1, DateTime.Today);
        }

        /// <summary>
        /// 新增分录行：产品及其单位（直送单分录的转出或转入单位），返回行号
        /// </summary>
        private int NewRow(string entryKey, DynamicObject row, string unit)
        {
            this.billView.Model.CreateNewEntryRow(entryKey);
            // The new row is taken to be the last one; e.g. with two existing rows the new row's
            // index is 2.
            int i = this.billView.Model.GetEntryRowCount(entryKey) - 1;
            this.dynamicFormView.SetItemValueByID("FMaterialId", row["ProductNumber_Id"], i);
            this.dynamicFormView.SetItemValueByID("FUnitID", row[unit + "_Id"], i);
            return i;
        }

        /// <summary>
        /// 仓库取车间的部门仓库，库存状态取仓库的默认库存状态
        /// </summary>
        private void SetStock(string stockKey, string statusKey, DynamicObject dept, int row)
        {
            this.dynamicFormView.SetItemValueByID(stockKey, dept["FDEPTSTOCKID"], row);
            // GetDeptInfo only returns departments whose stock id is above zero; if this lookup
            // finds nothing, the status field is left as the view sets it.
            DynamicObject stock = GetProcInfo(Convert.ToInt32(dept["FDEPTSTOCKID"]));
            if (stock != null) this.dynamicFormView.SetItemValueByID(statusKey, stock["FDEFSTOCKSTATUSID"], row);
        }

        /// <summary>
        /// 获取车间（部门）的使用组织及部门仓库；未设置部门仓库时返回空
        /// </summary>
        private DynamicObject GetDeptInfo(DynamicObject obj, string deptProperty)
        {
            // The FDEPTSTOCKID > 0 filter makes a department without a stock look the same as a
            // missing one: FirstOrDefault yields null for both.
            return DBUtils.ExecuteDynamicObject(this.Context, "SELECT FUSEORGID, FDEPTSTOCKID FROM T_BD_DEPARTMENT WHERE FDEPTID = @DeptId AND FDEPTSTOCKID > 0",
                null, null, CommandType.Text, new SqlParam("@DeptId", KDDbType.Int64, Convert.ToInt64(obj[deptProperty + "_Id"]))).FirstOrDefault();
        }

        /// <summary>
        /// Builds an unsuccessful result with one validation error against the given field, keyed
        /// by the send document's Id, so the audit can show which workshop lacks a stock.
        /// </summary>
        private IOperationResult Failed(DynamicObject obj, string fieldKey, string message)
        {
            var result = new OperationResult { IsSuccess = false };
            result.ValidationErrors.Add(new ValidationErrorInfo(fieldKey, Convert.ToString(obj["Id"]), 0, 0, ENTITY_SEND, message, "工序直送审核"));
            return result;
        }
    }
}
