using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Sync;
using evsaNor.Sync.ConstantValues;
using landavik.Common;
using landavik.Common.Controls;
using landavik.Common.Views;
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
    /// Cloud synchronisation against the web API stand-in, two data folders standing for two devices
    /// of one user: the menu's sync, the sync after logging in to an existing database, start/sleep.
    /// </summary>
    public class CloudSyncTests
    {
        const string Password = "secret12";
        static readonly byte[] Photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 5 };
        static string Ok => GlobalResource.Sync_Successfully;

        static global::WebApi.WebApiStore Store => global::WebApi.WebApiServer.StoreOf(AppSession.WebApi);
        static bool Pump(Func<bool> done, int seconds = 20) => HeadlessPlatform.Current.RunUntil(done, TimeSpan.FromSeconds(seconds));
        static Guid Db => AFContainer.ParamManager.CurrentFamilyDbId;
        static int Runs(Guid db) => Store.SyncRuns(db).Count;

        static string NewUser()
        {
            string email = "sync" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            Store.Register(email, email, Password, Guid.Empty, 0);
            Store.Activate(email);
            return email;
        }

        /// <summary>Starts the app on the data folder and logs in on its login page.</summary>
        static App LogIn(string dir, string email)
        {
            var app = AppSession.Start(dir);
            var vm = (LoginViewModel)Program.OpenedPage(app).BindingContext;
            vm.Login = email;
            vm.Password = Password;
            vm.LoginCommand.Execute(null);
            Assert.True(Pump(() => !(Program.OpenedPage(app) is LoginPage)), AppSession.Screen(app) + string.Join("\n", HeadlessPlatform.Popups));
            HeadlessPlatform.Current.RunUntilIdle();
            return app;
        }

        /// <summary>
        /// Logs in on a fresh data folder to the database another device filled: the intro is skipped,
        /// the database selection offers to download the data from the portal (the first choice), and
        /// the sync runs. Returns the sync page's closing message.
        /// </summary>
        static string LogInToExisting(string dir, string email, out App app)
        {
            app = LogIn(dir, email);
            var a = app;
            ((LANDAVIKAppIntroView)Program.OpenedPage(app)).OnSkipButtonClicked();
            Assert.True(Pump(() => Program.OpenedPage(a) is FamilyDbSelectionPage));
            Program.OpenedPage(app).SendAppearing();
            return FinishSync(app);
        }

        /// <summary>Waits for the sync page's closing message, reads it and closes the page as the user does.</summary>
        static string FinishSync(App app)
        {
            SynchPage page = null;
            Assert.True(Pump(() => (page = Program.OpenedPage(app) as SynchPage) != null
                && page.FindByName<LANDAVIKButton>("cButt1").IsVisible && !page.FindByName<ActivityIndicator>("cIndicator").IsVisible, 60));
            string message = page.FindByName<Label>("cMess1").Text;
            Tap(page.FindByName<LANDAVIKButton>("cButt1"));
            Assert.True(Pump(() => !(Program.OpenedPage(app) is SynchPage)));
            HeadlessPlatform.Current.RunUntilIdle();
            return message;
        }

        static string SyncFromMenu(App app)
        {
            var task = ((MainPage)app.MainPage).NavigateFromMenu(MenuItemType.SyncCloud, true);
            string message = FinishSync(app);
            Assert.True(Pump(() => task.IsCompleted));
            return message;
        }

        static AccountEntity AddAccount(string name)
        {
            var seed = AFContainer.AccountManager.GetEntities(true).First();
            var acc = new AccountEntity { Name = name, GroupId = seed.GroupId, CurrencyId = seed.CurrencyId, DateOfCreation = DateTime.Today, Active = 1, Availability = 1 };
            AFContainer.AccountManager.AddEntity(acc);
            return acc;
        }

        static SubCategoryEntity AddCategory(string name, string sub)
        {
            var cat = new CategoryEntity { Name = name, Type = 2, Active = 1 };
            AFContainer.CategoryManager.AddEntity(cat);
            var subCat = new SubCategoryEntity { CategoryId = cat.Id, Name = sub, Active = 1 };
            AFContainer.SubCategoryManager.AddEntity(subCat);
            return subCat;
        }

        static string PhotoPath(Guid transactionId) => AFContainer.PictureManager.GetDocumPath(transactionId.ToString(), "Receipt_1.jpg");

        /// <summary>An expense with a receipt photo, stored as the entry form stores it (the file in the entry's picture folder).</summary>
        static TransactionEntity AddEntry(AccountEntity acc, SubCategoryEntity sub, decimal amount)
        {
            var tr = new TransactionEntity { Date = DateTime.Today, Operation = (int)OperationType.Expense, IdAccountOwed = acc.Id, AmountOwed = amount, IdSubCategory = sub.Id, Comments = "klej" };
            var doc = new DocumentEntity { Type = 1, TransactionId = tr.Id, Name = "Receipt_1.jpg", Ext = "jpg", Date = DateTime.Now };
            File.WriteAllBytes(PhotoPath(tr.Id), Photo);
            var tag = AFContainer.MarkerElemManager.GetMarkerElems(null, true).First();
            TagOnA = tag.Name;
            AFContainer.TransactionManager.AddTransaction(tr, new List<MarkerElemEntity> { tag }, new List<DocumentEntity> { doc });
            return tr;
        }

        static void Rename(Guid accountId, string name)
        {
            var acc = AFContainer.AccountManager.GetEntityById(accountId);
            acc.Name = name;
            AFContainer.AccountManager.UpdateEntity(acc);
        }

        /// <summary>
        /// Device A logs in (new account), adds an account, a category and an entry with a photo, and
        /// syncs from the menu; device B logs in to the same database (B stays open).
        /// </summary>
        static (string dirA, string dirB, TransactionEntity tr, string messageB, App appB) TwoDevices(Action<string, TransactionEntity> beforeB = null)
        {
            string email = NewUser();
            string dirA = AppSession.NewDataDir(), dirB = AppSession.NewDataDir();
            var app = LogIn(dirA, email);
            var tr = AddEntry(AddAccount("Konto wspólne"), AddCategory("Hobby", "Modele"), 12.5m);
            Assert.Equal(Ok, SyncFromMenu(app));
            NamesOnA = Names();
            beforeB?.Invoke(dirB, tr);
            string messageB = LogInToExisting(dirB, email, out app);
            return (dirA, dirB, tr, messageB, app);
        }

        static string NamesOnA, TagOnA;

        static string Names() => string.Join("|", AFContainer.AccountManager.GetEntities(false).Select(a => a.Name).OrderBy(n => n))
            + " / " + string.Join("|", AFContainer.SubCategoryManager.GetEntities(false).Select(c => c.Name).OrderBy(n => n));

        [Fact]
        public void DataAndPhotoReachTheOtherDeviceAndChangesComeBack()
        {
            var (dirA, dirB, tr, messageB, appB) = TwoDevices();

            Assert.Equal(Ok, messageB);
            Assert.Equal(NamesOnA, Names());
            var trB = AFContainer.TransactionManager.GetTransactionById(tr.Id);
            Assert.Equal(12.5m, trB.AmountOwed);
            Assert.Equal("Konto wspólne", AFContainer.AccountManager.GetEntityById(trB.IdAccountOwed.Value).Name);
            Assert.Equal("Modele", AFContainer.SubCategoryManager.GetEntityById(trB.IdSubCategory.Value).Name);
            Assert.Equal(Photo, File.ReadAllBytes(PhotoPath(tr.Id)));
            Assert.Equal(TagOnA, AFContainer.MarkerElemManager.GetMarkerElemsByTransactionId(tr.Id).Single().Name);

            // B renames the account and deletes the entry; A gets both on its next sync.
            Rename(trB.IdAccountOwed.Value, "Konto domowe");
            AFContainer.TransactionManager.DeleteTransaction(tr.Id);
            Assert.Equal(Ok, SyncFromMenu(appB));
            var app = AppSession.Start(dirA);
            Assert.Equal(Ok, SyncFromMenu(app));
            Assert.Equal("Konto domowe", AFContainer.AccountManager.GetEntityById(trB.IdAccountOwed.Value).Name);
            Assert.Null(AFContainer.TransactionManager.GetTransactionById(tr.Id));

            // A change on A reaches B.
            var sub = AddCategory("Ogród", "Nasiona");
            Assert.Equal(Ok, SyncFromMenu(app));
            Assert.Equal(Ok, SyncFromMenu(AppSession.Start(dirB)));
            Assert.Equal("Nasiona", AFContainer.SubCategoryManager.GetEntityById(sub.Id)?.Name);
        }

        /// <summary>
        /// The server hands out what it received since the device's last sync, so an edit that A made
        /// before B's last sync but sent after it still reaches B.
        /// </summary>
        [Fact]
        public void EditMadeBeforeTheOtherDevicesLastSyncStillReachesIt()
        {
            var (dirA, dirB, tr, _, _) = TwoDevices();
            Guid acc = tr.IdAccountOwed.Value;
            AppSession.Start(dirA);
            Rename(acc, "Konto A");
            Assert.Equal(Ok, SyncFromMenu(AppSession.Start(dirB)));

            Assert.Equal(Ok, SyncFromMenu(AppSession.Start(dirA)));
            Assert.Equal(Ok, SyncFromMenu(AppSession.Start(dirB)));
            Assert.Equal("Konto A", AFContainer.AccountManager.GetEntityById(acc)?.Name);
        }

        /// <summary>An entry deleted on B and edited on A: the later change wins on both devices.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeletionAndEditOfOneEntryEndTheSameOnBothDevices(bool deletionIsLater)
        {
            var (dirA, dirB, tr, _, appB) = TwoDevices();
            Action edit = () =>
            {
                var t = AFContainer.TransactionManager.GetTransactionById(tr.Id);
                t.AmountOwed = 20m;
                AFContainer.TransactionManager.UpdateTransaction(t, null, null);
            };
            if (deletionIsLater)
            {
                AppSession.Start(dirA);
                edit();
                AppSession.Start(dirB);
            }

            AFContainer.TransactionManager.DeleteTransaction(tr.Id);
            Assert.Equal(Ok, SyncFromMenu(deletionIsLater ? Application.Current as App : appB));
            var app = AppSession.Start(dirA);
            if (!deletionIsLater)
                edit();
            Assert.Equal(Ok, SyncFromMenu(app));
            decimal? onA = AFContainer.TransactionManager.GetTransactionById(tr.Id)?.AmountOwed;
            Assert.Equal(Ok, SyncFromMenu(AppSession.Start(dirB)));
            decimal? onB = AFContainer.TransactionManager.GetTransactionById(tr.Id)?.AmountOwed;

            Assert.Equal(deletionIsLater ? null : 20m, onA);
            Assert.Equal(onA, onB);
        }

        /// <summary>B downloads the photo only when its own file's hash differs from the server's.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PhotoIsDownloadedOnlyWhenTheLocalFileDiffers(bool sameBytesOnB)
        {
            string file = null;
            var old = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var (_, _, tr, messageB, _) = TwoDevices((dirB, t) =>
            {
                file = Path.Combine(dirB, "Pictures", t.Id.ToString(), "Receipt_1.jpg");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, sameBytesOnB ? Photo : new byte[] { 1, 2, 3 });
                File.SetLastWriteTimeUtc(file, old);
            });

            Assert.Equal(Ok, messageB);
            Assert.Equal(Photo, File.ReadAllBytes(file));
            Assert.Equal(sameBytesOnB, File.GetLastWriteTimeUtc(file) == old);
        }

        /// <summary>
        /// A photo the device cannot store ends the sync with the app's message and applies nothing;
        /// the next sync, once it can, brings everything. A sync still marked as running is only
        /// reported, and its page closes.
        /// </summary>
        [Fact]
        public void FailedSyncShowsTheMessageAndLeavesTheDataAsItWas()
        {
            var (dirA, dirB, tr, _, _) = TwoDevices();
            var app = AppSession.Start(dirA);
            var tr2 = AddEntry(AFContainer.AccountManager.GetEntityById(tr.IdAccountOwed.Value), AFContainer.SubCategoryManager.GetEntityById(tr.IdSubCategory.Value), 7m);
            Assert.Equal(Ok, SyncFromMenu(app));
            app = AppSession.Start(dirB);
            var pm = AFContainer.ParamManager;
            DateTime last = pm.GetParamDateTime(eParam.SynchronizationApi_Last);
            // A file where the entry's picture folder should be: the storage cannot take the photo.
            string blocker = Path.Combine(dirB, "Pictures", tr2.Id.ToString());
            File.WriteAllText(blocker, "");

            Assert.Equal(GlobalResource.Sync_Error_RetrieveData, SyncFromMenu(app));
            Assert.Null(AFContainer.TransactionManager.GetTransactionById(tr2.Id));
            Assert.Equal(last, pm.GetParamDateTime(eParam.SynchronizationApi_Last));
            Assert.False(pm.GetParamBool(eParam.Synchronization_InProgress));

            File.Delete(blocker);
            Assert.Equal(Ok, SyncFromMenu(app));
            Assert.Equal(7m, AFContainer.TransactionManager.GetTransactionById(tr2.Id)?.AmountOwed);
            Assert.Equal(Photo, File.ReadAllBytes(PhotoPath(tr2.Id)));

            pm.SetParamBool(eParam.Synchronization_InProgress, true);   // as a sync that stopped halfway leaves it
            Assert.Equal(GlobalResource.Sync_AlreadyRunning, SyncFromMenu(app));
        }

        /// <summary>The settings "sync on start" and "sync on close" run the sync in the background, only when logged in.</summary>
        [Theory]
        [InlineData(true, false, true)]
        [InlineData(false, true, true)]
        [InlineData(true, true, false)]
        public void SettingsRunTheSyncOnStartAndOnSleep(bool onStart, bool onSleep, bool loggedIn)
        {
            string dir = AppSession.NewDataDir();
            var app = LogIn(dir, NewUser());
            Assert.Equal(Ok, SyncFromMenu(app));
            Guid db = Db;
            var pm = AFContainer.ParamManager;
            pm.SetParamBool(eParam.autoSyncEnabled, onStart);
            pm.SetParamBool(eParam.autoSyncSleep, onSleep);
            if (!loggedIn)
                pm.ClearUserData();
            AppSession.WaitForStored(p => p.GetParamBool(eParam.autoSyncEnabled) == onStart && string.IsNullOrEmpty(p.GetParamString(eParam.eLogin)) != loggedIn);
            int runs = Runs(db);

            app = AppSession.Start(dir);
            WaitForBackgroundSync(db, runs += onStart && loggedIn ? 1 : 0);
            app.SendSleep();
            WaitForBackgroundSync(db, runs += onSleep && loggedIn ? 1 : 0);
        }

        static void WaitForBackgroundSync(Guid db, int runs)
        {
            HeadlessPlatform.Current.RunUntilIdle();
            Assert.True(Pump(() => Runs(db) == runs && Store.SyncRuns(db).Last().Status == evsaNor.Sync.Types.SyncStatus.Ok
                && !AFContainer.ParamManager.GetParamBool(eParam.Synchronization_InProgress)), "runs: " + Runs(db));
            HeadlessPlatform.Current.RunUntilIdle();
        }

    }
}
