/*
 * The three license kinds; the provider factory has providers only for the two online kinds.
 */
namespace SnapDevelop.LicenseServices
{
    public enum LicenseType
    {
        OnlineLicense,
        OnlineTrialLicense,
        OfflineLicense
    }
}
