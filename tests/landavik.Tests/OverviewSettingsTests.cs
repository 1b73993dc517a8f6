/*
 * Starts the app logged in on a new or reused data folder and goes through the main menu: summary,
 * reports, settings, about, context help and the intro after login. Entities are added through the
 * AFContainer managers, and tests wait for parameters written in the background before restarting
 * on the same folder. LogIn registers and activates a user in the web API store, then logs in
 * through the login page. The culture and language are captured when each test's instance is
 * created, and Dispose puts them back. Pump here always drains the main thread after waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evsaNor.Core;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Sync.ConstantValues;
using landavik.AppIntro;
using landavik.Common;
using landavik.Common.Controls;
using landavik.Common.ViewModels;
using landavik.Host;
using landavik.Mobile;
using landavik.Mobile.AppIntro;
using landavik.Mobile.Models;
using landavik.Mobile.Themes;
using landavik.Mobile.ViewControls;
using landavik.Mobile.ViewModels;
using landavik.Mobile.Views;
using OxyPlot.Series;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static landavik.Tests.AppSession;

namespace landavik.Tests
{
    /// <summary>Summary, reports, settings, about and help, and the app intro, from the app's start.</summary>
    public class OverviewSettingsTests : IDisposable
    {
        // The chosen language is process-wide (resource cultures); put it back for the other tests.
        readonly System.Globalization.CultureInfo _culture = LANDAVIKCommon.AppCurrentCulture, _resCulture = AppResources.Culture;
        /// <summary>
        /// Captured together with the two cultures above, when each test's instance is created.
        /// </summary>
        readonly string _lang = LANDAVIKCommon.AppLanguage;

        /// <summary>
        /// xUnit calls Dispose after each test, so a language switch made by a test does not carry
        /// into the next one.
        /// </summary>
        public void Dispose()
        {
            LANDAVIKCommon.AppCurrentCulture = _culture;
            AppResources.Culture = _resCulture;
            LANDAVIKCommon.AppLanguage = _lang;
        }

        static WebApi.WebApiStore Store => WebApi.WebApiServer.StoreOf(AppSession.WebApi);
        static App App => (App)Application.Current;
        /// <summary>
        /// Read anew on each use, so it always gives the page on top at that moment.
        /// </summary>
        static Page Opened => Program.OpenedPage(Application.Current);


        static void SkipIntro()
        {
            var intro = (LANDAVIKAppIntroView)Opened;
            // Only a visible button showing the intro's SkipText is clicked. First throws if there
            // is none.
            All<Button>(intro).First(b => b.IsVisible && b.Text == intro.SkipText).SendClicked();
        }

        /// <summary>A new account on the web API stand-in, logged in through the login page of a fresh start.</summary>
        static MainPage LogIn(string email)
        {
            // The user must exist and be active in the store before the login command runs.
            Store.Register(email, email, "secret12", Guid.NewGuid(), 0);
            Store.Activate(email);
            var main = (MainPage)AppSession.Start(AppSession.NewDataDir()).MainPage;
            var login = (LoginViewModel)Opened.BindingContext;
            login.Login = email;
            login.Password = "secret12";
            login.LoginCommand.Execute(null);
            // Login waits up to 20 seconds for the login page to leave. The result is not
            // asserted.
            Pump(() => !(Opened is LoginPage), 20);
            return main;
        }

        static HeadlessPlatform P => HeadlessPlatform.Current;
        /// <summary>
        /// The condition's result is returned, but the main thread is drained whether it held or
        /// not.
        /// </summary>
        static bool Pump(Func<bool> done, int s = 10) { var r = P.RunUntil(done, TimeSpan.FromSeconds(s)); P.RunUntilIdle(); return r; }

        static MainPage StartLoggedIn(string dir = null)
        {
            // Without a folder, a new one is prepared as logged in. Passing the same folder again
            // restarts the app on the same database.
            if (dir == null) { dir = AppSession.NewDataDir(); AppSession.PrepareLoggedIn(dir, null); }
            return (MainPage)AppSession.Start(dir).MainPage;
        }

        static Page Menu(MainPage main, MenuItemType id)
        {
            // The navigation task is pumped until it completes, and the page on top is returned.
            var t = main.NavigateFromMenu(id, true);
            Pump(() => t.IsCompleted);
            return Program.OpenedPage(Application.Current);
        }

        /// <summary>Entries as the entry pages save them: the amount on the side of the operation.</summary>
        static void Entry(OperationType op, decimal amount, DateTime date, AccountEntity acc, Guid? sub)
        {
            // An income fills the Has side and other operations fill the Owed side. The other
            // side's amount is zero and the marker list is empty.
            var e = new TransactionEntity { Operation = (int)op, Date = date, IdSubCategory = sub };
            if (op == OperationType.Income) { e.AmountHas = amount; e.AmountOwed = 0; e.IdAccountHas = acc.Id; }
            else { e.AmountOwed = amount; e.AmountHas = 0; e.IdAccountOwed = acc.Id; }
            AFContainer.TransactionManager.AddTransaction(e, new List<MarkerElemEntity>(), null);
        }

        static Guid Sub(string category, string name, OperationType type)
        {
            // A category is reused by name when the manager lists it, so "Food" called twice gives
            // both subcategories one category.
            var cat = AFContainer.CategoryManager.GetEntities(false).FirstOrDefault(c => c.Name == category);
            if (cat == null)
            {
                cat = new CategoryEntity { Name = category, Type = (byte)type, Active = 1 };
                AFContainer.CategoryManager.AddEntity(cat);
            }
            var sub = new SubCategoryEntity { Name = name, CategoryId = cat.Id, Active = 1 };
            AFContainer.SubCategoryManager.AddEntity(sub);
            return sub.Id;
        }

        static AccountEntity Account(string name)
        {
            // The new account gets the first account group, the primary currency and today's
            // creation date.
            var acc = new AccountEntity { Name = name, GroupId = AFContainer.AccountsGroupManager.GetEntities(true).First().Id,
                CurrencyId = AFContainer.CurrencyManager.GetPrimaryCurrency().Id, Active = 1, Availability = 1, DateOfCreation = DateTime.Today };
            AFContainer.AccountManager.AddEntity(acc);
            return acc;
        }

        [Fact]
        public void SummaryTotalsAndBarChartFollowThePeriod()
        {
            var main = StartLoggedIn();
            var acc = AFContainer.AccountManager.GetEntities(true).First();
            var now = DateTime.Now;
            // The 10th of last month falls inside that month whatever today's date is.
            var lastMonth = new DateTime(now.Year, now.Month, 10).AddMonths(-1);
            Entry(OperationType.Income, 3000m, now, acc, null);
            Entry(OperationType.Expense, 1800m, now, acc, null);
            Entry(OperationType.Expense, 500m, lastMonth, acc, null);
            AFContainer.AccountManager.CalculateAccountBalance(acc);
            // The balance over all dates is 3000 − 1800 − 500 = 700.
            AppSession.WaitFor(() => AFContainer.AccountManager.GetEntityById(acc.Id).Balance == 700m);

            var page = (SummaryPage)Menu(main, MenuItemType.Summary);
            var vm = (SummaryViewModel)page.BindingContext;
            Pump(() => vm.ChartModel != null);
            Assert.Equal(700m, vm.Summary);
            // This month: income 3000, expense 1800, and their difference of 1200.
            Assert.Equal(new[] { 3000.0, 1800.0, 1200.0 }, Bars(vm));

            // The period arrow back: last month's entries only.
            var filter = (PeriodFilterViewModel)page.FindByName<PeriodFilterPartial>("PeriodFilterCtr").FindByName<View>("cLayout").BindingContext;
            var before = vm.ChartModel;
            // After this move, only last month's 500 expense counts, giving 0, 500 and −500.
            filter.MoveCommand.Execute("0");
            Pump(() => vm.ChartModel != before);
            Assert.Equal(new[] { 0.0, 500.0, -500.0 }, Bars(vm));
            // Opening the summary saved it as the view to show.
            Assert.Equal("Info", AFContainer.ParamManager.GetParamString(eParam.PDB_ViewToShow));
        }

        /// <summary>Runs a change on the report and waits for the table or chart it rebuilds.</summary>
        static void Rebuild(ReportViewModel vm, Action change)
        {
            // Both references are taken before the change. The wait ends when either one is
            // replaced, or after 3 seconds without an assertion.
            object table = vm.TableData, chart = vm.ChartModel;
            change();
            Pump(() => vm.TableData != table || vm.ChartModel != chart, 3);
        }

        [Theory]
        [InlineData(0, 0, "Food=150|Home=1000")]        // expenses by category
        [InlineData(1, 0, "Bread=100|Milk=50|Rent=1000")] // by subcategory
        [InlineData(3, 0, "Bank=1050|Portfel=100")]     // by the account the money leaves
        [InlineData(3, 1, "Bank=3000")]                 // income by the account it enters
        [InlineData(2, 1, "Gotówka=3000")]              // income by account group
        [InlineData(0, 2, "Przychody=3000|Wydatki=1150")] // balance ignores the grouping
        public void ReportGroupsTheEntriesOfThePeriod(int group, int kind, string rows)
        {
            var main = StartLoggedIn();
            var wallet = AFContainer.AccountManager.GetEntities(true).First();
            var bank = Account("Bank");
            var now = DateTime.Now;
            Entry(OperationType.Expense, 100m, now, wallet, Sub("Food", "Bread", OperationType.Expense));
            Entry(OperationType.Expense, 50m, now, bank, Sub("Food", "Milk", OperationType.Expense));
            var rent = Sub("Home", "Rent", OperationType.Expense);
            Entry(OperationType.Expense, 1000m, now, bank, rent);
            // This 999 expense is two months back and outside the period, so no expected figure
            // includes it.
            Entry(OperationType.Expense, 999m, now.AddMonths(-2), bank, rent);
            Entry(OperationType.Income, 3000m, now, bank, Sub("Work", "Salary", OperationType.Income));

            var vm = (ReportViewModel)Menu(main, MenuItemType.Reports).BindingContext;
            // Before any change, the pie totals the period's expenses: 100 + 50 + 1000 = 1150.
            Assert.True(Pump(() => vm.ChartModel?.Series.OfType<PieSeries>().Sum(se => se.Slices.Sum(sl => sl.Value)) == 1150.0), "the first opening shows the period's expenses");
            Rebuild(vm, () => vm.SelectedType = vm.TypeItems[1]);
            Rebuild(vm, () => vm.SelectedGroup = vm.GroupItems.First(g => g.Id == group));
            if (kind != 0) Rebuild(vm, () => vm.SelectedPageCommand.Execute(kind));

            // Body rows leave out the total row and are sorted by name. Each value is printed with
            // up to two decimals.
            var body = vm.TableData.Where(r => !r.Suma).OrderBy(r => r.Name).ToList();
            Assert.Equal(rows, string.Join("|", body.Select(r => $"{r.Name}={r.Value:0.##}")));
            // For the balance, the total row is 3000 + 1150 = 4150 rather than a sum of the body.
            // Otherwise it equals the sum of the body rows.
            Assert.Equal(kind == 2 ? 1850m : body.Sum(r => r.Value), vm.TableData.Single(r => r.Suma).Value);

            // The chart of the same report shows the same groups.
            Rebuild(vm, () => vm.ReportCommand.Execute(null));
            // The slices, ordered by label, must carry the same values as the body rows in name
            // order.
            var slices = ((PieSeries)vm.ChartModel.Series[0]).Slices.OrderBy(sl => sl.Label);
            Assert.Equal(body.Select(r => (double)r.Value), slices.Select(sl => sl.Value));

            // The type and grouping are kept for the next opening.
            AppSession.WaitFor(() => AFContainer.ParamManager.GetParamInt(eParam.MakietaRaportGrupowanie) == group);
            Menu(main, MenuItemType.Home);
            var again = (ReportViewModel)Menu(main, MenuItemType.Reports).BindingContext;
            Pump(() => again.InitVM);
            Assert.Equal(group, again.SelectedGroup.Id);
            Assert.True(again.IsChartVisible);
        }

        [Fact]
        public void ReportWithoutThePrimaryCurrencyShowsTheErrorAndStillOpens()
        {
            var main = StartLoggedIn();
            // The primary currency parameter names a code the app cannot find. The report must
            // still build and show the failure message.
            AFContainer.ParamManager.SetParamString(eParam.ePrimaryCurrency, "XXX");

            var vm = (ReportViewModel)Menu(main, MenuItemType.Reports).BindingContext;
            Assert.True(Pump(() => vm.ChartModel != null), "the report is built");
            Assert.Contains(HeadlessPlatform.Popups, p => p.Contains("Failure get Primary Currency"));
        }

        [Fact]
        public void SettingsAreSavedAppliedAndReadBackOnTheNextStart()
        {
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, null);
            var main = StartLoggedIn(dir);
            var vm = (SettingsViewModel)Menu(main, MenuItemType.Settings).BindingContext;
            vm.ContractorVisible = true;
            vm.LocalizationEnabled = true;
            vm.SynchronizationWithApiEnabled = true;
            vm.RunSyncWithApiOnStart = true;
            vm.ThemeDarkActive = true;
            // The dark theme is applied at once, without a restart.
            Assert.Equal(new DarkTheme(true)["PageBackground"], Application.Current.Resources["PageBackground"]);
            var menu = (MenuPageViewModel)main.Master.BindingContext;
            // With sync enabled, the menu gains a Sync item.
            Assert.Contains(menu.MenuList, m => m.ParentItem.Id == MenuItemType.Sync);

            // The dark theme's colours: the primary colour changed on the colours page and saved.
            vm.ButtonCommand.Execute("COLORSDARK");
            Pump(() => Opened is NavigationPage n && n.CurrentPage is ColorsPage);
            var colors = (NavigationPage)Opened;
            ((ColorsViewModel)colors.CurrentPage.BindingContext).PrimaryColorName = "Red";
            Tap(colors.CurrentPage, landavik.Common.Resources.CommonResources.OKText);
            Pump(() => Opened is SettingsPage);
            // Dark is the theme in use, so the edited primary colour is applied immediately.
            Assert.Equal(Color.Red, Application.Current.Resources["Primary"]);

            // Opening Reports makes it the view to show. The wait below then covers every setting
            // before the restart.
            Menu(main, MenuItemType.Reports);
            AppSession.WaitForStored(p => p.GetParamString(eParam.PDB_ViewToShow) == "Reports"
                && p.GetParamBool(eParam.ContractorVisible) && p.GetParamBool(eParam.AllowedLocalization)
                && p.GetParamBool(eParam.SynchronizationWithApiEnabled) && p.GetParamBool(eParam.RunSyncWithApiOnStart)
                && p.GetParamInt(eParam.Theme) == (int)OSAppTheme.Dark && !string.IsNullOrEmpty(p.GetParamString(eParam.ColorsDark)));

            // A restart on the same folder opens Reports and reads every setting back.
            main = StartLoggedIn(dir);
            Assert.IsType<ReportsPage>(Opened);
            Assert.Equal(Color.Red, Application.Current.Resources["Primary"]);
            vm = (SettingsViewModel)Menu(main, MenuItemType.Settings).BindingContext;
            Assert.True(vm.ContractorVisible && vm.LocalizationEnabled && vm.SynchronizationWithApiEnabled && vm.RunSyncWithApiOnStart);
            Assert.True(vm.ThemeDarkActive);
        }

        [Theory]
        [InlineData("DEVICE", "en", "Expense")]
        [InlineData("en", "pl", "Wydatek")]
        public void ChosenLanguageRebuildsTheMainPageAndStays(string saved, string chosen, string text)
        {
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, null);
            StartLoggedIn(dir);
            // A new database holds "DEVICE": saving it again could leave a second row beside the first.
            if (saved != "DEVICE")
            {
                AFContainer.ParamManager.SetParamString(eParam.ApplicationLanguage, saved);
                AppSession.WaitForStored(p => p.GetParamString(eParam.ApplicationLanguage) == saved);
            }
            var main = StartLoggedIn(dir);
            Assert.DoesNotContain("[button] " + text, AppSession.Screen(App));

            var vm = (SettingsViewModel)Menu(main, MenuItemType.Settings).BindingContext;
            // The queued answer is the chosen language's display text, taken from
            // GetApplicationLanguages by its code.
            HeadlessPlatform.Replies.Enqueue(LANDAVIKGlobal.GetApplicationLanguages()[chosen]);
            vm.LanguageSettingsTapCommand.Execute(null);
            // Choosing a language replaces the main page.
            Pump(() => App.MainPage != main && Opened != null);
            Assert.Contains("[button] " + text, AppSession.Screen(App));

            AppSession.WaitForStored(p => p.GetParamString(eParam.ApplicationLanguage) == chosen);
            // After a restart, the saved language is still in use.
            StartLoggedIn(dir);
            Assert.Contains("[button] " + text, AppSession.Screen(App));
        }

        [Theory]
        [InlineData("Dark", "COLORSLIGHT", false)] // colours of the other theme: only saved
        [InlineData("Light", "COLORSLIGHT", true)]
        public void ThemeColoursApplyOnlyToTheThemeInUse(string theme, string edited, bool applied)
        {
            var main = StartLoggedIn();
            var vm = (SettingsViewModel)Menu(main, MenuItemType.Settings).BindingContext;
            if (theme == "Dark") vm.ThemeDarkActive = true; else vm.ThemeLightActive = true;
            // Picking a theme changes the page background immediately.
            var expectedBackground = theme == "Dark" ? new DarkTheme(true)["PageBackground"] : new LightTheme(true)["PageBackground"];
            Assert.Equal(expectedBackground, Application.Current.Resources["PageBackground"]);

            vm.ButtonCommand.Execute(edited);
            Pump(() => Opened is NavigationPage n && n.CurrentPage is ColorsPage);
            var colors = (NavigationPage)Opened;
            ((ColorsViewModel)colors.CurrentPage.BindingContext).PrimaryColorName = "Red";
            Tap(colors.CurrentPage, landavik.Common.Resources.CommonResources.OKText);
            Pump(() => Opened is SettingsPage);

            // Red becomes the primary colour only when the edited colours belong to the theme in
            // use.
            Assert.Equal(applied, Color.Red.Equals(Application.Current.Resources["Primary"]));
            var stored = AFContainer.ParamManager.GetParamString(edited == "COLORSDARK" ? eParam.ColorsDark : eParam.ColorsLight);
            // In either case, the edited colours are stored with red's hex first, followed by ';'.
            Assert.StartsWith(Color.Red.ToHex() + ";", stored);
        }

        [Fact]
        public void ChangePasswordOpensThePortalWithATokenOfTheStoredLogin()
        {
            // A unique login per run keeps this test's user apart from users in the store left by
            // other tests.
            var email = $"k{Guid.NewGuid():N}@example.com";
            var main = LogIn(email);
            Pump(() => Opened is LANDAVIKAppIntroView);
            SkipIntro();
            var settings = Menu(main, MenuItemType.Settings);
            // Only the address opened by the password change is kept.
            Launcher.OpenedAddresses.Clear();
            Tap(settings, AppResources.PasswordChange);
            Pump(() => Launcher.OpenedAddresses.Count > 0);

            const string runApp = "https://portal.example/Account/RunApp?token=";
            var address = Launcher.OpenedAddresses.Single();
            Assert.StartsWith(runApp, address);
            // The query after the prefix is unescaped and split at the separator. The first part
            // decrypts to the login, '~' and the password; the second part is the page to open.
            var token = Uri.UnescapeDataString(address.Substring(runApp.Length)).Split(new[] { "~vr~" }, StringSplitOptions.None);
            Assert.Equal(email + "~secret12", PasswordHashing.Decrypt(token[0]));
            Assert.Equal("https://portal.example/Account/ChangePassword", token[1]);
        }

        [Fact]
        public void AboutShowsTheLoginAndOpensWhatIsNew()
        {
            var main = StartLoggedIn();
            var about = Menu(main, MenuItemType.About);
            var vm = (AboutViewModel)about.BindingContext;
            Assert.Equal("jan@example.com", vm.CurentUserLogin);
            Assert.Equal("Dom", vm.CurrentDatabaseName);

            vm.WhatNewCommand.Execute(null);
            Pump(() => Opened is UpdateSlideView);
            // The first non-empty line of the update description, with carriage returns removed,
            // must be on screen.
            Assert.Contains(AppResources.UpdateSildeDescription.Replace("\r", "").Split('\n').First(l => l.Trim().Length > 0).Trim(), AppSession.Screen(App));
            Tap(Opened, AppResources.Close);
            Pump(() => Opened is AboutPage);

            vm.DatabaseTapCommand.Execute(null);
            // Tapping the database name opens the database choice.
            Pump(() => Opened is NavigationPage n && n.CurrentPage is FamilyDbSelectionPage);
        }

        /// <summary>A page's view model that gives context help, as BaseViewModel lets one do.</summary>
        class HelpViewModel : BaseViewModel
        {
            /// <summary>
            /// The help is tied to the account page's flag and has one page of title and
            /// description.
            /// </summary>
            protected override ContextHelpArgs GetContextHelpData() => new ContextHelpArgs
            {
                PageShowHelp = eParam.eCtxHelpAccountPage,
                PagesDefinition = new List<object> { new { Title = "Konta", Description = "Tu są konta" } }
            };
        }

        [Fact]
        public void ContextHelpOpensOnlyOnTheFirstVisit()
        {
            var main = StartLoggedIn();
            var page = new ContentPage();
            var vm = BaseViewModel.CreateBaseViewModel<HelpViewModel>(page);
            main.Detail.Navigation.PushAsync(page);
            Pump(() => Opened == page);

            // The first call opens the help. Once the help is closed, a second call leaves the
            // page on top and the flag stays true.
            vm.HandleContextHelpStart();
            Pump(() => Opened is AnimatedSimpleAppIntro);
            Opened.Navigation.PopModalAsync();
            Pump(() => Opened == page);
            vm.HandleContextHelpStart();
            P.RunUntilIdle();

            Assert.Same(page, Opened);
            Assert.True(AFContainer.ParamManager.GetParamBool(eParam.eCtxHelpAccountPage));
        }

        [Fact]
        public void FirstLoginShowsTheIntroWhoseLanguageSlideSwitchesTheApp()
        {
            var main = LogIn($"k{Guid.NewGuid():N}@example.com");
            Pump(() => Opened is LANDAVIKAppIntroView);
            var intro = (LANDAVIKAppIntroView)Opened;
            // The first of seven slides is the language slide.
            Assert.Equal(7, intro.Slides.Count());
            Assert.IsType<WizardLangSlideView>(intro.Slides.First());

            Tap(All<LANDAVIKButton>((Element)intro.Slides.First()).Last());  // the second button: "en"
            SkipIntro();
            Pump(() => App.MainPage != main && Opened != null);

            Assert.Contains("[button] Expense", AppSession.Screen(App));
            // Finishing the intro stores the app version.
            Assert.Equal("2.0.0.0", AFContainer.ParamManager.GetParamString(eParam.PDB_AppVersion));
        }

        [Theory]
        [InlineData("", typeof(LANDAVIKAppIntroView), typeof(FamilyDbSelectionPage))]
        [InlineData("1.0.0.0", typeof(UpdateSlideView), null)]
        [InlineData("2.0.0.0", typeof(TransactionsListPage), null)]
        public void AfterLoginTheSavedVersionDecidesIntroOrUpdateSlide(string version, Type shown, Type afterIntro)
        {
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, null);
            // A user of its own on the web API stand-in, whose database there is not the local one,
            // so that the database choice has two to offer and stays open whatever other tests did.
            var email = $"v{Guid.NewGuid():N}@example.com";
            Store.Register(email, email, "secret12", Guid.NewGuid(), 0);
            Store.Activate(email);
            // The stored login is switched to the new user, so the database choice offers that
            // user's databases.
            new ParamSqlLiteRepository().SetUserData(email, "secret12", "token");
            new ParamSqlLiteRepository().SetParamString(eParam.PDB_AppVersion, version);
            AppSession.WaitForStored(p => p.CurrentUserLogin == email && p.GetParamString(eParam.PDB_AppVersion) == version);
            var main = StartLoggedIn(dir);

            var t = main.SetAfterLoginView("OldAccount");
            // The task is pumped until it completes and the expected page is on top. An empty
            // saved version leads to the intro, an older one to the update slide, and the current
            // one to the list.
            Pump(() => t.IsCompleted && Opened.GetType() == shown);
            Assert.IsType(shown, Opened);
            // In every case, the saved version ends as the current one.
            AppSession.WaitFor(() => AFContainer.ParamManager.GetParamString(eParam.PDB_AppVersion) == "2.0.0.0");

            if (Opened is LANDAVIKAppIntroView)
            {
                SkipIntro();
                // Without the intro, the list follows. After the intro with an empty version, the
                // database choice opens.
                Pump(() => !(Opened is LANDAVIKAppIntroView) && (afterIntro == null || Opened is FamilyDbSelectionPage));
                Assert.Equal(afterIntro ?? typeof(TransactionsListPage), Opened.GetType());
            }
        }

        /// <summary>
        /// Bar values are read in descending CategoryIndex order, which gives income, expense and
        /// difference for the summary's chart.
        /// </summary>
        static double[] Bars(SummaryViewModel vm) =>
            ((IEnumerable<BarItem>)((BarSeries)vm.ChartModel.Series[0]).ItemsSource).OrderByDescending(b => b.CategoryIndex).Select(b => b.Value).ToArray();
    }
}
