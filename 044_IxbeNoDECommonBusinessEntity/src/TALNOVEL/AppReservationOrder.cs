using System.Collections.Generic;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// 组织营业预定管理的要用到的类
    /// </summary>
    
    public class ReservationOrder
    {
        /// <summary>
        /// RoomIds starts empty so rooms can be added at once; Foods is not created and stays null
        /// until set.
        /// </summary>
        public ReservationOrder()
        {
            // Creates the room list.
            RoomIds = new List<int>();
        }
        /// <summary>
        /// 预定ID
        /// </summary>
        public int FID { get; set; }

        /// <summary>
        /// 预定单号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// Number of guests.
        /// </summary>
        public int CustomerCount { get; set; }

        /// <summary>
        /// Meal date as a string.
        /// </summary>
        public string MealDate { get; set; }

        /// <summary>
        /// 预定客户名称
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 预定人电话
        /// </summary>
        public string PhoneNo { get; set; }

        /// <summary>
        /// 预定备注
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 预定类型
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// 预定状态（预订，结束，就诊）
        /// </summary>
        public string OrderStatus { get; set; }

        /// <summary>
        /// 预定操作人
        /// </summary>
        public int CreatorId { get; set; }

        /// <summary>
        /// 预定创建时间
        /// </summary>
        public string CreateDate { get; set; }

        /// <summary>
        /// 包房Id
        /// </summary>
        public List<int> RoomIds { get; set; }
        /// <summary>
        /// 宴会类型名称
        /// </summary>
        public string FeastTypeName { get; set; }
        /// <summary>
        /// 宴会名称
        /// </summary>
        public string FeastName { get; set; }

        /// <summary>
        /// 宴会ID
        /// </summary>
        public int FeastID { get; set; }

        /// <summary>
        /// 预订桌台数
        /// </summary>
        public int ReserveDeskCount { get; set; }
        /// <summary>
        /// 预备桌台数
        /// </summary>
        public int PreDeskCount { get; set; }

        /// <summary>
        /// 预定金额
        /// </summary>
        public double ReserveAmt { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public double OrderAmt { get; set; }
        /// <summary>
        /// 预点菜品
        /// </summary>
        public List<ReserveFeastFood> Foods { get; set; }
    }

    /// <summary>
    /// 宴会预点菜品
    /// </summary>
    public class ReserveFeastFood
    {
        /// <summary>
        /// 菜品ID
        /// </summary>
        public int FoodId { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string FoodName { get; set; }
        /// <summary>
        /// 菜品价格
        /// </summary>
        public double FoodPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public double FQty { get; set; }
    }
}
