/*
 * Builds an Excel workbook from selected store-return bills, downloads each bill's attachments
 * into a temp folder, embeds those files into the matching rows, then packs the folder into a tar
 * archive and deletes the temporary files. No instance state is kept; the steps pass data through
 * the `tempfilePath` folder under the application base directory and through file names. FJmax
 * supplies the number of attachment columns ToExcel2 should create. GetFile names each download
 * after its bill number, and InsertAttachments relies on that to match files to the bill number in
 * column A. Excel is driven over COM, and every Excel session is ended with KillSpecialExcel.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Excel = Microsoft.Office.Interop.Excel;
using ICSharpCode.SharpZipLib.Tar;
using Kingdee.BOS.ServiceHelper.FileServer;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 门店退货导入导出附件
    /// </summary>
    public class ExportAttachments
    {
        /// <summary>
        /// 导出退货单编号和退货说明到Excel
        /// </summary>
        /// <param name="PathAddress"></param>
        /// <param name="obj"></param>
        /// <param name="count"></param>
        public void ToExcel2(string PathAddress, ListSelectedRowCollection obj, int count)
        {

            // Makes sure the shared temp folder exists, even though the workbook itself is saved
            // to PathAddress.
            string path = AppDomain.CurrentDomain.BaseDirectory;
            string dirPath = path + "tempfilePath";
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            // 创建Excel

            object Nothing = System.Reflection.Missing.Value;
            // Creates the COM object for the fixed class ID and uses it as the Excel application
            // that fills and saves the sheet.
            Excel.Application m_objExcel = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

            m_objExcel.Visible = false;  //false 程序后台执行  true 程序系统界面执行 （调试用）
                                         //excel应用程序 创建应用对象 
            Excel.Workbook xBk;
            Excel.Worksheet xSt;
            // Saves the thread culture and switches to en-US for the Excel calls; the finally
            // block puts the saved culture back.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            //创建新的xBK和ST  xBK是新的excel xSt是新的sheet
            xBk = m_objExcel.Workbooks.Add(Nothing);
            // Adds a new sheet to the new workbook and names it; all later writes and the SaveAs
            // go through this sheet.
            xSt = (Excel.Worksheet)xBk.Worksheets.Add(Nothing, Nothing, Nothing, Nothing);
            xSt.Name = "门店退货单附件列表";

            // Row 1 is the header: A holds the bill number, B the return description, and C onward
            // one column per attachment.
            xSt.Cells[1, 1] = "单据编号";
            xSt.Cells.RowHeight = 60; // 设置行的高度为 60 磅
            xSt.Cells[1, 1].ColumnWidth = 30; // 设置列的宽度为 30 个字符宽度


            xSt.Cells[1, 2] = "退货描述";
            xSt.Cells[1, 2].ColumnWidth = 30; // 设置列的宽度为 30 个字符宽度
            // Adds count attachment headers. With count = 3, columns C, D and E get 附件1, 附件2 and
            // 附件3, which gives InsertAttachments one cell per file.
            for (int i = 1; i <= count; i++)
            {
                xSt.Cells[1, i + 2] = "附件" + i.ToString();
                xSt.Cells[1, i + 2].ColumnWidth = 30; // 设置列的宽度为 30 个字符宽度
            }


            Excel.Range range = xSt.Range["A2", Type.Missing];//获取工作表中对应的单元格
            range = null;
            Excel.Range oRng = null;
            var pArray = obj.Count;
            int pIndex = 0;
            int arrayLength = 0;
            // Data is written in blocks of up to 1000 rows, one two-column array per block, so
            // Excel gets one Value2 call per block instead of one per cell.
            int arrayWidth = 1000;//每次创建数组的长度（根据机器配置而定）
            int colW = 2; //列数
            object[,] valueArray = new object[arrayWidth, colW];
            try
            {
                arrayLength = arrayWidth;
                // With 2500 selected rows, the blocks cover sheet rows 2–1001 and 1002–2001, then
                // 2002–2501 with arrayLength 500.
                while (pIndex < pArray)
                {
                    //判断是否数组越界（当剩余数量比一个数组还小的时候赋值剩余数量）
                    if (pArray - pIndex < arrayWidth)
                    {
                        // The last block is shorter, so only its leading arrayLength entries are
                        // refilled and written; the target range below has exactly that many rows.
                        arrayLength = pArray - pIndex;
                    }
                    for (int i = 0; i < arrayLength; i++)
                    {
                        //赋值数据内容
                        valueArray[i, 0] = obj[pIndex + i].BillNo.ToString();
                        // The remark comes from the list row's FRETURNMARKS column; when that
                        // value is null, a prompt text asking the user to show that column in the
                        // list is written instead.
                        if (obj[pIndex + i].DataRow["FRETURNMARKS"] != null)
                        {
                            valueArray[i, 1] = obj[pIndex + i].DataRow["FRETURNMARKS"].ToString();
                        }
                        else
                        {
                            valueArray[i, 1] = "无法获取退货描述，请在列表展示退货描述";
                        }

                    }
                    // The range starts at sheet row pIndex + 2 because row 1 holds the header. The
                    // end column letter is 'A' + colW - 1, which is 'B'.
                    oRng = xSt.Range["A" + (pIndex + 2).ToString(), ((char)('A' + colW - 1)).ToString() + (pIndex + arrayLength + 1).ToString()];
                    oRng.Value2 = valueArray;
                    // Moves to the first selected row that the next block will handle.
                    pIndex = (pIndex + arrayLength);
                }
                // The sheet is saved to the caller's path before Excel is shut down.
                xSt.SaveAs(PathAddress, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing);
                Marshal.ReleaseComObject(oRng);
                oRng = null;
                KillSpecialExcel(m_objExcel);
            }
            catch (Exception ex)
            {
                // Excel is shut down on failure too, and the exception is then rethrown to the
                // caller.
                KillSpecialExcel(m_objExcel);
                throw;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// user32 function that returns the ID of the process owning a window handle;
        /// KillSpecialExcel uses it to find the Excel process behind the application's main window.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        /// <summary>
        /// 杀进程，Excel.exe
        /// </summary>
        /// <param name="m_objExcel"></param>
        public void KillSpecialExcel(Excel.Application m_objExcel)
        {
            // Every exception here is swallowed, so callers continue after cleanup whether or not
            // the process could be found or killed.
            try
            {
                //杀死当前excel进程
                if (m_objExcel != null)
                {
                    // Asks Excel to quit, then looks up its process from the main window handle
                    // and kills it.
                    m_objExcel.Quit();
                    int lpdwProcessId;
                    GetWindowThreadProcessId(new IntPtr(m_objExcel.Hwnd), out lpdwProcessId);
                    System.Diagnostics.Process.GetProcessById(lpdwProcessId).Kill();

                    //杀后台进程里面的进程
                    int id;
                    // Repeats the lookup and kill for the same window handle.
                    GetWindowThreadProcessId(new IntPtr(m_objExcel.Hwnd), out id);
                    System.Diagnostics.Process.GetProcessById(id).Kill();


                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 插入附件
        /// </summary>
        /// <param name="attachDir">附件所在目录</param>
        /// <param name="excelFileName">excel文件名称</param>
        /// <param name="row">插入的开始行</param>
        ///
        public string InsertAttachments(string attachDir, string excelFileName, int row)
        {
            // Returns a prompt message instead of working when no folder is given.
            if (string.IsNullOrEmpty(attachDir))
            {
                return "请先选择附件所在目录！";
            }
            //遍历文件夹下所有文件
            DirectoryInfo attachDir1 = new DirectoryInfo(attachDir);
            // Collects every file in the folder except the exported workbook itself. Paths and
            // names stay in the same order, in the order GetFiles returns them.
            FileInfo[] attachFiles = attachDir1.GetFiles("*.*");
            List<string> filePathList = new List<string>();

            List<string> fileNameList = new List<string>();
            foreach (FileInfo item in attachFiles)
            {
                if (item.Name!= "门店退货下载附件.xlsx")
                {
                    //插入到excel中的文件名称中的文件路径
                    filePathList.Add(item.FullName);

                    //excel文件名字
                    fileNameList.Add(item.Name);
                }
              
            }

            // A visible Excel instance opens the existing workbook, and the files are embedded
            // into its first sheet.
            Excel.Application excelApplication = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            excelApplication.Visible = true;
            Excel.Workbook workBook = excelApplication.Workbooks.Open(excelFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            Excel.Worksheet worksheet = workBook.Worksheets[1];
            // Each attachment is added through this sheet's OLE object collection.
            Excel.OLEObjects ObjApp = worksheet.OLEObjects(Missing.Value);
            int index = row; //插入附件的起始行
            // Rows are scanned from row up to row plus the file count. This is enough when files
            // are grouped by bill and each selected row has at least one file.
            int indexAfter = row + fileNameList.ToList().Count(); //插入附件的结束行
            int indexCol = 3;//从第三列开始插入
            Excel.Range range = null;
            int indexFile = 0; //一个文件插入一次加1
            int intRows = 0; //列数再加1
            //先匹配行 然后在就是插入路径 需要寻找文件名所在列
            for (int i = index; i <= indexAfter; i++)
            {
                // Column A holds the bill number written by ToExcel2; a file belongs to that row
                // when its name contains it.
                var invoiceNumber = worksheet.Cells[i, 1].Value;//获取单元格的值
                string fileNumber = invoiceNumber.ToString();
                //当所有文件都插入之后再匹配，减少时间
                if (indexFile == filePathList.ToList().Count())
                    break;
                //表格第一列等于文件名
                if (fileNameList[indexFile].Contains(fileNumber))
                {
                    // intRows counts files already placed on this row. For bill A with files A_01
                    // and A_02, A_01 goes to C and A_02 to D; B_01 then fails the match, intRows
                    // resets, and B_01 goes to column C of the next row.
                    range = worksheet.Cells[i, 3 + intRows];
                    range.Select();
                    // Embeds the file, not a link, shown as an icon labelled with the file name
                    // and sized and placed over the target cell.
                    Excel.OLEObject oleObject = (Excel.OLEObject)ObjApp.Add
                           (
                               Filename: filePathList[indexFile],
                               Link: false,
                               DisplayAsIcon: true,
                               IconFileName: true,
                               IconIndex: 0,
                               IconLabel: fileNameList[indexFile],
                               Left: range.Left,
                               Top: range.Top,
                               Width: range.Width,
                               Height: range.Height
                           );
                    oleObject.Select(Type.Missing);
                    range.Select();
                    indexFile++;
                    intRows++;
                    indexCol++;
                    i--; // stay on this row for the bill's next file
                }
                else
                {
                    intRows = 0; // move on to the next row
                }
            }
            // Saves the workbook in place.
            workBook.Save();
            // The attachment folder is cleared after the save. Entries whose path contains
            // 门店退货下载附件 are left in place.
            DeleteDir(attachDir); //删除文件


            CultureInfo culture = Thread.CurrentThread.CurrentCulture;

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            // Ends the Excel session under the en-US culture, then restores the caller's culture.
            KillSpecialExcel(excelApplication);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            return string.Format("插入附件 0个！");
        }

        /// <summary>
        /// 截取字符串
        /// </summary>
        /// <param name="filename"></param>
        private string GetYjh(string filename)
        {
            string yjh = string.Empty;

            // Returns the text before the first underscore. For DRB001_03.pdf this is DRB001; a
            // name without an underscore is returned whole.
            string[] s = filename.Split('_');
            yjh = s[0];
            return yjh;
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="file"></param>
        public void DeleteDir(string file)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(file);
                dir.Attributes = FileAttributes.Normal & FileAttributes.Directory;  //将文件夹属性设置为普通，避免很多不必要的错误
                File.SetAttributes(file, System.IO.FileAttributes.Normal);
                // Every entry is deleted except those whose full path contains 门店退货下载附件;
                // subfolders are cleared recursively with the same rule.
                if (Directory.Exists(file))//如果存在这个文件夹删除之 
                {
                    foreach (string d in Directory.GetFileSystemEntries(file))
                    {
                        if (!d.Contains("门店退货下载附件"))
                        {
                            if (File.Exists(d))
                            {
                                File.Delete(d); //直接删除其中的文件  
                                Console.WriteLine(d);
                            }
                            else
                            {
                                DeleteDir(d);              //递归删除子文件夹
                            }
                        }
                        

                    }
                    // The folder itself is removed last. If a kept entry is still inside,
                    // Directory.Delete throws, and the catch only writes the message to the
                    // console.
                    Directory.Delete(file);  //删除已空文件夹  
                    Console.WriteLine(file);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
        }

        /// <summary>
        /// 获取附件最多的个数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectedRowsInfo"></param>
        /// <returns></returns>
        public int FJmax(Context ctx, ListSelectedRowCollection selectedRowsInfo)
        {
            string sBillno = string.Empty;
            int o = 0;
            foreach (ListSelectedRow item in selectedRowsInfo) //遍历获取选中行的单据编号
            {
                // Single quotes in bill numbers are doubled so each value stays one SQL string
                // literal; a null bill number becomes ''.
                string billNo = item.BillNo == null ? null : item.BillNo.Replace("'", "''");
                if (o == 0)
                {
                    sBillno = sBillno + "'" + billNo + "'";
                    o++;
                }
                else
                {
                    sBillno = sBillno + ",'" + billNo + "'";
                }
            }
            // Counts attachment records per bill among the selected bills of type DE_SCMS_DRB,
            // largest first. With counts 3 and 1, the first row holds 3.
            String sSql = string.Format(@"select count(FBILLNO) as coun,FBILLNO from T_BAS_ATTACHMENT 
                        where FBILLTYPE = 'DE_SCMS_DRB' and FINTERID  in (select FID from T_SCMS_DRB where FBILLNO in({0}))
                        GROUP BY FBILLNO
                        order by coun desc", sBillno);
            var res = DBServiceHelper.ExecuteDynamicObject(ctx, sSql);
            // The first row has the highest count. When no selected bill has attachments, 0 is
            // returned, and ToExcel2 then adds no attachment columns.
            if (res != null && res.Count > 0)
            {
                //遍历数组在里面找附件数量最多的那张单子
                return Convert.ToInt32(res[0][0]);
            }
            return 0;
        }

        /// <summary>
        /// 获取文件IO
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="obj">附件动态对象集合</param>
        /// <param name="EXurl">导出流路径</param>
        /// <param name="ls">组文件夹序号</param>
        /// <returns></returns>
        public string GetFile(Context ctx, DynamicObject obj, string EXurl, int ls)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            string dirPath = path + "tempfilePath";
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            string returnPath = "";
            try
            {
                byte[] fileData = null;
                // A zero FFILESTORAGE value returns a message string instead of the folder path. A
                // non-zero value downloads only when the file server is in use; otherwise fileData
                // stays null and nothing is written.
                if (Convert.ToInt16(obj["FFILESTORAGE"]) != 0)
                {
                    //启用了文件服务器
                    if (FileServerHelper.UsedFileServer(ctx))
                    {
                        //暂时只考虑普通上传方式
                        Kingdee.BOS.FileServer.ProxyService.UpDownloadService svrFileGet =
                            new Kingdee.BOS.FileServer.ProxyService.UpDownloadService();
                        // The file is requested from the file server by its FFILEID.
                        Kingdee.BOS.FileServer.Core.Object.TFileInfo tfi =
                            new Kingdee.BOS.FileServer.Core.Object.TFileInfo()
                            {
                                FileId = obj["FFILEID"].ToString(),
                                CTX = ctx
                            };
                        fileData = svrFileGet.GetFileData(tfi);
                    }
                }
                else
                {
                    return "未启用文件服务器！";
                }

                if (fileData != null)
                {
                    string fileName = obj["FATTACHMENTNAME"].ToString();//文件名
                    // Numbers below 10 get a leading zero. For bill DRB001, ls 3 and extension
                    // .pdf the name is DRB001_03.pdf; with ls 12 it is DRB001_12.pdf. Names
                    // starting with the bill number are what InsertAttachments matches against
                    // column A.
                    if (ls < 10)
                    {
                        fileName = obj["FBILLNO"].ToString() + "_" + 0 + ls + obj["FEXTNAME"].ToString();//文件名
                    }
                    else
                    {
                        fileName = obj["FBILLNO"].ToString() + "_" + ls + obj["FEXTNAME"].ToString();//文件名
                    }
                    // The file goes into the shared temp folder under the built name, which
                    // replaces the stored attachment name.
                    returnPath = Path.Combine(dirPath, fileName);
                    File.WriteAllBytes(returnPath, fileData);
                }
            }
            catch (Exception ex)
            {
                // On any exception the folder path is still returned, so the caller gets the same
                // value as on success.
                returnPath = "";
                return dirPath;
            }
            return dirPath;
        }
        //压缩文件
        public void CompressTarFile(string IN, string OUT)
        {
            #region 打包压缩
            string tarfilelocation = OUT;//文件生成目标
            // The archive file is opened with OpenOrCreate, and the tar uses a blocking factor of
            // 20.
            Stream outStream = new FileStream(tarfilelocation, FileMode.OpenOrCreate);
            TarArchive tarArchive = TarArchive.CreateOutputTarArchive(outStream, 20);
            // Only files directly inside IN are packed; the archive's own file is skipped.
            string[] filenames1 = Directory.GetFiles(IN);
            foreach (string filename in filenames1)
            {

                if (!filename.Contains("附件_门店退货单.tar"))
                {
                    TarEntry tarEntry = TarEntry.CreateEntryFromFile(filename);
                    // Entries are stored under the bare file name, so the archive is flat with no
                    // folder paths.
                    tarEntry.Name = Path.GetFileName(filename); //需对获取名称进行截取
                    tarArchive.WriteEntry(tarEntry, true);

                }
               
            }

            if (tarArchive != null)
            {
                // Closing the archive finishes the tar output.
                tarArchive.CloseArchive();
            }
            #endregion
        }
        /// <summary>
        /// Same clean-up as DeleteDir, but this one keeps entries whose path contains the tar file
        /// name.
        /// </summary>
        public void DeleteDir1(string file)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(file);
                dir.Attributes = FileAttributes.Normal & FileAttributes.Directory;  //将文件夹属性设置为普通，避免很多不必要的错误
                File.SetAttributes(file, System.IO.FileAttributes.Normal);
                if (Directory.Exists(file))//如果存在这个文件夹删除之 
                {
                    foreach (string d in Directory.GetFileSystemEntries(file))
                    {
                        if (!d.Contains("附件_门店退货单.tar"))
                        {
                            if (File.Exists(d))
                            {
                                File.Delete(d); //直接删除其中的文件  
                                Console.WriteLine(d);
                            }
                            else
                            {
                                // Subfolders go through DeleteDir, so inside them the 门店退货下载附件
                                // rule applies, not the tar name rule.
                                DeleteDir(d);              //递归删除子文件夹
                            }
                        }
                        

                    }
                    Directory.Delete(file);  //删除已空文件夹  
                    Console.WriteLine(file);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
        }
    }
}
