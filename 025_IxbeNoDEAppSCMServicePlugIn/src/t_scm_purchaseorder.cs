/*
 * Holds one purchase order header as a plain data object. Ids are longs, and every other value,
 * including dates and status, is a string. There is no behaviour or validation.
 */
namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    /// <summary>
    /// Only auto-properties with public setters. Values, including null strings, are kept exactly
    /// as assigned.
    /// </summary>
    public class t_scm_purchaseorder
    {
        public long ERPOrderID
        {
            get;
            set;
        }
        public long RestauMchID
        {
            get;
            set;
        }
        public string RestauProductNo
        {
            get;
            set;
        }
        public long SupplierMchID
        {
            get;
            set;
        }
        public string FBillNo
        {
            get;
            set;
        }
        public string ProviderName
        {
            get;
            set;
        }
        /// <summary>
        /// Order and delivery dates are plain strings, so nothing here parses or checks their
        /// format.
        /// </summary>
        public string OrderDate
        {
            get;
            set;
        }
        public string DeliveryDate
        {
            get;
            set;
        }
        public string RestauContact
        {
            get;
            set;
        }
        public string PurchaseContact
        {
            get;
            set;
        }
        public string PurchasePhoneno
        {
            get;
            set;
        }
        public string ShopAddr
        {
            get;
            set;
        }
        public string OrderStatus
        {
            get;
            set;
        }
        public string ERPurl
        {
            get;
            set;
        }
    }
}
