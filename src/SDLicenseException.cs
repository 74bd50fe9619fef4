/*
 * Carries a refusal to the host: the account, which stage failed, the numeric code, a readable
 * message, the license and the plugin concerned. Its setters are internal, so only this library
 * fills them.
 */
using System;
using System.ComponentModel;

namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// Thrown by the providers and LicenseChecker. IsServerError tells whether ServerError
    /// (LicenseServerError) or LocalError (LicenseLocalError) holds the code.
    /// </summary>
    public class SDLicenseException : LicenseException
    {
        /// <summary>
        /// Passing null gives the base exception no type to name.
        /// </summary>
        public SDLicenseException()
            : base(null)
        {
        }

        public SDLicenseException(Type type, object instance, string message)
            : base(type, instance, message)
        {
        }

        public string User { get; internal set; }
        /// <summary>
        /// In the tests, a login refused for want of a license has IsUserLogin true and
        /// IsLicenseLogin false, while one refused for bad fields has IsUserLogin false.
        /// </summary>
        public bool IsUserLogin { get; internal set; }
        public bool IsLicenseLogin { get; internal set; }
        public ILicense License { get; internal set; }
        public bool IsServerError { get; internal set; }
        public int ServerError { get; internal set; }
        public int LocalError { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public PluginInfo PluginInfo { get; internal set; }
    }
}
