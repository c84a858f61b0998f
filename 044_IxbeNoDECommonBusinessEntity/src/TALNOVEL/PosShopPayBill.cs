/*
 * One shop payment row with a shop id, a DateTime SHOPDAY, string ids and bill numbers, an int
 * JSFSFID, a decimal ORGAMT and a DateTime DONETIME.
 */
using System;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    public class PosShopPayBill
    {
        public int FSHOPID { get; set; }
        public DateTime SHOPDAY { get; set; }
        public string ENTITYID { get; set; }
        public string FTRADENO { get; set; }
        public int JSFSFID { get; set; }
        public string FBILLNO { get; set; }
        public decimal ORGAMT { get; set; }
        public DateTime DONETIME { get; set; }
    }
}
