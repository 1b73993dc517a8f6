using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using evsaNor.DataAccess;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Types;
using landavik.Common.Controls;
using landavik.Host;
using landavik.Mobile;
using Xamarin.Forms;

namespace landavik.Tests
{
    /// <summary>Starts the app the way the host does, on a fresh data folder, and reads what it shows.</summary>
    static class AppSession
    {
        /// <summary>The web API stand-in, in-process on a loopback port, for every test of the run.</summary>
        public static readonly Microsoft.AspNetCore.Builder.WebApplication WebApi = global::WebApi.WebApiServer.Start(0);

        static AppSession()
        {
            Environment.SetEnvironmentVariable("LANDAVIK_WEBAPI", global::WebApi.WebApiServer.AddressOf(WebApi));
            Environment.SetEnvironmentVariable("LANDAVIK_NBPAPI", global::WebApi.WebApiServer.AddressOf(WebApi));
        }

        public static string NewDataDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "landavik-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A database as the login leaves it: user, token, family database, and the saved start view.</summary>
        public static void PrepareLoggedIn(string dataDir, string startView)
        {
            var dbDir = Path.Combine(dataDir, "DataBase");
            Directory.CreateDirectory(dbDir);
            Global.Init(dbDir);
            ForgetCachedParams();
            var param = new ParamSqlLiteRepository();
            param.SetUserData("jan@example.com", "secret12", "token");
            param.SetParamGuid(eParam.eB2bUserId, Guid.NewGuid());
            param.SetCurrentFamilyDbList(new List<FamilyDbInfo> { new FamilyDbInfo { Id = Guid.NewGuid(), Name = "Dom", Active = true } });
            if (startView != null) param.SetParamString(eParam.PDB_ViewToShow, startView);
            WaitForStored(stored => stored.IsActiveLogin() && (startView == null || stored.GetParamString(eParam.PDB_ViewToShow) == startView));
        }

        /// <summary>Waits until the database holds the parameters: the app makes many of its writes on
        /// tasks that it doesn't wait for, and the cache answers at once, so each try forgets the cache.</summary>
        public static void WaitForStored(Func<ParamSqlLiteRepository, bool> stored) =>
            WaitFor(() => { ForgetCachedParams(); return stored(new ParamSqlLiteRepository()); });

        public static void WaitFor(Func<bool> done, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static App Start(string dataDir)
        {
            ForgetCachedParams();
            HeadlessPlatform.Popups.Clear();
            return Program.Start(dataDir);
        }

        public static string Screen(App app) => Program.Screen(app.MainPage);

        /// <summary>The page the user sees: inside a modal NavigationPage, else the detail's page.</summary>
        public static Page Top(App app)
        {
            var p = Program.OpenedPage(app);
            while (p is NavigationPage n) p = n.CurrentPage;
            return p;
        }

        /// <summary>The element and the elements it holds, of the type asked for.</summary>
        public static IEnumerable<T> All<T>(Element e) where T : Element =>
            (e is T t ? new[] { t } : new T[0]).Concat(((IElementController)e).LogicalChildren.SelectMany(All<T>));

        public static void Tap(LANDAVIKButton b) => b.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(b);

        /// <summary>A tap on the page's button with this text (the last one: the bottom bar).</summary>
        public static void Tap(Page page, string text) => Tap(All<LANDAVIKButton>(page).Last(b => b.Text == text));

        /// <summary>The parameter cache is static, as one process holds one database on a device.</summary>
        static void ForgetCachedParams()
        {
            new ParamSqlLiteRepository().ResetParam();
            var t = typeof(ParamSqlLiteRepository);
            foreach (var name in new[] { "currentUserLogin", "lastToken" })
                t.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
            foreach (var name in new[] { "currentUserId", "currentFamilyDbId" })
                t.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Guid.Empty);
        }
    }
}
