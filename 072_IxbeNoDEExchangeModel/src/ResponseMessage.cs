using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Exchange.Model
{
    public class ResponseMessage
    {
        public int ReturnCode;

        public string Message;

        public object Data;

        /// <summary>
        /// Set when the object is constructed, not when the response is sent. Local server time,
        /// not UTC.
        /// </summary>
        public DateTime time = DateTime.Now;

    }

    /// <summary>
    /// 数据泛型
    /// </summary>
    public class ResponseMessage<T>
    {
        public ResponseMessage()
        {
            // Data starts as an empty list rather than null, so callers can add to it without
            // checking first.
            Data = new List<T>();
        }
        /// <summary>
        /// 返回代码
        /// </summary>
        public int ReturnCode;

        /// <summary>
        /// 消息
        /// </summary>
        public string Message;

        /// <summary>
        /// 数据
        /// </summary>
        public List<T> Data;
        /// <summary>
        /// 服务器当前时间
        /// </summary>
        public DateTime time = DateTime.Now;
        /// <summary>
        /// 用于在POS端发起数据更新请求时，同步版本
        /// </summary>
        public long RowVersion;
    }
}
