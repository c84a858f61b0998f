/*
 * Carries one string item value and two decimal amounts, without logic.
 */
namespace IxbeNo.DE.GM.Business.PlugIn
{
    public class CostIndex
    {
        public string FItem { get; set; }

        public decimal FOldCostAmount { get; set; }

        public decimal FNewCostAmount { get; set; }
    }
}
