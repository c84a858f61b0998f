/*
 * Runs a three-page material stocking forecast wizard. It computes forecast rows from the chosen
 * prediction scheme, lets the user adjust and round them, then saves and audits one
 * JALMEREN_MaterialPredict document. Leaving page one runs FirstStep with one day and no increment
 * factors. Later changes to the day count or the increment factors fetch fresh data through
 * GetPredictInfo, and SetDetailEntity rebuilds FDetailEntity from it. Leaving page two checks
 * permission and lets SecondStep save and audit the document. The shared PredictId field records
 * the saved document's id: it blocks a second generation, is used by the FNEWBILL button to open
 * the document, and is cleared when stepping back from page three deletes that document.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 物料备货预测向导
    /// </summary>
    public class PredictOrderWizard : AbstractWizardFormPlugIn
    {
        /// <summary>
        /// 第一向导页
        /// </summary>
        private const string ONEWIZAID = "FWizard0";

        /// <summary>
        /// 第二向导页
        /// </summary>
        private const string TWOWIZAID = "FWizard1";

        /// <summary>
        ///  第三向导页
        /// </summary>
        private const string THREEWIZAID = "FWizard2";

        /// <summary>
        /// 完成标识
        /// </summary>
        private const string FFINISH = "FFINISH";

        /// <summary>
        /// 预测Id
        /// </summary>
        private long PredictId = 0;


        /// <summary>
        /// Handles wizard buttons; only FNEWBILL is acted on, and every other key falls through
        /// with no effect.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            switch (e.Key.ToUpperInvariant())
            {
                // Opens the list of the document created by SecondStep, so it depends on PredictId
                // having been set by a successful save.
                case "FNEWBILL":
                    {
                        // 物料备货预测

                        if (this.PredictId == 0)
                        {
                            // PredictId is still zero when no document has been saved yet, or when
                            // stepping back from page three deleted it, so there is nothing to
                            // show.
                            this.View.ShowErrMessage("没有成功的物料备货预测单生成！", "", MessageBoxType.Error);
                            e.Cancel = true;
                            return;
                        }

                        // A fresh page id is generated on each click for the list page opened in a
                        // new main tab.
                        ListShowParameter listShowParam = new ListShowParameter()
                        {
                            FormId = "JALMEREN_MaterialPredict",
                            OpenStyle = { ShowType = ShowType.MainNewTabPage },
                            PageId = SequentialGuid.NewGuid().ToString()

                        };
                        // The filter matches on the document's internal id, so the list shows just
                        // the one document this wizard saved.
                        listShowParam.ListFilterParameter.Filter = string.Format("Fid = {0}", this.PredictId);
                        listShowParam.IsIsolationOrg = false;
                        this.View.ShowForm(listShowParam);

                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Validates and acts on page transitions, keyed by the page being left rather than the
        /// page being entered.
        /// </summary>
        public override void WizardStepChanging(WizardStepChangingEventArgs e)
        {
            // With no previous step there is nothing to validate, so the change is allowed as is.
            if (e.OldWizardStep == null)
            {
                return;
            }
            switch (e.OldWizardStep.Key)
            {
                case ONEWIZAID: // 第一向导页
                    {
                        // Going back from page one needs no checks or calculation.
                        if (e.UpDownEnum != UpDownEnum.Next)
                        {
                            return;
                        }

                        // A prediction scheme must be chosen here, because every later calculation
                        // reads MergeRule and other settings from it.
                        var scheme = this.Model.GetValue("FPredictionScheme");
                        if (scheme == null)
                        {
                            View.ShowErrMessage("请选择预测方案！", "", MessageBoxType.Error);
                            e.Cancel = true;
                            return;
                        }
                        //选择的预测方案
                        DynamicObject predictShcemeDyObj = scheme as DynamicObject;
                        // Fills the detail grid with a first forecast before page two is shown.
                        this.FirstStep(predictShcemeDyObj);
                    }
                    break;
                case TWOWIZAID: // 第二向导页
                    {
                        // Moving forward from page two is the point where the document is created.
                        if (e.UpDownEnum == UpDownEnum.Next)
                        {
                            // 是否有生成物料备货预测单的权限
                            if (!this.ValidatePermission("JALMEREN_PredictOrderWizard", "5f44d0fe9fe3c6"))
                            {
                                // The permission check uses the wizard's own form id and a fixed
                                // permission item id.
                                View.ShowErrMessage("您没有权限执行生成物料备货预测单（下一步）操作，请用administrator登录设置权限！", "", MessageBoxType.Error);
                                e.Cancel = true;
                                return;
                            }

                            // A non-zero PredictId means a document was already saved in this
                            // session, so going forward again would create a duplicate. It
                            // is reset to zero only when stepping back from the third page deletes
                            // that document.
                            if (this.PredictId != 0)
                            {
                                this.View.ShowErrMessage("已经生成相关单据，不可重复生成！", "", MessageBoxType.Error);
                                e.Cancel = true;
                                return;
                            }
                            // SecondStep sets PredictId only when the save succeeds, so a failed
                            // save leaves the way open to try again.
                            this.SecondStep();
                        }
                        else if (e.UpDownEnum == UpDownEnum.Previous)
                        {
                            // Resets the two inputs to the values FirstStep computes with (one
                            // day, no increment factors), so they match the grid it rebuilds when
                            // the user moves forward from page one again.
                            this.View.Model.BeginIniti();
                            this.View.Model.SetValue("FPredictDays", 1);
                            this.View.Model.SetValue("FIncrement", 0);
                            this.View.Model.EndIniti();
                            // Both fields are refreshed on screen because the model values changed
                            // while initialisation was open.
                            this.View.UpdateView("FPredictDays");
                            this.View.UpdateView("FIncrement");
                            return;
                        }
                    }
                    break;
                case THREEWIZAID:
                    {
                        // Going back from page three tries to delete the saved document; if
                        // deletion is refused, PredictId stays set and moving forward from page
                        // two again stays blocked.
                        if (e.UpDownEnum == UpDownEnum.Previous)
                        {
                            //删除已经生成的物料备货预测单
                            if (DE.TALNOVEL.ServiceHelper.PredictOrderWizardServiceHelper.CancelNewPredictBill(this.View.Context, this.PredictId))
                            {
                                this.PredictId = 0;
                                View.ShowMessage("已删除原先生成的单据信息！", MessageBoxType.Advise);
                            }
                            else
                            {
                                View.ShowMessage("生成的单据已审核，无法删除！", MessageBoxType.Advise);
                            }
                        }
                        // Any move away from page three ends here, and a move forward needs no
                        // further work.
                        return;
                    }
            }

        }

        /// <summary>
        /// Rounds the grid's FinalPredictQty values to whole numbers when one of the three rounding
        /// buttons is clicked.
        /// </summary>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbIntQTY":
                case "tbIntergeQTY":
                // tbIntQTY and tbIntergeQTY round half away from zero, and tbIntergeCeil rounds
                // up. For 8.1, the first two give 8 and the ceiling gives 9; for 8.5, all three
                // give 9.
                case "tbIntergeCeil":
                    // details取整处理
                    Entity detailEntityDy = this.View.Model.BillBusinessInfo.GetEntity("FDetailEntity");
                    DynamicObjectCollection details = this.View.Model.GetEntityDataObject(detailEntityDy);
                    foreach (var detail in details)
                    {
                        // Only FinalPredictQty changes. FinalPredictBaseQty is untouched, and
                        // SecondStep copies each one separately into the document, so rounding
                        // never reaches the base-unit quantity.
                        if (e.BarItemKey == "tbIntergeCeil")
                        {
                            // 向上取整
                            detail["FinalPredictQty"] = Math.Ceiling(Convert.ToDecimal(detail["FinalPredictQty"]));
                        }
                        else
                        {
                            // 四舍五入取整
                            detail["FinalPredictQty"] = Math.Round(Convert.ToDecimal(detail["FinalPredictQty"]), 0, MidpointRounding.AwayFromZero);
                        }

                    }
                    // The grid is refreshed once after every row has been updated.
                    this.View.UpdateView("FDetailEntity");
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// When the increment factor lookup opens, only factors whose FDimension equals the
        /// scheme's MergeRule are offered.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            switch (e.FieldKey.ToUpper())
            {
                case "FINCREMENT":
                    DynamicObject predictShcemeDyObj = this.Model.GetValue("FPredictionScheme") as DynamicObject;
                    int mergeRule = CommonExpand.GetDynamicValue<int>(predictShcemeDyObj, "MergeRule");
                    // The same dimension filter is applied when a number is typed in, so both ways
                    // of choosing an increment factor accept the same set.
                    e.ListFilterParameter.Filter = string.Format("FDimension = {0}", mergeRule);
                    break;
            }
        }

        /// <summary>
        /// Applies the MergeRule dimension filter when an increment factor is set by typing its
        /// number.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpper())
            {
                case "FINCREMENT":
                    DynamicObject predictShcemeDyObj = this.Model.GetValue("FPredictionScheme") as DynamicObject;
                    int mergeRule = CommonExpand.GetDynamicValue<int>(predictShcemeDyObj, "MergeRule");
                    e.Filter = string.Format("FDimension = {0}", mergeRule);
                    break;
            }


        }

        /// <summary>
        /// Recalculates the whole forecast grid when the increment factors or the day count change.
        /// Rebuilding replaces any rounding or manual edits already made in the grid.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FINCREMENT": // 增量要因
                    {
                        //选择的预测方案
                        DynamicObject predictShcemeDyObj = this.Model.GetValue("FPredictionScheme") as DynamicObject;
                        List<String> increments = new List<string>();
                        // A cleared selection arrives as null and is treated as an empty list of
                        // increment ids.
                        if (e.NewValue != null)
                        {
                            // For this field the new value comes as an array of increment ids.
                            increments = (e.NewValue as String[]).ToList();
                        }
                        // The day count is read from the model because only the increments are
                        // changing here.
                        int predictDays = Convert.ToInt16(this.Model.GetValue("FPredictDays"));
                        DynamicObjectCollection predictInfoes = DE.TALNOVEL.ServiceHelper.PredictOrderWizardServiceHelper.GetPredictInfo(this.View.Context, predictShcemeDyObj, increments, predictDays);

                        this.SetDetailEntity(predictShcemeDyObj, predictInfoes);
                    }
                    break;
                // For a day count change, the increments already selected are read from the model,
                // and the day count comes from the event's new value.
                case "FPREDICTDAYS": // 预测天数
                    {
                        //选择的预测方案
                        DynamicObject predictShcemeDyObj = this.Model.GetValue("FPredictionScheme") as DynamicObject;
                        List<String> increments = new List<string>();

                        DynamicObjectCollection colFinalIncrement = this.Model.GetValue("FINCREMENT") as DynamicObjectCollection;
                        if (colFinalIncrement.Count > 0)
                        {
                            // Each selected entry gives its Increment_Id, the same id form the
                            // FINCREMENT branch receives as strings.
                            increments = colFinalIncrement.Select(p => CommonExpand.GetDynamicValue<String>(p, "Increment_Id")).ToList();
                        }
                        int predictDays = Convert.ToInt16(e.NewValue);
                        DynamicObjectCollection predictInfoes = DE.TALNOVEL.ServiceHelper.PredictOrderWizardServiceHelper.GetPredictInfo(this.View.Context, predictShcemeDyObj, increments, predictDays);
                        this.SetDetailEntity(predictShcemeDyObj, predictInfoes);
                    }
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// 第一步 计算预测
        /// </summary>
        public void FirstStep(DynamicObject predictShcemeDyObj)
        {
            // The first forecast always uses no increment factors and one day, which matches the
            // defaults restored when stepping back from page two.
            List<String> increments = new List<string>();
            DynamicObjectCollection estimateDyCol = DE.TALNOVEL.ServiceHelper.PredictOrderWizardServiceHelper.GetPredictInfo(this.View.Context, predictShcemeDyObj, increments, 1);//默认向导前端预测天数为1

            this.SetDetailEntity(predictShcemeDyObj, estimateDyCol);
        }

        /// <summary>
        /// 把预计结果放入明细表
        /// </summary>
        /// <param name="predictShcemeDyObj"></param>
        /// <param name="estimateDyCol"></param>
        private void SetDetailEntity(DynamicObject predictShcemeDyObj, DynamicObjectCollection estimateDyCol)
        {
            // Clears the grid first so that the detail index used by SetEntry starts at zero for
            // each rebuild.
            this.Model.DeleteEntryData("FDetailEntity");
            var detailEntity = this.View.Model.DataObject["DetailEntity"] as DynamicObjectCollection;
            // MergeRule decides which grouping dimension each row's SumId fills below.
            EstimateSumType sumType = (EstimateSumType)CommonExpand.GetDynamicValue<Int32>(predictShcemeDyObj, "MergeRule");
            // Every row uses the same day count, taken from the model at the time of the rebuild.
            int predictDays = Convert.ToInt16(this.Model.GetValue("FPredictDays"));
            int detailIndex = 0;
            //被禁用或未审核的物料编码
            List<string> notAuditednumbers = new List<string>();
            // Each qualifying forecast record becomes one grid row; detailIndex counts only the
            // rows actually added.
            foreach (var estimateDy in estimateDyCol)
            {
                string status = CommonExpand.GetDynamicValue<String>(estimateDy, "FDOCUMENTSTATUS");
                string forbid = CommonExpand.GetDynamicValue<String>(estimateDy, "FFORBIDSTATUS");
                var materialNumber = CommonExpand.GetDynamicValue<string>(estimateDy, "FNumber");
                // A record is kept only when FDOCUMENTSTATUS is "C" and FFORBIDSTATUS is "A". Any
                // other record is skipped, and its material number is collected once, even if it
                // appears in several records.
                if (status != "C" || forbid != "A")
                {
                    //对象为未审核或已禁用
                    if (!notAuditednumbers.Contains(materialNumber))
                        notAuditednumbers.Add(materialNumber);
                    continue;
                }
                // Base-unit figures are taken from the record, and the stocking-unit figures are
                // derived from them below.
                DetailEntry detailEntry = new DetailEntry();
                detailEntry.index = detailIndex;
                //天数
                detailEntry.predictDays = predictDays;
                //日均销量-基本
                detailEntry.DaySaleBaseQTY = CommonExpand.GetDynamicValue<decimal>(estimateDy, "BASEQTY");
                //增量-基本
                detailEntry.IncreaseBaseQty = CommonExpand.GetDynamicValue<decimal>(estimateDy, "IncreaseBaseQty");
                //物料
                detailEntry.MaterialId = CommonExpand.GetDynamicValue<Int64>(estimateDy, "FMASTERID");
                // 单位
                detailEntry.UnitId = CommonExpand.GetDynamicValue<Int64>(estimateDy, "FSTOREUNITID");
                // 基本单位
                detailEntry.BaseUnitId = CommonExpand.GetDynamicValue<Int64>(estimateDy, "FBASEUNITID");
                // SumId goes to at most one dimension field. Grouping by material leaves all four
                // empty, and any rule not listed here is treated as an organisation.
                switch (sumType)
                {
                    case EstimateSumType.GoupByArea:
                        detailEntry.Area = CommonExpand.GetDynamicValue<String>(estimateDy, "SumId");
                        break;
                    case EstimateSumType.GroupByBrand:
                        detailEntry.Brand = CommonExpand.GetDynamicValue<String>(estimateDy, "SumId");
                        break;
                    case EstimateSumType.GroupByServiceCompany:
                        detailEntry.ServiceCompany = CommonExpand.GetDynamicValue<String>(estimateDy, "SumId");
                        break;
                    case EstimateSumType.GroupByMaterial:
                        break;
                    default:
                        detailEntry.OrgId = CommonExpand.GetDynamicValue<String>(estimateDy, "SumId");
                        break;
                }

                // 最终预测的基本值 = 日均销量-基本 * 预测天数 + 增量-基本
                detailEntry.FinalPredictBaseQty = detailEntry.DaySaleBaseQTY * predictDays + detailEntry.IncreaseBaseQty;
                // 默认什么都没有设置的情况下单位都是默认的
                detailEntry.DaySaleQTY = detailEntry.DaySaleBaseQTY;
                // 最终预测
                detailEntry.FinalPredictQty = detailEntry.FinalPredictBaseQty;

                // When the stocking unit differs from the base unit, the daily and final
                // quantities are converted separately. Otherwise both keep their base-unit values.
                if (detailEntry.UnitId != detailEntry.BaseUnitId)
                {
                    UnitConvert convert = IxbeNo.DE.App.ServiceHelper.getUnitConvert(this.Context, detailEntry.MaterialId, detailEntry.BaseUnitId, detailEntry.UnitId);
                    detailEntry.DaySaleQTY = convert.ConvertQty(detailEntry.DaySaleBaseQTY, "");

                    // Each is converted from its own base-unit value, so the final figure is not
                    // rebuilt from the converted daily figure.
                    detailEntry.FinalPredictQty = convert.ConvertQty(detailEntry.FinalPredictBaseQty, "");

                }
                // 初始数据单位计算
                detailEntry.InitSaleQty = detailEntry.DaySaleQTY * predictDays;
                // 不确定用户是否会进行增量的情况下根据最终预测进行计算出增量
                detailEntry.IncreaseQty = detailEntry.FinalPredictQty - detailEntry.InitSaleQty;

                // SetEntry writes to the row at detailIndex, so the index must grow only when a
                // row is really added.
                this.SetEntry(detailEntry, detailEntity);
                detailIndex++;
            }
            // Skipped materials are reported after the grid is shown, all numbers joined in one
            // message.
            this.View.UpdateView("FDetailEntity");
            if (notAuditednumbers.Count > 0)
                this.View.ShowNotificationMessage(string.Format("主业务组织物料【{0}】未审核或已禁用，已从明细中清除，请确认！", string.Join("】,【", notAuditednumbers)), "", MessageBoxType.Notice);
        }
        /// <summary>
        /// 设置预计明细单的数据
        /// </summary>
        /// <param name="detailEntry"></param>
        /// <param name="detailEntity"></param>
        private void SetEntry(DetailEntry detailEntry, DynamicObjectCollection detailEntity)
        {
            // Writes one computed row into the grid. The new row is looked up by position, so this
            // relies on each CreateNewEntryRow call adding the row at detailEntry.index of the
            // collection that SetDetailEntity cleared first.
            this.View.Model.CreateNewEntryRow("FDetailEntity");
            DynamicObject entryDyObj = detailEntity[detailEntry.index] as DynamicObject;
            // Reference objects for material and units are fetched from a cache by id, and each is
            // stored both as its id and as its object.
            DynamicObject materialDyObj = DECommon.GetDyObjFromCache(this.Context, "FMaterialId", detailEntry.MaterialId.ToString(), this.View.BusinessInfo);
            DynamicObject unitDyObj = DECommon.GetDyObjFromCache(this.Context, "FUnitId", detailEntry.UnitId.ToString(), this.View.BusinessInfo);
            DynamicObject baseUnitDyObj = DECommon.GetDyObjFromCache(this.Context, "FBaseUnitId", detailEntry.BaseUnitId.ToString(), this.View.BusinessInfo);
            // 公司编码就是ID，因此可以不进行转换
            if (!ObjectUtils.IsNullOrEmpty(detailEntry.OrgId))
            {
                // Only the first non-empty dimension among OrgId, Area, Brand and ServiceCompany
                // is written, and SetDetailEntity fills at most one of them.
                DynamicObject orgDyObj = DECommon.GetDyObjFromCache(this.Context, "FOrgId", detailEntry.OrgId, this.View.BusinessInfo);
                entryDyObj["OrgId_Id"] = detailEntry.OrgId;
                entryDyObj["OrgId"] = orgDyObj;
            }
            else if (!ObjectUtils.IsNullOrEmpty(detailEntry.Area))
            {
                DynamicObject areaDyObj = DECommon.GetDyObjFromCache(this.Context, "FArea", detailEntry.Area, this.View.BusinessInfo);
                entryDyObj["Area_Id"] = detailEntry.Area;
                entryDyObj["Area"] = areaDyObj;
            }
            else if (!ObjectUtils.IsNullOrEmpty(detailEntry.Brand))
            {
                DynamicObject brandDyObj = DECommon.GetDyObjFromCache(this.Context, "FBrand", detailEntry.Brand, this.View.BusinessInfo);
                entryDyObj["Brand_Id"] = detailEntry.Brand;
                entryDyObj["Brand"] = brandDyObj;
            }
            else if (!ObjectUtils.IsNullOrEmpty(detailEntry.ServiceCompany))
            {
                DynamicObject serviceCompanyDyObj = DECommon.GetDyObjFromCache(this.Context, "FServiceCompany", detailEntry.ServiceCompany, this.View.BusinessInfo);
                entryDyObj["ServiceCompany_Id"] = detailEntry.ServiceCompany;
                entryDyObj["ServiceCompany"] = serviceCompanyDyObj;
            }

            entryDyObj["MaterialId_Id"] = detailEntry.MaterialId;
            entryDyObj["MaterialId"] = materialDyObj;
            // 单位
            entryDyObj["UnitId_Id"] = detailEntry.UnitId;
            entryDyObj["UnitId"] = unitDyObj;
            // 基本单位
            entryDyObj["BaseUnitId_Id"] = detailEntry.BaseUnitId;
            entryDyObj["BaseUnitId"] = baseUnitDyObj;


            // Worked example with the same base and stocking unit: a daily sale of 2.5, 3 days and
            // an increment of 1 give InitSaleQty 7.5, FinalPredictQty 8.5 and IncreaseQty 1.
            entryDyObj["DaySaleQTY"] = detailEntry.DaySaleQTY;
            entryDyObj["InitSaleQty"] = detailEntry.InitSaleQty;
            entryDyObj["IncreaseQty"] = detailEntry.IncreaseQty;
            // PredictQty and FinalPredictQty start equal. The rounding buttons later change only
            // FinalPredictQty, which SecondStep copies into the document.
            entryDyObj["PredictQty"] = detailEntry.FinalPredictQty;
            entryDyObj["FinalPredictQty"] = detailEntry.FinalPredictQty;
            entryDyObj["FinalPredictBaseQty"] = detailEntry.FinalPredictBaseQty;
        }

        /// <summary>
        /// Builds a JALMEREN_MaterialPredict document from the current grid, saves it, then audits
        /// it. It sets PredictId when the save succeeds, and on any failure it shows the collected
        /// messages.
        /// </summary>
        public void SecondStep()
        {
            //明细数据
            Entity detailEntityDy = this.View.Model.BillBusinessInfo.GetEntity("FDetailEntity");
            DynamicObjectCollection details = this.View.Model.GetEntityDataObject(detailEntityDy);

            //选择的预测方案
            DynamicObject predictShcemeDyObj = this.Model.GetValue("FPredictionScheme") as DynamicObject;

            BillViewService service = new BillViewService();
            // A separate bill view is created in memory just to assemble the document; it is not
            // shown to the user.
            IBillView predictBillView = service.InitBillView(this.Context, "JALMEREN_MaterialPredict");
            // Removes the new bill's default detail rows so that bill rows line up one to one with
            // grid rows by index.
            predictBillView.Model.DeleteEntryData("FDetailEntity");

            // billObj is the view's data object, so header values set on it are the ones saved
            // below.
            var billObj = predictBillView.Model.DataObject;

            //物料备货预测单
            billObj["FFormId"] = "JALMEREN_MaterialPredict";

            // 类型
            billObj["PredictType"] = CommonExpand.GetDynamicValue<Int32>(predictShcemeDyObj, "MergeRule");
            // 预测天数
            billObj["PredictDays"] = Convert.ToInt64(this.Model.GetValue("FPredictDays"));
            // 日期
            billObj["DATE"] = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(this.Context).ToShortDateString()).AddDays(1);
            // The DATE field is set to the day after the current system date, with the time of day
            // removed by the short-date round trip.
            var billObjDetails = billObj["DetailEntity"] as DynamicObjectCollection;
            int detailIndex = 0;
            foreach (var detail in details)
            {
                // A row is created in the bill for each grid row, and its fields are written at
                // the same index.
                predictBillView.Model.CreateNewEntryRow("FDetailEntity");
                // Only ids are copied here; the bill view is given no reference objects for these
                // fields.
                billObjDetails[detailIndex]["OrgId_Id"] = CommonExpand.GetDynamicValue<long>(detail, "OrgId_id");
                billObjDetails[detailIndex]["Area_Id"] = CommonExpand.GetDynamicValue<string>(detail, "Area_Id");
                billObjDetails[detailIndex]["ServiceCompany_Id"] = CommonExpand.GetDynamicValue<string>(detail, "ServiceCompany_Id");
                billObjDetails[detailIndex]["Brand_Id"] = CommonExpand.GetDynamicValue<string>(detail, "Brand_Id");
                billObjDetails[detailIndex]["MATERIALID_Id"] = CommonExpand.GetDynamicValue<long>(detail, "MATERIALID_Id");
                //单位
                billObjDetails[detailIndex]["UnitID_Id"] = CommonExpand.GetDynamicValue<long>(detail, "UnitID_Id");
                //预测数量
                billObjDetails[detailIndex]["PredictQty"] = CommonExpand.GetDynamicValue<decimal>(detail, "FinalPredictQty");

                //基本单位
                Int64 baseUnitId = CommonExpand.GetDynamicValue<long>(detail, "BaseUnitID_Id");
                //基本预测数量
                decimal basePredictQty = CommonExpand.GetDynamicValue<decimal>(detail, "FinalPredictBaseQty");
                // The base quantity comes from FinalPredictBaseQty, which the rounding buttons
                // never touch, while PredictQty above carries the possibly rounded value.
                billObjDetails[detailIndex]["BaseUnitID_Id"] = baseUnitId;
                billObjDetails[detailIndex]["PredictBaseQty"] = basePredictQty;

                //基本单位转辅助单位
                DynamicObject materialDyObj = detail["MATERIALID"] as DynamicObject;
                DynamicObjectCollection materialStockDyCol = materialDyObj["MaterialStock"] as DynamicObjectCollection;
                // The auxiliary unit is read from the first stock entry of the grid row's
                // material.
                var secUnitId = CommonExpand.GetDynamicValue<long>(materialStockDyCol[0], "AuxUnitID_Id");
                // A zero auxiliary unit id means the material has none, so the secondary unit and
                // quantity are left unset.
                if (secUnitId != 0)
                {
                    // Converts the base-unit quantity, not the stocking-unit quantity, into the
                    // auxiliary unit.
                    UnitConvert convert = IxbeNo.DE.App.ServiceHelper.getUnitConvert(this.Context, CommonExpand.GetDynamicValue<long>(materialDyObj, "msterId"), baseUnitId, secUnitId);
                    billObjDetails[detailIndex]["SecUnitId_Id"] = secUnitId;
                    billObjDetails[detailIndex]["PredictSecQty"] = convert.ConvertQty(basePredictQty, "");
                }

                detailIndex++;
            }

            StringBuilder sb = new StringBuilder();
            // Messages from save, and from audit below, are collected in sb for the error shown at
            // the end.
            bool isSuccess = service.SaveOperation(this.Context, predictBillView.Model.DataObject, "JALMEREN_MaterialPredict", "物料备货预测单", ref sb);

            if (isSuccess)
            {
                // The id assigned on save is recorded before the audit, which means the document
                // can be found and deleted later even if the audit fails.
                this.PredictId = Convert.ToInt64(billObj["Id"]);
                // FBillStatus is set only after a successful save and before the audit runs on the
                // same data object.
                billObj["FBillStatus"] = "B";
                List<DynamicObject> testList = new List<DynamicObject> { predictBillView.Model.DataObject };
                isSuccess = service.AuditOperation(this.Context, testList, "JALMEREN_MaterialPredict", "物料备货预测单", ref sb);
            }
            if (isSuccess)
            {
                // The id is recorded as soon as the save succeeds, so a document that saved but
                // failed audit can still be deleted by stepping back.
                this.PredictId = Convert.ToInt64(billObj["Id"]);
            }
            else
            {
                // Shown when the save or the audit fails. Only a failed save leaves PredictId at
                // zero.
                this.View.ShowErrMessage(sb.ToString(), "", MessageBoxType.Error);
            }
        }

        /// <summary>
        /// 检查菜单权限
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="fItemId"></param>
        /// <returns></returns>
        protected bool ValidatePermission(string fromId, string fItemId)
        {
            // Asks the permission service whether the current user holds the given item on the
            // given business object, and closes the service before returning the result.
            IPermissionService permissionService = ServiceFactory.GetPermissionService(this.Context);
            PermissionAuthResult permissionInfo = permissionService.FuncPermissionAuth(this.Context, new BusinessObject { Id = fromId }, fItemId);
            ServiceFactory.CloseService(permissionService);
            // Passed is true only when the check grants the item.
            return permissionInfo.Passed;
        }
        /// <summary>
        /// 明细表实体
        /// </summary>
        private class DetailEntry
        {
            /// <summary>
            /// index is the row's position in the grid's detail collection, and predictDays is the
            /// day count used for the row.
            /// </summary>
            public int index { get; set; }
            public int predictDays { get; set; }
            public String OrgId { get; set; }
            public String Area { get; set; }
            public String ServiceCompany { get; set; }
            public String Brand { get; set; }
            public Int64 MaterialId { get; set; }
            public Int64 UnitId { get; set; }
            public Int64 BaseUnitId { get; set; }


            /// <summary>
            /// These quantities are in the stocking unit UnitId. Together they keep InitSaleQty
            /// plus IncreaseQty equal to FinalPredictQty.
            /// </summary>
            public decimal DaySaleQTY { get; set; }
            public decimal InitSaleQty { get; set; }
            public decimal IncreaseQty { get; set; }
            public decimal FinalPredictQty { get; set; }

            /// <summary>
            /// These quantities are in BaseUnitId, as read from the forecast record before any unit
            /// conversion.
            /// </summary>
            public decimal DaySaleBaseQTY { get; set; }
            public decimal IncreaseBaseQty { get; set; }

            /// <summary>
            /// FinalPredictBaseQty is DaySaleBaseQTY times predictDays plus IncreaseBaseQty; for
            /// example, 2.5 × 3 + 1 = 8.5.
            /// </summary>
            public decimal FinalPredictBaseQty { get; set; }
        }
    }
}
