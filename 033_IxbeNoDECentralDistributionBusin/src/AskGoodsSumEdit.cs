/*
 * Keeps a distribution demand summary bill consistent as it is edited. It derives currency and
 * exchange rate, per-row material flags, delivery control flags and maximum delivery quantities
 * from the detail entry FEntity, and rebuilds the summary entry FEntity1 whenever quantities, rows
 * or the grouping mode change. GetSummaryList asks the server to group FEntity by material, or by
 * material plus arrival date. SetSumEntry writes that table into FEntity1, and SetDetailSumField
 * copies each material's totals back onto the matching FEntity rows. On save, rows priced below
 * their lower limit are handled according to the distribution organisation's price-control
 * parameter; on audit, modal choice forms may set FAutoPushWay and FOutStockType, then save and
 * click approve again with haveSelected set so the checks are skipped. Unaudit clears those
 * choices and saves, while deleteMaterialID, haveSelected and isImport carry state from one event
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Import;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.SCM.Business;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 一配送 需求汇总表单插件
    /// </summary>
    [HotUpdate]
    public class AskGoodsSumEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Captured in BeforeDeleteRow because the row no longer exists by AfterDeleteRow, which
        /// passes it to GetSummaryList so only FEntity rows of that material get their summed
        /// fields rewritten. When the deleted row has no material, the value from the previous
        /// deletion is left as it was.
        /// </summary>
        private int deleteMaterialID;      // 删除的物料Id
        /// <summary>
        /// Set to true by DoSelectPushWay just before it saves and clicks tbApprove, so the AUDIT
        /// branch of BeforeDoOperation returns at once instead of reopening the choice forms. It is
        /// reset to false on every AfterBindData and by ClearAutoPushWay.
        /// </summary>
        private bool haveSelected;  // 是否已经选择了生单方式
        /// <summary>
        /// True only for a new, non-pushed bill opened with the custom parameter ImportView on a
        /// view implementing IImportView; DataChanged then returns before any recalculation, so
        /// imported field values are not overwritten by derived ones.
        /// </summary>
        private bool isImport;   // 是否是通过引入的方式打开的单据
        /// <summary>
        /// 新增单据模型加载后事件
        /// </summary>
        public override void AfterCreateModelData(System.EventArgs e)
        {
            // Only a brand-new bill that was not created by push gets default currencies and the
            // import check; pushed bills skip both, so isImport stays false for them.
            if (((DynamicFormOpenParameter)View.OpenParameter).Status == OperationStatus.ADDNEW
                && View.OpenParameter.CreateFrom != CreateFrom.Push)
            {
                SetDefault();

                // A missing ImportView parameter converts to false, and the view type must also
                // match, so both conditions are needed to suppress DataChanged.
                isImport = Convert.ToBoolean(((DynamicFormOpenParameter)View.OpenParameter).GetCustomParameter("ImportView")) && View is IImportView;
            }
        }

        /// <summary>
        /// 操作模型绑定完毕后调用
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(System.EventArgs e)
        {
            base.AfterBindData(e);

            // Clearing the flag on every bind means the audit choice forms are offered again
            // whenever the bill data is bound anew.
            haveSelected = false;
            // New non-pushed bills build FEntity1 right away from whatever FEntity already holds,
            // using the grouping mode currently stored in FSGroupBy, with no material filter so
            // every detail row gets its totals.
            if (((DynamicFormOpenParameter)View.OpenParameter).Status == OperationStatus.ADDNEW
                && View.OpenParameter.CreateFrom != CreateFrom.Push)
            {
                if (((DynamicFormOpenParameter)View.OpenParameter).Status == OperationStatus.ADDNEW)
                {
                    GetSummaryList(Convert.ToString(Model.GetValue("FSGroupBy")));
                }
            }
            // The two toolbar items act as a radio pair whose filled square marks the active mode
            // stored in FSGroupBy. Only TBSUMBYW hides the summary arrival date column; any other
            // value, including an empty one, is shown as grouping by material plus arrival date.
            if (Convert.ToString(Model.GetValue("FSGroupBy")) == "TBSUMBYW")
            {
                View.GetBarItem("FEntity1", "tbSumByW").Text = ResManager.LoadKDString(" ■ 按物料汇总", "016061000000943", SubSystemType.SCM, new object[0]);
                View.GetBarItem("FEntity1", "tbSumByWD").Text = ResManager.LoadKDString(" □ 按物料+到货日期汇总", "016061000000944", SubSystemType.SCM, new object[0]);
                View.GetControl("FSumArrivalDate").Visible = false;
            }
            else
            {
                View.GetBarItem("FEntity1", "tbSumByW").Text = ResManager.LoadKDString(" □ 按物料汇总", "016061000000945", SubSystemType.SCM, new object[0]);
                View.GetBarItem("FEntity1", "tbSumByWD").Text = ResManager.LoadKDString(" ■ 按物料+到货日期汇总", "016061000000946", SubSystemType.SCM, new object[0]);
                View.GetControl("FSumArrivalDate").Visible = true;
            }
            // Pushed or drawn bills get each row's delivery control flag from its application
            // organisation's parameter here, since they skip the new-bill branch above.
            PushAndSelBillAfterBinderDataDo();
        }

        /// <summary>
        /// 数据内容更改事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            //如果是导入界面，不执行该方法
            if (isImport)
            {
                return;
            }
            // Keys are upper-cased so the cases match however the key is cased in the metadata.
            switch (e.Field.Key.ToUpper())
            {
                case "FCURRENCYID":
                case "FSETTLECURRID":
                    // Both currency fields feed SetExchangeRate, which leaves the rate untouched
                    // until base currency, exchange type and settlement currency are all set.
                    SetExchangeRate();
                    break;
                case "FDISTRIBUTIONORGID":
                    // A new distribution organisation reloads currency, exchange type and rate
                    // defaults from that organisation.
                    SetDefault();
                    break;
                case "FAPPLICATIONORGID":
                    // Material flags depend on both material and application organisation, so they
                    // are looked up again. The delivery control flag and maximum delivery quantity
                    // are only refreshed when an organisation was set, not when it was cleared.
                    SetMaterialProperty(e.Row);
                    if (e.NewValue != null)
                    {
                        SetDeliveryControlByParameter(e.Row);
                        SetDeliveryMaxQty(e);
                    }
                    break;
                case "FMATERIALID":
                    SetMaterialProperty(e.Row);
                    break;
                case "FSDATE":
                case "FCURRENCYIDBASE":
                case "FEXCHANGETYPEID":
                    SetExchangeRate();
                    break;
                case "FAPPROVEQTY":
                case "FBASEUNITQTY":
                case "FAUXQTY":
                    // A quantity change re-summarises all of FEntity but rewrites summed fields
                    // only on rows of this material. Example: editing FApproveQty on a row with
                    // material 1001 rebuilds FEntity1 and updates totals only on FEntity rows with
                    // material 1001.
                    if (Model.GetValue("FMaterialId", e.Row) != null)
                    {
                        GetSummaryList(Convert.ToString(Model.GetValue("FSGroupBy")),
                            Convert.ToInt32(((DynamicObject)Model.GetValue("FMaterialId", e.Row))["Id"]));
                    }
                    // FAUXQTY only affects the summary; the maximum delivery quantity is derived
                    // from FApproveQty or FBaseUnitQty, so it is not recalculated for auxiliary
                    // edits.
                    if (StringUtils.EqualsIgnoreCase(e.Field.Key.ToUpper(), "FAUXQTY"))
                    {
                        break;
                    }
                    SetDeliveryMaxQty(e);
                    break;
                default :
                    break;
            }
            // The base handler runs after the plug-in's own recalculation.
            base.DataChanged(e);
        }

        /// <summary>
        /// 工具条操作执行前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            // The base handler runs first; the cases below may still set e.Cancel afterwards.
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "SAVE":
                    //遍历分录，若本次进行汇总的物料行时有低于最低限价的情况，保存时需要作特理
                    DynamicObjectCollection Entity = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
                    // A row is flagged when its evaluated price is strictly below its lower limit
                    // price, so equal prices pass. Null values convert to 0, so a row without a
                    // limit price is not flagged unless its price is negative.
                    DynamicObject[] lowPriceObj = null;
                    //取到所有有低于最低限价的物料列表
                    lowPriceObj = Entity.Where(p => Convert.ToDecimal(p["EvaluatePrice"]) < Convert.ToDecimal(p["FLowLimitePrice"])).ToArray();
                    //没有不符合 的就直接跳过。执行其它检查
                    if (lowPriceObj.Length == 0) break;
                    //获取当前配送组织的系统参数值
                    DynamicObject org = this.Model.GetValue("FDistributionOrgId") as DynamicObject;
                    // The price control mode is read from the distribution organisation, not from
                    // the application organisations of the rows.
                    long organID = Convert.ToInt64(org["Id"]);
                    var dataValObj = CommonServiceHelper.GetSystemProfile(Context, organID, "DE_SCMS_SystemParameter", "FCboPriceControl", 2);
                    // Mode 1 cancels this save and asks the user; modes 2 and 3 let the save
                    // continue; mode 4 cancels with an error; any other value also lets the save
                    // continue.
                    switch (dataValObj.ToString().ToUpper())
                    {
                        //注意：序号要和单据上的 价格控制方式 值保持一致，方便记忆
                        case "1":
                            {
                                // Cancelling now is needed because the user's answer arrives later
                                // in the callback; answering No leaves the bill unsaved, Yes saves
                                // through the model and shows the bill number.
                                e.Cancel = true;
                                // 未通过提示用户，是否继续保存
                                this.View.ShowMessage(ResManager.LoadKDString("配送价格低于最低限价，是否继续保存?", "016061000000926", SubSystemType.SCM), MessageBoxOptions.YesNo, delegate (MessageBoxResult msgResult)
                                {
                                    // 用户选择否不保存
                                    if (msgResult == MessageBoxResult.Yes)
                                    {
                                        // 此处不能用保存操作,因为保存操作会再度触发保存前事件
                                        this.View.Model.Save(null);
                                        // 保存成功提示
                                        this.View.ShowMessage(string.Format(ResManager.LoadKDString("单据编号为{0}的门店要货申请汇总单,保存成功！", "016061000001058", SubSystemType.SCM), this.Model.GetValue("FBillNo").ToString()), MessageBoxType.Notice);
                                    }
                                });
                                break;
                            }
                        case "2":
                        case "3":  //不做任何处理
                            break;
                        case "4":
                            this.View.ShowErrMessage(ResManager.LoadKDString("配送价格低于最低限价", "016061000000928", SubSystemType.SCM));
                            e.Cancel = true;
                            break;
                        default:
                            break;
                    }
                    break;
                case "AUDIT":
                    // When DoSelectPushWay clicks approve after the user has chosen the push ways,
                    // the checks below are skipped and audit proceeds.
                    if (this.haveSelected)
                    {
                        return;
                    }
                    Kingdee.BOS.Core.Metadata.EntityElement.Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntity");
                    DynamicObjectCollection entityDataObject = (DynamicObjectCollection)base.View.Model.GetEntityDataObject(entity);
                    List<int> proPurRows = new List<int>();
                    List<int> uniDirRows = new List<int>();
                    //业务规则：
                    //1、物料 is制令 && 物料 is 采购
                    //2、物料is 统配 = 物料 is 直配。
                    foreach (DynamicObject entryRow in entityDataObject)
                    {
                        DynamicObject material = (DynamicObject)(entryRow["MaterialId"]);
                        // Produce and purchase flags come from the first MaterialBase entry of the
                        // row's material; the loop expects every row to have a material with such
                        // an entry.
                        DynamicObject materialBase = ((DynamicObjectCollection)material["MaterialBase"])[0];
                        // Rows are located by seq minus one, so seq 1 maps to row 0; the Int16
                        // conversion limits seq to 32767.
                        int rowIndex = Convert.ToInt16(entryRow["seq"]) - 1;
                        if (Convert.ToBoolean(materialBase["IsProduce"]) && Convert.ToBoolean(materialBase["IsPurchase"]))
                        {
                            proPurRows.Add(rowIndex);
                        }
                        // The unified and direct flags are compared as text, so a row flagged both
                        // or flagged neither ends up in uniDirRows.
                        if (entryRow["IsUnificationCD"].ToString() == entryRow["IsDirectCD"].ToString())
                        {
                            uniDirRows.Add(rowIndex);
                        }
                    }
                    // With no matching rows at all, audit goes ahead unchanged.
                    if (proPurRows.Count > 0 || uniDirRows.Count > 0)
                    {
                        // Audit is cancelled only when a choice form was actually opened;
                        // otherwise it proceeds even though rows matched.
                        e.Cancel = CaculateMaterialPropertyEqualData(entityDataObject, proPurRows, uniDirRows);
                        return;
                    }
                    break;
                case "UNAUDIT":
                    // This runs before the unaudit operation itself, clearing the stored push
                    // choices and saving them.
                    ClearAutoPushWay();
                    break;
                default :
                    break;
            }
        }

        /// <summary>
        /// 订单明细工具栏按钮点击后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpper())
            {
                // Switching grouping updates the marker texts and the arrival date column, then
                // rebuilds with material 0 so every FEntity row is refreshed. GetSummaryList
                // stores the mode in FSGroupBy, which AfterBindData reads to restore the markers.
                case "TBSUMBYW":
                    View.GetBarItem("FEntity1", "tbSumByW").Text = ResManager.LoadKDString(" ■ 按物料汇总", "016061000000943", SubSystemType.SCM, new object[0]);
                    View.GetBarItem("FEntity1", "tbSumByWD").Text = ResManager.LoadKDString(" □ 按物料+到货日期汇总", "016061000000944", SubSystemType.SCM, new object[0]);
                    View.GetControl("FSumArrivalDate").Visible = false;//汇总到货日期不显示
                    GetSummaryList("TBSUMBYW", 0);
                    break;
                case "TBSUMBYWD":
                    View.GetBarItem("FEntity1", "tbSumByW").Text = ResManager.LoadKDString(" □ 按物料汇总", "016061000000945", SubSystemType.SCM, new object[0]);
                    View.GetBarItem("FEntity1", "tbSumByWD").Text = ResManager.LoadKDString(" ■ 按物料+到货日期汇总", "016061000000946", SubSystemType.SCM, new object[0]);
                    View.GetControl("FSumArrivalDate").Visible = true;//汇总到货日期显示
                    GetSummaryList("TBSUMBYWD", 0);
                    break;
                case "TBSEARCHPRICE":
                    // Opens the price list form with parameters taken from the current FEntity
                    // row.
                    ShowPriceList("DE_SCMS_AllotPriceList");
                    break;
                case "TBGETSTOCKBTN":
                    // Reruns stock recalculation on each summary row and copies the results onto
                    // the detail rows.
                    ReflashDetailSumData();
                    break;
                default:
                    break;
            }
            base.AfterEntryBarItemClick(e);
        }

        /// <summary>
        /// 订单明细工具栏按钮点击
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            // Every entry toolbar click unchecks the date-grouping check item before the click is
            // processed; the active mode is instead shown by the square markers in the item texts.
            View.GetBarItem<BarCheckItemControl>("FEntity1", "tbSumByWD").Checked = false;
            View.UpdateView("tbSumByWD");
            base.EntryBarItemClick(e);
        }

        /// <summary>
        /// F7单据体点击前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FMATERIALID":
                    // The material lookup is narrowed by bill type: two bill types list only
                    // materials with FIsUnificationCD set, one lists only those with FIsDirectCD
                    // set, and any other type gets no extra filter. The assignment replaces any
                    // filter already on the parameter.
                    switch (((DynamicObject)this.Model.GetValue("FBillTypeID"))["Id"].ToString())
                    {
                        case "6c3150a4ef9f478fb51c89499dedd8cb":
                        case "d1858ff88b09490484ca159f0cd81ba3":
                            e.ListFilterParameter.Filter = " FIsUnificationCD = '1' ";
                            break;
                        case "1dce6383e593469795e9e9c04134b853":
                            e.ListFilterParameter.Filter = " FIsDirectCD = '1' ";
                            break;
                        default :
                            break;
                    }
                    break;
                default :
                    break;
            }
        }

        /// <summary>
        /// 子页面切换时触发
        /// </summary>
        /// <param name="e"></param>
        public override void TabItemSelectedChange(TabItemSelectedChangeEventArgs e)
        {
            // Selecting the tab at index 3 rebuilds the summary for all materials, so it reflects
            // edits made since the last rebuild.
            if (e.TabIndex == 3)
            {
                GetSummaryList(Convert.ToString(Model.GetValue("FSGroupBy")));
            }
            base.TabItemSelectedChange(e);
        }

        /// <summary>
        /// 行删除前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDeleteRow(BeforeDeleteRowEventArgs e)
        {
            base.BeforeDeleteRow(e);
            // The material must be read now, while the row still exists.
            if (Model.GetValue("FMaterialID", e.Row) != null)
            {
                this.deleteMaterialID = Convert.ToInt32(((DynamicObject)Model.GetValue("FMaterialID", e.Row))["Id"]);
            }
        }

        /// <summary>
        /// 行删除后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDeleteRow(AfterDeleteRowEventArgs e)
        {
            base.AfterDeleteRow(e);
            // The summary is rebuilt from the remaining rows; if no row of that material remains,
            // the filter matches no FEntity row and only FEntity1 is redrawn.
            GetSummaryList(Convert.ToString(Model.GetValue("FSGroupBy")), this.deleteMaterialID);
        }

        /// <summary>
        /// 单据体复制完毕后触发事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCopyData(CopyDataEventArgs e)
        {
            base.AfterCopyData(e);
            //复制使用数据，在这里重新获取 最大配送量 等数量
            DynamicObjectCollection copyData = e.DataObject["FEntity"] as DynamicObjectCollection;
            // Builds one entry per application organisation listing its distinct material ids, so
            // the limits for the whole copied bill come back in one service call. Example: rows
            // (org 10, mat 5), (org 10, mat 5), (org 10, mat 7), (org 20, mat 5) give {10: [5, 7],
            // 20: [5]}.
            Dictionary<long, List<long>> orgPackDic = copyData.GroupBy(p => CommonExpand.GetDynamicValue<long>(p, "FApplicationOrgId_Id"))
                .ToDictionary(m => m.Key, m => m.Select(s => CommonExpand.GetDynamicValue<long>(s, "MaterialId_Id")).Distinct().ToList());

            DynamicObjectCollection AllMaterialInfoLimtet = DistributionServiceHelper.GetMaterialLimitQty(base.Context, orgPackDic);
            // BeginIniti and EndIniti bracket the row updates, and the affected columns are
            // redrawn explicitly after EndIniti.
            this.View.Model.BeginIniti();
            {
                for (int row = this.View.Model.GetEntryRowCount("FEntity"), rowIndex =
                     0; rowIndex < row; rowIndex++)
                {
                    // 配送方最大出库限制值
                    SetDeliveryControlByParameter(rowIndex);

                    var MaterialInfo = this.View.Model.GetValue("FMATERIALID", rowIndex);
                    var ApplicationOrgId = this.View.Model.GetValue("FApplicationOrgId", rowIndex);
                    if (MaterialInfo != null &&
                        ApplicationOrgId != null)
                    {
                        // 申请组织
                        long applyOrgID = Convert.ToInt64(((DynamicObject)ApplicationOrgId)["Id"]);
                        // 物料
                        long materialID = Convert.ToInt64(((DynamicObject)MaterialInfo)["Id"]);
                        // 配送申请数量
                        decimal approveQty = Convert.ToDecimal(this.View.Model.GetValue("FApproveQty", rowIndex));
                        // 配送基本单位数量
                        decimal baseUnitQty = Convert.ToDecimal(this.View.Model.GetValue("FBaseUnitQty", rowIndex));

                        //获取最大配送量
                        decimal dblDeliveryMaxQty = AllMaterialInfoLimtet
                            .Where(p => CommonExpand.GetDynamicValue<long>(p, "orgId") == applyOrgID &&
                                CommonExpand.GetDynamicValue<long>(p, "materiaId") == materialID)
                            .Select(m => CommonExpand.GetDynamicValue<decimal>(m, "FOUTSTOCKLMTH", 0)).First();
                        // First() above throws if the service returned no row for an organisation
                        // and material pair. The limit is a percentage added to the quantity:
                        // approved 200 with limit 15 gives 200 × 1.15 = 230, and the base maximum
                        // scales FBaseUnitQty the same way rather than using a unit rate.
                        decimal deliveryMaxQty = approveQty * (1 + (dblDeliveryMaxQty / 100));
                        decimal deliveryMaxBaseQty = baseUnitQty * (1 + (dblDeliveryMaxQty / 100));

                        this.View.Model.SetValue("FDeliveryMaxQty", deliveryMaxQty, rowIndex);
                        this.View.Model.SetValue("FBaseDeliveryMaxQty", deliveryMaxBaseQty, rowIndex);
                    }
                }
            }

            this.View.Model.EndIniti();
            View.UpdateView("FDeliveryMaxQty");
            View.UpdateView("FPDDeliveryMaxQty");

            //汇总并设置汇总字段
            decimal sumAmount = Convert.ToDecimal(this.Model.GetValue("FBillAllAmount"));
            // The bill totals are copied into FSumAmount and FSumAmount_LC after the rows have
            // been recalculated.
            this.Model.SetValue("FSumAmount", sumAmount);
            decimal sumAmountLocal = Convert.ToDecimal(this.Model.GetValue("FBillAllAmount_LC"));
            this.Model.SetValue("FSumAmount_LC", sumAmountLocal);
        }

        #region 行插入
        /// <summary>
        /// 行插入
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCopyRow(AfterCopyRowEventArgs e)
        {
            base.AfterCopyRow(e);
            // Only FEntity rows whose source row has a material are handled; summary rows and
            // blank rows are left as they are.
            if (e.EntityKey.ToUpperInvariant() != "FENTITY" ||
                this.View.Model.GetValue("FMaterialId", e.Row) == null)
            {
                //操作的单据体非款次数据，不做处理
                return;
            }
            // The summary rebuild uses the material of the source row e.Row, while the flags and
            // limits below are applied to the new copy e.NewRow.
            GetSummaryList(Convert.ToString(Model.GetValue("FSGroupBy")), Convert.ToInt32(((DynamicObject)Model.GetValue("FMaterialId", e.Row))["Id"]));

            // 配送方最大出库限制值
            SetDeliveryControlByParameter(e.NewRow);
            // The copy receives its delivery control flag before its maximum quantity, and its
            // material flags last.
            SetRowDeliveryMaxQty(e.NewRow);
            // 物料属性
            SetMaterialProperty(e.NewRow);
            return;
        }

        /// <summary>
        /// 设置本行的最大配送量
        /// </summary>
        /// <param name="iRow"></param>
        private void SetRowDeliveryMaxQty(int iRow)
        {
            var MaterialInfo = this.View.Model.GetValue("FMATERIALID", iRow);
            var ApplicationOrgId = this.View.Model.GetValue("FApplicationOrgId", iRow);
            // Without both material and application organisation there is no limit to look up and
            // the row's maximums stay as they are.
            if (MaterialInfo == null || ApplicationOrgId == null)
            {
                return;
            }
            // 申请组织
            long applyOrgID = Convert.ToInt64(((DynamicObject)ApplicationOrgId)["Id"]);
            // 物料
            long materialID = Convert.ToInt64(((DynamicObject)MaterialInfo)["Id"]);
            // 配送申请数量
            decimal approveQty = Convert.ToDecimal(this.View.Model.GetValue("FApproveQty", iRow));
            // 配送基本单位数量
            decimal baseUnitQty = Convert.ToDecimal(this.View.Model.GetValue("FBaseUnitQty", iRow));
            // 获取最大配送量
            Dictionary<long, List<long>> orgPackDic = new Dictionary<long, List<long>>();
            orgPackDic.Add(applyOrgID, new List<long>() { materialID });

            DynamicObjectCollection res = DistributionServiceHelper.GetMaterialLimitQty(base.Context, orgPackDic);
            // First() throws on an empty result; a missing FOUTSTOCKLMTH reads as 0, which leaves
            // the maximum equal to the approved quantity.
            decimal dblDeliveryMaxQty = CommonExpand.GetDynamicValue<decimal>(res.First(), "FOUTSTOCKLMTH", 0);

            //单位转换实例
            UnitConvert unitConvert = null;
            View.Model.BeginIniti();
            decimal deliveryMaxQty = approveQty * (1 + (dblDeliveryMaxQty / 100));
            // The base maximum is converted from the unit maximum through the row's unit-to-base
            // rate. Example: limit 10% on approved 10 gives 11; with 12 base units per unit the
            // base maximum becomes 132.
            unitConvert = GetConvertQtyRate(iRow, "UNITTOBASE");

            View.Model.SetValue("FDeliveryMaxQty", deliveryMaxQty, iRow);
            View.Model.SetValue("FBaseDeliveryMaxQty", unitConvert.ConvertQty(deliveryMaxQty), iRow);

            View.Model.EndIniti();
            // Both the entry column and the FPD column are redrawn for this row only.
            View.UpdateView("FDeliveryMaxQty", iRow);
            View.UpdateView("FPDDeliveryMaxQty", iRow);
        }
        #endregion

        #region 汇总
        /// <summary>
        /// 刷新明细汇总数据
        /// </summary>
        private void ReflashDetailSumData()
        {
            DynamicObjectCollection _EntryEntity = this.Model.DataObject["FEntity1"] as DynamicObjectCollection;
            // With no summary rows there is nothing to recalculate or copy.
            if (_EntryEntity.Count == 0)
            {
                return;
            }
            int i = 0;
            // 获取重新计算可用库存后的汇总数据
            foreach (DynamicObject detailSumData in _EntryEntity)
            {
                // For each summary row, in order, the field update service for FLeaveStockQty runs
                // on that row, then its FLeaveStockBaseQty and FShortBaseQty are copied to every
                // FEntity row of the same material. The counter i supplies the row index that
                // foreach does not give.
                this.View.InvokeFieldUpdateService("FLeaveStockQty", i++);
                // FEntity is read again for each summary row and scanned in full, so the work
                // grows with summary rows times detail rows.
                DynamicObjectCollection EntryEntity = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
                for (int row = 0; row < EntryEntity.Count(); row++)
                {
                    // 刷新对应 物料的 可用基本库存数量和在途数量
                    if (this.Model.GetValue("FMaterialId", row) != null &&
                    Convert.ToInt32(((DynamicObject)this.Model.GetValue("FMaterialId", row))["Id"]) ==
                    Convert.ToInt32(detailSumData["FSumMaterialId_id"]))
                    {
                        this.Model.SetValue("FSumStockBaseQty", detailSumData["FLeaveStockBaseQty"], row);
                        this.View.UpdateView("FSumStockBaseQty", row);
                        this.Model.SetValue("FSumShortBaseQty", detailSumData["FShortBaseQty"], row);
                        this.View.UpdateView("FSumShortBaseQty", row);
                        // The field update services run after the values are set so that fields
                        // depending on them are recalculated.
                        this.View.InvokeFieldUpdateService("FSumStockBaseQty", row);
                        this.View.InvokeFieldUpdateService("FSumShortBaseQty", row);
                    }
                }
            }

            // A final redraw of the whole detail entry follows the per-row updates.
            this.View.UpdateView("FEntity");
        }

        /// <summary>
        /// 设置默认的本位币和汇率类型
        /// </summary>
        private void SetDefault()
        {
            // Passes the keys of the distribution organisation, exchange type, base currency and
            // settlement currency fields to the shared SCM helper; the rate is computed afterwards
            // because it depends on those currencies.
            GetLocalCurrencyArgs currencyArgs = new GetLocalCurrencyArgs("1", "FDistributionOrgId", "FExchangeTypeId", "FCurrencyIdBase", "FSettleCurrId", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this, currencyArgs);
            SetExchangeRate();
        }

        /// <summary>
        /// 到货日期与建议采购日期的间隔
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private TimeSpan GetArrivalDateTimeSpan(int rowIndex)
        {
            DateTime arrivalDate = Convert.ToDateTime(this.Model.GetValue("FArrivalDate", rowIndex));
            DateTime suggestPurDate = Convert.ToDateTime(this.Model.GetValue("FSuggestPurDate", rowIndex));
            // A null date converts to DateTime.MinValue, so an empty field gives a very large
            // span. Example: arrival on the 20th and suggested purchase on the 15th of the same
            // month gives 5 days.
            return arrivalDate - suggestPurDate;
        }

        /// <summary>
        /// 获取供汇总用的源数据
        /// </summary>
        /// <param name="sGroupBy"></param>
        /// <param name="MaterialId"></param>
        private void GetSummaryList(string sGroupBy, int MaterialId = 0)
        {
            //待汇总的源数据集
            DataTable dtSummaryList = new DataTable();
            // 获取当前单据的分销中心，遍历明细的时候需要用到
            object objDistributionOrg = this.Model.GetValue("FDistributionOrgId");
            // Without a distribution organisation no summary is produced and FEntity1 keeps its
            // current rows.
            if (ObjectUtils.IsNullOrEmpty(objDistributionOrg))
            {
                return;
            }
            DynamicObject tempDist = (DynamicObject)objDistributionOrg;
            int ndistributionId = Convert.ToInt32(tempDist["ID"]);

            // 设置汇总依据类型
            this.Model.SetValue("FSGroupBy", sGroupBy);
            DynamicObjectCollection EntryEntity = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
            // The whole FEntity collection is sent to the server, not only the edited material, so
            // the summary always reflects every detail row.
            dtSummaryList = DistributionSumServiceHelper.GetSummaryList(this.View.Context,
                ndistributionId, sGroupBy, EntryEntity);
            // The material filter is passed through to decide which detail rows receive the
            // totals.
            SetSumEntry(dtSummaryList, MaterialId);
        }

        /// <summary>
        /// 设置汇总表体
        /// </summary>
        /// <param name="dtSummary"></param>
        /// <param name="MaterialId"></param>
        private void SetSumEntry(DataTable dtSummary, int MaterialId)
        {
            // 清除原先的汇总数据
            this.Model.DeleteEntryData("FEntity1");
            //设置每一条需求汇总数据
            for (int rowIndex = 0; rowIndex < dtSummary.Rows.Count; rowIndex++)
            {
                // FEntity1 has just been emptied, so each created row's index equals rowIndex.
                // Values are written as text and converted by the model into each field's type.
                this.Model.CreateNewEntryRow("FEntity1");
                // 物料编码
                Model.SetValue("FSumMaterialId", dtSummary.Rows[rowIndex]["FMaterialId_id"].ToString(), rowIndex);
                // 配送基本单位总需求量
                Model.SetValue("FSumReqBaseQty", dtSummary.Rows[rowIndex]["FApplyBaseQty"].ToString(), rowIndex);
                // 配送基本单位总审核量
                Model.SetValue("FSumApproveBaseQty", dtSummary.Rows[rowIndex]["FBaseUnitQty"].ToString(), rowIndex);
                // 要货到货日期
                Model.SetValue("FSumArrivalDate", dtSummary.Rows[rowIndex]["FArrivalDate"].ToString(), rowIndex);
                // 可用库存量
                Model.SetValue("FLeaveStockBaseQty", dtSummary.Rows[rowIndex]["FLeaveStockQty"].ToString(), rowIndex);
                // 在途数量
                Model.SetValue("FShortBaseQty", dtSummary.Rows[rowIndex]["FShortQty"].ToString(), rowIndex);
                // 辅助单位
                Model.SetValue("FSumAuxUnitID", dtSummary.Rows[rowIndex]["FAUXUnitId_id"].ToString(), rowIndex);
                // 辅单位总需求量
                Model.SetValue("FSumAuxQty", dtSummary.Rows[rowIndex]["FAUXQTY"].ToString(), rowIndex);
                // 辅单位可用库存
                Model.SetValue("FSumAuxStockQty", dtSummary.Rows[rowIndex]["FLeaveSECQty"].ToString(), rowIndex);
                // 辅单位在途数量
                Model.SetValue("FAuxLeaveQty", dtSummary.Rows[rowIndex]["FAUXShortQty"].ToString(), rowIndex);
                // The material's field update service runs after all raw values are set, so fields
                // depending on the material are filled for this summary row.
                View.InvokeFieldUpdateService("FSumMaterialId", rowIndex);
                // Material 0 means all materials. The detail rows receive the per-material totals
                // FSUMBaseUnitQty and FSUMApplyBaseQty, while the stock and in-transit values are
                // those shown on this summary row.
                if (MaterialId == 0 || Convert.ToInt32(dtSummary.Rows[rowIndex]["FMaterialId_id"]) == MaterialId)
                {
                    SetDetailSumField(Convert.ToInt32(dtSummary.Rows[rowIndex]["FMaterialId_id"]),
                    Convert.ToDecimal(dtSummary.Rows[rowIndex]["FLeaveStockQty"]),
                    Convert.ToDecimal(dtSummary.Rows[rowIndex]["FShortQty"]),
                    Convert.ToDecimal(dtSummary.Rows[rowIndex]["FSUMBaseUnitQty"]),
                    Convert.ToDecimal(dtSummary.Rows[rowIndex]["FSUMApplyBaseQty"]),
                    Convert.ToDecimal(dtSummary.Rows[rowIndex]["FAUXQTY"]),
                    Convert.ToDecimal(dtSummary.Rows[rowIndex]["FLeaveSECQty"]),
                    Convert.ToDecimal(dtSummary.Rows[rowIndex]["FAUXShortQty"]));
                }


            }
            // With no filter the whole detail grid is redrawn; otherwise only rows of that
            // material are redrawn, located by seq minus one.
            if (MaterialId == 0)
            {
                View.UpdateView("FEntity");
            }
            else
            {
                DynamicObjectCollection _EntryEntity = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
                List<int> index = _EntryEntity.Where(p => CommonExpand.GetDynamicValue<long>(p, "MaterialId_Id") == MaterialId).Select(m => CommonExpand.GetDynamicValue<int>(m, "SEQ")).ToList();
                foreach (int rona in index)
                {
                    View.UpdateView("FEntity", rona - 1);
                }
            }
            // The summary entry is always redrawn in full because it was rebuilt from scratch.
            View.UpdateView("FEntity1");
        }

        /// <summary>
        /// 设置汇总
        /// </summary>
        /// <param name="materialID"></param>
        /// <param name="sumStockBaseQty"></param>
        /// <param name="sumShortBaseQty"></param>
        /// <param name="sumBaseUnitQty"></param>
        /// <param name="sumApplyBaseQty"></param>
        /// <param name="sumAuxQty"></param>
        /// <param name="SumAuxStockQty"></param>
        /// <param name="AuxLeaveQty"></param>
        private void SetDetailSumField(int materialID, decimal sumStockBaseQty, decimal sumShortBaseQty,
            decimal sumBaseUnitQty, decimal sumApplyBaseQty, decimal sumAuxQty, decimal SumAuxStockQty, decimal AuxLeaveQty)
        {
            // 在所有物料分录将汇总数据填充 
            DynamicObjectCollection EntryEntity = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
            // Every FEntity row of the material receives the totals. When grouping by material
            // plus date, a material with several summary rows is written once per summary row and
            // keeps the values of the last one.
            for (int row = 0; row < EntryEntity.Count(); row++)
            {
                // 设置对应物料的 可用库存数量和在途数量
                if (this.Model.GetValue("FMaterialId", row) != null && Convert.ToInt32(((DynamicObject)this.Model.GetValue("FMaterialId", row))["Id"]) == materialID)
                {
                    this.Model.SetValue("FSumStockBaseQty", sumStockBaseQty, row);
                    this.View.UpdateView("FSumStockBaseQty", row);
                    this.Model.SetValue("FSumShortBaseQty", sumShortBaseQty, row);
                    this.View.UpdateView("FSumShortBaseQty", row);
                    this.Model.SetValue("FDSumApproveBaseQty", sumBaseUnitQty, row);
                    this.View.UpdateView("FDSumApproveBaseQty", row);
                    this.Model.SetValue("FDSUMApplyBaseQty", sumApplyBaseQty, row);
                    this.View.UpdateView("FDSUMApplyBaseQty", row);
                    this.Model.SetValue("FDSumAuxQty", sumAuxQty, row);
                    this.Model.SetValue("FDSumAuxStockQty", SumAuxStockQty, row);
                    this.Model.SetValue("FDAuxLeaveQty", AuxLeaveQty, row);
                    // Only the four base-quantity fields get field update services; the three
                    // auxiliary totals are set without them and without a view update.
                    this.View.InvokeFieldUpdateService("FSumStockBaseQty", row);
                    this.View.InvokeFieldUpdateService("FSumShortBaseQty", row);
                    this.View.InvokeFieldUpdateService("FDSumApproveBaseQty", row);
                    this.View.InvokeFieldUpdateService("FDSUMApplyBaseQty", row);
                }
            }
        }
        #endregion

        #region 颜色渲染
        /// <summary>
        /// Rows whose FSumShortBaseQty converts to a negative integer get backColor, others white,
        /// on the row and on the material cell. rowIndex -1 colours every FEntity row; any other
        /// value colours only that row. The conversion rounds, so -0.4 becomes 0 and stays white.
        /// </summary>
        private void setBackColor(string backColor, int rowIndex = -1)
        {
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FEntity");
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            if (rowIndex == -1)
            {
                DynamicObjectCollection EntryEntity = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
                for (int row = 0; row < EntryEntity.Count(); row++)
                {
                    if (Convert.ToInt32(this.Model.GetValue("FSumShortBaseQty", row)) < 0)
                    {
                        list.Add(new KeyValuePair<int, string>(row, backColor));
                    }
                    else
                    {
                        list.Add(new KeyValuePair<int, string>(row, "#ffffff"));
                    }
                }
            }
            else if (Convert.ToInt32(this.Model.GetValue("FSumShortBaseQty", rowIndex)) < 0)
            {
                list.Add(new KeyValuePair<int, string>(rowIndex, backColor));
            }
            else
            {
                list.Add(new KeyValuePair<int, string>(rowIndex, "#ffffff"));
            }
            entryGrid.SetRowBackcolor(list);
            entryGrid.SetCellsBackcolor("FMaterialId", list);
        }
        #endregion

        #region  拉起物料性质的物料价格f7
        /// <summary>
        /// 设置拉起物料价格列表的参数
        /// </summary>
        /// <param name="formID">物料价格列表表单Id</param>
        private void ShowPriceList(string formID)
        {
            int currentrow;
            DynamicObject entryRow;
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.MultiSelect = false;
            dynamicFormShowParameter.ParentPageId = this.View.PageId;
            dynamicFormShowParameter.FormId = formID;

            DynamicObject org = this.Model.DataObject["FDistributionOrgId"] as DynamicObject;
            // Parameters are only added when FEntity has a current row; otherwise the price list
            // opens without them. Zero ids and an empty date are left out.
            if(this.Model.TryGetEntryCurrentRow("FEntity", out entryRow, out currentrow))
            {
                long mainOrgID, appOrgID;
                string appDate;
                //取当前行的数据传入参数
                if ((DynamicObject)entryRow["MaterialId"] != null)
                {
                    // The material's msterID value is passed on as MaterialMasterID, or 0 when the
                    // row has no material, in which case it is omitted.
                    mainOrgID = Convert.ToInt32(((DynamicObject)entryRow["MaterialId"])["msterID"]);
                }
                else
                {
                    mainOrgID = 0;
                }
                long distributionId = Convert.ToInt32(org["Id"]);
                appOrgID = Convert.ToInt32(entryRow["FApplicationOrgId_id"]);
                // FSDate is passed as its text form.
                appDate = this.Model.GetValue("FSDate").ToString();
                if (mainOrgID != 0)
                {
                    dynamicFormShowParameter.CustomParams.Add("MaterialMasterID", mainOrgID.ToString());
                } 
                if (appOrgID != 0)
                {
                    dynamicFormShowParameter.CustomParams.Add("ReqOrgID", appOrgID.ToString());
                } 
                if (distributionId != 0)
                {
                    dynamicFormShowParameter.CustomParams.Add("DistributionOrgId", distributionId.ToString());
                } 
                if (appDate != "")
                {
                    dynamicFormShowParameter.CustomParams.Add("ApplicationDate", appDate);
                }

            }
            // The form opens as a single-select child of this page, and AfterShowLock receives its
            // result when it closes.
            this.View.ShowForm(dynamicFormShowParameter, new Action<FormResult>(this.AfterShowLock));

        }

        /// <summary>
        /// 表单完成关闭动作后执行的业务操作
        /// </summary>
        /// <param name="result">表单关闭信息</param>
        protected void AfterShowLock(FormResult result)
        {

        }
        #endregion

        #region 设置字段值
        /// <summary>
        /// 设置字段值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="row"></param>
        /// <param name="value"></param>
        private void SetFieldValue(string key, int row, object value)
        {
            // Writes only when the bill metadata contains the key, so a field absent from this
            // bill is skipped without error.
            if (this.View.BillBusinessInfo.ContainsKey(key))
            {
                this.Model.SetValue(key, value, row);
            }
        }
        #endregion

        #region 销售价格
        /// <summary>
        /// 获取销售价格、最低限价
        /// </summary>
        /// <param name="rowIndex">行号</param>
        private void GetPrice(int rowIndex = -1)
        {
            // rowIndex -1 prices every FEntity row in one service call; any other value prices
            // only that row.
            int pri_Row = 0;
            PriceArgs PriceArgs = new PriceArgs();                                                             // 价格参数类
            PriceDetailArg PriceDetailArg;                                                                     // 价格明细类
            DynamicObjectCollection _EntryEntity = View.Model.DataObject["FEntity"] as DynamicObjectCollection;  // 模型Entity的分录属性
            // FSDate is the date the prices are looked up for.
            PriceArgs.BillDate = Convert.ToDateTime(this.View.Model.GetValue("FSDate").ToString());

            if (rowIndex == -1)
            {
                foreach (DynamicObject RAW in _EntryEntity)
                {
                    PriceDetailArg = new PriceDetailArg();
                    pri_Row = Convert.ToInt32(RAW["Seq"]) - 1;
                    DynamicObject BD_Material1 = (DynamicObject)this.View.Model.GetValue("FMaterialId", pri_Row);
                    // Rows without a material or with zero base or approved quantity are left out
                    // of the request, which also keeps the divisions below away from a zero
                    // approved quantity.
                    if (BD_Material1 == null || Convert.ToDecimal(RAW["FBaseUnitQty"]) == 0 || Convert.ToDecimal(RAW["ApproveQty"]) == 0)
                    {
                        continue;
                    }
                    // PriceListId sits on the shared PriceArgs, so in this loop each included row
                    // overwrites it and the last included row's price list is the one sent.
                    PriceArgs.PriceListId = Convert.ToInt64(RAW["PriceListId_id"]);
                    PriceDetailArg.MaterialId = Convert.ToInt64(RAW["MaterialId_id"]);
                    PriceDetailArg.MaterialMasterId = Convert.ToInt64(BD_Material1["msterID"]);
                    PriceDetailArg.AuxPropId = Convert.ToInt64(RAW["AuxpropId_id"]);
                    // The quantity sent for pricing is the base-unit quantity.
                    PriceDetailArg.Qty = Convert.ToDecimal(RAW["FBaseUnitQty"]);
                    PriceDetailArg.Row = pri_Row;
                    PriceArgs.PriceDetailArg.Add(PriceDetailArg);
                }//for row
                List<PriceResult> PriceReult = PriceServiceHelper.GetDispatchPriceArray(this.View.Context, PriceArgs, false);
                //修改为数量相乘积后除于申请量
                foreach (PriceResult p in PriceReult)
                {
                    int Matrow = p.Row;
                    // Each returned price is scaled by base quantity over approved quantity.
                    // Example: price 2 with base quantity 120 and approved quantity 10 gives 2 ×
                    // 120 ÷ 10 = 24; the lower limit price is scaled the same way, and the
                    // discount rate is stored unchanged.
                    SetFieldValue("FEvaluatePrice", Matrow, (p.Price * Convert.ToDecimal(this.View.Model.GetValue("FBaseUnitQty", Matrow)))/Convert.ToDecimal(this.View.Model.GetValue("FApproveQty", Matrow)));
                    SetFieldValue("FLowLimitePrice", Matrow, (p.LowerPrice * Convert.ToDecimal(this.View.Model.GetValue("FBaseUnitQty", Matrow))) / Convert.ToDecimal(this.View.Model.GetValue("FApproveQty", Matrow)));
                    SetFieldValue("FDiscountRate", Matrow, p.DiscountRate);
                    View.InvokeFieldUpdateService("FEvaluatePrice", Matrow);
                    View.InvokeFieldUpdateService("FLowLimitePrice", Matrow);
                    View.InvokeFieldUpdateService("FDiscountRate", Matrow);
                }
            }
            else
            {
                PriceDetailArg = new PriceDetailArg();
                DynamicObject _dynamicObject = ((DynamicObjectCollection)_EntryEntity)[rowIndex];
                PriceArgs.PriceListId = Convert.ToInt64(_dynamicObject["PriceListId_id"]);
                PriceDetailArg.MaterialId = Convert.ToInt64(_dynamicObject["MaterialId_id"]);
                // 物料主 组织
                DynamicObject BD_Material1 = (DynamicObject)this.View.Model.GetValue("FMaterialId", rowIndex);
                // The single-row case returns without a service call for the same missing-material
                // and zero-quantity conditions.
                if (BD_Material1 == null || Convert.ToDecimal(_dynamicObject["FBaseUnitQty"]) == 0 || Convert.ToDecimal(_dynamicObject["ApproveQty"]) == 0)
                {
                    return;
                }
                PriceDetailArg.MaterialMasterId = Convert.ToInt64(BD_Material1["msterID"]);
                PriceDetailArg.AuxPropId = Convert.ToInt64(_dynamicObject["AuxpropId_id"]);
                PriceDetailArg.Qty = Convert.ToDecimal(_dynamicObject["FBaseUnitQty"]); //配送数量基本单位
                PriceDetailArg.Row = rowIndex;
                PriceArgs.PriceDetailArg.Add(PriceDetailArg);
                List<PriceResult> PriceReult = PriceServiceHelper.GetDispatchPriceArray(this.View.Context, PriceArgs, false);
                //修改为数量相乘积后除于申请量
                foreach (PriceResult p in PriceReult)
                {
                    int Matrow = p.Row;
                    // Same scaling as the all-rows case, applied to the one requested row.
                    SetFieldValue("FEvaluatePrice", Matrow, (p.Price * Convert.ToDecimal(this.View.Model.GetValue("FBaseUnitQty", Matrow))) / Convert.ToDecimal(this.View.Model.GetValue("FApproveQty", Matrow)));
                    SetFieldValue("FLowLimitePrice", Matrow, (p.LowerPrice * Convert.ToDecimal(this.View.Model.GetValue("FBaseUnitQty", Matrow))) / Convert.ToDecimal(this.View.Model.GetValue("FApproveQty", Matrow)));
                    SetFieldValue("FDiscountRate", Matrow, p.DiscountRate);
                    View.InvokeFieldUpdateService("FEvaluatePrice", Matrow);
                    View.InvokeFieldUpdateService("FLowLimitePrice", Matrow);
                    View.InvokeFieldUpdateService("FDiscountRate", Matrow);
                }
            }
        }
        #endregion

        #region 设置物料属性和协同方向
        /// <summary>
        /// 设置物料属性和协同方向，当物料或申请组织改变时
        /// </summary>
        /// <param name="rowIndex">行索引</param>
        private void SetMaterialProperty(int rowIndex)
        {
            // Flags need both the material and the application organisation of the row.
            if (this.Model.GetValue("FMATERIALID", rowIndex) == null || this.Model.GetValue("FApplicationOrgId", rowIndex) == null)
            {
                return;
            }

            long dispOrgID = Convert.ToInt64(((DynamicObject)this.Model.GetValue("FDistributionOrgId", rowIndex))["Id"]);
            long applyOrgID = Convert.ToInt64(((DynamicObject)this.Model.GetValue("FApplicationOrgId", rowIndex))["Id"]);
            List<long> materList = new List<long>();
            materList.Add(Convert.ToInt64(((DynamicObject)this.Model.GetValue("FMATERIALID", rowIndex))["Id"]));
            // The service answers for one material and one distribution and application
            // organisation pair.
            DynamicObjectCollection res = DistributionServiceHelper.GetMaterialProperty(base.Context, dispOrgID, applyOrgID, materList);
            // With no result the row's existing flags are left unchanged.
            if (res.Count == 0)
            {
                return;
            }
            // Both flags come from the first result row; the material lookup filter and the audit
            // check read these flags.
            this.View.Model.SetValue("FIsUnificationCD", CommonExpand.GetDynamicValue<long>(res.First(), "FIsUnificationCD"), rowIndex);
            this.View.Model.SetValue("FIsDirectCD", CommonExpand.GetDynamicValue<long>(res.First(), "FIsDirectCD"), rowIndex);
        }
        #endregion

        #region 生产、采购时控制生成下游单据的操作
        /// <summary>
        /// 计算多个物料属性相同的情况
        /// </summary>
        private bool CaculateMaterialPropertyEqualData(DynamicObjectCollection EntityData,
            List<int> proPurEqualRowIndexList, List<int> uniDirEqualRowIndexList)
        {
            bool isCancel = false;
            ICommonService commonService = ServiceFactory.GetLocalService<ICommonService>();
            DynamicObject Org = (DynamicObject)View.Model.GetValue("FDistributionOrgId");
            long lOrgID = Convert.ToInt64((((DynamicObject)Org)["Id"]).ToString());

            // The four auto-create parameters of the distribution organisation are read as text
            // and compared to "true" ignoring case.
            string autoPushPurchaseRequirementVal = (commonService.GetSystemProfile(base.Context, lOrgID, "DE_SCMS_SystemParameter", "FAutoCreatePurApply", false)).ToString();
            string autoPushPurchaseOrderVal = ((commonService.GetSystemProfile(base.Context, lOrgID, "DE_SCMS_SystemParameter", "FAutoCreatePurOrder", false))).ToString();
            string autoPushProdPlanVal = ((commonService.GetSystemProfile(base.Context, lOrgID, "DE_SCMS_SystemParameter", "FAutoCreateProdPlan", false))).ToString();
            string autoPushProdOrderVal = ((commonService.GetSystemProfile(base.Context, lOrgID, "DE_SCMS_SystemParameter", "FAutoCreateProdOrder", false))).ToString();

            bool isProperty = false;
            bool autoPushPurchase = false;
            // 定义每种参数对应的字段
            if (StringUtils.EqualsIgnoreCase(autoPushPurchaseRequirementVal, "true") ||
                StringUtils.EqualsIgnoreCase(autoPushPurchaseOrderVal, "true"))
            {
                isProperty = true;
                autoPushPurchase = true;
            }
            else if (StringUtils.EqualsIgnoreCase(autoPushProdPlanVal, "true") ||
                    StringUtils.EqualsIgnoreCase(autoPushProdOrderVal, "true"))
            {
                isProperty = true;
                autoPushPurchase = false;
            }
            // 任意一个为true弹出选择窗口
            if (isProperty)
            {
                //若proPurEqualRowIndexList情况下，弹出选择界面，否则跳过物料采购/生产的情况，直接检查统配直配
                if (proPurEqualRowIndexList.Count > 0)
                {
                    // 弹出选择方向窗口
                    ShowSelectForm(proPurEqualRowIndexList, uniDirEqualRowIndexList, autoPushPurchase);
                    // Audit is cancelled because the modal choice ends in DoSelectPushWay, which
                    // saves and clicks approve again.
                    isCancel = true;
                }
                else
                {
                    // Rows with equal unified and direct flags alone prompt only when purchase
                    // documents are auto-created; with production parameters only, audit goes on.
                    if (uniDirEqualRowIndexList.Count > 0)
                    {
                        //仅在自动生成采购单据时，才弹出统配直配选择窗口
                        if (autoPushPurchase == true)
                        {
                            ShowUniDirSelectForm(uniDirEqualRowIndexList);
                            isCancel = true;
                        }
                    }
                }
            }
            // The caller assigns this result to e.Cancel.
            return isCancel;
        }

        /// <summary>
        /// 显示选择生成采购需求、采购订单还是生产任务单
        /// </summary>
        /// <param name="proPurEqualRowIndexList"></param>
        /// <param name="uniDirEqualRowIndexList"></param>
        /// <param name="autoPushPurchase"></param>
        private void ShowSelectForm(List<int> proPurEqualRowIndexList, List<int> uniDirEqualRowIndexList, bool autoPushPurchase)
        {
            DynamicFormShowParameter param = new DynamicFormShowParameter();
            param.FormId = "JALMEREN_MaterialPropertySelect";
            // Modal with a synchronous callback; closing without return data leaves every row
            // unchanged and the audit stays cancelled.
            param.OpenStyle.ShowType = ShowType.Modal;
            param.SyncCallBackAction = true;
            this.View.ShowForm(param, ((FormResult result) =>
            {
                if (result.ReturnData != null)
                {
                    // Return data "1" maps to 1 and any other value to 2, stored in FAutoPushWay
                    // on each produce-and-purchase row.
                    int autoPushWay = (result.ReturnData.ToString() == "1") == true ? 1 : 2;
                    proPurEqualRowIndexList.ForEach(p =>
                    {
                        this.Model.SetValue("FAutoPushWay", autoPushWay, p);
                    });
                    //若只有物料属性，则不检查统配直配了。业务规则是 统配统购，直配直产
                    if (uniDirEqualRowIndexList.Count == 0 || !autoPushPurchase)
                    {
                        // The unified and direct prompt follows only when such rows exist and
                        // purchase documents are auto-created; otherwise saving and approval start
                        // now.
                        DoSelectPushWay();
                    }
                    else
                    {
                        ShowUniDirSelectForm(uniDirEqualRowIndexList);
                    }
                }
            }));
        }

        /// <summary>
        /// 显示选择统配、直配的窗口
        /// </summary>
        /// <param name="uniDirEqualRowIndexList"></param>
        private void ShowUniDirSelectForm(List<int> uniDirEqualRowIndexList)
        {
            DynamicFormShowParameter param = new DynamicFormShowParameter();
            param.FormId = "JALMEREN_MaterialPropertyChoose";
            param.OpenStyle.ShowType = ShowType.Modal;
            param.SyncCallBackAction = true;
            this.View.ShowForm(param, ((FormResult result) =>
            {
                if (result.ReturnData != null)
                {
                    // Same mapping as the first form: "1" stays 1, anything else becomes 2,
                    // written to FOutStockType on each listed row.
                    int autoPushWay = (result.ReturnData.ToString() == "1") == true ? 1 : 2;
                    uniDirEqualRowIndexList.ForEach(p =>
                    {
                        this.Model.SetValue("FOutStockType", autoPushWay, p);
                    });
                    // Saving and approval start only after a value is returned; closing without
                    // one leaves the audit cancelled.
                    DoSelectPushWay();
                }
            }));
        }

        /// <summary>
        /// 选择完推单方式后执行操作
        /// </summary>
        private void DoSelectPushWay()
        {
            // The flag must be set before approve is clicked so BeforeDoOperation skips the audit
            // checks. The save goes through BeforeDoOperation too, so the low-price check still
            // applies to it.
            this.haveSelected = true;
            this.View.InvokeFormOperation("Save");         // 先保存
            this.View.GetMenu("ToolBar").ItemClick("tbApprove");   // 操作完后推单             
        }

        /// <summary>
        /// 撤消审核后，需要将生单方式清空
        /// </summary>
        private void ClearAutoPushWay()
        {
            // Resetting the flag makes the next audit ask for push ways again.
            this.haveSelected = false;
            Kingdee.BOS.Core.Metadata.EntityElement.Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection entityDataObject = (DynamicObjectCollection)base.View.Model.GetEntityDataObject(entity);
            foreach (DynamicObject entryRow in entityDataObject)
            {
                // Values are written as "0" directly on the data objects rather than through
                // Model.SetValue, so no DataChanged runs for them; UpdateView then redraws the
                // entry.
                if (entryRow["AutoPushWay"].ToString() != "0")
                {
                    entryRow["AutoPushWay"] = "0";
                }
                if (entryRow["OutStockType"].ToString() != "0")
                {
                    entryRow["OutStockType"] = "0";
                }
            }
            View.UpdateView("FEntity");
            // The cleared choices are saved immediately, before the unaudit operation runs.
            View.InvokeFormOperation("Save");
        }
        #endregion

        #region 重设数量
        /// <summary>
        /// 刷新行时，重设本行本行最大配送量，供控制提交时的配送量
        /// </summary>
        /// <param name="e"></param>
        private void SetDeliveryMaxQty(DataChangedEventArgs e)
        {
            int iRow = e.Row;
            var MaterialInfo = this.View.Model.GetValue("FMATERIALID", iRow);
            var ApplicationOrgId = this.View.Model.GetValue("FApplicationOrgId", iRow);
            // Without both material and application organisation the row keeps its current
            // maximums.
            if (MaterialInfo == null || ApplicationOrgId == null)
            {
                return;
            }
            // 申请组织
            long applyOrgID = Convert.ToInt64(((DynamicObject)ApplicationOrgId)["Id"]);
            // 物料
            long materialID = Convert.ToInt64(((DynamicObject)MaterialInfo)["Id"]);
            // 配送申请数量
            decimal approveQty = Convert.ToDecimal(this.View.Model.GetValue("FApproveQty", iRow));
            decimal baseUnitQty = Convert.ToDecimal(this.View.Model.GetValue("FBaseUnitQty", iRow));
            // 获取最大配送量
            Dictionary<long, List<long>> orgPackDic = new Dictionary<long, List<long>>();
            orgPackDic.Add(applyOrgID, new List<long>() { materialID });

            DynamicObjectCollection res = DistributionServiceHelper.GetMaterialLimitQty(base.Context, orgPackDic);
            // First() throws on an empty result; a missing FOUTSTOCKLMTH reads as 0, so the
            // maximum equals the entered quantity.
            decimal dblDeliveryMaxQty = CommonExpand.GetDynamicValue<decimal>(res.First(), "FOUTSTOCKLMTH", 0);

            //单位转换实例
            UnitConvert unitConvert = null;
            this.View.Model.BeginIniti();
            // The percentage is applied to the quantity the user edited and the other maximum is
            // derived through the unit rate. Example with limit 10% and 12 base units per unit:
            // editing FBaseUnitQty to 120 gives base 132 and unit 11; editing FApproveQty to 10
            // gives unit 11 and base 132.
            decimal deliveryMaxQty = approveQty * (1 + (dblDeliveryMaxQty / 100));

            //换算基本单位数量为主单位数量
            if (StringUtils.EqualsIgnoreCase(e.Field.Key, "FBASEUNITQTY"))
            {
                decimal deliveryMaxBaseQty = baseUnitQty * (1 + (dblDeliveryMaxQty / 100));
                unitConvert = GetConvertQtyRate(iRow, "BASETOUNIT");
                this.View.Model.SetValue("FDeliveryMaxQty", unitConvert.ConvertQty(deliveryMaxBaseQty), iRow);
                this.View.Model.SetValue("FBaseDeliveryMaxQty", deliveryMaxBaseQty, iRow);
            }
            else
            {
                // This branch also serves edits of FApplicationOrgId and FApproveQty, so the
                // approved quantity drives both maximums there.
                unitConvert = GetConvertQtyRate(iRow, "UNITTOBASE");
                this.View.Model.SetValue("FDeliveryMaxQty", deliveryMaxQty, iRow);
                this.View.Model.SetValue("FBaseDeliveryMaxQty", unitConvert.ConvertQty(deliveryMaxQty), iRow);
            }
            this.View.Model.EndIniti();
            View.UpdateView("FDeliveryMaxQty", iRow);
            View.UpdateView("FPDDeliveryMaxQty", iRow);
        }



        /// <summary>
        /// 根据参数控制本行的出库控制参数等参数
        /// 基础资料-物料-配送组织中物料、出库控制类型
        /// </summary>
        private void SetDeliveryControlByParameter(int rowIndex)
        {
            object objApplicationOrgId = this.Model.GetValue("FApplicationOrgId", rowIndex);
            // A row without an application organisation keeps its current flag.
            if (objApplicationOrgId == null)
            {
                return;
            }
            long applicationOrgId = Convert.ToInt64(((DynamicObject)objApplicationOrgId)["Id"]);

            ICommonService cs = ServiceFactory.GetLocalService<ICommonService>();
            // The flag comes from the application organisation's FChkSendExcess parameter, not the
            // distribution organisation's; a null value converts to false.
            object objFChkSendExcess = cs.GetSystemProfile(this.Context, applicationOrgId, "DE_SCMS_SystemParameter", "FChkSendExcess", false);
            bool chkSendExcess = Convert.ToBoolean(objFChkSendExcess);

            this.Model.SetValue("FDeliveryControl", chkSendExcess, rowIndex);
            this.View.UpdateView("FDeliveryControl", rowIndex);
            // Both the entry column and the FPD column are redrawn for this row.
            this.View.UpdateView("FPDDeliveryControl", rowIndex);
        }

        /// <summary>
        /// 业务操作界面的配送出库控制列设置
        /// </summary>
        private void SetDeliveryControl()
        {
            DynamicObjectCollection EntryEntity = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
            // One parameter read per distinct application organisation is cached, then each row's
            // flag is written directly on its data object. Example: rows for organisations 10, 10
            // and 20 cause two parameter reads.
            Dictionary<long, bool> chkParameter = new Dictionary<long, bool>();
            long ApplicationOrgId = 0;
            foreach (DynamicObject RAW in EntryEntity)
            {
                ApplicationOrgId = CommonExpand.GetDynamicValue<long>(RAW, "FApplicationOrgId_id");
                if (!chkParameter.ContainsKey(ApplicationOrgId))
                {
                    chkParameter.Add(ApplicationOrgId,
                    CommonServiceHelper.GetSystemParamValue<bool>(base.Context,
                    ApplicationOrgId, "DE_SCMS_SystemParameter", "FChkSendExcess", false));
                }
            }
            foreach (DynamicObject RAW in EntryEntity)
            {
                ApplicationOrgId = CommonExpand.GetDynamicValue<long>(RAW, "FApplicationOrgId_id");
                RAW["FDeliveryControl"] = chkParameter[ApplicationOrgId];
            }
            this.View.UpdateView("FDeliveryControl");
        }
        #endregion

        #region 生单与选择释放后的操作
        /// <summary>
        /// 生单后以及选单后的操作
        /// </summary>
        private void PushAndSelBillAfterBinderDataDo()
        {
            // && binds before ||, so the loop runs for new pushed bills and for any drawn bill
            // whatever its status.
            if (((DynamicFormOpenParameter)this.View.OpenParameter).Status == OperationStatus.ADDNEW
                && this.View.OpenParameter.CreateFrom == CreateFrom.Push
                ||
                this.View.OpenParameter.CreateFrom == CreateFrom.Draw
                )
            {
                int _EntryRowCount = Model.GetEntryRowCount("FEntity");
                // 由源单生成的新增
                for (int rowIndex = 0; rowIndex < _EntryRowCount; rowIndex++)
                {
                    // 配送方最大出库限制值
                    SetDeliveryControlByParameter(rowIndex);
                }
            }
        }
        #endregion

        #region 单位转换的方法
        /// <summary>
        /// 基本单位转成主单位
        /// </summary>
        /// <param name="iRow">行</param>
        /// <returns></returns>
        private UnitConvert GetConvertQtyRate(int iRow, string sType)
        {
            DynamicObject dyMaterial = this.Model.GetValue("FMaterialId", iRow) as DynamicObject;
            // A missing material or unit becomes id 0, which is still sent to the conversion
            // service.
            long lMaterialID = (dyMaterial == null)
                ? 0 : Convert.ToInt64(dyMaterial["Id"]);
            long lMaterialMasterID = (dyMaterial == null)
                ? 0 : Convert.ToInt64(dyMaterial["msterId"]);

            DynamicObject dyUnit = this.Model.GetValue("FUnitId", iRow) as DynamicObject;
            long lFromUnitID = (dyUnit == null)
                ? 0 : Convert.ToInt64(dyUnit["Id"]);

            DynamicObject dyBaseUnit = this.Model.GetValue("FBaseUnitId", iRow) as DynamicObject;
            long lBaseUnitID = (dyBaseUnit == null)
                ? 0 : Convert.ToInt64(dyBaseUnit["Id"]);

            UnitConvert ConvertRate = null;
            // UNITTOBASE converts FUnitId to FBaseUnitId and BASETOUNIT the reverse; any other
            // type returns null, and the callers use the result directly.
            switch (sType.ToUpperInvariant())
            {
                case "UNITTOBASE":
                    ConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(base.Context,
                        new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
                        {
                            MaterialId = lMaterialID,
                            MasterId = lMaterialMasterID,
                            SourceUnitId = lFromUnitID,
                            DestUnitId = lBaseUnitID
                        });
                    break;
                case "BASETOUNIT":
                    ConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(base.Context,
                        new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
                        {
                            MaterialId = lMaterialID,
                            MasterId = lMaterialMasterID,
                            SourceUnitId = lBaseUnitID,
                            DestUnitId = lFromUnitID
                        });
                    break;
                default:
                    break;
            }
            return ConvertRate;
        }
        #endregion

        #region 汇率
        /// <summary>
        /// 汇率
        /// </summary>
        private void SetExchangeRate()
        {
            DynamicObject objBaseCurrency = (DynamicObject)this.Model.GetValue("FCurrencyIdBase");
            DynamicObject objExChangeTyp = (DynamicObject)this.Model.GetValue("FExchangeTypeId");
            DynamicObject objCurrency = (DynamicObject)this.Model.GetValue("FSettleCurrId");
            // Until base currency, exchange type and settlement currency are all set,
            // FExchangeRate1 stays untouched.
            if (objBaseCurrency == null || objExChangeTyp == null || objCurrency == null)
            {
                return;
            }
            long lBaseCurrencyId = Convert.ToInt64(objBaseCurrency["Id"]);
            int lExchangeTypeId = Convert.ToInt32(objExChangeTyp["Id"]);
            long lCurrencyId = Convert.ToInt64(objCurrency["Id"]);
            DateTime currentDate = Convert.ToDateTime(this.Model.GetValue("FSDate"));

            // The same currency on both sides gives rate 1 with no service call, and the editor's
            // decimal scale is left as it is.
            if (lBaseCurrencyId == lCurrencyId)
            {
                this.Model.SetValue("FExchangeRate1", 1);
                return;
            }
            // The rate converts from settlement to base currency, with FSDate used as both ends of
            // the date range; a null FSDate converts to DateTime.MinValue.
            KeyValuePair<decimal, int> obj = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, lCurrencyId,
               lBaseCurrencyId, lExchangeTypeId, currentDate, currentDate);
            this.Model.SetValue("FExchangeRate1", obj.Key);
            // The returned decimal count becomes the display scale of the rate editor at index 0.
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate1", 0).Scale = Convert.ToInt16(obj.Value);
        }
        #endregion
    }
}
