namespace IxbeNo.DE.Common.BusinessEntity.SysOption
{
    /// <summary>
    /// The type a general parameter's stored text is read as (SYS_OPTION.VALUETYPE).
    /// </summary>
    public enum SysOptionValueType
    {
        Boolean,
        Double,
        Int,
        DateTime,
        String,
        Enum
    }
}
