// Stands in for Mono.Android's Android.Graphics and Android.Graphics.Drawables: colours, bitmaps
// (a file or a resource, not decoded pixels) and drawables, keeping what they were made from.
using System.IO;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);

        public override string ToString() => string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", A, R, G, B);
    }

    /// <summary>An image from a file (Path) or a drawable resource (ResourceId).</summary>
    public class Bitmap : Java.Lang.Object
    {
        public string Path { get; set; }
        public int ResourceId { get; set; }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the file is missing, as when Android cannot decode it.</summary>
        public static Bitmap DecodeFile(string pathName)
        {
            return File.Exists(pathName) ? new Bitmap { Path = pathName } : null;
        }

        public static Bitmap DecodeResource(Content.Res.Resources res, int id)
        {
            res.GetDrawable(id);
            return new Bitmap { ResourceId = id };
        }
    }

    public class Typeface : Java.Lang.Object
    {
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable resource (ResourceId) or image bytes (Data).</summary>
    public class Drawable : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public byte[] Data { get; set; }

        /// <summary>Null for an empty stream, which holds no image.</summary>
        public static Drawable CreateFromStream(Stream stream, string srcName)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return bytes.Length == 0 ? null : new Drawable { Data = bytes.ToArray() };
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; }
    }

    /// <summary>An animation list: its frames, the frame shown and whether it runs.</summary>
    public class AnimationDrawable : Drawable
    {
        readonly System.Collections.Generic.List<Drawable> _frames = new System.Collections.Generic.List<Drawable>();

        public bool IsRunning { get; private set; }
        public int CurrentFrame { get; private set; }
        public int NumberOfFrames => _frames.Count;

        public void AddFrame(Drawable frame, int duration) { _frames.Add(frame); }

        public void Start() { IsRunning = true; }

        public void Stop() { IsRunning = false; }

        public bool SelectDrawable(int index)
        {
            if (index < 0 || index >= _frames.Count) return false;
            CurrentFrame = index;
            return true;
        }
    }
}
