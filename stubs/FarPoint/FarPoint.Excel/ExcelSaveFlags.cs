// Stand-in for the FarPoint Spread grid component: how a workbook is saved as an Excel file.
using System;

namespace FarPoint.Excel
{
    [Flags]
    public enum ExcelSaveFlags
    {
        NoFlagsSet = 0,
        SaveAsViewed = 1
    }
}
