/*
 * Food-safety log using LogBase's default folder and daily file naming unchanged.
 */
namespace IxbeNo.DE.Log
{
    /// <summary>
    /// 食品安全
    /// </summary>
    public class FoodLog : LogBase
    {
        public FoodLog(string logPath, string logName) : base(logPath, logName)
        {

        }
    }
}
