/*
 * Holds a user's stored official online, trial online and offline license records, and reports
 * which of them exist.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SnapDevelop.LicenseServices
{
    internal class LicenseInfo
    {
        /// <summary>
        /// 在线正式许可证
        /// </summary>
        public OnlineLicenseData OnlineOfficalLicense { get; set; }
        /// <summary>
        /// 在线试用许可证
        /// </summary>
        public OnlineLicenseData OnlineTrialLicense { get; set; }
        /// <summary>
        /// 离线许可证
        /// </summary>
        public OfflineLicenseData OfflineLicense { get; set; }


        /// <summary>
        /// A record counts as present only when its UserAccount is not null or whitespace. A
        /// default struct has a null account, so it reads as absent.
        /// </summary>
        public bool HasOnlineLicense
        {
            get
            {
                return !string.IsNullOrWhiteSpace(OnlineOfficalLicense.UserAccount);
            }
        }
        public bool HasOnlineTrialLicense
        {
            get
            {
                return !string.IsNullOrWhiteSpace(OnlineTrialLicense.UserAccount);
            }
        }
        public bool HasOfflineLicense
        {
            get
            {
                return !string.IsNullOrWhiteSpace(OfflineLicense.UserAccount);
            }
        }
        /// <summary>
        /// True only when none of the three records is present.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return !HasOnlineLicense && !HasOnlineTrialLicense && !HasOfflineLicense;
            }
        }
    }

}
