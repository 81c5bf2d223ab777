// Stand-in for Android.Content of the Android host: contexts, intents and the content resolver,
// backed by Device (Device.cs).
using Android.App;
using Android.Bluetooth;
using Android.OS;
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public enum Bind { AutoCreate = 1 }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        GrantPersistableUriPermission = 0x40,
        NewTask = 0x10000000,
    }

    /// <summary>Every context of the app shares the device's storage and services.</summary>
    public class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string NotificationService = "notification";

        public Java.IO.File FilesDir => Device.FilesDirAvailable ? Device.Folder("data/files") : null;
        public Java.IO.File CacheDir => Device.Folder("data/cache");
        public Java.IO.File GetExternalFilesDir(string type) => Device.Folder("storage/Android/data/app/files");
        public Res.Resources Resources { get; } = new Res.Resources();
        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public object GetSystemService(string name) => name switch
        {
            BluetoothService => new BluetoothManager(),
            NotificationService => Device.Notifications,
            _ => null,
        };

        /// <summary>As on Android, only an activity may start one without NewTask.</summary>
        public void StartActivity(Intent intent)
        {
            // Android signals this with AndroidRuntimeException, not InvalidOperationException. In
            // this stub a passing intent is only recorded in Device.StartedActivities, and nothing
            // starts.
            if (!(this is Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
            {
                throw new InvalidOperationException("Calling StartActivity from outside of an activity requires the NewTask flag");
            }
            Device.StartedActivities.Add(intent);
        }

        public ComponentName StartService(Intent intent)
        {
            Device.StartService(intent);
            return new ComponentName(intent.Component);
        }

        public bool StopService(Intent intent)
        {
            Device.StopService(intent.Component);
            // Android returns true only if a matching service was running. This stub always
            // returns true.
            return true;
        }

        public bool BindService(Intent intent, IServiceConnection connection, Bind flags)
        {
            Device.BindService(intent, connection);
            // Android returns false when no service can be bound. This stub always reports
            // success.
            return true;
        }

        public void UnbindService(IServiceConnection connection) => Device.UnbindService(connection);
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Type type)
        {
        }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        public Intent()
        {
        }

        public Intent(string action) => Action = action;
        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;
        public Intent(Context context, System.Type type) => Component = type;

        public string Action { get; set; }
        public System.Type Component { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; set; }
        public Dictionary<string, object> Extras { get; } = new();

        public Intent SetAction(string action) => Set(() => Action = action);
        public Intent AddFlags(ActivityFlags flags) => Set(() => Flags |= flags);
        public Intent SetFlags(ActivityFlags flags) => Set(() => Flags = flags);
        /// <summary>
        /// Android adds the category to the intent. This stub drops it.
        /// </summary>
        public Intent AddCategory(string category) => this;
        public Intent SetType(string type) => Set(() => Type = type);
        public Intent SetDataAndType(Android.Net.Uri data, string type) => Set(() => (Data, Type) = (data, type));
        public Intent PutExtra(string name, object value) => Set(() => Extras[name] = value);

        /// <summary>
        /// Android also stores the title as the chooser's title extra. This stub drops the title.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target);

        Intent Set(System.Action change)
        {
            change();
            return this;
        }
    }

    /// <summary>The persisted URI permissions are the device's, so they outlive the app's process.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public void TakePersistableUriPermission(Android.Net.Uri uri, ActivityFlags modeFlags) => Device.PersistedUriPermissions.Add(uri.ToString());
        public void ReleasePersistableUriPermission(Android.Net.Uri uri, ActivityFlags modeFlags) => Device.PersistedUriPermissions.Remove(uri.ToString());
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4, Keyboard = 0x10, KeyboardHidden = 0x20, Navigation = 0x40, Orientation = 0x80,
        UiMode = 0x200, ScreenSize = 0x400, LayoutDirection = 0x2000, FontScale = 0x40000000,
    }

    public enum LaunchMode { SingleInstance = 3 }
    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureUsbHost = "android.hardware.usb.host";
        public bool HasSystemFeature(string name) => Device.Features.Contains(name);
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout { SizeUndefined = 0, SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4, SizeMask = 0xf, LongYes = 0x20 }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration => new() { ScreenLayout = Device.ScreenLayout };
    }

    public class Configuration : Java.Lang.Object
    {
        public ScreenLayout ScreenLayout { get; set; }
    }
}

namespace Android.Bluetooth
{
    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => Device.BluetoothName == null ? null : new BluetoothAdapter { Name = Device.BluetoothName };
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        public string Name { get; set; }
    }
}
