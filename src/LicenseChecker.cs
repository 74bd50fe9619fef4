/*
 * Decides whether a plugin type may be used under the license held by the current license context,
 * and either returns that license or throws an SDLicenseException. CheckLicense first gets the
 * type's display details and required edition through InitPlugInfo. InitPlugInfo prefers module
 * data registered with the module manager and otherwise reads the type's own plugin attributes.
 * The exception is built before the check and filled in while the license is inspected, so a
 * failure reports the user, activation state and license whenever a license was found.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using SnapDevelop.Localization;

namespace SnapDevelop.LicenseServices
{
    public class LicenseChecker : ILicenseChecker
    {
        /// <summary>
        /// Returns the context's license only when it is activated and its ProductEdition is at
        /// least the plugin's RequiredEdition. Any other case ends in the throw: a context that is
        /// not an SDLicenseContextBase, a null license, an inactive license or an edition that is
        /// too low.
        /// </summary>
        public License CheckLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            PluginInfo pluginInfo = InitPlugInfo(type);
            string indication = string.Format(Lang.LICENSE_ERROR_EXCEPTION_MESSAGE, pluginInfo.Name);

            var sdEx = new SDLicenseException(type, instance, indication)
            {
                IsUserLogin = true,
                IsLicenseLogin = false,
                PluginInfo = pluginInfo
            };

            var sdContext = context as SDLicenseContextBase;
            if (sdContext != null)
            {
                var license = sdContext.License;
                if (license != null)
                {
                    sdEx.User = license.User;
                    sdEx.IsLicenseLogin = license.IsActived;
                    sdEx.License = license;
                    if (license.IsActived && pluginInfo.RequiredEdition <= license.ProductEdition)
                    {
                        return license as License;
                    }
                }
            }

            throw sdEx;
        }
        private PluginInfo InitPlugInfo(Type module)
        {
            var pluginGuid = module.GetCustomAttributes<GuidAttribute>().FirstOrDefault();

            ModuleData pluginData = null;
            var moduleMgr = (LicenseManager.CurrentContext as SDLicenseContextBase).GetService<IModuleManager>();
            if (moduleMgr != null)
            {
                if (!string.IsNullOrWhiteSpace(pluginGuid?.Value))
                {
                    // Matches a plugin module whose Id string equals the type's Guid attribute,
                    // ignoring case. The first match wins, and no match leaves pluginData null.
                    pluginData = moduleMgr.GetModuleDatas(x => x.IsPlugin && x.Id.ToString().Equals(pluginGuid.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                }
            }
            // 如果是插件，从moduleMgr寻找
            if (pluginData != null)
            {
                PluginInfo result = new PluginInfo();
                LicenseEditionAttribute editionAttr = module.GetCustomAttributes<LicenseEditionAttribute>().FirstOrDefault();
                result.RequiredEdition = editionAttr == null ? ProductEdition.None : editionAttr.Edition;
                // Each text field falls back to the raw module value when GetString yields null.
                result.Name = pluginData.Name.GetString() ?? pluginData.Name;
                result.Description = pluginData.Description.GetString() ?? pluginData.Description;
                result.Author = pluginData.Author.GetString() ?? pluginData.Author;
                result.CopyRight = pluginData.Copyright.GetString() ?? pluginData.Copyright;
                result.URL = pluginData.Url.GetString() ?? pluginData.Url;
                result.Version = pluginData.Version.GetString() ?? pluginData.Version;
                return result;
            }
            else
            {
                PluginInfo result = new PluginInfo();
                var pluginAttr = PlugInfoFinder.GetPluginInfoByType(module);
                LicenseEditionAttribute editionAttr = module.GetCustomAttributes<LicenseEditionAttribute>().FirstOrDefault();
                result.RequiredEdition = editionAttr == null ? ProductEdition.None : editionAttr.Edition;
                result.Name = pluginAttr.Name;
                result.Description = pluginAttr.Description;
                result.Author = pluginAttr.Author;
                result.CopyRight = pluginAttr.Copyright;
                result.URL = pluginAttr.Url;
                result.Version = pluginAttr.Version;
                return result;
            }
        }

    }
}
