// Stand-in for the Xamarin.Forms Android platform services (Forms.Init's AndroidPlatformServices, ticker, system resources, device info).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>The platform services Xamarin.Forms calls: the main thread is the phone's loop.</summary>
    sealed class PlatformServices : IPlatformServices
    {
        readonly MainLoop _loop;
        readonly HashSet<Timer> _timers = new HashSet<Timer>();

        public PlatformServices(MainLoop loop) => _loop = loop;

        /// <summary>Set when the app asks to quit (Device's QuitApplication).</summary>
        public bool QuitRequested { get; private set; }

        public bool IsInvokeRequired => !_loop.IsLoopThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, where Android reports the device's own dark or light setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Enqueue(action);

        public Ticker CreateTicker() => new LoopTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Both hash methods throw here, while Android's services compute a hash of the input.
        /// </summary>
        public string GetHash(string input) => throw new NotImplementedException();

        public string GetMD5Hash(string input) => throw new NotImplementedException();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption.
            return new double[] { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Every view measures 40 high and at most 360 wide, instead of being measured by a native
        /// Android view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(widthConstraint, 360), 40));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Enqueue(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    Stop(timer);
            }));
            lock (_timers)
                _timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Starts a timer that posts <paramref name="tick"/> to the loop every 16 ms.</summary>
        public Timer StartFrames(Action tick)
        {
            var timer = new Timer(_ => _loop.Enqueue(tick), null, 16, 16);
            lock (_timers)
                _timers.Add(timer);
            return timer;
        }

        public void Stop(Timer timer)
        {
            lock (_timers)
                _timers.Remove(timer);
            timer?.Dispose();
        }

        /// <summary>Stops every timer (the run has ended).</summary>
        public void StopAll()
        {
            lock (_timers)
            {
                foreach (var timer in _timers)
                    timer.Dispose();
                _timers.Clear();
            }
        }

        public void QuitApplication()
        {
            QuitRequested = true;
            _loop.Wake();
        }

        /// <summary>
        /// Only prints the address, where Android starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"Phone: opens {uri}");

        /// <summary>
        /// Downloading and isolated storage are not provided: both calls throw, where Android
        /// fetches the stream and returns the app's storage.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotImplementedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotImplementedException();
    }

    /// <summary>The animation ticker: frames are posted to the loop.</summary>
    sealed class LoopTicker : Ticker
    {
        readonly PlatformServices _services;
        Timer _timer;

        public LoopTicker(PlatformServices services) => _services = services;

        protected override void EnableTimer() => _timer = _timer ?? _services.StartFrames(() => SendSignals(16));

        protected override void DisableTimer()
        {
            _services.Stop(_timer);
            _timer = null;
        }
    }

    /// <summary>The system resources Application reads (the device styles).</summary>
    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                resources[key] = new Style(typeof(Label));
            return resources;
        }
    }

    /// <summary>A portrait phone screen.</summary>
    sealed class PhoneInfo : DeviceInfo
    {
        public PhoneInfo() => CurrentOrientation = DeviceOrientation.Portrait;

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
