/*
 * Builds the JSON requests passed to the native library and reads its JSON answers with
 * Newtonsoft.Json. Anonymous objects fix the property names the library sees. The readers differ
 * on bad text: ToLicenseConfig lets a JsonException escape, while ToLicenseSrvResult and
 * ToLicenseInfo swallow it.
 */
using Newtonsoft.Json;

namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// The JSON texts exchanged with the native library, named after the properties they carry.
    /// </summary>
    internal static class LicenseJsonConverter
    {
        public static string ToProductInfoJson(ProductType type, string version, string minorVer, bool distinguishWinUser)
        {
            return JsonConvert.SerializeObject(new ProductVersion
            {
                Type = type,
                Version = version,
                MinorVersion = minorVer,
                IsDistinguishWinUser = distinguishWinUser
            });
        }

        public static string ToLicenseConfigJson(bool isRememberMe, bool isAutoLogin, bool isAutoLogout)
        {
            // The property names, not the order of the parameters, tie each flag to its option.
            return JsonConvert.SerializeObject(new { IsRememberMe = isRememberMe, IsAutoLogin = isAutoLogin, IsAutoLogout = isAutoLogout });
        }

        public static string ToLoginJson(string user, string pwd)
        {
            return JsonConvert.SerializeObject(new { UserAccount = user, UserPassword = pwd });
        }

        public static string ToUserInfoJson(string user, string pwd, bool isTrial)
        {
            // IsTrial is the only field that tells a trial request from a full one with the same
            // account.
            return JsonConvert.SerializeObject(new { UserAccount = user, UserPassword = pwd, IsTrial = isTrial });
        }

        public static ProductInfo ToLicenseConfig(string json)
        {
            // There is no catch here, so unreadable text throws a JsonException to the caller.
            return JsonConvert.DeserializeObject<ProductInfo>(json);
        }

        /// <summary>
        /// Text that is no server answer gives ErrorCode Unknow.
        /// </summary>
        public static LicenseSrvResult ToLicenseSrvResult(string json)
        {
            // The code is set to Unknow first because PopulateObject only overwrites the
            // properties present in the text. A reply without an ErrorCode, or one that fails to
            // parse, therefore keeps Unknow.
            var result = new LicenseSrvResult { ErrorCode = LicenseServerError.Unknow };
            try
            {
                JsonConvert.PopulateObject(json, result);
            }
            catch (JsonException)
            {
            }
            return result;
        }

        /// <summary>
        /// Null for blank or unreadable text.
        /// </summary>
        public static LicenseInfo ToLicenseInfo(string json)
        {
            try
            {
                // Blank text comes back as null from the deserializer, and text that is not JSON
                // throws a JsonException that becomes null below.
                return JsonConvert.DeserializeObject<LicenseInfo>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
