#pragma warning disable CS0108

using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_RETURNSTOCK : IdView
    {
        #region 明细实体

        public partial class SAL_RETURNSTOCKENTRY : IdView
        {
            #region 属性


            /// <summary>
            /// 税额
            /// </summary>
            [Description(" FEntryTaxAmount: 税额 ")]
            public decimal TaxAmount
            {
                // The cast unboxes to decimal, so it throws if the stored value is null or a boxed
                // value of another type such as double.
                get { return (decimal)TaxAmountProperty.GetValue(this.DataEntity); }
                set { this.SetValue(TaxAmountProperty, "FEntryTaxAmount", this.DataEntity, value); }
            }


            /// <summary>
            /// 税额(本位币)
            /// </summary>
            [Description(" FTaxAmount_LC: 税额(本位币) ")]
            public decimal TaxAmount_LC
            {
                get { return (decimal)TaxAmount_LCProperty.GetValue(this.DataEntity); }
                set { this.SetValue(TaxAmount_LCProperty, "FTaxAmount_LC", this.DataEntity, value); }
            }

            /// <summary>
            /// 税组合
            /// </summary>
            [Description(" FTaxCombination: 税组合 ")]
            public BD_TAXMIX TaxCombination
            {
                // This property has no setter. Assign TaxCombination_Id instead, which writes the
                // same FTaxCombination field key.
                get { return (BD_TAXMIX)(DynamicObject)TaxCombinationProperty.GetValue(this.DataEntity); }
            }


            /// <summary>
            /// Holds the tax combination's numeric id. The unbox to long throws unless the stored
            /// value is a boxed long.
            /// </summary>
            public long TaxCombination_Id
            {
                get { return (long)TaxCombination_IdProperty.GetValue(this.DataEntity); }
                set { this.SetValue(TaxCombination_IdProperty, "FTaxCombination", this.DataEntity, value); }
            }

            /// <summary>
            /// 含税净价
            /// </summary>
            [Description(" FTaxNetPrice: 含税净价 ")]
            public decimal TaxNetPrice
            {
                get { return (decimal)TaxNetPriceProperty.GetValue(this.DataEntity); }
                set { this.SetValue(TaxNetPriceProperty, "FTaxNetPrice", this.DataEntity, value); }
            }


            /// <summary>
            /// 含税单价
            /// </summary>
            [Description(" FTaxPrice: 含税单价 ")]
            public decimal TaxPrice
            {
                get { return (decimal)TaxPriceProperty.GetValue(this.DataEntity); }
                set { this.SetValue(TaxPriceProperty, "FTaxPrice", this.DataEntity, value); }
            }

            /// <summary>
            /// 计价单位
            /// </summary>
            [Description(" FUnitID: 计价单位 ")]
            public UNIT UnitId
            {
                // This is read-only like TaxCombination. The pricing unit changes only by setting
                // UnitId_Id, which targets the same FUnitID key.
                get { return (UNIT)(DynamicObject)UnitIdProperty.GetValue(this.DataEntity); }
            }


            public long UnitId_Id
            {
                get { return (long)UnitId_IdProperty.GetValue(this.DataEntity); }
                set { this.SetValue(UnitId_IdProperty, "FUnitID", this.DataEntity, value); }
            }
            #endregion
        }
        #endregion


    }
}
