// Stand-in for the host platform: the title lines of a report.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ReportTitles : List<ReportTitle>
    {
        public void AddTitle(string titleKey, string titleValue)
        {
            Add(new ReportTitle(titleKey, titleValue));
        }

        /// <summary>A title whose value is shown as the given type.</summary>
        public void AddTitle(string titleKey, string titleValue, SqlStorageType valueType)
        {
            Add(new ReportTitle(titleKey, titleValue) { ValueType = valueType });
        }
    }
}
