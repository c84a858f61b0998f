/*
 * Blocks saving a distribution price list when two of its active entry rows share material and
 * lot, have matching price-affecting auxiliary properties, and overlap in both quantity band and
 * date range. The operation plug-in asks the framework to load the fields the check reads, then
 * registers one validator that can read a material-id filter from the operation option. For each
 * bill, the validator copies the kept entry rows into a DataTable and loads the price-affecting
 * auxiliary-property settings for the bill's materials. It then self-joins the table and adds one
 * fatal error per conflicting ordered pair of rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.Core.SCM.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Validation;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDPriceList
{
    [Description("配送价目表唯一性校验")]
    public class ExistsSaveValidate : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Without these keys, the entity loaded for the operation may lack the header name and
        /// number, or the entry materials, lots, auxiliary properties, quantity bands, dates and
        /// forbid statuses that the validator reads.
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
            e.FieldKeys.Add("FEntryEffectiveDate");
            e.FieldKeys.Add("FEntryExpiryDate");
            e.FieldKeys.Add("FEntryForbidStatus");


        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            var validator = new ExistsSaveValidator();
            validator.AlwaysValidate = true;
            // Validation runs once per bill header, and the validator walks that bill's entry rows
            // itself.
            validator.EntityKey = "FBillHead";
            // The option is passed on so the validator can read the PATMaterialIds variable from
            // it.
            validator.CurrentOption = this.Option;
            e.Validators.Add(validator);
        }
    }
    public class ExistsSaveValidator : AbstractValidator
    {
        /// <summary>
        /// Material ids used as a filter. When the dictionary is set and non-empty, only entry rows
        /// whose material id is a key are compared, and the values are never read.
        /// </summary>
        private Dictionary<long, long> PATMaterialIds;

        public OperateOption CurrentOption;
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            if (dataEntities == null || dataEntities.Length <= 0)
            {
                return;
            }
            if (CurrentOption != null)
            {
                // A null or empty dictionary means no material filter is applied in the row loop
                // below.
                this.CurrentOption.TryGetVariableValue<Dictionary<long, long>>("PATMaterialIds", out PATMaterialIds);
            }
            foreach (var billData in dataEntities)
            {
                this.CheckPriceListEntryDataIsAlreadyExist(billData, validateContext);
            }
        }


        /// <summary>
        /// 检查价目表明细是否存在重叠数据
        /// </summary>
        private void CheckPriceListEntryDataIsAlreadyExist(ExtendedDataEntity billData, ValidateContext validateContext)
        {
            // RowID keeps each row's index in this full collection, so forbidden or filtered rows
            // still count toward the row numbers shown in error messages.
            var PriceListEntryRows = billData.DataEntity["SCMS_PRICELISTENTRY"] as DynamicObjectCollection;
            var PriceListEntryRowsCount = PriceListEntryRows.Count();
            var dt = new DataTable();
            dt.Columns.Add(new DataColumn("RowID", typeof(Int32)));
            dt.Columns.Add(new DataColumn("MaterialId", typeof(string)));
            dt.Columns.Add(new DataColumn("MasterId", typeof(long)));
            dt.Columns.Add(new DataColumn("BaseToQty", typeof(decimal)));
            dt.Columns.Add(new DataColumn("BasePriceBase", typeof(decimal)));
            dt.Columns.Add(new DataColumn("EffectiveDate", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("ExpiryDate", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("Lot", typeof(Int32)));
            dt.Columns.Add(new DataColumn("AuxPropId", typeof(Int32)));
            dt.Columns.Add(new DataColumn("AuxProp", typeof(DynamicObject)));
            for (int i = 0; i < PriceListEntryRowsCount; i++)
            {
                var entryRowObject = PriceListEntryRows[i] as DynamicObject;
                var forbidStatus = entryRowObject.GetDynamicValue<string>("ForbidStatus", null);
                // Forbidden rows are left out of the table, so they take no part in a conflict on
                // either side of a pair.
                if (forbidStatus == "B")
                {
                    //如果禁用则跳过
                    continue;
                }
                if (PATMaterialIds!=null && PATMaterialIds.Count>0 && !PATMaterialIds.ContainsKey(Convert.ToInt64(entryRowObject["MaterialId_id"])))
                {
                    continue;
                }
                var dr = dt.NewRow();
                dr["RowID"] = i;
                dr["MaterialId"] = entryRowObject["MaterialId_Id"];
                dr["MasterId"] = (entryRowObject["MaterialId"] as DynamicObject)["MsterId"];
                dr["BasePriceBase"] = (entryRowObject["BasePriceBase"]);
                dr["BaseToQty"] = (entryRowObject["BaseToQty"]);
                dr["EffectiveDate"] = entryRowObject["EffectiveDate"];
                dr["ExpiryDate"] = entryRowObject["ExpiryDate"];
                dr["Lot"] = entryRowObject["Lot_Id"];
                dr["AuxPropId"] = entryRowObject["AuxPropId_Id"];
                dr["AuxProp"] = entryRowObject["AuxPropId"];
                dt.Rows.Add(dr);
            }
            var auxPropService = new AuxPropService();
            // The id list comes from all entry rows, including forbidden and filtered ones, so
            // settings are loaded for every material on the bill.
            var materialIdArray = PriceListEntryRows.Select(p => Convert.ToInt64(p["MaterialId_Id"])).Distinct().ToList();
            var materialAffectPriceAuxProPackage = auxPropService.LoadMaterialAffectPriceAuxProArgs(this.Context, materialIdArray);


            // 全量比较重复数据
            var repeatRows = from d1 in dt.AsEnumerable()
                             join d2 in dt.AsEnumerable()
                                 on new { MaterialId = d1.Field<string>("MaterialId"), Lot = d1.Field<Int32>("Lot") } equals new { MaterialId = d2.Field<string>("MaterialId"), Lot = d2.Field<Int32>("Lot") }
                             where d1.Field<Int32>("RowID") != d2.Field<Int32>("RowID") &&
                             auxPropService.MatchPriceAuxProp(materialAffectPriceAuxProPackage.GetArgs(d1.Field<long>("MasterId")), d1.Field<Int32>("AuxPropId"), d1.Field<DynamicObject>("AuxProp"), d2.Field<Int32>("AuxPropId"), d2.Field<DynamicObject>("AuxProp"))
                             && !(d2.Field<DateTime>("EffectiveDate") >= d1.Field<DateTime>("ExpiryDate"))
                             && !(d2.Field<DateTime>("ExpiryDate") <= d1.Field<DateTime>("EffectiveDate"))
                             && ( 
                             !((d2.Field<decimal>("BasePriceBase") >= d1.Field<decimal>("BaseToQty")) & (d1.Field<decimal>("BaseToQty")>0))
                             &!((d1.Field<decimal>("BasePriceBase") >= d2.Field<decimal>("BaseToQty")) & (d2.Field<decimal>("BaseToQty") > 0))
                             )
                             select new { RowID = d1.Field<Int32>("RowID"), RepeatRowID = d2.Field<Int32>("RowID") };

            // Number and Name only feed the error text and the error's number field.
            string FNumber = Convert.ToString(billData.DataEntity["Number"]);
            string FName = Convert.ToString(billData.DataEntity["Name"]);
            foreach (var row in repeatRows.AsEnumerable())
            {
                // Row numbers are shown 1-based. The quantity and date tests read the same with d1
                // and d2 swapped, so a pair is reported once from each row whenever the
                // auxiliary-property match also holds both ways.
                validateContext.AddError(
                    billData.DataEntity,
                    new ValidationErrorInfo("", Convert.ToString(billData.DataEntity["Id"]), billData.DataEntityIndex, billData.RowIndex,
                    "Pricelist007",
                    string.Format("名称：{0}，行号：{1}，与{2}重叠，不允许重复创建相同维度（物料+影响价格辅助属性+批号+从+至+生效日期+失效日期）的价格表,相同维度数据已经在价目表", FName, row.RowID + 1, row.RepeatRowID + 1),
                    FNumber, ErrorLevel.FatalError));
            }
        }
    }
}
