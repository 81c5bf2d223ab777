/*
 * Checks the foreground service started at launch: its progress notification, the cancel action on
 * it, how saved folders come back after a restart, and the error report sent when the start fails.
 */
using Android;
using Android.App;
using Android.Content;
using Meltalor.Common;
using Meltalor.Extractor.App;
using Meltalor.Extractor.Droid;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void ProgressShowsInTheNotificationUntilExtractionStops()
        {
            Launch.Start();
            var app = LiApp.Current;
            app.appState.statusMessage = "Extracting";
            app.IsStarted = true;
            app.ProgressValue = 42;
            // Notification 200 shows the percentage as subtext, the progress out of 100, and the
            // status message as text.
            var notification = Device.Notifications.Posted[200];
            Assert.Equal(("42%", 42, 100, "Extracting"), (notification.SubText, notification.Progress, notification.ProgressMax, notification.Text));

            app.appState.statusMessage = "Done";
            // Once extraction stops, the progress bar is cleared to 0 of 0 while the status text
            // keeps up to date.
            app.IsStarted = false;
            notification = Device.Notifications.Posted[200];
            Assert.Equal((0, 0, "Done"), (notification.Progress, notification.ProgressMax, notification.Text));
        }

        [Fact]
        public void CancelActionStopsEverything()
        {
            var activity = Launch.Start();
            var service = Device.Services[typeof(LiDroidService)];
            // The notification's first action is cancel. Sending it takes the service out of the
            // foreground, removes every notification and destroys the activity and all services,
            // and the last start command returned NotSticky.
            Device.Notifications.Posted[200].Actions[0].Intent.Send();

            Assert.False(service.IsForeground);
            Assert.Empty(Device.Notifications.Posted);
            Assert.True(activity.IsDestroyed);
            Assert.Empty(Device.Services);
            Assert.Equal(StartCommandResult.NotSticky, Device.LastStartResult);
            Assert.False(LiApp.IsInit);
        }

        [Fact]
        public void RestartClearsTheSavedFolderWhosePermissionIsGone()
        {
            var activity = Launch.Start();
            var download = Android.Net.Uri.Parse("content://com.android.externalstorage.documents/tree/primary%3ADownload");
            var documents = Android.Net.Uri.Parse("content://com.android.externalstorage.documents/tree/primary%3ADocuments");
            // The results are unused: these calls come first so that both public folders exist
            // when the picked trees are opened, because a picked tree is opened without creating a
            // missing folder.
            Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments);
            LiApp.Current.Provider.selectSource();
            activity.GiveResult(Device.LastRequestCode, Result.Ok, new Intent { Data = download });
            LiApp.Current.Provider.selectDestination();
            activity.GiveResult(Device.LastRequestCode, Result.Ok, new Intent { Data = documents });
            var destination = LiApp.Current.DestinationUri;
            // Only the source's permission is dropped, so after the app exits and a new activity
            // starts, the saved source is cleared and the destination kept.
            activity.ContentResolver.ReleasePersistableUriPermission(download, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);

            activity.Exit();
            Assert.False(LiApp.IsInit);
            new LiDroidMainActivity().Create();

            Assert.Null(LiApp.Current.SourceUri);
            Assert.Equal(destination, LiApp.Current.DestinationUri);
        }

        [Fact]
        public void FailedStartIsReportedThenRethrown()
        {
            // A local listener stands in for the analytics collect address, so the hit can be read
            // back from the posted form body.
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/collect/");
            listener.Start();
            var hit = Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
                return HttpUtility.ParseQueryString(body);
            });
            GoogleAnalytics.CollectAddress = new Uri($"http://127.0.0.1:{port}/collect/");

            // Without a files folder the start fails with ArgumentNullException. The failure is
            // reported as an Error event for OnStartCommand:StartService, with the message in its
            // label, and the same exception still reaches the caller.
            var error = Assert.Throws<ArgumentNullException>(() => Launch.Start(() => Device.FilesDirAvailable = false));

            Assert.True(hit.Wait(5000));
            Assert.Equal(("event", "Error", "OnStartCommand:StartService"), (hit.Result["t"], hit.Result["ec"], hit.Result["ea"]));
            Assert.Contains(error.Message, hit.Result["el"]);
        }

        static int FreePort()
        {
            // Binding port 0 lets the system choose a free port, which is read back before the
            // listener stops.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
