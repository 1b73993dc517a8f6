/*
 * Starts the app against temporary data folders the way the host does and checks the first screen.
 * A new folder gets a database and opens on login, a logged-in user gets the saved start view, and
 * a data path that is a file ends in the splash error. One test switches the process culture to
 * invariant before starting, to check the seeded primary currency.
 */
using System.Globalization;
using System.IO;
using evsaNor.Repository.Repositories.ParamRepository;
using landavik.Common;
using landavik.Host;
using landavik.Mobile.Models;
using landavik.Mobile.Views;
using Xunit;

namespace landavik.Tests
{
    /// <summary>The start as the host does it (SplashActivity, then the app).</summary>
    public class StartTests
    {
        [Fact]
        public void NewDataFolderGetsDatabaseAndOpensLogin()
        {
            var dir = AppSession.NewDataDir();

            var app = AppSession.Start(dir);

            // A fresh folder gets the SQLite database created under DataBase before the login page
            // opens.
            Assert.True(File.Exists(Path.Combine(dir, "DataBase", "landavikSQLite.db")));
            Assert.IsType<LoginPage>(Program.OpenedPage(app));
            var screen = AppSession.Screen(app);
            Assert.Contains("[entry] E-mail", screen);
            Assert.Contains("[button] Zaloguj się", screen);
        }

        [Theory]
        [InlineData("Accounts", typeof(AccountsPage))]
        [InlineData("Info", typeof(SummaryPage))]
        [InlineData("Reports", typeof(ReportsPage))]
        [InlineData(null, typeof(TransactionsListPage))]
        public void LoggedInUserGetsSavedStartViewWithMenu(string savedView, System.Type page)
        {
            var dir = AppSession.NewDataDir();
            // The saved view is stored as the start view; with null, the app falls back to the
            // transactions list, as the last InlineData shows.
            AppSession.PrepareLoggedIn(dir, savedView);

            var app = AppSession.Start(dir);

            Assert.IsType(page, Program.OpenedPage(app));
            Assert.Contains("-- menu", AppSession.Screen(app));
        }

        /// <summary>The menu's last choice of the views that a start can open is the next start's view, also when its page is already made.</summary>
        [Fact]
        public void MenuChoiceIsTheNextStartView()
        {
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, null);
            var main = (MainPage)AppSession.Start(dir).MainPage;
            // Accounts is chosen again after Summary, so the last choice must be saved even though
            // the Accounts page already exists.
            foreach (var (id, saved) in new[] { (MenuItemType.Accounts, "Accounts"), (MenuItemType.Summary, "Info"), (MenuItemType.Accounts, "Accounts") })
            {
                var shown = main.NavigateFromMenu(id, true);
                Assert.True(HeadlessPlatform.Current.RunUntil(() => shown.IsCompleted, System.TimeSpan.FromSeconds(10)));
                // Waits until the stored view parameter matches before the next choice, since
                // saving it can lag behind the navigation.
                AppSession.WaitForStored(stored => stored.GetParamString(eParam.PDB_ViewToShow) == saved);
            }

            // A second start from the same folder must open the last chosen view, which is
            // Accounts.
            Assert.IsType<AccountsPage>(Program.OpenedPage(AppSession.Start(dir)));
        }

        [Fact]
        public void StartWithoutALocaleSeedsZlotyAsThePrimaryCurrency()
        {
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, null);
            // A process with no locale (LANG unset, C.UTF-8), the app's culture taken from it.
            LANDAVIKCommon.AppCurrentCulture = CultureInfo.InvariantCulture;
            LANDAVIKCommon.AppLanguage = "";
            // Both the current cultures and the default thread cultures are set, so threads the
            // app starts also run under the invariant culture.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;

            AppSession.Start(dir);

            Assert.Equal("PLN", AFContainer.CurrencyManager.GetPrimaryCurrency().Name);
        }

        [Fact]
        public void UnusableDataFolderEndsWithTheSplashError()
        {
            // A temporary file, not a folder, is passed as the data path, so the start cannot use
            // it.
            var file = Path.GetTempFileName();

            // Start returns null for this path, yet Main still returns exit code 0.
            Assert.Null(Program.Start(file));
            Assert.Equal(0, Program.Main(new[] { file }));
        }
    }
}
