/*
 * Operations of a license provider: it exposes the current License and offers login, logout,
 * verify and switch. Login, Verify and Switch return a provider, and the async forms accept a
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SnapDevelop.LicenseServices
{
    public interface ILicenseProvider
    {
        ILicense License { get; }
        ILicenseProvider Login(string user, string pwd);
        void Logout();
        ILicenseProvider Verify(string user, string pwd);

        ILicenseProvider Switch();

        Task<ILicenseProvider> LoginAsync(string user, string pwd, CancellationToken cancellationToken = default);
        Task LogoutAsnyc(CancellationToken cancellationToken = default);
        Task<ILicenseProvider> SwitchAsync(CancellationToken cancellationToken = default);
    }
}
