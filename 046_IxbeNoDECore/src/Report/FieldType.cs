namespace IxbeNo.DE.Core.Report
{
    /// <summary>
    /// 过滤字段类型：报表过滤条件（SysReportBaseServiceExt.GetFilterString）如何把过滤框的值变成条件。
    /// 同一种比较在各报表里写作不同的名字，取相同的值。
    /// </summary>
    public enum FieldType
    {
        /// <summary>编码或内码，可多个：字段 IN (值)</summary>
        Long = 0,
        BASEFIELD = Long,
        BaseDataRef = Long,
        ENUM = Long,
        BaseData = Long,
        BASE = Long,
        BaseDataFilter = Long,
        FTComboBox = Long,
        StringType = Long,
        Org = Long,
        OrgRange = Long,
        SaleOrg = Long,
        Int = Long,
        EmunRange = Long,
        /// <summary>文本，可多个（逗号分隔）：字段 IN ('值')</summary>
        List = 1,
        /// <summary>文本相等：字段 = '值'</summary>
        String = 2,
        /// <summary>范围起：字段 &gt;= '值'</summary>
        BeginRange = 3,
        BeginString = BeginRange,
        TextRangeBegin = BeginRange,
        STRING = BeginRange,
        BeginBasedata = BeginRange,
        BaseDataNumberFrom = BeginRange,
        BEGINBASEPROPERTY = BeginRange,
        TextFrom = BeginRange,
        /// <summary>范围止：字段 &lt;= '值'</summary>
        EndRange = 4,
        EndString = EndRange,
        TextRangeEnd = EndRange,
        STRING_END = EndRange,
        EndBasedata = EndRange,
        BaseDataNumberTo = EndRange,
        ENDBASEPROPERTY = EndRange,
        TextTo = EndRange,
        /// <summary>开始日期：字段 &gt;= 日期</summary>
        BeginDate = 5,
        BEGINDATEFIELD = BeginDate,
        BEGINDATE = BeginDate,
        BeginDateFilter = BeginDate,
        BeginDateType = BeginDate,
        FTBeginDate = BeginDate,
        DateFrom = BeginDate,
        DateTimeFrom = BeginDate,
        DATETIME_SH = BeginDate,
        StartDate = BeginDate,
        MonthRange = BeginDate,
        /// <summary>结束日期（含当天）：字段 &lt; 日期 + 1天</summary>
        EndDate = 6,
        ENDDATEFIELD = EndDate,
        ENDDATE = EndDate,
        EndDateFilter = EndDate,
        EndDateType = EndDate,
        FTEndDate = EndDate,
        DateTo = EndDate,
        DateTimeTo = EndDate,
        DATETIME_EH = EndDate,
        MonthRangeEnd = EndDate,
        /// <summary>数值：勾选时任一字段不为0；给出数值时字段 = 数值（编码等文本：字段 IN ('值')）</summary>
        Number = 7,
        Decimal = Number,
        /// <summary>开始时刻：字段 &gt;= 'HH:mm:ss'</summary>
        BeginTime = 8,
        TimeFrom = BeginTime,
        /// <summary>结束时刻：字段 &lt;= 'HH:mm:ss'</summary>
        EndTime = 9,
        TimeTo = EndTime
    }
}
