/*
 * Immutable snapshot of login settings: the license type, account, password and three login flags
 * are fixed at construction and exposed read-only.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    internal class LicenseConfig : ILicenseConifg
    {
        private LicenseType _type;
        private string _userAccount;
        private string _password;
        private bool _isRememberMe;
        private bool _isAutoLogin;
        private bool _isAutoLogout;
        /// <summary>
        /// The flag parameters come in the order autoLogin, autoLogout, rememberMe, which differs
        /// from the property order, so callers must pass them positionally in this order.
        /// </summary>
        public LicenseConfig(LicenseType type, string user, string pwd, bool autoLogin, bool autoLogout, bool rememberMe)
        {
            _type = type;
            _userAccount = user;
            _password = pwd;
            _isAutoLogin = autoLogin;
            _isAutoLogout = autoLogout;
            _isRememberMe = rememberMe;
        }
        public LicenseType Type
        {
            get { return _type; }
        }
        public string UserAccount
        {
            get { return _userAccount; }
        }

        public string Password
        {
            get { return _password; }
        }

        public bool IsRememberMe
        {
            get { return _isRememberMe; }
        }

        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
        }

        public bool IsAutoLogout
        {
            get { return _isAutoLogout; }
        }
    }
}
