// Stand-in for the host platform: one failure a validator found.
using System;

namespace Kingdee.BOS.Core.Validation
{
    [Serializable]
    public class ValidationErrorInfo
    {
        public ValidationErrorInfo(string displayToFieldKey, string billPKID, int dataEntityIndex, int rowIndex, string id, string message, string title, ErrorLevel level = ErrorLevel.Error)
        {
            DisplayToFieldKey = displayToFieldKey;
            BillPKID = billPKID;
            DataEntityIndex = dataEntityIndex;
            RowIndex = rowIndex;
            Id = id;
            Message = message;
            Title = title;
            Level = level;
        }

        public string DisplayToFieldKey { get; set; }
        public string BillPKID { get; set; }
        public int DataEntityIndex { get; set; }
        public int RowIndex { get; set; }
        public string Id { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        public ErrorLevel Level { get; set; }
    }
}
