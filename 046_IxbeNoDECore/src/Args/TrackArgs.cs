/*
 * Holds the entry primary-key field name and the entry table name used for input tracking; the
 * constructor fills both, and either can be reassigned through its public setter.
 */
using System;

namespace IxbeNo.DE.Core.Args
{
    /// <summary>
    /// 输入追踪参数
    /// </summary>
    [Serializable]
    public class TrackArgs
    {
        /// <summary>
        /// 当前单据体分录主键字段名
        /// </summary>
        public string EntryIdFieldName { get; set; }
        /// <summary>
        /// 如使用不同标识主键，当前单据体分录表名
        /// </summary>
        public string TableName { get; set; }

        public TrackArgs(string entryIdFieldName, string tableName)
        {
            EntryIdFieldName = entryIdFieldName;
            TableName = tableName;
        }
    }
}
