/*
 * Keeps the saved login settings in a single shared instance and persists them as an encrypted
 * JSON file in the user data directory. Save serialises all public properties, password included,
 * DES-encrypts the JSON and writes it as Base64. Read reverses this and copies the values onto the
 * existing instance, so Current never changes identity. File and crypto failures are swallowed:
 * Save silently does nothing and Read returns false.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace SnapDevelop.LicenseServices
{
    internal class LoginUserOptions
    {
        private const string LOGIN_USER_OPTIONS = "AccountsOptions.json";
        /// <summary>
        /// Created when the type is initialised, which needs the current license context to already
        /// be an SDLicenseContextBase that provides IEnvironment.
        /// </summary>
        private static readonly LoginUserOptions _current = new LoginUserOptions();
        private readonly IEnvironment _env;

        private readonly string _cacheFile;
        /// <summary>
        /// Encrypt and Decrypt must share this IV and the key, or Read cannot recover what Save
        /// wrote.
        /// </summary>
        readonly byte[] _iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // placeholder IV
        readonly string _EncryptKey = "CHANGEME"; // placeholder key

        /// <summary>
        /// Defaults: remember account, auto login and auto logout on, empty credentials and the
        /// official online license type.
        /// </summary>
        protected LoginUserOptions()
        {
            IsRememberAccount = true;
            IsAutoLogin = true;
            IsAutoLogout = true;
            this.UserAccount = "";
            this.Password = "";
            this.LicenseType = LicenseType.OnlineLicense;
            var licenseCtx = LicenseManager.CurrentContext as SDLicenseContextBase;
            _env = licenseCtx.GetService<IEnvironment>();
            _cacheFile = Path.Combine(_env.UserDataDirectory, LOGIN_USER_OPTIONS);
        }

        public static LoginUserOptions Current { get {return _current; } }
        public bool IsRememberAccount { get; set; }
        public bool IsRememberPassword { get; set; }
        public bool IsAutoLogin { get; set; }
        public bool IsAutoLogout { get; set; }
        public String UserAccount { get; set; }
        public String Password { get; set; }
        public LicenseType LicenseType { get; set; }

        public void Save()
        {
            try
            {
                string json = JsonConvert.SerializeObject(this);
                // 进行加密，防止json文件被非法修改
                string encrypted = Encrypt(json);

                // FileMode.Create truncates any existing file, so each save replaces the whole
                // content.
                using (FileStream fs = new FileStream(_cacheFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, true))
                using (var sw = new StreamWriter(fs, Encoding.ASCII))
                {
                    sw.Write(encrypted);
                    sw.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the four flags and saves at once. Account, password and license type are saved
        /// with whatever values they currently hold.
        /// </summary>
        public void Update(bool isRememberAccount, bool isRememberPassword, bool isAutoLogin, bool isAutoLogout)
        {
            IsRememberAccount = isRememberAccount;
            IsRememberPassword = isRememberPassword;
            IsAutoLogin = isAutoLogin;
            IsAutoLogout = isAutoLogout;
            Save();
        }

        /// <summary>
        /// Returns true only when the file decrypts to non-blank JSON that deserialises to an
        /// object. The caller then reads the copied values from this instance.
        /// </summary>
        public bool Read()
        {
            try
            {
                string json = "";
                // OpenOrCreate turns a missing file into an empty one. Empty or undecryptable
                // content makes Decrypt return null or an empty string, so Read returns false.
                using (FileStream fs = new FileStream(_cacheFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, true))
                using (var sr = new StreamReader(fs, Encoding.ASCII))
                {
                    json = sr.ReadToEnd();
                    sr.Close();
                }
                string decrypted = Decrypt(json);
                if (string.IsNullOrWhiteSpace(decrypted))
                {
                    return false;
                }
                var opt = JsonConvert.DeserializeObject<LoginUserOptions>(decrypted);
                if (opt != null)
                {
                    UserAccount = opt.UserAccount;
                    Password = opt.Password;
                    LicenseType = opt.LicenseType;
                    IsAutoLogin = opt.IsAutoLogin;
                    IsAutoLogout = opt.IsAutoLogout;
                    IsRememberAccount = opt.IsRememberAccount;
                    IsRememberPassword = opt.IsRememberPassword;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// On any failure this returns the plain JSON, which Decrypt cannot Base64-decode, so such
        /// a file later reads as false.
        /// </summary>
        private string Encrypt(string json)
        {
            try
            {
                // Only the first 8 characters of the key string are used, since DES takes a 64-bit
                // key.
                byte[] key = Encoding.UTF8.GetBytes(_EncryptKey.Substring(0, 8));
                byte[] inputByteArray = Encoding.UTF8.GetBytes(json);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateEncryptor(key, _iv), CryptoStreamMode.Write);
                cryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(memoryStream.ToArray());
            }
            catch (Exception)
            {
                return json;
            }
        }
        /// <summary>
        /// Returns null on any failure, including bad Base64, a wrong key or IV, or bad padding.
        /// </summary>
        private string Decrypt(string decrypt)
        {
            try
            {
                byte[] key = Encoding.UTF8.GetBytes(_EncryptKey.Substring(0, 8));
                byte[] inputByteArray = Convert.FromBase64String(decrypt);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateDecryptor(key, _iv), CryptoStreamMode.Write);
                cryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
                cryptoStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
