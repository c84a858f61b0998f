/*
 * Writes a three-row sheet with NPOI to a uniquely named temporary .xlsx, imports it through
 * ExcelHelper.ImportExcelFilePath and checks that the first row becomes the column names while
 * only the other two rows become data. The finally block deletes the file whether or not the
 * assertions pass.
 */
using System;
using System.Data;
using System.IO;
using IxbeNo.DE.Utils;
using NPOI.XSSF.UserModel;
using Xunit;

namespace IxbeNo.DE.Tests
{
    public class ExcelImportTests
    {
        [Fact]
        public void HeaderRowNamesTheColumnsAndIsNotADataRow()
        {
            string path = Path.Combine(Path.GetTempPath(), "utils-import-" + Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("Goods");
            string[][] cells = { new[] { "Name", "Qty" }, new[] { "Rice", "12" }, new[] { "Tea", "3" } };
            for (int r = 0; r < cells.Length; r++)
                for (int c = 0; c < 2; c++) (sheet.GetRow(r) ?? sheet.CreateRow(r)).CreateCell(c).SetCellValue(cells[r][c]);
            using (var stream = File.Create(path)) book.Write(stream);

            try
            {
                DataTable table = ExcelHelper.ImportExcelFilePath(path);
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal("Rice", table.Rows[0]["Name"]);
                // Every cell was written as a string, so Qty comes back as the text "3" and not as
                // a number.
                Assert.Equal("3", table.Rows[1]["Qty"]);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
