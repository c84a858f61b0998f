/*
 * Two mutable generic holders pair a key with one value or with three values. Each constructor
 * stores its arguments unchanged, and every property can still be set afterwards.
 */
namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 返回给接触点的一对值
    /// </summary>
    public class BoKeyValue<TKey, TValue>
    {
        public BoKeyValue(TKey key, TValue value)
        {
            this.Key = key;
            this.Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }

    /// <summary>
    /// 返回给接触点的一个键与三个值
    /// </summary>
    public class BtKeyValue<TKey, TValue, TValue2, TValue3>
    {
        /// <summary>
        /// The values keep their constructor order: value, value2 and value3 go to Value, Value2
        /// and Value3. Each of the four type parameters is independent, so any mix of types can be
        /// carried.
        /// </summary>
        public BtKeyValue(TKey key, TValue value, TValue2 value2, TValue3 value3)
        {
            this.Key = key;
            this.Value = value;
            this.Value2 = value2;
            this.Value3 = value3;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }

        public TValue2 Value2 { get; set; }

        public TValue3 Value3 { get; set; }
    }
}
