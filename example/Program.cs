// The start: does Android's part on the stand-in device (application created, main activity created
// and resumed), then prints what the device shows.
using Android;
using Android.Runtime;
using Android.Webkit;
using Firebase.Messaging;
using Meltalor.Extractor.Droid;
using System;
using System.Linq;

Device.Reset();
new LiDroidApp(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
var activity = new LiDroidMainActivity();
activity.Create();
activity.Resume();

Console.WriteLine($"Content view: {activity.ContentView.GetType().Name}");
Console.WriteLine($"Web address: {(activity.ContentView as WebView)?.Url}");
foreach (var (id, notification) in Device.Notifications.Posted)
{
    var actions = string.Join(", ", notification.Actions.Select(action => action.Title));
    Console.WriteLine($"Notification {id}{(notification.Ongoing ? " (ongoing)" : "")}: {notification.Title}; actions: {actions}");
}
Console.WriteLine($"Subscribed topics: {string.Join(", ", FirebaseMessaging.Instance.Topics)}");
