/*
 * Drives a stock-count input bill form. On binding, it fills each row's permitted error from the
 * material's dining data, sets toolbar state from the bill's source, and reads the multi-unit
 * count parameter. On save or submit, it may cancel the operation, run a server check, show the
 * results modally and re-invoke the same operation when the user confirms. Book quantities are
 * refreshed by one of three service calls chosen by FSource. This happens either from an entry
 * toolbar click, or during the operation with the fixed GUID id when the org parameter
 * FIsAuditUpdateStkCount is true. When multi-unit counting is on, quantity edits recompute
 * FCountQty in base units, and saving zeroes FCountQty on rows whose entered unit quantities are
 * all zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("物料盘点作业表单插件")]
    public class StockCountInputEditExt: AbstractCYBillPlugIn
    {   
        #region 字段
        /// <summary>
        /// Set true by the tbGetBackUpQty entry button; SetBarItem then disables the get button and
        /// enables update for cycle-count and source 4 bills. No code in this class sets it back to
        /// false.
        /// </summary>
        private bool isGet = false;
        /// <summary>
        /// Result of the book-quantity backfill in BeforeDoOperation; AfterDoOperation reads it to
        /// decide whether to refresh the view.
        /// </summary>
        private bool succese = false;
        /// <summary>
        /// Read from the org's FMultiUnitCheck parameter in AfterBindData and false until then, so
        /// DataChanged and BeforeSave skip multi-unit handling before the first bind.
        /// </summary>
        private bool isMultiUnitCheck = false;
        #endregion
        #region 重载方法
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Permitted error is defaulted from material data only while the status is A; any
            // other status keeps the stored values.
            string documentStatus = this.View.Model.GetValue("FDocumentStatus").ToString();
            if (documentStatus == "A")  //未审核状态
                SetDefaultPermitError();

            SetBarItem();
            // Read again on every bind, so a changed system parameter takes effect once the bill
            // is rebound.
            isMultiUnitCheck = GetMultiUnitCheckParam();
        }
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // Runs before the mobile early return, so the zeroing also applies to mobile saves.
            if (this.isMultiUnitCheck)
                UpdateCountQtyToZero();
            if (this.Context.ClientType == ClientType.Mobile)
            {
                // Mobile saves skip the check dialog and proceed directly.
                return;
            }
            var source = this.View.Model.GetValue("FSource").ToString();
            // False only while CheckData re-invokes the save itself, so that re-entrant call
            // passes through here without being cancelled again.
            if (this.isShowForm)
            {
                if (source == CountSource.COUNTSCHEME || source == "4")
                {
                    // Cancels this save; CheckData performs it later, either at once when there
                    // are no check items or after the user confirms in the dialog.
                    e.Cancel = true;
                    this.CheckData(FormOperationEnum.Save);
                }
            }
        }
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            string source;
            // Both sides are upper-cased, so the operation name matches regardless of case.
            if (e.Operation.FormOperation.Operation.ToUpper() == FormOperationEnum.Submit.ToString().ToUpper())
            {
                // 移动应用盘点日志提交，不需要判断直接退出
                if (this.Context.ClientType == ClientType.Mobile)
                {                   
                    // Returning here also skips the backfill block below for mobile submits.
                    return;
                }
                source = this.View.Model.GetValue("FSource").ToString();
                // Same cancel-and-reinvoke guard as in BeforeSave, applied to Submit.
                if (this.isShowForm)
                {
                    if (source == CountSource.COUNTSCHEME || source == "4")
                    {
                        e.Cancel = true;
                        this.CheckData(FormOperationEnum.Submit);
                    }
                }
            }
            // 审核回填备份数量
            ICommonService service = ServiceFactory.GetLocalService<ICommonService>();
            // Read for the bill's stock org on every operation that reaches this point; the string
            // is compared to true ignoring case.
            string isAuditUpdateStkCount = service.GetSystemProfile(this.Context, Convert.ToInt64(Model.DataObject["StockOrgId_Id"]), "JALMEREN_StockParameter", "FIsAuditUpdateStkCount", false).ToString();
            // Backfill runs only when the parameter is on and the operation id equals this fixed
            // GUID, the same id AfterDoOperation checks.
            if (StringUtils.EqualsIgnoreCase(isAuditUpdateStkCount, "true") && e.Operation.FormOperation.Id == "ad221364-f04e-4b31-8a69-debd8f5066bc")
            {
                // Reset first, so a source matching none of the branches leaves it false and
                // AfterDoOperation does not refresh.
                succese = false;
                source = this.View.Model.GetValue("FSource").ToString();
                // The service is chosen by FSource (cycle-count plan, count scheme or source 4),
                // and each receives the bill id and the stock org id.
                if (source == CountSource.CYCLECOUNTPLAN)
                    succese = StockServiceHelper.GetBackUpQty(((IDynamicFormView)View).Context, Convert.ToInt64(Model.DataObject["Id"]), Convert.ToInt64(this.Model.DataObject["StockOrgId_Id"]));
                else if (source == CountSource.COUNTSCHEME)
                    succese = StockServiceHelper.GetDateBackInputUpQty(((IDynamicFormView)this.View).Context, Convert.ToInt64(Model.DataObject["Id"]), Convert.ToInt64(this.Model.DataObject["StockOrgId_Id"]));
                else if (source == "4")
                    succese = StockCountServiceHelper.GetInputUpQty(((IDynamicFormView)this.View).Context, Convert.ToInt64(Model.DataObject["Id"]), Convert.ToInt64(this.Model.DataObject["StockOrgId_Id"]));
            }
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is upper-cased before matching, so each case label must be written in upper
            // case.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBQUERYSCHEMETEMPLET"://查盘点方案模板

                    // Opens the scheme template list for this bill, filtered by its current
                    // source.
                    this.QuerySrcleBill("JALMEREN_StockCountSchemeTemplet", this.View.Model.GetValue("FSource").ToString());
                    break;
            }
        }
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            string source = this.View.Model.GetValue("FSource").ToString();
            // Entry bar keys are compared exactly, unlike the case-insensitive main toolbar
            // handler.
            if (e.BarItemKey == "tbGetBackUpQty")
            {
                // 获取原始账面数
                isGet = true;
                // isGet is set for every source, but buttons are toggled here only for cycle-count
                // plans; SetBarItem later applies the same toggle to source 4 as well.
                if (source == CountSource.CYCLECOUNTPLAN)
                {
                    this.View.GetBarItem("FBillEntry", "tbGetBackUpQty").Enabled = false;
                    this.View.GetBarItem("FBillEntry", "tbUpdateBackUpQty").Enabled = true;
                }
            }
            else if (e.BarItemKey == "tbUpdateBackUpQty")
            {
                // 更新账面数
                this.View.Model.GetPKValue();
                // Stays false when FSource matches none of the three sources, which produces the
                // failure message.
                bool result = false;
                if (source == CountSource.CYCLECOUNTPLAN)
                {
                    // 循环盘点盘点计划脚本回滚现阶段数
                    result = StockServiceHelper.GetBackUpQty(((IDynamicFormView)this.View).Context, Convert.ToInt64(this.Model.DataObject["Id"]), Convert.ToInt64(this.Model.DataObject["StockOrgId_Id"]));
                }
                else if (source == CountSource.COUNTSCHEME)
                {
                    // 盘点方案，盘点计划调用回填（EvulateBackWrite），必定是盘点数回填，脚本回滚现阶段数
                    result = StockServiceHelper.GetDateBackInputUpQty(((IDynamicFormView)this.View).Context, Convert.ToInt64(this.Model.DataObject["Id"]), Convert.ToInt64(this.Model.DataObject["StockOrgId_Id"]));
                }
                else if (source == "4")
                {
                    // 6.1移动称时的盘点日志
                    result = StockCountServiceHelper.GetInputUpQty(((IDynamicFormView)this.View).Context, Convert.ToInt64(this.Model.DataObject["Id"]), Convert.ToInt64(this.Model.DataObject["StockOrgId_Id"]));
                }
                // Refresh reloads the bill so the backfilled book quantities appear on screen.
                if (result)
                    this.View.Refresh();
                // Success shows a Notice box, failure an Advise box.
                this.View.ShowMessage(result ? "账存数更新成功" : "账存数更新失败", result ? MessageBoxType.Notice : MessageBoxType.Advise);
            }
        }
        public override void AfterUpdateViewState(EventArgs e)
        {
            base.AfterUpdateViewState(e);
            // Reapplies toolbar visibility and enabled state after every view-state update.
            this.SetBarItem();
        }
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // Refreshes only when the backfill in BeforeDoOperation reported success for the same
            // fixed operation id.
            if (e.Operation.Id == "ad221364-f04e-4b31-8a69-debd8f5066bc" && this.succese)//当审核成功时,刷新界面,是有量回滚类型
                this.View.Refresh();
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The field key is upper-cased with the invariant culture before matching.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FFIRSTQTY":
                case "FSECONDQTY":
                case "FPROCESSQTY":
                    // Without multi-unit counting, edits to these quantities leave FCountQty
                    // alone.
                    if (!this.isMultiUnitCheck)
                        return;
                    this.UnitQtyDataChanged(e.Row);
                    break;
            }
        }
        #endregion
        #region 私有方法
        // 调用检查
        private bool isShowForm = true;  //即将窗体已显示，防止后台任务再弹窗
        /// <summary>
        /// Gets check items for the current data from StockCountServiceHelper. With none, it
        /// performs the operation at once. Otherwise it opens JALMEREN_StockCountCheckMessage
        /// modally with the list and performs the operation only if that form returns true.
        /// </summary>
        private void CheckData(FormOperationEnum formOperation)
        {
            List<CheckItemResult> result = StockCountServiceHelper.CheckData(this.Context, this.View.Model.DataObject);
            if (result != null && result.Count > 0)
            {
                var showParameter = new DynamicFormShowParameter
                {
                    ParentPageId = this.View.PageId,
                    OpenStyle = { ShowType = ShowType.Modal },
                    PageId = SequentialGuid.NewGuid().ToString(),
                    FormId = "JALMEREN_StockCountCheckMessage"
                };
                showParameter.CustomComplexParams.Add("checkItemResultList", result);
                // The callback runs when the modal closes, so the operation happens after the
                // original event handler has already returned cancelled.
                this.View.ShowForm(showParameter, formResult =>
                {
                    var continued = false;
                    // A form closed with no return data, or returning false, counts as declined
                    // and nothing is performed.
                    if (formResult?.ReturnData != null)
                        continued = (bool)formResult.ReturnData;
                    if (continued)
                    {
                        // Cleared so the re-entrant event handler does not cancel and check again,
                        // then restored for later user actions.
                        this.isShowForm = false;
                        this.View.InvokeFormOperation(formOperation);
                        this.isShowForm = true;
                    }
                });
            }
            else
            {
                this.isShowForm = false;
                this.View.InvokeFormOperation(formOperation);
                this.isShowForm = true;
            }
        }

        /// <summary>
        /// Copies CheckDeviationRate from the first dining-data row of each entry's material into
        /// FPermitError, using counter i as the row index in entry order.
        /// </summary>
        private void SetDefaultPermitError()
        {
            DynamicObjectCollection stkCountInputEntry = this.Model.DataObject["StkCountInputEntry"] as DynamicObjectCollection;
            int i = 0;
            try
            {
                foreach (DynamicObject dyN in stkCountInputEntry)
                {
                    DynamicObject material = dyN["MaterialId"] as DynamicObject;
                    // A material without dining data aborts the whole bind with a message asking
                    // to set it and regenerate the bill.
                    if (!(material["DEBD_MaterialDining"] is DynamicObjectCollection materialType) || materialType.Count == 0)
                    {
                        throw new ArgumentOutOfRangeException("明细中物料的餐饮属性没有设置好，请设置好并重新生成该单据！");
                    }
                    object deviationRate = (material["DEBD_MaterialDining"] as DynamicObjectCollection)[0]["CheckDeviationRate"];
                    // A null rate leaves that row's FPermitError unchanged.
                    if (deviationRate != null)
                        this.View.Model.SetValue("FPermitError", Convert.ToDecimal(deviationRate), i);
                    i++;
                }
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception carrying only the message, so callers see the text
                // but not the original exception type.
                throw new Exception(ex.Message);
            }
        }

        // 盘点方案中明确规定了几次盘点，几次盘点就有几个回写回退字段，所以要判断当前回退的是哪一个
        private string GetBackDate(long schemeId)
        {
            string result = string.Empty;
            // Reads the scheme's FBackupType straight from the table; the schemeId long is
            // formatted into the SQL text.
            string sql = string.Format("select FBackupType from T_STK_STKCOUNTSCHEME where FID={0}", schemeId);
            // A missing row yields the empty-string default passed here.
            result = DBUtils.ExecuteScalar<string>(this.View.Context, sql, string.Empty);
            return result;
        }

        private void SetBarItem()
        {
            // The FLable control is shown for every source except 4.
            this.View.GetControl("FLable").SetCustomPropertyValue("visible", this.View.Model.GetValue("FSource").ToString() != "4");
            string source = this.View.Model.GetValue("FSource").ToString();
            // Source 4 bills swap the count-table and count-scheme buttons for the scheme-template
            // button.
            if (source.Equals("4"))
            {
                // 查看盘点表；查看盘点方案
                this.View.GetMainBarItem("TBQUERYCOUNTTABLE").Visible = false;
                this.View.GetMainBarItem("TBQUERYCOUNTSCHEME").Visible = false;
                this.View.GetMainBarItem("tbQuerySchemeTemplet").Visible = true;
                // 更新账面数
                if (this.View.Model.GetValue("FDocumentStatus").ToString() == "Z")
                    this.View.GetBarItem("FBillEntry", "tbUpdateBackUpQty").Enabled = false;
            }
            else
            {
                this.View.GetMainBarItem("tbQuerySchemeTemplet").Visible = false;
            }

            // Until the get button has been used, state depends on the source; afterwards
            // cycle-count and source 4 bills get the get button off and the update button on.
            if (!this.isGet)
            {
                if (source == CountSource.COUNTSCHEME)
                {
                    // This queries the database each time the toolbar is refreshed for a
                    // count-scheme bill.
                    var backDate = GetBackDate(Convert.ToInt64(this.View.Model.GetValue("FSchemeId")));
                    if (backDate == "Inventory")    // 如果是直接回填账存则是否更新账存就没有意义了，直接置置为灰
                        this.View.GetBarItem("FBillEntry", "tbUpdateBackUpQty").Enabled = false;
                }
                else if (source == CountSource.CYCLECOUNTPLAN)
                {
                    // Cycle-count bills start with only the get button enabled, so get must come
                    // before update.
                    this.View.GetBarItem("FBillEntry", "tbGetBackUpQty").Enabled = true;
                    this.View.GetBarItem("FBillEntry", "tbUpdateBackUpQty").Enabled = false;
                }
            }
            else if (source == CountSource.CYCLECOUNTPLAN || source == "4")
            {
                this.View.GetBarItem("FBillEntry", "tbGetBackUpQty").Enabled = false;
                this.View.GetBarItem("FBillEntry", "tbUpdateBackUpQty").Enabled = true;
            }
        }

        // 根据盘点表id查来源单，只适用盘点方案模板、盘点方案盘点表
        private void QuerySrcleBill(string formID, string source)
        {
            // Checks view permission on the target form, reads this bill's FSchemeId through a
            // query on STK_StockCountInput restricted to its id and source, then opens the target
            // list filtered to those scheme ids under the bill's stock org.
            var ctx = this.View.Context;
            BusinessObject locationBusinessObject = new BusinessObject { Id = formID };
            // 检查是否有查看盘点方案权限
            var permissionResult = PermissionServiceHelper.FuncPermissionAuth(ctx, locationBusinessObject, "6e44119a58cb4a8e86f6c385e14a17ad");
            // Without permission the user sees an error and nothing opens.
            if (!permissionResult.Passed)
            {
                this.View.ShowErrMessage("对不起您没有对应单据的查看权限！");
                return;
            }
            // 取出盘点表id
            long pkId = Convert.ToInt64(this.Model.DataObject["Id"]);
            // An unsaved bill has no id above zero, so nothing is queried.
            if (pkId < 1)
                return;
            List<SelectorItemInfo> selector = new List<SelectorItemInfo>();
            SelectorItemInfo item = new SelectorItemInfo("FSchemeId");
            selector.Add(item);
            // 获取上层单据ID集合
            QueryBuilderParemeter query = new QueryBuilderParemeter
            {
                FormId = "STK_StockCountInput",
                FilterClauseWihtKey = $" FSource ='{source.Replace("'", "''")}' AND FID = {pkId}  ",
                SelectItems = selector
            };
            // Example: id 100 and source 4 give the filter FSource ='4' AND FID = 100; any single
            // quote in source is doubled before insertion.
            DynamicObjectCollection queryResult = QueryServiceHelper.GetDynamicObjectCollection(base.Context, query);
            // No matching row, for example when the stored source differs from the one passed in,
            // means nothing opens.
            if (queryResult.Count == 0)
                return;
            long[] idList = new long[queryResult.Count];
            for (int i = 0; i < queryResult.Count; i++)
            {
                idList[i] = Convert.ToInt64(queryResult[i]["FSchemeId"]);
            }
            // 跳转到源单
            ListShowParameter srcParameter = new ListShowParameter();
            srcParameter.FormId = formID;
            // 取表头的盘点组织
            srcParameter.UseOrgId = Convert.ToInt64(this.Model.DataObject["StockOrgId_ID"]);
            // Both the single and multi use-org settings come from the bill's stock org.
            srcParameter.MutilListUseOrgId = this.Model.DataObject["StockOrgId_ID"].ToString();
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(this.View, srcParameter);
            // Example: scheme ids 7 and 9 give the list filter FID IN (7,9).
            srcParameter.ListFilterParameter.Filter = $" FID IN ({string.Join(",", idList)}) ";
            this.View.ShowForm(srcParameter);
        }

        // 确认是否启用多单位盘点，从系统参数中获取
        private bool GetMultiUnitCheckParam()
        {
            // Reads FMultiUnitCheck for the bill's stock org; only a value equal to true, ignoring
            // case, enables multi-unit counting.
            ICommonService service = ServiceFactory.GetLocalService<ICommonService>();
            string multiUnitCheckValue = service.GetSystemProfile(this.Context, Convert.ToInt64(Model.DataObject["StockOrgId_Id"]), "JALMEREN_StockParameter", "FMultiUnitCheck", false).ToString();
            return StringUtils.EqualsIgnoreCase(multiUnitCheckValue, "true");
        }

        // 无论系统参数中是否勾选了多单位盘点，都会在parmeter脚本中传入单位的值，只要在盘点明细中没有选择单位数量，再次新增会带出单位但无数量，导致统实盘数无法计算错误
        // 解决，使用默认单位带出后如果无数量则单位再变为null；或者一打开界面，将无数量的带出的默认单位清除
        private void SetUnit()
        {
            // For each entry, copies units from the first dining-data row of the material into
            // whichever of the three unit fields are still empty; units already filled are kept.
            DynamicObjectCollection stkCountInputEntry = this.Model.DataObject["StkCountInputEntry"] as DynamicObjectCollection;
            int i = 0;
            foreach (DynamicObject dyN in stkCountInputEntry)
            {
                // materialType[0] is read without a count check, so every material here needs at
                // least one dining-data row.
                DynamicObjectCollection materialType = (dyN["MaterialId"] as DynamicObject)["DEBD_MaterialDining"] as DynamicObjectCollection;
                if ((materialType[0]["FFirstUnitID"] != null) && (dyN["FFirstUnitID"] == null))
                {
                    this.View.Model.SetValue("FFirstUnitID", materialType[0]["FFirstUnitID_Id"], i);
                }

                if ((materialType[0]["FSecondUnitID"] != null) && (dyN["FSecondUnitID"] == null))
                {
                    this.View.Model.SetValue("FSecondUnitID", materialType[0]["FSecondUnitID_Id"], i);
                }

                if ((materialType[0]["FProcessUnitID"] != null) && (dyN["FProcessUnitID"] == null))
                {
                    this.View.Model.SetValue("FProcessUnitID", materialType[0]["FProcessUnitID_Id"], i);
                }
                i++;
            }
        }

        // 根据单位和数量计算实盘数，保留系统的多种数量带单位的情况
        private void UnitQtyDataChanged(int row)
        {
            // 获取物料的ID
            DynamicObject material = this.View.Model.GetValue("FMaterialId", row) as DynamicObject;
            // Rows without a material or a base unit are left unchanged.
            if (material == null)
                return;
            // 获取系统基本单位信息
            DynamicObject systemUnit = this.View.Model.GetValue("FUnitID", row) as DynamicObject;
            if (systemUnit == null)
                return;
            // 物料ID
            long materialId = Convert.ToInt64(material["msterID"]);
            // 系统基本物料单位ID
            long systemUnitId = Convert.ToInt64(systemUnit["Id"]);
            // 第一单位换算基本单位
            DynamicObject firstUnit = this.View.Model.GetValue("FFirstUnitID", row) as DynamicObject;
            // Each unit contributes zero when unset, so FCountQty is the sum over only the units
            // that are filled in.
            decimal firstUnitConvert = 0;
            long firstUnitId;
            if (firstUnit != null)
            {
                firstUnitId = Convert.ToInt64(firstUnit["Id"]);
                // Example: if the first unit converts at 12 base units each and FFirstQty is 2,
                // this gives 24. Adding 3 of a second unit at 1 each, with no process unit, makes
                // FCountQty 27.
                firstUnitConvert = GetUnitConvertQty(materialId, firstUnitId, systemUnitId, Convert.ToDecimal(this.View.Model.GetValue("FFirstQty", row)));
            }

            // 第二单位换算基本单位
            DynamicObject secondUnit = this.View.Model.GetValue("FSecondUnitID", row) as DynamicObject;
            decimal secondUnitConvert = 0;
            long secondUnitId;
            if (secondUnit != null)
            {
                secondUnitId = Convert.ToInt64(secondUnit["Id"]);
                secondUnitConvert = GetUnitConvertQty(materialId, secondUnitId, systemUnitId, Convert.ToDecimal(Convert.ToDecimal(this.View.Model.GetValue("FSecondQty", row))));
            }
            // 处理单位换算基本单位
            DynamicObject processUnit = this.View.Model.GetValue("FProcessUnitID", row) as DynamicObject;
            decimal processUnitConvert = 0;
            if (processUnit != null)
            {
                long processUnitId = Convert.ToInt64(processUnit["Id"]);
                processUnitConvert = GetUnitConvertQty(materialId, processUnitId, systemUnitId, Convert.ToDecimal(Convert.ToDecimal(this.View.Model.GetValue("FProcessQty", row))));
            }
            this.View.Model.SetValue("FCountQty", firstUnitConvert + secondUnitConvert + processUnitConvert, row);
            // Triggers FCountQty's field update service for this row so values depending on the
            // count follow the new sum.
            this.View.InvokeFieldUpdateService("FCountQty", row);
        }

        // 获取换算后成为的数量
        private decimal GetUnitConvertQty(long masterId, long srcUnitId, long destUnitId, decimal qty)
        {
            // The rate is looked up by material master id from the source unit to the destination
            // unit, and ConvertQty applies it to qty.
            UnitConvert unitConvert = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(this.Context, new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
            {
                MasterId = masterId,
                SourceUnitId = srcUnitId,
                DestUnitId = destUnitId
            });
            return unitConvert.ConvertQty(qty, string.Empty);
        }
        // 当每个填写的单位数量都是0的时候，存盘时的实盘数应为0
        private void UpdateCountQtyToZero()
        {
            // A row is zeroed only if its first unit is set with quantity 0 and both the second
            // and process units are either unset or at 0; rows with no first unit keep their
            // FCountQty.
            DynamicObjectCollection stkCountInputEntry = this.Model.DataObject["StkCountInputEntry"] as DynamicObjectCollection;
            int i = 0;
            foreach (DynamicObject dyN in stkCountInputEntry)
            {
                if ((dyN["FFirstUnitID"] != null) && Convert.ToDecimal(dyN["FFirstQty"]) == 0)
                {
                    if (((dyN["FSecondUnitID"] != null) && Convert.ToDecimal(dyN["FSecondQty"]) == 0) || dyN["FSecondUnitID"] == null)
                    {
                        if ((dyN["FProcessUnitID"] != null && Convert.ToDecimal(dyN["FProcessQty"]) == 0) || dyN["FProcessUnitID"] == null)
                        {
                            // Example: first unit set at 0, second unset and process set at 0
                            // gives FCountQty 0, while a process quantity of 1 keeps the computed
                            // value.
                            this.View.Model.SetValue("FCountQty", 0, i);
                            this.View.InvokeFieldUpdateService("FCountQty", i);
                        }
                    }
                }
                // i tracks the row index SetValue needs, kept in step with the entry order.
                i++;
            }
        }
        #endregion
    }
}
