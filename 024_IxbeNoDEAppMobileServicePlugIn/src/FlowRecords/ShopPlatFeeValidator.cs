/*
 * Adds no checks of its own, so all audit validation comes from AbstractFlowAuditValidator.
 */
namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    public class ShopPlatFeeValidator : AbstractFlowAuditValidator
    {
    }
}
