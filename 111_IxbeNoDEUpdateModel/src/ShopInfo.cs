/*
 * Pairs a shop id with a shop name through plain get/set properties over private fields.
 */
namespace IxbeNo.DE.Update.Model
{
    public   class ShopInfo
    {
        /// <summary>
        /// Values default to 0 for the id and null for the name until assigned.
        /// </summary>
        private int _shopid=0;
        /// <summary>
        /// 店ID
        /// </summary>
        public int ShopID
        {
            get { return _shopid; }
            set { _shopid = value; }
        }
        private string _shopname=null;
        /// <summary>
        /// 店名
        /// </summary>
        public string ShopName
        {
            get { return _shopname; }
            set { _shopname = value; }
        }

    }
}
