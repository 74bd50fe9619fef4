/*
 * SDLicense whose type is always OfflineLicense. The activation flag, activation time and reminder
 * days are plain stored values that only code in this assembly can set.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    internal class OfflineLicense : SDLicense
    {
        public override LicenseType LicenseType
        {
            get
            {
                return LicenseType.OfflineLicense;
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
    }
}
