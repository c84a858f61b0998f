// Stand-in for the host platform: the bills a save operation is about to write.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    public class BeforeDoSaveExecuteEventArgs : EventArgs
    {
        public BeforeDoSaveExecuteEventArgs(DynamicObject[] dataEntities)
        {
            DataEntities = dataEntities;
        }

        public DynamicObject[] DataEntities { get; private set; }
    }
}
