/*
 * Checks the platform provider that the shared app code calls: device facts, display text for
 * folder URIs, opening storages, and the share, e-mail, install and browser intents. Each test
 * launches a fresh device and then changes Device facts between calls, so the properties must read
 * the device each time.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Meltalor.Extractor.App;
using Meltalor.Extractor.Droid;
using PortableStorage;
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class ProviderTests
    {
        static ILiAppProvider Start()
        {
            Launch.Start();
            return LiApp.Current.Provider;
        }

        /// <summary>A file of the app's own storage, holding its name.</summary>
        static StorageEntry Store(ILiAppProvider provider, string name)
        {
            using (var writer = new StreamWriter(provider.localStorage.CreateStream(name, true)))
            {
                writer.Write(name);
            }
            return provider.localStorage.GetEntry(name);
        }

        [Fact]
        public void DeviceFacts()
        {
            var provider = Start();
            Assert.Equal("Device", provider.machineName);
            // A device without a Bluetooth adapter has no machine name.
            Device.BluetoothName = null;
            Assert.Null(provider.machineName);

            // Only the size part of the layout picks the bucket: SizeLarge together with LongYes
            // still reads LargeSize.
            foreach (var (layout, bucket) in new[] { (ScreenLayout.SizeSmall, "SmallSize"), (ScreenLayout.SizeNormal, "NormalSize"), (ScreenLayout.SizeLarge | ScreenLayout.LongYes, "LargeSize"), (ScreenLayout.SizeXlarge, "XlargeSize"), (ScreenLayout.SizeUndefined, "UndefinedSize") })
            {
                Device.ScreenLayout = layout;
                Assert.Equal(bucket, provider.systemDeviceType);
            }

            // The resolution is given shorter side first, so turning the display to 2340 by 1080
            // reads the same.
            Assert.Equal("1080x2340", provider.systemScreenResoulation);
            (Device.DisplayWidth, Device.DisplayHeight) = (2340, 1080);
            Assert.Equal("1080x2340", provider.systemScreenResoulation);

            // USB drive support follows the USB host feature, which a fresh device lacks.
            Assert.False(provider.is_UsbDriveSupported);
            Device.Features.Add(PackageManager.FeatureUsbHost);
            Assert.True(provider.is_UsbDriveSupported);
            Assert.True(provider.is_selectSourceSupported);
            // Reset sets Tiramisu; dropping the SDK level to 19 turns destination picking off,
            // while source picking was reported on before the drop.
            Build.VERSION.SdkInt = (BuildVersionCodes)19;
            Assert.False(provider.is_selectDestinationSupported);
            Assert.Equal(new[] { "apk" }, provider.packageExtenstions);

            // The default destination is the app's external files folder, given as a file URI.
            Assert.True(provider.defaultDestinationUri.IsFile);
            Assert.Equal(LiDroidMainActivity.current.GetExternalFilesDir(null).AbsolutePath, provider.defaultDestinationUri.LocalPath);
        }

        [Fact]
        public void DisplayTextShortensPublicFoldersAndShowsPickedFoldersById()
        {
            var provider = Start();
            var root = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            // Files under the public Download and Documents folders get a bracketed short name,
            // other paths under the storage root get (Storage), and a picked document URI shows
            // its unescaped document id.
            Assert.Equal("(Downloads)/a.zip", provider.getDisplayTextForUri(new Uri(root + "/Download/a.zip")));
            Assert.Equal("(Documents)/b/c.txt", provider.getDisplayTextForUri(new Uri(root + "/Documents/b/c.txt")));
            Assert.Equal("(Storage)/Music/d.mp3", provider.getDisplayTextForUri(new Uri(root + "/Music/d.mp3")));
            Assert.Equal("primary:Download", provider.getDisplayTextForUri(new Uri("content://com.android.externalstorage.documents/tree/primary%3ADownload/document/primary%3ADownload")));
        }

        [Fact]
        public void OpenStorageByUri()
        {
            var provider = Start();
            var folder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Extracted");
            // A file URI to a missing folder fails unless creation is asked for, and creation then
            // makes the folder.
            Assert.Throws<DirectoryNotFoundException>(() => provider.openStorageByUri(new Uri(folder), false));
            Assert.Equal("Extracted", provider.openStorageByUri(new Uri(folder), true).Name);
            Assert.True(Directory.Exists(folder));

            var tree = Android.Net.Uri.Parse("content://com.android.externalstorage.documents/tree/primary%3ADownload");
            var document = new Uri(tree + "/document/primary%3ADownload");
            File.WriteAllText(Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, "a.txt"), "picked");
            // Before any pick the tree has no persisted permission, so opening it throws. Once the
            // picker returns the tree, the same URI opens the Download folder, as the id
            // primary:Download maps to Download under the storage root.
            Assert.Throws<Java.Lang.SecurityException>(() => provider.openStorageByUri(document, false));
            provider.selectSource();
            LiDroidMainActivity.current.GiveResult(Device.LastRequestCode, Result.Ok, new Intent { Data = tree });
            using var reader = new StreamReader(provider.openStorageByUri(document, false).OpenStreamRead("a.txt"));
            Assert.Equal("picked", reader.ReadToEnd());
        }

        [Fact]
        public void ShareAndEmailSendACopyThroughTheChooser()
        {
            var provider = Start();
            var entry = Store(provider, "report.txt");

            // share wraps an ACTION_SEND in a chooser started as a new task. The file goes out as
            // a content URI under shared_files in the cache, where a copy of it is written.
            provider.share("Report", "See the file", entry);
            var chooser = Device.StartedActivities[^1];
            Assert.Equal((Intent.ActionChooser, ActivityFlags.NewTask), (chooser.Action, chooser.Flags));
            var send = (Intent)chooser.Extras[Intent.ExtraIntent];
            Assert.Equal((Intent.ActionSend, "Report", "See the file"), (send.Action, send.Extras[Intent.ExtraSubject], send.Extras[Intent.ExtraText]));
            Assert.Equal("content://toosheh.fileprovider/shared_files/report.txt", send.Extras[Intent.ExtraStream].ToString());
            // Only sendEmail adds the recipients extra.
            Assert.False(send.Extras.ContainsKey(Intent.ExtraEmail));
            Assert.Equal("report.txt", File.ReadAllText(Path.Combine(LiDroidMainActivity.current.CacheDir.AbsolutePath, "shared_files", "report.txt")));

            provider.sendEmail("Report", "See the file", entry, new[] { "team@example.org" });
            send = (Intent)Device.StartedActivities[^1].Extras[Intent.ExtraIntent];
            Assert.Equal(new[] { "team@example.org" }, send.Extras[Intent.ExtraEmail]);
            Assert.Equal("content://toosheh.fileprovider/shared_files/report.txt", send.Extras[Intent.ExtraStream].ToString());
        }

        [Fact]
        public void InstallPackageAndLaunchBrowserStartViewIntents()
        {
            var provider = Start();
            provider.installPackage(Store(provider, "my app.apk"));
            var install = Device.StartedActivities[^1];
            Assert.Equal((Intent.ActionView, "application/vnd.android.package-archive", ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission), (install.Action, install.Type, install.Flags));
            // The space in the file name is escaped in the content URI, and the install intent
            // grants the receiver read access to it.
            Assert.Equal("content://toosheh.fileprovider/shared_files/my%20app.apk", install.Data.ToString());

            provider.launchBrowser(new Uri("https://www.example.org/news"));
            var browse = Device.StartedActivities[^1];
            Assert.Equal((Intent.ActionView, "https://www.example.org/news"), (browse.Action, browse.Data.ToString()));
        }
    }
}
