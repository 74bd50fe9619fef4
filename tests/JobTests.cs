/*
 * Runs xUnit tests that drive each host job end to end: saving and reading login options, full and
 * trial logins, verify, switch, logout and the plugin check. xUnit builds a new class instance for
 * each test, so each test gets a context of its own from TestLicenseContext.Use. Several tests
 * read the saved config after a refused call to show what a refusal keeps or changes.
 */
using System.IO;
using System.Threading.Tasks;
using SnapDevelop.LicenseServices;
using Xunit;

namespace LicenseServices.Tests
{
    [Plugin(Name = "Report Designer")]
    [LicenseEdition(ProductEdition.Community)]
    internal class ReportDesignerPlugin
    {
    }

    /// <summary>
    /// One test a job, through LicenseService, the providers and LicenseChecker as the host joins
    /// them. The stand-in's licence server refuses every login.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The tests compare the saved config's account with this one.
        /// </summary>
        private const string ACCOUNT = "user@example.com";
        private readonly TestLicenseContext _context = TestLicenseContext.Use();

        [Fact]
        public void SavedLoginOptionsAreReadBackFromTheEncryptedFile()
        {
            // The arguments are, in order, autoLogin, autoLogout and rememberMe, as the asserts
            // below show.
            _context.Service.SetLicenseLoginOptions(false, true, false);
            // The in-memory options are changed after saving; since the config still reports
            // false, it is not built from LoginUserOptions.Current.
            LoginUserOptions.Current.IsAutoLogin = true;

            var config = _context.Service.GetLicenseConfig();

            Assert.False(config.IsAutoLogin);
            Assert.True(config.IsAutoLogout);
            Assert.False(config.IsRememberMe);
            var saved = File.ReadAllText(Path.Combine(_context.UserDataDirectory, "AccountsOptions.json"));
            // The saved text must not hold the plain property name, which the test takes to mean
            // the file is encrypted.
            Assert.DoesNotContain("IsAutoLogin", saved);
        }

        [Fact]
        public void OtherProductsLastLoginHasNoAccountAndKeepsThisProductCurrent()
        {
            _context.Service.SetLicenseLoginOptions(false, false, false);

            // Passing true gives a config with an empty account and all three options on, even
            // though this product's options were just saved as false.
            var config = _context.Service.GetLicenseConfig(true);

            Assert.Equal(LicenseType.OnlineLicense, config.Type);
            Assert.Equal("", config.UserAccount);
            Assert.True(config.IsAutoLogin && config.IsAutoLogout && config.IsRememberMe);
            // Reading the other products' login leaves this product's native info as it was saved.
            Assert.False(PBLienseWrapper.GetProductInfo().IsAutoLogin);
        }

        [Fact]
        public async Task RefusedOnlineLoginKeepsTheAccount()
        {
            var ex = await Assert.ThrowsAsync<SDLicenseException>(() => _context.Service.GetProvider(LicenseType.OnlineLicense).LoginAsync(ACCOUNT, "secret"));

            Assert.True(ex.IsUserLogin);
            Assert.False(ex.IsLicenseLogin);
            // IsServerError is true, so the code is found in ServerError rather than LocalError.
            Assert.True(ex.IsServerError);
            Assert.Equal((int)LicenseServerError.ValiedLicenseNotFound, ex.ServerError);
            Assert.False(string.IsNullOrEmpty(ex.ErrorMessage));
            // A login refused for want of a license still saves the account and password that were
            // typed.
            var config = _context.Service.GetLicenseConfig();
            Assert.Equal(LicenseType.OnlineLicense, config.Type);
            Assert.Equal(ACCOUNT, config.UserAccount);
            Assert.Equal("secret", config.Password);
        }

        [Fact]
        public async Task RefusedTrialLoginSavesTheTrialType()
        {
            var ex = await Assert.ThrowsAsync<SDLicenseException>(() => _context.Service.GetProvider(LicenseType.OnlineTrialLicense).LoginAsync(ACCOUNT, "secret"));

            Assert.Equal((int)LicenseServerError.ValiedLicenseNotFound, ex.ServerError);
            Assert.Equal(LicenseType.OnlineTrialLicense, _context.Service.GetLicenseConfig().Type);
        }

        [Fact]
        public void VerifyWithoutAStoredLicenseIsALocalError()
        {
            // Without an earlier login there is nothing stored to verify, so the refusal comes
            // from the local side with LicenseLocalError.ValidLicenseNotFound, a different enum
            // from the server's ValiedLicenseNotFound.
            var ex = Assert.Throws<SDLicenseException>(() => _context.Service.GetProvider(LicenseType.OnlineLicense).Verify(ACCOUNT, "secret"));

            Assert.False(ex.IsServerError);
            Assert.Equal((int)LicenseLocalError.ValidLicenseNotFound, ex.LocalError);
        }

        [Fact]
        public async Task SwitchFromAnInactiveOnlineLicenseLogsInToTheTrial()
        {
            var online = _context.Service.GetProvider(LicenseType.OnlineLicense);
            // The refused login still leaves the provider holding the account that the switch then
            // uses.
            await Assert.ThrowsAsync<SDLicenseException>(() => online.LoginAsync(ACCOUNT, "secret"));

            // The switch tries the trial login with that account; it is refused with the same
            // server code, yet the saved type becomes the trial.
            var ex = await Assert.ThrowsAsync<SDLicenseException>(() => online.SwitchAsync());

            Assert.Equal(ACCOUNT, ex.User);
            Assert.Equal((int)LicenseServerError.ValiedLicenseNotFound, ex.ServerError);
            Assert.Equal(LicenseType.OnlineTrialLicense, _context.Service.GetLicenseConfig().Type);
        }

        [Fact]
        public async Task LogoutOfALicenseNotLoggedInDoesNothing()
        {
            var online = _context.Service.GetProvider(LicenseType.OnlineLicense);

            // A logout without an earlier login completes without throwing, and the license stays
            // inactive.
            await online.LogoutAsnyc();

            Assert.False(online.License.IsActived);
        }

        [Fact]
        public void CheckLicenseRefusesAPluginWithoutALicense()
        {
            // The plugin's name from its PluginAttribute appears in the message. The required
            // edition comes from its LicenseEditionAttribute.
            var ex = Assert.Throws<SDLicenseException>(() => new LicenseChecker().CheckLicense(_context, typeof(ReportDesignerPlugin), null, true));

            Assert.Contains("Report Designer", ex.Message);
            Assert.Equal(ProductEdition.Community, ex.PluginInfo.RequiredEdition);
            Assert.True(ex.IsUserLogin);
            Assert.False(ex.IsLicenseLogin);
        }
    }
}
