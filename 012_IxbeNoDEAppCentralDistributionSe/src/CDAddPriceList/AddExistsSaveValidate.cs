/*
 * Blocks saving a distribution markup list when two active entry rows clash. The plug-in requests
 * the entry fields and registers AddPriceExistsSaveValidator on the header. For each bill, the
 * validator copies the rows not marked forbidden into a DataTable and self-joins them on material
 * and lot. It keeps the pairs whose price-affecting auxiliary properties match and whose quantity
 * ranges overlap, where BasePriceBase is the start and BaseToQty the end. Every kept pair becomes
 * a CannotSave error on the bill.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Common;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDAddPriceList
{
    [Description("配送加成表唯一性校验")]
    public class AddExistsSaveValidate : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Includes the forbid status fields so disabled rows can be skipped, plus the dimension
        /// and range fields the validator compares.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FName");
            e.FieldKeys.Add("FNumber");
            e.FieldKeys.Add("FForbidStatus");
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FAuxPropId");
            e.FieldKeys.Add("FLot");
            e.FieldKeys.Add("FBaseToQty");
            e.FieldKeys.Add("FBasePriceBase");
            e.FieldKeys.Add("FEntryForbidStatus");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            AddPriceExistsSaveValidator validator = new AddPriceExistsSaveValidator();
            validator.AlwaysValidate = true;
            // Bound to the header, so each entity passed to Validate is one whole bill.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }
    }

    /// <summary>
    /// 重复记录校验
    /// </summary>
    public class AddPriceExistsSaveValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            if (dataEntities == null || dataEntities.Length <= 0)
            {
                return;
            }

            foreach (ExtendedDataEntity item in dataEntities)
            {
                //校验价目表明细数据是否已经存在
                CheckPriceListEntryDataIsAlreadyExist(item, validateContext);
            }
        }

        private void CheckPriceListEntryDataIsAlreadyExist(ExtendedDataEntity billData, ValidateContext validateContext)
        {
           
            // Rows come from the markup list entry; an empty collection means no rows, no pairs
            // and no errors.
            DynamicObjectCollection priceListEntryCol = billData.DataEntity["SCMS_ADDTIONLISTENTRY"] as DynamicObjectCollection;

            int priceCount = priceListEntryCol.Count();

            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("RowID", typeof(int)));
            dt.Columns.Add(new DataColumn("MaterialId", typeof(string)));
            dt.Columns.Add(new DataColumn("MasterId", typeof(long)));
            dt.Columns.Add(new DataColumn("BaseToQty", typeof(decimal)));
            dt.Columns.Add(new DataColumn("BasePriceBase", typeof(decimal)));
            dt.Columns.Add(new DataColumn("Lot", typeof(int)));
            dt.Columns.Add(new DataColumn("AuxPropId", typeof(int)));
            dt.Columns.Add(new DataColumn("AuxProp", typeof(DynamicObject)));

            for (int i = 0; i < priceCount; i++)
            {
                // 禁用的行不校验
                string status = CommonExpand.GetDynamicValue<string>(priceListEntryCol[i], "ForbidStatus");
                // A status of "B" leaves the row out of the table, so it is neither checked nor
                // reported against other rows.
                if (status == "B")
                {
                    continue;
                }
                DataRow dr = dt.NewRow();
                // RowID keeps the original index i even when earlier rows were skipped. Reported
                // row numbers (index + 1) therefore match the entry's real position.
                dr["RowID"] = i;
                dr["MaterialId"] = priceListEntryCol[i]["MaterialId_Id"];
                dr["MasterId"] = (priceListEntryCol[i]["MaterialId"] as DynamicObject)["MsterId"];//物料

                //价格
                dr["BasePriceBase"] = priceListEntryCol[i]["BasePriceBase"];
                dr["BaseToQty"] = priceListEntryCol[i]["BaseToQty"];
                dr["Lot"] = priceListEntryCol[i]["Lot_Id"];//批号

                dr["AuxPropId"] = priceListEntryCol[i]["AuxPropId_Id"];//辅助属性
                //辅助属性对象
                dr["AuxProp"] = priceListEntryCol[i]["AuxPropId"];

                dt.Rows.Add(dr);
            }
            AuxPropService auxPropService = new AuxPropService();
            // Settings are loaded for the materials of all rows, skipped ones included, before the
            // pairwise check.
            MaterialAffectPriceAuxProArgPackage materialAffectPriceAuxProPackage = auxPropService.LoadMaterialAffectPriceAuxProArgs(
                   this.Context, priceListEntryCol.Select(p => Convert.ToInt64(p["MaterialId_Id"])).Distinct().ToList());

            // Pairs every kept row with each kept row, itself included, of the same material and
            // lot; the quantity range is compared afterwards in the filter.
            var result = from d1 in dt.AsEnumerable()
                         join d2 in dt.AsEnumerable()
                         on new { MaterialId = d1.Field<string>("MaterialId"), Lot = d1.Field<int>("Lot") } equals
                         new { MaterialId = d2.Field<string>("MaterialId"), Lot = d2.Field<int>("Lot") }
                         select new { d1, d2 };

            // A pair is kept when the rows differ, their auxiliary properties match, and neither
            // range lies wholly after the other; an end of 0 is treated as open, so that side
            // never excludes the pair. Example: 0–100 and 100–200 are allowed in both orders,
            // because a start of 100 reaches the other row's end of 100. By contrast, 0–0 and
            // 50–100 clash, since the open end never excludes and neither start reaches the other
            // row's nonzero end.
            result = result.Where(a => a.d1.Field<int>("RowID") != a.d2.Field<int>("RowID")
                     && auxPropService.MatchPriceAuxProp(materialAffectPriceAuxProPackage.GetArgs(a.d1.Field<long>("MasterId")), a.d1.Field<int>("AuxPropId"), a.d1.Field<DynamicObject>("AuxProp"), a.d2.Field<int>("AuxPropId"), a.d2.Field<DynamicObject>("AuxProp"))
                     && !(a.d2.Field<decimal>("BasePriceBase") >= a.d1.Field<decimal>("BaseToQty") && a.d1.Field<decimal>("BaseToQty") > 0)  //结束数量小于开始数量 当大于0才判断
                     && !(a.d1.Field<decimal>("BasePriceBase") >= a.d2.Field<decimal>("BaseToQty") && a.d2.Field<decimal>("BaseToQty") > 0));


            var selectedData = from a in result
                               select new { row = a.d1.Field<int>("RowID"), repeatRow = a.d2.Field<int>("RowID") };
            string number = Convert.ToString(billData.DataEntity["Number"]); // 获取单据编号

            string name = Convert.ToString(billData.DataEntity["Name"]); //获取单据名称
            // Each ordered pair adds one error, so two clashing rows produce two messages; the
            // bill is identified by its Number field.
            foreach (var item in selectedData.AsEnumerable())
            {
                validateContext.AddError(billData.DataEntity, new ValidationErrorInfo(
                    "", Convert.ToString(billData.DataEntity["Id"]), billData.DataEntityIndex, billData.RowIndex, "AddPricelist007",
                     string.Format("名称：{0}，行号：{1}，与{2}重叠，不允许重复创建相同维度（物料+影响价格辅助属性+批号+从+至）的价格表,相同维度数据已经在价目表", name, item.row + 1, item.repeatRow + 1)
                     , number, ErrorLevel.CannotSave));

            }

        }


    }
}
