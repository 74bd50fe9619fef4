/*
 * Trial variant of the online provider. It starts with an inactive OnlineTrial-edition license and
 * routes login, logout and switching to the base class overloads with the trial flag set.
 */
namespace SnapDevelop.LicenseServices
{
    internal class OnlineTrialLicenseProvider : OnlineLicenseProvider
    {
        public OnlineTrialLicenseProvider(IProductVersion product)
            :base(product)
        {
            _license = new OnlineTrialLicense()
            {
                IsActived = false,
                Product = product,
                ProductEdition = ProductEdition.OnlineTrial
            };
        }

        /// <summary>
        /// Switch in the base class checks this value to pick the official provider as the target.
        /// </summary>
        protected override LicenseType LicenseType
        {
            get
            {
                return LicenseType.OnlineTrialLicense;
            }
        }

        public override ILicenseProvider Login(string user, string pwd)
        {
            // Clearing first means a failed login leaves an empty, inactive license rather than
            // the previous user's data.
            ResetLicense();
            try
            {
                return Login(user, pwd, true);
            }
            catch (SDLicenseException)
            {
                throw;
            }
        }
        public override void Logout()
        {
            try
            {
                Logout(true);
            }
            catch (SDLicenseException)
            {
                throw;
            }
        }
        public override void Switched(string user, string pwd)
        {
            try
            {
                Switched(user, pwd, true);
            }
            catch (SDLicenseException)
            {
                throw;
            }
        }
    }
}
