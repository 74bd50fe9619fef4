/*
 * Carries a module name and the license type that module requires.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    public class LicenseCheckError
    {
        public String Module { get; internal set; }
        public LicenseType RequiredLicenseType { get; internal set; }
    }
}
