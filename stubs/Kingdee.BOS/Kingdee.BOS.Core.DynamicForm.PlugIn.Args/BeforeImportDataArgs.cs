// Stand-in for the host platform: raised before the rows read from an import file are imported.
using System;
using System.Data;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeImportDataArgs : CancelEventArgs
    {
        public BeforeImportDataArgs(DataSet dataSource)
        {
            DataSource = dataSource;
        }

        public DataSet DataSource { get; set; }
    }
}
