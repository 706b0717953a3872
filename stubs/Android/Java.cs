// Stand-in for Mono.Android's Java binding types (Java.Lang, Java.IO, Java.Util, Java.Interop): plain .NET objects.
namespace Java.Lang
{
    using System;

    public class Object : IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence : IDisposable
    {
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(char[] value) { this.value = new string(value); }

        // Android's default charset is UTF-8.
        public byte[] GetBytes() => System.Text.Encoding.UTF8.GetBytes(value);

        public override string ToString() => value;
    }

    public interface IRunnable : IDisposable
    {
        void Run();
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException() { }

        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    // A path on this machine; folders are made on the real file system.
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }

        public File(File parent, string child) : this(parent.Path, child) { }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdirs()
        {
            if (Exists()) return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }
    }

    // Names the opened file by its path, for readers in this assembly (e.g. MediaPlayer.SetDataSource).
    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path) { Path = path; }

        internal string Path { get; }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly System.Guid value;

        UUID(System.Guid value) { this.value = value; }

        public static UUID FromString(string uuid) => new UUID(System.Guid.Parse(uuid));

        // Java prints UUIDs in lower case.
        public override string ToString() => value.ToString("D");

        public override bool Equals(object obj) => obj is UUID other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }
}

namespace Java.Interop
{
    using System;

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }

        public ExportAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}
