/*
 * Runs the entry form of a food damage bill. On a new bill it fills currency and exchange-rate
 * defaults, and it refills the food entry from a catering meal plan when the date, meal time or
 * department changes. Before a save it checks quantities. A private routine turns each food row
 * and its feel rows into material detail rows through service and SQL lookups, then groups those
 * rows by material into a summary entry. Both generated entries are made read-only after load and
 * are reloaded from the database after a successful save. CheckFeelQty and GetFoodQty share one
 * rule: the quantities of a food's cost-flagged feel rows are counted as part of that food's own
 * quantity.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.Args;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Business;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Form plug-in for the food damage bill. It reacts to the platform's model and view events and
    /// keeps no state of its own between calls.
    /// </summary>
    [Description("食品报损单表单插件")]
    public class FoodDamageBillEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// 单据数据加载成功后，触发此事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateModelData(EventArgs e)
        {
            // Defaults are applied only to a brand-new bill. A copied bill keeps the currency,
            // exchange type and rate it took from its source.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW && this.View.OpenParameter.CreateFrom != CreateFrom.Copy)
            {
                SetDefault();
            }
        }

        /// <summary>
        /// 界面数据和控件状态都加载完成
        /// </summary>
        /// <param name="e"></param>
        public override void AfterLoadData(EventArgs e)
        {
            // An empty field key applies the setting to the whole entry, so users cannot edit
            // generated material rows by hand.
            this.View.StyleManager.SetEnabled("FWLENTITY", "", false);
            this.View.StyleManager.SetEnabled("FMaterialDetailEntity", "", false);
            // The base handler runs after the entries are disabled.
            base.AfterLoadData(e);
        }

        /// <summary>
        /// 基础资料F7字段资格过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeF7SelectEventArgs e)
        {
            // Any exception while building the filter is shown as a notice. The base handler still
            // runs, so the selection goes ahead without the extra filter.
            try
            {
                switch (e.FieldKey.ToUpperInvariant())
                {
                    // Field keys are compared in upper case, so the key matches however it is
                    // cased in metadata.
                    case "FINCOMETIMES":
                        // Restricts the meal-time lookup list to items under one fixed parent id.
                        e.ListFilterParameter.Filter = "FPARENTID='5dae5855a3928e'";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(string.Format("BeforeF7事件报错，详细信息：{0}", ex.Message), "", MessageBoxType.Notice);
            }
            base.BeforeF7Select(e);
        }

        /// <summary>
        /// 展开食品明细并转换为物料明细，并根据物料明细生成物料汇总
        /// </summary>
        private void FoodToMaterial()
        {
            // Any exception thrown while building either generated entry is shown in a form tip.
            // Rows created before the failure stay in the model.
            try
            {
                // Validation runs before anything is cleared. If the feel quantities are invalid,
                // the existing material rows are left untouched.
                if (!CheckFeelQty())
                {
                    this.View.ShowErrMessage("含有规格成本比率的口味要求总数量不能大于所属的食品的数量！", "", MessageBoxType.FormTips);
                    return;
                }
                // Both generated entries are emptied and redrawn first. When the food entry is
                // empty, the method returns below with both left empty.
                this.Model.DeleteEntryData("FMaterialDetailEntity");
                this.View.UpdateView("FMaterialDetailEntity");
                this.Model.DeleteEntryData("FWLENTITY");
                this.View.UpdateView("FWLENTITY");
                var entity = this.Model.BillBusinessInfo.GetEntity("FEntity");
                DynamicObjectCollection dyOjbs = this.Model.GetEntityDataObject(entity);
                #region 生成物料明细
                //食品明细为空则不生成物料明细
                if (dyOjbs == null || dyOjbs.Count == 0) { return; }
                // Food ids are collected in row order, duplicates included, and passed to the
                // service as one comma-joined string.
                List<string> ListFoodKey = new List<string>();
                foreach (DynamicObject foodRow in dyOjbs)
                {
                    ListFoodKey.Add(foodRow["FFOODID_id"].ToString());
                }
                DynamicObjectCollection FoodMaterialList = FoodDemageBillServiceHelper.getMaterialidByKey(Context, string.Join(",", ListFoodKey));
                // A null result leaves the material detail and summary empty, because both were
                // cleared above.
                if (FoodMaterialList != null)
                {
                    this.Model.DeleteEntryData("FMaterialDetailEntity");
                    // The index i is shared by the base material rows and the feel material rows
                    // that follow. It must go up by one for each CreateNewEntryRow so that
                    // SetValue writes to the newly added row.
                    int i = 0;
                    foreach (DynamicObject dy in FoodMaterialList)
                    {
                        // Takes every food row with this food id. When the same food appears
                        // on several rows, every material row for it is scaled by the total of
                        // those rows' quantities.
                        var eachEntrys = dyOjbs.Where(q => dy["FFOODID"].ToString() == CommonExpand.GetDynamicObjectItemValue<string>(q, "FFOODID_id", null)).ToList();
                        this.Model.CreateNewEntryRow("FMaterialDetailEntity");
                        this.Model.SetValue("FDetailFoodNumber", dy["FFOODID"], i);
                        this.Model.SetValue("FDetailMaterialNumber", dy["FMATERIALID"], i);
                        this.Model.SetValue("FDetailUnit", dy["FUNITID"], i);
                        // The quantity is the per-unit FQTY times the summed effective food
                        // quantity from GetFoodQty. For example, with FQTY 0.2 and two rows of the
                        // same food whose effective quantities are 12 and 3, FDetailQty is 0.2 ×
                        // 15 = 3.
                        this.Model.SetValue("FDetailQty", Convert.ToDecimal(dy["FQTY"]) * eachEntrys.Sum(q => GetFoodQty(q)), i);
                        this.Model.SetValue("FBaseDetailUnit", dy["FBASEUNITID"], i);
                        // The base quantity uses FUNITWOOLQTY from the same lookup row, scaled by
                        // the same effective food quantity.
                        this.Model.SetValue("FBASEQTY", Convert.ToDecimal(dy["FUNITWOOLQTY"]) * eachEntrys.Sum(q => GetFoodQty(q)), i);
                        i++;
                    }
                    var matfields = string.Empty;
                    //根据食品明细生成口味物料明细
                    foreach (DynamicObject foodEntryRow in dyOjbs)
                    {
                        //口味体
                        var foodFeelsEntitys = this.View.BusinessInfo.GetEntryEntity("FFeelsEntity");
                        // The feel rows are a sub-entry nested under each food row and are read
                        // from that row's dynamic property.
                        var foodfeelsDys = foodFeelsEntitys.DynamicProperty.GetValue(foodEntryRow) as DynamicObjectCollection;
                        foreach (DynamicObject item in foodfeelsDys)
                        {
                            // Each feel row queries its own materials separately, one SQL call per
                            // feel row.
                            matfields = item["FFeelID_id"].ToString();
                            //根据feelsID查找物料替换的值
                            FoodMaterialList = GetFeelsMaterialByKey(this.Context, matfields);
                            if (FoodMaterialList != null)
                            {
                                foreach (DynamicObject dy in FoodMaterialList)
                                {
                                    this.Model.CreateNewEntryRow("FMaterialDetailEntity");
                                    // The feel id string is stored as an integer, so it has to be
                                    // numeric or Convert.ToInt32 throws into the outer catch.
                                    this.Model.SetValue("FfeelDtId", Convert.ToInt32(matfields), i);
                                    this.Model.SetValue("FDetailFoodNumber", foodEntryRow["FFoodID_id"], i);
                                    this.Model.SetValue("FDetailMaterialNumber", dy["FMATERIALID"], i);
                                    this.Model.SetValue("FDetailUnit", dy["FUNITID"], i);
                                    // Feel materials are scaled by the feel row's own FFeelQty,
                                    // not by GetFoodQty. For these rows FUnitQTY feeds the detail
                                    // quantity and FQTY feeds the base quantity.
                                    this.Model.SetValue("FDetailQty", Convert.ToDecimal(dy["FUnitQTY"]) * Convert.ToDecimal(item["FFeelQty"]), i);
                                    this.Model.SetValue("FBaseDetailUnit", dy["FBASEUNITID"], i);
                                    this.Model.SetValue("FBASEQTY", Convert.ToDecimal(dy["FQTY"]) * Convert.ToDecimal(item["FFeelQty"]), i);
                                    i++;
                                }
                            }
                        }
                    }
                    // Rows created but never given a material, such as when a SetValue did not
                    // resolve, are dropped before the summary is built.
                    ClearNullRows("FMaterialDetailEntity", "DetailMaterialNumber");
                    this.View.UpdateView("FMaterialDetailEntity");
                    #endregion
                    #region 生成物料汇总
                    //清空物料汇总的分录
                    this.Model.DeleteEntryData("FWLENTITY");
                    //读取物料明细的分录
                    var detailEntity = this.Model.BillBusinessInfo.GetEntity("FMaterialDetailEntity");
                    // The summary is built from the detail rows as they now stand in the model,
                    // after empty rows have been removed.
                    DynamicObjectCollection detailRows = this.Model.GetEntityDataObject(detailEntity);
                    if (detailRows != null)
                    {
                        //对物料明细的分录以物料id分组然后求和
                        var datas = detailRows.ToList()
                            .GroupBy(p => new { matid = CommonExpand.GetDynamicObjectItemValue<string>(p, "DetailMaterialNumber_Id", null) })
                            .Select(s => new
                            {
                                FMATERIALID = s.Select(c => CommonExpand.GetDynamicObjectItemValue<string>(c, "DetailMaterialNumber_Id", null)).First(),
                                FDetailUnit = s.Select(c => CommonExpand.GetDynamicObjectItemValue<string>(c, "DetailUnit_Id", null)).First(),
                                FDetailQty = s.Sum(c => Convert.ToDecimal(CommonExpand.GetDynamicObjectItemValue<string>(c, "DetailQty", null))),
                                FBaseDetailUnit = s.Select(c => CommonExpand.GetDynamicObjectItemValue<string>(c, "BaseDetailUnit_Id", null)).First(),
                                FBASEQTY = s.Sum(c => Convert.ToDecimal(CommonExpand.GetDynamicObjectItemValue<string>(c, "BASEQTY", null))),
                            }).ToList();
                        // Each distinct material id gives one summary row. The unit and base unit
                        // come from the first detail row in the group, and both quantities are
                        // summed. For example, detail rows with quantities 3 and 2 for the same
                        // material give one summary row with FAmount 5.
                        for (int dr = 0; dr < datas.Count; dr++)
                        {
                            this.Model.CreateNewEntryRow("FWLENTITY");
                            this.Model.SetValue("FMATERIALID", datas[dr].FMATERIALID, dr);
                            this.Model.SetValue("FUnitWL", datas[dr].FDetailUnit, dr);
                            this.Model.SetValue("FAmount", datas[dr].FDetailQty, dr);
                            this.Model.SetValue("FBaseUnit", datas[dr].FBaseDetailUnit, dr);
                            this.Model.SetValue("FMATERIALQTY", datas[dr].FBASEQTY, dr);
                        }
                    }
                    // Groups whose material id is null produce a summary row with no material, and
                    // those rows are removed here.
                    ClearNullRows("FWLENTITY", "FMATERIALID");
                    this.View.UpdateView("FWLENTITY");
                    #endregion
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("生成“物料明细”或“物料汇总”出错！请联系管理员。" + ex.Message, "", MessageBoxType.FormTips);
            }
        }

        /// <summary>
        /// 保存成功后，刷新单据编号与物料汇总和物料明细数据
        /// </summary>
        /// <param name="e"></param>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            // The reload only happens when the save succeeded. On a failed save the form keeps the
            // user's unsaved data.
            if (e.OperationResult.IsSuccess)
            {
                // Reads the saved bill back by its primary key so the form shows any values
                // written on the server, such as the bill number and generated entries.
                string[] ids = new string[] { this.View.Model.GetPKValue().ToString() };
                //获取元数据
                FormMetadata meta = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(Context, "DE_TALNOVEL_FoodDamage", true) as FormMetadata;
                //根据主键读取单据数据
                DynamicObject[] objs = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(Context, ids, meta.BusinessInfo.GetDynamicObjectType());
                //加载到界面模型中
                View.Model.DataObject = objs.FirstOrDefault();
                // Replacing DataObject does not redraw the entries by itself, so both generated
                // entries are refreshed explicitly.
                this.View.UpdateView("FWLENTITY");
                this.View.UpdateView("FMaterialDetailEntity");
            }
            base.AfterSave(e);
        }

        /// <summary>
        /// 字段值发生变化时，刷新汇率与餐谱食品明细
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // The base handler runs first, so rate and entry refreshes below see any changes it
            // made.
            base.DataChanged(e);
            // Currency and exchange-type changes only recompute the rate. A date change recomputes
            // the rate and also reloads the meal plan foods. Meal time and department changes only
            // reload the foods.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FLOCALCURRID":
                case "FEXCHANGETYPEID":
                case "FSETTLECURRID":
                    this.SetExchangeRate();
                    break;
                case "FDATE":
                    this.SetExchangeRate();
                    this.SetFEntityFromCateringMealPlan();
                    break;
                case "FINCOMETIMES":
                case "FDEPTID":
                    this.SetFEntityFromCateringMealPlan();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// For the two material fields, material typed in by number is resolved without the
        /// approved and used flags, and the organisation isolation list is cleared.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpper())
            {
                case "FDETAILMATERIALNUMBER":
                case "FMATERIALID":
                    e.IsShowApproved = false;
                    e.IsShowUsed = false;
                    // Clearing IsolationOrgList removes any organisation scoping that earlier
                    // handlers added to the lookup query.
                    e.QueryBuilderParemeter.IsolationOrgList.Clear();
                    break;
                default: break;
            }
        }
        /// <summary>
        /// 保存前执行
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Any exception in these checks cancels the save and shows the message in a form tip.
            try
            {
                DynamicObject FBillTypeID = this.Model.GetValue("FBillTypeID") as DynamicObject;
                if (FBillTypeID == null)
                {
                    this.View.ShowErrMessage("单据类型不能为空！", "", MessageBoxType.FormTips);
                    e.Cancel = true;
                    return;
                }
                // The meal-time requirement and the removal of zero-quantity rows apply only to
                // this one bill type id. The feel-quantity check below applies to every bill type.
                if (FBillTypeID["Id"].ToString() == "5db2a886bbdf73")
                {
                    DynamicObject FIncomeTimes = this.Model.GetValue("FIncomeTimes") as DynamicObject;
                    if (FIncomeTimes == null)
                    {
                        this.View.ShowErrMessage("餐次不能为空！", "", MessageBoxType.FormTips);
                        e.Cancel = true;
                        return;
                    }
                    int entryRowCount = this.Model.GetEntryRowCount("FEntity");
                    // Rows are walked from last to first, so deleting one does not shift the
                    // indexes of rows not yet checked.
                    for (int i = entryRowCount - 1; i >= 0; i--)
                    {
                        decimal qty = Convert.ToDecimal(this.Model.GetValue("FQty", i));
                        if (qty == 0)
                        {
                            // A quantity of exactly 0 removes the food row, together with its
                            // nested feel rows.
                            this.Model.DeleteEntryRow("FEntity", i);
                        }
                    }
                }
                // If any food's cost-flagged feel quantities add up to more than the food's own
                // quantity, the save is cancelled.
                if (!CheckFeelQty())
                {
                    this.View.ShowErrMessage("含有规格成本比率的口味要求总数量不能大于所属的食品的数量！", "", MessageBoxType.FormTips);
                    e.Cancel = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("展开物料出错：" + ex.Message, "", MessageBoxType.FormTips);
                e.Cancel = true;
                return;
            }
            base.BeforeSave(e);
        }

        /// <summary>
        /// 检查食品明细的数量是不是小于含成本规格比率的口味数量
        /// </summary>
        /// <returns></returns>
        private bool CheckFeelQty()
        {
            // Returns true for an empty food entry. It stops at the first food row that breaks the
            // rule.
            bool result = true;
            var entity = this.Model.BillBusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection dyOjbs = this.Model.GetEntityDataObject(entity);
            foreach (var FoodEntry in dyOjbs)
            {
                // Non-cost feel rows are ignored. Only rows with FIsCost true count against the
                // food quantity. For example, a food quantity of 5 with cost feels of 3 and 3
                // fails, because 6 is more than 5.
                decimal foodQty = Convert.ToDecimal(FoodEntry["QTY"]);
                //口味体
                var foodFeelsEntitys = this.View.BusinessInfo.GetEntryEntity("FFeelsEntity");
                var foodfeelsDys = foodFeelsEntitys.DynamicProperty.GetValue(FoodEntry) as DynamicObjectCollection;
                decimal FeelCostRatioQty = 0;
                foreach (var item in foodfeelsDys)
                {
                    if (Convert.ToBoolean(item["FIsCost"]))
                    {
                        FeelCostRatioQty += Convert.ToDecimal(item["FFeelQty"]);
                    }
                }
                if (foodQty < FeelCostRatioQty)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        ///  获取食品分录的成本计入数量
        /// </summary>
        /// <param name="entryRow"></param>
        /// <returns></returns>
        private decimal GetFoodQty(DynamicObject entryRow)
        {
            // Returns the food quantity adjusted for the cost ratios of its cost-flagged feel
            // rows. Non-cost feel rows do not change it.
            decimal Result = 0;
            decimal EachFoodQty = Convert.ToDecimal(entryRow["QTY"]);
            //口味体
            var foodFeelsEntitys = this.View.BusinessInfo.GetEntryEntity("FFeelsEntity");
            var foodfeelsDys = foodFeelsEntitys.DynamicProperty.GetValue(entryRow) as DynamicObjectCollection;
            decimal IsCostQty = 0;
            foreach (var item in foodfeelsDys)
            {
                if (Convert.ToBoolean(item["FIsCost"]))
                {
                    IsCostQty += Convert.ToDecimal(item["FFeelQty"]);
                    // Each cost-flagged feel quantity counts at its FSpecCostRatio in place of 1.
                    Result += Convert.ToDecimal(item["FFeelQty"]) * Convert.ToDecimal(item["FSpecCostRatio"]);
                }
            }
            // The rest of the food quantity counts at a factor of 1. For example, quantity 10 with
            // one cost feel of 4 at ratio 1.5 gives 4 × 1.5 + (10 − 4) = 12.
            Result += EachFoodQty - IsCostQty;
            return Result;
        }

        /// <summary>
        /// 根据口味ID查找口味对应的物料
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="feelId">口味ID</param>
        /// <returns>口味对应的物料、单位及数量</returns>
        private DynamicObjectCollection GetFeelsMaterialByKey(Context ctx, string feelId)
        {
            // The feel id is passed as a parameter, not spliced into the SQL text. The joins
            // return only materials with the given status codes on a feel with the given status
            // codes.
            DynamicObjectCollection feelMaterials = null;
            var sql =
                @"SELECT F.FID,FE.FMATERIALID,FE.FUnitID,FE.FUnitQTY,FE.FBaseUnitID,FE.FQty
                                        FROM POS_Feels F 
                                        INNER JOIN T_TALNOVEL_FeelEntry FE ON F.fid = FE.fid 
                                        INNER JOIN T_BD_MATERIAL TDM ON TDM.FMATERIALID = FE.FMATERIALID AND TDM.FFORBIDSTATUS = 'A'
                                        where  F.FID = @FID AND F.FDOCUMENTSTATUS = 'C' AND F.FFORBIDSTATUS = 'A' ";
            // The result can be empty. Callers check only for null before looping over it.
            feelMaterials = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.String, feelId));
            return feelMaterials;
        }

        /// <summary>
        /// 清除空行
        /// </summary>
        /// <param name="EntityName"></param>
        private void ClearNullRows(string EntityName, string FieldName)
        {
            // Looks the entity up through the view's business info, so the key must be an entity
            // key such as FWLENTITY.
            var entity = (View as IDynamicFormView).BusinessInfo.GetEntity(EntityName);
            DynamicObjectCollection dyOjbs = this.Model.GetEntityDataObject(entity);
            DynamicObjectType rowType = entity.DynamicObjectType;
            // Rows to drop are first copied into a separate collection, because removing from
            // dyOjbs while iterating over it would break the foreach.
            DynamicObjectCollection collection = new DynamicObjectCollection(rowType, null);
            foreach (var dy in dyOjbs)
            {
                if (dy[FieldName] == null)
                {
                    collection.Add(dy);
                }
            }
            // Removing from the model's collection changes the data directly. The caller still has
            // to call UpdateView to redraw the entry.
            foreach (var row in collection)
            {
                dyOjbs.Remove(row);
            }
        }
        /// <summary>
        /// 原币，币别，汇率默认值
        /// </summary>
        private void SetDefault()
        {
            // Fills currency and exchange type through SCMCommon from the organisation, exchange
            // type, local currency and settlement currency field keys. The rate is then derived
            // from the values it set.
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs("1", "FOrgId", "FEXCHANGETYPEID", "FLOCALCURRID", "FSettleCurrId", string.Empty, string.Empty);
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);
            this.SetExchangeRate();
        }

        /// <summary>
        /// 汇率默认值
        /// </summary>
        private void SetExchangeRate()
        {
            // The three fields are cast directly to DynamicObject. If any of them is empty, the
            // rate is left unchanged.
            DynamicObject FLocalCurrId = (DynamicObject)this.View.Model.GetValue("FLocalCurrId");
            DynamicObject FExchangeTypeId = (DynamicObject)this.View.Model.GetValue("FExchangeTypeId");
            DynamicObject FSettleCurrId = (DynamicObject)this.View.Model.GetValue("FSettleCurrId");
            if (FLocalCurrId == null || FExchangeTypeId == null || FSettleCurrId == null)
                return;

            int LocalCurrId = Convert.ToInt32(FLocalCurrId["Id"]);
            int ExchangeTypeId = Convert.ToInt32(FExchangeTypeId["Id"]);
            int SettleCurrId = Convert.ToInt32(FSettleCurrId["Id"]);
            // A missing date is mapped to DateTime.MinValue, which the next check treats the same
            // as equal currencies.
            DateTime FDate = this.View.Model.GetValue("FDate") == null ? DateTime.MinValue : (DateTime)this.View.Model.GetValue("FDate");
            //如果本位币等于币别或日期为空，设置汇率为1
            if (LocalCurrId == SettleCurrId || FDate == DateTime.MinValue)
            {
                // Same currency on both sides, or no date, gives a fixed rate of 1 without a
                // service call.
                this.View.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // Key is the rate and Value is its decimal scale. The rate is looked up for the bill
            // date, with the same date used as the start and end of the range.
            var RateAndScale = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context
                , SettleCurrId, LocalCurrId, ExchangeTypeId, FDate, FDate);
            //本位币转结算币别
            this.View.Model.SetValue("FExchangeRate", RateAndScale.Key);
            //记录汇率小数点位置
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale
                    = Convert.ToInt16(RateAndScale.Value);
        }

        /// <summary>
        /// 从餐谱计划表中获取当单据类型为餐饮报损的时候
        ///  餐次 日期 组织 餐厅 点击单据将符合条件的条目插入中报关键字段
        /// </summary>
        private void SetFEntityFromCateringMealPlan()
        {
            // Each missing header value makes the method return without touching the food entry,
            // so existing food rows stay as they are.
            DynamicObject FBillTypeID = this.Model.GetValue("FBillTypeID") as DynamicObject;
            if (FBillTypeID == null || FBillTypeID["Id"].ToString() != "5db2a886bbdf73")
            {
                return;
            }
            DynamicObject FOrgId = this.Model.GetValue("FOrgId") as DynamicObject;
            if (FOrgId == null)
            {
                return;
            }
            if (this.Model.GetValue("FDate") == null)
            {
                return;
            }
            DynamicObject FDeptid = this.Model.GetValue("FDeptid") as DynamicObject;
            if (FDeptid == null)
            {
                return;
            }
            DynamicObject FIncomeTimes = this.Model.GetValue("FIncomeTimes") as DynamicObject;
            if (FIncomeTimes == null)
            {
                return;
            }
            // Each known meal-time id selects its own meal plan entry table. Any other id leaves
            // tablename empty.
            string tablename = "";
            switch (FIncomeTimes["Id"].ToString())
            {
                case "5dae59baa39292":
                    tablename = "T_GM_BreakFastMealEntry";
                    break;
                case "5dae5a0ea39294":
                    tablename = "T_GM_LunchMealEntry";
                    break;
                case "5dae5a2aa39296":
                    tablename = "T_GM_DinnerMealEntry";
                    break;
                case "5dae5a6ba39298":
                    tablename = "T_GM_MidnightOneMealEntry";
                    break;
                case "5dae5a84a3929a":
                    tablename = "T_GM_MidnightTwoMealEntry";
                    break;
                default: break;
            }

            // An unmapped meal time also returns before the food entry is cleared.
            if (string.IsNullOrEmpty(tablename))
            {
                return;
            }
            // Only audited, non-cancelled meal plans for the same organisation, department and
            // date are read.
            var sql = $@" SELECT tr.FFOODID FROM T_GM_CateringMealPlan t
                               INNER JOIN {tablename} tr ON tr.FID=t.fid
                               WHERE FORGID={Convert.ToInt32(FOrgId["Id"])} AND FCATERINGDATE='{Convert.ToDateTime(this.Model.GetValue("FDate")).ToString("yyyy-MM-dd")}' AND FDEPTID={Convert.ToInt32(FDeptid["Id"])} AND FDOCUMENTSTATUS='C' AND FCANCELSTATUS='A'";
            // The organisation, department and date values are placed directly into the SQL text.
            // The date is formatted as yyyy-MM-dd.
            DynamicObjectCollection dyOjbs = DBUtils.ExecuteDynamicObject(this.Context, sql);
            //最后插入分录
            this.Model.DeleteEntryData("FEntity");
            // The entry collection is also cleared directly through the data object under its
            // property name, so rows are rebuilt on an empty list.
            DynamicObject dataobject = this.Model.DataObject;
            var FEntity = dataobject["TALNOVEL_FOODDAMAGEENTRY"] as DynamicObjectCollection;
            FEntity.Clear();
            var entity = this.Model.BillBusinessInfo.GetEntity("FEntity");
            // One food row is added for each meal plan row. If the query returns nothing, the food
            // entry ends up empty. Seq is numbered from 1.
            for (int i = 0; i < dyOjbs.Count(); i++)
            {
                DynamicObject CategeryObject = new DynamicObject(entity.DynamicObjectType);
                CategeryObject["Seq"] = i + 1;
                CategeryObject["FFoodID_Id"] = dyOjbs[i]["FFOODID"].ToString();
                // Both the id and the loaded food object are set, so the base data field can show
                // its display values without another lookup.
                CategeryObject["FFoodID"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FFoodID", dyOjbs[i]["FFOODID"].ToString(), View.BusinessInfo);
                FEntity.Add(CategeryObject);
            }
            // The rows were added straight to the data object, so the view has to be refreshed to
            // show them.
            this.View.UpdateView("FEntity");
        }
    }
}
