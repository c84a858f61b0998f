/*
 * Declares a plain interface, with no WCF attributes, whose one parameterless operation returns an
 * untyped object.
 */
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.Contracts.Mobile
{
    public interface IWeChatBusinessService
    {
        object ExecuteService();
    }
}
