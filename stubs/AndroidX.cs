// Stand-in for AndroidX's FileProvider (Android only, not served): content URIs for files under the
// app's cache folder, for an authority that the app's AndroidManifest.xml declares; the path is escaped.
using Android.Content;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            if (!manifest.Descendants("provider").Any(p => (string)p.Attribute(AndroidNs + "authorities") == authority))
            {
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            }
            var relative = Path.GetRelativePath(context.CacheDir.AbsolutePath, file.AbsolutePath);
            if (relative.StartsWith(".."))
            {
                throw new ArgumentException("Failed to find configured root that contains " + file);
            }
            return Android.Net.Uri.Parse($"content://{authority}/{string.Join('/', relative.Split('/').Select(Uri.EscapeDataString))}");
        }
    }
}
