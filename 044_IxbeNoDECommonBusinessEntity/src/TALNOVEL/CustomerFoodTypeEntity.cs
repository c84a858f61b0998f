/*
 * Holds a flat record linking a shop, a numbered and named type and a food item, with an order
 * number and an int FDelete field; it has no behaviour.
 */
using System;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    public class CustomerFoodTypeEntity
    {
        public int Id { get; set; }
        public String Number { get; set; }
        public int ShopID { get; set; }
        public String Name { get; set; }
        public int FoodID { get; set; }
        public string FoodNumber { get; set; }
        public int FOrderNumber { get; set; }
        public int FDelete { get; set; }
        public string GoodsCategoryNum { get; set; }
    }
}
