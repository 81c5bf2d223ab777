using Android.Content;
using Meltalor.Extractor.App;

namespace Meltalor.Extractor.Droid.Nsd
{
    /// <summary>
    /// The Android host finder; the provider says host finding is unsupported, so none of it runs.
    /// </summary>
    class LiDroidHostFinder : LiHostFinder
    {
        public LiDroidHostFinder(Context context)
        {
        }
    }
}
