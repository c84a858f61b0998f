// Stand-in for the platform maker's standard modules: the purchase module's price list check that
// each entry's auxiliary property value names only properties its material has enabled; the same
// rule as the supply chain's MaterialAuxPtyItemsValueValidator, under the price list's field names.
using Kingdee.BOS.Orm;
using IxbeNo.SCM.App.Validator;

namespace IxbeNo.SCM.App.Pur.ServicePlugIn.Validators
{
    public class PriceListAuxPtyItemsValueValidator : MaterialAuxPtyItemsValueValidator
    {
        /// <summary>The entry's material field (property name).</summary>
        public string MaterialPropertyName { get { return MaterialName; } set { MaterialName = value; } }
        /// <summary>The entry's auxiliary property value field (property name).</summary>
        public string AuxPtyPropertyName { get { return AuxPtyName; } set { AuxPtyName = value; } }
        /// <summary>The operation's options, as the plug-in hands them on.</summary>
        public OperateOption CurrentOption { get; set; }
    }
}
