/*
 * Form plug-in that keeps yield rates and quantities consistent between the summary entity
 * FSumEntity and the detail entity FEntity. After binding, it writes percentage text for each
 * summary row's planned and actual yield rate. When a summary row's order output quantity changes,
 * it recomputes that row's actual yield rate. It then feeds the summed output into the input of
 * the next process sequence. Finally it updates BOM output and input quantities on matching detail
 * rows.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;
namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("生产过程单表单插件")]
    public class ProductProcessEdit : AbstractCYBillPlugIn
    {        
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //实际生产率计算
            var entity = this.View.BusinessInfo.GetEntryEntity("FSumEntity");
            var dc = this.View.Model.GetEntityDataObject(entity);
            // The foreach gives no index, so i counts rows to address SetValue.
            var i = 0;
            foreach (var row in dc)
            {
                // FYieldRate holds a percent number, so it is divided by 100 before "P"
                // formatting; for example, 90 becomes 0.9 and displays as 90 percent.
                var cc = Convert.ToDecimal(row["FYieldRate"]) / 100;
                string stra = cc.ToString("P");
                this.View.Model.SetValue("FYieldRateText", stra, i);
                // FActualYieldRate is formatted without dividing because DataChanged stores it as
                // a ratio.
                var ff = Convert.ToDecimal(row["FActualYieldRate"]).ToString("P");
                this.View.Model.SetValue("FActualYieldRateText", ff, i);
                i++;
            }
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            if (e.Field.Key.EqualsIgnoreCase("FOrderOutQty")) //订单产出数量
            {
                decimal inqty = Convert.ToDecimal(this.View.Model.GetValue("FOrderInQty" , e.Row));
                // When the input is zero, the rate and its text keep their old values.
                if (inqty != 0) {
                    // Example: output 90 over input 100 stores 0.9; the text line formats that
                    // ratio directly.
                    this.View.Model.SetValue("FActualYieldRate", Convert.ToDecimal(e.NewValue) / inqty , e.Row);
                    this.View.Model.SetValue("FActualYieldRateText", (Convert.ToDecimal(e.NewValue) / inqty).ToString("P"), e.Row);
                }
                // The material is compared as the string form of its Id, the same form as
                // FMaterialID_Id below.
                var matId = ((DynamicObject)this.View.Model.GetValue("FMaterialID" , e.Row))["Id"].ToString();
                var matSeq = Convert.ToInt32(this.View.Model.GetValue("FProcessSeq" , e.Row));
                var entity = this.View.BusinessInfo.GetEntryEntity("FSumEntity");
                var dc = this.View.Model.GetEntityDataObject(entity);
                // Sums FOrderOutQty over all summary rows sharing a material and process sequence,
                // so split rows of one step count together.
                var group = dc.GroupBy(p => new { a = p["FMaterialID"], b = p["FProcessSeq"] })
                    .Select(s=>new
                    {
                        matId =s.Select(p=> p["FMaterialID"]).First(),
                        matSeq =s.Select(p=>p["FProcessSeq"]).First(),
                        SumQty = s.Sum(p => Convert.ToDecimal(p["FOrderOutQty"]))
                    }
                    ).ToList();
                var i = 0;
                foreach (var row in dc)
                {
                    if (row["FMaterialID_Id"].ToString() == matId)
                    {
                        // A row of the same material exactly one sequence later takes as input the
                        // summed output times its FQtyRate; for example, outputs 40 and 60 at
                        // sequence 1 with rate 1.2 give 120 at sequence 2.
                        if (Convert.ToInt32(row["FProcessSeq"]) - matSeq == 1) {
                            var m =group.Where(p => ((DynamicObject)p.matId)["Id"].ToString() == matId && Convert.ToInt32(p.matSeq) == matSeq).Select(p=>p.SumQty).FirstOrDefault();
                            this.View.Model.SetValue("FOrderInQty", Convert.ToDecimal(m) * Convert.ToDecimal(row["FQtyRate"]), i);
                        }
                        else if(Convert.ToInt32(row["FProcessSeq"]) - matSeq > 1)
                        {
                            // Scanning stops at the first row of this material more than one
                            // sequence ahead, so later rows are not visited.
                            break;
                        }
                    }
                    i++;
                }
                // Refreshes the grid so the values written through the model are shown.
                this.View.UpdateView("FSumEntity");

                var qty = Convert.ToDecimal(this.View.Model.GetValue("FOrderOutQty", e.Row));
                var procId = ((DynamicObject)this.View.Model.GetValue("FWorkShopID", e.Row))["Id"].ToString();
                var procTechId = ((DynamicObject)this.View.Model.GetValue("FPROCESSTECHNIC", e.Row))["Id"].ToString();
                var detailEntity = this.View.BusinessInfo.GetEntryEntity("FEntity");
                var detailRows = this.View.Model.GetEntityDataObject(detailEntity);
                i = 0;
                foreach (var row in detailRows)
                {
                    if (row["FDetailMaterialID_Id"].ToString() == matId)
                    {
                        if (Convert.ToInt32(row["FDetailProcessSeq"]) == matSeq)
                        {
                            // A detail row only gets a BOM output when its workshop and technic
                            // match the changed row; for example, a quantity of 50 at rate 0.8
                            // gives 40.
                            if (row["FDetailWorkShopID_Id"].ToString() == procId && row["FDetailPROCESSTECHNIC_Id"].ToString() == procTechId)
                            {
                                //如果生产过程单的工序 = BOM清单的工序 = 物料&工序对应
                                //订单产出数量 * 投入产出比 = BOM产出数量
                                this.View.Model.SetValue("FBOMOutQty", qty * Convert.ToDecimal(row["FDetailQtyRate"]), i);
                            }
                        }
                        else if (Convert.ToInt32(row["FDetailProcessSeq"]) == matSeq + 1)
                        {
                            //BOM投入数量 = 订单产出数量 * 投入产出比
                            var sumQty = group.Where(p => ((DynamicObject)p.matId)["Id"].ToString() == matId && Convert.ToInt32(p.matSeq) == matSeq).Select(p => p.SumQty).FirstOrDefault();
                            // Detail rows of the next sequence take the grouped sum times their
                            // own rate, with no workshop check and no early break.
                            this.View.Model.SetValue("FBOMInQty", sumQty * Convert.ToDecimal(row["FDetailQtyRate"]), i);
                        }
                    }
                    i++;
                }
                this.View.UpdateView("FEntity");
            }
        }
    }
}
