// Stand-in for the host platform: what an interaction shows: its prompt form and the model of a
// message list form.
using System;

namespace Kingdee.BOS.Core.Interaction
{
    public class InteractionContext
    {
        public string InteractionFormId { get; set; }
        /// <summary>The question in a line, as a message shows it.</summary>
        public string SimpleMessage { get; set; }
        public K3DisplayerModel K3DisplayerModel { get; set; }
        /// <summary>The options of the operation that asked (with the interactions already answered).</summary>
        public Kingdee.BOS.Orm.OperateOption Option { get; set; }
        /// <summary>Whether the user is asked (a prompt form shown).</summary>
        public bool IsInteractive { get; set; }
    }
}
