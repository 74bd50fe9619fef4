/*
 * Identifies a product by type, version, minor version and the IsDistinguishWinUser flag.
 * LicenseService.Init compares these fields to decide whether re-initialisation is needed.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    internal class ProductVersion : IProductVersion
    {
        public ProductType Type { get; set; }
        /// <summary>
        /// PBC and PBD map to the same display name and SD to another; any other type yields an
        /// empty string.
        /// </summary>
        public string ProductType
        {
            get
            {
                switch (Type)
                {
                    case LicenseServices.ProductType.PBC:
                        return "PowerBuilder";
                    case LicenseServices.ProductType.PBD:
                        return "PowerBuilder";
                    case LicenseServices.ProductType.SD:
                        return "SnapDevelop";
                    default:
                        return "";
                }
            }
        }
        public string Version { get; set; }
        public string MinorVersion { get; set; }
        public bool IsDistinguishWinUser { get; set; }
    }
}
