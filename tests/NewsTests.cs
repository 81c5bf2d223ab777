/*
 * Checks the push path: a message given to the messaging service posts a news notification, and
 * the activity resumed after it is opened swaps its WebView for the news body and image.
 */
using Android;
using Android.Webkit;
using Android.Widget;
using Firebase.Messaging;
using Meltalor.Extractor.Droid;
using System.Threading;
using Xunit;

namespace Tests
{
    public class NewsTests
    {
        static RemoteMessage Push() => new RemoteMessage(new RemoteMessage.Notification
        {
            Title = "News",
            Body = "A new package is out",
            ImageUrl = Android.Net.Uri.Parse("https://news.example/a.png"),
        });

        [Fact]
        public void PushShowsTheNewsAndTheResumedActivityShowsItsBodyAndImage()
        {
            var activity = Launch.Start();
            new LiFirebaseMessagingService().OnMessageReceived(Push());

            // Id 100 is the news notification, and its content intent starts the main activity and
            // leaves data that the activity finds on resume.
            var news = Device.Notifications.Posted[100];
            Assert.Equal(("news", "News", "A new package is out"), (news.ChannelId, news.Title, news.Text));
            news.ContentIntent.Send();
            Assert.Equal(typeof(LiDroidMainActivity), Device.StartedActivities[^1].Component);
            Assert.True(NotificationData.Exists(activity));

            activity.Resume();
            // The swap to the news layout is not immediate, so the check polls for up to five
            // seconds.
            Assert.True(SpinWait.SpinUntil(() => activity.ContentView is LinearLayout, 5000));
            var layout = (LinearLayout)activity.ContentView;
            Assert.Equal("A new package is out", Assert.IsType<TextView>(layout.Children[0]).Text);
            Assert.Equal("https://news.example/a.png", Assert.IsType<ImageView>(layout.Children[1]).ImageUri.ToString());
        }

        [Fact]
        public void PushWithoutNotificationShowsNothingAndResumeKeepsTheWebView()
        {
            var activity = Launch.Start();
            new LiFirebaseMessagingService().OnMessageReceived(new RemoteMessage(null));
            Assert.False(Device.Notifications.Posted.ContainsKey(100));
            activity.Resume();
            // A message without a notification posts nothing, and the pause gives any late layout
            // swap time to happen before the WebView is checked.
            Thread.Sleep(200);
            Assert.IsType<WebView>(activity.ContentView);
        }
    }
}
