/*
 * Declares one call that turns a query entity into estimated sales items; it carries no service
 * attributes.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts
{
    public interface IBigDataModelService
    {
        List<EstimateSalesItem> BigDataEstimateAmountModel(Context ctx, QureyBigDataModelBodyEntity queryEntity);

    }
}
