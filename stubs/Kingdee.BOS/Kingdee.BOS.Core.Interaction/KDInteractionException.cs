// Stand-in for the host platform: thrown by an operation's check to ask the user (a prompt form with
// the model it shows); the operation stops, and the user's answer runs it again with the
// interaction's flag set in its options.
using System;

namespace Kingdee.BOS.Core.Interaction
{
    public class KDInteractionException : KDException
    {
        public KDInteractionException(string interactionName) : base(interactionName, interactionName)
        {
            InteractionContext = new InteractionContext();
        }

        /// <summary>Asked by an operation run with these options.</summary>
        public KDInteractionException(Kingdee.BOS.Orm.OperateOption option, string interactionName) : this(interactionName)
        {
            InteractionContext.Option = option;
        }

        public InteractionContext InteractionContext { get; private set; }
    }
}
