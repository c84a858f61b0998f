/*
 * Enumerates export file formats, with XLSX as 0 and XLS as 1.
 */
using System.ComponentModel;

namespace IxbeNo.DE.ServiceHelper
{
    [Description("导出文件类型")]
    public enum SaveFileType
    {
        XLSX = 0,
        XLS = 1
    }
}
