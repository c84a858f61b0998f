/*
 * A generic key/value pair returned to the POS client; the constructor sets both properties.
 */
namespace IxbeNo.DE.Exchange.Area.Pos
{
    /// <summary>
    /// 返回给Pos客户端的一对值，如：表名和最大编号
    /// </summary>
    public class PgClient<TKey, TValue>
    {
        public TKey Key { get; set; }

        public TValue Value { get; set; }

        public PgClient(TKey key, TValue value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
