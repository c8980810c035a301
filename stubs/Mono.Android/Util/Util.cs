// Stand-in for Mono.Android written for this project: android.util (the log writes to the
// console and keeps its lines for the host example; attribute sets hold name/value pairs).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }

    public static class Log
    {
        static readonly List<string> _lines = new List<string>();

        /// <summary>The lines logged so far.</summary>
        public static IReadOnlyList<string> Lines
        {
            get
            {
                lock (_lines)
                {
                    return _lines.ToArray();
                }
            }
        }

        /// <summary>Lowest priority written to the console (all lines are kept).</summary>
        public static LogPriority ConsoleLevel { get; set; } = LogPriority.Info;

        static int Write(LogPriority priority, string tag, string msg)
        {
            var line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + priority.ToString()[0] + "/" + tag + ": " + msg;
            lock (_lines)
            {
                _lines.Add(line);
            }
            if (priority >= ConsoleLevel)
            {
                Console.Error.WriteLine(line);
            }
            return line.Length;
        }

        public static int Println(LogPriority priority, string tag, string msg) => Write(priority, tag, msg);

        public static int Verbose(string tag, string msg) => Write(LogPriority.Verbose, tag, msg);

        public static int Verbose(string tag, string format, params object[] args) => Write(LogPriority.Verbose, tag, string.Format(format, args));

        public static int Debug(string tag, string msg) => Write(LogPriority.Debug, tag, msg);

        public static int Debug(string tag, string format, params object[] args) => Write(LogPriority.Debug, tag, string.Format(format, args));

        public static int Info(string tag, string msg) => Write(LogPriority.Info, tag, msg);

        public static int Info(string tag, string format, params object[] args) => Write(LogPriority.Info, tag, string.Format(format, args));

        public static int Warn(string tag, string msg) => Write(LogPriority.Warn, tag, msg);

        public static int Warn(string tag, string format, params object[] args) => Write(LogPriority.Warn, tag, string.Format(format, args));

        public static int Warn(string tag, Java.Lang.Throwable tr) => Write(LogPriority.Warn, tag, tr?.ToString());

        public static int Error(string tag, string msg) => Write(LogPriority.Error, tag, msg);

        public static int Error(string tag, string format, params object[] args) => Write(LogPriority.Error, tag, string.Format(format, args));

        public static int Error(string tag, string msg, Java.Lang.Throwable tr) => Write(LogPriority.Error, tag, msg + "\n" + tr);

        public static int Wtf(string tag, string msg) => Write(LogPriority.Assert, tag, msg);

        /// <summary>
        /// Always true here; Android's default level for a tag is Info, so Verbose and Debug are
        /// normally not loggable there.
        /// </summary>
        public static bool IsLoggable(string tag, LogPriority level) => true;

        public static string GetStackTraceString(Java.Lang.Throwable tr) => tr?.ToString();
    }

    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }

        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        string GetAttributeValue(string namespace_, string name);

        int GetAttributeResourceValue(string namespace_, string attribute, int defaultValue);

        bool GetAttributeBooleanValue(string namespace_, string attribute, bool defaultValue);

        int GetAttributeIntValue(string namespace_, string attribute, int defaultValue);
    }

    /// <summary>The attributes a layout gives a view: name/value pairs.</summary>
    public class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();

        public AttributeSet Add(string name, string value)
        {
            _values.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public int AttributeCount => _values.Count;

        public string GetAttributeName(int index) => _values[index].Key;

        public string GetAttributeValue(int index) => _values[index].Value;

        /// <summary>
        /// The namespace is ignored here: the first attribute with the name matches, whatever its
        /// prefix.
        /// </summary>
        public string GetAttributeValue(string namespace_, string name)
        {
            foreach (var value in _values)
            {
                if (value.Key == name)
                {
                    return value.Value;
                }
            }
            return null;
        }

        /// <summary>A reference such as "@+id/name" or "@layout/name" as the resource id it names (or a number).</summary>
        public int GetAttributeResourceValue(string namespace_, string attribute, int defaultValue)
        {
            var value = GetAttributeValue(namespace_, attribute);
            if (value != null && value.StartsWith("@"))
            {
                // The reference text is looked up by name at call time, unlike Android, where a
                // parsed layout already holds compiled ids; "@+id/name" and "@id/name" resolve
                // alike.
                var id = Android.App.ActivityThread.Current.Resources.GetIdentifier(value.Substring(1).Replace("+", string.Empty), null, null);
                return id == 0 ? defaultValue : id;
            }
            return GetAttributeIntValue(namespace_, attribute, defaultValue);
        }

        public bool GetAttributeBooleanValue(string namespace_, string attribute, bool defaultValue)
        {
            bool result;
            return bool.TryParse(GetAttributeValue(namespace_, attribute), out result) ? result : defaultValue;
        }

        public int GetAttributeIntValue(string namespace_, string attribute, int defaultValue)
        {
            int result;
            return int.TryParse(GetAttributeValue(namespace_, attribute), out result) ? result : defaultValue;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 720;

        public int HeightPixels { get; set; } = 1280;

        public float Density { get; set; } = 2f;

        public float ScaledDensity { get; set; } = 2f;

        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xhigh;

        public float Xdpi { get; set; } = 320f;

        public float Ydpi { get; set; } = 320f;

        /// <summary>
        /// Does nothing here, so the defaults above, or what CopyFrom set, stay; Android resets
        /// every field.
        /// </summary>
        public void SetToDefaults()
        {
        }

        internal void CopyFrom(DisplayMetrics other)
        {
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
            Density = other.Density;
            ScaledDensity = other.ScaledDensity;
            DensityDpi = other.DensityDpi;
            Xdpi = other.Xdpi;
            Ydpi = other.Ydpi;
        }
    }

    public enum DisplayMetricsDensity
    {
        Low = 120,
        Medium = 160,
        High = 240,
        Xhigh = 320,
        Xxhigh = 480,
        Xxxhigh = 640,
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public class TypedValue : Java.Lang.Object
    {
        public int Data;
        public int ResourceId;
        public int Type;

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0,
        NoPadding = 1,
        NoWrap = 2,
        Crlf = 4,
        UrlSafe = 8,
    }

    public static class Base64
    {
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            var text = Convert.ToBase64String(input);
            if ((flags & Base64Flags.UrlSafe) != 0)
            {
                text = text.Replace('+', '-').Replace('/', '_');
            }
            if ((flags & Base64Flags.NoPadding) != 0)
            {
                text = text.TrimEnd('=');
            }
            if ((flags & Base64Flags.NoWrap) == 0)
            {
                var wrapped = new System.Text.StringBuilder();
                for (var i = 0; i < text.Length; i += 76)
                {
                    wrapped.Append(text, i, Math.Min(76, text.Length - i)).Append((flags & Base64Flags.Crlf) != 0 ? "\r\n" : "\n");
                }
                text = wrapped.ToString();
            }
            return text;
        }

        public static byte[] Encode(byte[] input, Base64Flags flags) => System.Text.Encoding.ASCII.GetBytes(EncodeToString(input, flags));

        /// <summary>
        /// The flags are ignored: both the standard and URL-safe alphabets decode, and bad input
        /// throws .NET's FormatException where Android throws IllegalArgumentException. Example: a
        /// six-character string gets two '=' before decoding.
        /// </summary>
        public static byte[] Decode(string str, Base64Flags flags)
        {
            var text = str.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace('-', '+').Replace('_', '/');
            while (text.Length % 4 != 0)
            {
                text += "=";
            }
            return Convert.FromBase64String(text);
        }

        public static byte[] Decode(byte[] input, Base64Flags flags) => Decode(System.Text.Encoding.ASCII.GetString(input), flags);
    }

    public class SparseArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, Java.Lang.Object> _values = new SortedDictionary<int, Java.Lang.Object>();

        public int Size() => _values.Count;

        public void Put(int key, Java.Lang.Object value) => _values[key] = value;

        public Java.Lang.Object Get(int key)
        {
            Java.Lang.Object value;
            _values.TryGetValue(key, out value);
            return value;
        }

        public void Remove(int key) => _values.Remove(key);
    }

    public class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }
}
