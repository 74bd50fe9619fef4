using System.ComponentModel;

namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// The host sets LicenseManager.CurrentContext to its own subclass, whose GetService(Type)
    /// hands in the ILicenseService, the IEnvironment and, where it has one, the IModuleManager.
    /// </summary>
    public abstract class SDLicenseContextBase : LicenseContext
    {
        public ILicense License { get; set; }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }
    }
}
