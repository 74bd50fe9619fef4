/*
 * Bridges the license logic to native license functions, picking the x64 or x86 binding by
 * Environment.Is64BitProcess on every call. Inputs are encoded as JSON by LicenseJsonConverter,
 * and replies are read from a 10240-character StringBuilder that the native side fills. Each
 * online call returns a LicenseResult whose Error is the native return code cast to
 * LicenseLocalError. SrvError is parsed from the buffer only when that code is Success, so callers
 * check Error first. Init extends the process Path to the native folder and passes the product
 * description to LicenseInit.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace SnapDevelop.LicenseServices
{
    public class PBLienseWrapper
    {
        /// <summary>
        /// Appends the bitness-specific folder under the application base directory to this
        /// process's Path only, so the native library can be found on first load. In a 64-bit
        /// process the new value is the old Path followed by a semicolon and the base directory's
        /// x64 folder.
        /// </summary>
        public static void SetEnvironmentVariable()
        {
            string path = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Process);
            var dllDir = "";
            if (Environment.Is64BitProcess)
            {
                dllDir = Path.Combine(AppContext.BaseDirectory, "x64");
            }
            else
            {
                dllDir = Path.Combine(AppContext.BaseDirectory, "x86");
            }

            // This check keeps repeated Init calls from appending the folder again. It is a plain
            // substring match against the whole Path.
            if (string.IsNullOrWhiteSpace(dllDir) || path.Contains(dllDir))
            {
                return;
            }

            var newPath = $"{path};{dllDir}";
            Environment.SetEnvironmentVariable("Path", newPath, EnvironmentVariableTarget.Process);
        }

        /// <summary>
        /// Returns true only when the native LicenseInit reports Success; every other code becomes
        /// false.
        /// </summary>
        public static bool Init(ProductType type, string version, string minorVer, bool distinguishWinUser)
        {
            // Path must include the native folder before the first native call below.
            SetEnvironmentVariable();
            var productInfo = LicenseJsonConverter.ToProductInfoJson(type, version, minorVer, distinguishWinUser);

            LicenseLocalError ret = LicenseLocalError.Success;
            if (Environment.Is64BitProcess)
            {
                ret = (LicenseLocalError)PBLienseWrapperX64.LicenseInit(productInfo);
            }
            else
            {
                ret = (LicenseLocalError)PBLienseWrapperX86.LicenseInit(productInfo);
            }

            return ret == LicenseLocalError.Success;
        }
        public static ProductInfo GetProductInfo()
        {
            // Output buffer capacity given to the native side; the other calls here use the same
            // size.
            StringBuilder sb = new StringBuilder(10240);
            LicenseLocalError ret = LicenseLocalError.Success;

            if (Environment.Is64BitProcess)
            {
                ret = (LicenseLocalError)PBLienseWrapperX64.GetProductInfo(sb);
            }
            else
            {
                ret = (LicenseLocalError)PBLienseWrapperX86.GetProductInfo(sb);
            }

            // The buffer is parsed only on Success. On any other code the fallback below reports
            // IsLicenseExist false.
            if (ret == LicenseLocalError.Success)
            {
                return LicenseJsonConverter.ToLicenseConfig(sb.ToString());
            }

            //默认为 记住我 自动登陆 退出时自动注销
            return new ProductInfo { IsLicenseExist = false, IsAutoLogin = true, IsAutoLogout = true, IsRememberMe = true };
        }

        /// <summary>
        /// Sends the three flags as one JSON payload. The native return code is not read, so a
        /// failure is not reported to the caller.
        /// </summary>
        public static void SetProductInfo(bool isRememberMe, bool isAutoLogin, bool isAutoLogout)
        {
            var productInfo = LicenseJsonConverter.ToLicenseConfigJson(isRememberMe, isAutoLogin, isAutoLogout);
            if (Environment.Is64BitProcess)
            {
                PBLienseWrapperX64.SetProductInfo(productInfo);
            }
            else
            {
                PBLienseWrapperX86.SetProductInfo(productInfo);
            }
        }
        internal static LicenseResult Login(string user, string pwd, bool isTrial)
        {
            LicenseResult result = new LicenseResult();

            var userInfo = LicenseJsonConverter.ToLoginJson(user, pwd);
            StringBuilder sb = new StringBuilder(10240);

            if (Environment.Is64BitProcess)
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX64.OnlineLogin(userInfo, sb);
            }
            else
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX86.OnlineLogin(userInfo, sb);
            }

            // On any code other than Success, SrvError is left as the new LicenseResult had it.
            if (result.Error == LicenseLocalError.Success)
            {
                result.SrvError = LicenseJsonConverter.ToLicenseSrvResult(sb.ToString());
            }
            return result;
        }

        internal static LicenseResult Logout(string user, string pwd, bool isTrial)
        {
            LicenseResult result = new LicenseResult();

            // User, password and trial flag go into one JSON payload.
            var userInfo = LicenseJsonConverter.ToUserInfoJson(user, pwd, isTrial);
            StringBuilder sb = new StringBuilder(10240);

            if (Environment.Is64BitProcess)
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX64.OnlineLogout(userInfo, sb);
            }
            else
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX86.OnlineLogout(userInfo, sb);
            }

            if (result.Error == LicenseLocalError.Success)
            {
                result.SrvError = LicenseJsonConverter.ToLicenseSrvResult(sb.ToString());
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern as Logout, through the OnlineVerify entry point.
        /// </summary>
        internal static LicenseResult Verify(string user, string pwd, bool isTrial)
        {
            LicenseResult result = new LicenseResult();

            var userInfo = LicenseJsonConverter.ToUserInfoJson(user, pwd, isTrial);
            StringBuilder sb = new StringBuilder(10240);

            if (Environment.Is64BitProcess)
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX64.OnlineVerify(userInfo, sb);
            }
            else
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX86.OnlineVerify(userInfo, sb);
            }

            if (result.Error == LicenseLocalError.Success)
            {
                result.SrvError = LicenseJsonConverter.ToLicenseSrvResult(sb.ToString());
            }
            return result;
        }
        internal static LicenseResult Switch(string user, string pwd, bool isSwitchToTrial)
        {
            LicenseResult result = new LicenseResult();

            // isSwitchToTrial fills the same trial argument of ToUserInfoJson that isTrial fills
            // for Logout and Verify.
            var userInfo = LicenseJsonConverter.ToUserInfoJson(user, pwd, isSwitchToTrial);
            StringBuilder sb = new StringBuilder(10240);

            if (Environment.Is64BitProcess)
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX64.OnlineSwitch(userInfo, sb);
            }
            else
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX86.OnlineSwitch(userInfo, sb);
            }

            if (result.Error == LicenseLocalError.Success)
            {
                result.SrvError = LicenseJsonConverter.ToLicenseSrvResult(sb.ToString());
            }
            return result;
        }

        /// <summary>
        /// A Success code whose buffer does not parse into a LicenseInfo becomes
        /// ValidLicenseNotFound. Any other code comes back unchanged with null info, so info is
        /// non-null only together with Success.
        /// </summary>
        internal static (LicenseLocalError err, LicenseInfo info) GetLicenseInfo(string user)
        {
            StringBuilder sb = new StringBuilder(10240);

            LicenseLocalError ret = LicenseLocalError.Success;
            if (Environment.Is64BitProcess)
            {
                ret = (LicenseLocalError)PBLienseWrapperX64.GetLicensesByUserAccount(user, sb);
            }
            else
            {
                ret = (LicenseLocalError)PBLienseWrapperX86.GetLicensesByUserAccount(user, sb);
            }

            if (ret == LicenseLocalError.Success)
            {
                var licInfo = LicenseJsonConverter.ToLicenseInfo(sb.ToString());
                if (licInfo == null)
                {
                    return (LicenseLocalError.ValidLicenseNotFound, null);
                }
                else
                {
                    return (ret, licInfo);
                }
            }
            else
            {
                return (ret, null);
            }
        }

        /// <summary>
        /// Builds the same request as Verify but sends it through the backup-server entry point.
        /// OnlineLicenseProvider calls it only after Login reports HttpError.
        /// </summary>
        internal static LicenseResult OnlineCheckUserByBackupServer(string user, string pwd, bool isTrial)
        {
            LicenseResult result = new LicenseResult();

            var userInfo = LicenseJsonConverter.ToUserInfoJson(user, pwd, isTrial);
            StringBuilder sb = new StringBuilder(10240);


            if (Environment.Is64BitProcess)
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX64.OnlineCheckUserByBackupServer(userInfo, sb);
            }
            else
            {
                result.Error = (LicenseLocalError)PBLienseWrapperX86.OnlineCheckUserByBackupServer(userInfo, sb);
            }

            if (result.Error == LicenseLocalError.Success)
            {
                result.SrvError = LicenseJsonConverter.ToLicenseSrvResult(sb.ToString());
            }
            return result;
        }
    }
}
