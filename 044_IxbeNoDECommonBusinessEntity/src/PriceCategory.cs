/*
 * Wraps a DynamicObject as a typed PriceCategory view that a DynamicObject converts to implicitly.
 */
using Kingdee.BOS.Orm.DataEntity;


namespace IxbeNo.DE.Common.BusinessEntity
{
    public class PriceCategory : DynamicObjectView
    {
        public PriceCategory(DynamicObject obj) : base(obj)
        {

        }

        public static implicit operator PriceCategory(DynamicObject obj)
        {
            // Null input yields null, not a wrapper around null.
            if (obj == null)
                return null;
            return new PriceCategory(obj);
        }

     }
}
