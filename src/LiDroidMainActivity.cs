/*
 * Hosts the app's user interface. A splash image is shown first, a WebView is built off-screen,
 * and the background service is started and bound. Once the binding connects, the WebView loads
 * the app's local host address, and the web view client puts the WebView on screen when a page
 * finishes loading. The activity publishes itself through the static current field, guarded by
 * currentLock, so the provider and service can open folder pickers, exit or finish it; folder
 * choices come back through OnActivityResult into LiApp.Current.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using com.companyname.lisaexctractor;

using Meltalor.Extractor.App;
using PortableStorage.Droid;
using System.Threading.Tasks;
using Xamarin.Essentials;


namespace Meltalor.Extractor.Droid
{
    /// <summary>
    /// The listed configuration changes are handled in place instead of recreating the activity, so
    /// a rotation or locale change keeps the loaded WebView and the service binding.
    /// </summary>
    [Activity(
     ConfigurationChanges =
            ConfigChanges.Locale |
            ConfigChanges.Keyboard |
            ConfigChanges.KeyboardHidden |
            ConfigChanges.Navigation |
            ConfigChanges.Orientation |
            ConfigChanges.UiMode |
            ConfigChanges.ScreenSize |
            ConfigChanges.LayoutDirection |
            ConfigChanges.FontScale,
        MainLauncher = true,
        AlwaysRetainTaskState = true,
        LaunchMode = LaunchMode.SingleInstance

        )]
    public class LiDroidMainActivity : Activity, IServiceConnection
    {
        /// <summary>
        /// Request codes that let OnActivityResult tell a source pick from a destination pick.
        /// </summary>
        const int SRC_URI_REQUEST_CODE = 1;
        const int DES_URI_REQUEST_CODE = 2;

        private WebView _webView;

        /// <summary>
        /// Set in OnCreate and cleared in OnDestroy, so other components see null whenever no
        /// activity exists.
        /// </summary>
        public static LiDroidMainActivity current;



        public LiDroidMainActivity() : base()
        {

        }

        void InitSplashScreen()
        {
            ImageView imageView = new ImageView(this);
            imageView.SetImageResource(Resource.Mipmap.splash);
            imageView.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            imageView.SetScaleType(ImageView.ScaleType.CenterInside);
            SetContentView(imageView);
        }

        /// <summary>
        /// Replaces the whole screen, WebView included, with the notification body above its image
        /// in a right-to-left vertical layout.
        /// </summary>
        void InitNotificationDialog(NotificationData notificationData)
        {
            LinearLayout linearlayout = new LinearLayout(this);
            linearlayout.Orientation = Orientation.Vertical;
            linearlayout.TextAlignment = TextAlignment.ViewStart;
            linearlayout.LayoutDirection = LayoutDirection.Rtl;
            TextView labelMessage = new TextView(this) { Text = notificationData.Body };
            ImageView imageView = new ImageView(this);



            var imageUri = Android.Net.Uri.Parse(notificationData.ImageUrl);
            imageView.SetImageURI(imageUri);
            imageView.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            imageView.SetScaleType(ImageView.ScaleType.CenterInside);
            linearlayout.AddView(labelMessage);
            linearlayout.AddView(imageView);
            SetContentView(linearlayout);
        }

        public void SelectSourceFolder()
        {
            SafStorageHelper.BrowserFolder(this, SRC_URI_REQUEST_CODE);
        }

        public void SelectDestinationFolder()
        {
            SafStorageHelper.BrowserFolder(this, DES_URI_REQUEST_CODE);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                // Only successful picks are stored, so a cancelled picker leaves the saved URIs
                // unchanged; resolution errors are shown as a toast instead of crashing.
                if (requestCode == SRC_URI_REQUEST_CODE && resultCode == Result.Ok)
                {
                    LiApp.Current.SourceUri = SafStorageHelper.ResolveFromActivityResult(this, data);
                }
                if (requestCode == DES_URI_REQUEST_CODE && resultCode == Result.Ok)
                {
                    LiApp.Current.DestinationUri = SafStorageHelper.ResolveFromActivityResult(this, data);
                }
            }
            catch (System.Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Xamarin.Essentials needs these results forwarded so that its pending permission
            // requests complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Essentials must be initialized with this activity before features such as Browser
            // are used.
            Xamarin.Essentials.Platform.Init(this, bundle);


            lock (currentLock)
            {
                current = this;
            }
            InitSplashScreen();

            InitWebView();


            IsPlayServicesAvailable();
            {
                // A started service keeps running after the activity unbinds; binding with
                // AutoCreate also produces the OnServiceConnected call that loads the page.
                var intent = new Android.Content.Intent(this, typeof(LiDroidService));
                StartService(intent);

                BindService(intent, this, Bind.AutoCreate);
            }
        }


        protected override void OnResume()
        {
            // The task is discarded, and CheckLastNotification posts its view change to the UI
            // thread itself; it runs on every resume.
            _ = CheckLastNotification();
            base.OnResume();
        }

        private async Task CheckLastNotification()
        {
            var notificationData = await NotificationData.Load(this);
            if (notificationData == null)
            {
                return;
            }

            RunOnUiThread(() =>
            {
                InitNotificationDialog(notificationData);
            });
        }

        public bool IsPlayServicesAvailable()
        {
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                return false;
            }

            return true;

        }


        protected override void OnDestroy()
        {
            lock (currentLock)
            {
                current = null;
            }

            // Balances the BindService call made in OnCreate; the service keeps running until it
            // is stopped.
            UnbindService(this);

            base.OnDestroy();
        }

        internal void SetWebView()
        {
            SetContentView(_webView);
        }

        void InitWebView()
        {
            _webView = new WebView(this);
            _webView.SetWebChromeClient(new LiDroidWebChromeClient());
            _webView.SetWebViewClient(new LiDroidWebViewClient());
            // Clearing the cache, disk files included, makes each launch fetch fresh pages.
            _webView.ClearCache(true);
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            // Without this the WebView never calls LiDroidWebChromeClient.OnCreateWindow for links
            // that open new windows.
            _webView.Settings.SetSupportMultipleWindows(true);


            //Setting WebView LayerType to Hardware (high performance)
            _webView.SetLayerType(LayerType.Hardware, null);

        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back steps through the WebView's history first and falls back to the default
            // handling only when there is no earlier page.
            if (keyCode == Keycode.Back)
            {
                if (_webView?.CanGoBack() ?? false)
                {
                    _webView.GoBack();
                    return true;
                }
            }
            return base.OnKeyDown(keyCode, e);
        }


        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // The version query makes the URL differ between app versions, so a new version does
            // not reuse cached pages.
            _webView.LoadUrl($"{LiApp.Current.appFeatures.hostAddressLocal}?nocache={LiApp.Current.appFeatures.version}");
        }

        public void OnServiceDisconnected(ComponentName name)
        {
        }


        public void Exit()
        {
            // Stops the service explicitly, because unbinding alone does not end a started
            // service, then closes the activity.
            var intent = new Android.Content.Intent(this, typeof(LiDroidService));
            StopService(intent);
            this.Finish();
        }

        public static object currentLock = new object();
    }
}
