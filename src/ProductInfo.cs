/*
 * Stored product state: whether a license exists, the last used license type (which selects the
 * online or offline account) and the login flags.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    public struct ProductInfo
    {
        public bool IsLicenseExist { get; set; }
        public LicenseType LastUsedLicenseVer { get; set; }
        public string OnlineUserAccount { get; set; }
        public string OfflineUserAccount { get; set; }

        public Boolean IsRememberMe { get; set; }
        public Boolean IsAutoLogin { get; set; }
        public Boolean IsAutoLogout { get; set; }
    }
}
