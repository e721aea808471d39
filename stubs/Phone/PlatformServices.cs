// Stands in for Xamarin.Forms' platform layer on the phone (Forms.Init of Xamarin.Forms.Platform.Android):
// Device.PlatformServices, Device.Info, the animation ticker, system styles and properties store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valnovik.Phone
{
    sealed class PhonePlatformServices : IPlatformServices
    {
        static readonly HashSet<Timer> Timers = new HashSet<Timer>(); // keeps running timers alive

        public string RuntimePlatform => Device.Android;
        public bool IsInvokeRequired => !UiThread.IsCurrent;
        /// <summary>
        /// The theme is always Light in this stub, whereas Forms on Android follows the system's
        /// night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => UiThread.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else { lock (Timers) Timers.Remove(timer); timer.Dispose(); }
            }));
            lock (Timers) Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16,
            NamedSize.Caption => 12, _ => 14,
        };

        // What a renderer would measure: text as about 0.55 em per character, controls 48 high.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text;
            double fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
            if (text == null) return new SizeRequest(new Size(Math.Min(40, widthConstraint), view is Layout ? 40 : 48));
            double width = text.Length * fontSize * 0.55 + (view is Button ? 32 : 0);
            double lines = Math.Max(1, Math.Ceiling(width / Math.Max(1, widthConstraint)));
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), Math.Max(lines * fontSize * 1.3, view is Button ? 48 : 0)));
        }

        /// <summary>
        /// A URI is only recorded and printed here, whereas Forms on Android starts an activity to
        /// open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => PhoneHost.RecordOpenedUri(uri);

        public Color GetNamedColor(string name) => Color.Default;
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }
        /// <summary>
        /// Every stream is empty and nothing is downloaded, whereas Forms on Android fetches the
        /// URI over HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();
        public void QuitApplication() => Console.WriteLine("[phone] quit requested");
    }

    // The app's isolated storage (UriImageSource's cache): a folder in the data folder.
    sealed class PhoneStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(PhoneHost.DataFolder, "IsolatedStorage", path);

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

    // Drives animations (FadeTo etc.) at about 60 frames a second, each frame on the UI thread.
    sealed class PhoneTicker : Ticker
    {
        Timer _timer;
        int _pending;

        /// <summary>
        /// Ticks come from a 16 ms thread timer, and while one frame is still queued on the UI
        /// thread the next ticks are dropped, whereas the Android ticker of Forms is driven by an
        /// Android ValueAnimator.
        /// </summary>
        protected override void EnableTimer() => _timer = new Timer(_ =>
        {
            if (Interlocked.Exchange(ref _pending, 1) == 0)
                UiThread.Post(() => { _pending = 0; SendSignals(); });
        }, null, 0, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen sizes and scale are fixed values here, whereas Forms on Android reads them
        /// from the device's display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Add(string key, double size) => dictionary[key] = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } }
            };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }

    // Application.Properties store; the app keeps its settings elsewhere, so nothing is persisted.
    sealed class PhoneDeserializer : IDeserializer
    {
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
        public Task SerializePropertiesAsync(IDictionary<string, object> properties) => Task.CompletedTask;
    }
}
