/*
 * Holds one purchase order line: long ids, string names and units, and decimal Price, Qty and Amt.
 */
namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    public class t_scm_purchaseorderdetail
    {
        public long ERPOrderDetailID
        {
            get;
            set;
        }
        public long PurOrderID
        {
            get;
            set;
        }
        public long MaterialID
        {
            get;
            set;
        }
        public string MaterialName
        {
            get;
            set;
        }
        public string FMode
        {
            get;
            set;
        }
        public string UnitName
        {
            get;
            set;
        }
        public decimal Price
        {
            get;
            set;
        }
        public decimal Qty
        {
            get;
            set;
        }
        /// <summary>
        /// Amt is set on its own. Nothing here derives it from Price and Qty.
        /// </summary>
        public decimal Amt
        {
            get;
            set;
        }
    }
}
