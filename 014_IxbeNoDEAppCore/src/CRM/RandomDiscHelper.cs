/*
 * Picks a discount rate for a discount scheme by weighted random choice. GetRandomSettins loads
 * the scheme's rate rows scaled to integers, and CalculateDiscRate lays their weights end to end
 * as cumulative bands. It then draws a number to pick a band and draws again inside that band's
 * low–up range. All random numbers come from one shared Random guarded by a lock, and an empty
 * scheme or any failure yields 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 随机折扣计算工具类
    /// </summary>
    internal sealed class RandomDiscHelper
    {
        
        private const int modulus = 1000;
        /// <summary>
        /// Divisor that undoes the ×10 applied to FDiscRateLow and FDiscRateUp on load, so a stored
        /// 8.5 read as 85 comes back as 8.5.
        /// </summary>
        private const int rangeModulus = 10;
        public static readonly RandomDiscHelper Instance = new RandomDiscHelper();
        /// <summary>
        /// Random is not thread-safe, so every Next call on this shared instance is made while
        /// holding lockobj.
        /// </summary>
        private static readonly Random randomGenerator = new Random();
        private static readonly object lockobj = new object();

        /// <summary>
        /// 私有构造函数，确保RandomDiscHelper实例在程序整个生命周期中只存在一个。
        /// </summary>        
        private RandomDiscHelper() { }

        /// <summary>
        /// 动态生成一个在给定范围中的随机数
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private static int GetRandomNumber(int min, int max)
        {
            int result;
            lock (lockobj)
            {
                // The upper bound is exclusive: Next(1, 100000) yields 1..99999, and Next(85, 95)
                // yields 85..94.
                result = randomGenerator.Next(min, max);
            }
            return result;
        }

        /// <summary>
        /// 计算随机折扣
        /// </summary>
        /// <returns></returns>
        public decimal CalculateDiscRate(Context ctx, int FDPSID)
        {
            // 100 is returned for an empty scheme, an FDPSID of zero or less, a low bound above
            // the up bound, and any exception.
            decimal result = new decimal(100);
            List<RandomDiscEntry> entrys = GetRandomSettins(ctx, FDPSID);
            if (entrys.Count <= 0) return result;

            try
            {
                #region 随机折扣计算

                //定义n个概率段的左右区间的列表
                List<int> lstRandomRate = new List<int>();
                int cumulativeRate = 0;
                for (int i = 0; i < entrys.Count; i++)
                {
                    // Each weight arrives multiplied by 1000 and is truncated to int; stored
                    // weights 60 and 40 give bands ending at 60000 and 100000.
                    cumulativeRate += (int)entrys[i].FRandomRate;
                    lstRandomRate.Add(cumulativeRate);
                }

                //得到一个1~100000以内的随机数（这个随机数表明了n个会员折扣概率段里，需要随机生成的哪个会员折扣）
                int randomInt = GetRandomNumber(1, 100000);           

                //查询随机数所在的折扣区间下标位置，匹配折扣
                int indexNum = lstRandomRate.FindIndex(t => t >= randomInt);
                // The first band whose cumulative end is at least the draw wins: with ends 60000
                // and 100000, a draw of 60000 picks entry 0 and 60001 picks entry 1. If the
                // weights sum below the draw, FindIndex gives -1, ElementAt throws and the catch
                // returns 100.
                RandomDiscEntry entry = entrys.ElementAt(indexNum);
                //判断折扣区间的上下限值是否一样
                if (entry.FDiscRateLow == entry.FDiscRateUp)
                {
                    // Equal bounds give a fixed rate: 90 becomes 9.0, and the int cast drops
                    // anything past one decimal place (85.5 becomes 8.5).
                    result = ((decimal)(int)entry.FDiscRateLow) / rangeModulus;
                }
                else if (entry.FDiscRateLow < entry.FDiscRateUp)
                {
                    //得到折扣率区间里随机的一个值
                    int discNum = GetRandomNumber((int)entry.FDiscRateLow, (int)entry.FDiscRateUp);
                    // Range case: bounds 85 and 95 yield 8.5 through 9.4, because the up bound
                    // itself is never drawn.
                    result = ((decimal)discNum) / rangeModulus;
                }

                #endregion
            }
            catch(Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error("CY_RandomDiscError", "Get random discount error.", ex);
                result = new decimal(100);
            }

            return result;
        }

        /// <summary>
        /// 读取折扣方案变量
        /// </summary>
        /// <returns></returns>
        private List<RandomDiscEntry> GetRandomSettins(Context ctx, int FID)
        {
            List<RandomDiscEntry> result = new List<RandomDiscEntry>();
            // A non-positive scheme id skips the query and returns an empty list.
            if (FID <= 0) return result;
            
            // Rows ascend by low bound, which fixes the order of the cumulative bands.
            var sql = string.Format(@"/*dialect*/ select FId, FEntryID, FDiscRateLow, FDiscRateUp, FRandomRate
								from T_CRM_DiscPrefSchemeRate where FID={0} order by FDISCRATELOW", FID);
			var tmpdyns = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sql);
			if (tmpdyns.Count <= 0) return result;

            foreach (var dyn in tmpdyns)
            {
                RandomDiscEntry re = new RandomDiscEntry();
                re.FID = Convert.ToInt32(dyn["FId"]);
                re.FEntryID = Convert.ToInt32(dyn["FEntryID"]);
                // Bounds are scaled by 10 and weights by 1000, so one decimal place of a bound and
                // three of a weight survive the int casts in CalculateDiscRate.
                re.FDiscRateLow = Convert.ToDecimal(dyn["FDiscRateLow"]) * 10;
                re.FDiscRateUp = Convert.ToDecimal(dyn["FDiscRateUp"]) * 10;
                re.FRandomRate = Convert.ToDecimal(dyn["FRandomRate"]) * 1000;
                result.Add(re);
            }


            return result;
        }
    }

    internal class RandomDiscEntry
    {        
        public int FID { get; set; }        
        public int FEntryID { get; set; }   
        public decimal FDiscRateLow { get; set; }        
        public decimal FDiscRateUp { get; set; }     
        public decimal FRandomRate { get; set; }    
    }
}
