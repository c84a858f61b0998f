// Stand-in for the host platform: the network control service.
using System.Collections.Generic;
using Kingdee.BOS.Core.NetworkCtrl;

namespace Kingdee.BOS.Contracts
{
    public interface INetworkCtrlService
    {
        List<NetworkCtrlObject> GetNetCtrlList(Context ctx, string filter);
        NetworkCtrlObject AddNetCtrlObj(Context ctx, NetworkCtrlObject obj);
        NetworkCtrlResult BeginNetCtrl(Context ctx, NetworkCtrlObject obj, NetWorkRunTimeParam para);
        void CommitNetCtrl(Context ctx, NetworkCtrlResult result);
    }
}
