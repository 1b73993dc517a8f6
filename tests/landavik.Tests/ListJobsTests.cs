/*
 * Drives the app's list screens (accounts, categories, contractors, markers, the transaction
 * filter) through their view models, the way taps would, on a freshly prepared logged-in database.
 * Every step goes through the headless platform's loop, because the app loads lists, opens pages
 * and saves on work it queues rather than finishing inside the call. Menu opens a screen, Vm waits
 * for its loaded view model, TapRow, Pick, AddChoice and OpenGroup choose rows, and Ok saves the
 * form on top. Results are read back through the static AFContainer managers and the text of
 * recorded popups. Each test calls StartLoggedIn first, since the managers work on the database it
 * prepares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using evsaNor.Sync.ConstantValues;
using landavik.Common;
using static landavik.Common.AFContainer;
using landavik.Common.Controls;
using landavik.Common.ExtensionMethods;
using landavik.Common.Models;
using landavik.Common.ViewModels;
using landavik.Host;
using landavik.Mobile;
using landavik.Mobile.Models;
using landavik.Mobile.ViewControls;
using landavik.Mobile.ViewModels;
using landavik.Mobile.ViewModels.Categories;
using landavik.Mobile.ViewModels.Markers;
using landavik.Mobile.Views;
using ListViewColors;
using Xamarin.Forms;
using Xunit;
using static landavik.Tests.AppSession;

namespace landavik.Tests
{
    /// <summary>The list jobs (accounts, categories, contractors, markers) from the app's start, as a user does them.</summary>
    public class ListJobsTests
    {
        /// <summary>
        /// The platform of the running app. Every helper goes through it so that queued UI work
        /// such as navigation, bindings and popups runs before anything is checked.
        /// </summary>
        static HeadlessPlatform P => HeadlessPlatform.Current;

        /// <summary>
        /// Runs the loop until done is true or the time is up, then drains the rest with
        /// RunUntilIdle so work started by the last step also ends. The result only says whether
        /// done became true.
        /// </summary>
        static bool Pump(Func<bool> done, int seconds = 10)
        {
            var ok = P.RunUntil(done, TimeSpan.FromSeconds(seconds));
            P.RunUntilIdle();
            return ok;
        }

        /// <summary>
        /// The condition is never true, so this always runs the full second and then idles. It
        /// follows taps whose effect leaves no state to wait for, and its result is ignored.
        /// </summary>
        static void Settle() => Pump(() => false, 1);

        /// <summary>
        /// Fails the test with the given text when done isn't true within Pump's default ten
        /// seconds.
        /// </summary>
        static void Wait(Func<bool> done, string what = "") => Assert.True(Pump(done), what);

        /// <summary>
        /// PrepareLoggedIn with a null start view sets no PDB_ViewToShow, so the app opens on its
        /// default page. SelectionPagesFillTheTransactionFilter casts that page's view model to
        /// TransactionsListViewModel and so depends on this.
        /// </summary>
        static App StartLoggedIn()
        {
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, null);
            return AppSession.Start(dir);
        }

        /// <summary>A tap on a menu entry (under "More" when it sits there), then the page it opens.</summary>
        static void Menu(App app, MenuItemType id)
        {
            // The menu's view model is the binding context of MainPage's master page. Top-level
            // entries are groups whose ParentItem carries the MenuItemType.
            var vm = (MenuPageViewModel)((MainPage)app.MainPage).Master.BindingContext;
            var top = vm.MenuList.FirstOrDefault(p => p.ParentItem.Id == id);
            // An entry found at the top level is tapped as a group. Any other entry is sought
            // among the children of the More group.
            if (top != null)
                vm.GroupMenuTap(top);
            else
            {
                LANDAVIKMenuItem item = null;
                // Each try reads More again and taps it only while it isn't Expanded. Its children
                // may appear only after that tap has been processed by the loop.
                Wait(() =>
                {
                    var more = vm.MenuList.First(p => p.ParentItem.Id == MenuItemType.More);
                    if (!more.Expanded) vm.GroupMenuTap(more);
                    return (item = more.FirstOrDefault(c => c.Id == id)) != null;
                }, "no menu entry " + id);
                // A child entry goes through HandleMenu, not GroupMenuTap, as it is an item rather
                // than a group.
                vm.HandleMenu(item);
            }
            Settle();
        }

        /// <summary>The top page's view model once its data is loaded.</summary>
        static T Vm<T>(App app, Func<T, bool> ready = null) where T : BaseViewModel
        {
            T vm = null;
            // Passes once the top page's BindingContext is a T that is ready: InitVM by default,
            // else the caller's own check. vm is reassigned on each try, so the value returned is
            // the one that passed.
            Wait(() => (vm = Top(app).BindingContext as T) != null && (ready?.Invoke(vm) ?? vm.InitVM), "not shown: " + typeof(T).Name);
            return vm;
        }

        /// <summary>A tap on the row of the top page's list that shows the named item.</summary>
        static void TapRow(App app, Func<object, bool> which)
        {
            ListView list = null;
            // Finds the first list on the top page with a matching item. ItemsSource is null until
            // the page loads, hence the null-conditional call compared with true.
            Wait(() => (list = All<ListView>(Top(app)).FirstOrDefault(l => l.ItemsSource?.Cast<object>().Any(which) == true)) != null);
            // NotifyRowTapped takes an index into the items. FindIndex gives the first match, so
            // when several rows match, the first of them is tapped.
            list.NotifyRowTapped(list.ItemsSource.Cast<object>().ToList().FindIndex(x => which(x)));
            Settle();
        }

        static void Pick(App app, string name)
        {
            // Remembers the picker page, then waits until another page is on top, that is, until
            // the pick has closed it. Every row must be an INamedEntity, or the cast throws.
            var picker = Top(app);
            TapRow(app, x => ((INamedEntity)x).Name == name);
            Wait(() => Top(app) != picker);
        }

        /// <summary>A tap on the OK button of the form on top.</summary>
        static void Ok(App app)
        {
            // The OK button is cYes of the first YesNoViewPartial on the top page. It is tapped
            // through its recognizer as a user would. Nothing waits for a result, because a
            // refused save leaves the form on top, which
            // FormRefusesAnEmptyOrTakenNameAndSavesNothing checks.
            var yes = All<YesNoViewPartial>(Top(app)).First().FindByName<LANDAVIKButton>("cYes");
            yes.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(yes);
            Settle();
        }

        /// <summary>
        /// AppSession.Start clears the recorded popups, so only those since the app started count.
        /// Contains also matches the message inside a longer popup text.
        /// </summary>
        static bool Shown(string message) => HeadlessPlatform.Popups.Any(p => p.Contains(message));

        /// <summary>A tap on the list's add button, then on the kind to add (0 a group, 1 an entry).</summary>
        static void AddChoice(App app, dynamic tree, int kind)
        {
            // dynamic lets one helper serve both SubCategoriesViewModel and ContractorsViewModel,
            // which each expose AddEntityCommand. The command opens a list of ChoiceListItem rows,
            // picked by Value.
            tree.AddEntityCommand.Execute(null);
            TapRow(app, x => ((ChoiceListItem)x).Value == kind);
        }

        /// <summary>A tap on a group of the tree on top (it opens), then its entry that matches.</summary>
        static INamedEntity OpenGroup(App app, Func<dynamic, bool> group, Func<INamedEntity, bool> entry)
        {
            // Waits for the first group matching the condition, read through dynamic as
            // ChildrenCount or ParentItem. GroupTapCommand then opens it, so that
            // EntitiesList4Tree holds its entries. First throws if the opened group has no
            // matching entry.
            dynamic tree = Top(app).BindingContext, found = null;
            Wait(() => (found = ((IEnumerable<object>)tree.EntitiesList)?.Cast<dynamic>().FirstOrDefault(group)) != null);
            tree.GroupTapCommand.Execute(found);
            return ((IEnumerable<object>)tree.EntitiesList4Tree).OfType<INamedEntity>().First(entry);
        }

        [Fact]
        public void AccountsAreAddedEditedHiddenAndDeleted()
        {
            var app = StartLoggedIn();
            Menu(app, MenuItemType.Accounts);
            var list = Vm<AccountsViewModel>(app);
            // A new database holds exactly one account. The later counts of 3, 2 and 2 are traced
            // from it.
            Wait(() => list.EntitiesList?.Count == 1, "the wallet a new database gets");

            list.AddEntityCommand.Execute(null);
            var form = Vm<AccountEditViewModel>(app);
            form.Entity.Name = "Konto firmowe";
            form.GroupTapCommand.Execute(null);
            // The account group with the highest Order. The second account, saved without a pick,
            // is checked against the default group.
            var savings = AccountsGroupManager.GetEntities(true).OrderBy(g => g.Order).Last();
            Pick(app, savings.Name);
            form.CurrencyTapCommand.Execute(null);
            Pick(app, "EUR");
            Ok(app);
            list.AddEntityCommand.Execute(null);
            Vm<AccountEditViewModel>(app).Entity.Name = "Konto domowe";
            Ok(app);

            Wait(() => list.EntitiesList.Count == 3);
            var firm = list.EntitiesList.Single(a => a.Name == "Konto firmowe");
            // The three values are compared as one tuple, so a failure shows all of them together.
            Assert.Equal((savings.Id, "EUR", true), (firm.GroupId, firm.Currency.Name, firm.IsCurrency));
            var home = list.EntitiesList.Single(a => a.Name == "Konto domowe");
            // An account saved without picking anything gets the bank-accounts group and the
            // primary currency.
            Assert.Equal((ConstantValues.idKontoGrupaRachunkiBankowe, CurrencyManager.GetPrimaryCurrency().Id), (home.GroupId, home.CurrencyId));

            list.SubItemTapCommand.Execute(home);
            form = Vm<AccountEditViewModel>(app);
            form.Entity.Name = "Konto wspólne";
            // Active set to 0 drops the account from the list of active ones: three accounts
            // become two shown. ShowActive false then brings the inactive one back, making three
            // again.
            form.Entity.Active = 0;
            Ok(app);
            Wait(() => list.EntitiesList.Count == 2 && list.EntitiesList.All(a => a.Name != "Konto domowe"));
            list.ShowActive = false;
            Wait(() => list.EntitiesList.Any(a => a.Name == "Konto wspólne" && !a.IsActive));

            // The test expects both the question popup and the deletion, so the headless
            // platform's answer to the question lets the delete go on. Three shown accounts become
            // two.
            list.DeleteEntityCommand.Execute(firm);
            Wait(() => list.EntitiesList.Count == 2);
            Assert.True(Shown(string.Format(AppResources.DeleteQuestion, "Konto firmowe")));
            Assert.Null(AccountManager.GetEntityById(firm.Id));
            Assert.Equal("Konto wspólne", AccountManager.GetEntityById(home.Id).Name);
        }

        /// <summary>The categories of one type in the default set, each with its number of subcategories.</summary>
        static List<int> DefaultSet(OperationType type)
        {
            // Reads the default set that the common assembly carries as an embedded resource. For
            // the chosen operation type, it gives each category's number of subcategories, sorted
            // so the order of categories doesn't matter. For example, categories with 3, 1 and 2
            // subcategories give 1, 2, 3.
            using (var s = typeof(landavik.Common.AFContainer).Assembly.GetManifestResourceStream("Prosty zestaw.xml"))
                return XDocument.Load(s).Descendants("Typ").Single(t => (int)t.Element("ID") == (int)type)
                    .Descendants("Kategoria").Select(k => k.Descendants("Podkategoria").Count()).OrderBy(n => n).ToList();
        }

        [Fact]
        public void CategoriesStartWithTheDefaultSetAndAreAddedEditedAndDeleted()
        {
            var app = StartLoggedIn();
            Menu(app, MenuItemType.SubCategories);
            var tree = Vm<SubCategoriesViewModel>(app);
            Wait(() => tree.EntitiesList?.Count > 0);
            // The tree opens on expense categories. SelectedPageCommand 1 switches to income, and
            // the wait holds until every group shown is income.
            Assert.Equal(DefaultSet(OperationType.Expense), tree.EntitiesList.Select(t => t.ChildrenCount).OrderBy(n => n));
            tree.SelectedPageCommand.Execute(1);
            Wait(() => tree.EntitiesList.All(t => t.ParentItem.Type == (byte)OperationType.Income));
            Assert.Equal(DefaultSet(OperationType.Income), tree.EntitiesList.Select(t => t.ChildrenCount).OrderBy(n => n));

            // A category added while the income page is shown gets the income type, which the
            // Premie assertion checks.
            AddChoice(app, tree, 0);
            Vm<CategoryEditViewModel>(app).Entity.Name = "Premie";
            Ok(app);
            tree.SelectedPageCommand.Execute(0);
            AddChoice(app, tree, 0);
            var cat = Vm<CategoryEditViewModel>(app);
            cat.Entity.Name = "Hobby";
            cat.ChangeColorCommand.Execute(null);
            var select = All<SelectColor>(Top(app)).Single(c => c.IsVisible);
            // Any named colour would do. The test only needs its friendly name in the form and its
            // ARGB value in the stored category.
            var color = NamedColorList.List[3];
            // A tap on the colour's row (the list's rows are not drawn here).
            select.GetType().GetMethod("Color_Tapped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(select, new object[] { select, new TappedEventArgs(color) });
            Assert.False(select.IsVisible);
            Assert.Equal(color.FriendlyName, cat.ColorName);
            Ok(app);
            foreach (var name in new[] { "Wędkarstwo", "Modelarstwo" })
            {
                // Kind 1 adds an entry. The subcategory is tied to its category by picking Hobby
                // in the picker that CategoryTapCommand opens.
                AddChoice(app, tree, 1);
                var sub = Vm<SubCategoryEditViewModel>(app);
                sub.Entity.Name = name;
                sub.CategoryTapCommand.Execute(null);
                Pick(app, "Hobby");
                Ok(app);
            }

            Wait(() => tree.EntitiesList.Any(t => t.ParentItem.Name == "Hobby" && t.ChildrenCount == 2));
            var hobby = tree.EntitiesList.Single(t => t.ParentItem.Name == "Hobby");
            // Hobby was added on the expense page, so it is an expense category, and its colour is
            // stored as the ARGB value.
            Assert.Equal(((byte)OperationType.Expense, color.GetArgb()), (hobby.ParentItem.Type, hobby.ParentItem.CatColor.Value));
            Assert.Equal((byte)OperationType.Income, CategoryManager.GetEntities(true).Single(c => c.Name == "Premie").Type);
            tree.GroupTapCommand.Execute(hobby);
            // The entries come out in name order: Modelarstwo before Wędkarstwo, though it was
            // added second.
            Assert.Equal(new[] { "Modelarstwo", "Wędkarstwo" }, tree.EntitiesList4Tree.OfType<SubCategory>().Select(s => s.Name));

            tree.GroupItemEditCommand.Execute(hobby);
            Vm<CategoryEditViewModel>(app).Entity.Name = "Hobby i sport";
            Ok(app);
            Wait(() => tree.EntitiesList.Any(t => t.ParentItem.Name == "Hobby i sport"));
            // The entry to delete is taken from the flat EntitiesList4Tree, which still holds the
            // open group's entries.
            tree.DeleteEntityCommand.Execute(tree.EntitiesList4Tree.OfType<SubCategory>().Single(s => s.Name == "Modelarstwo"));
            Wait(() => tree.EntitiesList.Single(t => t.ParentItem.Name == "Hobby i sport").ChildrenCount == 1);
            Assert.DoesNotContain(SubCategoryManager.GetEntities(false), s => s.Name == "Modelarstwo");
        }

        [Fact]
        public void ContractorsAndTheirGroupsAreAddedEditedAndDeleted()
        {
            var app = StartLoggedIn();
            Menu(app, MenuItemType.Settings);
            // The contractors menu entry is opened only after ContractorVisible is set on the
            // settings view model. DeleteIsRefusedWhileABookingUsesTheItem does the same.
            Vm<SettingsViewModel>(app).ContractorVisible = true;
            Menu(app, MenuItemType.Contractors);
            var tree = Vm<ContractorsViewModel>(app);
            Wait(() => tree.EntitiesList?.Count > 0, "the groups a new database gets");

            AddChoice(app, tree, 0);
            Vm<ContractorsGroupEditViewModel>(app).Entity.Name = "Hurtownie";
            Ok(app);
            foreach (var name in new[] { "Biedronka", "Lidl" })
            {
                AddChoice(app, tree, 1);
                // A new contractor has no group yet, so the form's start (InitializeData) stops at the group.
                var form = Vm<ContractorEditViewModel>(app, f => f.Entity != null);
                form.Entity.Name = name;
                form.ContractorGroupTapCommand.Execute(null);
                Pick(app, "Hurtownie");
                Ok(app);
            }
            Wait(() => tree.EntitiesList.Any(t => t.ParentItem.Name == "Hurtownie" && t.ChildrenCount == 2));

            var wholesale = tree.EntitiesList.Single(t => t.ParentItem.Name == "Hurtownie");
            // The group row enumerates its own contractors, so Lidl is found on it. The edit
            // command opens that contractor's form.
            tree.GroupTapCommand.Execute(wholesale);
            tree.SubItemEditCommand.Execute(wholesale.Single(c => c.Name == "Lidl"));
            Vm<ContractorEditViewModel>(app).Entity.Name = "Lidl Polska";
            Ok(app);
            Wait(() => tree.EntitiesList4Tree.OfType<Contractor>().Any(c => c.Name == "Lidl Polska"));
            tree.DeleteEntityCommand.Execute(tree.EntitiesList4Tree.OfType<Contractor>().Single(c => c.Name == "Biedronka"));
            Wait(() => tree.EntitiesList.Single(t => t.ParentItem.Name == "Hurtownie").ChildrenCount == 1);
            // Checks in the repository that the renamed contractor kept the group picked for it,
            // and that the deleted one is gone.
            var saved = ContractorManager.GetEntities(false).Single(c => c.Name == "Lidl Polska");
            Assert.Equal("Hurtownie", ContractorsGroupManager.GetEntityById(saved.GroupId).Name);
            Assert.DoesNotContain(ContractorManager.GetEntities(false), c => c.Name == "Biedronka");
        }

        [Fact]
        public void MarkersAndTheirElementsAreAddedEditedAndDeleted()
        {
            var app = StartLoggedIn();
            Menu(app, MenuItemType.Markers);
            var list = Vm<MarkersViewModel>(app);
            Wait(() => list.EntitiesList?.Count > 0, "the markers a new database gets");
            // Counts are taken relative to the markers a new database is seeded with.
            int seeded = list.EntitiesList.Count;

            list.AddEntityCommand.Execute(null);
            var form = Vm<MarkerEditViewModel>(app);
            form.Name = "Projekt";
            // Only Income is set. The marker is later read back with Expense 1 and Income 0, which
            // the form must have started with.
            form.Income = false;
            foreach (var name in new[] { "Dom", "Działka" })
            {
                // Each element is named in its own form, whose OK returns to the marker form. The
                // marker's OK comes only after both elements appear in MarkerElems.
                form.AddMarkerCommand.Execute(null);
                Vm<MarkerElemEditViewModel>(app).Entity.Name = name;
                Ok(app);
            }
            Wait(() => form.MarkerElems.Count == 2);
            Ok(app);
            Wait(() => list.EntitiesList.Count == seeded + 1);

            var marker = list.EntitiesList.Single(m => m.Name == "Projekt");
            Assert.Equal(((byte)1, (byte)0), (marker.Expense, marker.Income));
            list.SubItemTapCommand.Execute(marker);
            form = Vm<MarkerEditViewModel>(app);
            Wait(() => form.MarkerElems.Count == 2);
            form.SubItemTapCommand.Execute(form.MarkerElems.Single(e => e.Name == "Dom"));
            Vm<MarkerElemEditViewModel>(app).Entity.Name = "Dom i ogród";
            Ok(app);
            // Deleting an element works in the marker form. The repository is read only after the
            // marker form's own OK.
            form.DeleteEntityCommand.Execute(form.MarkerElems.Single(e => e.Name == "Działka"));
            Wait(() => form.MarkerElems.Select(e => e.Name).SequenceEqual(new[] { "Dom i ogród" }));
            Ok(app);

            Assert.Equal(new[] { "Dom i ogród" }, MarkerElemManager.GetMarkerElems(marker.Id, false).Select(e => e.Name));
        }

        [Theory]
        [InlineData("CAT")]
        [InlineData("SCAT")]
        [InlineData("CONTR")]
        [InlineData("MARK")]
        public void SelectionPagesFillTheTransactionFilter(string field)
        {
            var app = StartLoggedIn();
            ((TransactionsListViewModel)Top(app).BindingContext).FilterPanelCommand.Execute(null);
            var filter = Vm<TransactionFilterViewModel>(app);
            filter.TripleDotTapCommand.Execute(field);
            // Waits for a different view model on top that has finished loading.
            Wait(() => Top(app).BindingContext != filter && ((BaseViewModel)Top(app).BindingContext).InitVM);
            string chosen;
            if (field == "SCAT" || field == "CONTR")
            {
                // Subcategories and contractors are chosen from a tree: the first group with
                // entries is opened and its first entry taken. SubItemTapCommand chooses it and
                // returns to the filter.
                var item = OpenGroup(app, g => g.ChildrenCount > 0, e => true);
                chosen = item.Name;
                ((dynamic)Top(app).BindingContext).SubItemTapCommand.Execute(item);
                Wait(() => Top(app).BindingContext == filter);
            }
            else
            {
                // CAT and MARK show a plain list, and its first row is picked.
                ListView rows = null;
                Wait(() => (rows = All<ListView>(Top(app)).FirstOrDefault(l => l.ItemsSource?.Cast<object>().Any() == true)) != null);
                chosen = rows.ItemsSource.Cast<INamedEntity>().First().Name;
                Pick(app, chosen);
            }
            // Exactly one filter field may be filled, and it must hold the chosen name. Single
            // throws if none or several are set.
            Assert.Equal(chosen, new[] { filter.AccountName, filter.CategoryName, filter.SubCategoryName, filter.ContractorName, filter.Markers }
                .Single(v => !string.IsNullOrEmpty(v)));
        }

        [Theory]
        [InlineData("account")]
        [InlineData("category")]
        [InlineData("contractorGroup")]
        public void FormRefusesAnEmptyOrTakenNameAndSavesNothing(string form)
        {
            var app = StartLoggedIn();
            Func<int> count;
            if (form == "account")
            {
                Menu(app, MenuItemType.Accounts);
                Vm<AccountsViewModel>(app).AddEntityCommand.Execute(null);
                Vm<AccountEditViewModel>(app).Entity.Name = "";
                count = () => AccountManager.GetEntities(false).Count;
            }
            else if (form == "category")
            {
                Menu(app, MenuItemType.SubCategories);
                var tree = Vm<SubCategoriesViewModel>(app);
                Wait(() => tree.EntitiesList?.Count > 0);
                AddChoice(app, tree, 0);
                // Names are compared ignoring case and outer spaces.
                Vm<CategoryEditViewModel>(app).Entity.Name = tree.EntitiesList.First().ParentItem.Name.ToUpper();
                count = () => CategoryManager.GetEntities(false).Count;
            }
            else
            {
                Menu(app, MenuItemType.Settings);
                // The contractor groups list is reached through the settings page's GCONTRACTORS
                // button rather than the menu.
                Vm<SettingsViewModel>(app).ButtonCommand.Execute("GCONTRACTORS");
                var groups = Vm<ContractorGroupsViewModel>(app);
                Wait(() => groups.EntitiesList?.Count > 0);
                groups.AddEntityCommand.Execute(null);
                Vm<ContractorsGroupEditViewModel>(app).Entity.Name = " " + groups.EntitiesList.First().Name + " ";
                count = () => ContractorsGroupManager.GetEntities(false).Count;
            }
            // Remembers the form and the stored count before OK. A refusal must show the message,
            // keep this same page on top and store nothing.
            var formPage = Top(app);
            int before = count();

            Ok(app);

            Assert.True(Shown(form == "account" ? AppResources.ERR_NameCannotBeEmpty : AppResources.ERR_EntityNameAlreadyExists));
            Assert.Same(formPage, Top(app));
            Assert.Equal(before, count());
        }

        /// <summary>A completed booking on the wallet that names a subcategory, a contractor and a marker element.</summary>
        static (AccountEntity wallet, SubCategoryEntity sub, ContractorEntity contractor, MarkerElemEntity elem) Booking()
        {
            // Single relies on the new database holding one account. The first subcategory,
            // contractor and marker element are whatever the seeded set holds.
            var wallet = AccountManager.GetEntities(false).Single();
            var sub = SubCategoryManager.GetEntities(false).First();
            var contractor = ContractorManager.GetEntities(false).First();
            var elem = MarkerElemManager.GetEntities(false).First();
            TransactionManager.AddTransaction(new TransactionEntity
            {
                Date = DateTime.Today, Operation = (int)OperationType.Expense, IdAccountOwed = wallet.Id, AmountOwed = 10m,
                IdSubCategory = sub.Id, IdContractor = contractor.Id
            }, new List<MarkerElemEntity> { elem }, null);
            return (wallet, sub, contractor, elem);
        }

        [Theory]
        [InlineData("account")]
        [InlineData("subcategory")]
        [InlineData("contractor")]
        [InlineData("markerElem")]
        public void DeleteIsRefusedWhileABookingUsesTheItem(string what)
        {
            var app = StartLoggedIn();
            var used = Booking();
            INamedEntity item;
            Func<bool> stillThere;
            if (what == "account")
            {
                Menu(app, MenuItemType.Accounts);
                var list = Vm<AccountsViewModel>(app);
                Wait(() => list.EntitiesList?.Count == 1);
                // The wallet is the only account listed, and the booking uses it.
                list.DeleteEntityCommand.Execute(item = list.EntitiesList.Single());
                stillThere = () => AccountManager.GetEntityById(used.wallet.Id) != null;
            }
            else if (what == "markerElem")
            {
                Menu(app, MenuItemType.Markers);
                var markers = Vm<MarkersViewModel>(app);
                Wait(() => markers.EntitiesList?.Count > 0);
                // Opens the marker that owns the booked element, then asks its form to delete that
                // element.
                markers.SubItemTapCommand.Execute(markers.EntitiesList.Single(m => m.Id == used.elem.MarkerId));
                var form = Vm<MarkerEditViewModel>(app);
                form.DeleteEntityCommand.Execute(item = form.MarkerElems.Single(e => e.Id == used.elem.Id));
                stillThere = () => MarkerElemManager.GetMarkerElems(used.elem.MarkerId, false).Any(e => e.Id == used.elem.Id);
            }
            else
            {
                if (what == "contractor")
                {
                    Menu(app, MenuItemType.Settings);
                    Vm<SettingsViewModel>(app).ContractorVisible = true;
                }
                Menu(app, what == "contractor" ? MenuItemType.Contractors : MenuItemType.SubCategories);
                Guid parent = what == "contractor" ? used.contractor.GroupId : used.sub.CategoryId;
                Guid id = what == "contractor" ? used.contractor.Id : used.sub.Id;
                // Opens the booked item's parent, the contractor's group or the subcategory's
                // category, and takes the item from it.
                item = OpenGroup(app, t => t.ParentItem.Id == parent, e => e.Id == id);
                ((dynamic)Top(app).BindingContext).DeleteEntityCommand.Execute(item);
                stillThere = () => what == "contractor" ? ContractorManager.GetEntityById(id) != null : SubCategoryManager.GetEntityById(id) != null;
            }
            // A refused delete changes no state there is to wait for, so the loop simply runs for
            // a while.
            Settle();

            // The refusal message names the item, and the delete question is never asked.
            Assert.True(Shown(string.Format(AppResources.DeleteItemUsed, item.Name)));
            Assert.False(Shown(string.Format(AppResources.DeleteQuestion, item.Name)));
            Assert.True(stillThere());
        }

        [Fact]
        public void TheSumAddsUpTheBalancesOfCompletedBookingsInThePrimaryCurrency()
        {
            var app = StartLoggedIn();
            var wallet = AccountManager.GetEntities(false).Single();
            var primary = CurrencyManager.GetPrimaryCurrency();
            // A second account in the primary currency, so that the sum has two balances to add
            // up.
            var bank = new AccountEntity { Name = "Bank", GroupId = ConstantValues.idKontoGrupaRachunkiBankowe, CurrencyId = primary.Id, Active = 1 };
            AccountManager.AddEntity(bank);
            // Positive amounts become incomes on the Has side, negative ones expenses on the Owed
            // side with the sign removed. Plan 1 marks the 1000 expense, which the balances leave
            // out.
            foreach (var (account, amount, plan) in new[] { (wallet, 300m, 0), (wallet, -120m, 0), (wallet, -1000m, 1), (bank, 50m, 0) })
                TransactionManager.AddTransaction(amount > 0
                    ? new TransactionEntity { Date = DateTime.Today, Operation = (int)OperationType.Income, IdAccountHas = account.Id, AmountHas = amount, Plan = plan }
                    : new TransactionEntity { Date = DateTime.Today, Operation = (int)OperationType.Expense, IdAccountOwed = account.Id, AmountOwed = -amount, Plan = plan }, null, null);
            // As the booking form does after saving.
            foreach (var account in new[] { wallet, bank }) AccountManager.CalculateAccountBalance(account);

            Menu(app, MenuItemType.Accounts);
            var list = Vm<AccountsViewModel>(app);
            // Wallet 300 − 120 = 180, because the planned 1000 isn't counted. Bank 50. Sum 180 +
            // 50 = 230. The wait holds until both the list and the summary are loaded.
            Wait(() => list.EntitiesList?.Count == 2 && list.Summary == 230m);
            Assert.Equal((180m, 50m), (list.EntitiesList.Single(a => a.Id == wallet.Id).Balance, list.EntitiesList.Single(a => a.Id == bank.Id).Balance));
            // The formatted sum uses the primary currency's LangId through KwotaToString.
            Assert.Equal(230m.KwotaToString(primary.LangId), list.FormattedSummary);
        }
    }
}
