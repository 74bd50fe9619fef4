/*
 * Turns the license data read from the native library into SDLicense objects. CreateLicense picks
 * a branch by license type and gives null when the info holds nothing of that kind. Otherwise it
 * copies the fields over, turning edition names into ProductEdition and Unix seconds into UTC
 * DateTime. The full and trial online licenses share CreateOnlineLicense and differ only in the
 * object passed in, so their LicenseType comes from that object's class.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    internal static class LicenseCreator
    {
        /// <summary>
        /// LoginState and ActiveState are compared with these values; any other value, such as 0 or
        /// -1, gives IsActived false.
        /// </summary>
        private const int LOGIN = 1;
        private const int ACTIVE = 1;

        /// <summary>
        /// The license of that type built from the info's data, or null where the info holds none
        /// of that type. A license that is not logged in comes back with IsActived false.
        /// </summary>
        public static SDLicense CreateLicense(LicenseInfo info, IProductVersion product, LicenseType type)
        {
            switch (type)
            {
                case LicenseType.OnlineLicense:
                    return info.HasOnlineLicense ? CreateOnlineLicense(new OnlineLicense(), info.OnlineOfficalLicense, product) : null;
                case LicenseType.OnlineTrialLicense:
                    // OnlineTrialLicense derives from OnlineLicense, so the same filler sets it
                    // up.
                    return info.HasOnlineTrialLicense ? CreateOnlineLicense(new OnlineTrialLicense(), info.OnlineTrialLicense, product) : null;
                case LicenseType.OfflineLicense:
                    if (!info.HasOfflineLicense)
                    {
                        return null;
                    }
                    // Offline data sets IsActived from ActiveState and fills ActiveTime and
                    // RemindDaysBeforeExpire. It has no login, logout or check times, so those
                    // keep DateTime.MinValue.
                    var data = info.OfflineLicense;
                    return new OfflineLicense
                    {
                        User = data.UserAccount,
                        Password = data.UserPassword,
                        Product = product,
                        ProductEdition = ToEdition(data.EditType),
                        IsActived = data.ActiveState == ACTIVE,
                        ActiveTime = ToDateTime(data.ActiveTime),
                        RemindDaysBeforeExpire = data.RemindDaysBeforeExpire,
                        StartTime = ToDateTime(data.StartTime),
                        ExpireTime = ToDateTime(data.ExpireTime),
                        ExpireTimeDisplay = ToDateTime(data.ExpireTimeDisplay),
                        HoursOfUsed = data.HoursOfUsed ?? 0L,
                        RemindCyle = data.RemindCyle ?? 0,
                        LastRemindTime = ToDateTime(data.LastRemindTime)
                    };
                // No LicenseType value outside the three reaches here, so this branch only covers
                // undefined enum values.
                default:
                    return null;
            }
        }

        private static OnlineLicense CreateOnlineLicense(OnlineLicense license, OnlineLicenseData data, IProductVersion product)
        {
            license.User = data.UserAccount;
            license.Password = data.UserPassword;
            license.Product = product;
            license.ProductEdition = ToEdition(data.EditType);
            // ActiveTime and RemindDaysBeforeExpire are not set for online licenses and stay at
            // MinValue and 0.
            license.IsActived = data.LoginState == LOGIN;
            license.AllowNoInternetDays = data.AllowNoInternetDays;
            license.StartTime = ToDateTime(data.StartTime);
            license.ExpireTime = ToDateTime(data.ExpireTime);
            license.ExpireTimeDisplay = ToDateTime(data.ExpireTimeDisplay);
            // A missing hour count becomes 0, and a missing remind cycle becomes 0 below.
            license.HoursOfUsed = data.HoursOfUsed ?? 0L;
            license.RemindCyle = data.RemindCyle ?? 0;
            license.LastRemindTime = ToDateTime(data.LastRemindTime);
            license.LoginTime = ToDateTime(data.LoginTime);
            license.LogoutTime = ToDateTime(data.LogoutTime);
            license.LastCheckTime = ToDateTime(data.LastCheckTime);
            return license;
        }

        private static ProductEdition ToEdition(string editType)
        {
            // The parse is case-sensitive: "Community" gives Community, while null or an unknown
            // name gives None.
            return Enum.TryParse(editType, out ProductEdition edition) ? edition : ProductEdition.None;
        }

        /// <summary>
        /// Unix seconds in UTC; null gives DateTime.MinValue.
        /// </summary>
        private static DateTime ToDateTime(long? seconds)
        {
            // For example, 86400 gives 1970-01-02 00:00 UTC.
            return seconds.HasValue ? DateTimeOffset.FromUnixTimeSeconds(seconds.Value).UtcDateTime : DateTime.MinValue;
        }
    }
}
