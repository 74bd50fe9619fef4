/*
 * Runs xUnit tests of the rules the jobs rest on. They cover which refused logins leave the saved
 * account alone and where LicenseChecker takes a plugin's texts from. They also check what
 * LicenseCreator builds, which provider GetLoginedLicenseProvider picks and how the converter
 * treats blank or unreadable text. Each test builds its own license data or module list and passes
 * it in directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SnapDevelop.LicenseServices;
using Xunit;

namespace LicenseServices.Tests
{
    /// <summary>
    /// The module entries below carry this same Guid, which is how the checker test ties this class
    /// to them.
    /// </summary>
    [Guid("6f1c2a4e-3b5d-4e7f-9a1b-2c3d4e5f6a7b")]
    [Plugin(Name = "Attribute name")]
    internal class ListedPlugin
    {
    }

    /// <summary>
    /// The rules and branches that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// A first login saves this account and is refused for want of a license; the later bad
        /// logins must leave it saved.
        /// </summary>
        private const string KEPT_ACCOUNT = "kept@example.com";
        private readonly TestLicenseContext _context = TestLicenseContext.Use();

        /// <summary>
        /// Filters its list with the predicate and keeps the order in which the entries were added.
        /// </summary>
        private class ModuleManager : IModuleManager
        {
            public List<ModuleData> Modules { get; } = new List<ModuleData>();

            public IEnumerable<ModuleData> GetModuleDatas(Func<ModuleData, bool> predicate)
            {
                return Modules.Where(predicate);
            }
        }

        /// <summary>
        /// Each row pairs bad login fields with the server code the test expects for them.
        /// </summary>
        [Theory]
        [InlineData("someone@example.com", " ", LicenseServerError.ParamentInvalid)]
        [InlineData("someone", "secret", LicenseServerError.AccountInvalid)]
        public void LoginRefusedForItsFieldsSavesNothing(string user, string pwd, LicenseServerError expected)
        {
            var provider = _context.Service.GetProvider(LicenseType.OnlineLicense);
            Assert.Throws<SDLicenseException>(() => provider.Login(KEPT_ACCOUNT, "secret"));

            var ex = Assert.Throws<SDLicenseException>(() => provider.Login(user, pwd));

            Assert.Equal((int)expected, ex.ServerError);
            // A login refused for its fields reports IsUserLogin false and saves nothing, so the
            // first account stays.
            Assert.False(ex.IsUserLogin);
            Assert.Equal(KEPT_ACCOUNT, _context.Service.GetLicenseConfig().UserAccount);
        }

        [Fact]
        public void CheckerTakesThePluginsTextsFromTheModuleManagerThatListsIt()
        {
            var modules = new ModuleManager();
            var id = new Guid("6f1c2a4e-3b5d-4e7f-9a1b-2c3d4e5f6a7b");
            modules.Modules.Add(new ModuleData { Id = id, IsPlugin = false, Name = "Not a plugin" });
            // Both entries share the Id, and only the one marked IsPlugin is expected to be used.
            // Its Description is a resource key, and the assert expects that key's text, a format
            // string, in its place.
            modules.Modules.Add(new ModuleData { Id = id, IsPlugin = true, Name = "Module name", Description = "LICENSE_ERROR_EXCEPTION_MESSAGE" });
            _context.ModuleManager = modules;

            var ex = Assert.Throws<SDLicenseException>(() => new LicenseChecker().CheckLicense(_context, typeof(ListedPlugin), null, true));

            Assert.Equal("Module name", ex.PluginInfo.Name);
            Assert.Contains("{0}", ex.PluginInfo.Description);
            // ListedPlugin has no LicenseEditionAttribute, so the required edition is None.
            Assert.Equal(ProductEdition.None, ex.PluginInfo.RequiredEdition);
        }

        [Fact]
        public void CreatorBuildsOnlyTheKindsTheInfoHolds()
        {
            // The info holds full online and offline data but no trial, so only the trial request
            // yields null.
            var info = new LicenseInfo
            {
                OnlineOfficalLicense = new OnlineLicenseData { UserAccount = "a@example.com", LoginState = 1, EditType = "Community", LoginTime = 86400, HoursOfUsed = 5 },
                OfflineLicense = new OfflineLicenseData { UserAccount = "a@example.com", ActiveState = 0 }
            };

            var online = LicenseCreator.CreateLicense(info, null, LicenseType.OnlineLicense);
            var offline = LicenseCreator.CreateLicense(info, null, LicenseType.OfflineLicense);

            Assert.Null(LicenseCreator.CreateLicense(info, null, LicenseType.OnlineTrialLicense));
            Assert.True(online.IsActived);
            Assert.Equal(ProductEdition.Community, online.ProductEdition);
            // LoginTime 86400 Unix seconds becomes 1970-01-02 00:00 UTC, and the LastCheckTime
            // that was never set becomes DateTime.MinValue.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), online.LoginTime);
            Assert.Equal(DateTime.MinValue, online.LastCheckTime);
            Assert.Equal(5L, online.HoursOfUsed);
            // ActiveState 0 is not the active value, so the offline license is inactive.
            Assert.False(offline.IsActived);
            Assert.Equal(LicenseType.OfflineLicense, offline.LicenseType);
        }

        /// <summary>
        /// A logged-in license wins; with both or neither logged in the full one wins. A negative
        /// state also clears the account, so (-1, 0) falls to the trial and (-1, -1) gives no
        /// provider.
        /// </summary>
        [Theory]
        [InlineData(0, 1, LicenseType.OnlineTrialLicense)]
        [InlineData(1, 1, LicenseType.OnlineLicense)]
        [InlineData(0, 0, LicenseType.OnlineLicense)]
        [InlineData(-1, 0, LicenseType.OnlineTrialLicense)]
        [InlineData(-1, -1, null)]
        public void LoggedInProviderPrefersALoggedInLicenseThenTheFullOne(int onlineState, int trialState, LicenseType? expected)
        {
            var info = new LicenseInfo
            {
                OnlineOfficalLicense = new OnlineLicenseData { UserAccount = onlineState < 0 ? null : "a@example.com", LoginState = onlineState },
                OnlineTrialLicense = new OnlineLicenseData { UserAccount = trialState < 0 ? null : "a@example.com", LoginState = trialState }
            };

            var provider = info.GetLoginedLicenseProvider(_context.Service);

            // Assert.Same works because the service hands back the one cached provider for each
            // type.
            Assert.Same(expected.HasValue ? _context.Service.GetProvider(expected.Value) : null, provider);
        }

        [Fact]
        public void ConverterGivesNoInfoAndNoServerAnswerForBlankOrUnreadableText()
        {
            Assert.Null(LicenseJsonConverter.ToLicenseInfo(""));
            Assert.Null(LicenseJsonConverter.ToLicenseInfo("not json"));
            // With no readable answer, the preset Unknow code is what comes back.
            Assert.Equal(LicenseServerError.Unknow, LicenseJsonConverter.ToLicenseSrvResult("").ErrorCode);
        }
    }
}
