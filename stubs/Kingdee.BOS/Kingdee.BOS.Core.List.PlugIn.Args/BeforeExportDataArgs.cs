// Stand-in for the host platform: raised before a list is exported: the export's columns (Headers), which
// a plug-in may change or add to; it may cancel the export.
using System;
using System.Collections.Generic;
using Kingdee.BOS.ExcelToolHelper;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class BeforeExportDataArgs : Kingdee.BOS.Core.DynamicForm.PlugIn.Args.CancelEventArgs
    {
        public List<ExcelField> Headers { get; } = new List<ExcelField>();
    }
}
