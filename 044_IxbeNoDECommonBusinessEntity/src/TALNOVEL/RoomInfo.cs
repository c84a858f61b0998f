/*
 * Describes a room by id, number, name and type number, tied to a shop by both ShopID and ShopNo,
 * plus an int FDelete field.
 */
namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    public class RoomInfo
    {
        public int RoomID { get; set; }
        /// <summary>
        /// 包房编号
        /// </summary> 
        public string RoomNo { get; set; }
        /// <summary>
        /// 包房名称
        /// </summary>
        public string RoomName { get; set; }

        public string RoomTypeNo { get; set; }

        public int ShopID { get; set; }

        public string ShopNo { get; set; }


        public int FDelete { get; set; }
    }
}
