using Android.App;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Meltalor.Extractor.App
{
    /// <summary>
    /// The shared app's state as the Android shell reaches it through LiApp.Current. The extraction
    /// itself and the pages served at appFeatures.hostAddressLocal are not part of this project.
    /// </summary>
    public class LiApp : IDisposable
    {
        /// <summary>Set by the shared app's configuration; this project holds no tracking id.</summary>
        public static string googleExtractorTrackId;
        public static string GoogleTrackAppName = "Extractor";
        public static Version AssemblyVersion => typeof(LiApp).Assembly.GetName().Version;

        public static LiApp Current { get; private set; }
        public static bool IsInit => Current != null;

        public static void Init(ILiAppProvider provider)
        {
            if (IsInit)
            {
                throw new InvalidOperationException("LiApp is already initialized.");
            }
            Current = new LiApp(provider);
        }

        private LiApp(ILiAppProvider provider)
        {
            Provider = provider;
        }

        public ILiAppProvider Provider { get; }
        public LiAppState appState { get; } = new LiAppState();
        public LiAppFeatures appFeatures { get; } = new LiAppFeatures { hostAddressLocal = "http://127.0.0.1:8080/", version = AssemblyVersion.ToString() };

        public event EventHandler ProgressValueChanged;
        public event EventHandler IsStartedChanged;

        /// <summary>The app's label, as its Application attribute gives it.</summary>
        public string Title => typeof(LiApp).Assembly.GetTypes().Select(type => type.GetCustomAttribute<ApplicationAttribute>()).First(attribute => attribute != null).Label;

        public string GetString(LiStringId id) => id.ToString();

        /// <summary>Kept in Provider.localStorage, so the folder outlives the process.</summary>
        public Uri SourceUri { get => readUri(nameof(SourceUri)); set => writeUri(nameof(SourceUri), value); }
        public Uri DestinationUri { get => readUri(nameof(DestinationUri)); set => writeUri(nameof(DestinationUri), value); }

        private int _progressValue;
        /// <summary>Percent done, 0 to 100.</summary>
        public int ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                ProgressValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Whether an extraction runs.</summary>
        public bool IsStarted
        {
            get => appState.is_extracting;
            set
            {
                appState.is_extracting = value;
                IsStartedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private Uri readUri(string name)
        {
            if (Provider.localStorage.GetEntry(name) == null)
            {
                return null;
            }
            using var reader = new StreamReader(Provider.localStorage.OpenStreamRead(name));
            return new Uri(reader.ReadToEnd());
        }

        private void writeUri(string name, Uri value)
        {
            if (value == null)
            {
                Provider.localStorage.DeleteStream(name);
                return;
            }
            using var writer = new StreamWriter(Provider.localStorage.CreateStream(name, true));
            writer.Write(value.AbsoluteUri);
        }

        /// <summary>After it IsInit is false and Init may run again.</summary>
        public void Dispose()
        {
            if (Current == this)
            {
                Current = null;
            }
        }
    }

    public class LiAppState
    {
        public bool is_extracting { get; set; }
        public string statusMessage { get; set; }
    }

    public class LiAppFeatures
    {
        /// <summary>The loopback address where the shared app serves its pages.</summary>
        public string hostAddressLocal { get; set; }
        public string version { get; set; }
    }
}
