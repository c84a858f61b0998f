// Stand-in for the host platform: looks up the tax rule for a bill's conditions. Tax rules are set up
// in the platform's tax module, which the stand-in host has not: no rule matches, so the result
// has no default rate and no default combination (callers keep the row's values).
using Kingdee.BOS;

namespace Kingdee.BOS.Business.Bill.Service.Tax
{
    public class TaxService
    {
        public TaxRuleResult GetTaxRuleResult(TaxRuleConditionParam param, Context ctx)
        {
            return new TaxRuleResult();
        }
    }
}
