/*
 * Fills the unit price of the zero-cost entry rows from the material price list when the user
 * clicks the batch-import button on the entry toolbar. The click handler calls SetMaterialPrice,
 * which collects rows that have a material, gathers their distinct master IDs, and asks the
 * service helper for price-list rows filtered by the header's accounting system, organization and
 * policy. UpdateEntiryForPrice then matches each entry row to a price row by material, converts
 * the price from the pricing unit to the base unit and writes it to FPrice. The number of rows
 * written decides which message the user sees.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.BD.Contracts;
using IxbeNo.Core.BD;
using IxbeNo.DE.App;
using IxbeNo.DE.Core;
using IxbeNo.DE.FIN.HS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.FIN.HS.Business.PlugIn
{
    /// <summary>
    /// 类 名：零成本批量维护表单插件
    /// 实体名称：零成本批量维护（ESTIMATE_EXPAND_T）
    /// 唯 一 ID：58fe5cc82be94759ab89994d93f9163a
    /// </summary>  
    ///
    [Description("零成本批量维护表单插件")]
    public class BatchEstimateExpandEdit : AbstractBillPlugIn
    {
        // 分录标识
        private const string FEntity = "FEntity";

        /// <summary>
        /// 核算体系
        /// </summary>
        protected long AcctgSystemID
        {
            // Reads the header base-data field from the model on every access, so the price query
            // uses whatever is selected on the header at that moment.
            get { return BillHelper.GetBaseDataID(this.View.Model, "FACCTGSYSTEMID", 0); }
            // Writes through the model's SetValue, so the normal field-change handling of the
            // model applies.
            private set { this.View.Model.SetValue("FACCTGSYSTEMID", value); }
        }

        /// <summary>
        /// 核算组织
        /// </summary>
        protected long AcctgOrgID
        {
            get { return BillHelper.GetBaseDataID(this.View.Model, "FACCTGORGID", 0); }
            private set { this.View.Model.SetValue("FACCTGORGID", value); }
        }

        /// <summary>
        /// 核算方案
        /// </summary>
        protected long AcctPolicyID
        {
            get { return BillHelper.GetBaseDataID(this.View.Model, "FACCTPOLICYID", 0); }
            private set { this.View.Model.SetValue("FACCTPOLICYID", value); }
        }

        /// <summary>
        /// 单据界面上分录的按钮的单击事件，主要是“批量引入”
        /// </summary>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Upper-casing the key makes the comparison with the button key case-insensitive.
            string barItemKey = e.BarItemKey.ToUpperInvariant();
            if (barItemKey == "TBGETPRICE")
            {//批量引入

                // Only this button triggers the price import; other entry buttons fall through
                // with no effect here.
                this.SetMaterialPrice();
            }

        }

        /// <summary>
        /// 设置启用零成本核算的物料对应的单价
        /// </summary>
        private void SetMaterialPrice()
        {
            Entity entity = View.Model.BusinessInfo.GetEntity(FEntity);
            //零成本材料
            List<DynamicObject> priceObjs = View.Model.GetEntityDataObject(entity).Where(obj => obj["MATERIALID"] != null).ToList();

            if (priceObjs == null || priceObjs.Count == 0)
            {
                // With nothing to price, no query is run and no message is shown.
                return;
            }
            //专用的开启零成本核算的物料在物料价目表中获取
            DynamicObjectCollection dt = GetPriceFromPriceList(priceObjs);

            int rows = UpdateEntiryForPrice(dt);

            if (rows > 0)
            {
                View.ShowMessage(string.Format(ResManager.LoadKDString("引入单价成功{0}条!", "003043000010725", SubSystemType.BOS), rows));
            }
            else
            {
                View.ShowMessage(ResManager.LoadKDString("没有符合条件的数据引入!", "003043000010726", SubSystemType.BOS));
            }

        }

        /// <summary>
        /// 将查询出来的物料价目表的数据维护到零成本批量维护界面
        /// </summary>
        /// <param name="dt">物料价目表数据</param>
        private int UpdateEntiryForPrice(DynamicObjectCollection dt)
        {
            // Counts only the rows whose FPrice was actually set.
            int rows = 0; //返回成功的行

            if (dt == null || dt.Count == 0)
            {
                return rows;
            }

            Entity entityEntry = View.Model.BusinessInfo.GetEntity(FEntity);
            DynamicObjectCollection rptEntryColl = this.View.Model.GetEntityDataObject(entityEntry);

            if (rptEntryColl == null || rptEntryColl.Count == 0)
            {
                return rows;
            }

            // i mirrors the position of o in the collection, and every branch increments it, so
            // SetValue always targets the row being examined.
            int i = 0;
            foreach (DynamicObject o in rptEntryColl)
            {
                if (o["MATERIALID"] == null)
                {
                    i++;
                    continue;
                }
                int materialid = Convert.ToInt32((o["MATERIALID"] as DynamicObject)["msterID"]);
                //获取价目表数据的物料行
                DynamicObject dr = dt.Where(p => Convert.ToInt32(p["FMATERIALID"]) == materialid).FirstOrDefault();
                if (dr == null)
                {
                    i++;
                    continue;
                }
                int unitid = Convert.ToInt32(dr["FUNITID"]);
                int baseunitid = Convert.ToInt32(dr["FBASEUNITID"]);
                //价目表返回的价格是计价单位的单价,要转换成基本单位的单价
                decimal price = Convert.ToDecimal(dr["FPRICE"]);
                decimal destPrice = this.GetBaseUnitPrice(materialid, unitid, baseunitid, price);
                // Moving the current row before writing keeps the row focus on the row being
                // changed.
                this.Model.SetEntryCurrentRowIndex(FEntity, i);
                this.Model.SetValue("FPrice", destPrice, i);
                i++;
                rows++;
            }
            // The view is refreshed once, after all values are set, instead of once per row.
            this.View.UpdateView(FEntity);
            return rows;
        }

        /// <summary>
        /// 价目表中计价单位的物料单价转换成基本单位的单价
        /// </summary>
        /// <param name="materialid">物料</param>
        /// <param name="unitid">计价单位</param>
        /// <param name="baseunitid">基本单位</param>
        /// <param name="price">计价单位的单价</param>
        /// <returns>基本单位的单价</returns>
        private decimal GetBaseUnitPrice(int materialid, int unitid, int baseunitid, decimal price)
        {
            IUnitConvertService unitConvertServ = IxbeNo.DE.App.ServiceHelper.GetUnitConvertService();
            UnitConvert baseRate = unitConvertServ.GetUnitConvertRate(this.Context, new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
            {
                MasterId = materialid,
                SourceUnitId = unitid,
                DestUnitId = baseunitid
            });

            // Multiplies by the rate's denominator and divides by its numerator. For example, a
            // price of 24 with numerator 12 and denominator 1 gives 2.
            return price * baseRate.ConvertDenominator / baseRate.ConvertNumerator;
        }

        /// <summary>
        /// 从物料价目表中获取物料价格
        /// </summary>
        /// <param name="priceObjs">零成本材料分录行</param>
        /// <returns>物料价目表数据</returns>
        private DynamicObjectCollection GetPriceFromPriceList(List<DynamicObject> priceObjs)
        {
            List<int> materialIDList = new List<int>();
            foreach (DynamicObject priceObj in priceObjs)
            {
                int materialId = Convert.ToInt32((priceObj["MATERIALID"] as DynamicObject)["msterID"]);
                // Duplicates are skipped, so each material is queried once even when several rows
                // share it.
                if (!materialIDList.Contains(materialId))
                {
                    materialIDList.Add(materialId);
                }
            }
            // The three header values are read through the properties above at the moment of the
            // call.
            return BatchEstimateExpandServiceHelper.GetPriceFromPriceList(this.Context, materialIDList, AcctgSystemID, AcctgOrgID, AcctPolicyID);
        }
    }
}
