// Stand-in for Android.App of the Android host: application, activity, service and notifications,
// run by Device (Device.cs).
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using System;
using System.Collections.Generic;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }
    public enum StartCommandResult { Sticky = 1, NotSticky = 2 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
    public enum StopForegroundFlags { Remove = 1, Detach = 2 }
    public enum NotificationImportance { Low = 2, Default = 3 }
    public enum NotificationVisibility { Public = 1 }
    [Flags] public enum PendingIntentFlags { CancelCurrent = 0x10000000, Immutable = 0x4000000 }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool MainLauncher { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
    }

    public class Application : Context
    {
        public Application(IntPtr handle, JniHandleOwnership ownership)
        {
        }

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>The host creates, resumes, answers and finishes an activity through its public calls.</summary>
    public class Activity : Context
    {
        public List<View> ContentViews { get; } = new();
        public View ContentView => ContentViews.Count == 0 ? null : ContentViews[^1];
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public WindowManager WindowManager { get; } = new WindowManager();

        public void Create(Bundle bundle = null) => OnCreate(bundle);
        public void Resume() => OnResume();
        public void GiveResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>
        /// Android's finish() only asks the system to close the activity, and OnDestroy comes
        /// later. This stub calls OnDestroy before Finish returns.
        /// </summary>
        public void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                OnDestroy();
                IsDestroyed = true;
            }
        }

        public void SetContentView(View view) => ContentViews.Add(view);
        /// <summary>
        /// Android posts the action to the UI thread when the caller is on another thread. This
        /// stub runs it at once on the calling thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action();

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.LastRequestCode = requestCode;
            StartActivity(intent);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Back with nothing else to go back to closes the activity.</summary>
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // On Back, Android's Activity only starts tracking the key and finishes later through
            // OnBackPressed when the key goes up. This stub finishes on the key press itself.
            if (keyCode == Keycode.Back)
            {
                Finish();
                return true;
            }
            return false;
        }
    }

    public class Service : Context
    {
        public bool IsForeground { get; private set; }

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual IBinder OnBind(Intent intent) => null;

        public virtual void OnDestroy()
        {
        }

        public void StartForeground(int id, Notification notification)
        {
            Device.Notifications.Notify(id, notification);
            IsForeground = true;
        }

        /// <summary>
        /// Android removes the notification when the Remove flag is given. This stub ignores the
        /// flags and leaves it in Device.Notifications.Posted.
        /// </summary>
        public void StopForeground(StopForegroundFlags flags) => IsForeground = false;

        public void StopSelf() => Device.StopService(GetType());
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public string SubText { get; private set; }
        public int ProgressMax { get; private set; }
        public int Progress { get; private set; }
        public bool Ongoing { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public List<Action> Actions { get; private set; } = new();

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId) => _notification.ChannelId = channelId;

            public Builder SetContentTitle(string title) => Set(n => n.Title = title);
            public Builder SetContentText(string text) => Set(n => n.Text = text);
            public Builder SetSubText(string text) => Set(n => n.SubText = text);
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetProgress(int max, int progress, bool indeterminate) => Set(n => (n.ProgressMax, n.Progress) = (max, progress));
            public Builder SetOngoing(bool ongoing) => Set(n => n.Ongoing = ongoing);
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetVisibility(NotificationVisibility visibility) => this;
            public Builder SetContentIntent(PendingIntent intent) => Set(n => n.ContentIntent = intent);
            public Builder AddAction(Action action) => Set(n => n.Actions.Add(action));

            public Notification Build()
            {
                var notification = (Notification)_notification.MemberwiseClone();
                notification.Actions = new(_notification.Actions);
                return notification;
            }

            Builder Set(System.Action<Notification> change)
            {
                change(_notification);
                return this;
            }
        }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent) => (Title, Intent) = (title, intent);
            public string Title { get; }
            public PendingIntent Intent { get; }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public void EnableVibration(bool enable) { }
        public void EnableLights(bool enable) { }
    }

    /// <summary>Keeps the posted notifications by id.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public Dictionary<int, Notification> Posted { get; } = new();
        /// <summary>
        /// Android drops notifications from API 26 on if their channel was never created. This stub
        /// registers no channel, and Notify posts any notification.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
        public void Notify(int id, Notification notification) => Posted[id] = notification;
        public void CancelAll() => Posted.Clear();
    }

    /// <summary>Send() does what a tap does: starts the activity or the service of its intent.</summary>
    public class PendingIntent : Java.Lang.Object
    {
        readonly Context _context;
        readonly Intent _intent;
        readonly bool _isService;

        PendingIntent(Context context, Intent intent, bool isService) => (_context, _intent, _isService) = (context, intent, isService);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(context, intent, false);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(context, intent, true);

        public void Send()
        {
            if (_isService)
            {
                _context.StartService(_intent);
            }
            else
            {
                Device.StartedActivities.Add(_intent);
            }
        }
    }
}
