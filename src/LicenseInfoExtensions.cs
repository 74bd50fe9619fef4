/*
 * Chooses which online license provider matches a user's stored license records.
 */
namespace SnapDevelop.LicenseServices
{
    internal static class LicenseInfoExtensions
    {
        /// <summary>
        /// LoginState value that marks a record as logged in.
        /// </summary>
        private const int LOGIN = 1;

        /// <summary>
        /// The priority runs: logged-in official, logged-in trial, any official, any trial,
        /// otherwise null. Offline records are never chosen. Example: an official record with
        /// LoginState 0 and a trial record with LoginState 1 yields the trial provider.
        /// </summary>
        public static LicenseProviderBase GetLoginedLicenseProvider(this LicenseInfo licInfo, ILicenseService service)
        {
            if (licInfo.HasOnlineLicense)
            {
                if (licInfo.OnlineOfficalLicense.LoginState == LOGIN)
                {
                    return service.GetProvider(LicenseType.OnlineLicense) as LicenseProviderBase;
                }
            }
            if (licInfo.HasOnlineTrialLicense)
            {
                if (licInfo.OnlineTrialLicense.LoginState == LOGIN)
                {
                    return service.GetProvider(LicenseType.OnlineTrialLicense) as LicenseProviderBase;
                }
            }
            if (licInfo.HasOnlineLicense)
            {
                return service.GetProvider(LicenseType.OnlineLicense) as LicenseProviderBase;
            }
            if (licInfo.HasOnlineTrialLicense)
            {
                return service.GetProvider(LicenseType.OnlineTrialLicense) as LicenseProviderBase;
            }
            return null;
        }
    }
}
