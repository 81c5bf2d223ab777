// Stand-in for the Android part of Xamarin.Essentials: the served package's netstandard build has no
// Platform class and its Browser throws NotImplementedInReferenceAssemblyException.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public static class Platform
    {
        internal static Activity CurrentActivity;

        /// <summary>The request codes of the permission results handed on, in order.</summary>
        public static List<int> PermissionResults { get; } = new();

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) => PermissionResults.Add(requestCode);
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri));
            intent.AddFlags(ActivityFlags.NewTask);
            Platform.CurrentActivity.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
