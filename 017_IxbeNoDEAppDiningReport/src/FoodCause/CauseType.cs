/*
 * Two enums list cause kinds, and only CauseType adds an All value.
 */
namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    public enum CauseType
    {
        Cancel,
        Free,
        All
    }

    public enum CauseType_New
    {
        Cancel,
        Free
    }
}
