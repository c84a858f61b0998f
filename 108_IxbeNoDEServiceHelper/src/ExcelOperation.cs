/*
 * Builds an Excel workbook in memory with the FarPoint spread control and saves it to a file. A
 * caller starts with BeginExport, which replaces the spread, and can then call AddSheet to make a
 * named sheet active. Header rows are written with FillColumnName or FillMergeHeaders, DataTable
 * rows are appended with ExportToExcel, and EndExport saves the result. Every writing method works
 * on spread.ActiveSheet and adds a new sheet when that is null. Header methods insert rows at a
 * given index, while data goes after the last non-empty row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.ExcelToolHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using FarPoint.Win;
using FarPoint.Win.Spread;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 导出excel
    /// </summary>
    public class ExcelOperation : AbstractFileOperation
    {
        /// <summary>
        /// 默认设置字体大小
        /// </summary>
        private const int FONT_SIZE = 11;

        /// <summary>
        /// 字体样式
        /// </summary>
        public string FONT_STYLE = ResManager.LoadKDString("宋体", "016023000000776", SubSystemType.GL);

        /// <summary>
        /// 导出视图
        /// </summary>
        private IDynamicFormView _view;
        /// <summary>
        /// 导出文件sheet
        /// </summary>
        private FpSpread spread = new FpSpread();


        public ExcelOperation(IDynamicFormView view)
        {
            _view = view;
        }

        public ExcelOperation()
        {
        }

        /// <summary>
        /// 开始写入
        /// </summary>
        /// <returns></returns>
        public override bool BeginExport()
        {
            // Resets the inherited isFirstExport flag and drops sheets from any earlier export by
            // replacing the spread; the return value is always true.
            isFirstExport = true;
            spread = new FpSpread();
            return isFirstExport;
        }

        /// <summary>
        /// 添加sheet
        /// </summary>
        /// <param name="sheetName"></param>
        public void AddSheet(string sheetName)
        {
            // The new sheet gets the shared font and has protection off. It is made active, so the
            // following header and data calls write into it.
            SheetView sheetView = new SheetView(sheetName);
            sheetView.DefaultStyle.Font = new Font(this.FONT_STYLE, FONT_SIZE);
            sheetView.Protect = false;
            spread.Sheets.Add(sheetView);
            spread.ActiveSheet = sheetView;
        }

        /// <summary>
        /// 写入excel
        /// </summary>
        /// <param name="dataTable"></param>
        public void ExportToExcel(List<ExcelField> listHeaders, DataTable dataTable, bool isNeedBorder = true, string message = null)
        {
            // An empty table writes nothing, not even a sheet, so a header written earlier is left
            // with no data rows below it.
            if (dataTable.Rows.Count == 0)
            {
                return;
            }
            // 创建单元格样式（边框）
            ComplexBorderSide complexBorderSide = new ComplexBorderSide(Color.LightGray, 1, DashStyle.Solid);
            IBorder cellBorder = new ComplexBorder(complexBorderSide,
                  complexBorderSide, complexBorderSide,
                  complexBorderSide);

            //获得当前sheet名称（从复制的源sheet名字开始）
            SheetView activeSheet = spread.ActiveSheet;
            // With no active sheet, a new one named after the DataTable is added; this code does
            // not assign it to ActiveSheet.
            if (activeSheet == null)
            {
                activeSheet = new SheetView(dataTable.TableName);

                activeSheet.DefaultStyle.Font = new Font(this.FONT_STYLE, FONT_SIZE);
                activeSheet.Protect = false;
                spread.Sheets.Add(activeSheet);
            }

            // Appends below existing content. For example, after a two-row header at row 0,
            // NonEmptyRowCount is 2, so rows are inserted from row 2 and data row i lands in sheet
            // row 2 + i.
            int activeRow = activeSheet.NonEmptyRowCount;
            activeSheet.AddRows(activeRow, dataTable.Rows.Count);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow currRow = dataTable.Rows[i];
                // Sheet column j follows the order of listHeaders, not the DataTable's column
                // order. A header whose FieldName is not a table column leaves its sheet column
                // blank, with no border or width set.
                for (int j = 0; j < listHeaders.Count; j++)
                {
                    var header = listHeaders[j];
                    if (dataTable.Columns.Contains(header.FieldName))
                    {
                        var value = currRow[header.FieldName];
                        // Empty or whitespace values are not written, but their cells still get
                        // the border.
                        if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(value))
                        {
                            activeSheet.SetValue(activeRow + i, j, value);
                        }
                        activeSheet.Cells[activeRow + i, j].Border = cellBorder;
                        // Matching columns are widened to 150 here, overriding the 100 that
                        // FillColumnName gives them.
                        activeSheet.Columns[j].Width = 150;
                    }
                }

            }


        }
        /// <summary>
        /// Delegates to ExportToExcel with the same headers and rows, so the data is appended to
        /// the active sheet in the same way.
        /// </summary>
        public void ExportToFile(List<ExcelField> listHeaders, DataTable dataTable, string message = null)
        {
            ExportToExcel(listHeaders, dataTable, false, message);
        }

        /// <summary>
        /// 插入表头等信息-用于自动执行时
        /// </summary>
        /// <param name="dataTable"></param>
        public override void FillColumnName(List<string> columnNames, int rowIndex = 0)
        {
            SheetView activeSheet = spread.ActiveSheet;
            if (activeSheet == null)
            {
                activeSheet = new SheetView();
                activeSheet.DefaultStyle.Font = new Font(this.FONT_STYLE, FONT_SIZE);
                activeSheet.Protect = false;
                spread.Sheets.Add(activeSheet);

            }

            // Inserts a single row at rowIndex, pushing existing rows down, then writes the names
            // left to right into it.
            activeSheet.Rows.Add(rowIndex, 1);
            for (int i = 0; i < columnNames.Count; i++)
            {
                activeSheet.SetValue(rowIndex, i, columnNames[i]);
                activeSheet.Columns[i].Width = 100;
            }
        }

        /// <summary>
        /// 插入表头等信息
        /// </summary>
        /// <param name="dataTable"></param>
        public void FillColumnName(List<ExcelField> columnNames, int rowIndex = 0)
        {
            SheetView activeSheet = spread.ActiveSheet;
            if (activeSheet == null)
            {
                activeSheet = new SheetView();
                activeSheet.DefaultStyle.Font = new Font(this.FONT_STYLE, FONT_SIZE);
                activeSheet.Protect = false;
                spread.Sheets.Add(activeSheet);

            }

            // Only one row is inserted, but captions go to rowIndex and field names to rowIndex +
            // 1, forming a two-row header. Because the field-name row is non-empty, ExportToExcel
            // starts its data below both rows.
            activeSheet.Rows.Add(rowIndex, 1);
            for (int i = 0; i < columnNames.Count; i++)
            {
                activeSheet.SetValue(rowIndex, i, columnNames[i].Caption);
                activeSheet.SetValue(rowIndex + 1, i, columnNames[i].FieldName);
                activeSheet.Columns[i].Width = 100;
            }
        }

        /// <summary>
        /// 多表头写入数据：一级表头多行
        /// </summary>
        /// <param name="headers">表列，含有多级表头</param>
        /// <param name="rowIndex">横向写入行的下标</param>
        public void FillMergeHeaders(List<ExcelField> columnNames, int rowIndex = 0)
        {
            SheetView activeSheet = spread.ActiveSheet;
            if (activeSheet == null)
            {
                activeSheet = new SheetView();
                spread.Sheets.Add(activeSheet);
            }

            //设置表头样式
            System.Drawing.Font headerFont = new System.Drawing.Font(this.FONT_STYLE, FONT_SIZE, FontStyle.Bold);
            // 创建单元格样式（边框）
            ComplexBorderSide complexBorderSide = new ComplexBorderSide(Color.Black, 1, DashStyle.Solid);
            IBorder cellBorder = new ComplexBorder(complexBorderSide,
                  complexBorderSide, complexBorderSide,
                  complexBorderSide);

            // 默认样式
            activeSheet.DefaultStyle.Font = new Font(this.FONT_STYLE, FONT_SIZE);
            // Centring is set on the sheet's default style, so it also applies to data rows that
            // ExportToExcel writes later.
            activeSheet.DefaultStyle.HorizontalAlignment = CellHorizontalAlignment.Center;
            activeSheet.DefaultStyle.VerticalAlignment = CellVerticalAlignment.Center;
            activeSheet.Protect = false;

            //获取表头最大深度
            List<int> profixCounts = columnNames.Select(x => x.Profix.Count).ToList();
            // Depth is the longest Profix plus one row for the Caption; for example, Profix counts
            // 2, 0 and 1 give maxDepth 3. An empty columnNames list makes Max throw.
            int maxDepth = profixCounts.Max() + 1;
            // Inserts every header row at once, so MergeHeader can write into rows rowIndex
            // through rowIndex+maxDepth-1.
            activeSheet.Rows.Add(rowIndex, maxDepth);

            //判断是否有合并行 
            if (maxDepth > 1)
            {
                MergeHeader(columnNames, activeSheet, headerFont, cellBorder, maxDepth, rowIndex);
            }
            else
            {
                // Flat header: one caption row, with each column's width taken from its
                // ExcelField.
                for (int col = 0; col < columnNames.Count; col++)
                {
                    activeSheet.Columns[col].Width = columnNames[col].Width;
                    string fecolName = columnNames[col].Caption;
                    activeSheet.SetValue(rowIndex, col, fecolName);

                    // 设置单元格样式
                    activeSheet.Cells[rowIndex, col].BackColor = Color.FromArgb(255, 191, 219, 255);
                    activeSheet.Cells[rowIndex, col].Font = headerFont;
                    activeSheet.Cells[rowIndex, col].Border = cellBorder;
                }
            }

        }

        /// <summary>
        /// 合并行表头的处理逻辑
        /// </summary>
        /// <param name="columnNames">列标题集合</param>
        /// <param name="sheetView">sheet对象</param>
        /// <param name="cellBorder">边框对象</param>
        /// <param name="maxDepth">最大层级</param>
        /// <param name="rowIndex">起始行号</param>
        private void MergeHeader(List<ExcelField> columnNames, SheetView sheetView, Font headerFont, IBorder cellBorder, int maxDepth, int rowIndex)
        {
            //填充垂直方向合并单元格
            int startRow = rowIndex; int startCol = 0;
            // count, startRow and startCol describe the current run of equal captions. They are
            // not reset between columns, so a run still open at the bottom of one column is closed
            // when the next column's first caption differs from the reset priorCaption.
            int count = 1;
            //循环填充列标题
            for (int j = 0; j < columnNames.Count; j++)
            {
                sheetView.Columns[j].Width = columnNames[j].Width;
                string priorCaption = string.Empty;

                //循环填充行标题，垂直方向合并
                for (int i = rowIndex; i < rowIndex + maxDepth; i++)
                {
                    // Rows past a column's Profix take its Caption, so a shorter Profix repeats
                    // the Caption downwards. For example, Profix ["Sales"] with maxDepth 3 writes
                    // Sales, Caption, Caption, and the two Caption cells are then merged
                    // vertically.
                    string caption = i - rowIndex >= columnNames[j].Profix.Count ? columnNames[j].Caption : columnNames[j].Profix[i - rowIndex];
                    sheetView.SetValue(i, j, caption);

                    //判断当前单元格与上一单元格是否相同
                    if (caption != priorCaption)
                    {
                        //加入合并
                        if (count != 1)
                        {
                            // Closes the previous run as a count-by-1 span anchored at its first
                            // cell, and gives that anchor the border again.
                            sheetView.AddSpanCell(startRow, startCol, count, 1);
                            sheetView.Cells[startRow, startCol].Border = cellBorder;
                        }

                        // The loop covers maxDepth rows starting at rowIndex, and Profix is indexed
                        // by the row offset i - rowIndex.
                        startRow = i;
                        startCol = j;
                        priorCaption = caption;
                        count = 1;
                    }
                    else
                    {
                        count++;
                    }

                    // 设置单元格样式
                    sheetView.Cells[i, j].BackColor = Color.FromArgb(255, 191, 219, 255);
                    sheetView.Cells[i, j].Font = headerFont;
                    sheetView.Cells[i, j].Border = cellBorder;
                }
            }
            //最后一列可能也需要合并
            if (count != 1)
            {
                sheetView.AddSpanCell(startRow, startCol, count, 1);
                sheetView.Cells[startRow, startCol].Border = cellBorder;
            }


            // The second pass merges horizontally, so equal captions in neighbouring columns of
            // one row become one cell. For example, columns Qty and Amt with Profix ["Sales"] and
            // a column Store with none, at maxDepth 2, give Sales spanning two columns in the
            // first row and Store spanning both rows.
            startCol = 0; startRow = rowIndex;
            count = 1;

            for (int i = rowIndex; i < rowIndex + maxDepth; i++)
            {
                string priorCaption = string.Empty;
                //循环填充行标题，水平方向合并
                for (int j = 0; j < columnNames.Count; j++)
                {
                    // Reads back the text stored by the first pass, including Captions repeated
                    // downwards.
                    string caption = sheetView.GetValue(i, j).ToString();

                    //判断当前单元格与上一单元格是否相同
                    if (caption != priorCaption)
                    {
                        //加入合并
                        if (count != 1)
                        {
                            // A run of count equal cells becomes a 1-by-count span. As in the
                            // vertical pass, run state carries from the end of one row into the
                            // start of the next.
                            sheetView.AddSpanCell(startRow, startCol, 1, count);
                            sheetView.Cells[startRow, startCol].Border = cellBorder;
                        }

                        startRow = i;
                        startCol = j;
                        priorCaption = caption;
                        count = 1;
                    }
                    else
                    {
                        count++;
                    }


                }

            }

        }


        /// <summary>
        /// Resets isFirstExport and saves the whole spread: BK4 uses default save flags, RTF uses
        /// SaveAsViewed, and any other type writes no file. The spread is not cleared here, so only
        /// BeginExport starts a fresh workbook.
        /// </summary>
        public override void EndExport(String filePath, ExcelSaveFileType type)
        {
            isFirstExport = true;
            switch (type)
            {
                case ExcelSaveFileType.BK4:
                    spread.SaveExcel(filePath);
                    break;
                case ExcelSaveFileType.RTF:
                    spread.SaveExcel(filePath, FarPoint.Excel.ExcelSaveFlags.SaveAsViewed);
                    break;
            }
        }

    }
}
