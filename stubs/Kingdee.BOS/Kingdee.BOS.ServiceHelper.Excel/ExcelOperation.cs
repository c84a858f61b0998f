// Stand-in for the host platform: the client's export of data to an Excel file: each table of the
// data set becomes a sheet (named after the table) of its rows, one cell per column, written through
// NPOI when the export ends.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.ExcelToolHelper;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Kingdee.BOS.ServiceHelper.Excel
{
    public class ExcelOperation
    {
        private readonly List<DataTable> tables = new List<DataTable>();

        public ExcelOperation(IDynamicFormView view)
        {
        }

        public bool BeginExport()
        {
            tables.Clear();
            return true;
        }

        /// <summary>Adds the data set's tables; the headers (when given) are not written as a row.</summary>
        public void ExportToFile(DataSet dataSet, List<ExcelField> headers = null)
        {
            foreach (DataTable t in dataSet.Tables) tables.Add(t);
        }

        public void EndExport(string filePath, SaveFileType type)
        {
            IWorkbook book = type == SaveFileType.XLSX ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            foreach (DataTable t in tables)
            {
                ISheet sheet = book.CreateSheet(string.IsNullOrEmpty(t.TableName) ? "Sheet" + (book.NumberOfSheets + 1) : t.TableName);
                for (int r = 0; r < t.Rows.Count; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < t.Columns.Count; c++) row.CreateCell(c).SetCellValue(Convert.ToString(t.Rows[r][c]));
                }
            }
            using (var file = File.Create(filePath)) book.Write(file);
        }

        /// <summary>Reads a sheet (by index) of an Excel file into a table: the last of the first
        /// titleRowCount rows names the columns, each later row is a row of text cells.</summary>
        public DataSet ReadFromFileCustom(string filePath, int titleRowCount, int sheetIndex)
        {
            IWorkbook book;
            using (var file = File.OpenRead(filePath)) book = WorkbookFactory.Create(file);
            ISheet sheet = book.GetSheetAt(sheetIndex);
            var table = new DataTable(sheet.SheetName);
            IRow title = titleRowCount > 0 ? sheet.GetRow(titleRowCount - 1) : null;
            int width = title != null ? title.LastCellNum : 0;
            for (int r = titleRowCount; r <= sheet.LastRowNum; r++)
                if (sheet.GetRow(r) != null) width = Math.Max(width, sheet.GetRow(r).LastCellNum);
            for (int c = 0; c < width; c++)
            {
                ICell cell = title == null ? null : title.GetCell(c);
                string name = cell == null || string.IsNullOrEmpty(cell.ToString()) ? "Column" + (c + 1) : cell.ToString();
                table.Columns.Add(table.Columns.Contains(name) ? name + "_" + c : name);
            }
            for (int r = titleRowCount; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null) continue;
                DataRow data = table.NewRow();
                for (int c = 0; c < width; c++) data[c] = row.GetCell(c) == null ? "" : row.GetCell(c).ToString();
                table.Rows.Add(data);
            }
            var set = new DataSet();
            set.Tables.Add(table);
            return set;
        }
    }
}
