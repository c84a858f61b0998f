// Stand-in for the host platform: raised before an entry row is made; cancelling it keeps the row out.
using System;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeCreateNewEntryEventArgs : CancelEventArgs
    {
        public BeforeCreateNewEntryEventArgs(Entity entity)
        {
            Entity = entity;
        }

        public Entity Entity { get; private set; }
    }
}
