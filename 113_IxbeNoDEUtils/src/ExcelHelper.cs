/*
 * Turns an .xlsx sheet into a DataTable with NPOI: the cell strings of row 0 become column names,
 * and each later row becomes a DataRow of cell text. Loading and reading are separate steps.
 * ImportExcelFilePath or InitialWorkbook stores the workbook in a static field, and GenerateTable
 * reads whatever workbook that field holds when it is called. The field is shared by all callers,
 * so a load made by someone else between a load and its GenerateTable call changes which workbook
 * is read.
 */
using System;

using System.Collections;

using System.Collections.Generic;



using NPOI.HSSF.UserModel;

using NPOI.SS.UserModel;

using NPOI.XSSF.UserModel;

using System.IO;

using System.Data;

using IxbeNo.DE.Log;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// excel 帮助类

    /// </summary>

    public class ExcelHelper

    {

        /// <summary>
        /// Null until ImportExcelFilePath or InitialWorkbook runs, and replaced by each later load;
        /// GenerateTable returns an empty table while it is null.
        /// </summary>
        private static IWorkbook workbook;



        /// <summary>

        /// 导入excel表

        /// </summary>

        /// <param name="filePath"></param>

        /// <returns></returns>

        public static DataTable ImportExcelFilePath(string filePath)

        {

            try

            {

                //按xlsx格式读取excel

                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))

                {

                    // Only the XSSF (.xlsx) reader is used, so an .xls or otherwise unreadable
                    // file throws here, and the exception goes to the caller.
                    workbook = new XSSFWorkbook(fs);

                }

            }

            catch (Exception ex)

            {



                throw ex;

            }

            // Reads the first sheet of the workbook that was just loaded.
            return GenerateTable(0);



        }



        public static void InitialWorkbook(Stream stream)

        {

            // The caller still owns the stream and must close it; this call only replaces the
            // shared workbook that the next GenerateTable call reads.
            workbook = new XSSFWorkbook(stream);

        }





        /// <summary>

        /// 生成excel

        /// </summary>

        /// <param name="whichSheet">第几个sheet，默认第一个</param>

        /// <returns></returns>

        public static DataTable GenerateTable(int whichSheet = 0)

        {

            DataTable sheetTable = new DataTable();

            try

            {

                // With no workbook loaded, the table comes back with no columns and no rows.
                // Otherwise row 0 must exist and hold text cells, because their StringCellValue
                // becomes the column names and its LastCellNum fixes the column count.
                if (workbook != null)

                {

                    //默认取第一个sheet

                    ISheet sheet = workbook.GetSheetAt(whichSheet);

                    //创建enumerator

                    IEnumerator rows = sheet.GetRowEnumerator();



                    //设置表头

                    for (int j = 0; j < sheet.GetRow(0).LastCellNum; j++)

                        sheetTable.Columns.Add((sheet.GetRow(0)).Cells[j].StringCellValue);



                    // The enumerator yields only rows that exist in the sheet, so blank rows
                    // produce no DataRow; it also yields the header row, which is skipped by
                    // RowNum.
                    while (rows.MoveNext())

                    {

                        // The cast to XSSFRow ties this loop to the XSSF workbook loaded above.
                        XSSFRow row = (XSSFRow)rows.Current;

                        //跳过表头行
                        if (row.RowNum == 0) continue;



                        //创建新行

                        DataRow dr = sheetTable.NewRow();



                        //填充列

                        for (int i = 0; i < row.LastCellNum; i++)

                        {

                            // GetCell returns null for a cell that was never created, such as a
                            // gap between filled cells. A data row that reaches past the header's
                            // last column makes dr[i] throw, and the catch below handles that.
                            ICell cell = row.GetCell(i);



                            if (cell == null)

                            {

                                dr[i] = null;

                            }

                            else

                            {

                                // ToString renders the cell according to its type, so numbers and
                                // dates arrive as NPOI's text form, not as typed values.
                                dr[i] = cell.ToString();

                            }

                        }

                        sheetTable.Rows.Add(dr);

                    }

                }

            }

            catch (Exception ex)

            {

                // The failure is logged under the excelHelper sender and then rethrown with its
                // original stack.
                LogHelper.WriteErrorEx("excelHelper", ex);

                throw;



            }

            return sheetTable;

        }
    }
}
