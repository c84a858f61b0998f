/*
 * Carries the page index and page size of a paging request as event data, defaulting to page 1 and
 * 10 items per page.
 */
using System;

namespace IxbeNo.DE.Update.ServerManage.CustomControl
{   
	/// <summary>
    /// 自定义事件参数对象
    /// </summary>
    public class PageChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 当前请求的页序号
        /// </summary>
        private int pageIndex = 1;
        
        /// <summary>
        /// No range check is made, so zero or negative values are stored as given.
        /// </summary>
        public virtual int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        /// <summary>
        /// 当前请求的页码大小
        /// </summary>
        private int pageSize = 10;
        
        public virtual int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }
    }
}
