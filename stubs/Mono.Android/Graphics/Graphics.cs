// Stand-in for Mono.Android written for this project: android.graphics over SkiaSharp. Bitmaps
// hold real pixels, canvases draw into them, and bitmaps encode to and decode from PNG/JPEG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly uint _argb;

        public Color(int argb)
        {
            _argb = unchecked((uint)argb);
        }

        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            _argb = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
        }

        public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b)
        {
        }

        public Color(int r, int g, int b, int a) : this((byte)r, (byte)g, (byte)b, (byte)a)
        {
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public int ToArgb() => unchecked((int)_argb);

        public static implicit operator int(Color color) => color.ToArgb();

        public static Color FromArgb(int argb) => new Color(argb);

        public static Color FromArgb(int a, int r, int g, int b) => new Color(r, g, b, a);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        public static int GetAlphaComponent(int color) => (color >> 24) & 0xFF;

        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;

        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;

        public static int GetBlueComponent(int color) => color & 0xFF;

        /// <summary>Parses "#RRGGBB", "#AARRGGBB" or a colour name.</summary>
        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
            {
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
            if (colorString[0] == '#')
            {
                // Malformed hex digits throw the exception from Convert.ToUInt32, not
                // IllegalArgumentException as on Android. The length check runs only after the
                // conversion succeeds.
                var value = Convert.ToUInt32(colorString.Substring(1), 16);
                if (colorString.Length == 7)
                {
                    value |= 0xFF000000;
                }
                else if (colorString.Length != 9)
                {
                    throw new Java.Lang.IllegalArgumentException("Unknown color");
                }
                return new Color(unchecked((int)value));
            }
            // Any System.Drawing known colour name is accepted here. Android accepts only a short
            // fixed list of names.
            var known = System.Drawing.Color.FromName(colorString);
            if (!known.IsKnownColor)
            {
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
            return new Color(known.ToArgb());
        }

        static Color Named(string name) => new Color(System.Drawing.Color.FromName(name).ToArgb());

        public static Color Transparent => new Color(0);

        public static Color Black => Named("Black");

        public static Color White => Named("White");

        public static Color Red => new Color(255, 0, 0);

        public static Color Green => new Color(0, 255, 0);

        public static Color Blue => new Color(0, 0, 255);

        public static Color Gray => new Color(0x88, 0x88, 0x88);

        public static Color DarkGray => new Color(0x44, 0x44, 0x44);

        public static Color LightGray => new Color(0xCC, 0xCC, 0xCC);

        public static Color Yellow => new Color(255, 255, 0);

        public static Color Cyan => new Color(0, 255, 255);

        public static Color Magenta => new Color(255, 0, 255);

        public static Color DarkSalmon => Named("DarkSalmon");

        public static Color IndianRed => Named("IndianRed");

        public static Color Khaki => Named("Khaki");

        public static Color Orange => Named("Orange");

        public static Color PaleGreen => Named("PaleGreen");

        public static Color PaleTurquoise => Named("PaleTurquoise");

        public static Color Peru => Named("Peru");

        public static Color Salmon => Named("Salmon");

        public static Color SandyBrown => Named("SandyBrown");

        public static Color Silver => Named("Silver");

        public bool Equals(Color other) => _argb == other._argb;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => (int)_argb;

        public static bool operator ==(Color a, Color b) => a.Equals(b);

        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        public override string ToString() => "#" + _argb.ToString("X8");

        internal SKColor ToSk() => new SKColor(_argb);
    }

    public static class ColorExtensions
    {
        public static Color WithAlpha(this Color color, int alpha) => new Color(color.R, color.G, color.B, (byte)alpha);
    }

    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public void Set(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public Rect(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public int CenterX() => (Left + Right) / 2;

        public int CenterY() => (Top + Bottom) / 2;

        public bool IsEmpty => Left >= Right || Top >= Bottom;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public void Union(int x, int y)
        {
            Left = Math.Min(Left, x);
            Top = Math.Min(Top, y);
            Right = Math.Max(Right, x);
            Bottom = Math.Max(Bottom, y);
        }

        public void Offset(int dx, int dy) => Set(Left + dx, Top + dy, Right + dx, Bottom + dy);
    }

    public class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Set(left, top, right, bottom);
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public float CenterX() => (Left + Right) / 2;

        public float CenterY() => (Top + Bottom) / 2;

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public void Union(float x, float y)
        {
            Left = Math.Min(Left, x);
            Top = Math.Min(Top, y);
            Right = Math.Max(Right, x);
            Bottom = Math.Max(Bottom, y);
        }

        internal SKRect ToSk() => new SKRect(Left, Top, Right, Bottom);
    }

    /// <summary>A bitmap with real pixels (SkiaSharp).</summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Sk;

        Bitmap(SKBitmap bitmap)
        {
            Sk = bitmap;
        }

        internal static Bitmap Wrap(SKBitmap bitmap) => bitmap == null ? null : new Bitmap(bitmap);

        public int Width => Sk.Width;

        public int Height => Sk.Height;

        public int ByteCount => Sk.ByteCount;

        public int RowBytes => Sk.RowBytes;

        public bool IsRecycled { get; private set; }

        /// <summary>
        /// Always true in this stub, unlike Android, where decoded bitmaps are immutable unless
        /// InMutable is set.
        /// </summary>
        public bool IsMutable => true;

        public bool HasAlpha => Sk.AlphaType != SKAlphaType.Opaque;

        /// <summary>
        /// Always reports Argb8888, whatever config the bitmap was created or copied with.
        /// </summary>
        public Config GetConfig() => Config.Argb8888;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            // The config argument is ignored, and a width or height of zero or less becomes 1.
            // Android throws IllegalArgumentException for such sizes.
            return new Bitmap(new SKBitmap(new SKImageInfo(Math.Max(1, width), Math.Max(1, height), SKColorType.Rgba8888, SKAlphaType.Premul)));
        }

        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Sk.Copy());

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            var result = new SKBitmap(width, height);
            source.Sk.ExtractSubset(result, new SKRectI(x, y, x + width, y + height));
            return new Bitmap(result.Copy());
        }

        /// <summary>A part of the source drawn through a matrix (rotation, scaling).</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var sub = CreateBitmap(source, x, y, width, height);
            if (m == null || m.IsIdentity)
            {
                return sub;
            }
            var bounds = m.Sk.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap(Math.Max(1, (int)Math.Round(bounds.Width)), Math.Max(1, (int)Math.Round(bounds.Height)));
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(ref m.Sk);
                canvas.DrawBitmap(sub.Sk, 0, 0);
            }
            return new Bitmap(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src.Sk.Resize(new SKImageInfo(Math.Max(1, dstWidth), Math.Max(1, dstHeight)), filter ? SKFilterQuality.Medium : SKFilterQuality.None));
        }

        /// <summary>
        /// Both arguments are ignored; the copy is always a mutable ARGB copy.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Sk.Copy());

        public int GetPixel(int x, int y) => unchecked((int)(uint)Sk.GetPixel(x, y));

        public void SetPixel(int x, int y, int color) => Sk.SetPixel(x, y, new SKColor(unchecked((uint)color)));

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (var row = 0; row < height; row++)
            {
                for (var col = 0; col < width; col++)
                {
                    pixels[offset + row * stride + col] = GetPixel(x + col, y + row);
                }
            }
        }

        public void EraseColor(int color) => Sk.Erase(new SKColor(unchecked((uint)color)));

        public void EraseColor(Color color) => Sk.Erase(color.ToSk());

        /// <summary>Encodes the bitmap (PNG, JPEG or WEBP) into the stream.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var skFormat = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Jpeg;
            using (var image = SKImage.FromBitmap(Sk))
            using (var data = image.Encode(skFormat, quality))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                return true;
            }
        }

        /// <summary>
        /// Completes synchronously and returns an already finished task.
        /// </summary>
        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.FromResult(Compress(format, quality, stream));

        /// <summary>
        /// Only the flag is set, and the pixels stay usable. On Android, pixel access on a recycled
        /// bitmap throws.
        /// </summary>
        public void Recycle()
        {
            IsRecycled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Sk?.Dispose();
            }
            base.Dispose(disposing);
        }

        public sealed class Config : Java.Lang.Object
        {
            readonly string _name;

            Config(string name)
            {
                _name = name;
            }

            public static Config Argb8888 { get; } = new Config("ARGB_8888");

            public static Config Rgb565 { get; } = new Config("RGB_565");

            public static Config Argb4444 { get; } = new Config("ARGB_4444");

            public static Config Alpha8 { get; } = new Config("ALPHA_8");

            public override string ToString() => _name;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            readonly string _name;

            CompressFormat(string name)
            {
                _name = name;
            }

            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");

            public static CompressFormat Png { get; } = new CompressFormat("PNG");

            public static CompressFormat Webp { get; } = new CompressFormat("WEBP");

            public override string ToString() => _name;
        }
    }

    /// <summary>Decodes PNG/JPEG data into bitmaps; InJustDecodeBounds and InSampleSize work as on Android.</summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; } = 1;

            public Bitmap.Config InPreferredConfig { get; set; }

            public bool InMutable { get; set; }

            public bool InPurgeable { get; set; }

            public bool InScaled { get; set; } = true;

            public int InDensity { get; set; }

            public int InTargetDensity { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }

            public string OutMimeType { get; set; }
        }

        static Bitmap Decode(Func<SKCodec> open, Options opts)
        {
            using (var codec = open())
            {
                if (codec == null)
                {
                    if (opts != null)
                    {
                        opts.OutWidth = -1;
                        opts.OutHeight = -1;
                    }
                    return null;
                }
                if (opts != null)
                {
                    opts.OutWidth = codec.Info.Width;
                    opts.OutHeight = codec.Info.Height;
                    opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
                    if (opts.InJustDecodeBounds)
                    {
                        return null;
                    }
                }
                var bitmap = SKBitmap.Decode(codec);
                // Any sample factor divides the size directly, so 3 on a 300x300 image gives
                // 100x100. Android rounds the factor down to a power of two, giving 150x150.
                // InPreferredConfig, InMutable, InScaled and the density options are never read.
                var sample = opts == null ? 1 : Math.Max(1, opts.InSampleSize);
                if (bitmap != null && sample > 1)
                {
                    var scaled = bitmap.Resize(new SKImageInfo(Math.Max(1, bitmap.Width / sample), Math.Max(1, bitmap.Height / sample)), SKFilterQuality.Medium);
                    bitmap.Dispose();
                    bitmap = scaled;
                    if (opts != null)
                    {
                        opts.OutWidth = bitmap.Width;
                        opts.OutHeight = bitmap.Height;
                    }
                }
                return Bitmap.Wrap(bitmap);
            }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (data == null)
            {
                return null;
            }
            var copy = new byte[length];
            Array.Copy(data, offset, copy, 0, length);
            return Decode(() => SKCodec.Create(new MemoryStream(copy)), opts);
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length) => Task.FromResult(DecodeByteArray(data, offset, length));

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (pathName == null || !File.Exists(pathName))
            {
                return null;
            }
            return Decode(() => SKCodec.Create(pathName), opts);
        }

        public static Task<Bitmap> DecodeFileAsync(string pathName) => Task.Run(() => DecodeFile(pathName));

        public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts) => Task.Run(() => DecodeFile(pathName, opts));

        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            if (stream == null)
            {
                return null;
            }
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            memory.Position = 0;
            return Decode(() => SKCodec.Create(memory), opts);
        }

        public static Task<Bitmap> DecodeStreamAsync(Stream stream) => Task.Run(() => DecodeStream(stream));

        public static Task<Bitmap> DecodeStreamAsync(Stream stream, Rect outPadding, Options opts) => Task.Run(() => DecodeStream(stream, outPadding, opts));

        /// <summary>Drawable resources are not on this machine: a resource decodes to a small blank bitmap.</summary>
        public static Bitmap DecodeResource(Resources res, int id) => DecodeResource(res, id, null);

        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            if (opts != null)
            {
                opts.OutWidth = 48;
                opts.OutHeight = 48;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }
            }
            return Bitmap.CreateBitmap(48, 48, Bitmap.Config.Argb8888);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Sk = SKMatrix.CreateIdentity();

        public bool IsIdentity => Sk.IsIdentity;

        public void Reset() => Sk = SKMatrix.CreateIdentity();

        public bool PostRotate(float degrees)
        {
            Sk = Sk.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }

        public bool PostRotate(float degrees, float px, float py)
        {
            Sk = Sk.PostConcat(SKMatrix.CreateRotationDegrees(degrees, px, py));
            return true;
        }

        public bool PreRotate(float degrees)
        {
            Sk = Sk.PreConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }

        public void SetRotate(float degrees) => Sk = SKMatrix.CreateRotationDegrees(degrees);

        public void SetRotate(float degrees, float px, float py) => Sk = SKMatrix.CreateRotationDegrees(degrees, px, py);

        public bool PostScale(float sx, float sy)
        {
            Sk = Sk.PostConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }

        public bool PreScale(float sx, float sy)
        {
            Sk = Sk.PreConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }

        public void SetScale(float sx, float sy) => Sk = SKMatrix.CreateScale(sx, sy);

        public bool PostTranslate(float dx, float dy)
        {
            Sk = Sk.PostConcat(SKMatrix.CreateTranslation(dx, dy));
            return true;
        }

        public void SetTranslate(float dx, float dy) => Sk = SKMatrix.CreateTranslation(dx, dy);
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string family, TypefaceStyle style)
        {
            Family = family;
            Style = style;
        }

        public string Family { get; }

        public TypefaceStyle Style { get; }

        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;

        public bool IsItalic => (Style & TypefaceStyle.Italic) != 0;

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);

        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);

        public static Typeface SansSerif { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

        public static Typeface Serif { get; } = new Typeface("serif", TypefaceStyle.Normal);

        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);

        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family ?? "sans-serif", style);

        public static Typeface DefaultFromStyle(TypefaceStyle style) => new Typeface("sans-serif", style);

        /// <summary>
        /// No font is loaded in this stub, unlike Android, which reads the font file. The path only
        /// becomes the family name, so Paint.SetTypeface asks Skia for a family called by that
        /// path.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);

        public static Typeface CreateFromFile(string path) => new Typeface(path, TypefaceStyle.Normal);
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
        UnderlineText = 8,
        StrikeThruText = 16,
        FakeBoldText = 32,
    }

    public class Paint : Java.Lang.Object
    {
        internal readonly SKPaint Sk = new SKPaint { Color = SKColors.Black, IsAntialias = false };
        Color _color = Color.Black;
        Typeface _typeface;

        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        public Paint(Paint paint)
        {
            // Only colour, stroke width, style, text size and antialiasing are copied. The
            // typeface, text alignment, stroke cap and join start at their defaults, unlike
            // Android, which copies every setting.
            Color = paint.Color;
            StrokeWidth = paint.StrokeWidth;
            SetStyle(paint.GetStyle());
            TextSize = paint.TextSize;
            AntiAlias = paint.AntiAlias;
        }

        public PaintFlags Flags
        {
            // Only the AntiAlias bit is kept. Dither, FilterBitmap and the text flags are dropped,
            // and reading Flags never returns them.
            get => AntiAlias ? PaintFlags.AntiAlias : 0;
            set => AntiAlias = (value & PaintFlags.AntiAlias) != 0;
        }

        public Color Color
        {
            get => _color;
            set
            {
                _color = value;
                Sk.Color = value.ToSk();
            }
        }

        public int Alpha
        {
            get => _color.A;
            set => Color = new Color(_color.R, _color.G, _color.B, (byte)value);
        }

        public bool AntiAlias
        {
            get => Sk.IsAntialias;
            set => Sk.IsAntialias = value;
        }

        /// <summary>
        /// Dither, FilterBitmap and PathEffect are stored but never reach the Skia paint, so
        /// drawing ignores them.
        /// </summary>
        public bool Dither { get; set; }

        public bool FilterBitmap { get; set; }

        public float StrokeWidth
        {
            get => Sk.StrokeWidth;
            set => Sk.StrokeWidth = value;
        }

        public float TextSize
        {
            get => Sk.TextSize;
            set => Sk.TextSize = value;
        }

        public Cap StrokeCap
        {
            get => Sk.StrokeCap == SKStrokeCap.Round ? Cap.Round : Sk.StrokeCap == SKStrokeCap.Square ? Cap.Square : Cap.Butt;
            set => Sk.StrokeCap = value == Cap.Round ? SKStrokeCap.Round : value == Cap.Square ? SKStrokeCap.Square : SKStrokeCap.Butt;
        }

        public Join StrokeJoin
        {
            get => Sk.StrokeJoin == SKStrokeJoin.Round ? Join.Round : Sk.StrokeJoin == SKStrokeJoin.Bevel ? Join.Bevel : Join.Miter;
            set => Sk.StrokeJoin = value == Join.Round ? SKStrokeJoin.Round : value == Join.Bevel ? SKStrokeJoin.Bevel : SKStrokeJoin.Miter;
        }

        public Align TextAlign
        {
            get => Sk.TextAlign == SKTextAlign.Center ? Align.Center : Sk.TextAlign == SKTextAlign.Right ? Align.Right : Align.Left;
            set => Sk.TextAlign = value == Align.Center ? SKTextAlign.Center : value == Align.Right ? SKTextAlign.Right : SKTextAlign.Left;
        }

        public Typeface Typeface => _typeface;

        public Typeface SetTypeface(Typeface typeface)
        {
            _typeface = typeface;
            if (typeface != null)
            {
                Sk.Typeface = SKTypeface.FromFamilyName(typeface.Family, typeface.IsBold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, typeface.IsItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
            }
            return typeface;
        }

        Style _style = Style.Fill;

        public Style GetStyle() => _style;

        public void SetStyle(Style style)
        {
            _style = style;
            Sk.Style = style == Style.Stroke ? SKPaintStyle.Stroke : style == Style.FillAndStroke ? SKPaintStyle.StrokeAndFill : SKPaintStyle.Fill;
        }

        public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);

        public float MeasureText(string text) => Sk.MeasureText(text ?? string.Empty);

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            var rect = new SKRect();
            Sk.MeasureText(text.Substring(start, end - start), ref rect);
            bounds.Set((int)rect.Left, (int)rect.Top, (int)Math.Ceiling(rect.Right), (int)Math.Ceiling(rect.Bottom));
        }

        public FontMetrics GetFontMetrics()
        {
            var metrics = Sk.FontMetrics;
            return new FontMetrics { Ascent = metrics.Ascent, Descent = metrics.Descent, Top = metrics.Top, Bottom = metrics.Bottom, Leading = metrics.Leading };
        }

        public PathEffect PathEffect { get; set; }

        /// <summary>
        /// The shadow is ignored here, unlike Android, which draws it under text.
        /// </summary>
        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor)
        {
        }

        /// <summary>
        /// The transfer mode is returned but never applied to drawing, unlike Android.
        /// </summary>
        public Xfermode SetXfermode(Xfermode xfermode) => xfermode;

        public class FontMetrics : Java.Lang.Object
        {
            public float Ascent;
            public float Bottom;
            public float Descent;
            public float Leading;
            public float Top;
        }

        public enum Style
        {
            Fill = 0,
            Stroke = 1,
            FillAndStroke = 2,
        }

        public enum Cap
        {
            Butt = 0,
            Round = 1,
            Square = 2,
        }

        public enum Join
        {
            Miter = 0,
            Round = 1,
            Bevel = 2,
        }

        public enum Align
        {
            Left = 0,
            Center = 1,
            Right = 2,
        }
    }

    public class PathEffect : Java.Lang.Object
    {
    }

    public class DashPathEffect : PathEffect
    {
        /// <summary>
        /// The dash intervals and phase are discarded, so a dash effect changes nothing.
        /// </summary>
        public DashPathEffect(float[] intervals, float phase)
        {
        }
    }

    public class Xfermode : Java.Lang.Object
    {
    }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode)
        {
        }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            readonly string _name;

            Mode(string name)
            {
                _name = name;
            }

            public static Mode SrcIn { get; } = new Mode("SRC_IN");

            public static Mode SrcAtop { get; } = new Mode("SRC_ATOP");

            public static Mode SrcOver { get; } = new Mode("SRC_OVER");

            public static Mode Clear { get; } = new Mode("CLEAR");

            public static Mode Multiply { get; } = new Mode("MULTIPLY");

            public static Mode Src { get; } = new Mode("SRC");

            public override string ToString() => _name;
        }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        /// <summary>
        /// The colour and mode are discarded, so this filter has no effect on drawing.
        /// </summary>
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class Path : Java.Lang.Object
    {
        internal readonly SKPath Sk = new SKPath();

        public Path()
        {
        }

        public Path(Path src)
        {
            Sk.AddPath(src.Sk);
        }

        public bool IsEmpty => Sk.IsEmpty;

        public void MoveTo(float x, float y) => Sk.MoveTo(x, y);

        public void LineTo(float x, float y) => Sk.LineTo(x, y);

        public void QuadTo(float x1, float y1, float x2, float y2) => Sk.QuadTo(x1, y1, x2, y2);

        public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) => Sk.CubicTo(x1, y1, x2, y2, x3, y3);

        public void Close() => Sk.Close();

        public void Reset() => Sk.Reset();

        public void Rewind() => Sk.Rewind();

        public void AddPath(Path src) => Sk.AddPath(src.Sk);

        /// <summary>
        /// The direction is ignored for circles and rectangles, unlike Android, so winding-based
        /// fills of combined shapes can differ.
        /// </summary>
        public void AddCircle(float x, float y, float radius, Direction dir) => Sk.AddCircle(x, y, radius);

        public void AddRect(float left, float top, float right, float bottom, Direction dir) => Sk.AddRect(new SKRect(left, top, right, bottom));

        public void ComputeBounds(RectF bounds, bool exact)
        {
            var rect = Sk.Bounds;
            bounds.Set(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public void Transform(Matrix matrix) => Sk.Transform(matrix.Sk);

        public enum Direction
        {
            Cw = 0,
            Ccw = 1,
        }
    }

    /// <summary>Draws into a bitmap.</summary>
    public class Canvas : Java.Lang.Object
    {
        SKCanvas _sk;
        Bitmap _bitmap;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            SetBitmap(bitmap);
        }

        public int Width => _bitmap?.Width ?? 0;

        public int Height => _bitmap?.Height ?? 0;

        public void SetBitmap(Bitmap bitmap)
        {
            _sk?.Dispose();
            _bitmap = bitmap;
            _sk = bitmap == null ? null : new SKCanvas(bitmap.Sk);
        }

        SKCanvas Sk => _sk ?? throw new Java.Lang.IllegalStateException("Canvas has no bitmap");

        /// <summary>
        /// Uses Clear, which replaces pixels instead of blending. A half-transparent colour
        /// therefore overwrites the content, where Android's drawColor blends with source-over.
        /// </summary>
        public void DrawColor(Color color) => Sk.Clear(color.ToSk());

        public void DrawColor(Color color, PorterDuff.Mode mode)
        {
            // Only the Clear mode is told apart. Every other mode replaces the pixels with the
            // colour, like the one-argument overload.
            if (mode == PorterDuff.Mode.Clear)
            {
                Sk.Clear(SKColors.Transparent);
            }
            else
            {
                Sk.Clear(color.ToSk());
            }
        }

        public void DrawRGB(int r, int g, int b) => Sk.Clear(new SKColor((byte)r, (byte)g, (byte)b));

        public void DrawARGB(int a, int r, int g, int b) => Sk.Clear(new SKColor((byte)r, (byte)g, (byte)b, (byte)a));

        public void DrawPath(Path path, Paint paint) => Sk.DrawPath(path.Sk, paint.Sk);

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Sk.DrawLine(startX, startY, stopX, stopY, paint.Sk);

        public void DrawPoint(float x, float y, Paint paint) => Sk.DrawPoint(x, y, paint.Sk);

        public void DrawCircle(float cx, float cy, float radius, Paint paint) => Sk.DrawCircle(cx, cy, radius, paint.Sk);

        public void DrawRect(float left, float top, float right, float bottom, Paint paint) => Sk.DrawRect(new SKRect(left, top, right, bottom), paint.Sk);

        public void DrawRect(Rect r, Paint paint) => Sk.DrawRect(new SKRect(r.Left, r.Top, r.Right, r.Bottom), paint.Sk);

        public void DrawRect(RectF rect, Paint paint) => Sk.DrawRect(rect.ToSk(), paint.Sk);

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => Sk.DrawRoundRect(rect.ToSk(), rx, ry, paint.Sk);

        public void DrawOval(RectF oval, Paint paint) => Sk.DrawOval(oval.ToSk(), paint.Sk);

        public void DrawText(string text, float x, float y, Paint paint) => Sk.DrawText(text ?? string.Empty, x, y, paint.Sk);

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => Sk.DrawBitmap(bitmap.Sk, left, top, paint?.Sk);

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            var source = src == null ? new SKRect(0, 0, bitmap.Width, bitmap.Height) : new SKRect(src.Left, src.Top, src.Right, src.Bottom);
            Sk.DrawBitmap(bitmap.Sk, source, new SKRect(dst.Left, dst.Top, dst.Right, dst.Bottom), paint?.Sk);
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
        {
            var source = src == null ? new SKRect(0, 0, bitmap.Width, bitmap.Height) : new SKRect(src.Left, src.Top, src.Right, src.Bottom);
            Sk.DrawBitmap(bitmap.Sk, source, dst.ToSk(), paint?.Sk);
        }

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
            Sk.Save();
            Sk.Concat(ref matrix.Sk);
            Sk.DrawBitmap(bitmap.Sk, 0, 0, paint?.Sk);
            Sk.Restore();
        }

        public int Save() => Sk.Save();

        public void Restore() => Sk.Restore();

        public void Translate(float dx, float dy) => Sk.Translate(dx, dy);

        public void Rotate(float degrees) => Sk.RotateDegrees(degrees);

        public void Rotate(float degrees, float px, float py) => Sk.RotateDegrees(degrees, px, py);

        public void Scale(float sx, float sy) => Sk.Scale(sx, sy);

        /// <summary>
        /// Always returns true, unlike Android, which returns false when the resulting clip is
        /// empty. Both overloads do the same.
        /// </summary>
        public bool ClipRect(Rect rect)
        {
            Sk.ClipRect(new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom));
            return true;
        }

        public bool ClipRect(float left, float top, float right, float bottom)
        {
            Sk.ClipRect(new SKRect(left, top, right, bottom));
            return true;
        }
    }
}
