using System.Resources;

namespace SnapDevelop.Localization
{
    /// <summary>
    /// The texts of Lang.resx.
    /// </summary>
    internal static class Lang
    {
        private static readonly ResourceManager _resourceManager = new ResourceManager(typeof(Lang));

        public static string LICENSE_ERROR_EXCEPTION_MESSAGE
        {
            get { return _resourceManager.GetString(nameof(LICENSE_ERROR_EXCEPTION_MESSAGE)); }
        }

        /// <summary>
        /// The text of the resource named by key, or null where there is none.
        /// </summary>
        public static string GetString(this string key)
        {
            return string.IsNullOrEmpty(key) ? null : _resourceManager.GetString(key);
        }
    }
}
