// Stand-in for the Android device that hosts the app: one folder on disk is its storage, the facts a run
// can set, the services it runs, and what the app showed (activities started, toasts, notifications).
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using System;
using System.Collections.Generic;
using System.IO;

namespace Android
{
    public static class Device
    {
        public static string Root { get; private set; }
        public static bool FilesDirAvailable { get; set; }
        public static ScreenLayout ScreenLayout { get; set; }
        public static int DisplayWidth { get; set; }
        public static int DisplayHeight { get; set; }
        /// <summary>Null: the device has no Bluetooth adapter.</summary>
        public static string BluetoothName { get; set; }
        public static HashSet<string> Features { get; } = new();
        public static HashSet<string> PersistedUriPermissions { get; } = new();
        public static List<Intent> StartedActivities { get; } = new();
        public static int LastRequestCode { get; internal set; }
        public static List<string> Toasts { get; } = new();
        public static NotificationManager Notifications { get; private set; }
        public static Dictionary<Type, Service> Services { get; } = new();
        public static StartCommandResult LastStartResult { get; internal set; }

        static readonly HashSet<Type> Started = new();
        static readonly Dictionary<IServiceConnection, Type> Bindings = new();

        /// <summary>A fresh device with its storage in a new empty folder: the app's process starts anew.</summary>
        public static void Reset()
        {
            foreach (var type in new List<Type>(Services.Keys))
            {
                Destroy(type);
            }
            Root = Directory.CreateTempSubdirectory("device").FullName;
            FilesDirAvailable = true;
            ScreenLayout = ScreenLayout.SizeNormal;
            DisplayWidth = 1080;
            DisplayHeight = 2340;
            BluetoothName = "Device";
            Build.VERSION.SdkInt = BuildVersionCodes.Tiramisu;
            Features.Clear();
            PersistedUriPermissions.Clear();
            StartedActivities.Clear();
            Toasts.Clear();
            Started.Clear();
            Bindings.Clear();
            Notifications = new NotificationManager();
            Firebase.FirebaseApp.Default = null;
            Firebase.Messaging.FirebaseMessaging.Current = null;
        }

        /// <summary>A folder of the device's storage, made on first use.</summary>
        public static Java.IO.File Folder(string path) => new(Directory.CreateDirectory(Path.Combine(Root, path)).FullName);

        static Service Run(Type type)
        {
            if (!Services.TryGetValue(type, out var service))
            {
                service = (Service)Activator.CreateInstance(type, true);
                Services[type] = service;
                service.OnCreate();
            }
            return service;
        }

        internal static void StartService(Intent intent)
        {
            var service = Run(intent.Component);
            Started.Add(intent.Component);
            LastStartResult = service.OnStartCommand(intent, 0, 0);
        }

        internal static void BindService(Intent intent, IServiceConnection connection)
        {
            var binder = Run(intent.Component).OnBind(intent);
            Bindings[connection] = intent.Component;
            connection.OnServiceConnected(new ComponentName(intent.Component), binder);
        }

        internal static void UnbindService(IServiceConnection connection)
        {
            if (Bindings.Remove(connection, out var type))
            {
                StopIfUnused(type);
            }
        }

        /// <summary>Stops the start of a service; it is destroyed once no connection binds it.</summary>
        internal static void StopService(Type type)
        {
            Started.Remove(type);
            StopIfUnused(type);
        }

        static void StopIfUnused(Type type)
        {
            if (!Started.Contains(type) && !Bindings.ContainsValue(type))
            {
                Destroy(type);
            }
        }

        static void Destroy(Type type)
        {
            if (Services.Remove(type, out var service))
            {
                service.OnDestroy();
            }
        }
    }
}
