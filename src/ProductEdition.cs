namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// Ordered from the least to the most: LicenseChecker compares editions with &lt;=.
    /// </summary>
    public enum ProductEdition
    {
        None,
        Community,
        OnlineTrial
    }
}
