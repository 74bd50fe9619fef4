/*
 * Describes a plugin inside an SDLicenseException: its texts, plus the least edition the check
 * required.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    public class PluginInfo
    {
        public ProductEdition RequiredEdition { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public String Author { get; set; }
        public String CopyRight { get; set; }
        public String URL { get; set; }
        public String Version { get; set; }
    }
}
