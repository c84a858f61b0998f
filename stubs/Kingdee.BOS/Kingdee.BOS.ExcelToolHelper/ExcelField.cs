// Stand-in for the host platform: a column of an export: its caption, the data column it shows, its
// width, the colour of its text, and the captions of the header groups above it (outermost first).
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.ExcelToolHelper
{
    [Serializable]
    public class ExcelField
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public int Width { get; set; } = 100;
        public string ForeColor { get; set; }
        public List<string> Profix { get; set; } = new List<string>();
    }
}
