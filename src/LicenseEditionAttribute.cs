using System;

namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// The least edition that a plugin class needs; a class without it needs None.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LicenseEditionAttribute : Attribute
    {
        public LicenseEditionAttribute(ProductEdition edition)
        {
            Edition = edition;
        }

        public ProductEdition Edition { get; }
    }
}
