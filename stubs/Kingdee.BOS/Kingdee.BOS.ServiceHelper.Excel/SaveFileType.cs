// Stand-in for the host platform: the Excel formats an export is saved in (callers write them in two
// spellings; Excel is the .xls format).
namespace Kingdee.BOS.ServiceHelper.Excel
{
    public enum SaveFileType
    {
        XLS = 0,
        xls = 0,
        Excel = 0,
        XLSX = 1,
        xlsx = 1
    }
}
