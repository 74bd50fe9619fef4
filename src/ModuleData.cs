/*
 * One module entry that an IModuleManager hands out. The tests match plugin entries to a class by
 * Id and IsPlugin.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    public class ModuleData
    {
        public Guid Id { get; set; }
        public bool IsPlugin { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public string Copyright { get; set; }
        public string Url { get; set; }
        public string Version { get; set; }
    }
}
