// Stand-in for the FarPoint Spread grid component: a workbook of sheets, saved as an Excel file
// (.xls when the path ends so, else .xlsx) with its values, spans, column widths and bold fonts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace FarPoint.Win.Spread
{
    /// <summary>
    /// A workbook made of a list of sheets, written to disk through NPOI with each sheet's cell
    /// values, bold fonts, spans and column widths.
    /// </summary>
    public class FpSpread
    {
        public FpSpread()
        {
            Sheets = new List<SheetView>();
        }

        public List<SheetView> Sheets { get; private set; }
        public SheetView ActiveSheet { get; set; }

        public void SaveExcel(string fileName)
        {
            SaveExcel(fileName, FarPoint.Excel.ExcelSaveFlags.NoFlagsSet);
        }

        public void SaveExcel(string fileName, FarPoint.Excel.ExcelSaveFlags flags)
        {
            // In this stub the flags are ignored and the file format follows the extension.
            // FarPoint's SaveExcel writes the older .xls format unless the UseOOXMLFormat flag is
            // given.
            IWorkbook book = fileName.EndsWith(".xls", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            int n = 0;
            foreach (SheetView view in Sheets)
            {
                n++;
                ISheet sheet = book.CreateSheet(string.IsNullOrEmpty(view.SheetName) ? "Sheet" + n : view.SheetName);
                ICellStyle bold = null;
                foreach (var c in view.AllCells.Where(c => c.Value.Value != null && !(c.Value.Value is DBNull)))
                {
                    IRow row = sheet.GetRow(c.Key.Item1) ?? sheet.CreateRow(c.Key.Item1);
                    ICell cell = row.CreateCell(c.Key.Item2);
                    object v = c.Value.Value;
                    if (v is IConvertible && !(v is string) && !(v is DateTime) && !(v is bool) && !(v is char)) cell.SetCellValue(Convert.ToDouble(v));
                    else cell.SetCellValue(Convert.ToString(v));
                    if (c.Value.Font != null && c.Value.Font.Bold)
                    {
                        if (bold == null)
                        {
                            bold = book.CreateCellStyle();
                            IFont f = book.CreateFont();
                            f.IsBold = true;
                            bold.SetFont(f);
                        }
                        cell.CellStyle = bold;
                    }
                }
                foreach (CellRange s in view.Spans)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(s.Row, s.Row + s.RowCount - 1, s.Column, s.Column + s.ColumnCount - 1));
                }
                foreach (var col in view.AllColumns)
                {
                    sheet.SetColumnWidth(col.Key, Math.Min(255 * 256, (int)(col.Value.Width * 256 / 7)));
                }
            }
            using (var stream = File.Create(fileName)) book.Write(stream);
        }
    }
}
