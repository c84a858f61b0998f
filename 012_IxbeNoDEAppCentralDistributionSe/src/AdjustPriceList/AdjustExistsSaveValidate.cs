/*
 * Blocks saving a distribution price adjustment result when two of its entry rows clash. The Save
 * operation plug-in requests the entry fields and registers AdjustExistsSaveValidator on the bill
 * header. The validator then checks each bill on its own: it copies the bill's rows into a
 * DataTable and self-joins them on material, lot and quantity. It keeps the pairs whose
 * price-affecting auxiliary properties match and whose effective periods overlap. Every kept pair
 * becomes a CannotSave error on that bill.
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

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AdjustPriceList
{
    [Description("配送调价结果表唯一性校验")]
    public class Save : AbstractOperationServicePlugIn
    {

        /// <summary>
        /// Adds the header and entry fields that the validator reads, so they are loaded into the
        /// entities it receives.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FName");
            e.FieldKeys.Add("FBillNo");

            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FAuxPropId");
            e.FieldKeys.Add("FLot");
            e.FieldKeys.Add("FToQty");
            e.FieldKeys.Add("FAfterEffDate");
            e.FieldKeys.Add("FAfterUnEffDate");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            AdjustExistsSaveValidator validator = new AdjustExistsSaveValidator();
            validator.AlwaysValidate = true;
            // Bound to the header entity, so each ExtendedDataEntity the validator gets is one
            // whole bill.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }
    }

    /// <summary>
    /// 重复记录校验
    /// </summary>
    public class AdjustExistsSaveValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // No bills means nothing to check and no errors.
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

            // These are the adjustment result rows; an empty collection gives an empty table, no
            // pairs and no errors.
            DynamicObjectCollection priceListEntryCol = billData.DataEntity["SCMS_ADJUSTPRICERESULT"] as DynamicObjectCollection;

            int priceCount = priceListEntryCol.Count();

            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("RowID", typeof(int)));
            dt.Columns.Add(new DataColumn("MaterialId", typeof(string)));
            dt.Columns.Add(new DataColumn("MasterId", typeof(long)));
            dt.Columns.Add(new DataColumn("ToQty", typeof(decimal)));
            dt.Columns.Add(new DataColumn("EffectiveDate", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("ExpiryDate", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("Lot", typeof(int)));
            dt.Columns.Add(new DataColumn("AuxPropId", typeof(int)));
            dt.Columns.Add(new DataColumn("AuxProp", typeof(DynamicObject)));


            for (int i = 0; i < priceCount; i++)
            {
                DataRow dr = dt.NewRow();
                // RowID holds the zero-based entry index. The error text adds 1 to it to show row
                // numbers, and comparing RowIDs keeps a row from matching itself in the self-join.
                dr["RowID"] = i;
                dr["MaterialId"] = priceListEntryCol[i]["MaterialId_Id"];
                // MasterId comes from the material object and is the key later passed to GetArgs
                // when auxiliary properties are compared.
                dr["MasterId"] = (priceListEntryCol[i]["MaterialId"] as DynamicObject)["MsterId"];//物料
                dr["ToQty"] = priceListEntryCol[i]["ToQty"];
                dr["EffectiveDate"] = priceListEntryCol[i]["AfterEffDate"];
                dr["ExpiryDate"] = priceListEntryCol[i]["AfterUnEffDate"];
                dr["Lot"] = priceListEntryCol[i]["Lot_Id"];//批号
                dr["AuxPropId"] = priceListEntryCol[i]["AuxPropId_Id"];//辅助属性
                //辅助属性对象
                dr["AuxProp"] = priceListEntryCol[i]["AuxPropId"];
                dt.Rows.Add(dr);
            }
            AuxPropService auxPropService = new AuxPropService();
            // Loads the price-affecting auxiliary property settings once, for the distinct
            // material ids of all rows, before the pairwise check uses them.
            MaterialAffectPriceAuxProArgPackage materialAffectPriceAuxProPackage = auxPropService.LoadMaterialAffectPriceAuxProArgs(
                this.Context, priceListEntryCol.Select(p => Convert.ToInt64(p["MaterialId_Id"])).Distinct().ToList());

            // Self-join that pairs every row with each row, itself included, that has the same
            // material, lot and quantity.
            var result = from d1 in dt.AsEnumerable()
                         join d2 in dt.AsEnumerable()
                         on new { MaterialId = d1.Field<string>("MaterialId"), Lot = d1.Field<int>("Lot"), ToQty = d1.Field<decimal>("ToQty") } equals
                         new { MaterialId = d2.Field<string>("MaterialId"), Lot = d2.Field<int>("Lot"), ToQty = d2.Field<decimal>("ToQty") }
                         select new { d1, d2 };
            // A pair counts as a clash when the rows differ, MatchPriceAuxProp reports matching
            // auxiliary properties for d1's material, and the periods overlap, meaning d2 starts
            // before d1 expires and d2 expires after d1 starts. Example: rows covering days 1–10
            // and 5–20 clash. Days 1–10 and 10–20 do not clash in either order, because a start
            // equal to the other row's expiry excludes the pair. Each clashing pair appears in
            // both orders.
            result = result.Where(a => a.d1.Field<int>("RowID") != a.d2.Field<int>("RowID")
                && auxPropService.MatchPriceAuxProp(materialAffectPriceAuxProPackage.GetArgs(a.d1.Field<long>("MasterId")), a.d1.Field<int>("AuxPropId"), a.d1.Field<DynamicObject>("AuxProp"), a.d2.Field<int>("AuxPropId"), a.d2.Field<DynamicObject>("AuxProp"))
                && !(a.d2.Field<DateTime>("EffectiveDate") >= a.d1.Field<DateTime>("ExpiryDate"))
                && !(a.d2.Field<DateTime>("ExpiryDate") <= a.d1.Field<DateTime>("EffectiveDate")));

            var selectedData = from a in result
                               select new { row = a.d1.Field<int>("RowID"), repeatRow = a.d2.Field<int>("RowID") };
            string number = Convert.ToString(billData.DataEntity["BillNo"]); // 获取单据编号

            string name = Convert.ToString(billData.DataEntity["Name"]); //获取单据名称
            // One error is added per ordered pair, so two clashing rows give two messages, one
            // naming each row first.
            foreach (var item in selectedData.AsEnumerable())
            {
                validateContext.AddError(billData.DataEntity, new ValidationErrorInfo(
                    "", Convert.ToString(billData.DataEntity["Id"]), billData.DataEntityIndex, billData.RowIndex, "Pricelist007",
                     string.Format("名称：{0}，行号：{1}，与{2}重叠，不允许重复相同维度（物料+影响价格辅助属性+批号+至+生效日期+失效日期）的调价结果,相同维度数据已经在调价表", name, item.row + 1, item.repeatRow + 1)
                     , number, ErrorLevel.CannotSave));
            }
        }

    }
}
