using System.Collections.Generic;

namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// Creates one provider per license type on its first request and hands the same one out
    /// after, so a license set on a provider is found there by later calls.
    /// </summary>
    internal class LicenseProviderFactory
    {
        private readonly Dictionary<LicenseType, ILicenseProvider> _providers = new Dictionary<LicenseType, ILicenseProvider>();

        public ILicenseProvider GetProvider(LicenseType type, IProductVersion product)
        {
            if (!_providers.TryGetValue(type, out var provider))
            {
                switch (type)
                {
                    case LicenseType.OnlineLicense:
                        provider = new OnlineLicenseProvider(product);
                        break;
                    case LicenseType.OnlineTrialLicense:
                        provider = new OnlineTrialLicenseProvider(product);
                        break;
                    default:
                        // 离线许可证没有提供者
                        return null;
                }
                _providers[type] = provider;
            }
            return provider;
        }
    }
}
