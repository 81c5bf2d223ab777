/*
 * Starts the app through Launch.Start and checks what that one call leaves behind: the "news"
 * topic subscription, a splash image followed by the web page, the provider type, and an ongoing
 * notification from a foreground service. It then starts the service a second time and checks that
 * the shared LiApp.Current instance is kept.
 */
using Android;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using com.companyname.lisaexctractor;
using Firebase.Messaging;
using Meltalor.Extractor.App;
using Meltalor.Extractor.Droid;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartSubscribesShowsThePageAndTheOngoingNotification()
        {
            var activity = Launch.Start();

            Assert.Equal(new[] { "news" }, FirebaseMessaging.Instance.Topics);

            // ContentViews keeps every view the activity was given, so index 0 is the splash image
            // shown before the web view became the current content.
            Assert.Equal(Resource.Mipmap.splash, Assert.IsType<ImageView>(activity.ContentViews[0]).ImageResource);
            var webView = Assert.IsType<WebView>(activity.ContentView);
            // The version is appended as a nocache query value, so the expected URL changes
            // whenever the version changes.
            Assert.Equal($"{LiApp.Current.appFeatures.hostAddressLocal}?nocache={LiApp.Current.appFeatures.version}", webView.Url);

            Assert.IsType<LiDroidAppProvider>(LiApp.Current.Provider);
            // Posted is looked up by notification id, so a missing id 200 fails here.
            var notification = Device.Notifications.Posted[200];
            Assert.True(notification.Ongoing);
            Assert.True(Assert.IsType<LiDroidService>(Device.Services[typeof(LiDroidService)]).IsForeground);
            Assert.Equal(LiApp.Current.Title, notification.Title);
            Assert.Equal("Cancel", Assert.Single(notification.Actions).Title);

            var app = LiApp.Current;
            activity.StartService(new Intent(activity, typeof(LiDroidService)));
            // Assert.Same compares references, so a second service start must reuse the existing
            // app object rather than create a new one.
            Assert.Same(app, LiApp.Current);
        }
    }
}
