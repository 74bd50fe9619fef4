/*
 * Base class of the licenses built here. It extends System.ComponentModel.License with the
 * account, edition and time data that LicenseCreator copies from native answers. The setters are
 * internal, so only this assembly fills them. Subclasses fix LicenseType and provide storage for
 * the activation fields.
 */
using System;
using System.ComponentModel;

namespace SnapDevelop.LicenseServices
{
    public abstract class SDLicense : License, ILicense
    {
        public string User { get; internal set; }
        public string Password { get; internal set; }
        public IProductVersion Product { get; internal set; }
        public ProductEdition ProductEdition { get; internal set; }
        public DateTime StartTime { get; internal set; }
        public DateTime ExpireTime { get; internal set; }
        public DateTime ExpireTimeDisplay { get; internal set; }
        public long HoursOfUsed { get; internal set; }
        public int RemindCyle { get; internal set; }
        public DateTime LastRemindTime { get; internal set; }
        public DateTime LoginTime { get; internal set; }
        public DateTime LogoutTime { get; internal set; }
        public DateTime LastCheckTime { get; internal set; }

        public abstract LicenseType LicenseType { get; }
        public abstract bool IsActived { get; internal set; }
        public abstract DateTime ActiveTime { get; internal set; }
        public abstract int RemindDaysBeforeExpire { get; internal set; }

        /// <summary>
        /// The key a checker hands back is the account name, and it is null while User is unset.
        /// </summary>
        public override string LicenseKey
        {
            get { return User; }
        }

        /// <summary>
        /// The license holds nothing that needs freeing.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
