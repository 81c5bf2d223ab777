// Stand-in for the Java side of Xamarin.Android (Java.Lang, Java.IO): plain .NET objects.
using System;

namespace Java.Lang
{
    /// <summary>Base of the Java-side classes; disposing releases nothing here.</summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public override string ToString() => AbsolutePath;
    }
}
