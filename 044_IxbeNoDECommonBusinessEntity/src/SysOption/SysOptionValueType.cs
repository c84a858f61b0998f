namespace IxbeNo.DE.Common.BusinessEntity.SysOption
{
    /// <summary>
    /// The type of a general parameter's value (SYS_OPTION.VALUETYPE), in the order the option
    /// service reads them.
    /// </summary>
    public enum SysOptionValueType
    {
        Boolean = 0,
        Double = 1,
        Int = 2,
        DateTime = 3,
        String = 4,
        Enum = 5
    }
}
