/*
 * A license from an online login with its kind fixed. LicenseCreator sets IsActived from
 * LoginState and fills AllowNoInternetDays. It leaves ActiveTime and RemindDaysBeforeExpire at
 * their defaults.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    internal class OnlineLicense : SDLicense
    {
        public override LicenseType LicenseType
        {
            get
            {
                return LicenseType.OnlineLicense;
            }
        }

        public override bool IsActived
        {
            get;
            internal set;
        }

        public override DateTime ActiveTime
        {
            get;
            internal set;
        }

        public override int RemindDaysBeforeExpire
        {
            get;
            internal set;
        }

        public int AllowNoInternetDays { get; internal set; }
    }
}
