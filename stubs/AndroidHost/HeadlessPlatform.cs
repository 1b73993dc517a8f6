// Stand-in for the Xamarin.Forms Android platform (Forms.Init): platform services with a
// main-thread queue that the host runs and a SynchronizationContext on it (as Android's UI thread
// has, so code after an await goes on there), timers, named sizes, the system styles, and answers
// to the alert, action-sheet and prompt messages that DisplayAlert/DisplayActionSheet/DisplayPromptAsync send.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace landavik.Host
{
    public class HeadlessPlatform : IPlatformServices, ISystemResourcesProvider
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        int _mainThreadId;

        /// <summary>Replies for the next popups, taken in order (bool for an alert, string for a sheet or prompt).</summary>
        public static readonly ConcurrentQueue<object> Replies = new ConcurrentQueue<object>();
        /// <summary>Every popup shown, as printed.</summary>
        public static readonly List<string> Popups = new List<string>();
        public static HeadlessPlatform Current { get; private set; }

        /// <summary>Installs the platform, with the calling thread as its main thread.</summary>
        public static HeadlessPlatform Install()
        {
            if (Current != null)
            {
                Current._mainThreadId = Environment.CurrentManagedThreadId;
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext(Current));
                return Current;
            }
            Current = new HeadlessPlatform { _mainThreadId = Environment.CurrentManagedThreadId };
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(Current));
            Device.PlatformServices = Current;
            Device.Info = new HeadlessDeviceInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(Current);
            Ticker.SetDefault(new HeadlessTicker());
            MessagingCenter.Subscribe<Page, AlertArguments>(Current, Page.AlertSignalName, (p, a) =>
            {
                bool reply = Replies.TryDequeue(out object r) && r is bool b ? b : a.Accept != null;
                Log($"[alert] {a.Title}: {a.Message} [{a.Accept}/{a.Cancel}] -> {(reply ? a.Accept : a.Cancel)}");
                a.SetResult(reply);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Current, Page.ActionSheetSignalName, (p, a) =>
            {
                string reply = Replies.TryDequeue(out object r) && r is string s ? s : a.Buttons?.FirstOrDefault() ?? a.Cancel;
                Log($"[choice] {a.Title}: {string.Join(" | ", a.Buttons ?? Enumerable.Empty<string>())} -> {reply}");
                a.SetResult(reply);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(Current, Page.PromptSignalName, (p, a) =>
            {
                string reply = Replies.TryDequeue(out object r) && r is string s ? s : a.InitialValue;
                Log($"[prompt] {a.Title}: {a.Message} -> {reply}");
                a.SetResult(reply);
            });
            return Current;
        }

        static void Log(string line)
        {
            lock (Popups) Popups.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>Runs the main-thread queue until the condition holds or the time is up.</summary>
        public bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                EnablePages();
                ShowPages();
                while (_queue.TryTake(out Action a)) a();
                if (done()) return true;
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) return false;
                if (_queue.TryTake(out Action next, (int)Math.Min(50, left.TotalMilliseconds))) next();
            }
        }

        /// <summary>Runs the queue until it has stayed empty for a short while.</summary>
        public void RunUntilIdle(int quietMs = 300, int maxMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end && (DateTime.UtcNow - quietSince).TotalMilliseconds < quietMs)
            {
                if (EnablePages() | ShowPages()) quietSince = DateTime.UtcNow;
                if (_queue.TryTake(out Action a, 20)) { a(); quietSince = DateTime.UtcNow; }
            }
        }

        static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>
        /// Marks the app's pages (main page, its children, the modal stack) as shown by the platform, as
        /// the Android renderers do: a Page holds back its alerts, sheets and prompts until then.
        /// True when a page was marked.
        /// </summary>
        static bool EnablePages()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return false;
            bool marked = false;
            var pages = new Stack<Element>(main.Navigation.ModalStack);
            pages.Push(main);
            while (pages.Count > 0)
            {
                var element = pages.Pop();
                if (element is Page page && !(bool)IsPlatformEnabled.GetValue(page))
                {
                    IsPlatformEnabled.SetValue(page, true);
                    marked = true;
                }
                foreach (var child in ((IElementController)element).LogicalChildren.OfType<Page>()) pages.Push(child);
            }
            return marked;
        }

        static readonly HashSet<Page> Shown = new HashSet<Page>();
        static Application _shownApp;

        /// <summary>
        /// Sends Appearing to the pages on screen (the top modal page, else the main page, with the
        /// master, detail and current pages inside) and Disappearing to those that left it, as the
        /// Android page renderers do when attached to and detached from the window. True when one was sent.
        /// </summary>
        static bool ShowPages()
        {
            var app = Application.Current;
            if (app != _shownApp) { Shown.Clear(); _shownApp = app; }
            var main = app?.MainPage;
            if (main == null) return false;
            var onScreen = new List<Page>();
            var pages = new Stack<Page>();
            pages.Push(main.Navigation.ModalStack.LastOrDefault() ?? main);
            while (pages.Count > 0)
            {
                var page = pages.Pop();
                onScreen.Add(page);
                if (page is MasterDetailPage md) { if (md.Detail != null) pages.Push(md.Detail); if (md.Master != null) pages.Push(md.Master); }
                else if (page is IPageContainer<Page> container && container.CurrentPage != null) pages.Push(container.CurrentPage);
            }
            bool sent = false;
            foreach (var gone in Shown.Except(onScreen).ToList()) { Shown.Remove(gone); gone.SendDisappearing(); sent = true; }
            foreach (var page in onScreen) if (Shown.Add(page)) { page.SendAppearing(); sent = true; }
            return sent;
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _mainThreadId;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _queue.Add(action);
        public Ticker CreateTicker() => new HeadlessTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken).ConfigureAwait(false));
        }
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(40, 20));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }

        /// <summary>The platform's own styles (Device.Styles), as Android gives them.</summary>
        public IResourceDictionary GetSystemResources()
        {
            var dict = new ResourceDictionary();
            foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, 24.0), (Device.Styles.SubtitleStyleKey, 17.0),
                (Device.Styles.BodyStyleKey, 16.0), (Device.Styles.CaptionStyleKey, 12.0),
                (Device.Styles.ListItemTextStyleKey, 16.0), (Device.Styles.ListItemDetailTextStyleKey, 14.0) })
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                dict[key] = style;
            }
            return dict;
        }

        /// <summary>
        /// The main thread's context, as Android's UI thread has: Post queues on the main-thread queue;
        /// Send runs at once on the main thread, else queues and waits.
        /// </summary>
        class MainThreadContext : SynchronizationContext
        {
            readonly HeadlessPlatform _platform;

            public MainThreadContext(HeadlessPlatform platform) { _platform = platform; }

            public override void Post(SendOrPostCallback d, object state) => _platform.BeginInvokeOnMainThread(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (!_platform.IsInvokeRequired)
                {
                    d(state);
                    return;
                }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    _platform.BeginInvokeOnMainThread(() =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                }
                if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }

            public override SynchronizationContext CreateCopy() => new MainThreadContext(_platform);
        }

        class HeadlessTicker : Ticker
        {
            Timer _timer;
            protected override void EnableTimer() =>
                _timer = new Timer(_ => Current?.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
        }

        class HeadlessDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }
    }
}
