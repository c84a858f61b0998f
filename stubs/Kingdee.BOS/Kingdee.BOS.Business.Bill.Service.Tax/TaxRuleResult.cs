// Stand-in for the host platform: what a tax rule gives: the default tax rate (an entity with its
// TaxRate) and the default tax combination's id.
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Business.Bill.Service.Tax
{
    public class TaxRuleResult
    {
        public DynamicObject DefaultValue { get; set; }

        public long DefaultMixId { get; set; }
    }
}
