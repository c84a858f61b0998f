// Stand-in for the host platform: raised after an entry row is made.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class CreateNewEntryEventArgs : EventArgs
    {
        public CreateNewEntryEventArgs(Kingdee.BOS.Core.Metadata.EntityElement.Entity entity, int row)
        {
            Entity = entity;
            Row = row;
        }

        public Kingdee.BOS.Core.Metadata.EntityElement.Entity Entity { get; set; }
        public int Row { get; set; }
    }
}
