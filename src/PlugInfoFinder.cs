/*
 * Reads the PluginAttribute declared on the class itself, ignoring inherited ones; null when none.
 */
using System;
using System.Reflection;

namespace SnapDevelop.LicenseServices
{
    internal static class PlugInfoFinder
    {
        public static PluginAttribute GetPluginInfoByType(Type type)
        {
            return type.GetCustomAttribute<PluginAttribute>(false);
        }
    }
}
