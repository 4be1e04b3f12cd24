// Stand-in for the Android host: colours, typefaces, bitmaps and the drawing types the app names (nothing is drawn); the image loader.
using System;
using System.Globalization;
using Android.Content;
using Android.Widget;

namespace Android.Graphics
{
    public record struct Color(byte R, byte G, byte B, byte A)
    {
        public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b, 255) { }
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color LightGray => new Color(211, 211, 211);
        public static Color Transparent => default;

        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || colorString[0] != '#' || colorString.Length != 7 && colorString.Length != 9
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, null, out var v)) throw new ArgumentException("Unknown color: " + colorString);
            return new Color((byte)(v >> 16), (byte)(v >> 8), (byte)v, colorString.Length == 7 ? (byte)255 : (byte)(v >> 24));
        }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class Typeface : Java.Lang.Object
    {
        internal string Family;
        internal TypefaceStyle Style;
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface { Family = familyName, Style = style };
    }

    public class Point : Java.Lang.Object
    {
        public int X, Y;
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
    }

    public class Canvas : Java.Lang.Object
    {
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal int Width, Height;
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap { Width = dstWidth, Height = dstHeight };
    }

    /// <summary>Images are not decoded: any bytes give a bitmap.</summary>
    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => new Bitmap();
    }
}

namespace Square.Picasso
{
    /// <summary>The image loader: the image view keeps the path it was given (nothing is fetched or drawn).</summary>
    public class Picasso : Java.Lang.Object
    {
        static readonly Picasso instance = new Picasso();
        public static Picasso With(Context context) => instance;
        public RequestCreator Load(string path) => new RequestCreator(path);
    }

    public class RequestCreator : Java.Lang.Object
    {
        readonly string path;
        internal RequestCreator(string path) { this.path = path; }
        public void Into(ImageView target) => target.Source = path;
    }
}
