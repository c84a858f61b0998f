/*
 * Holds one page of results: its items, the total item count across pages and the current page
 * number.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Command
{
    public class Page<T> where T : class
    {
        public Page()
        {
            // Starts as an empty list rather than null.
            this.lists = new List<T>();
        }
        /// <summary>
        /// 数据总数
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>
        /// 数据结果集
        /// </summary>
        public List<T> lists { get; set; }
        /// <summary>
        /// 当前页码
        /// </summary>
        public int currentPage { get; set; }
    }
}
