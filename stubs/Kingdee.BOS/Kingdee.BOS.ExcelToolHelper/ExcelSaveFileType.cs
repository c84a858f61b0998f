// Stand-in for the host platform: the kinds of file an export is saved as.
namespace Kingdee.BOS.ExcelToolHelper
{
    public enum ExcelSaveFileType
    {
        BK4 = 0,
        RTF = 1,
        Xls = 2,
        xls = 2
    }
}
