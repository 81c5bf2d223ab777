using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Webkit;
using Meltalor.Extractor.App;
using Xamarin.Essentials;
using Xunit;

namespace Tests
{
    public class MainActivityTests
    {
        [Fact]
        public void PickedFoldersBecomeSourceAndDestination()
        {
            var activity = Launch.Start();
            LiApp.Current.Provider.selectSource();
            // selectSource opens the document-tree picker, and GiveResult below hands its request
            // code back.
            Assert.Equal(Intent.ActionOpenDocumentTree, Device.StartedActivities[^1].Action);
            activity.GiveResult(Device.LastRequestCode, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("content://com.android.externalstorage.documents/tree/primary%3ADownload") });
            var source = LiApp.Current.SourceUri;
            // Worked example: the tree's second path segment, primary:Download, is escaped again
            // to primary%3ADownload and appended after /document/.
            Assert.Equal("content://com.android.externalstorage.documents/tree/primary%3ADownload/document/primary%3ADownload", source.AbsoluteUri);

            // A canceled pick and an OK result without a folder both leave the source as it was,
            // and exactly one toast has been shown since the launch.
            activity.GiveResult(Device.LastRequestCode, Result.Canceled, null);
            Assert.Equal(source, LiApp.Current.SourceUri);
            activity.GiveResult(Device.LastRequestCode, Result.Ok, new Intent());
            Assert.Equal(source, LiApp.Current.SourceUri);
            Assert.Single(Device.Toasts);

            LiApp.Current.Provider.selectDestination();
            activity.GiveResult(Device.LastRequestCode, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("content://com.android.externalstorage.documents/tree/primary%3ADocuments") });
            Assert.EndsWith("/document/primary%3ADocuments", LiApp.Current.DestinationUri.AbsoluteUri);
            Assert.Equal(source, LiApp.Current.SourceUri);
        }

        [Fact]
        public void BackGoesThroughTheWebHistoryThenToTheActivity()
        {
            var activity = Launch.Start();
            // Loading the same page with a fragment adds one history entry, so the first Back
            // steps back in the page, and the second, with no history left, finishes the activity.
            var webView = (WebView)activity.ContentView;
            var first = webView.Url;
            webView.LoadUrl(first + "#second");

            Assert.True(activity.OnKeyDown(Keycode.Back, new KeyEvent()));
            Assert.Equal(first, webView.Url);
            Assert.False(activity.IsFinishing);
            Assert.True(activity.OnKeyDown(Keycode.Back, new KeyEvent()));
            Assert.True(activity.IsFinishing);
        }

        [Fact]
        public void LinksStayInTheWebViewAndNewWindowsOpenInTheBrowser()
        {
            var activity = Launch.Start();
            var webView = (WebView)activity.ContentView;
            webView.ClickLink("http://127.0.0.1:8080/other");
            Assert.Equal("http://127.0.0.1:8080/other", webView.Url);
            Assert.Empty(Device.StartedActivities);

            // With no focused link, a new-window request is refused; with one, it becomes an
            // external view intent and is not loaded here.
            Assert.False(webView.OpenWindow());
            Assert.Empty(Device.StartedActivities);
            webView.FocusedHref = "https://www.example.org/";
            Assert.True(webView.OpenWindow());
            var intent = Assert.Single(Device.StartedActivities);
            Assert.Equal((Intent.ActionView, "https://www.example.org/"), (intent.Action, intent.Data.ToString()));
        }

        [Fact]
        public void ExitStopsTheServiceAndFinishesTheActivity()
        {
            var activity = Launch.Start();
            // exit tears down the whole app: the activity is destroyed, every service is stopped
            // and LiApp is no longer initialised.
            LiApp.Current.Provider.exit();
            Assert.True(activity.IsDestroyed);
            Assert.Empty(Device.Services);
            Assert.False(LiApp.IsInit);
        }

        [Fact]
        public void PermissionResultsReachEssentials()
        {
            var activity = Launch.Start();
            // The request code reaching the Essentials stub shows that the activity forwards
            // permission results.
            activity.OnRequestPermissionsResult(7, new[] { "android.permission.CAMERA" }, new[] { Permission.Granted });
            Assert.Equal(7, Platform.PermissionResults[^1]);
        }
    }
}
