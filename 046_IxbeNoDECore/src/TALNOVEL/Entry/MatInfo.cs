/*
 * Holds the four ids that identify a stock position, plus a base quantity, and compares itself to
 * another set of ids by value.
 */
namespace IxbeNo.DE.Core.TALNOVEL.Entry
{
    public class MatInfo
    {

        public long StockId { get; set;}
        public long FoodId { get; set;}
        public long CombineId { get; set;}
        public long MaterialId { get; set;}

        /// <summary>
        /// The constructor does not set this, so it starts at 0 until assigned.
        /// </summary>
        public decimal BaseQty { get; set; }

        public MatInfo(long stockId, long foodId, long combineId, long materialId)
        {
            this.StockId = stockId;
            this.FoodId = foodId;
            this.CombineId = combineId;
            this.MaterialId = materialId;
        }

        /// <summary>
        /// Returns true only when all four ids are equal. The arguments follow the constructor's
        /// order, so swapping two long arguments still compiles but compares the wrong fields.
        /// </summary>
        public bool EqualityComparer(long stockId, long foodId, long combineId, long materialId)
        {
            if (this.MaterialId.Equals(materialId))
            {
                if (this.FoodId.Equals(foodId)){
                    if (this.CombineId.Equals(combineId))
                    {
                        if (this.StockId.Equals(stockId))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


    }
}
