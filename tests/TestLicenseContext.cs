using System;
using System.ComponentModel;
using System.IO;
using SnapDevelop.LicenseServices;
using Xunit;

// The license context and LoginUserOptions.Current are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LicenseServices.Tests
{
    /// <summary>
    /// The host's part: one LicenseService, a temporary folder for the login options and, where a
    /// test sets one, a module manager.
    /// </summary>
    internal class TestLicenseContext : SDLicenseContextBase, IEnvironment
    {
        private static readonly TestLicenseContext _current = new TestLicenseContext();

        public LicenseService Service { get; } = new LicenseService();
        public IModuleManager ModuleManager { get; set; }
        public string UserDataDirectory { get; } = Directory.CreateTempSubdirectory().FullName;

        public static TestLicenseContext Use()
        {
            _current.License = null;
            _current.ModuleManager = null;
            LicenseManager.CurrentContext = _current;
            return _current;
        }

        public override object GetService(Type type)
        {
            if (type == typeof(ILicenseService))
            {
                return Service;
            }
            if (type == typeof(IModuleManager))
            {
                return ModuleManager;
            }
            return type == typeof(IEnvironment) ? this : null;
        }
    }
}
