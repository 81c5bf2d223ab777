/*
 * Connects the shared extractor app to Android. LiDroidApp starts Firebase when the process starts
 * and subscribes to the news topic. LiFirebaseMessagingService then saves each incoming
 * notification through NotificationData and posts it. LiDroidService owns the app's lifetime: its
 * Init builds a LiDroidAppProvider, passes it to LiApp.Init, re-checks saved folder permissions
 * and turns progress and state events into a foreground notification. The provider handles the
 * app's platform queries and actions (storage, sharing, installs, browser, screen info) and
 * reaches the main activity through its static current field, which is null when no activity
 * exists.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using AndroidX.Core.Content;
using com.companyname.lisaexctractor;
using Firebase;
using Firebase.Messaging;
using Meltalor.Common;
using Meltalor.Extractor.App;
using PortableStorage;
using PortableStorage.Droid;
using PortableStorage.Providers;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Meltalor.Extractor.Droid
{
    [Application(Label = "Toosheh", UsesCleartextTraffic = true)]

    public class LiDroidApp : Application
    {
        public LiDroidApp(IntPtr handle, JniHandleOwnership ownerShip)
            : base(handle, ownerShip)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Firebase must be set up before any messaging call, so initialization comes before
            // the topic subscription; both run once per process, before any activity or service is
            // created.
            FirebaseApp.InitializeApp(this);
            FirebaseMessaging.Instance.SubscribeToTopic("news");
        }
    }
    /// <summary>
    /// Implements ILiAppProvider for Android; LiDroidService creates one in Init, with a null user
    /// agent, and passes it to LiApp.Init.
    /// </summary>
    class LiDroidAppProvider : ILiAppProvider
    {

        private readonly Context _context;

        public string systemUserAgent { get; }

        /// <summary>
        /// Static, so all provider instances share it; it serialises this class's reads of the
        /// current activity and the one-time caching of the screen size.
        /// </summary>
        private static readonly object CurrentLock = new object();
        private string _systemScreenResoulation;

        /// <summary>
        /// Null before the main activity is created and after it is destroyed; selectDestination,
        /// selectSource and the screen-size getter test it before use.
        /// </summary>
        private static LiDroidMainActivity Activity => LiDroidMainActivity.current;

        public bool has_extractor => true;

        /// <summary>
        /// Fails early when the context has no files directory, because localStorage is rooted
        /// there; that storage is opened without creating the folder.
        /// </summary>
        public LiDroidAppProvider(Context context, string systemUserAgent)
        {
            if (context.FilesDir == null)
            {
                throw new ArgumentNullException(nameof(context.FilesDir));
            }

            _context = context;
            this.systemUserAgent = systemUserAgent;
            localStorage = FileStorgeProvider.CreateStorage(context.FilesDir.AbsolutePath, false);

        }





        public string machineName
        {
            get
            {

                // Uses the Bluetooth adapter's name as the device name; on a device without an
                // adapter the result is null.
                var bluetoothManager = _context.GetSystemService(Context.BluetoothService) as BluetoothManager;
                var btAdapter = bluetoothManager.Adapter;
                return btAdapter?.Name;
            }
        }







        /// <summary>
        /// AES streams are not offered on this platform; every call throws NotSupportedException.
        /// </summary>
        public Stream createAesStream(Stream baseStream, string password, byte[] salt)
        {
            throw new NotSupportedException();

        }




        public Uri defaultDestinationUri
        {
            get
            {
                // Passing null picks the app's top-level external files folder, whose path string
                // becomes the Uri.
                var path = _context.GetExternalFilesDir(null).ToString();
                return new Uri(path);

            }
        }



        /// <summary>
        /// Removable storage is reported as unsupported, and removableStorageUris below throws to
        /// match.
        /// </summary>
        public bool is_removableStorageUrisSupported
        {
            get
            {
                return false;
            }
        }



        public Uri[] removableStorageUris
        {
            get
            {

                throw new NotSupportedException();

            }
        }



        public bool is_selectDestinationSupported
        {
            get
            {

                // Folder picking is offered only on Lollipop (API 21) or later; the source check
                // below uses the same rule.
                return Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop;

            }
        }




        public bool is_selectSourceSupported
        {
            get
            {
                return Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop;
            }
        }



        public bool is_mobile
        {
            get
            {
                return true;
            }
        }



        public Storage localStorage { get; }




        public string[] packageExtenstions
        {
            get
            {
                // Only .apk files count as installable packages, matching the archive MIME type
                // that installPackage opens.
                return new[] { "apk" };
            }
        }





        public string systemDeviceType
        {
            get
            {
                // Keeps only the size bits of the screen layout and maps each size class to a
                // label; a normal phone layout yields "NormalSize", and an undefined or unknown
                // value falls to "UndefinedSize".
                var value = (_context.Resources.Configuration.ScreenLayout)
                                   & Android.Content.Res.ScreenLayout.SizeMask;



                switch (value)
                {
                    case Android.Content.Res.ScreenLayout.SizeSmall:
                        return "SmallSize";
                    case Android.Content.Res.ScreenLayout.SizeNormal:
                        return "NormalSize";
                    case Android.Content.Res.ScreenLayout.SizeLarge:
                        return "LargeSize";
                    case Android.Content.Res.ScreenLayout.SizeXlarge:
                        return "XlargeSize";
                    default:
                        return "UndefinedSize";
                }

            }
        }




        public string systemScreenResoulation
        {
            get
            {
                // Computed once, under the lock, the first time an activity exists, and cached
                // after that; until then the getter returns null. A 1080 by 2340 window gives
                // "1080x2340".
                lock (CurrentLock)
                {
                    if (Activity != null && _systemScreenResoulation == null)
                    {
                        var size = new Point();
                        Activity.WindowManager.DefaultDisplay.GetSize(size);
                        _systemScreenResoulation = $"{size.X}x{size.Y}";
                    }
                }

                return _systemScreenResoulation;
            }
        }




        public string getDisplayTextForUri(Uri uri)
        {
            // File paths have known folder prefixes replaced with short labels. Downloads and
            // Documents are replaced before the storage root because the root is a prefix of both:
            // with root /storage/emulated/0, "/storage/emulated/0/Download/a.zip" becomes
            // "(Downloads)/a.zip", whereas replacing the root first would give
            // "(Storage)/Download/a.zip".
            if (uri.IsFile)
            {
                var localPath = uri.LocalPath;
                localPath = localPath.Replace(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, "(Downloads)");
                localPath = localPath.Replace(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath, "(Documents)");
                localPath = localPath.Replace(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "(Storage)");
                return localPath;
            }

            // Any other URI is treated as a document URI and shown by its document ID.
            return Android.Provider.DocumentsContract.GetDocumentId(AndroidUriFromUri(uri));
        }



        public bool is_installPackageSupported
        {
            get
            {
                return true;
            }
        }



        public void installPackage(StorageEntry packageStorageEntry)
        {
            // The package is first copied into the shared cache folder, then the system is asked
            // to open it as an APK. NewTask is needed because _context need not be an activity, and
            // the read grant lets the installer open the content URI.
            using (var intent = new Intent(Intent.ActionView))

            {
                // The APK MIME type makes the system route the copied file to the package
                // installer.
                intent.SetDataAndType(getLocalUri(packageStorageEntry), "application/vnd.android.package-archive");
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
                _context.StartActivity(intent);
            }
        }




        public StorageRoot openStorageByUri(Uri uri, bool createIfNotExists)
        {
            if (uri.IsFile)
            {
                // File URIs open plain file-system storage with a longer cache timeout, and every
                // other URI goes to SafStorgeProvider with this context; createIfNotExists is used
                // only on the file branch.
                return FileStorgeProvider.CreateStorage(uri.LocalPath, createIfNotExists, new()
                {
                    CacheTimeout = 16777215
                });
            }

            return SafStorgeProvider.CreateStorage(_context, uri);
        }




        public bool is_openStorageUriByShellSupported
        {
            get
            {
                return false;
            }
        }




        public bool is_beta { get { return false; } }





        public void openStorageUriByShell(Uri storageUri)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Asks the live activity to show the destination picker and does nothing when there is no
        /// activity; the chosen folder arrives later through the activity's OnActivityResult, not
        /// as a return value.
        /// </summary>
        public void selectDestination()
        {
            lock (CurrentLock)
            {
                if (Activity != null)
                {
                    Activity.SelectDestinationFolder();
                }
            }

        }

        /// <summary>
        /// Same as selectDestination but for the source folder, which the activity tells apart by
        /// its own request code.
        /// </summary>
        public void selectSource()
        {
            lock (CurrentLock)
            {
                if (Activity != null)
                {
                    Activity.SelectSourceFolder();
                }
            }
        }

        /// <summary>
        /// Gives another app access to a storage entry by copying it into the cache folder
        /// shared_files and returning a content URI for the copy. FileProvider only serves files
        /// under paths configured for it, and the authority string must match the provider declared
        /// for the app. Every call copies the whole file again.
        /// </summary>
        private Android.Net.Uri getLocalUri(StorageEntry storageItemEntry)
        {
            var name = storageItemEntry.Name;
            using (var javaFolder = new Java.IO.File(_context.CacheDir, "shared_files"))

            using (var sharedFilesStorage = FileStorgeProvider.CreateStorage(javaFolder.AbsolutePath, true))
            using (var sourceStream = storageItemEntry.Parent.OpenStreamRead(name))
            using (var sharedStream = sharedFilesStorage.CreateStream(name, true))
            {

                sourceStream.CopyTo(sharedStream);
                // The entry is fetched after the copy so that its Uri gives the absolute path of
                // the new file.
                var entry = sharedFilesStorage.GetEntry(name);

                return FileProvider.GetUriForFile(_context, "toosheh.fileprovider", new Java.IO.File(entry.Uri.LocalPath));
            }
        }

        /// <summary>
        /// USB drives need host-mode support, so this follows the device's declared USB host
        /// feature.
        /// </summary>
        public bool is_UsbDriveSupported => _context.PackageManager.HasSystemFeature(PackageManager.FeatureUsbHost);

        public bool is_shareSupported { get { return true; } }
        public bool is_sendEmailSupported { get { return true; } }
        /// <summary>
        /// Email reuses the share chooser with the addresses filled in, so the user can still pick
        /// an app that is not an email app.
        /// </summary>
        public void sendEmail(string title, string text, StorageEntry attachmentStorageEntry, string[] emails)
        {
            shareImpl(title, text, attachmentStorageEntry, emails);
        }





        public void share(string title, string text, StorageEntry storageEntry)
        {
            shareImpl(title, text, storageEntry);
        }


        /// <summary>
        /// Builds one ACTION_SEND intent with subject, text and the attachment's content URI; the
        /// wildcard type lets any receiver appear. ExtraEmail is added only when addresses are
        /// given. The chooser is started instead of the send intent directly, and it needs NewTask
        /// for the same reason as installPackage.
        /// </summary>
        private void shareImpl(string title, string text, StorageEntry storageEntry, string[] emails = null)
        {
            using (var shareIntent = new Intent(Intent.ActionSend))
            {
                shareIntent.SetType("*/*");

                if (emails != null)
                {
                    shareIntent.PutExtra(Intent.ExtraEmail, emails);
                }

                shareIntent.PutExtra(Intent.ExtraSubject, title);

                shareIntent.PutExtra(Intent.ExtraText, text);

                // getLocalUri copies the entry first, so the receiving app reads the shared copy
                // and not the original storage.
                shareIntent.PutExtra(Intent.ExtraStream, getLocalUri(storageEntry));

                using (var chooserIntent = Intent.CreateChooser(shareIntent, "Select Application"))
                {
                    chooserIntent.SetFlags(ActivityFlags.NewTask);
                    _context.StartActivity(chooserIntent);
                }
            }
        }




        public bool is_createHostFinder_supported => false;

        public Meltalor.Extractor.App.LiHostFinder createHostFinder()
        {
            return new Meltalor.Extractor.Droid.Nsd.LiDroidHostFinder(_context);
        }


        /// <summary>
        /// Opens the URI in whatever app handles a view action for it; NewTask allows starting from
        /// a context that is not an activity.
        /// </summary>
        public void launchBrowser(Uri uri)
        {
            var intent = new Intent(Intent.ActionView, AndroidUriFromUri(uri));
            intent.AddFlags(ActivityFlags.NewTask);
            _context.StartActivity(intent);
        }

        /// <summary>
        /// Converts between System.Uri and Android.Net.Uri through the string form, so the full URI
        /// text is carried across.
        /// </summary>
        static Android.Net.Uri AndroidUriFromUri(System.Uri uri)
        {
            return Android.Net.Uri.Parse(uri.ToString());
        }

        static System.Uri AndroidUriToUri(Android.Net.Uri androidUri)
        {
            return new System.Uri(androidUri.ToString());
        }

        /// <summary>
        /// Activity must be non-null here; Exit stops the service and finishes the activity.
        /// </summary>
        public void exit()
        {
            Activity.Exit();
        }

        public Uri latestPackageInfoUri => new("https://updates.example/version/toosheh_android.json");


        public string latestPackageGtagId => "VersionAndroid";

        public string jump_filePath => null;
    }







    /// <summary>
    /// Sends links that a page opens in a new window to a browser, without creating a second
    /// WebView.
    /// </summary>
    class LiDroidWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// True opens links in an external browser app; false uses the system-preferred launch
        /// mode.
        /// </summary>
        public bool BrowseLinkInExternalBrowser { get; set; } = true;
        public override bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Message resultMsg)
        {
            // RequestFocusNodeHref fills this message's data bundle with the focused link's href
            // under the key "url"; the key may be missing, and then nothing is opened.
            using var href = view.Handler.ObtainMessage();
            view.RequestFocusNodeHref(href);

            var url = href.Data?.GetString("url");

            if (url != null)
            {
                Browser.OpenAsync(new Uri(url), BrowseLinkInExternalBrowser ? BrowserLaunchMode.External : BrowserLaunchMode.SystemPreferred);





                // Returning true reports the request as handled; when no url was found, false lets
                // the WebView drop it.
                resultMsg.SendToTarget();
                return true;
            }


            return false;
        }
    }

    [Android.App.Service]
    public class LiFirebaseMessagingService : Firebase.Messaging.FirebaseMessagingService


    {
        /// <summary>
        /// A fixed notification ID means each new news message replaces the previous one instead of
        /// adding another.
        /// </summary>
        static readonly string CHANNEL_ID_NEWS = "news";
        static readonly int NOTIFICATION_ID_NEWS = 100;

        private Android.App.NotificationManager notifyManager => (Android.App.NotificationManager)this.GetSystemService(Android.Content.Context.NotificationService);

        /// <summary>
        /// Saves the message's notification as the last one before showing it, so a tap finds it;
        /// a message without a notification part shows nothing.
        /// </summary>
        public override void OnMessageReceived(Firebase.Messaging.RemoteMessage message)
        {
            var notification = message.GetNotification();
            if (notification == null)
            {
                return;
            }

            // Blocking here completes the file write before sendNotification runs.
            new NotificationData { Title = notification.Title, Body = notification.Body, ImageUrl = notification.ImageUrl?.ToString() }.Save(this).Wait();
            sendNotification(notification);
        }

        void sendNotification(Firebase.Messaging.RemoteMessage.Notification notification)
        {


            Android.App.Notification.Builder notifyBuilder;


            // The launcher action and category, with NewTask, make a tap bring up the main
            // activity's task; the pending intent is marked immutable because recent Android
            // versions require a mutability flag.
            var intent = new Android.Content.Intent(this, typeof(LiDroidMainActivity));
            intent.AddFlags(Android.Content.ActivityFlags.NewTask);
            intent.SetAction(Android.Content.Intent.ActionMain);
            intent.AddCategory(Android.Content.Intent.CategoryLauncher);
            var pendingIntent = Android.App.PendingIntent.GetActivity(this, 0, intent, Android.App.PendingIntentFlags.Immutable);
            // From Android O every notification needs a channel; creating it on each message does
            // not add a duplicate, because the same ID is reused. Older versions use the builder
            // without a channel and, from Lollipop, public lock-screen visibility.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                notifyBuilder = new Android.App.Notification.Builder(this, CHANNEL_ID_NEWS);

                var channel = new Android.App.NotificationChannel(CHANNEL_ID_NEWS, "General", Android.App.NotificationImportance.Default);
                channel.EnableVibration(false);
                channel.EnableLights(false);
                notifyManager.CreateNotificationChannel(channel);

            }
            else
            {
                notifyBuilder = new Android.App.Notification.Builder(this);
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                {
                    notifyBuilder.SetVisibility(Android.App.NotificationVisibility.Public);
                }
            }

            notifyBuilder.SetContentIntent(pendingIntent);
            notifyBuilder.SetSmallIcon(Resource.Mipmap.ic_launcher);
            notifyBuilder.SetAutoCancel(true);
            notifyBuilder.SetContentTitle(notification.Title);
            notifyBuilder.SetContentText(notification.Body);
            notifyManager.Notify(NOTIFICATION_ID_NEWS, notifyBuilder.Build());

        }
    }

    /// <summary>
    /// The last received notification, stored as JSON in one file in the app's files folder; each
    /// Save overwrites the previous one.
    /// </summary>
    class NotificationData
    {
        public string ImageUrl { get; set; }
        public string Body { get; set; }
        public string Title { get; internal set; }

        public static string GetLastNotificationFilePath(Context context)
        {
            return System.IO.Path.Combine(context.FilesDir.AbsolutePath, "LastNotification");
        }
        public static bool Exists(Context context)
        {
            return File.Exists(GetLastNotificationFilePath(context));  
        }

        public async Task Save(Context context)
        {
            var path = GetLastNotificationFilePath(context);
            var content = System.Text.Json.JsonSerializer.Serialize(this);
            await System.IO.File.WriteAllTextAsync(path, content);
        }

        /// <summary>
        /// Returns null on any failure, including a missing file or unreadable JSON, so callers can
        /// treat null as nothing to show.
        /// </summary>
        public static async Task<NotificationData> Load(Context context)
        {
            try
            {
                var path = GetLastNotificationFilePath(context);
                var content = await System.IO.File.ReadAllTextAsync(path);
                return System.Text.Json.JsonSerializer.Deserialize<NotificationData>(content);
            }
            catch {
                return null;
            }
        }
    }

    /// <summary>
    /// Foreground service that owns LiApp's lifetime: it initializes the app on start, mirrors
    /// progress in an ongoing notification and disposes the app when destroyed.
    /// </summary>
    [Android.App.Service(Label = "MeltalorFinaliserService")]
    class LiDroidService : Android.App.Service
    {
        /// <summary>
        /// Action sent by the notification's Cancel button back to this service to stop it.
        /// </summary>
        private const String ACTION_StopService = "ACTION_StopService";
        /// <summary>
        /// ID of the foreground notification; progress updates reuse it, so they change that same
        /// notification.
        /// </summary>
        private const Int32 NOTIFICATION_ID = 200;
        private const String CHANNEL_ID = "general";
        private Android.App.Notification.Builder _notifyBuilder;
        private Boolean _isInit;





        private Android.App.NotificationManager notifyManager => (Android.App.NotificationManager)this.GetSystemService(Android.Content.Context.NotificationService);


        /// <summary>
        /// Builds the analytics tracker from fixed device strings instead of provider values, so it
        /// does not depend on Init having succeeded.
        /// </summary>
        private GoogleAnalytics createErrorTracker()
        {
            return new GoogleAnalytics(
              LiApp.googleExtractorTrackId,
              LiApp.GoogleTrackAppName,
              LiApp.AssemblyVersion.ToString(),
              "GeneralException",
              "mobile",
              "UndefinedSize",
              "1440x2960",
              "en"
            );
        }
        /// <summary>
        /// Handles two cases: the stop action from the notification, and any other start, which
        /// initializes once. Sticky asks the system to recreate the service after it is killed;
        /// such restarts deliver a null intent, which is why the action check allows null.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, Int32 startId)
        {
            try
            {
                if (intent != null && intent.Action == ACTION_StopService)
                {
                    // Detach leaves foreground state without removing the notification, then
                    // CancelAll clears every notification this app posted, news included.
                    StopForeground(StopForegroundFlags.Detach);
                    var notif = (NotificationManager)GetSystemService(NotificationService);
                    notif.CancelAll();


                    try
                    {
                        // Closing the activity is best effort: any failure is ignored so that the
                        // service still stops.
                        if (LiDroidMainActivity.current != null && !LiDroidMainActivity.current.IsDestroyed)
                        {
                            LiDroidMainActivity.current.Finish();
                        }
                    }
                    catch
                    {
                    }

                    StopSelf();
                    // NotSticky keeps the system from restarting the stopped service.
                    return StartCommandResult.NotSticky;
                }
            }
            catch (System.Exception ex)
            {
                var errorTracker = createErrorTracker();
                // Waits up to 4000 ms for the report to be sent, then rethrows so the failure
                // still surfaces.
                errorTracker.trackEvent("Error", "OnStartCommand:EndService", ex.ToString()).Wait(4000);
                throw ex;
            }

            try
            {
                Init();
                return StartCommandResult.Sticky;
            }
            catch (System.Exception ex)
            {
                var errorTracker = createErrorTracker();
                errorTracker.trackEvent("Error", "OnStartCommand:StartService", ex.ToString()).Wait(4000);
                throw ex;
            }

            
        }

 





        private void on_is_start_changed(object sender, EventArgs e)
        {

            var appState = LiApp.Current.appState;

            // While extracting, the title and status text are refreshed and the progress bar is
            // kept. Otherwise the sub-text is cleared and SetProgress(0, 0, false) removes the
            // bar, leaving only the final status message.
            if (appState.is_extracting)
            {
                _notifyBuilder.SetContentTitle(LiApp.Current.Title);
                _notifyBuilder.SetSubText(string.Empty);
                _notifyBuilder.SetContentText(appState.statusMessage);
                notifyManager.Notify(NOTIFICATION_ID, _notifyBuilder.Build());
                return;
            }

            _notifyBuilder.SetSubText(string.Empty);
            _notifyBuilder.SetContentText(appState.statusMessage);
            _notifyBuilder.SetProgress(0, 0, false);
            notifyManager.Notify(NOTIFICATION_ID, _notifyBuilder.Build());

        }


        private void on_progressValue_changed(object sender, EventArgs e)
        {

            // Shows progress as a bar from 0 to 100 plus a percent sub-text; a ProgressValue of 42
            // shows "42%" with the bar at 42 of 100.
            var appState = LiApp.Current.appState;
            _notifyBuilder.SetContentText(appState.statusMessage);
            _notifyBuilder.SetSubText($"{LiApp.Current.ProgressValue}%");
            _notifyBuilder.SetProgress(100, LiApp.Current.ProgressValue, false);
            notifyManager.Notify(NOTIFICATION_ID, _notifyBuilder.Build());
        }




        /// <summary>
        /// Prepares _notifyBuilder, which the event handlers and InitForegroundNotification use, so
        /// it must run before either. On Android O and later the Low-importance channel keeps
        /// updates silent, and the notification is ongoing so the user cannot swipe it away.
        /// </summary>
        private void initNotification()
        {
            var intent = new Android.Content.Intent(this, typeof(LiDroidMainActivity));
            intent.AddFlags(Android.Content.ActivityFlags.NewTask);
            intent.SetAction(Android.Content.Intent.ActionMain);
            intent.AddCategory(Android.Content.Intent.CategoryLauncher);
            var pendingIntent = Android.App.PendingIntent.GetActivity(this, 0, intent, Android.App.PendingIntentFlags.Immutable);

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                var channel = new Android.App.NotificationChannel(CHANNEL_ID, "General", Android.App.NotificationImportance.Low);
                channel.EnableVibration(false);
                channel.EnableLights(false);
                notifyManager.CreateNotificationChannel(channel);

                _notifyBuilder = new Android.App.Notification.Builder(this, CHANNEL_ID);
            }
            else
            {
                _notifyBuilder = new Android.App.Notification.Builder(this);
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                {
                    _notifyBuilder.SetVisibility(Android.App.NotificationVisibility.Public);
                }
            }

            _notifyBuilder.SetContentIntent(pendingIntent);
            _notifyBuilder.SetSmallIcon(Resource.Mipmap.ic_launcher);
            _notifyBuilder.SetOngoing(true);
            _notifyBuilder.SetAutoCancel(false);
            _notifyBuilder.SetContentTitle(LiApp.Current.Title);

        }

        private void InitForegroundNotification()
        {
            // Adds a Cancel action that sends ACTION_StopService back to this service, then makes
            // the service a foreground service with that notification; CancelCurrent replaces any
            // earlier pending intent for the same request.
            using (var stopServiceIntent = new Android.Content.Intent(this, this.GetType()))
            {
                stopServiceIntent.SetAction(ACTION_StopService);
                using (var pendingStopServiceIntent = Android.App.PendingIntent.GetService(this, 0, stopServiceIntent, Android.App.PendingIntentFlags.CancelCurrent | Android.App.PendingIntentFlags.Immutable))
                {
                    _notifyBuilder.AddAction(new Android.App.Notification.Action(0, LiApp.Current.GetString(LiStringId.Cancel), pendingStopServiceIntent));
                }
            }
            StartForeground(NOTIFICATION_ID, _notifyBuilder.Build());
        }

        /// <summary>
        /// need whenever Toosheh's app was started (after restart / update / etc.)
        /// </summary>
        private void CheckPersistedUrisPermissions()
        {
            try
            {
                if (LiApp.Current.SourceUri != null)
                {
                    var sourceStorage = LiApp.Current.Provider.openStorageByUri(LiApp.Current.SourceUri, false);
                    // Reading the name accesses the stored folder, so a lost permission surfaces
                    // here as a SecurityException.
                    var name = sourceStorage.Name;
                }
            }
            catch (Java.Lang.SecurityException)
            {
                // Only a permission failure clears the saved URI; other errors keep it.
                LiApp.Current.SourceUri = null;
            }
            catch
            {

            }
            try
            {
                if (LiApp.Current.DestinationUri != null)
                {
                    var destinationStorage = LiApp.Current.Provider.openStorageByUri(LiApp.Current.DestinationUri, false);
                    // Deleting a fixed dummy stream checks write access to the destination without
                    // leaving a file behind.
                    destinationStorage.DeleteStream("_checkPersistedUrisPermissions_");
                }
            }
            catch (Java.Lang.SecurityException)
            {
                LiApp.Current.DestinationUri = null;
            }
            catch
            {

            }
        }

        void Init()
        {
            // Runs once per service instance: _isInit stops repeated start commands from creating
            // a second provider and subscribing the handlers twice.
            if (_isInit)
            {
                return;
            }

            var provider = new LiDroidAppProvider(this, null);

            // LiApp.Init has to come first, because every later step uses LiApp.Current.
            LiApp.Init(provider);

            LiApp.Current.ProgressValueChanged += on_progressValue_changed;
            LiApp.Current.IsStartedChanged += on_is_start_changed;
            CheckPersistedUrisPermissions();


            initNotification();

            InitForegroundNotification();
            _isInit = true;
        }



        public override IBinder OnBind(Intent intent)
        {
            // The handler ignores every message; binding gives the activity its OnServiceConnected
            // callback, which loads the web page.
            var handler = new Handler(message =>
            {

            });
            var messenger = new Messenger(handler);
            return messenger.Binder;
        }

        public override void OnDestroy()
        {
            // Skipped when LiApp was never initialized, for example when Init failed before
            // LiApp.Init; otherwise this undoes Init's subscriptions and disposes the app.
            if (LiApp.IsInit)
            {
                LiApp.Current.ProgressValueChanged -= on_progressValue_changed;
                LiApp.Current.IsStartedChanged -= on_is_start_changed;
                LiApp.Current.Dispose();
            }

            // Cleared so that a later start of a new service lifetime initializes again.
            _isInit = false;
        }
    }
}
