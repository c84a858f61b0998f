/*
 * Extends the production order form: toolbar buttons open related lists, generate a production
 * process bill, and copy routing values from each row's bill of materials. Three toolbar keys are
 * handled. TBQUERYPRODUCTPROCESS opens the production process list for this order.
 * TBGENERATEPRODUCTPROCESS checks every order line and the order itself, then makes one
 * MOBillServiceHelper call. TBELECSCALEDATA opens the electronic scale data list. After a
 * successful IMPORTSTOCKPRODUCTPLAN operation on a bill whose status is neither C nor B, a
 * multi-select plan lookup opens, and its callback rebuilds the FTreeEntity grid from the chosen
 * plans. Every path reads or writes the same FTreeEntity rows through Model.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.Core.SCM;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.FIN.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// 生产订单表单插件
    /// </summary>
    [HotUpdate(), Description("生产订单表单扩展插件")]
    public class MOBillEditEx : AbstractCYBillPlugIn
    {
        #region 变量声明
        /// <summary>
        /// 产品表名
        /// </summary>
        private const String ENTITY = "FTreeEntity";
        #endregion

        /// <summary>
        /// Reacts to custom events raised by child views of this form. When View.GetView finds no
        /// view for e.Key, the event is ignored.
        /// </summary>
        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);
            IDynamicFormView activeView = View.GetView(e.Key);

            if (activeView == null)
            {
                return;
            }

            //选择工艺
            if (activeView.BusinessInfo.GetForm().Id == "ENG_PRODUCTSTRUCTURE")
            {
                // When the product-structure form raises CustomSelBill, each entry row that has a
                // BOM gets FBomProduce set from that BOM's Workproduce_Id. Rows without a BOM keep
                // their current value. The values come from this form's own BOM fields, not from
                // the child view.
                if (e.EventName == "CustomSelBill")
                {
                    // 工艺回写
                    int rowCount = this.Model.GetEntryRowCount(ENTITY);
                    for (int i = 0; i < rowCount; i++)
                    {
                        // 获取物料清单ID
                        DynamicObject bomObj = (DynamicObject)this.Model.GetValue("FBomId", i);

                        if (bomObj != null)
                        {
                            // 赋上工艺值
                            this.Model.SetValue("FBomProduce", bomObj["Workproduce_Id"], i);
                        }
                    }
                    // The grid is refreshed once after the loop so every row change appears
                    // together.
                    View.UpdateView(ENTITY);
                }
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is upper-cased before matching, so each case label must be written in upper
            // case.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBQUERYPRODUCTPROCESS":
                    QueryProductProcess();
                    break;
                case "TBGENERATEPRODUCTPROCESS":
                    // Every problem is collected into sb before anything is generated, so the user
                    // sees all row and order errors in one warning instead of one at a time.
                    EntryEntity orderEntity = this.View.BusinessInfo.GetEntryEntity(ENTITY);
                    DynamicObjectCollection rows = base.View.Model.GetEntityDataObject(orderEntity);
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in rows)
                    {
                        DynamicObject material = item["MaterialId"] as DynamicObject;
                        // A row without a material is skipped here, and the same rows are filtered
                        // out of the rows passed to GenerateProductProcess.
                        if (material == null)
                        {
                            continue;
                        }
                        String materialId = material["Id"].ToString();
                        String materialName = material["Name"].ToString();
                        DynamicObject billOfMaterialInfo = item["BOMId"] as DynamicObject;
                        if (billOfMaterialInfo == null)
                        {
                            sb.AppendLine($"名称为【{materialName}】的物料未选择物料清单，不能生成生产过程单！");
                            continue;
                        }
                        String billOfMaterialInfoId = billOfMaterialInfo["Id"].ToString();
                        String billOfMaterialInfoNumber = billOfMaterialInfo["Number"].ToString();
                        // This check runs for each material and BOM pair. For example, two rows
                        // with the same material but different BOMs are checked separately.
                        bool result = MOBillServiceHelper.IsExistProcessSequenceSet(this.Context, materialId, billOfMaterialInfoId);
                        if (!result)
                        {
                            sb.AppendLine($"名称为【{materialName}】版本为【{billOfMaterialInfoNumber}】的物料生产顺序设置不存在，不能生成生产过程单！");
                        }
                    }

                    // 验证是否存在加工领料单
                    String mOBillNo = base.View.Model.GetValue("FBillNo").ToString();
                    // This check runs once per order, even when rows already failed. According to
                    // its message, it fails when no processing pick-material bill was pushed down
                    // or a production process bill already exists.
                    if (!MOBillServiceHelper.IsExistPICKMTRL(this.Context, mOBillNo))
                    {
                        sb.AppendLine($"该生产订单未下推生成加工领料单或已生成生产过程单，不能生成生产过程单！");
                    }

                    // Any collected message stops generation. For example, one row without a BOM
                    // plus a missing pick-material bill gives two lines in a single warning, and
                    // GenerateProductProcess is not called.
                    if (sb.Length > 0)
                    {
                        this.View.ShowWarnningMessage(sb.ToString());
                        return;
                    }

                    // 生成 生产过程单
                    long orgId = Convert.ToInt64((base.View.Model.GetValue("FPrdOrgId") as DynamicObject)["Id"]);
                    // All order lines with a material are passed in one call, and a single true or
                    // false reports the outcome for the whole order.
                    if (MOBillServiceHelper.GenerateProductProcess(this.Context, orgId, mOBillNo, rows.Where(p => p["MaterialId"] != null).ToList()))
                    {
                        this.View.ShowMessage("生成生产过程单成功！");
                    }
                    else
                    {
                        this.View.ShowErrMessage("生成生产过程单失败！");
                    }
                    break;
                case "TBELECSCALEDATA":
                    QueryElecScaleData();
                    break;
            }
        }

        /// <summary>
        /// Only IMPORTSTOCKPRODUCTPLAN is handled. The plan lookup opens only when the bill status
        /// is neither C nor B and the operation succeeded, so a failed import changes nothing.
        /// </summary>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            string operation = e.Operation.Operation.ToUpperInvariant();
            switch (operation)
            {
                case "IMPORTSTOCKPRODUCTPLAN":
                    if (this.Model.DataObject["DocumentStatus"].ToString() == "C" || this.Model.DataObject["DocumentStatus"].ToString() == "B")
                    {
                        return;
                    }
                    if (e.OperationResult.IsSuccess)
                    {
                        ShowStockProductPlanList("JALMEREN_CyStockProductPlan");
                    }
                    break;
                default:
                    break;
            }
        }

        #region 生产过程单

        //查询生产过程单
        private void QueryProductProcess()
        {

            // View permission on JALMEREN_ProductProcess is checked first. Only then is the list
            // opened, scoped to this order's production organization and filtered to rows whose
            // FProcessOrderNo equals this bill's number.
            var context = View.Context;
            BusinessObject view = new BusinessObject()
            {
                Id = "JALMEREN_ProductProcess"
            };

            // 校验当前用户权限
            PermissionAuthResult permissionAuthResult = PermissionServiceHelper.FuncPermissionAuth(context, view, PermissionConst.View);// 使用权限
            if (permissionAuthResult.Passed == false)
            {
                View.ShowErrMessage("对不起您没有生产过程单的查看权限！");
                return;
            }
            ListShowParameter listShowParameter = new ListShowParameter
            {
                FormId = "JALMEREN_ProductProcess",
                UseOrgId = Convert.ToInt64(this.Model.DataObject["PrdOrgId_ID"]),
                MutilListUseOrgId = this.Model.DataObject["PrdOrgId_ID"].ToString()
            };
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(View, listShowParameter);
            // Single quotes in the bill number are doubled so it stays one SQL string literal. For
            // example, A'1 becomes 'A''1'.
            listShowParameter.ListFilterParameter.Filter = $" FProcessOrderNo = '{this.Model.DataObject["BillNo"].ToString().Replace("'", "''")}' ";
            View.ShowForm(listShowParameter);
        }
        #endregion

        #region 生产订单调用电子磅秤数据不合格查询.
        /// <summary>
        /// Opens the scale data list without a filter. It passes the source and target form ids and
        /// this bill's internal Id as custom parameters for the opened list to read.
        /// </summary>
        private void QueryElecScaleData()
        {
            ListShowParameter listShowParameter = new ListShowParameter
            {
                FormId = "JALMEREN_ElectronicScaleData"
            };
            //设置表单打开方式
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(this.View, listShowParameter);
            listShowParameter.CustomParams.Add("SourceBillId", "PRD_MO");
            listShowParameter.CustomParams.Add("TargetBillId", "PRD_MORPT");
            listShowParameter.CustomParams.Add("Id", this.Model.DataObject["Id"].ToString());
            this.View.ShowForm(listShowParameter);
        }
        #endregion

        #region 生产计划
        /// <summary>
        /// 库存方案模板单据返回数据操作
        /// </summary>
        /// <param name="fromId"></param>
        private void ShowStockProductPlanList(string fromId)
        {
            // A production organization is required because the lookup filter uses its Id. The
            // lookup shows only that organization's plans with forbid status A and document status
            // C, and multiple rows can be selected.
            DynamicObject prdOrgObj = this.Model.GetValue("FPrdOrgId") as DynamicObject;
            if (prdOrgObj == null)
            {
                this.View.ShowErrMessage("请先选择生产组织！");
                return;
            }
            ListShowParameter listShowParameter = new ListShowParameter();
            listShowParameter.FormId = fromId;
            //列表界面，查找界面
            listShowParameter.IsLookUp = true;
            //是否只呈现已审核的数据
            listShowParameter.IsShowApproved = false;
            //是否显示已禁用和禁用类型的数据
            listShowParameter.IsShowUsed = false;
            //是否按组织隔离
            listShowParameter.IsIsolationOrg = false;
            //设置列表默认多选
            listShowParameter.MultiSelect = true;
            //开启过滤条件
            listShowParameter.ListFilterParameter.FilterChanged = true;
            //设置唯一性标记，使用窗口关闭后，再次打开该界面时不使用原始过滤条件，重设为新的过滤条件
            listShowParameter.PageId = SequentialGuid.NewGuid().ToString();
            //设置列表过滤条件
            listShowParameter.ListFilterParameter.Filter = $@" FUseOrgId= {prdOrgObj["Id"]} AND FFORBIDSTATUS='A' 
                                                  AND FDOCUMENTSTATUS='C' ";
            // The callback runs when the lookup closes, including when nothing was returned.
            this.View.ShowForm(listShowParameter, new Action<FormResult>(ReturnStockProductPlanListFun));
        }

        /// <summary>
        /// 显示计划界面回调
        /// </summary>
        /// <param name="result"></param>
        private void ReturnStockProductPlanListFun(FormResult result)
        {
            // Loads the selected plan lines, clears the order's entry grid, and refills it. Only
            // lines whose date range covers the current user time are used.
            if (result == null || result.ReturnData == null)
            {
                return;
            }
            // An empty selection leaves the grid untouched, because the clear happens only after
            // this point.
            var selectedRow = (result.ReturnData as ListSelectedRowCollection).FirstOrDefault();
            if (selectedRow == null)
            {
                return;
            }

            ListSelectedRowCollection selectedRows = result.ReturnData as ListSelectedRowCollection;

            string sql = "";
            List<SqlParam> sqlParams;
            //如果单据体是选中的
            if (!string.IsNullOrEmpty(selectedRows[0].EntryPrimaryKeyValue))
            {
                // When entry rows were selected, each row's entry id is used, so only those plan
                // lines are loaded.
                List<int> fIds = new List<int>();
                foreach (ListSelectedRow item in selectedRows)
                {
                    fIds.Add(Convert.ToInt32(item.EntryPrimaryKeyValue));
                }
                sqlParams = new List<SqlParam>
                {
                    new SqlParam("@FID", KDDbType.udt_inttable, fIds.ToArray())
                };
                // Header and entry rows are joined. The production unit comes through a LEFT JOIN,
                // so a material without a produce record still returns, with a null unit. Status C
                // and forbid status A are checked again, and the ids are matched against the entry
                // key c.FEntryID.
                sql = @" SELECT c.FMATERIALID,c.FBOMID,c.FPLANDAILYAMT,c.FBEGINDATE,c.FENDDATE,bmp.FPRODUCEUNITID 
                                FROM T_DE_CyStkPdPlan a
                                INNER JOIN  T_DE_CyStkPdPlanEntity c ON a.FID=c.FID
                                LEFT JOIN t_BD_MaterialProduce bmp ON c.FMATERIALID=bmp.FMATERIALID
                                WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' 
                                AND  EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=c.FEntryID) ";
            }
            else
            {
                // Several selected rows can share one PrimaryKeyValue, so each header id is kept
                // only once. For example, rows with ids 5, 5 and 7 give [5, 7].
                List<int> fIds = new List<int>();
                foreach (ListSelectedRow item in selectedRows)
                {
                    if (!fIds.Contains(Convert.ToInt32(item.PrimaryKeyValue)))
                    {
                        fIds.Add(Convert.ToInt32(item.PrimaryKeyValue));
                    }
                }
                sqlParams = new List<SqlParam>
                {
                    new SqlParam("@FID", KDDbType.udt_inttable, fIds.ToArray())
                };
                // Same columns as the entry query, but matched on the header FID, so every line of
                // each chosen plan is returned.
                sql = @" SELECT c.FMATERIALID,c.FBOMID,c.FPLANDAILYAMT,c.FBEGINDATE,c.FENDDATE,bmp.FPRODUCEUNITID 
                                FROM T_DE_CyStkPdPlan a
                                INNER JOIN  T_DE_CyStkPdPlanEntity c ON a.FID=c.FID
                                LEFT JOIN t_BD_MaterialProduce bmp ON c.FMATERIALID=bmp.FMATERIALID
                                WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' 
                                AND  EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=a.FID) ";
            }
            // The id array is sent as a single integer-table parameter rather than being
            // concatenated into the SQL text.
            var materDetailInfos = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, sqlParams.ToArray());
            //当前时间
            DateTime currentDate = TimeServiceHelper.GetUserDateTime(this.Context);
            Entity entity = this.View.BusinessInfo.GetEntity(ENTITY);
            DynamicObjectCollection entryRows = this.Model.GetEntityDataObject(entity);
            //清空单据体明细
            entryRows.Clear();
            // row is the index of the next grid row to fill. It moves forward only when the
            // material was accepted.
            int row = 0;
            int invalidCount = 0;
            foreach (var info in materDetailInfos)
            {
                // Both ends are inclusive, and the comparison uses full date-time values. An end
                // value stored at midnight therefore excludes later times on that same day.
                if (Convert.ToDateTime(info["FBEGINDATE"]) <= currentDate && currentDate <= Convert.ToDateTime(info["FENDDATE"]))
                {
                    // The new row is appended to the cleared grid, so its index matches row as
                    // long as every created row is filled.
                    View.Model.CreateNewEntryRow(ENTITY);
                    //物料
                    this.Model.SetValue("FMaterialId", Convert.ToInt32(info["FMATERIALID"]), row);
                    // The field's update service runs after each SetValue so dependent fields are
                    // filled. Unit, quantity and BOM are set after the material, so they are
                    // applied on top of whatever the material's update fills in.
                    this.View.InvokeFieldUpdateService("FMaterialId", row);
                    // A material id that does not resolve reads back as null. In that case the
                    // unit, quantity and BOM are not set and row is not advanced.
                    if (this.Model.GetValue("FMaterialId", row) != null)
                    {
                        //单位
                        this.Model.SetValue("FUnitId", Convert.ToInt32(info["FPRODUCEUNITID"]), row);
                        this.View.InvokeFieldUpdateService("FUnitId", row);
                        //数量
                        this.Model.SetValue("FQty", Convert.ToDecimal(info["FPLANDAILYAMT"]), row);
                        this.View.InvokeFieldUpdateService("FQty", row);
                        //物料清单ID
                        this.Model.SetValue("FBomId", Convert.ToInt32(info["FBOMID"]), row);
                        this.View.InvokeFieldUpdateService("FBomId", row);
                        row++;
                    }
                }
            }
            //刷新单据体行状态
            this.View.UpdateView(ENTITY);
            //刷新界面状态
            this.View.UpdateViewState();
            //数据发生改变
            this.Model.DataChanged = true;

            if (invalidCount > 0)
            {
                this.View.ShowMessage($"选择的库存方案模板中存在失效物料数据{invalidCount}条！");
            }
        }

        #endregion
    }
}
