// Stand-in for the platform maker's standard modules: the purchase module's base of conversion
// plug-ins that price the purchase bills they make: after the conversion the prices are taken, then
// the discounts, then the amounts worked out from them.
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.Args;

namespace IxbeNo.SCM.App.Pur.ServicePlugIn.GetPrice
{
    public abstract class AbstractConvertToPurchaseBillGetPricePlugin : AbstractConvertPlugIn
    {
        /// <summary>The target bill's custom price dimensions (null: it has none).</summary>
        public PurCustomPriceCfg CurrentPurCustomPriceCfg { get; set; }

        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            GetPrice(e);
            GetDiscount(e);
            UpdateFieldValue(e);
        }

        public abstract void GetPrice(AfterConvertEventArgs e);

        public abstract void GetDiscount(AfterConvertEventArgs e);

        public abstract void UpdateFieldValue(AfterConvertEventArgs e);

        /// <summary>The price lookup of a bill's rows.</summary>
        public abstract PurPriceArgsPackage BuildPurPriceArgsPackage(DynamicObject billData, ExtendedDataEntity[] currentEntrys);
    }
}
