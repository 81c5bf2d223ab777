// Stand-in for Firebase messaging (Android only, not served): topics are recorded, a push is delivered
// by creating the service and calling OnMessageReceived.
using Android.Content;
using System;
using System.Collections.Generic;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        internal static FirebaseApp Default;
        /// <summary>
        /// Unlike Firebase, which gives null when the app's resources hold no Firebase settings,
        /// this stub always makes the default app and then keeps it.
        /// </summary>
        public static FirebaseApp InitializeApp(Context context) => Default ??= new FirebaseApp();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        internal static FirebaseMessaging Current;

        public static FirebaseMessaging Instance => FirebaseApp.Default == null
            ? throw new InvalidOperationException("Default FirebaseApp is not initialized in this process.")
            : Current ??= new FirebaseMessaging();

        public List<string> Topics { get; } = new();
        public void SubscribeToTopic(string topic) => Topics.Add(topic);
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;

        public RemoteMessage(Notification notification) => _notification = notification;
        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            public string Title { get; init; }
            public string Body { get; init; }
            public Android.Net.Uri ImageUrl { get; init; }
        }
    }
}
