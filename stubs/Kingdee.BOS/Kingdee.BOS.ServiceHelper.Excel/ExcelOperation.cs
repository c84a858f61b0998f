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
        public void ExportToFile(DataSet dataSet, List<ExcelField> headers)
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
    }
}
