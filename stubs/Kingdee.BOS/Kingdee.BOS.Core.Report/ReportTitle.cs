// Stand-in for the host platform: one title line of a report: a key and its text.
using System;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ReportTitle
    {
        public ReportTitle(string titleKey, string titleValue)
        {
            TitleKey = titleKey;
            TitleValue = titleValue;
        }

        public string TitleKey { get; set; }
        public string TitleValue { get; set; }
        public SqlStorageType ValueType { get; set; }
    }
}
