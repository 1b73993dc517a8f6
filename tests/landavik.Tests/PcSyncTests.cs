using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DesktopData = DesktopSync.DesktopData;
using evsaNor.Sync;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Types.LANDAVIKDb;
using landavik.Common;
using landavik.Common.Controls;
using landavik.Common.Managers.SynchronizationManager;
using landavik.Common.Services;
using landavik.Common.Views;
using landavik.Host;
using landavik.Mobile;
using landavik.Mobile.Models;
using landavik.Mobile.ViewModels;
using landavik.Mobile.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;
using static landavik.Tests.AppSession;

namespace landavik.Tests
{
    /// <summary>
    /// Sync > With PC against the desktop stand-in, which stubs/DesktopSync/netns.sh runs in a network
    /// namespace of its own (the app binds UDP 8766 itself); LANDAVIK_BROADCAST points the app's
    /// discovery at it. Needs root and iproute2.
    /// </summary>
    public class PcSyncTests
    {
        const string PcAddress = "10.231.0.2";

        /// <summary>The desktop stand-in started by `netns.sh up` in the namespace, removed by `netns.sh down`.</summary>
        sealed class PcInNamespace : IDisposable
        {
            static readonly string Script = FindScript();
            public readonly string Log = Path.Combine(Path.GetTempPath(), "landavik-pc-" + Guid.NewGuid().ToString("N") + ".log");

            public PcInNamespace(Guid user, DesktopData data = null)
            {
                // When data is null, dataFile stays null and Run drops it from the arguments.
                string dataFile = null;
                if (data != null)
                    File.WriteAllText(dataFile = Path.ChangeExtension(Log, ".json"), JsonConvert.SerializeObject(data));
                // Runs down first, so a namespace left over from an earlier run is removed before
                // a new one comes up.
                Run("down");
                Assert.Contains("LANDAVIK_BROADCAST=" + PcAddress, Run("up", user.ToString(), dataFile));
            }

            public void Dispose() => Run("down");

            /// <summary>
            /// Example: the log line "DesktopSync: EndSync" yields "EndSync", because Substring(13)
            /// strips the 13-character prefix; the startup "listening on" line is excluded so only
            /// calls remain.
            /// </summary>
            public string[] Calls => File.ReadAllLines(Log).Where(l => l.StartsWith("DesktopSync: ") && !l.Contains(" listening on ")).Select(l => l.Substring(13)).ToArray();

            /// <summary>
            /// The pid file sits at a fixed path shared by every instance, not next to this
            /// instance's log.
            /// </summary>
            public int Pid => int.Parse(File.ReadAllText("/tmp/landavik-pc.pid").Trim());

            string Run(params string[] args)
            {
                var psi = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
                psi.ArgumentList.Add(Script);
                // Null arguments are skipped; this is how a missing seed file is left out of the
                // script's arguments.
                foreach (var a in args.Where(a => a != null)) psi.ArgumentList.Add(a);
                psi.Environment["DESKTOPSYNC_DLL"] = Path.Combine(AppContext.BaseDirectory, "DesktopSync.dll");
                psi.Environment["DESKTOPSYNC_LOG"] = Log;
                using var p = Process.Start(psi);
                // Stderr is read asynchronously while stdout is read to the end, so a full stderr
                // pipe cannot stall the script while this waits on stdout.
                var err = p.StandardError.ReadToEndAsync();
                var outText = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // A nonzero exit fails the test, and the message carries the script's arguments
                // and its stderr.
                Assert.True(p.ExitCode == 0, "netns.sh " + string.Join(" ", args) + ": " + err.Result);
                return outText;
            }

            /// <summary>Up from the test's output folder, else from this source file's folder.</summary>
            static string FindScript([System.Runtime.CompilerServices.CallerFilePath] string source = "")
            {
                // Searches upward from the test output folder first, then from this source file's
                // folder as recorded at compile time, and returns the first
                // stubs/DesktopSync/netns.sh it finds.
                foreach (var start in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(source) })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        var f = Path.Combine(d.FullName, "stubs", "DesktopSync", "netns.sh");
                        if (File.Exists(f)) return f;
                    }
                throw new FileNotFoundException("stubs/DesktopSync/netns.sh");
            }
        }

        /// <summary>
        /// A null saved view makes the app open on the transactions list, which AddExpense relies
        /// on when it casts the opened page.
        /// </summary>
        static App StartLoggedIn()
        {
            var dir = AppSession.NewDataDir();
            AppSession.PrepareLoggedIn(dir, null);
            return AppSession.Start(dir);
        }

        static Label Label(Page page, string name) => page.FindByName<Label>(name);

        /// <summary>Menu Sync > With PC; returns the message the sync page ends with, after its Close is tapped.</summary>
        static string SyncWithPc(App app, string broadcast = PcAddress)
        {
            // Set before navigation so the app's discovery targets the given address; the finally
            // block clears it even when an assertion throws.
            Environment.SetEnvironmentVariable("LANDAVIK_BROADCAST", broadcast);
            try
            {
                var sync = ((MainPage)app.MainPage).NavigateFromMenu(MenuItemType.SyncComp, true);
                SynchPage page = null;
                // The end dialog counts as reached when the sync page is open, cButt1 is visible
                // and the indicator has stopped; the 60-second limit leaves room for several
                // discovery tries.
                Assert.True(HeadlessPlatform.Current.RunUntil(() => (page = Program.OpenedPage(app) as SynchPage) != null
                    && page.FindByName<LANDAVIKButton>("cButt1").IsVisible && !page.FindByName<ActivityIndicator>("cIndicator").IsRunning,
                    TimeSpan.FromSeconds(60)), "no end dialog: " + AppSession.Screen(app));
                // The message is read before Close is tapped, because closing leaves the page.
                var message = Label(page, "cMess1").Text;
                Tap(page.FindByName<LANDAVIKButton>("cButt1"));
                // sync is the navigation task, which is expected to complete after Close; the idle
                // run lets the UI work that follows settle before the caller goes on.
                Assert.True(HeadlessPlatform.Current.RunUntil(() => sync.IsCompleted, TimeSpan.FromSeconds(10)));
                HeadlessPlatform.Current.RunUntilIdle();
                return message;
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANDAVIK_BROADCAST", null);
            }
        }

        static Guid AddExpense(App app, string amount, string comments)
        {
            var list = (TransactionsListPage)Program.OpenedPage(app);
            ((TransactionsListViewModel)list.BindingContext).AddTransactionCommand.Execute("1");
            // Executing the list's add command is expected to open the in/out edit form, and the
            // form's view model fields are then set directly.
            Assert.True(HeadlessPlatform.Current.RunUntil(() => Program.OpenedPage(app) is TransactionInOutEditFormPage, TimeSpan.FromSeconds(10)));
            HeadlessPlatform.Current.RunUntilIdle();
            var form = (TransactionInOutEditFormPage)Program.OpenedPage(app);
            var vm = (TransactionInOutViewModel)form.BindingContext;
            vm.AmountString = amount;
            vm.Comments = comments;
            Tap(form, "OK");
            Assert.True(HeadlessPlatform.Current.RunUntil(() => Program.OpenedPage(app) is TransactionsListPage, TimeSpan.FromSeconds(10)), AppSession.Screen(app));
            HeadlessPlatform.Current.RunUntilIdle();
            // The new transaction is looked up by its comment, so each call needs a unique
            // comment; Single throws when there are no matches or several.
            return AFContainer.TransactionManager.GetTransactions(new evsaNor.Repository.Repositories.TransactionsRepository.GetTransactionsCriteria()).Single(t => t.Comments == comments).Id;
        }

        [Fact]
        public void EntryReachesThePcAndThePcEntryComesBack()
        {
            var app = StartLoggedIn();
            var user = AFContainer.ParamManager.CurrentUserId;
            var familyDb = AFContainer.ParamManager.CurrentFamilyDbId;
            var account = AFContainer.AccountManager.GetEntities(true).First();
            var expense = AddExpense(app, "12.50", "chleb");
            var fromPc = new Transaction
            {
                Id = Guid.NewGuid(), Created = DateTime.Now, Updated = DateTime.Now, CreatedBy = "PC", UpdatedBy = "PC",
                Date = DateTime.Today, Operation = OperationType.Income, Comments = "premia z komputera",
                AccountPositiveInfo = new ForeignKeyInfo { Id = account.Id.ToString(), Name = account.Name },
                AmountPositive = 250m, AmountNegative = 0m,
            };

            using (var pc = new PcInNamespace(user, new DesktopData { Transactions = { fromPc } }))
            {
                Assert.Equal(GlobalResource.Sync_Successfully, SyncWithPc(app));

                AppSession.WaitFor(() => pc.Calls.Contains("EndSync"));
                var client = new LANDAVIKCommunicationService(new SynchronizationDesktopManager().GetBinding(), new SynchronizationDesktopManager().GetAddress(PcAddress));
                var held = client.GetData(new SyncGetData { FamilyDb = familyDb, lastSyncDate = new DateTime(1900, 1, 1) });
                var sent = held.Transactions.Single(t => t.Id == expense);
                Assert.Equal(12.50m, sent.AmountNegative);
                Assert.Equal(OperationType.Expense, sent.Operation);
            }

            var back = AFContainer.TransactionManager.GetTransactionById(fromPc.Id);
            Assert.NotNull(back);
            // The PC entry's AmountPositive of 250 and its positive account come back as AmountHas
            // and IdAccountHas.
            Assert.Equal(250m, back.AmountHas);
            Assert.Equal(account.Id, back.IdAccountHas);
        }

        [Theory]
        [InlineData(true, PcAddress)]      // the PC answers, logged in as another user
        [InlineData(false, "10.231.0.3")]  // nothing answers on the PC's network
        public void NoPcOfTheUserEndsWithTheAppsMessage(bool otherUser, string broadcast)
        {
            var app = StartLoggedIn();
            var user = AFContainer.ParamManager.CurrentUserId;
            using var pc = new PcInNamespace(otherUser ? Guid.NewGuid() : user);

            var message = SyncWithPc(app, broadcast);

            Assert.Equal(otherUser ? GlobalResource.Sync_Error_GarbeLiaFoundWithAnotherUser : GlobalResource.Sync_Error_NotConnect, message);
            // Five tries, each answered BadUser (or nothing), and no service call.
            Assert.Equal(Enumerable.Repeat("Discovery-BadUser", otherUser ? 5 : 0), pc.Calls);
        }

        [Fact]
        public void DiscoveryReplyComingAfterHalfASecondIsTaken()
        {
            StartLoggedIn();
            var user = AFContainer.ParamManager.CurrentUserId;
            using var pc = new PcInNamespace(user);
            void Signal(string sig) => Process.Start("bash", new[] { "-c", "kill -" + sig + " " + pc.Pid }).WaitForExit();
            Environment.SetEnvironmentVariable("LANDAVIK_BROADCAST", PcAddress);
            try
            {
                Signal("STOP");
                // Discovery runs on a worker thread, and its cancel callback always returns false.
                var found = Task.Run(() => AFContainer.BroadcastService.GetPcAdressByBroadcast(user, () => false));
                System.Threading.Thread.Sleep(1500);
                Signal("CONT");

                Assert.Equal(PcAddress, found.Result);
                // The answer to the first request, 1.5 s late, was taken: no second try.
                Assert.Equal(new[] { "Discovery" }, pc.Calls);
            }
            finally
            {
                Signal("CONT");
                Environment.SetEnvironmentVariable("LANDAVIK_BROADCAST", null);
            }
        }
    }
}
