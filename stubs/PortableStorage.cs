// Replacement for the PortableStorage library (not served): storages are folders on disk, those of the
// storage access framework (SAF) are the device's folders behind a picked document tree.
using Android.App;
using Android.Content;
using Android.Provider;
using System;
using System.IO;

namespace PortableStorage
{
    public class StorageOptions
    {
        public int CacheTimeout { get; set; }
    }

    public class Storage : IDisposable
    {
        internal Storage(string path) => FolderPath = path;

        internal string FolderPath { get; }
        public string Name => Path.GetFileName(Path.TrimEndingDirectorySeparator(FolderPath));

        public Stream OpenStreamRead(string name) => File.OpenRead(Path.Combine(FolderPath, name));

        public Stream CreateStream(string name, bool overwrite) => new FileStream(Path.Combine(FolderPath, name), overwrite ? FileMode.Create : FileMode.CreateNew);

        /// <summary>Null when no such stream exists.</summary>
        public StorageEntry GetEntry(string name)
        {
            var path = Path.Combine(FolderPath, name);
            return File.Exists(path) ? new StorageEntry(this, name, new Uri(path)) : null;
        }

        public void DeleteStream(string name) => File.Delete(Path.Combine(FolderPath, name));

        public void Dispose()
        {
        }
    }

    public class StorageRoot : Storage
    {
        internal StorageRoot(string path) : base(path)
        {
        }
    }

    public class StorageEntry
    {
        public StorageEntry(Storage parent, string name, Uri uri) => (Parent, Name, Uri) = (parent, name, uri);
        public Storage Parent { get; }
        public string Name { get; }
        public Uri Uri { get; }
    }
}

namespace PortableStorage.Providers
{
    public static class FileStorgeProvider
    {
        /// <summary>A missing folder is made only when createIfNotExists is set.</summary>
        public static StorageRoot CreateStorage(string path, bool createIfNotExists, StorageOptions options = null)
        {
            if (!Directory.Exists(path))
            {
                if (!createIfNotExists)
                {
                    throw new DirectoryNotFoundException("Could not find folder: " + path);
                }
                Directory.CreateDirectory(path);
            }
            return new StorageRoot(path);
        }
    }
}

namespace PortableStorage.Droid
{
    /// <summary>
    /// Document ids are those of the device's external storage provider: "primary:Download" is the
    /// Download folder of the storage root.
    /// </summary>
    public static class SafStorgeProvider
    {
        public static StorageRoot CreateStorage(Context context, Uri uri)
        {
            var text = uri.AbsoluteUri;
            var tree = text.Contains("/document/") ? text[..text.IndexOf("/document/")] : text;
            if (!Android.Device.PersistedUriPermissions.Contains(tree))
            {
                throw new Java.Lang.SecurityException("No persisted permission for " + uri);
            }
            var documentId = DocumentsContract.GetDocumentId(Android.Net.Uri.Parse(text));
            var path = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, documentId[(documentId.IndexOf(':') + 1)..]);
            return Providers.FileStorgeProvider.CreateStorage(path, false);
        }
    }

    public static class SafStorageHelper
    {
        public static void BrowserFolder(Activity activity, int requestCode) => activity.StartActivityForResult(new Intent(Intent.ActionOpenDocumentTree), requestCode);

        /// <summary>Keeps a persisted read and write permission for the picked tree and gives its folder's document URI.</summary>
        public static Uri ResolveFromActivityResult(Activity activity, Intent data)
        {
            var tree = data?.Data ?? throw new ArgumentException("The result holds no folder.");
            activity.ContentResolver.TakePersistableUriPermission(tree, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            return new Uri($"{tree}/document/{Uri.EscapeDataString(tree.PathSegments[1])}");
        }
    }
}
