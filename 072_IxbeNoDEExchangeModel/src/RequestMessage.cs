/*
 * RequestMessage<T> wraps a typed payload with a user key, task ID, locale ID, page size, request
 * type, post time, row version and database ID. PostRequest carries an untyped object payload with
 * the same header fields, minus the task ID, page size and row version.
 */
using System;

namespace IxbeNo.DE.Exchange.Model
{
    public class RequestMessage<T>
    {
        public string UserKey;

        public int task_Id;

        /// <summary>
        /// Defaults to 2052 unless the sender sets it; PostRequest uses the same default.
        /// </summary>
        public int LocaleId = 2052;

        public T Data;

        /// <summary>
        /// Defaults to 5000 when the sender does not set it.
        /// </summary>
        public int pageSize = 5000;

        public string requestType;

        public DateTime postTime;

        /// <summary>
        /// 用于在POS端发起数据更新请求时，同步版本
        /// </summary>
        public long RowVersion;

        /// <summary>
        /// POS端更新数据库ID，用于版本同步
        /// </summary>
        public string CloudDBId;
    }

    public class PostRequest
    {
        public string UserKey;

        public int LocaleId = 2052;

        public object Data;

        public string requestType;

        public DateTime postTime;

        /// <summary>
        /// POS端更新数据库ID，用于版本同步
        /// </summary>
        public string CloudDBId;
    }
}
