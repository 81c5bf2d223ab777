using Android;
using Android.Runtime;
using Meltalor.Extractor.Droid;
using System;
using Xunit;

// The app keeps static state (LiApp.Current, the current activity), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The app's own start on a fresh stand-in device, as the example does it.</summary>
    static class Launch
    {
        public static LiDroidMainActivity Start(Action beforeStart = null)
        {
            Device.Reset();
            beforeStart?.Invoke();
            new LiDroidApp(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            var activity = new LiDroidMainActivity();
            activity.Create();
            activity.Resume();
            return activity;
        }
    }
}
