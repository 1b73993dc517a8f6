// Stand-in for the Android host's start (landavik.Mobile.Android's SplashActivity and the missing MainActivity):
// Global.Init on the data folder, the platform stand-in, new App(container), the app's start, then
// the page that opens, printed as a screen would show it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using evsaNor.DataAccess;
using landavik.Common;
using landavik.Common.Controls;
using landavik.Mobile;
using landavik.Mobile.Views;
using Xamarin.Forms;

namespace landavik.Host
{
    public static class Program
    {
        public const string DbError = "Database initialization error.";

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AndroidHost <data folder>");
                return 2;
            }
            var app = Start(args[0]);
            if (app == null)
            {
                // SplashActivity shows the error and ends the process with exit code 0.
                Console.WriteLine(DbError);
                return 0;
            }
            Console.Write(Screen(app.MainPage));
            return 0;
        }

        /// <summary>Starts the app on the data folder as the Android host does; null when the database can't be made.</summary>
        public static App Start(string dataDir, int timeoutSeconds = 30)
        {
            UseDeviceCulture();
            try
            {
                // SplashActivity: <external files>/DataBase, created if needed.
                string dbDir = Path.Combine(dataDir, "DataBase");
                Directory.CreateDirectory(dbDir);
                Global.Init(dbDir);
            }
            catch (Exception)
            {
                return null;
            }
            HostContainer.DataDir = Path.GetFullPath(dataDir);
            // The Android media plugin stores camera pictures in the app's pictures folder.
            Plugin.Media.CrossMedia.PicturesDirectory = new HostPicturesService().GetPictureDir();
            var platform = HeadlessPlatform.Install();
            Close(Application.Current as App);
            TakeDeviceCulture();
            var app = new App(new HostContainer());
            Application.Current = app;
            app.SendStart();
            platform.RunUntil(() => OpenedPage(app) != null, TimeSpan.FromSeconds(timeoutSeconds));
            platform.RunUntilIdle();
            return app;
        }

        /// <summary>
        /// Android runs the app in the device's locale, and a device always has one; a process without
        /// one (LANG unset, C.UTF-8) gets a Polish device's. Done before the app's types are first
        /// touched: LANDAVIKCommon takes AppCurrentCulture and AppLanguage from it in its initialisers.
        /// </summary>
        static void UseDeviceCulture()
        {
            if (!string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name)) return;
            var culture = new CultureInfo("pl-PL");
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        /// <summary>
        /// A start is a new process on the device: the app's culture and language come from the
        /// device's locale, as LANDAVIKCommon's initialisers take them (no change in a new process).
        /// Not inlined, so that Start's compilation doesn't initialise LANDAVIKCommon early.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void TakeDeviceCulture()
        {
            LANDAVIKCommon.AppCurrentCulture = CultureInfo.CurrentCulture;
            LANDAVIKCommon.AppLanguage = CultureInfo.CurrentCulture.Name;
        }

        /// <summary>
        /// One app a process, as on the device: the app started before in this process lets go of its
        /// pages, which drop their message subscriptions (else its menu would still answer the login).
        /// </summary>
        static void Close(App app)
        {
            if (app == null) return;
            MessagingCenter.Unsubscribe<string>(app, LANDAVIKMessages.msgApplicationLanguageChanged);
            var pages = new List<Page>();
            var todo = new Stack<Element>(app.MainPage?.Navigation.ModalStack ?? new List<Page>());
            if (app.MainPage != null) todo.Push(app.MainPage);
            while (todo.Count > 0)
            {
                var element = todo.Pop();
                if (element is Page page) pages.Add(page);
                foreach (var child in ((IElementController)element).LogicalChildren) todo.Push(child);
            }
            pages.Reverse();
            foreach (var page in pages) page.Parent = null;
        }

        /// <summary>The page the user sees: the top modal page, else the current page of the detail.</summary>
        public static Page OpenedPage(Application app)
        {
            if (!(app.MainPage is MasterDetailPage main)) return app.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null) return modal;
            var page = main.Detail is NavigationPage nav ? nav.CurrentPage : main.Detail;
            return page is EmptyPage ? null : page;
        }

        /// <summary>The opened page's title and its visible texts, with the menu where the user is logged in.</summary>
        public static string Screen(Page root)
        {
            var sb = new StringBuilder();
            var page = root is Application ? null : OpenedPage(Application.Current) ?? root;
            // A modal NavigationPage (the database choice) shows its current page.
            if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
            sb.AppendLine($"== {page?.GetType().Name}: {page?.Title}");
            Walk(page, sb);
            if (root is MasterDetailPage main && main.Master != null && main.Navigation.ModalStack.Count == 0
                && AFContainer.ParamManager.IsActiveLogin())
            {
                sb.AppendLine($"-- menu: {main.Master.Title}");
                Walk(main.Master, sb);
            }
            return sb.ToString();
        }

        static void Walk(Element element, StringBuilder sb)
        {
            if (element == null || element is VisualElement v && !v.IsVisible) return;
            switch (element)
            {
                case LANDAVIKButton lb: sb.AppendLine($"[button] {lb.Text}"); return;
                case LANDAVIKTextEdit te:
                    sb.AppendLine($"[entry] {te.Label}: {(te.IsPassword && !string.IsNullOrEmpty(te.Text) ? "***" : te.Text ?? te.Placeholder)}");
                    return;
                case Entry e: sb.AppendLine($"[entry] {(string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text)}"); return;
                case Editor ed: sb.AppendLine($"[editor] {ed.Text}"); return;
                case Button b: if (!string.IsNullOrEmpty(b.Text)) sb.AppendLine($"[button] {b.Text}"); return;
                case Label l:
                    var text = l.FormattedText?.ToString() ?? l.Text;
                    if (!string.IsNullOrWhiteSpace(text)) sb.AppendLine(text);
                    return;
                case LANDAVIKImage _: return;   // an icon
                case SwipeView swipe: Walk(swipe.Content, sb); return;   // its swipe items show only when swiped
                case ListView list:
                    foreach (var item in list.ItemsSource ?? new object[0])
                    {
                        Row(item, list.IsGroupingEnabled ? list.GroupHeaderTemplate : list.ItemTemplate, list, "- ", sb);
                        if (list.IsGroupingEnabled && item is IEnumerable group)
                            foreach (var child in group) Row(child, list.ItemTemplate, list, "  - ", sb);
                    }
                    return;
                case ItemsView items:
                    foreach (var item in items.ItemsSource ?? new object[0]) Row(item, items.ItemTemplate, items, "- ", sb);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren) Walk(child, sb);
        }

        /// <summary>A list row: the visible texts of its item template made for the item, on one line.</summary>
        static void Row(object item, DataTemplate template, BindableObject list, string prefix, StringBuilder sb)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, list);
            var content = template?.CreateContent();
            if (content is ViewCell cell) content = cell.View;
            var texts = new StringBuilder();
            if (content is TextCell tc)
            {
                tc.BindingContext = item;
                texts.AppendLine(tc.Text).AppendLine(tc.Detail);
            }
            else if (content is View view)
            {
                view.BindingContext = item;
                Walk(view, texts);
            }
            else texts.Append(item);
            var lines = texts.ToString().Split('\n').Select(t => t.Trim()).Where(t => t.Length > 0);
            sb.AppendLine(prefix + string.Join(" | ", lines));
        }
    }
}
