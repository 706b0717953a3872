// Stand-in for Mono.Android's Android.Content.Res namespace: the app's resources, theme and assets.
namespace Android.Content.Res
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Android.Util;

    // Resource ids are the constants of the generated Resource classes; resource files are read from the
    // Resources folder next to the running program (e.g. Resources/drawable/logo.png).
    public class Resources : Java.Lang.Object
    {
        internal Resources() { }

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        static System.Collections.Generic.List<FieldInfo> fields;
        static System.Collections.Generic.Dictionary<int, string> entryNames;

        // The int constants of the generated Resource classes (Resource.Drawable, Resource.Id, ...).
        static System.Collections.Generic.List<FieldInfo> Fields => fields ??= AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
            .Where(t => t.DeclaringType != null && t.DeclaringType.Name == "Resource")
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .Where(f => f.IsLiteral && f.FieldType == typeof(int))
            .ToList();

        public string GetResourceEntryName(int resid)
        {
            var names = entryNames ??= Fields.GroupBy(f => (int)f.GetRawConstantValue()).ToDictionary(g => g.Key, g => g.First().Name);
            return names.TryGetValue(resid, out var name) ? name : throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
        }

        // The id that "@+id/name" names in a layout or drawable file.
        internal static int IdOf(string reference)
        {
            var name = reference.Split('/').Last();
            return (int)Fields.First(f => f.DeclaringType.Name == "Id" && f.Name == name).GetRawConstantValue();
        }

        // The file Resources/drawable/<entry name>.*: an image, or an XML shape or layer-list of shapes.
        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme)
        {
            var name = GetResourceEntryName(id);
            var folder = Path.Combine(Root, "drawable");
            // Android's build lowercases resource file names, so a name finds its file whatever its case.
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*", new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive }).FirstOrDefault() : null;
            if (file == null) throw new NotFoundException("Drawable " + name + " (0x" + id.ToString("x") + ") has no file in " + folder);
            if (Path.GetExtension(file) != ".xml")
                return new Android.Graphics.Drawables.BitmapDrawable(this, Android.Graphics.BitmapFactory.DecodeFile(file));
            var root = System.Xml.Linq.XElement.Load(file);
            if (root.Name.LocalName != "layer-list")
                return new Android.Graphics.Drawables.GradientDrawable();
            System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
            var items = root.Elements("item").ToArray();
            var layers = new Android.Graphics.Drawables.LayerDrawable(items.Select(_ => (Android.Graphics.Drawables.Drawable)new Android.Graphics.Drawables.GradientDrawable()).ToArray());
            for (int i = 0; i < items.Length; i++)
            {
                var layerId = (string)items[i].Attribute(android + "id");
                if (layerId != null) layers.SetId(i, IdOf(layerId));
            }
            return layers;
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string name) : base(name) { }
        }

        public sealed class Theme : Java.Lang.Object
        {
            internal Theme() { }

            // No theme attributes are compiled here, so none resolves and outValue stays as it is.
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) => false;
        }
    }

    // The app's assets: the files under the Assets folder next to the running program.
    public sealed class AssetManager : Java.Lang.Object
    {
        internal AssetManager() { }

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Assets");

        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = Path.Combine(Root, fileName);
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
        }
    }

    public sealed class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long startOffset, long length)
        {
            FileDescriptor = fileDescriptor;
            StartOffset = startOffset;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public long StartOffset { get; }

        public long Length { get; }
    }
}
