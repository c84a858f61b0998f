namespace IxbeNo.DE.Core.Mobile
{
    /// <summary>
    /// Editions of store mobile ordering; the value indexes OrderLicenseConst.LicModuleCodes, and 0
    /// is no edition.
    /// </summary>
    public enum OrderLicenseVersion
    {
        Base = 1,
        Standard = 2
    }
}
