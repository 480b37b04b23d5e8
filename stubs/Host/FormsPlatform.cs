// Stand-in for the Android head's Xamarin.Forms platform (Forms.Init): runtime platform "Android",
// Android's named font sizes, main-thread calls through MainThreadLoop, a ticker that completes
// animations, the system resources and the Application.Properties store of the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace fenvimex.Host
{
    class FormsPlatform : IPlatformServices
    {
        public string RuntimePlatform => Device.Android;

        public bool IsInvokeRequired => MainThreadLoop.Active != null && !MainThreadLoop.Active.IsLoopThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            var loop = MainThreadLoop.Active;
            if (loop == null)
                action();
            else
                loop.Post(_ => action(), null);
        }

        public Ticker CreateTicker() => new TickerInmediato();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Sizes in points as Xamarin.Forms gives them on Android.
        /// </summary>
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
                default: return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Nothing is drawn: views take no room of their own.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        public void OpenUriAction(Uri uri) => Xamarin.Essentials.Launcher.OpenAsync(uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("The app loads no image from an address.");

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("The app keeps its files in FileSystem.AppDataDirectory.");

        public void QuitApplication() => throw new NotSupportedException("The app never quits itself.");
    }

    /// <summary>
    /// Nothing is drawn, so there are no frames to wait for: every animation ends at once (Xamarin.Forms
    /// completes animations at once while the system's animations are off), and its awaiters go on.
    /// </summary>
    class TickerInmediato : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class DimensionesPantalla : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);
        public override double ScalingFactor => 2.75;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Application.Properties in the file PropertyStore.forms of the data folder, written with
    /// DataContractSerializer as on Android, so values keep their types; a value that cannot be written
    /// leaves the file as it was and is logged, as on Android.
    /// </summary>
    class PropertyStore : IDeserializer
    {
        string Archivo => Path.Combine(HostPlatform.DataFolder, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> propiedades = null;
            if (File.Exists(Archivo) && new FileInfo(Archivo).Length > 0)
            {
                try
                {
                    using (var reader = XmlReader.Create(Archivo))
                        propiedades = (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(reader);
                }
                catch (Exception e)
                {
                    HostPlatform.WriteLog("Could not deserialize properties: " + e.Message);
                }
            }
            return Task.FromResult(propiedades);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            properties = new Dictionary<string, object>(properties);
            string temporal = Archivo + ".tmp";
            try
            {
                using (var writer = XmlWriter.Create(temporal))
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(writer, properties);
            }
            catch (Exception e)
            {
                HostPlatform.WriteLog("Exception while writing Application properties: " + e.Message);
                return Task.CompletedTask;
            }
            File.Move(temporal, Archivo, true);
            return Task.CompletedTask;
        }
    }
}
