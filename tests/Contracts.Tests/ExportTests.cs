/*
 * Checks that a field list and a data table come out as an Excel file with the expected layout.
 * Each test builds ExcelField headers and drives ExcelOperation through begin, add sheet, headers,
 * optional data and end, in that order. It writes to a unique temp file, reads the file back with
 * NPOI's XSSFWorkbook and asserts merged regions, cell text and values. The first test checks
 * grouped headers merged across and down, with data rows placed by header order. The second checks
 * that headers started below a title row keep their two levels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Kingdee.BOS.ExcelToolHelper;
using IxbeNo.DE.ServiceHelper;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Contracts.Tests
{
    /// <summary>108's Excel export (ExcelOperation): grouped headers merged down and across, data
    /// rows below them in header order, saved as a workbook.</summary>
    public class ExportTests
    {
        [Fact]
        public void GroupedHeadersAreMergedAndRowsFollowInHeaderOrder()
        {
            // Lunch and Dinner share the prefix group "Meals", so that caption should span both
            // columns in the first header row. Total has no group, so its caption fills both
            // header rows of its column.
            var fields = new List<ExcelField>
            {
                new ExcelField { Caption = "Lunch", FieldName = "FLUNCH", Width = 80, Profix = new List<string> { "Meals" } },
                new ExcelField { Caption = "Dinner", FieldName = "FDINNER", Width = 80, Profix = new List<string> { "Meals" } },
                new ExcelField { Caption = "Total", FieldName = "FTOTAL", Width = 120 },
            };
            // The table holds FTOTAL before FLUNCH and has no FDINNER column, so columns must be
            // matched by field name rather than by position.
            var table = new DataTable("Plan");
            table.Columns.Add("FTOTAL", typeof(decimal));
            table.Columns.Add("FLUNCH", typeof(decimal));
            table.Rows.Add(30m, 12m);
            table.Rows.Add(8m, 5m);
            // A GUID in the name keeps concurrent runs from writing to the same temp file.
            string path = Path.Combine(Path.GetTempPath(), "contracts-export-" + Guid.NewGuid().ToString("N") + ".xlsx");

            var export = new ExcelOperation();
            export.BeginExport();
            export.AddSheet("Plan");
            export.FillMergeHeaders(fields);
            export.ExportToExcel(fields, table);
            export.EndExport(path, ExcelSaveFileType.BK4);

            try
            {
                IWorkbook book;
                // The stream is disposed as soon as the workbook is read, so the delete in the
                // finally block does not hit an open file.
                using (var stream = File.OpenRead(path)) book = new XSSFWorkbook(stream);
                ISheet sheet = book.GetSheet("Plan");
                // Sorting the region strings makes the comparison independent of the order in
                // which regions were added.
                var merged = Enumerable.Range(0, sheet.NumMergedRegions).Select(i => sheet.GetMergedRegion(i).FormatAsString()).OrderBy(s => s).ToArray();
                // A1:B1 is "Meals" spanning Lunch and Dinner, and C1:C2 is Total spanning both
                // header rows.
                Assert.Equal(new[] { "A1:B1", "C1:C2" }, merged);
                Assert.Equal("Meals", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("Dinner", sheet.GetRow(1).GetCell(1).StringCellValue);
                // Row index 2 is the first data row. Lunch sits in column A, so it takes FLUNCH =
                // 12 even though the table lists 30 first.
                Assert.Equal(12, sheet.GetRow(2).GetCell(0).NumericCellValue);
                // The table has no FDINNER column, so no cell is created under Dinner.
                Assert.Null(sheet.GetRow(2).GetCell(1));
                // Column C is Total, and the second data row's FTOTAL is 8.
                Assert.Equal(8, sheet.GetRow(3).GetCell(2).NumericCellValue);
                // Two header rows plus two data rows gives 4 rows.
                Assert.Equal(4, sheet.PhysicalNumberOfRows);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void GroupedHeadersBelowATitleRowKeepTheirLevels()
        {
            var fields = new List<ExcelField>
            {
                new ExcelField { Caption = "Lunch", FieldName = "FLUNCH", Width = 80, Profix = new List<string> { "Meals" } },
                new ExcelField { Caption = "Total", FieldName = "FTOTAL", Width = 120 },
            };
            string path = Path.Combine(Path.GetTempPath(), "contracts-export-" + Guid.NewGuid().ToString("N") + ".xlsx");

            var export = new ExcelOperation();
            export.BeginExport();
            export.AddSheet("Plan");
            // The second argument starts the headers at row index 1, one row lower than in the
            // first test.
            export.FillMergeHeaders(fields, 1);
            // No ExportToExcel call is made, so the sheet holds only header rows.
            export.EndExport(path, ExcelSaveFileType.BK4);

            try
            {
                IWorkbook book;
                using (var stream = File.OpenRead(path)) book = new XSSFWorkbook(stream);
                ISheet sheet = book.GetSheet("Plan");
                Assert.Equal("Meals", sheet.GetRow(1).GetCell(0).StringCellValue);
                Assert.Equal("Lunch", sheet.GetRow(2).GetCell(0).StringCellValue);
                // Total has no group, so it is merged down from row 2 to row 3 in the sheet's
                // 1-based notation. Being the second field, it sits in column B.
                Assert.Equal("B2:B3", sheet.GetMergedRegion(0).FormatAsString());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
