/*
 * Declares one validation hook taking an entity, the platform's ValidateContext and an org id,
 * returning a bool.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IValidateCanSaleQtyService
    {
       bool ValidateCanSaleQty(Context ctx, ExtendedDataEntity dataEntity, ValidateContext validateContext, long orgId);
    }
}
