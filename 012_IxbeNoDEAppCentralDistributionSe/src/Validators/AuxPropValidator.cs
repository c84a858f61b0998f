/*
 * Validate has an empty body, so this validator never adds an error.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    public class AuxPropValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
        }
    }
}
