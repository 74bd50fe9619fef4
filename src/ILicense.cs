/*
 * The read-only view of a license: account, password, activation, edition and kind.
 */
namespace SnapDevelop.LicenseServices
{
    public interface ILicense
    {
        string User { get; }
        string Password { get; }
        bool IsActived { get; }
        ProductEdition ProductEdition { get; }
        LicenseType LicenseType { get; }
    }
}
