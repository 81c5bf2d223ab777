// Stand-in for Android.OS, Android.Runtime, Android.Net and Android.Provider of the Android host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Lollipop = 21, O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; }
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryDocuments = "Documents";
        public static Java.IO.File ExternalStorageDirectory => Device.Folder("storage");
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => Device.Folder("storage/" + type);
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> _values = new();
        public string GetString(string key) => _values.GetValueOrDefault(key);
        public void PutString(string key, string value) => _values[key] = value;
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public class Handler : Java.Lang.Object
    {
        readonly Action<Message> _handler;

        public Handler()
        {
        }

        public Handler(Action<Message> handler) => _handler = handler;
        public Message ObtainMessage() => new() { Target = this };
        internal void Dispatch(Message message) => _handler?.Invoke(message);
    }

    public class Message : Java.Lang.Object
    {
        Bundle _data;
        public Handler Target { get; set; }
        public Bundle Data => _data ??= new Bundle();
        /// <summary>
        /// Android queues the message on the handler's looper and handles it later. Here the
        /// handler runs before SendToTarget returns.
        /// </summary>
        public void SendToTarget() => Target.Dispatch(this);
    }

    public class Messenger : Java.Lang.Object
    {
        /// <summary>
        /// Android's Messenger delivers messages sent through its binder to this handler. This stub
        /// drops the handler.
        /// </summary>
        public Messenger(Handler handler)
        {
        }

        public IBinder Binder { get; } = new Binder();
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text) => _text = text;

        public static Uri Parse(string text) => new(text);

        /// <summary>The decoded segments of the path.</summary>
        public IList<string> PathSegments => new System.Uri(_text).AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToList();

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class DocumentsContract
    {
        /// <summary>The id of a document URI (.../document/ID) or of a document in a tree (.../tree/T/document/ID).</summary>
        public static string GetDocumentId(Android.Net.Uri documentUri)
        {
            var paths = documentUri.PathSegments;
            if (paths.Count >= 2 && paths[0] == "document")
            {
                return paths[1];
            }
            if (paths.Count >= 4 && paths[0] == "tree" && paths[2] == "document")
            {
                return paths[3];
            }
            throw new ArgumentException("Invalid URI: " + documentUri);
        }
    }
}
