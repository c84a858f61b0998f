namespace IxbeNo.DE.Core
{
    /// <summary>
    /// The stock count templet's type (T_TALNOVEL_StkCountTemplet.FTempletType): daily, weekly and monthly
    /// counts of the materials marked so in T_DEBD_MaterialDining, and 4 the temporary (custom) count.
    /// </summary>
    public enum StockCountType
    {
        Day = 1,
        Week = 2,
        Month = 3,
        Custom = 4
    }
}
