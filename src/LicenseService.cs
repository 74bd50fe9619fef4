/*
 * Entry point for license providers and saved login settings. PBLienseWrapper is initialised for
 * one product at a time. Init records that product in _currentProduct and skips re-initialising
 * when the product fields are unchanged. Most calls leave the wrapper initialised for _sdProduct.
 * GetPbLastLoginUser switches to a PBC product temporarily and switches back before returning.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    public class LicenseService : ILicenseService
    {
        private LicenseProviderFactory _providerFactory;

        private readonly IProductVersion _sdProduct; // SnapDevelop
        private IProductVersion _currentProduct;

        /// <summary>
        /// False until PBLienseWrapper.Init succeeds. It stays false after a failed Init, so the
        /// next call retries.
        /// </summary>
        private bool _isInited = false;
        public LicenseService()
        {
            _providerFactory = new LicenseProviderFactory();
            _sdProduct = new ProductVersion()
            {
                Type = ProductType.PBD,
                Version = "2019",
                MinorVersion = "R2",
                IsDistinguishWinUser = true
            };
            _currentProduct = _sdProduct;
        }

        /// <summary>
        /// The provider is built for whichever product is current at the call, and then the wrapper
        /// is set back to _sdProduct.
        /// </summary>
        public ILicenseProvider GetProvider(LicenseType type)
        {
            var provider = _providerFactory.GetProvider(type, _currentProduct);
            Init(_sdProduct);
            return provider;
        }

        /// <summary>
        /// Pushes the options to PBLienseWrapper and saves them to the options file through
        /// LoginUserOptions.
        /// </summary>
        public void SetLicenseLoginOptions(bool isAutoLogin, bool isAutoLogout, bool isRememberMe)
        {
            PBLienseWrapper.SetProductInfo(isRememberMe, isAutoLogin, isAutoLogout);
            LoginUserOptions.Current.Update(isRememberMe, isRememberMe, isAutoLogin, isAutoLogout);
        }

        /// <summary>
        /// With isPblicense, returns the PBC product's last user with all three flags on. Otherwise
        /// it returns the saved options when the file reads and holds a non-blank account. Failing
        /// that, it returns the PBC last user with the flags currently held by
        /// LoginUserOptions.Current.
        /// </summary>
        public ILicenseConifg GetLicenseConfig(bool isPblicense = false)
        {
            // 使用pb中保存的用户上次登陆状态值
            if (isPblicense)
            {
                var (userAccount, password) = GetPbLastLoginUser();
                return new LicenseConfig(LicenseType.OnlineLicense, userAccount, password, 
                    true, true, true);
            }
            // 使用sd插件的登陆状态
            Init(_sdProduct);
            if (LoginUserOptions.Current.Read()
                && !string.IsNullOrWhiteSpace(LoginUserOptions.Current.UserAccount))
            {
                return new LicenseConfig(LoginUserOptions.Current.LicenseType, 
                    LoginUserOptions.Current.UserAccount, LoginUserOptions.Current.Password, 
                    LoginUserOptions.Current.IsAutoLogin, LoginUserOptions.Current.IsAutoLogout, LoginUserOptions.Current.IsRememberAccount);
            }
            else
            {
                var (userAccount, password) = GetPbLastLoginUser();
                return new LicenseConfig(LicenseType.OnlineLicense, userAccount, password,
                    LoginUserOptions.Current.IsAutoLogin, 
                    LoginUserOptions.Current.IsAutoLogout, 
                    LoginUserOptions.Current.IsRememberAccount);
            }
        }

        /// <summary>
        /// Reads the last account from the PBC product's stored info: the online account when the
        /// last used license type is official or trial online, and the offline account when it is
        /// offline. The password comes only from a license that CreateLicense can build; otherwise
        /// the stored account is kept and the password is empty. Both are empty when no license
        /// exists or the lookup fails.
        /// </summary>
        private (string userAccount, string password) GetPbLastLoginUser()
        {
            string userAccount = "";
            string password = "";
            var product = new ProductVersion()
            {
                Type = ProductType.PBC,
                Version = _currentProduct.Version,
                MinorVersion = _currentProduct.MinorVersion,
                IsDistinguishWinUser = _currentProduct.IsDistinguishWinUser
            };
            Init(product);
            var pbproduct = PBLienseWrapper.GetProductInfo();
            if (pbproduct.IsLicenseExist)
            { 
                string pbuser = "";
                if (pbproduct.LastUsedLicenseVer == LicenseType.OnlineLicense 
                    || pbproduct.LastUsedLicenseVer == LicenseType.OnlineTrialLicense)
                {
                    pbuser = !string.IsNullOrWhiteSpace(pbproduct.OnlineUserAccount) ? pbproduct.OnlineUserAccount : "";
                }
                else if (pbproduct.LastUsedLicenseVer == LicenseType.OfflineLicense)
                {
                    pbuser = !string.IsNullOrWhiteSpace(pbproduct.OfflineUserAccount) ? pbproduct.OfflineUserAccount : "";
                }

                if (!string.IsNullOrWhiteSpace(pbuser))
                {
                    var (error, info) = PBLienseWrapper.GetLicenseInfo(pbuser);
                    if (error == LicenseLocalError.Success)
                    {
                        var pblic = LicenseCreator.CreateLicense(info, product, pbproduct.LastUsedLicenseVer);
                        userAccount = pblic != null ? pblic.User
                            : (pbproduct.LastUsedLicenseVer == LicenseType.OnlineLicense 
                            || pbproduct.LastUsedLicenseVer == LicenseType.OnlineTrialLicense) 
                                ? pbproduct.OnlineUserAccount : pbproduct.OfflineUserAccount;
                        password = pblic != null ? pblic.Password : "";
                    }
                }
            }
            // Restores the wrapper to _sdProduct so later calls do not run against the PBC
            // product.
            Init(_sdProduct);
            return (userAccount, password);
        }
        /// <summary>
        /// Products are compared field by field, not by reference, so an equal descriptor skips the
        /// wrapper call. _currentProduct is updated even when Init fails.
        /// </summary>
        private bool Init(IProductVersion product)
        {
            if (_isInited
                && product.Type == _currentProduct.Type
                && product.Version == _currentProduct.Version
                && product.MinorVersion == _currentProduct.MinorVersion
                && product.IsDistinguishWinUser == _currentProduct.IsDistinguishWinUser
                )
            {
                return true;
            }
            _isInited = PBLienseWrapper.Init(product.Type, product.Version, product.MinorVersion, product.IsDistinguishWinUser);
            _currentProduct = product;
            return _isInited;
        }
    }
}
