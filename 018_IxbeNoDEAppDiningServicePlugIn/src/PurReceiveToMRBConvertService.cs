/*
 * Limits source rows to those whose base quantity still exceeds the stocked-in and returned base
 * quantities linked to it. After linking, it sets each return entry's base return quantity to the
 * row's base unit quantity. It then refills every quantity field that names that field as its
 * base, converting the value through the unit conversion service.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    public class PurReceiveToMRBConvertService : AbstractConvertPlugIn
    {
        public override void OnParseFilter(ParseFilterEventArgs e)
        {
            base.OnParseFilter(e);
            // For example, base 10 with 6 stocked in and 3 returned is kept, because 10 > 9. With
            // 4 returned, the row is excluded, because 10 = 10.
            string realSql = "FBASEUNITQTY > FINSTOCKJOINBASEQTY + FRETURNJOINBASEQTY";
            // Any filter already set is kept and combined with this one using "and".
            if (string.IsNullOrWhiteSpace(e.FilterPolicySQL))
            {
                e.FilterPolicySQL = realSql;
            }
            else
                e.FilterPolicySQL = e.FilterPolicySQL + " and " + realSql;
        }
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        { 
            #region 单位转换
            // Holds one extended entity per return entry row; no entries at all ends the event.
            ExtendedDataEntity[] Entities = e.TargetExtendedDataEntities.FindByEntityKey("FPURMRBENTRY");
            if (Entities == null)
                return;
            //重置转换数量为基本单位数量
            foreach (ExtendedDataEntity item in Entities)
            {
                decimal baseUnitQty = Convert.ToDecimal(item.DataEntity["FBASEUNITQTY"]);
                string baseReplayQtyKey = "FBaseReplayQty";
                //退料数量
                Field baseReplayQty = e.TargetBusinessInfo.GetField(baseReplayQtyKey);
                baseReplayQty.DynamicProperty.SetValue(item.DataEntity, baseUnitQty);
                //退料数量的换算字段
                if (baseReplayQty is QtyField)
                {
                    // When no field refers to the base return quantity, only the base value above
                    // is set.
                    List<QtyField> refBaseReplayQtys = GetRefQtyField(baseReplayQtyKey, e.TargetBusinessInfo);
                    foreach (QtyField refBaseReplayQty in refBaseReplayQtys)
                    {
                        string unitKey = refBaseReplayQty.ControlFieldKey;
                        Field unit = e.TargetBusinessInfo.GetField(unitKey);
                        Field qtyField = e.TargetBusinessInfo.GetField(baseReplayQty.ControlFieldKey);
                        Field calField = e.TargetBusinessInfo.GetField(unit.ControlFieldKey);
                        // Any unit field that cannot be found gives a unit id of 0 for the
                        // conversion.
                        long qtyUnit = unit == null ? 0 : Convert.ToInt64(item.DataEntity[unit.PropertyName + "_Id"]);
                        long fromUnit = qtyField == null ? 0 : Convert.ToInt64(item.DataEntity[qtyField.PropertyName + "_Id"]);
                        long calUnit = calField == null ? 0 : Convert.ToInt64(item.DataEntity[calField.PropertyName + "_Id"]);
                        var conservice = ServiceFactory.GetConvertService(e.Context);
                        // Converts the base quantity between the units read above; the converted
                        // value, not the base quantity, goes into the dependent field.
                        decimal convertQty = conservice.GetUnitTransQty(e.Context, calUnit, fromUnit, qtyUnit, baseUnitQty);
                        refBaseReplayQty.DynamicProperty.SetValue(item.DataEntity, convertQty);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Scans every field of the target form and returns the quantity fields whose
        /// BaseQtyFieldKey exactly equals the key (case-sensitive). The list is empty when none
        /// match.
        /// </summary>
        private List<QtyField> GetRefQtyField(string key, BusinessInfo info)
        {
            List<QtyField> fields = new List<QtyField>();
            foreach (Field field in info.GetFieldList())
            {
                if (field is QtyField)
                {
                    if (((QtyField)field).BaseQtyFieldKey == key)
                    {
                        fields.Add((QtyField)field);
                    }
                }
            }
            return fields;
        }
    }
}
