/*
 * Drives the mobile app on the headless platform the way a user would, by opening forms, picking
 * rows and tapping buttons, and then checks three things: the list view model, the stored rows and
 * the account balances. Each test starts the app on a new data folder and seeds it as the login
 * does. Some tests also create accounts, contractors and stored entries directly through the
 * AFContainer managers. Waiting is done by pumping the platform loop until a condition holds,
 * because the app starts most of its work without awaiting it. Answers to prompts are queued
 * beforehand with Reply and consumed in order by the dialogs that follow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync.Types.GoogleApi.Places;
using landavik.Common;
using landavik.Common.Controls;
using landavik.Common.Models;
using landavik.Host;
using landavik.Mobile;
using landavik.Mobile.ViewControls;
using landavik.Mobile.ViewModels;
using landavik.Mobile.Views;
using Xamarin.Forms;
using Xunit;
using static landavik.Tests.AppSession;
using static landavik.Common.AFContainer;
using static landavik.Host.HeadlessPlatform;

namespace landavik.Tests
{
    /// <summary>Income and expense entries, transfers, the operations list and currencies, as a user does them.</summary>
    public class EntryJobsTests
    {
        /// <summary>
        /// Pump runs the platform loop until the condition holds or 10 seconds pass, and returns
        /// whether it held. Until turns a false into a failed assertion that carries the message.
        /// Idle drains the work already queued on the main thread.
        /// </summary>
        static bool Pump(Func<bool> done) => Current.RunUntil(done, TimeSpan.FromSeconds(10));
        static void Until(Func<bool> done, string what = null) => Assert.True(Pump(done), what);
        static void Idle() => Current.RunUntilIdle();

        /// <summary>
        /// Waits until the app's top page is a T, then lets the page's start-up work finish before
        /// casting. On timeout the message names the page that is open instead.
        /// </summary>
        static T Opened<T>(App app) where T : Page
        {
            Until(() => Top(app) is T, $"{typeof(T).Name} expected, {Top(app)?.GetType().Name} open");
            Idle();
            return (T)Top(app);
        }

        /// <summary>
        /// The view model is taken from BindingContext by a direct cast, so a page with another
        /// view model throws InvalidCastException.
        /// </summary>
        static TVm Vm<TVm>(Page page) => (TVm)page.BindingContext;
        /// <summary>
        /// Waits for a T on top, then taps its button labelled "OK".
        /// </summary>
        static void Ok<T>(App app) where T : Page => Tap(Opened<T>(app), "OK");

        /// <summary>The tap, then what it started on the main thread.</summary>
        static void Tap(Page page, string text)
        {
            AppSession.Tap(page, text);
            Idle();
        }

        static void TapRow<T>(Page page, Func<T, bool> pick)
        {
            ListView list = null; int index = -1;
            // On every pump, searches the page's ListViews for one whose items contain a T
            // accepted by pick. index is assigned inside FirstOrDefault's predicate, so once a
            // list matches, index is that list's row. A list with a null ItemsSource counts as
            // empty.
            Until(() => (list = All<ListView>(page).FirstOrDefault(l => (index = (l.ItemsSource?.Cast<object>().ToList() ?? new List<object>()).FindIndex(o => o is T x && pick(x))) >= 0)) != null);
            // Raises the row tap on the list itself with no cell, as a user's tap would.
            list.NotifyRowTapped(index, null);
            Idle();
        }

        /// <summary>A pick on a grouped selection page: the search text, then the row.</summary>
        static void PickChild<TChild>(Page page, string name)
        {
            // The view model is used through dynamic, so InitVM and the commands are found at run
            // time, and a missing member fails only when it is reached.
            dynamic vm = page.BindingContext;
            Until(() => (bool)vm.InitVM);
            ((ICommand)vm.OnFilterChanged).Execute(name);
            ((ICommand)vm.SubItemTapCommand).Execute(((IEnumerable)vm.EntitiesList4Tree).OfType<TChild>().First(c => ((INamedEntity)c).Name == name));
            // The filter text is applied before the tree list is read. First throws if no child
            // with exactly that name is in the filtered list.
            Idle();
        }

        static void Handler(object page, string name, EventArgs e)
        {
            // Calls a non-public instance handler by name, with the page as sender, as if its
            // control had raised the event. For an unknown name GetMethod returns null and the
            // Invoke call throws NullReferenceException.
            page.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, e });
            Idle();
        }

        static void Reply(params object[] replies)
        {
            // Empties the queue first, so the next prompts get exactly these answers in this
            // order. Called with no arguments, it only clears.
            while (Replies.TryDequeue(out _)) { }
            foreach (var r in replies) Replies.Enqueue(r);
        }

        /// <summary>The form opened by the list's add buttons: "1" expense, "2" income, "3" transfer.</summary>
        static T NewEntry<T>(App app, string kind) where T : Page
        {
            // kind is the add command's parameter. The form is returned only after its view model
            // reports InitVM, so fields set afterwards are not overwritten by its loading.
            List(app).AddTransactionCommand.Execute(kind);
            var form = Opened<T>(app);
            Until(() => Vm<TransactionInOutViewModel>(form).InitVM);
            return form;
        }

        /// <summary>
        /// With the default kind "1", this opens the expense form.
        /// </summary>
        static TransactionInOutViewModel Entry(App app, string kind = "1") => Vm<TransactionInOutViewModel>(NewEntry<TransactionInOutEditFormPage>(app, kind));

        static void PickAccount(App app, ICommand tap, string name)
        {
            // The tap command opens the account selection page, where the row with the given name
            // is tapped.
            tap.Execute(null);
            TapRow<Account>(Opened<AccountsSelectionPage>(app), a => a.Name == name);
        }

        static TransactionsListViewModel List(App app) => Vm<TransactionsListViewModel>(Opened<TransactionsListPage>(app));
        /// <summary>
        /// Re-runs the period change so entries stored directly show up, then waits for exactly
        /// count rows.
        /// </summary>
        static void Reload(App app, int count) { List(app).PeriodChangedCommand.Execute(null); Until(() => List(app).Transactions?.Count == count); }
        /// <summary>
        /// The period filter's view model is the binding context of the first StackLayout inside
        /// the page's single PeriodFilterPartial. Single throws if the page has none or several.
        /// </summary>
        static PeriodFilterViewModel Period(Page list) => (PeriodFilterViewModel)All<StackLayout>(All<PeriodFilterPartial>(list).Single()).First().BindingContext;
        /// <summary>
        /// Comments of the listed rows, sorted and joined with commas, for example
        /// "pensja,tankowanie", so the check does not depend on the list's own order.
        /// </summary>
        static string Shown(App app) => string.Join(",", List(app).Transactions.Select(t => t.Comments).OrderBy(c => c));
        /// <summary>
        /// Single throws when no row, or more than one row, carries the note.
        /// </summary>
        static Transaction Row(App app, string note) => List(app).Transactions.Single(t => t.Comments == note);

        /// <summary>The app's start on a database as the login leaves it, seeded as the login seeds it.</summary>
        static App StartApp(bool localization = false)
        {
            // Clears answers left by an earlier test, so none is consumed by this start.
            Reply();
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, null);
            var app = AppSession.Start(dir);
            // The seeding task is pumped until it completes and then waited on, so an exception
            // thrown in it fails the test here.
            var seeding = DataBaseManager.InitData(null, true);
            Until(() => seeding.IsCompleted);
            seeding.Wait();
            // Parameters are reset before localization is set, so only the value given here
            // decides whether location is looked up.
            ParamManager.ResetParam();
            ParamManager.SetParamBool(eParam.TransactionLocalizationEnable, localization);
            // The seeding and the parameters start their writes without waiting for them.
            AppSession.WaitFor(() => SubCategoryManager.GetEntities(true).Count > 0
                && new ParamSqlLiteRepository().GetParamBool(eParam.TransactionLocalizationEnable) == localization);
            return app;
        }

        /// <summary>The seeded wallet "Portfel", or a copy of it under another name and currency.</summary>
        static AccountEntity Account(string name, string currency = null)
        {
            // The seeded wallet is returned as it is. Any other name gets a copy with a new Id,
            // zero balance and OrderNumber 2000, and its currency is replaced by name when one is
            // given. First throws for an unknown currency name.
            var wallet = AccountManager.GetEntities(true).First(a => a.Name == "Portfel");
            if (name == wallet.Name) return wallet;
            var acc = new AccountEntity(wallet) { Id = Guid.NewGuid(), Name = name, Balance = 0, OrderNumber = 2000 };
            if (currency != null) acc.CurrencyId = CurrencyManager.GetEntities(true).First(c => c.Name == currency).Id;
            AccountManager.AddEntity(acc);
            return acc;
        }

        static ContractorEntity OrlenAndPaymentMarker()
        {
            // The payment-form marker comes from the seeding. The new contractor is placed in the
            // first contractor group.
            var marker = MarkerManager.GetEntities(true).First(x => x.Name == "Forma płatności");
            marker.Expense = 1;   // shown on expenses
            MarkerManager.UpdateEntity(marker);
            var orlen = new ContractorEntity { Id = Guid.NewGuid(), Name = "Orlen", Active = 1, GroupId = ContractorsGroupManager.GetEntities(true).First().Id };
            ContractorManager.AddEntity(orlen);
            return orlen;
        }

        static TransactionEntity Stored(AccountEntity acc, decimal amount, DateTime date, string note, bool income = false, decimal? foreign = null)
        {
            // Operation 1 is an income on the Has side, and anything else here is an expense on
            // the Owed side. Only an expense takes the optional amount in the account's currency.
            var t = new TransactionEntity { Id = Guid.NewGuid(), Date = date, Comments = note, Operation = income ? 1 : 2 };
            if (income) { t.IdAccountHas = acc.Id; t.AmountHas = amount; } else { t.IdAccountOwed = acc.Id; t.AmountOwed = amount; t.AmountCurrencyOwed = foreign; }
            TransactionManager.AddTransaction(t, null, null);
            // Balances are updated after the row is added, so stored entries move account balances
            // as entries saved from the form do.
            TransactionInOutViewModel.UpdateBalances(t, null);
            return t;
        }

        /// <summary>
        /// Reads every stored entry straight from the repository, without going through the
        /// managers or the list.
        /// </summary>
        static List<TransactionEntity> Stored() => new TransactionsSqlLiteRepository().GetEntityList<TransactionEntity>();
        static AccountEntity Acc(Guid id) => AccountManager.GetEntityById(id);
        /// <summary>
        /// Midnight on the first day of the current month, so entries placed from it land in the
        /// default month period.
        /// </summary>
        static DateTime MonthStart => new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        const decimal BankEur = 4.2718m;   // stubs/WebApi/rates.json: EUR in PLN (the primary currency)

        [Fact]
        public void ExpenseAndIncomeEnteredOnTheFormAreListedStoredAndMoveTheBalance()
        {
            var app = StartApp();
            var wallet = Account("Portfel");
            OrlenAndPaymentMarker();

            var vm = Entry(app);
            Until(() => vm.AccountUserFriendly == "Portfel");   // the account suggested
            vm.SubCategoryTapCommand.Execute(null);
            PickChild<SubCategory>(Opened<SubCategoriesSelectionPage>(app), "Paliwo");
            vm.ContractorTapCommand.Execute(null);
            PickChild<Contractor>(Opened<ContractorSelectionPage>(app), "Orlen");
            // Marker rows are listed on the entry form itself. Tapping one opens the page of its
            // elements.
            TapRow<TransactionsMarker>(Opened<TransactionInOutEditFormPage>(app), m => m.Name == "Forma płatności");
            TapRow<MarkerElem>(Opened<MarkerElemSelectionPage>(app), e => e.Name == "Karta");
            vm.WarrantyReturnTapCommand.Execute("WARRANTY");
            var warranty = Opened<WarrantiesReturnsPage>(app);
            // The value is activated before it is set. The 24 given here is the Warranty asserted
            // on the stored row below.
            Vm<WarrantiesReturnsViewModel>(warranty).ValueActive = true;
            Vm<WarrantiesReturnsViewModel>(warranty).Value = 24;
            Tap(warranty, "OK");
            // Waits until the form is back on top before its amount and date are typed.
            Opened<TransactionInOutEditFormPage>(app);
            vm.AmountString = "180.40";
            // Date and Time are set separately and stored as one value, checked below as
            // MonthStart plus 18:05.
            vm.Date = MonthStart;
            vm.Time = new TimeSpan(18, 5, 0);
            vm.Comments = "tankowanie";
            Ok<TransactionInOutEditFormPage>(app);

            var ivm = Entry(app, "2");
            Until(() => ivm.AccountUserFriendly == "Portfel");
            ivm.AmountString = "1000";
            ivm.Comments = "pensja";
            Ok<TransactionInOutEditFormPage>(app);

            // Both entries are listed in the default period, the current month.
            Assert.Equal("pensja,tankowanie", Shown(app));
            var fuel = Row(app, "tankowanie");
            Assert.Equal(("Transport - Paliwo", "Orlen", "Karta", "Portfel"), (fuel.DisplayCategoryName, fuel.ContractorName, fuel.MarkerNameList, fuel.DisplayAccountName));
            var stored = Stored().Single(t => t.Comments == "tankowanie");
            Assert.Equal((180.40m, MonthStart.AddHours(18).AddMinutes(5), wallet.Id, 24), (stored.AmountOwed, stored.Date, stored.IdAccountOwed, stored.Warranty));
            // The balance starts at 0, goes up by the 1000 income and down by the 180.40 expense,
            // giving 819.60. It is polled until the stored account shows it.
            Until(() => Acc(wallet.Id).Balance == 1000m - 180.40m);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("3")]
        public void FormWithoutAnAccountShowsTheMessageAndSavesNothing(string kind)
        {
            var app = StartApp();
            var wallet = Account("Portfel");
            // For a transfer, this second account is picked as the source below, while the target
            // stays empty.
            if (kind == "3") Account("Konto");   // the transfer gets its source, not its target
            // With the wallet inactive, the expense form has no account to suggest.
            wallet.Active = 0;   // no account left to suggest
            AccountManager.UpdateEntity(wallet);
            // Page is used as the type so the same call accepts the expense form and the transfer
            // form.
            var form = NewEntry<Page>(app, kind);
            Vm<TransactionInOutViewModel>(form).AmountString = "15";
            if (kind == "3") PickAccount(app, Vm<TransactionBetweenAccountsViewModel>(form).AccountFromTapCommand, "Konto");

            Ok<Page>(app);

            // OK must show the account message, keep the form open and store nothing.
            Assert.Contains(Popups, p => p.Contains(AppResources.ERR_ChooseAccount));
            Assert.Same(form, Top(app));
            Assert.Empty(Stored());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EditMovesTheEntryBetweenAccountsAndOnlyYesDeletesItBothBalancesFollow(bool yes)
        {
            var app = StartApp();
            var wallet = Account("Portfel");
            var bank = Account("Konto");
            // The wallet starts at −100 and the bank at −10.
            Stored(wallet, 100m, MonthStart, "zakupy");
            Stored(bank, 10m, MonthStart.AddHours(1), "bilet");
            var list = Opened<TransactionsListPage>(app);
            Reload(app, 2);

            // Opens the stored entry for editing the way a tap on its row does.
            Handler(list, "TransEdit_Tapped", new TappedEventArgs(Row(app, "zakupy")));
            var vm = Vm<TransactionInOutViewModel>(Opened<TransactionInOutEditFormPage>(app));
            Until(() => vm.AccountUserFriendly == "Portfel" && vm.AmountString == (100m).ToString("F"));
            // The screen text must show the account and a single amount field for this entry.
            Until(() => AppSession.Screen(app).Contains("[entry] Konto: Portfel\n[entry] Kwota:"), "the opened entry shows its account and one amount");
            PickAccount(app, vm.AccountTapCommand, "Konto");
            vm.AmountString = "60";
            Ok<TransactionInOutEditFormPage>(app);
            // Moving the 100 expense to the bank as 60 puts the wallet back to 0 and the bank at
            // −10 − 60 = −70.
            Until(() => Acc(wallet.Id).Balance == 0m && Acc(bank.Id).Balance == -70m);
            Assert.Equal(("Konto", 60m), (Row(app, "zakupy").DisplayAccountName, Stored().Single(t => t.Comments == "zakupy").AmountOwed));

            // The answer to the delete question: true for Yes, false for No.
            Reply(yes);
            Handler(list, "Delete_Clicked", new TappedEventArgs(Row(app, "zakupy")));

            Assert.Contains(Popups, p => p.Contains(AppResources.TransactionDeleteQuestion));
            var left = yes ? "bilet" : "bilet,zakupy";
            Until(() => Shown(app) == left);
            Assert.Equal(left, string.Join(",", Stored().Select(t => t.Comments).OrderBy(c => c)));
            // Yes removes the 60 expense, so the bank returns to −10. No leaves it at −70.
            Until(() => Acc(bank.Id).Balance == (yes ? -10m : -70m));
        }

        [Fact]
        public void PlaceIsFoundNearThePositionAndChosenFromTheSearch()
        {
            var store = WebApi.WebApiServer.StoreOf(AppSession.WebApi);
            // The search is answered only for a registered, activated user. The store lives on
            // across tests, so the user is registered only once.
            if (store.FindUser("jan@example.com") == null)   // AppSession's login, so that the search is answered
            {
                store.Register("jan@example.com", "jan@example.com", "secret12", Guid.Empty, 0);
                store.Activate("jan@example.com");
            }
            var app = StartApp(localization: true);
            var vm = Entry(app);
            // With localization on, the new form looks up its position and waits until the lookup
            // has finished.
            Until(() => !vm.IsBusyLocation && vm.LocationData.Contains("Warszawa"));

            vm.LocationTapCommand.Execute(null);   // several places nearby: the user picks one
            TapRow<Place>(Opened<PlacesChooserPage>(app), p => p.Name == "Złote Tarasy");
            // The chosen place's name leads the location text.
            Assert.StartsWith("Złote Tarasy", vm.LocationData);

            vm.LocationTapCommand.Execute(null);   // a place chosen: its details with the map
            var location = Opened<LocationPage>(app);
            var map = All<Xamarin.Forms.Maps.Map>(location).Single();
            Until(() => map.VisibleRegion != null);
            // The map's visible region must be centred exactly on these coordinates.
            Assert.Equal((52.2297, 21.0122), (map.VisibleRegion.Center.Latitude, map.VisibleRegion.Center.Longitude));
            Vm<LocationViewModel>(location).SearchPlacesCommand.Execute(null);
            TapRow<Place>(Opened<PlacesChooserPage>(app), p => p.Name == "Apteka Świętokrzyska");
            Ok<LocationPage>(app);

            Assert.StartsWith("Apteka Świętokrzyska", vm.LocationData);
            vm.AmountString = "7";
            Ok<TransactionInOutEditFormPage>(app);
            var stored = Stored().Single();
            // The stored coordinates are those of the place picked from the search, not the map's
            // first centre.
            Assert.Equal((52.2355, 21.008), (stored.Latitude, stored.Longitude));
            Assert.Contains("Apteka Świętokrzyska", stored.SelectedPlace);
        }

        [Fact]
        public void PhotosTakenAndPickedAreKeptUnderPicturesShownAndDeleted()
        {
            var media = AppSession.NewDataDir();
            // The file the gallery pick is expected to return. The environment variable is set
            // before the app starts.
            File.WriteAllBytes(Path.Combine(media, "paragon.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            Environment.SetEnvironmentVariable("LANDAVIK_MEDIA_DIR", media);
            var app = StartApp();
            var vm = Entry(app);
            // One answer is queued before each tap: the camera for the receipt, the gallery for
            // the product.
            Reply(AppResources.AddFromCamera);
            vm.AddImageTapCommand.Execute("Receipt");
            Reply(AppResources.AddFromGallery);
            vm.AddImageTapCommand.Execute("Product");
            Until(() => vm.ReceiptPictureVisible && vm.ProductPictureVisible);
            vm.AmountString = "99";
            Ok<TransactionInOutEditFormPage>(app);

            var id = Stored().Single().Id;
            var pictures = Path.Combine(HostContainer.DataDir, "Pictures", id.ToString());
            // Lists the files in the entry's picture folder and collapses any name beginning
            // "Receipt_" to that prefix, so a generated camera file name compares equal. The
            // gallery file keeps its own name, which gives "Receipt_,paragon.jpg" after an ordinal
            // sort.
            string Kept() => string.Join(",", Directory.GetFiles(pictures).Select(f => Path.GetFileName(f)).Select(f => f.StartsWith("Receipt_") ? "Receipt_" : f).OrderBy(f => f, StringComparer.Ordinal));
            // Counts the entry's documents that have a name. Task.Run with Result blocks the test
            // thread until the lookup completes.
            int Documents() => Task.Run(() => DocumentManager.GetDocumentByTransactionId(id)).Result.Count(d => !string.IsNullOrEmpty(d.Name));
            Assert.Equal(("Receipt_,paragon.jpg", 2), (Kept(), Documents()));

            // Reopens the single listed entry and reassigns vm, so DeleteProduct watches the view
            // model of the newly opened form.
            TransactionInOutEditFormPage Edit()
            {
                Handler(Opened<TransactionsListPage>(app), "TransEdit_Tapped", new TappedEventArgs(List(app).Transactions.Single()));
                var opened = Opened<TransactionInOutEditFormPage>(app);
                vm = Vm<TransactionInOutViewModel>(opened);
                Until(() => vm.ReceiptPictureVisible && vm.ProductPictureVisible);
                return opened;
            }
            void DeleteProduct(Page page)
            {
                // Two answers, in order: the Delete choice in the photo's menu, then Yes to the
                // confirmation.
                Reply(AppResources.Delete, true);
                Handler(page, "ProduktImage_Tapped", EventArgs.Empty);
                Until(() => !vm.ProductPictureVisible);
            }
            var form = Edit();
            Reply(AppResources.Show);
            Handler(form, "ReceiptImage_Tapped", EventArgs.Empty);
            var photo = Opened<PhotoImageViewPage>(app);
            // Show opens the receipt's photo under the receipt title, with the image file taken
            // from the form's receipt path.
            Assert.Equal((AppResources.ReceiptInvoice, vm.ReceiptPicturePath), (photo.Title, ((FileImageSource)Vm<PhotoImageViewViewModel>(photo).PathToImage).File));
            photo.Navigation.PopAsync();
            // Deleted and left without saving: the entry still names the photo, so it stays.
            DeleteProduct(Opened<TransactionInOutEditFormPage>(app));
            // Cancel leaves the stored entry unchanged, so both files and both documents remain.
            Handler(form, "CancelTransaction_Clicked", EventArgs.Empty);
            Opened<TransactionsListPage>(app);
            Assert.Equal(("Receipt_,paragon.jpg", 2), (Kept(), Documents()));

            form = Edit();
            DeleteProduct(form);
            Tap(form, "OK");

            // After OK, one named document is left and only the receipt file stays in the folder.
            Until(() => Documents() == 1);
            Assert.Equal("Receipt_", Kept());
        }

        static TransactionBetweenAccountsViewModel Transfer(App app, string from, string to)
        {
            // A transfer form is opened with kind "3", then its source and target are picked in
            // that order. The form is returned once it is back on top.
            var vm = Vm<TransactionBetweenAccountsViewModel>(NewEntry<TransactionBetweenAccountsEditFormPage>(app, "3"));
            PickAccount(app, vm.AccountFromTapCommand, from);
            PickAccount(app, vm.AccountToTapCommand, to);
            Opened<TransactionBetweenAccountsEditFormPage>(app);
            return vm;
        }

        /// <summary>The transfer's Has or Owed currency page: the amount in the account's currency, at the bank's rate.</summary>
        static void ForeignSide<T>(App app, TransactionBetweenAccountsViewModel vm, string side, string amount) where T : Page
        {
            // side is "Has" or "Owed". The page must offer the bank's rate, compared to 4
            // decimals. OK is tapped twice: once on the currency page and once on the transfer
            // form.
            vm.TransactionCurrencyAmountTapCommand.Execute(side);
            var cvm = Vm<TransactionCurrencyAmountViewModel>(Opened<T>(app));
            Until(() => cvm.InitVM);
            Assert.Equal(Math.Round(BankEur, 4), Math.Round((side == "Has" ? cvm.ExchangeRateHas : cvm.ExchangeRateOwed).Value, 4));
            if (side == "Has") cvm.AmountHasCurrencyString = amount; else cvm.AmountOwedCurrencyString = amount;
            Ok<T>(app);
            Ok<TransactionBetweenAccountsEditFormPage>(app);
        }

        [Fact]
        public void TransfersMoveBothBalancesWithForeignSidesSetOnTheCurrencyPages()
        {
            var app = StartApp();
            var wallet = Account("Portfel"); var bank = Account("Konto"); var euro = Account("Euro", "EUR");

            var vm = Transfer(app, "Portfel", "Konto");
            // Both accounts are in the primary currency, so there is no foreign side.
            Assert.False(vm.HasAccountDiffrentCurrency);
            vm.AmountString = "250";
            Ok<TransactionBetweenAccountsEditFormPage>(app);
            ForeignSide<CurrencyAmountTransactionHasPage>(app, Transfer(app, "Portfel", "Euro"), "Has", "100");
            ForeignSide<CurrencyAmountTransactionOwedPage>(app, Transfer(app, "Euro", "Konto"), "Owed", "40");

            Assert.Equal(3, List(app).Transactions.Count);
            // Eur(100) = 427.18 and Eur(40) = 170.872, rounded to 170.87.
            decimal Eur(decimal a) => Math.Round(a * BankEur, 2);
            // Wallet: −250 − 427.18 = −677.18. Bank: 250 + 170.87 = 420.87. Euro: 427.18 − 170.87
            // = 256.31 in the primary currency, and 100 − 40 = 60 in its own currency.
            Until(() => Math.Round(Acc(wallet.Id).Balance, 2) == -250m - Eur(100) && Math.Round(Acc(bank.Id).Balance, 2) == 250m + Eur(40)
                && Math.Round(Acc(euro.Id).Balance, 2) == Eur(100) - Eur(40) && Acc(euro.Id).BalanceCurrency == 60m);
        }

        [Theory]
        [InlineData(false, true, 4.2718)]   // the bank's table
        [InlineData(true, true, 1.25)]      // the latest entry in the currency wins over the bank
        [InlineData(false, false, 1.0)]     // no rate: the message, 1, and No to "rate 1?" keeps the page
        public void ForeignExpenseIsConvertedWithTheLatestEntrysRateElseTheBanks(bool earlierEntry, bool bankUp, double rate)
        {
            var app = StartApp();
            // The currency chooser is pushed by hand. SelectEntityAction records the tapped
            // currency, and its name is used for the new account.
            var chooser = new CurrencySelectionPage();   // as the account form opens it for the account's currency
            Currency chosen = null;
            chooser.SelectEntityAction = c => chosen = c;
            Opened<TransactionsListPage>(app).Navigation.PushAsync(chooser);
            TapRow<Currency>(Opened<CurrencySelectionPage>(app), c => c.Name == "EUR");
            var euro = Account("Euro", chosen.Name);
            // An earlier expense of 125 for 100 in the account's currency gives a latest rate of
            // 1.25.
            if (earlierEntry) Stored(euro, 125m, MonthStart, "kurs", foreign: 100m);
            // The variable's old value is kept so that the finally block restores it even when the
            // test returns early.
            var nbp = Environment.GetEnvironmentVariable("LANDAVIK_NBPAPI");
            try
            {
                // Replaces the rate service's address so that reading the bank's rate fails, as
                // the ERR_ReadExchangeRate assertion expects.
                if (!bankUp) Environment.SetEnvironmentVariable("LANDAVIK_NBPAPI", "http://127.0.0.1:9");
                var vm = Entry(app);
                PickAccount(app, vm.AccountTapCommand, "Euro");
                Until(() => vm.HasAccountDiffrentCurrency);
                vm.CurrencyAmountTapCommand.Execute("Currency");
                var page = Opened<CurrencyAmountPrimaryPage>(app);
                var cvm = Vm<CurrencyAmountViewModel>(page);
                Until(() => cvm.InitVM);
                Idle();
                Assert.Equal((decimal)rate, Math.Round(cvm.ExchangeRate.Value, 4));
                Assert.Equal(!bankUp, Popups.Any(p => p.Contains(AppResources.ERR_ReadExchangeRate)));
                cvm.AmountEditString = "10";
                // No to using rate 1 keeps the currency page open and leaves AmountCurrency null.
                // The bank-down case ends there.
                Reply(false);
                Tap(page, "OK");
                Assert.Equal((!bankUp, bankUp ? 10m : null), (Top(app) == page, vm.AmountCurrency));
                if (!bankUp) return;
                Ok<TransactionInOutEditFormPage>(app);
            }
            finally { Environment.SetEnvironmentVariable("LANDAVIK_NBPAPI", nbp); }

            // With the earlier entry, the account stands at −100 − 10 = −110 in its own currency
            // and −125 − 12.5 = −137.5 in the primary one. Without it, −10 and −42.718, which
            // rounds to −42.72.
            Until(() => Acc(euro.Id).BalanceCurrency == (earlierEntry ? -110m : -10m)
                && Math.Round(Acc(euro.Id).Balance, 2) == (earlierEntry ? -137.5m : -Math.Round(10 * BankEur, 2)));
            Assert.Contains(List(app).Transactions, t => t.AmountCurrency == 10m);
        }

        [Fact]
        public void OperationsListFollowsThePeriodTheFilterAndTheSearch()
        {
            var app = StartApp();
            var wallet = Account("Portfel"); var bank = Account("Konto");
            // Two entries this month (a 30 expense and a 2000 income), a 70 expense on the 4th of
            // last month, and a 500 expense two years back.
            var all = new[] { Stored(wallet, 30m, MonthStart.AddHours(10), "chleb"), Stored(bank, 2000m, MonthStart.AddHours(9), "pensja", true),
                Stored(wallet, 70m, MonthStart.AddMonths(-1).AddDays(3), "buty"), Stored(bank, 500m, MonthStart.AddYears(-2), "rower") };
            var list = Opened<TransactionsListPage>(app);
            Reload(app, 2);

            var period = Period(list);
            // "-1" moves the period back one month. The date text is then compared in the app's
            // culture.
            period.MoveCommand.Execute("-1");
            Until(() => Shown(app) == "buty");
            Assert.Equal(MonthStart.AddMonths(-1).ToString("MMMM yyyy", LANDAVIKCommon.AppCurrentCulture), period.DateText, ignoreCase: true);
            period.MoveCommand.Execute("1");
            Until(() => Shown(app) == "chleb,pensja");

            period.DateTapCommand.Execute(null);
            Vm<PeriodViewModel>(Opened<PeriodPage>(app)).YearActive = true;
            Ok<PeriodPage>(app);
            // The expected set comes from the entries' own dates. In January, last month's entry
            // falls into another year and drops out on its own.
            Until(() => Shown(app) == string.Join(",", all.Where(t => t.Date.Year == DateTime.Now.Year).Select(t => t.Comments).OrderBy(c => c)));
            period.DateTapCommand.Execute(null);
            var pvm = Vm<PeriodViewModel>(Opened<PeriodPage>(app));
            pvm.FromToActive = true;
            // The range starts two years back, so all four entries are listed. Incomes total 2000
            // and expenses 30 + 70 + 500 = 600.
            pvm.SelectedYearFrom = pvm.YearItems.First(y => y.Id == DateTime.Now.Year - 2);
            Ok<PeriodPage>(app);
            Until(() => List(app).Transactions.Count == 4);
            Assert.Equal(new[] { 2000m, 600m }, TransactionManager.GetSum(ParamManager.GetPeriodData()));   // the totals: incomes, expenses

            var lvm = List(app);
            lvm.FilterCommand.Execute(null);
            lvm.FilterPanelCommand.Execute(null);
            Vm<TransactionFilterViewModel>(Opened<TransactionFilterPage>(app)).TripleDotTapCommand.Execute("ACC");
            TapRow<Account>(Opened<AccountsSelectionPage>(app), a => a.Name == "Konto");
            Vm<TransactionFilterViewModel>(Opened<TransactionFilterPage>(app)).OkCommand.Execute(null);
            // The account filter keeps only the bank's entries, the income and the 500 expense.
            Until(() => Shown(app) == "pensja,rower");
            // Lower-case comments still match the upper-case search text.
            lvm.SearchText = "ROW";
            Assert.Equal("rower", Shown(app));
        }

        /// <summary>A year picked while the edited day is the 29th of February starts on that year's 1st of January.</summary>
        [Fact]
        public void YearPickedAfterTheTwentyNinthOfFebruaryIsTaken()
        {
            var app = StartApp();
            var period = Period(Opened<TransactionsListPage>(app));
            period.DateTapCommand.Execute(null);
            var pvm = Vm<PeriodViewModel>(Opened<PeriodPage>(app));
            pvm.DayActive = true;
            // The day is a 29th of February. The year picked below has none.
            pvm.DateFrom = new DateTime(2024, 2, 29);
            pvm.YearActive = true;
            pvm.SelectedYearFrom = pvm.YearItems.First(y => y.Id == 2025);
            Ok<PeriodPage>(app);
            Assert.Equal(new DateTime(2025, 1, 1), ParamManager.GetPeriodData().DateFrom);
        }

        /// <summary>A filter left with the expenses off opens again as it was, with no message.</summary>
        [Fact]
        public void FilterWithTheExpensesOffOpensAsItWasLeft()
        {
            var app = StartApp();
            // The filter is applied straight through FilterChanged, then the panel is reopened to
            // read it back.
            List(app).FilterChanged(new TransactionFilterInfo { IsExpences = false });
            List(app).FilterPanelCommand.Execute(null);
            var filter = Vm<TransactionFilterViewModel>(Opened<TransactionFilterPage>(app));
            Assert.False(filter.IsExpences);
            Assert.True(filter.IsIncomes && filter.IsTransactions);
            Assert.DoesNotContain(Popups, p => p.Contains(AppResources.ERR_DisableAllOperations));
        }

        [Theory]
        [InlineData(false, 0, true)]    // the first second of the month
        [InlineData(false, -1, false)]  // the last second of the month before
        [InlineData(true, -1, true)]    // the last second of the month
        [InlineData(true, 0, false)]    // the first second of the next month
        public void MonthPeriodHoldsItsFirstAndLastSecondInTheListAndTheTotals(bool fromEnd, int seconds, bool inside)
        {
            var app = StartApp();
            // A month period covers its first second up to, but not including, the first second of
            // the next month. The entry is placed one second on either side of each edge.
            Stored(Account("Portfel"), 12m, (fromEnd ? MonthStart.AddMonths(1) : MonthStart).AddSeconds(seconds), "x");
            Reload(app, inside ? 1 : 0);
            // Index 1 of GetSum is the expense total, as the comment in the period test states.
            Assert.Equal(inside ? 12m : 0m, TransactionManager.GetSum(ParamManager.GetPeriodData())[1]);
        }

        [Theory]
        [InlineData("AccountName=konto", "kino,pensja")]
        [InlineData("CategoryName=Transport", "tankowanie")]
        [InlineData("ContractorName=orl", "tankowanie")]
        [InlineData("Markers=Karta", "tankowanie")]
        [InlineData("AccountName=konto;Comments=KIN", "kino")]
        [InlineData("AccountName=portfel;Markers=Gotówka", "")]
        public void FilterNarrowsTheListByEachFieldAndTheirCombination(string filter, string shown)
        {
            var app = StartApp();
            // One expense in the wallet is given the fuel subcategory, the new contractor and the
            // card marker. The bank gets an income and a second expense.
            var fuel = Stored(Account("Portfel"), 180m, MonthStart, "tankowanie");
            fuel.IdSubCategory = SubCategoryManager.GetEntities(true).First(c => c.Name == "Paliwo").Id;
            fuel.IdContractor = OrlenAndPaymentMarker().Id;
            TransactionManager.UpdateTransaction(fuel, MarkerElemManager.GetEntities(true).Where(e => e.Name == "Karta").ToList(), null);
            var bank = Account("Konto");
            Stored(bank, 2000m, MonthStart, "pensja", true);
            Stored(bank, 40m, MonthStart, "kino");
            Reload(app, 3);

            var info = new TransactionFilterInfo();
            // Each "key=value" pair, separated by ';', sets the string property named by its key.
            // An unknown key gives a null PropertyInfo and throws.
            foreach (var f in filter.Split(';').Select(f => f.Split('=')))
                typeof(TransactionFilterInfo).GetProperty(f[0]).SetValue(info, f[1]);
            List(app).FilterChanged(info);   // what the filter page's OK hands over

            // Several pairs narrow the list together, so the last case shows nothing. On failure,
            // the message shows what the list holds.
            Until(() => Shown(app) == shown, Shown(app));
        }
    }
}
