// Stand-in for the host platform: base of a file export: begin, write column names, end by saving.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.ExcelToolHelper
{
    public abstract class AbstractFileOperation
    {
        /// <summary>True until the first rows of an export are written.</summary>
        protected bool isFirstExport = true;

        public abstract bool BeginExport();

        public abstract void FillColumnName(List<string> columnNames, int rowIndex = 0);

        public abstract void EndExport(string filePath, ExcelSaveFileType type);
    }
}
