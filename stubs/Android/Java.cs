// Stand-in for Xamarin.Android's Java bindings (Java.Lang.Object, Java.IO.File, Java.IO.FileOutputStream) and
// Android.Runtime's JavaCast: plain .NET objects over this machine's real files.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { }

    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject => (T)instance;
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public void Dispose() { Dispose(true); }
        /// <summary>
        /// Does nothing in this stub; in Xamarin.Android, disposing releases the object's Java
        /// peer.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = System.IO.Path.DirectorySeparatorChar.ToString();
        readonly string path;
        public File(string path) { this.path = path; }
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        public long Length() => System.IO.File.Exists(path) ? new FileInfo(path).Length : 0;
        public override string ToString() => path;
    }

    public class OutputStream : Java.Lang.Object
    {
        readonly Stream stream;
        protected OutputStream(Stream stream) { this.stream = stream; }
        public Task WriteAsync(byte[] buffer) => stream.WriteAsync(buffer, 0, buffer.Length);
        protected override void Dispose(bool disposing) { stream.Dispose(); }
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(string name) : base(new FileStream(name, FileMode.Create, FileAccess.Write)) { }
    }
}
