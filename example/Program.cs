/*
 * Runs every licensing job once from the command line so its outcome can be seen on the console.
 * Main stores the options folder in a HostLicenseContext and makes it
 * LicenseManager.CurrentContext. It then takes the ILicenseService from that context and drives
 * the jobs in a fixed order: read the config, save the login options, read it again, log in to the
 * full and trial licenses, verify, switch, log out, check the plugin and read the config once
 * more. Each job goes through Run, which prints the result or the refusal.
 */
using System;
using System.ComponentModel;
using System.IO;
using SnapDevelop.LicenseServices;

namespace LicenseExample
{
    /// <summary>
    /// The host's part: hands in one LicenseService and the folder that keeps the login options.
    /// </summary>
    internal class HostLicenseContext : SDLicenseContextBase, IEnvironment
    {
        /// <summary>
        /// There is one service per context, so every request for ILicenseService gets this same
        /// instance and the providers it holds.
        /// </summary>
        private readonly LicenseService _licenseService = new LicenseService();

        public HostLicenseContext(string userDataDirectory)
        {
            UserDataDirectory = userDataDirectory;
        }

        public string UserDataDirectory { get; }

        /// <summary>
        /// Only ILicenseService and IEnvironment are answered; any other type, IModuleManager
        /// included, gets null.
        /// </summary>
        public override object GetService(Type type)
        {
            if (type == typeof(ILicenseService))
            {
                return _licenseService;
            }
            return type == typeof(IEnvironment) ? this : null;
        }
    }

    [Plugin(Name = "Report Designer", Description = "Designs reports", Author = "Example", Copyright = "Example", Version = "1.0")]
    [LicenseEdition(ProductEdition.Community)]
    internal class ReportDesignerPlugin
    {
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Six arguments are needed: the folder, the account, the password and the three option
            // flags, in the order the usage line shows.
            if (args.Length < 6)
            {
                Console.WriteLine("usage: LicenseExample <folder> <account> <password> <autoLogin> <autoLogout> <rememberMe>");
                return 1;
            }
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(args[0]);
            // This must be set before the service is fetched or a license is checked, because both
            // go through LicenseManager.CurrentContext.
            LicenseManager.CurrentContext = new HostLicenseContext(args[0]);
            var service = (ILicenseService)LicenseManager.CurrentContext.GetService(typeof(ILicenseService));
            string account = args[1];
            string password = args[2];

            Run("GetLicenseConfig()", () => Describe(service.GetLicenseConfig()));
            Run("SetLicenseLoginOptions", () =>
            {
                // bool.Parse takes "true" or "false" in any letter case. Other text throws
                // FormatException, which Run does not catch, so the program stops there.
                service.SetLicenseLoginOptions(bool.Parse(args[3]), bool.Parse(args[4]), bool.Parse(args[5]));
                return "saved";
            });
            Run("GetLicenseConfig()", () => Describe(service.GetLicenseConfig()));
            // Passing true reads the other products' last login rather than this product's saved
            // options.
            Run("GetLicenseConfig(true)", () => Describe(service.GetLicenseConfig(true)));

            var online = service.GetProvider(LicenseType.OnlineLicense);
            var trial = service.GetProvider(LicenseType.OnlineTrialLicense);
            // GetAwaiter().GetResult() blocks and rethrows the task's own exception rather than an
            // AggregateException, so Run's catch of SDLicenseException still matches.
            Run("Online login", () => Describe(online.LoginAsync(account, password).GetAwaiter().GetResult()));
            Run("Trial login", () => Describe(trial.LoginAsync(account, password).GetAwaiter().GetResult()));
            Run("Verify", () => Describe(online.Verify(account, password)));
            Run("Switch", () => Describe(online.SwitchAsync().GetAwaiter().GetResult()));
            Run("Logout", () =>
            {
                online.LogoutAsnyc().GetAwaiter().GetResult();
                return "logged out";
            });
            // For an SDLicense, LicenseKey is the User, so this prints the account that was
            // granted.
            Run("CheckLicense", () => "granted: " + new LicenseChecker().CheckLicense(LicenseManager.CurrentContext, typeof(ReportDesignerPlugin), null, true).LicenseKey);
            Run("GetLicenseConfig()", () => Describe(service.GetLicenseConfig()));
            // The result is 0 even when jobs were refused; only missing arguments give 1.
            return 0;
        }

        /// <summary>
        /// Only SDLicenseException is caught and printed; any other exception ends the program.
        /// </summary>
        private static void Run(string job, Func<string> action)
        {
            Console.WriteLine(job);
            try
            {
                Console.WriteLine("  " + action());
            }
            catch (SDLicenseException ex)
            {
                Console.WriteLine($"  refused: User={ex.User} IsUserLogin={ex.IsUserLogin} IsLicenseLogin={ex.IsLicenseLogin} IsServerError={ex.IsServerError} ServerError={ex.ServerError} LocalError={ex.LocalError} ErrorMessage={ex.ErrorMessage}");
                if (ex.PluginInfo != null)
                {
                    Console.WriteLine($"  {ex.Message} Plugin={ex.PluginInfo.Name} RequiredEdition={ex.PluginInfo.RequiredEdition}");
                }
            }
        }

        private static string Describe(ILicenseConifg config)
        {
            // passwordKept shows only whether a password is stored, never the password itself.
            return $"{config.Type} account={config.UserAccount} passwordKept={!string.IsNullOrEmpty(config.Password)} autoLogin={config.IsAutoLogin} autoLogout={config.IsAutoLogout} rememberMe={config.IsRememberMe}";
        }

        private static string Describe(ILicenseProvider provider)
        {
            return $"logged in: {provider.License.LicenseType} user={provider.License.User} active={provider.License.IsActived} edition={provider.License.ProductEdition}";
        }
    }
}
