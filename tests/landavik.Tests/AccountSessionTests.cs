/*
 * Drives the whole app headless through its account and session flows and checks both the screens
 * and the web API store after each step. Each test starts the app on a new or prepared data
 * directory, acts through view models and controls, then pumps the headless dispatcher until a
 * condition holds, because commands finish asynchronously. Answers to dialogs are queued on
 * HeadlessPlatform.Replies before the action that raises them and are taken in the order the
 * dialogs appear, while shown messages are read back from HeadlessPlatform.Popups. Users are made
 * directly in the store with random emails, and the current login is read back through a fresh
 * ParamSqlLiteRepository.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using evsaNor.DataAccess;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Sync.Types.UserAccount;
using landavik.Common.Controls;
using landavik.Common.Logging;
using landavik.Common.Resources;
using landavik.Host;
using landavik.Mobile;
using landavik.Mobile.AppIntro;
using landavik.Mobile.Models;
using landavik.Mobile.ViewModels;
using landavik.Mobile.Views;
using Xamarin.Forms;
using Xunit;
using static landavik.Tests.AppSession;

namespace landavik.Tests
{
    /// <summary>
    /// Account and session jobs against the web API stand-in: register, log in, family databases,
    /// log out, error logs sent on start, password reset.
    /// </summary>
    public class AccountSessionTests
    {
        /// <summary>
        /// Password of every user made by NewUser and used by LoggedIn; the register-form theory
        /// treats a five-character password as invalid, so this one must pass that check.
        /// </summary>
        const string Pass = "secret12";

        /// <summary>
        /// Looked up again on each access from the web API that AppSession started, so every test
        /// reaches the same store.
        /// </summary>
        static WebApi.WebApiStore Store => WebApi.WebApiServer.StoreOf(AppSession.WebApi);

        #region helpers
        /// <summary>
        /// Runs the headless loop until done returns true or the time runs out; it returns false on
        /// timeout, which is why callers wrap it in Assert.True. The default is 10 seconds.
        /// </summary>
        static bool Pump(Func<bool> done, int seconds = 10) => HeadlessPlatform.Current.RunUntil(done, TimeSpan.FromSeconds(seconds));

        static void Run(Task t)
        {
            Assert.True(Pump(() => t.IsCompleted));
            // GetResult rethrows a failure of the task as its own exception rather than wrapped,
            // so a broken navigation fails the test with its real cause.
            t.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Empty rather than null when nothing was shown yet, so Contains checks on it fail cleanly
        /// instead of throwing.
        /// </summary>
        static string LastPopup => HeadlessPlatform.Popups.LastOrDefault() ?? string.Empty;

        static App Start(string dir)
        {
            // Drops replies a previous test queued but never used; left in place, they would
            // answer this app's first dialogs.
            while (HeadlessPlatform.Replies.TryDequeue(out _)) { }
            return AppSession.Start(dir);
        }

        /// <summary>A user of the stand-in; used: its database was already used on another device.</summary>
        static string NewUser(bool activated = true, bool used = false)
        {
            // Ten hex characters from a new Guid keep the address unique, so tests sharing the
            // store never hit an earlier registration.
            string email = "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            var user = Store.Register(email, email, Pass, Guid.Empty, 0);
            if (activated) Store.Activate(email);
            // Records the user's first database as used by a device called "other"; the login flow
            // then treats it as an existing database, and the login test later checks that a
            // second device appears.
            if (used) Store.UpdateFamilyDb(user, new UpdateFamilyDb { idDB = Store.FamilyDbs(email)[0].Id, idDevice = "other" });
            return email;
        }

        /// <summary>Fills the login form and taps "log in"; returns when the form is done.</summary>
        static LoginViewModel LogIn(App app, string email, string password)
        {
            // The top page must be the login page here; otherwise the cast throws.
            var vm = (LoginViewModel)Top(app).BindingContext;
            vm.Login = email;
            vm.Password = password;
            vm.LoginCommand.Execute(null);
            // Waits up to 20 seconds for IsBusy to clear, then RunUntilIdle lets the navigation
            // and popups posted after it finish before the caller looks.
            Assert.True(Pump(() => !vm.IsBusy, 20));
            HeadlessPlatform.Current.RunUntilIdle();
            return vm;
        }

        /// <summary>Taps "skip" on the intro that the first login shows.</summary>
        static void SkipIntro(App app)
        {
            // The failure message carries the screen dump and every popup, showing where the flow
            // stopped instead.
            Assert.True(Pump(() => Top(app) is LANDAVIKAppIntroView), AppSession.Screen(app) + string.Join("\n", HeadlessPlatform.Popups));
            // Found by its resource text; SendClicked raises the click as a tap would.
            var skip = All<Button>(Top(app)).First(b => b.Text == CommonResources.WebViewSkipText);
            ((IButtonController)skip).SendClicked();
            HeadlessPlatform.Current.RunUntilIdle();
        }

        static App LoggedIn(string email)
        {
            // Queues no dialog replies, so it only suits users whose single database is unused,
            // which the login test shows goes straight to the start view.
            var app = Start(AppSession.NewDataDir());
            LogIn(app, email, Pass);
            SkipIntro(app);
            return app;
        }

        /// <summary>The database selection, once it has loaded its list.</summary>
        static FamilyDbSelectionViewModel ShowDbSelection(App app)
        {
            // Waits for the page first, then for its list to be filled and the view model no
            // longer busy, since the list loads after the page appears.
            Assert.True(Pump(() => Top(app) is FamilyDbSelectionPage));
            var vm = (FamilyDbSelectionViewModel)Top(app).BindingContext;
            Assert.True(Pump(() => vm.EntitiesList4Tree != null && !vm.IsBusy));
            HeadlessPlatform.Current.RunUntilIdle();
            return vm;
        }

        static SettingsViewModel OpenSettings(App app)
        {
            // Run waits for the navigation task and rethrows its failure; the settings page is
            // then on top.
            Run(((MainPage)app.MainPage).NavigateFromMenu(MenuItemType.Settings, true));
            return (SettingsViewModel)Top(app).BindingContext;
        }

        static FamilyDbSelectionViewModel OpenDbSelectionFromSettings(App app)
        {
            // The "BASE" parameter makes the settings command open the database selection.
            OpenSettings(app).ButtonCommand.Execute("BASE");
            return ShowDbSelection(app);
        }

        /// <summary>
        /// Taps the first LANDAVIKButton whose text is the OK resource; First throws when the page
        /// has none.
        /// </summary>
        static void TapOk(Page page) => Tap(All<LANDAVIKButton>(page).First(b => b.Text == CommonResources.OKText));

        static MenuPageViewModel Menu(App app) => (MenuPageViewModel)((MainPage)app.MainPage).Master.BindingContext;

        /// <summary>
        /// A new repository on each access, so every read reflects the parameters stored at that
        /// moment.
        /// </summary>
        static ParamSqlLiteRepository Params => new ParamSqlLiteRepository();
        #endregion helpers

        [Fact]
        public void RegisterSendsActivationMailAndShowsInstructions()
        {
            var app = Start(AppSession.NewDataDir());
            var login = (LoginViewModel)Top(app).BindingContext;
            login.RegisterCommand.Execute(null);
            Assert.True(Pump(() => Top(app) is RegisterPage));
            var reg = (RegisterViewModel)Top(app).BindingContext;
            string email = "r" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";

            // Entered in upper case while the checks below use the lower-case address, so
            // registration lowercases the email before the message and the store see it.
            reg.Email = email.ToUpper();
            reg.Password = Pass;
            reg.RegisterCommand.Execute(null);

            Assert.True(Pump(() => Top(app) is LoginPage));
            Assert.Contains(string.Format(AppResources.RegistrationMessage, email), LastPopup);
            // The account stays unactivated, and exactly one activation mail was sent.
            Assert.False(Store.FindUser(email).Activated);
            Assert.Single(Store.Mails(email), m => m.Kind == "activation");
            Assert.True(login.InstructionsFromRegistrationVisible);
            Assert.Contains("[button] " + AppResources.ResendActivationMail, AppSession.Screen(app));
        }

        /// <summary>
        /// Each row gives the input and the flag expected: an empty email and one without a domain
        /// fail the email check, and a five-character password fails the password check.
        /// </summary>
        [Theory]
        [InlineData("", Pass, true, false)]
        [InlineData("jan@", Pass, true, false)]
        [InlineData("short@example.com", "12345", false, true)]
        public void RegisterFormCatchesBadInputBeforeTheServer(string email, string password, bool emailInvalid, bool passwordInvalid)
        {
            var app = Start(AppSession.NewDataDir());
            // Built directly instead of navigated to, so only its view model is exercised and the
            // page is never shown.
            var reg = (RegisterViewModel)new RegisterPage().BindingContext;
            int users = Store.Users().Count;

            reg.Email = email;
            reg.Password = password;
            reg.RegisterCommand.Execute(null);
            HeadlessPlatform.Current.RunUntilIdle();

            Assert.Equal(emailInvalid, reg.IsEmailInvalid);
            Assert.Equal(passwordInvalid, reg.IsPasswordInvalid);
            // An unchanged user count and no popups show the request never reached the server.
            Assert.Equal(users, Store.Users().Count);
            Assert.Empty(HeadlessPlatform.Popups);
        }

        [Fact]
        public void RegisteringTheSameEmailAgainIsRefused()
        {
            string email = NewUser();
            var app = Start(AppSession.NewDataDir());
            ((LoginViewModel)Top(app).BindingContext).RegisterCommand.Execute(null);
            Assert.True(Pump(() => Top(app) is RegisterPage));
            var reg = (RegisterViewModel)Top(app).BindingContext;

            reg.Email = email;
            reg.Password = Pass;
            reg.RegisterCommand.Execute(null);

            // Waits for the server's refusal text; the page stays open and no second mail goes
            // out.
            Assert.True(Pump(() => LastPopup.Contains("Użytkownik o podanym loginie już istnieje!")));
            Assert.IsType<RegisterPage>(Top(app));
            Assert.Single(Store.Mails(email));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LogInGetsTokenUserAndDatabaseThenTheStartView(bool existingDatabase)
        {
            string email = NewUser(used: existingDatabase);
            var db = Store.FamilyDbs(email).Single();
            var app = Start(AppSession.NewDataDir());
            // An existing account chooses its database (with one, it is taken after the message) and
            // where its data comes from: here, made on this device.
            if (existingDatabase)
            {
                // Confirms the message about the old account; the next reply picks local
                // initialization in the following choice dialog.
                HeadlessPlatform.Replies.Enqueue(true);
                HeadlessPlatform.Replies.Enqueue(CommonResources.SyncInitializeLocally);
            }

            LogIn(app, email, Pass);
            SkipIntro(app);
            if (existingDatabase)
            {
                Assert.True(Pump(() => HeadlessPlatform.Popups.Any(p => p.Contains(CommonResources.SyncInitializeLocally)) && Top(app) is TransactionsListPage));
                Assert.Contains(string.Format(AppResources.AfterInstalOldAccontMsg, email), string.Join("\n", HeadlessPlatform.Popups));
                Assert.Contains(CommonResources.DatabaseIsEmpty, string.Join("\n", HeadlessPlatform.Popups));
            }

            Assert.IsType<TransactionsListPage>(Top(app));
            Assert.Contains(Menu(app).MenuList, x => x.ParentItem.Id == MenuItemType.Logout);
            // The login is stored as active, with the user, database and login name returned by
            // the server.
            Assert.True(Params.IsActiveLogin());
            Assert.Equal(Store.FindUser(email).Id, Params.CurrentUserId);
            Assert.Equal(db.Id, Params.CurrentFamilyDbId);
            Assert.Equal(email, Params.CurrentUserLogin);
            // UpdateUserInfo tells the stand-in that this device uses the database.
            Assert.True(Pump(() => Store.FamilyDbs(email).Single().Devices.Any(d => d.idDevice != "other")));
        }

        /// <summary>
        /// A wrong and an empty password both end on the same inline message.
        /// </summary>
        [Theory]
        [InlineData("wrong-password")]
        [InlineData("")]
        public void LogInWithWrongDataShowsTheIncorrectDataMessage(string password)
        {
            string email = NewUser();
            var app = Start(AppSession.NewDataDir());

            var vm = LogIn(app, email, password);

            Assert.IsType<LoginPage>(Top(app));
            Assert.True(vm.IncorrectLoginDataVisible);
            Assert.Contains(AppResources.IncorrectLoginData, AppSession.Screen(app));
            // The error appears on the page itself, not as a popup, and no login is stored.
            Assert.Empty(HeadlessPlatform.Popups);
            Assert.False(Params.IsActiveLogin());
        }

        /// <summary>
        /// Rows: while still unactivated, the resend brings a second mail; activated in between,
        /// the server answers with a different text and the count stays at the single registration
        /// mail.
        /// </summary>
        [Theory]
        [InlineData(false, "Mail został wysłany.", 2)]
        [InlineData(true, "Konto zostało już aktywowane!", 1)]
        public void NotActivatedAccountOffersToResendTheActivationMail(bool activatedMeanwhile, string reply, int mails)
        {
            string email = NewUser(activated: false);
            var app = Start(AppSession.NewDataDir());

            var vm = LogIn(app, email, Pass);

            // Login of an unactivated account shows a popup and the resend button instead of
            // moving on.
            Assert.Contains(AppResources.ERR_AccountNotActivated, LastPopup);
            Assert.True(vm.InstructionsFromRegistrationVisible);
            Assert.Contains("[button] " + AppResources.ResendActivationMail, AppSession.Screen(app));
            if (activatedMeanwhile) Store.Activate(email);

            vm.ResendActivationMailCommand.Execute(null);

            Assert.True(Pump(() => LastPopup.Contains(reply)));
            Assert.Equal(mails, Store.Mails(email).Count);
        }

        [Fact]
        public void FamilyDatabasesAreListedAndAnotherCanBeChosen()
        {
            string email = NewUser();
            var second = Guid.NewGuid();
            // A second database is added straight in the store; the list below shows it before the
            // default one.
            Store.UpdateFamilyDb(Store.FindUser(email), new UpdateFamilyDb { idDB = second, sDBName = "Działka" });
            var app = Start(AppSession.NewDataDir());
            LogIn(app, email, Pass);
            SkipIntro(app);

            // Two databases: the existing account picks one on the selection page.
            var vm = ShowDbSelection(app);
            Assert.Equal(new[] { "Działka", WebApi.WebApiStore.DefaultFamilyDbName }, vm.EntitiesList4Tree.Select(x => x.Name));
            // Chooses the default database, not the new one; the reply queued next answers the
            // data-source choice that OK raises.
            vm.CheckFamilyDb(vm.EntitiesList4Tree.First(x => x.Id != second));
            HeadlessPlatform.Replies.Enqueue(CommonResources.SyncInitializeLocally);
            TapOk(Top(app));

            Assert.True(Pump(() => !(Top(app) is FamilyDbSelectionPage)));
            Assert.Contains(CommonResources.DatabaseIsEmpty, string.Join("\n", HeadlessPlatform.Popups));
            Assert.NotEqual(second, Params.CurrentFamilyDbId);
            // After the empty-database message and local initialization, the chosen local database
            // holds data.
            Assert.False(landavik.Common.AFContainer.DataBaseManager.IsEmptyDb(Params.CurrentFamilyDbId));
            // The server marks the chosen database as the last used one once the app reports it.
            Assert.True(Pump(() => Store.FamilyDbs(email).Single(d => d.LastUsed).Id == Params.CurrentFamilyDbId));
        }

        [Fact]
        public void NewFamilyDatabaseNeedsAFreeNameAndReachesTheServer()
        {
            string email = NewUser();
            var app = LoggedIn(email);
            var vm = OpenDbSelectionFromSettings(app);
            // The first name offered, the default name in upper case, is refused as taken, so the
            // name check ignores case; "Działka" is accepted after it.
            HeadlessPlatform.Replies.Enqueue(WebApi.WebApiStore.DefaultFamilyDbName.ToUpper());
            HeadlessPlatform.Replies.Enqueue(true);
            HeadlessPlatform.Replies.Enqueue("Działka");

            vm.AddEntityCommand.Execute(null);

            // Waits until no modal page is left and the selection page is gone.
            Assert.True(Pump(() => !(Program.OpenedPage(app).Navigation.ModalStack.Any() || Top(app) is FamilyDbSelectionPage)));
            Assert.Contains(string.Format(AppResources.ERR_NameDatabaseExist, WebApi.WebApiStore.DefaultFamilyDbName.ToUpper()), string.Join("\n", HeadlessPlatform.Popups));
            Assert.Equal("Działka", Params.GetCurrentFamilyDb().Name);
            Assert.True(Pump(() => Store.FamilyDbs(email).Any(d => d.Name == "Działka" && d.LastUsed && d.Id == Params.CurrentFamilyDbId)));
        }

        [Fact]
        public void FamilyDatabaseIsDeletedOnTheServerButNotTheOnlyOne()
        {
            string email = NewUser();
            var second = Guid.NewGuid();
            var app = LoggedIn(email);
            // Added after login, so the app only learns of it when the selection page loads.
            Store.UpdateFamilyDb(Store.FindUser(email), new UpdateFamilyDb { idDB = second, sDBName = "Działka" });
            var vm = OpenDbSelectionFromSettings(app);
            Assert.Equal(2, vm.EntitiesList4Tree.Count);
            // One reply for each yes/no dialog the deletion raises.
            HeadlessPlatform.Replies.Enqueue(true);
            HeadlessPlatform.Replies.Enqueue(true);

            vm.DeleteFamilyDatabase(vm.EntitiesList4Tree.First(x => x.Id == second));

            Assert.True(Pump(() => vm.EntitiesList4Tree.Count == 1));
            // Deletion reaches both the server and the locally stored database list.
            Assert.DoesNotContain(Store.FamilyDbs(email), d => d.Id == second);
            Assert.DoesNotContain(Params.GetCurrentFamilyDbList(), d => d.Id == second);

            // Deleting the last remaining database is refused with a popup, and the store still
            // holds it.
            vm.DeleteFamilyDatabase(vm.EntitiesList4Tree.Single());

            Assert.True(Pump(() => LastPopup.Contains("Nie można usunąć jedynej bazy danych.")));
            Assert.Single(Store.FamilyDbs(email));
        }

        [Fact]
        public void LogoutFromTheMenuOpensLoginAndSoDoesTheNextStart()
        {
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, "Accounts");
            var app = Start(dir);
            var menu = Menu(app);

            menu.GroupMenuTap(menu.MenuList.Single(x => x.ParentItem.Id == MenuItemType.Logout));

            Assert.True(Pump(() => Top(app) is LoginPage));
            // Logging out removes the logout entry from the menu.
            Assert.DoesNotContain(menu.MenuList, x => x.ParentItem.Id == MenuItemType.Logout);
            Assert.True(Pump(() => !Params.IsActiveLogin()));
            // A new start on the same data directory opens login again, so the logout was stored,
            // not just shown.
            Assert.IsType<LoginPage>(Top(Start(dir)));
            Assert.False(Params.IsActiveLogin());
        }

        [Fact]
        public void ErrorLogsAreKeptUntilSentOnStartThenMarkedSent()
        {
            // The account is kept in the store between tests and PrepareLoggedIn(dir, null) signs
            // in as it, so it is registered and activated only when missing.
            if (Store.FindUser("jan@example.com") == null)
            {
                Store.Register("jan@example.com", "jan@example.com", Pass, Guid.Empty, 0);
                Store.Activate("jan@example.com");
            }
            var dir = AppSession.NewDataDir();
            Start(dir);
            string message = "Test error " + Guid.NewGuid();
            // Reads the local log table on each call, blocking on the query, and returns the row
            // holding this test's message or null.
            Func<LogEntity> local = () => Global.landavikConnection.Table<LogEntity>().ToListAsync().Result.SingleOrDefault(l => l.Value.Contains(message));

            // Nobody is logged in: the stand-in refuses the log, which stays in the database unsent.
            LogErrorManager.LogError(message);
            AppSession.WaitFor(() => local() != null);
            Assert.False(local().SendedToCloude);
            Assert.DoesNotContain(Store.Logs(), l => l.Entry.LogContent.Contains(message));

            // Logged in (with an expired token, so the app logs in again), the next start sends it.
            AppSession.PrepareLoggedIn(dir, null);
            Start(dir);

            AppSession.WaitFor(() => local().SendedToCloude);
            var sent = Store.Logs("jan@example.com").Single(l => l.Entry.LogContent.Contains(message));
            // The sent entry carries this host's device identifier.
            Assert.Equal(new HostDeviceService().GetDevIdent(), sent.Entry.LogDevice);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PasswordResetFromSettingsReachesTheServerWhenConfirmed(bool confirm)
        {
            string email = NewUser();
            var app = LoggedIn(email);
            var settings = OpenSettings(app);
            // Answers the confirmation that the reset command asks for.
            HeadlessPlatform.Replies.Enqueue(confirm);

            settings.ButtonCommand.Execute("RESET");

            // The popup text tells whether the mail was sent or the question was only declined.
            Assert.True(Pump(() => LastPopup.Contains(confirm ? "został wysłany mail" : "zresetować hasło")));
            HeadlessPlatform.Current.RunUntilIdle();
            // Confirmed, one reset and one reset mail reach the store; declined, none.
            Assert.Equal(confirm ? 1 : 0, Store.PasswordResets(email).Count);
            Assert.Equal(confirm ? 1 : 0, Store.Mails(email).Count(m => m.Kind == "reset"));
        }
    }
}
