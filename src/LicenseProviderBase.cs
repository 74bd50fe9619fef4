/*
 * Shared behaviour for license providers, where each provider owns one SDLicense. Verification,
 * switching and refreshing all finish by replacing or deactivating a provider's license and
 * publishing it to the current SDLicenseContextBase, where license checks read it. Local license
 * records come from PBLienseWrapper.GetLicenseInfo and server verification comes from
 * PBLienseWrapper.Verify. A failure in either becomes an SDLicenseException with a local or server
 * error code. Verify tries the official online license before the trial one, and the async methods
 * only run the synchronous operations on the thread pool.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using SnapDevelop.Localization;

namespace SnapDevelop.LicenseServices
{
    internal abstract class LicenseProviderBase : ILicenseProvider
    {
        protected IProductVersion _product;
        protected ILicenseService _licenseSrv;
        /// <summary>
        /// The provider's license. Derived constructors must create it, since ResetLicense and
        /// VerifyLicense write to it without a null check.
        /// </summary>
        protected SDLicense _license;

        protected abstract LicenseType LicenseType { get; }
        public abstract ILicenseProvider Login(string user, string pwd);
        public abstract void Logout();
        public abstract void Switched(string user, string pwd);

        /// <summary>
        /// Requires LicenseManager.CurrentContext to already be an SDLicenseContextBase. Otherwise
        /// the as-cast yields null and the GetService call throws a NullReferenceException.
        /// </summary>
        public LicenseProviderBase(IProductVersion product)
        {
            SDLicenseContextBase licenseCtx = LicenseManager.CurrentContext as SDLicenseContextBase;
            this._licenseSrv = licenseCtx.GetService<ILicenseService>();
            _product = product;
        }

        public ILicense License
        {
            get
            {
                return _license;
            }

            // The as-cast stores null for any ILicense that is not an SDLicense. The setter is
            // private to this class, but the UpdateLicense methods and LastUsedLicense still use
            // it on other provider instances.
            private set
            {
                _license = value as SDLicense;
            }
        }
        /// <summary>
        /// Resolves a user's license in a fixed order. A logged-in official record is verified
        /// online and must come back active, then the same is done for a logged-in trial record.
        /// Failing those, official and then trial are each tried online, ignoring only not-found
        /// errors (and, for trial, also expired ones), and the final fallback throws. Example: with
        /// no logged-in records, official verification throws ValiedLicenseNotFound and trial
        /// verification succeeds active, so the trial provider is returned.
        /// </summary>
        public virtual ILicenseProvider Verify(string user, string pwd)
        {
            // Local read errors throw here, before any online call.
            LicenseInfo licInfo = GetLicenseInfo(user);
            if (licInfo.HasOnlineLicense)
            {
                if (licInfo.OnlineOfficalLicense.LoginState == 1)
                {
                    // 如果已经登陆过
                    var provider = VerifyOnlineLicense(licInfo, user, pwd);
                    if (provider.License.IsActived)
                    {
                        return provider;
                    }
                    else
                    {
                        throw new SDLicenseException()
                        {
                            User = user,
                            IsUserLogin = true,
                            IsLicenseLogin = false,
                            License = provider.License,
                            IsServerError = true,
                            ServerError = (int)LicenseServerError.LoginOtherPlace,
                            ErrorMessage = "License is logined in other place"
                        };
                    }
                }
            }
            if (licInfo.HasOnlineTrialLicense)
            {
                if (licInfo.OnlineTrialLicense.LoginState == 1)
                {

                    var provider = VerifyTrialLicense(licInfo, user, pwd);
                    if (provider.License.IsActived)
                    {
                        return provider;
                    }
                    else
                    {
                        throw new SDLicenseException()
                        {
                            User = user,
                            IsUserLogin = true,
                            IsLicenseLogin = false,
                            License = provider.License,
                            IsServerError = true,
                            ServerError = (int)LicenseServerError.LoginOtherPlace,
                            ErrorMessage = "License is logined in other place"
                        };
                    }
                }
            }
            // An official result that is verified but not active also falls through to the trial
            // attempt.
            try
            {
                // 如果正式许可证在线验证成功
                var provider = VerifyOnlineLicense(licInfo, user, pwd);
                if (provider.License.IsActived)
                {
                    return provider;
                }
            }
            catch (SDLicenseException ex)
            {
                if (ex.ServerError != (int)LicenseServerError.ValiedLicenseNotFound)
                {
                    throw;
                }
            }
            try
            {
                // 如果试用许可证在线验证成功
                var provider = VerifyTrialLicense(licInfo, user, pwd);
                if (provider.License.IsActived)
                {
                    return provider;
                }
            }
            catch (SDLicenseException ex)
            {
                if (ex.ServerError != (int)LicenseServerError.ValiedLicenseNotFound
                    && ex.ServerError != (int)LicenseServerError.LicenseExpired
                    && ex.ServerError != (int)LicenseServerError.LicenseExpired
                    )
                {
                    throw;
                }
            }

            // Reached when neither online attempt produced an active license. The exception
            // carries this provider's own license.
            throw new SDLicenseException()
            {
                User = user,
                IsUserLogin = true,
                IsLicenseLogin = false,
                License = License,
                IsServerError = true,
                ServerError = (int)LicenseServerError.LoginOtherPlace,
                ErrorMessage = "License is logined in other place"
            };
        }
        /// <summary>
        /// Task.Run's token only prevents a run that has not yet started; once Login starts, it
        /// runs to completion.
        /// </summary>
        public async Task<ILicenseProvider> LoginAsync(string user, string pwd, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await Task.Run(() =>
            {
                return Login(user, pwd);
            }, cancellationToken);
        }
        public async Task LogoutAsnyc(CancellationToken cancellationToken = default(CancellationToken))
        {
            await Task.Run(() =>
            {
                Logout();
            }, cancellationToken);
        }
        public async Task<ILicenseProvider> SwitchAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return await Task.Run(() =>
            {
                return Switch();
            }, cancellationToken);
        }
        /// <summary>
        /// From a non-trial provider, this moves to the trial provider: an active license is handed
        /// over through Switched, otherwise the trial provider logs in with the same credentials
        /// and its result is returned. From the trial provider, it always hands over to the
        /// official provider through Switched.
        /// </summary>
        public ILicenseProvider Switch()
        {
            try
            {
                // 如果当前不是试用版=》切换为试用版
                if (LicenseType != LicenseType.OnlineTrialLicense)
                {
                    var provider = _licenseSrv.GetProvider(LicenseType.OnlineTrialLicense) as LicenseProviderBase;
                    if (License.IsActived)
                    {
                        provider.Switched(License.User, License.Password);
                    }
                    else
                    {
                        return provider.Login(License.User, License.Password);
                    }
                    return provider;
                }
                // 如果当前是试用版=》切换为正式版
                else
                {
                    var provider = _licenseSrv.GetProvider(LicenseType.OnlineLicense) as LicenseProviderBase;
                    provider.Switched(License.User, License.Password);
                    return provider;
                }
            }
            catch (SDLicenseException)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the stored license records for a user. Any local error other than Success
        /// throws, with IsLicenseLogin reflecting whether this provider's license is currently
        /// active.
        /// </summary>
        protected LicenseInfo GetLicenseInfo(string user)
        {
            var result = PBLienseWrapper.GetLicenseInfo(user);
            if (result.err != LicenseLocalError.Success)
            {
                throw new SDLicenseException()
                {
                    User = user,
                    IsUserLogin = true,
                    IsLicenseLogin = License != null && License.IsActived,
                    IsServerError = false,
                    LocalError = (int)result.err,
                    License = License
                };
            }
            return result.info;
        }
        /// <summary>
        /// Reloads the user's records and refreshes the provider that GetLoginedLicenseProvider
        /// picks, falling back to this instance when it picks none. Example: a logged-in official
        /// record selects the official provider even when this is called on the trial provider.
        /// Returns whether a new license could be created, together with that provider.
        /// </summary>
        protected (bool bValid, ILicenseProvider provider) UpdateLicense(string user)
        {
            LicenseInfo licInfo = null;
            try
            {
                licInfo = GetLicenseInfo(user);
            }
            catch (SDLicenseException)
            {
                throw;
            }
            var provider = licInfo.GetLoginedLicenseProvider(_licenseSrv);
            if (provider == null)
            {
                provider = this;
            }
            // If CreateLicense returns null, the provider keeps its old license object but it is
            // marked inactive.
            var lic = LicenseCreator.CreateLicense(licInfo, _product, provider.LicenseType);
            if (lic != null)
            {
                provider.License = lic;
            }
            else
            {
                (provider.License as SDLicense).IsActived = false;
            }
            // Publishing to the context is what lets license checks see the refreshed license. A
            // context of another type is left untouched.
            var licenseCtx = LicenseManager.CurrentContext as SDLicenseContextBase;
            if (licenseCtx != null)
            {
                licenseCtx.License = provider.License;
            }
            return (lic != null, provider);
        }
        /// <summary>
        /// Clears identity, edition, dates, counters and activation on the existing license object
        /// in place, so anything holding a reference to it sees the cleared state.
        /// </summary>
        protected void ResetLicense()
        {
            _license.User = "";
            _license.Password = "";
            _license.ProductEdition = ProductEdition.None;
            _license.StartTime = DateTime.MinValue;
            _license.ExpireTime = DateTime.MinValue;
            _license.ExpireTimeDisplay = DateTime.MinValue;
            _license.HoursOfUsed = 0L;
            _license.RemindCyle = 0;
            _license.LastRemindTime = DateTime.MinValue;
            _license.IsActived = false;
            _license.ActiveTime = DateTime.MinValue;
            _license.RemindDaysBeforeExpire = 0;
            _license.IsActived = false;
            _license.LoginTime = DateTime.MinValue;
            _license.LogoutTime = DateTime.MinValue;
            _license.LastCheckTime = DateTime.MinValue;
        }


        /// <summary>
        /// Verifies the official license on the server, then builds the license from the passed
        /// records and applies it to the official provider.
        /// </summary>
        private ILicenseProvider VerifyOnlineLicense(LicenseInfo licInfo, string user, string pwd)
        {
            ILicenseProvider provider = _licenseSrv.GetProvider(LicenseType.OnlineLicense);
            try
            {
                VerifyLicense(provider, user, pwd, false);
            }
            catch (SDLicenseException)
            {
                throw;
            }
            var license = LicenseCreator.CreateLicense(licInfo, _product, LicenseType.OnlineLicense);
            UpdateLicense(provider, license);
            return provider;
        }
        /// <summary>
        /// Same as VerifyOnlineLicense, but with the trial flag, the trial provider and the trial
        /// license type.
        /// </summary>
        private ILicenseProvider VerifyTrialLicense(LicenseInfo licInfo, string user, string pwd)
        {

            ILicenseProvider provider = _licenseSrv.GetProvider(LicenseType.OnlineTrialLicense);
            try
            {
                VerifyLicense(provider, user, pwd, true);
            }
            catch (SDLicenseException)
            {
                throw;
            }

            var license = LicenseCreator.CreateLicense(licInfo, _product, LicenseType.OnlineTrialLicense);
            UpdateLicense(provider, license);

            return provider;
        }
        /// <summary>
        /// Mirrors the user-based UpdateLicense: a null license deactivates the provider's current
        /// one, and the result is published to the context.
        /// </summary>
        private void UpdateLicense(ILicenseProvider provider, ILicense license)
        {
            if (license != null)
            {
                (provider as LicenseProviderBase).License = license;
            }
            else
            {
                (provider.License as SDLicense).IsActived = false;
            }
            var licenseCtx = LicenseManager.CurrentContext as SDLicenseContextBase;
            if (licenseCtx != null)
            {
                licenseCtx.License = provider.License;
            }
        }
        /// <summary>
        /// Stores the credentials on this instance's license, then verifies. A local failure throws
        /// with IsServerError false and a LocalError code. A server failure throws with
        /// IsServerError true, the server code and its message. The server result is only examined
        /// after a local Success.
        /// </summary>
        private void VerifyLicense(ILicenseProvider provider, string user, string pwd, bool isTrial)
        {
            _license.User = user;
            _license.Password = pwd;
            var result = PBLienseWrapper.Verify(user, pwd, isTrial);
            if (result.Error != LicenseLocalError.Success)
            {
                throw new SDLicenseException()
                {
                    User = user,
                    IsUserLogin = true,
                    IsLicenseLogin = false,
                    License = provider.License,
                    IsServerError = false,
                    LocalError = (int)result.Error,
                };
            }
            if (result.SrvError.ErrorCode != LicenseServerError.Success)
            {
                throw new SDLicenseException()
                {
                    User = user,
                    IsUserLogin = true,
                    IsLicenseLogin = false,
                    License = provider.License,
                    IsServerError = true,
                    ServerError = (int)result.SrvError.ErrorCode,
                    ErrorMessage = result.SrvError.ErrorMessage
                };
            }
        }


        /// <summary>
        /// Offline fallback that makes no server call. It returns the provider of a logged-in
        /// official record, else of a logged-in trial record, with a freshly created license, but
        /// only while that license is within its offline allowance. A local read error, no
        /// logged-in record, a null license or an exceeded allowance all return null.
        /// </summary>
        protected ILicenseProvider LastUsedLicense(string user)
        {
            var result = PBLienseWrapper.GetLicenseInfo(user);
            if (result.err == LicenseLocalError.Success)
            {
                LicenseInfo licInfo = result.info;
                LicenseProviderBase provider = null;
                ILicense license = null;
                if (licInfo.HasOnlineLicense && licInfo.OnlineOfficalLicense.LoginState == 1)
                {
                    provider = _licenseSrv.GetProvider(LicenseType.OnlineLicense) as LicenseProviderBase;
                    license = LicenseCreator.CreateLicense(licInfo, _product, LicenseType.OnlineLicense);
                }
                else if (licInfo.HasOnlineTrialLicense)
                {
                    if (licInfo.OnlineTrialLicense.LoginState == 1)
                    {
                        provider = _licenseSrv.GetProvider(LicenseType.OnlineTrialLicense) as LicenseProviderBase;
                        license = LicenseCreator.CreateLicense(licInfo, _product, LicenseType.OnlineTrialLicense);
                    }
                }
                if (license != null && CanUseLicenseWithoutInternet(license as OnlineLicense))
                {
                    provider.License = license;
                    return provider;
                }
            }
            return null;
        }
        /// <summary>
        /// Allows use while the time since LastCheckTime is at most AllowNoInternetDays × 24 hours
        /// and no more than one hour in the future. Example: 7 days gives 168 hours, so a check 100
        /// hours ago passes, one 200 hours ago fails, and one 2 hours ahead (hours = -2) fails.
        /// </summary>
        private bool CanUseLicenseWithoutInternet(OnlineLicense license)
        {
            DateTime now = DateTime.Now;
            // ToLocalTime treats a value of Unspecified kind as UTC and leaves a Local one
            // unchanged.
            DateTime lastCheck = license.LastCheckTime.ToLocalTime();
            var hours = (now - lastCheck).TotalHours;
            if (hours < -1 || hours > (license.AllowNoInternetDays * 24))
            {
                return false;
            }
            return true;
        }
    }
}
