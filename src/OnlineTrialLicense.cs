/*
 * An online license that reports the trial kind and inherits every other member unchanged.
 */
namespace SnapDevelop.LicenseServices
{
    internal class OnlineTrialLicense : OnlineLicense
    {
        public override LicenseType LicenseType
        {
            get
            {
                return LicenseType.OnlineTrialLicense;
            }
        }
    }
}
