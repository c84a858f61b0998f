/*
 * Body of a batch template message request: action_name is fixed to "msg_push" by the constructor,
 * and data holds the caller's payload.
 */
namespace IxbeNo.DE.Core.O2O
{
    /// <summary>
    /// 批量发送模板消息（分期付款）的请求体：请求类型与消息数据。
    /// </summary>
    public class TemplateSendData_Batch<T>
    {
        public TemplateSendData_Batch(T data)
        {
            this.action_name = "msg_push";
            this.data = data;
        }

        public string action_name { get; set; }

        public T data { get; set; }
    }
}
