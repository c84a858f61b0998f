/*
 * Comparison kinds for report filter fields. There are eleven base values, 0 to 10. Every other
 * name is an alias with the same value, so the switch in SysReportBaseServiceExt.Condition sees
 * only the base value, and each alias produces the SQL of its base.
 */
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
        /// <summary>
        /// These aliases equal Long, so selected codes or internal ids become an IN list where
        /// integers are written bare and any other text is quoted.
        /// </summary>
        BASEFIELD = Long,
        BaseDataRef = Long,
        ENUM = Long,
        BaseData = Long,
        BASE = Long,
        BaseDataFilter = Long,
        FTComboBox = Long,
        /// <summary>
        /// StringType and Int still mean IN, not the single equality of String = 2.
        /// </summary>
        StringType = Long,
        Org = Long,
        OrgRange = Long,
        SaleOrg = Long,
        Int = Long,
        EmunRange = Long,
        INT = Long, OBJECT = Long, EqualTo = Long, Normal = Long, FIELDNUMBER = Long, TYPE_NUMBER = Long,
        FieldID = Long, FIELD_ORG = Long, Enum = Long, Item = Long, Numeric = Long, TYPE_COMBO = Long,
        FString = Long, FIELD_DYNAMICOBJECT = Long, FILED_ENUM = Long, Normalized = Long, Denormalized = Long,
        /// <summary>文本，可多个（逗号分隔）：字段 IN ('值')</summary>
        List = 1,
        /// <summary>文本相等：字段 = '值'</summary>
        String = 2,
        /// <summary>范围起：字段 &gt;= '值'</summary>
        BeginRange = 3,
        BeginString = BeginRange,
        TextRangeBegin = BeginRange,
        /// <summary>
        /// Uppercase STRING is a &gt;= range bound; only String = 2 is equality.
        /// </summary>
        STRING = BeginRange,
        BeginBasedata = BeginRange,
        BaseDataNumberFrom = BeginRange,
        BEGINBASEPROPERTY = BeginRange,
        TextFrom = BeginRange,
        Begin = BeginRange, BEGINRANGE = BeginRange, BeginText = BeginRange, NumberGreaterThanEqualTo = BeginRange,
        NumberGtEq = BeginRange, FIELDSTRINGBEGIN = BeginRange, TYPE_STRING_BEGIN = BeginRange, FIELD_BEGINNUMBER = BeginRange,
        BaseBegin = BeginRange, FieldNumber = BeginRange,
        /// <summary>范围止：字段 &lt;= '值'</summary>
        EndRange = 4,
        EndString = EndRange,
        TextRangeEnd = EndRange,
        STRING_END = EndRange,
        EndBasedata = EndRange,
        BaseDataNumberTo = EndRange,
        ENDBASEPROPERTY = EndRange,
        TextTo = EndRange,
        End = EndRange, ENDRANGE = EndRange, EndText = EndRange, NumberLessThanEqualTo = EndRange,
        NumberLtEq = EndRange, FIELDSTRINGEND = EndRange, TYPE_STRING_END = EndRange, FIELD_ENDNUMBER = EndRange,
        BaseEnd = EndRange, FieldNumberTo = EndRange,
        /// <summary>开始日期：字段 &gt;= 日期（带时间时含时间）</summary>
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
        /// <summary>
        /// MonthRange compares the field with &gt;= against the chosen date and adds no month end.
        /// </summary>
        MonthRange = BeginDate,
        GreaterThanEqualTo = BeginDate, GtEq = BeginDate, FIELDDATEBEGIN = BeginDate, DateBegin = BeginDate,
        /// <summary>
        /// DateTime is a start-date bound, so a time of day is kept in the literal when present.
        /// </summary>
        TYPE_DATE = BeginDate, TYPE_DATE_BEGIN = BeginDate, FIELD_BEGINDATE = BeginDate, FBeginDate = BeginDate, DateTime = BeginDate,
        /// <summary>结束日期（不带时间时含当天）：字段 &lt; 日期 + 1天；带时间时字段 &lt;= 日期时间</summary>
        EndDate = 6,
        ENDDATEFIELD = EndDate,
        ENDDATE = EndDate,
        EndDateFilter = EndDate,
        EndDateType = EndDate,
        FTEndDate = EndDate,
        DateTo = EndDate,
        DateTimeTo = EndDate,
        DATETIME_EH = EndDate,
        /// <summary>
        /// MonthRangeEnd follows the end-date rule: midnight moves to less than the next day.
        /// </summary>
        MonthRangeEnd = EndDate,
        LessThanEqualTo = EndDate, LtEq = EndDate, FIELDDATEEND = EndDate, DateEnd = EndDate,
        TYPE_ENDDATE = EndDate, TYPE_DATE_END = EndDate, FIELD_ENDDATE = EndDate, FEndDate = EndDate,
        /// <summary>数值：勾选时任一字段不为0；给出一个数值时字段 = 数值；多个值或编码等文本时字段 IN (值)</summary>
        Number = 7,
        /// <summary>
        /// Decimal is Number, so it is skipped when isQueryBaseinfoFiled is false.
        /// </summary>
        Decimal = Number,
        /// <summary>开始时刻：字段 &gt;= 'HH:mm:ss'</summary>
        BeginTime = 8,
        /// <summary>
        /// Only the time of day is compared: a date part in the value is dropped by TimeText.
        /// </summary>
        TimeFrom = BeginTime,
        FIELD_BEGINTIME = BeginTime,
        /// <summary>结束时刻：字段 &lt;= 'HH:mm:ss'</summary>
        EndTime = 9,
        /// <summary>
        /// Same HH:mm:ss formatting as BeginTime, with &lt;= instead.
        /// </summary>
        TimeTo = EndTime,
        FIELD_ENDTIME = EndTime,
        /// <summary>文本包含：字段 LIKE '%值%'</summary>
        Text = 10
    }
}
