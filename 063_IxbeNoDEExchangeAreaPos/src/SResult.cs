/*
 * A generic status/data pair returned to the POS client; the constructor sets both properties.
 */
namespace IxbeNo.DE.Exchange.Area.Pos
{
    /// <summary>
    /// 返回给Pos客户端的结果：状态和数据（成功时为列表，失败时为消息）
    /// </summary>
    public class SResult<TStatus, TData>
    {
        public TStatus Status { get; set; }

        public TData Data { get; set; }

        public SResult(TStatus status, TData data)
        {
            this.Status = status;
            this.Data = data;
        }
    }
}
