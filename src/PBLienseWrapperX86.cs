/*
 * Declares the same bindings as the x64 class for the 32-bit copy of the native license client.
 * Each entry has the same name and signature, so callers choose a class by process bitness and
 * both share the JSON request formats. Strings are marshalled as ANSI, which drops characters
 * outside the system code page.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// The native licensing library's entry points; PBLienseWrapper puts the x86 folder on the
    /// path. Each returns a LicenseLocalError and writes its answer into the buffer.
    /// </summary>
    internal static class PBLienseWrapperX86
    {
        /// <summary>
        /// The bare name is resolved through the search path, so the x86 folder must be on it
        /// before the first call loads the library.
        /// </summary>
        private const string DLL_NAME = "LicenseClient";

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int LicenseInit(string productInfo);

        /// <summary>
        /// The StringBuilder's Capacity sets how large an answer the native side can write, so it
        /// must be sized before the call.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int GetProductInfo(StringBuilder productInfo);

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int SetProductInfo(string productInfo);

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int OnlineLogin(string userInfo, StringBuilder result);

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int OnlineLogout(string userInfo, StringBuilder result);

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int OnlineVerify(string userInfo, StringBuilder result);

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int OnlineSwitch(string userInfo, StringBuilder result);

        /// <summary>
        /// The account is passed as a bare string, not as JSON.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int GetLicensesByUserAccount(string user, StringBuilder licenses);

        [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
        public static extern int OnlineCheckUserByBackupServer(string userInfo, StringBuilder result);
    }
}
