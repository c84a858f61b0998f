// Stand-in for the host platform: raised to check the bills read from an import file.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class VerifyImportDataArgs : EventArgs
    {
        public VerifyImportDataArgs(DynamicObject[] dataEntities)
        {
            DataEntities = dataEntities;
        }

        public DynamicObject[] DataEntities { get; private set; }
    }
}
