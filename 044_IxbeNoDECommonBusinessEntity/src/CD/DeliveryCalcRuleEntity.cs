/*
 * Declares an internal, empty class with no members or behaviour.
 */
namespace IxbeNo.DE.Common.BusinessEntity.CD
{
    class DeliveryCalcRuleEntity
    {
    }
}
