/*
 * Describes the licensed product: its type as an enum and as a string, its version, its minor
 * version and a Windows-user flag.
 */
namespace SnapDevelop.LicenseServices
{
    public interface IProductVersion
    {
        ProductType Type { get; }
        string ProductType { get; }
        string Version { get; }
        string MinorVersion { get; }
        bool IsDistinguishWinUser { get; }
    }
}
