/*
 * Read-only login settings: license type, saved account and password, and the remember-me,
 * auto-login and auto-logout flags.
 */
namespace SnapDevelop.LicenseServices
{
    public interface ILicenseConifg
    {
        LicenseType Type { get; }
        string UserAccount { get; }
        string Password { get; }
        bool IsRememberMe { get; }

        bool IsAutoLogin { get; }
        bool IsAutoLogout { get; }
    }
}
