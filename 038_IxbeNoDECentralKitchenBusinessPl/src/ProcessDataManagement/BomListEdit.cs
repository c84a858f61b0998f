/*
 * Drives the product BOM bill form in two modes: a standard mode and a central kitchen decompose
 * mode. Decompose mode applies when BOM use is "2" and the decompose flag is ticked. Binding and
 * the field handlers read that state through IsCKDecompose. ChangeDecompose toggles the flag's
 * visibility, and ChangeDetail relabels tabs, grid headers and columns to match the mode. In
 * decompose mode, edits to a co-product row's unit or rate, or to a child row's unit or output,
 * recompute FQTYCOBY as output times rate divided by 100. Operation messages are rewritten
 * afterwards to use the decompose captions.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using System.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcessDataManagement
{
    /// <summary>
    /// 产品BOM单据 插件
    /// </summary>
    [Description("产品BOM单据插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class BomListEdit : AbstractCKBillPlugin
    {
        /// <summary>
        /// 数据绑定后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // Base binding runs first, and the control changes below are applied after it.
            base.AfterBindData(e);

            //子项比例，只有分解情况下才有
            View.GetControl("FCOUNTRATE").SetCustomPropertyValue("visible", false);
            //组装产品BOM树
            View.GetMainBarItem("tbBomBatchEdit").Text = "组装产品BOM树";

            //中央厨房下，工序序号、工序
            if (IsCentralKichen)
            {
                // In central kitchen mode the decompose flag is offered only when BOM use is "2";
                // any other use hides it.
                if (!this.Model.GetValue("FBOMUSE").ToString().Equals("2"))
                {
                    this.View.GetControl("FIsDecompose").Visible = false;
                    this.View.UpdateView("FIsDecompose");
                }

                // The proxy operation columns get the operation sequence and operation titles only
                // in central kitchen mode, and UpdateView pushes each retitled control to the
                // client.
                View.GetControl("FProxyOper111").SetCustomPropertyValue("Title", string.Format("工序序号"));
                View.GetControl("FProxyProcs").SetCustomPropertyValue("Title", string.Format("工序"));
                View.UpdateView("FProxyOper111");
                View.UpdateView("FProxyProcs");
            }
            else // 标准的统一显示为【产品BOM】，不需要联副产品相关选项
            {
                // Outside central kitchen mode the flag is hidden, and DataChanged returns early,
                // so no decompose toggling or recalculation happens there.
                this.View.GetControl("FIsDecompose").Visible = false;
                View.UpdateView("FIsDecompose");
            }
            // Runs last so the rate column hidden above is shown again when the loaded bill is
            // already in decompose mode.
            ChangeDetail();

        }

        /// <summary>
        /// 数据发生变化后事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Every field reaction below applies only in central kitchen mode.
            if (!IsCentralKichen)
            {
                return;
            }
            // Keys are upper-cased before matching, so they compare against the upper-case
            // literals however the field key is cased.
            switch (e.Field.Key.ToUpper())
            {
                case "FBOMUSE": // BOM用途
                    ChangeDecompose();
                    break;
                case "FISDECOMPOSE": //需分解
                    ChangeDetail();
                    break;
                case "FUNITIDCOBY"://比例单位
                    CalcCountByAssistant(e);
                    break;
                case "FCOUNTRATE"://比例
                    CalcCountByAssistant(e);
                    break;
                case "FCHILDUNITID"://明细单位
                    CalcCountByDetail(e);
                    break;
                case "FDENOMINATOR"://明细产出量
                    CalcCountByDetail(e);
                    break;
                default:
                    break;
            }

        }


        #region 方法
        /// <summary>
        /// 是否分解
        /// </summary>
        /// <returns></returns>
        private bool IsCKDecompose()
        {
            // True only when both conditions hold: BOM use equals the string "2" and the decompose
            // checkbox is ticked. The recalculations, the relabelling and the message rewrite all
            // depend on this.
            if (this.Model.GetValue("FBOMUSE").ToString().Equals("2")
                && (bool)this.Model.GetValue("FIsDecompose"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 计算比例，取用“单位分子*比例/100”
        /// </summary>
        /// <param name="e"></param>
        private void CalcCountByDetail(DataChangedEventArgs e)
        {
            // Runs when a child row's unit or output changes; outside decompose mode the
            // co-product quantities are left as they are.
            if (!IsCKDecompose())
            {
                return;
            }
            // This is the material of the edited child row, and a row without material changes no
            // co-product.
            DynamicObject fmaterialidchild = (DynamicObject)this.Model.GetValue("FMATERIALIDCHILD", e.Row);
            if (fmaterialidchild == null)
            {
                return;
            }
            //加工比明细
            Entity entityCookBy = this.View.Model.BillBusinessInfo.GetEntity("FEntryBOMCOBY");
            DynamicObjectCollection collEntity = this.Model.GetEntityDataObject(entityCookBy);

            // row is incremented for every co-product row, including skipped ones, so row - 1
            // stays the zero-based index of the row being written.
            int row = 0;
            foreach (DynamicObject entityCook in collEntity)
            {
                row++;
                //物料
                DynamicObject materialCoBy = (DynamicObject)entityCook["MATERIALIDCOBY"];
                // Co-product rows that lack a material or a unit are skipped and keep their
                // previous FQTYCOBY.
                if (materialCoBy == null)
                {
                    continue;
                }

                //单位
                DynamicObject unitIdCoBy = (DynamicObject)entityCook["UNITIDCOBY"];
                if (unitIdCoBy == null)
                {
                    continue;
                }
                //比例
                decimal dCountRate = (decimal)entityCook["COUNTRATE"];
                //计算比例数量
                decimal dQtyCoBy = 0;

                //产品明细
                Entity entityTreeEntity = this.View.Model.BillBusinessInfo.GetEntity("FTreeEntity");
                // The sum starts again from zero for each co-product row, so one co-product's
                // total never carries into the next.
                DynamicObjectCollection collEntityTree = this.Model.GetEntityDataObject(entityTreeEntity);
                foreach (DynamicObject entityTree in collEntityTree)
                {
                    DynamicObject materialChild = (DynamicObject)entityTree["MATERIALIDCHILD"];
                    // Only child rows with the same material as the edited row count, and
                    // materials are matched by their ID values.
                    if (materialChild != null
                        && (long)fmaterialidchild["ID"] == (long)materialChild["ID"])
                    {
                        DynamicObject childUnit = (DynamicObject)entityTree["CHILDUNITID"];
                        if (childUnit != null)
                        {
                            decimal dNumerater = (decimal)entityTree["DENOMINATOR"];
                            // A child row contributes only when its unit equals the co-product
                            // row's unit.
                            if ((long)childUnit["ID"] == (long)unitIdCoBy["ID"])
                            {
                                // Example: two matching child rows with DENOMINATOR 20 and 10 and
                                // a rate of 25 give 20*25/100 + 10*25/100 = 5 + 2.5 = 7.5.
                                dQtyCoBy += dNumerater * dCountRate / 100;
                            }
                        }
                    }
                }
                // The value is written even when nothing matched, which sets that co-product
                // quantity to 0.
                this.Model.SetValue("FQTYCOBY", dQtyCoBy, row - 1);
                // The update service fires for each co-product row that was written.
                this.View.InvokeFieldUpdateService("FQTYCOBY", row - 1);
            }
        }

        /// <summary>
        /// 计算数量，取用“单位分子*比例/100”
        /// </summary>
        /// <param name="e"></param>
        private void CalcCountByAssistant(DataChangedEventArgs e)
        {
            // Runs when a co-product row's unit or rate changes, and recalculates only that row.
            if (!IsCKDecompose())
            {
                return;
            }
            // Reads the co-product material of the edited row; a row without a material or unit is
            // not recalculated.
            DynamicObject fmaterialidchild = (DynamicObject)this.Model.GetValue("FMATERIALIDCOBY", e.Row);
            if (fmaterialidchild == null)
            {
                return;
            }
            DynamicObject fUnitIdCoBy = (DynamicObject)this.View.Model.GetValue("FUNITIDCOBY", e.Row);
            if (fUnitIdCoBy == null)
            {
                return;
            }
            decimal dRate = (decimal)this.View.Model.GetValue("FCOUNTRATE", e.Row);
            decimal dCount = 0;
            //产品明细
            Entity entityTreeEntity = this.View.Model.BillBusinessInfo.GetEntity("FTreeEntity");
            DynamicObjectCollection collEntityTree = this.Model.GetEntityDataObject(entityTreeEntity);
            // Unlike CalcCountByDetail, any child row that has a material counts here, whatever
            // that material is, as long as its unit equals the co-product row's unit.
            foreach (DynamicObject entityTree in collEntityTree)
            {
                DynamicObject materialChild = (DynamicObject)entityTree["MATERIALIDCHILD"];
                if (materialChild != null)
                {
                    DynamicObject childUnit = (DynamicObject)entityTree["CHILDUNITID"];
                    if (childUnit != null)
                    {
                        decimal dNumerater = (decimal)entityTree["DENOMINATOR"];
                        if ((long)childUnit["ID"] == (long)fUnitIdCoBy["ID"])
                        {
                            // Example: child rows in the matching unit with DENOMINATOR 12 and 8
                            // and a rate of 50 give 6 + 4 = 10.
                            dCount += dNumerater * dRate / 100;
                        }
                    }
                }
            }
            // The quantity is stored only when it is not negative; a negative total leaves the old
            // value, while the field update service still runs for the row.
            if (dCount >= 0)
            {
                this.Model.SetValue("FQTYCOBY", dCount, e.Row);
            }
            this.View.InvokeFieldUpdateService("FQTYCOBY", e.Row);
        }

        /// <summary>
        /// 变更需分解
        /// </summary>
        private void ChangeDecompose()
        {
            // The decompose flag is shown only for BOM use "2".
            if (this.Model.GetValue("FBOMUSE").ToString().Equals("2"))
            {
                this.View.GetControl("FIsDecompose").Visible = true;
                this.View.UpdateView("FIsDecompose");
            }
            else
            {
                this.View.GetControl("FIsDecompose").Visible = false;
                // Clearing the hidden flag keeps IsCKDecompose false, so no decompose
                // recalculation runs for a BOM whose use is not "2".
                this.Model.SetValue("FIsDecompose", false);
                this.View.UpdateView("FIsDecompose");
            }
        }

        /// <summary>
        /// 转换生产
        /// </summary>
        private void ChangeDetail()
        {
            Entity entityTreeEntity = this.View.Model.BillBusinessInfo.GetEntity("FTreeEntity");
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>(entityTreeEntity.Key);
            if (IsCKDecompose())//centralkitchen
            {
                // With a fluid layout, the header tab control is switched to index 1.
                if (IsFluidLayout("ENG_BOM"))
                {
                    TabControl fTabHead = View.GetControl<TabControl>("FTABHEAD");
                    fTabHead.SelectedIndex = 1;
                }


                // Decompose mode switches the captions to decomposed product and raw material
                // wording, and makes the rate column visible.
                View.GetControl("FTabHead_P").SetCustomPropertyValue("title", ResManager.LoadKDString("分解产品明细", "016061000001222", SubSystemType.FCK, new object[0]));
                View.GetControl("FCOUNTRATE").SetCustomPropertyValue("visible", true);
                View.GetControl("FTABENTRYGENERAL").SetCustomPropertyValue("title", ResManager.LoadKDString("分解原料", "016061000001222", SubSystemType.FCK, new object[0]));
                entryGrid.UpdateHeader("FMATERIALIDCHILD", "原料编码");
                entryGrid.UpdateHeader("FCHILDITEMNAME", "原料名称");
                entryGrid.UpdateHeader("FCHILDITEMMODEL", "原料规格型号");
                entryGrid.UpdateHeader("FCHILDITEMPROPERTY", "原料属性");
                entryGrid.UpdateHeader("FMATERIALTYPE", "原料类型");
                entryGrid.UpdateHeader("FCHILDUNITID", "原料单位");
                entryGrid.UpdateHeader("FNUMERATOR", "单位用量");
                entryGrid.UpdateHeader("FDENOMINATOR", "产品产量");
                // The output column is hidden through both the custom property and the Visible
                // flag, together with the BOM and sub-model columns.
                View.GetControl("FDENOMINATOR").SetCustomPropertyValue("visible", false);
                View.GetControl("FDENOMINATOR").Visible = false;
                View.GetControl("FBOMID").SetCustomPropertyValue("visible", false);
                View.GetControl("FSubMdlId").SetCustomPropertyValue("visible", false);
            }
            else
            {
                // Standard mode restores the co-product and child item captions and the usage
                // numerator and denominator headers, and hides the rate column.
                View.GetControl("FTabHead_P").SetCustomPropertyValue("title", ResManager.LoadKDString("联副产品", "016061000001222", SubSystemType.FCK, new object[0]));
                View.GetControl("FCOUNTRATE").SetCustomPropertyValue("visible", false);
                View.GetControl("FTABENTRYGENERAL").SetCustomPropertyValue("title", ResManager.LoadKDString("子项明细", "016061000001222", SubSystemType.FCK, new object[0]));
                entryGrid.UpdateHeader("FMATERIALIDCHILD", "子项物料编码");
                entryGrid.UpdateHeader("FCHILDITEMNAME", "子项物料名称");
                entryGrid.UpdateHeader("FCHILDITEMMODEL", "子项规格型号");
                entryGrid.UpdateHeader("FCHILDITEMPROPERTY", "子项物料属性");
                entryGrid.UpdateHeader("FMATERIALTYPE", "子项类型");
                entryGrid.UpdateHeader("FCHILDUNITID", "子项单位");
                entryGrid.UpdateHeader("FNUMERATOR", "用量:分子");
                entryGrid.UpdateHeader("FDENOMINATOR", "用量:分母");

                // Shows the output, BOM and sub-model columns again, which undoes the hiding done
                // in decompose mode.
                View.GetControl("FDENOMINATOR").SetCustomPropertyValue("visible", true);
                View.GetControl("FDENOMINATOR").Visible = true;
                View.GetControl("FBOMID").SetCustomPropertyValue("visible", true);
                View.GetControl("FSubMdlId").SetCustomPropertyValue("visible", true);
            }
        }
        /// <summary>
        ///  操作之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // Messages are rewritten only in decompose mode, and a null operation result leaves
            // nothing to rewrite.
            if (IsCKDecompose())
            {
                if (e.OperationResult == null)
                {
                    return;
                }
                OperateResultCollection col = e.OperationResult.OperateResult;
                foreach (var item in col)
                {
                    // Replaces the standard tab names in each message with the decompose captions
                    // that ChangeDetail sets, so messages name the tabs shown on the form.
                    item.Message = item.Message.Replace("子项明细", "分解原料");
                    item.Message = item.Message.Replace("联副产品", "分解产品明细");
                }

            }
        }
        #endregion 私有方法
    }
}
