/*
 * The product kinds written into the product info sent to the native library.
 */
namespace SnapDevelop.LicenseServices
{
    public enum ProductType
    {
        PBC,
        PBD,
        SD
    }
}
