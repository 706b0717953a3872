// Stand-in for Xamarin.Forms.Platform.Android's platform services: a main-thread queue that the host
// pumps, timers and a ticker posted onto it, named sizes, hashes, web streams and a folder-backed store.
namespace Xamarin.Forms.Platform.Android
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Android.Content;
    using Xamarin.Forms.Internals;

    // The Android main looper: work posted from any thread runs when the host pumps on the main thread.
    sealed class MainThreadQueue
    {
        readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
        readonly AutoResetEvent posted = new AutoResetEvent(false);
        readonly HashSet<Timer> timers = new HashSet<Timer>();

        public int ThreadId { get; } = Environment.CurrentManagedThreadId;

        public void Post(Action action)
        {
            work.Enqueue(action);
            posted.Set();
        }

        // Runs what was queued when called (work posted meanwhile waits for the next call).
        public int RunPending()
        {
            int count = work.Count, run = 0;
            while (run < count && work.TryDequeue(out var action))
            {
                run++;
                action();
            }
            return run;
        }

        public void Pump(TimeSpan duration)
        {
            var end = DateTime.UtcNow + duration;
            for (var left = duration; left > TimeSpan.Zero; left = end - DateTime.UtcNow)
            {
                if (RunPending() == 0)
                    posted.WaitOne(left);
            }
            RunPending();
        }

        // The callback is posted each time the interval elapses, until it returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (timers) { timers.Remove(timer); timer.Dispose(); }
            }));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }

    sealed class MainThreadSynchronizationContext : SynchronizationContext
    {
        readonly MainThreadQueue queue;

        public MainThreadSynchronizationContext(MainThreadQueue queue) { this.queue = queue; }

        public override void Post(SendOrPostCallback d, object state) => queue.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == queue.ThreadId)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                queue.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    // Forms animation frames (about 60 a second) posted to the main thread while animations run.
    sealed class HeadlessTicker : Ticker
    {
        readonly MainThreadQueue queue;
        Timer timer;

        public HeadlessTicker(MainThreadQueue queue) { this.queue = queue; }

        protected override void EnableTimer() => timer = new Timer(_ => queue.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        readonly global::Android.Util.DisplayMetrics metrics;

        public HeadlessDeviceInfo(Context context) { metrics = context?.Resources?.DisplayMetrics ?? new global::Android.Util.DisplayMetrics(); }

        public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

        public override double ScalingFactor => metrics.Density;
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly MainThreadQueue queue;

        public HeadlessPlatformServices(MainThreadQueue queue) { this.queue = queue; }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != queue.ThreadId;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => queue.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker(queue);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        // Android's text sizes in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open uri] {uri}");

        public void QuitApplication() => (Forms.Context as global::Android.App.Activity)?.Finish();

        // Nothing is drawn, so native content takes no room of its own.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        public void StartTimer(TimeSpan interval, Func<bool> callback) => queue.StartTimer(interval, callback);
    }

    // Android's system text styles are not known here: the application starts with no system resources.
    sealed class HeadlessResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // The application's own store (used by Forms' image cache): a folder on this machine.
    sealed class FolderStorage : IIsolatedStorageFile
    {
        static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "forms-isolated-storage");

        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
