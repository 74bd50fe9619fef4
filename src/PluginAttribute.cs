using System;

namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// Describes a plugin class; LicenseChecker shows it when the module manager doesn't list the
    /// plugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public string Copyright { get; set; }
        public string Url { get; set; }
        public string Version { get; set; }
    }
}
