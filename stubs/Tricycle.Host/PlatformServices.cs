// Stand-in for Xamarin.Forms' WPF platform, which is not served here: it runs actions inline and
// lets the pages the host shows appear and raise alerts.
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Tricycle.Host
{
    public class PlatformServices : IPlatformServices, ISystemResourcesProvider
    {
        public static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, PlatformServices>();
        }

        public static void Show(Page page)
        {
            ((IVisualElementController)page).IsPlatformEnabled = true;
            page.SendAppearing();
        }

        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.WPF;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Runs the action inline on the calling thread; the Xamarin.Forms WPF platform queues it
        /// on the UI dispatcher.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        /// <summary>
        /// Gives 14 for every named size, where the WPF platform varies by size.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        public Ticker CreateTicker() => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }
}
