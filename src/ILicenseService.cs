/*
 * Gives out the license config, stores the auto-login, auto-logout and remember-me options, and
 * returns a provider for each LicenseType.
 */
namespace SnapDevelop.LicenseServices
{
    public interface ILicenseService
    {
        ILicenseConifg GetLicenseConfig(bool isPblicense = false);
        void SetLicenseLoginOptions(bool isAutoLogin, bool isAutoLogout, bool isRememberMe);

        ILicenseProvider GetProvider(LicenseType type);
    }
}
