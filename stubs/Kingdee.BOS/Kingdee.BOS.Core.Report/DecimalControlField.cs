// Stand-in for the host platform: which column's precision another column follows.
using System;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class DecimalControlField
    {
        public DecimalControlField() { }

        public DecimalControlField(string byDecimalControlFieldName, string decimalControlFieldName)
        {
            ByDecimalControlFieldName = byDecimalControlFieldName;
            DecimalControlFieldName = decimalControlFieldName;
        }

        public string ByDecimalControlFieldName { get; set; }
        public string DecimalControlFieldName { get; set; }
    }
}
