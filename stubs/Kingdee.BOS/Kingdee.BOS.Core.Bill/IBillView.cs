// Stand-in for the host platform: a bill form as a plug-in sees it.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Bill
{
    public interface IBillView : IDynamicFormView
    {
        /// <summary>The kind of client the bill is shown in.</summary>
        Kingdee.BOS.ClientType ClientType { get; }
        /// <summary>Releases the network control (concurrent edit locks) the view took; the stand-in takes none.</summary>
        void CommitNetworkCtrl();
    }
}
