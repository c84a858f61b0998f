// Stand-in for the host platform: locks between users' sessions on a business object's operation,
// through the network control service (Kingdee.BOS.Host.PlatformNetworkCtrlService).
using System.Linq;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.NetworkCtrl;

namespace Kingdee.BOS.ServiceHelper
{
    public static class NetworkCtrlServiceHelper
    {
        /// <summary>The control of a business object's operation of one kind; made (started) when none
        /// is recorded yet.</summary>
        public static NetworkCtrlObject GetNetCtrl(Context ctx, string objectId, NetworkCtrlType type, string operationId)
        {
            var service = Kingdee.BOS.App.ServiceHelper.GetService<INetworkCtrlService>();
            string filter = string.Format("FMETAOBJECTID = '{0}' AND FTYPE = {1} AND FOPERATIONID = '{2}'",
                objectId.Replace("'", "''"), (int)type, operationId.Replace("'", "''"));
            NetworkCtrlObject ctrl = service.GetNetCtrlList(ctx, filter).FirstOrDefault();
            if (ctrl != null) return ctrl;
            return service.AddNetCtrlObj(ctx, new NetworkCtrlObject
            {
                NetCtrlName = new LocaleValue(objectId),
                Type = type,
                NetCtrlNumber = objectId + "_" + operationId,
                OperationId = operationId,
                Description = new LocaleValue(string.Empty),
                IsDefault = true,
                Start = true,
                MetaObjectId = objectId,
            });
        }

        public static NetworkCtrlResult BeginNetCtrl(Context ctx, NetworkCtrlObject ctrl, NetWorkRunTimeParam param)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<INetworkCtrlService>().BeginNetCtrl(ctx, ctrl, param);
        }

        public static void CommitNetCtrl(Context ctx, NetworkCtrlResult result)
        {
            Kingdee.BOS.App.ServiceHelper.GetService<INetworkCtrlService>().CommitNetCtrl(ctx, result);
        }

        /// <summary>The control of the given number; made (started) when none is recorded yet.</summary>
        public static NetworkCtrlObject AddNetCtrlObj(Context ctx, LocaleValue name, string objectId, string number, NetworkCtrlType type, string operationId, string description, bool isDefault, bool start)
        {
            var service = Kingdee.BOS.App.ServiceHelper.GetService<INetworkCtrlService>();
            NetworkCtrlObject ctrl = service.GetNetCtrlList(ctx, string.Format("FNUMBER = '{0}'", number.Replace("'", "''"))).FirstOrDefault();
            if (ctrl != null) return ctrl;
            return service.AddNetCtrlObj(ctx, new NetworkCtrlObject
            {
                NetCtrlName = name,
                Type = type,
                NetCtrlNumber = number,
                OperationId = operationId,
                Description = new LocaleValue(description),
                IsDefault = isDefault,
                Start = start,
                MetaObjectId = objectId,
            });
        }

        /// <summary>Makes two controls exclude each other. The stand-in's locks already exclude a
        /// control from itself, the only pair the product makes; other pairs are not kept.</summary>
        public static void AddMutexNetCtrlObj(Context ctx, string ctrlId, string mutexCtrlId)
        {
        }

        public static System.Collections.Generic.List<NetworkCtrlObject> GetNetCtrlList(Context ctx, string filter)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<INetworkCtrlService>().GetNetCtrlList(ctx, filter).ToList();
        }

        /// <summary>Takes a lock for each business object of the list, one result each.</summary>
        public static System.Collections.Generic.List<NetworkCtrlResult> BatchBeginNetCtrl(Context ctx, NetworkCtrlObject ctrl, System.Collections.Generic.List<NetWorkRunTimeParam> paras, bool isOnlyRead)
        {
            return paras.Select(p => BeginNetCtrl(ctx, ctrl, p)).ToList();
        }

        /// <summary>Releases every lock of the list (none when it is null).</summary>
        public static void BatchCommitNetCtrl(Context ctx, System.Collections.Generic.List<NetworkCtrlResult> results)
        {
            if (results == null) return;
            foreach (NetworkCtrlResult r in results) CommitNetCtrl(ctx, r);
        }
    }
}
