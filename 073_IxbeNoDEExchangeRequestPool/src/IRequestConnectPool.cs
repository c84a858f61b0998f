/*
 * Contract for a pool that lends out request ids bound to a user key and a request type, takes
 * them back, and checks whether an id belongs to a given pair.
 */
namespace IxbeNo.DE.Exchange.RequestPool
{
    public interface IRequestConnectPool
    {
        string PopRequestConnect(string userKey, string requestType);

        void PushRequestConnect(string requestConId);

        /// <summary>
        /// 检查requestConId与userKey、requestType是否生成为同一组,如果为不同组,则返回假
        /// </summary>
        bool CheckRequestConnect(string requestConId, string userKey, string requestType);
    }
}
