namespace IxbeNo.DE.Core.Enums
{
    /// <summary>
    /// Which dispatch price lists a lookup offers (the price services' isDefault argument): SCM the
    /// shop's default lists (1), All every list (2).
    /// </summary>
    public enum OptionSourceChannel
    {
        SCM = 1,
        All = 2
    }
}
