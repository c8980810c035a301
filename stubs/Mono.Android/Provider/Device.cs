// Stand-in for Mono.Android written for this project: the device's settings, battery, tones,
// media store and EXIF data. Values the device would report come from what the host example sets.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionDateSettings = "android.settings.DATE_SETTINGS";
        public const string ActionManageWriteSettings = "android.settings.action.MANAGE_WRITE_SETTINGS";

        static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        static string Read(string table, string name)
        {
            lock (_values)
            {
                string value;
                return _values.TryGetValue(table + "/" + name, out value) ? value : null;
            }
        }

        static void Write(string table, string name, string value)
        {
            lock (_values)
            {
                _values[table + "/" + name] = value;
            }
        }

        /// <summary>
        /// Always true in this stub, whereas Android reports whether the app holds the permission
        /// to draw overlays.
        /// </summary>
        public static bool CanDrawOverlays(Context context) => true;

        public static class System
        {
            public const string ScreenBrightness = "screen_brightness";
            public const string ScreenBrightnessMode = "screen_brightness_mode";
            public const string ScreenOffTimeout = "screen_off_timeout";
            public const string AccelerometerRotation = "accelerometer_rotation";
            public const string FontScale = "font_scale";
            public const int ScreenBrightnessModeManual = 0;
            public const int ScreenBrightnessModeAutomatic = 1;

            /// <summary>
            /// Always true in this stub, whereas Android answers whether the app may modify system
            /// settings.
            /// </summary>
            public static bool CanWrite(Context context) => true;

            /// <summary>
            /// The resolver argument is ignored. Values are kept as invariant-culture strings in
            /// one process-wide dictionary, and every put reports success.
            /// </summary>
            public static bool PutInt(ContentResolver cr, string name, int value)
            {
                Write("system", name, value.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                return true;
            }

            public static bool PutFloat(ContentResolver cr, string name, float value)
            {
                Write("system", name, value.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                return true;
            }

            public static bool PutString(ContentResolver resolver, string name, string value)
            {
                Write("system", name, value);
                return true;
            }

            public static int GetInt(ContentResolver cr, string name)
            {
                var value = Read("system", name);
                if (value == null)
                {
                    throw new SettingNotFoundException(name);
                }
                return int.Parse(value, global::System.Globalization.CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// A stored value that is not an integer makes int.Parse throw FormatException here,
            /// whereas Android returns def for an unparsable value.
            /// </summary>
            public static int GetInt(ContentResolver cr, string name, int def)
            {
                var value = Read("system", name);
                return value == null ? def : int.Parse(value, global::System.Globalization.CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// An unparsable stored value throws here instead of yielding def as on Android.
            /// </summary>
            public static float GetFloat(ContentResolver cr, string name, float def)
            {
                var value = Read("system", name);
                return value == null ? def : float.Parse(value, global::System.Globalization.CultureInfo.InvariantCulture);
            }

            public static string GetString(ContentResolver resolver, string name) => Read("system", name);
        }

        public static class Secure
        {
            public const string AndroidId = "android_id";
            public const string LocationMode = "location_mode";
            public const string LocationProvidersAllowed = "location_providers_allowed";

            /// <summary>The secure settings; android_id is a stable id kept in the app's data folder unless the host example sets one.</summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                var value = Read("secure", name);
                if (value == null && name == AndroidId)
                {
                    var path = global::System.IO.Path.Combine(Android.App.ActivityThread.Current.DataDirectory, "android_id");
                    if (!global::System.IO.File.Exists(path))
                    {
                        global::System.IO.File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
                    }
                    value = global::System.IO.File.ReadAllText(path).Trim();
                }
                return value;
            }

            /// <summary>
            /// Always stores the value and returns true, with no check of the permission Android
            /// demands for writing secure settings.
            /// </summary>
            public static bool PutString(ContentResolver resolver, string name, string value)
            {
                Write("secure", name, value);
                return true;
            }

            public static int GetInt(ContentResolver cr, string name, int def)
            {
                var value = Read("secure", name);
                return value == null ? def : int.Parse(value, global::System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public class SettingNotFoundException : Java.Lang.Exception
        {
            public SettingNotFoundException(string msg) : base(msg)
            {
            }
        }
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

                /// <summary>
                /// Inserts nothing and returns imagePath unchanged, whereas Android returns the URL
                /// of the new media entry.
                /// </summary>
                public static string InsertImage(ContentResolver cr, string imagePath, string name, string description) => imagePath;
            }
        }
    }
}

namespace Android.OS
{
    public static class BatteryManager
    {
        public const string ExtraLevel = "level";
        public const string ExtraScale = "scale";
        public const string ExtraStatus = "status";
        public const string ExtraPlugged = "plugged";
        public const string ExtraTemperature = "temperature";
        public const string ExtraVoltage = "voltage";
    }
}

namespace Android.Media
{
    /// <summary>
    /// Audio streams (android.media.AudioManager.STREAM_*). Not named Stream here: the project's
    /// first files use System.IO.Stream beside "using Android.Media;".
    /// </summary>
    public enum AudioStream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5,
        Dtmf = 8,
    }

    public enum Tone
    {
        PropBeep = 24,
        PropAck = 25,
        PropNack = 26,
        PropPrompt = 27,
        PropBeep2 = 28,
    }

    /// <summary>Plays tones: each is recorded for the host example.</summary>
    public class ToneGenerator : Java.Lang.Object
    {
        public const int MaxVolume = 100;

        readonly AudioStream _stream;

        /// <summary>
        /// volume is ignored in this stub.
        /// </summary>
        public ToneGenerator(AudioStream streamType, int volume)
        {
            _stream = streamType;
        }

        public bool StartTone(Tone toneType, int durationMs)
        {
            // No sound is played; the tone is only recorded.
            Android.App.ActivityThread.Current.Record("tone", _stream.ToString(), toneType + " " + durationMs + " ms");
            return true;
        }

        public bool StartTone(Tone toneType) => StartTone(toneType, -1);

        /// <summary>
        /// StopTone and Release do nothing in this stub.
        /// </summary>
        public void StopTone()
        {
        }

        public void Release()
        {
        }
    }

    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8,
    }

    /// <summary>EXIF tags of a JPEG file: the orientation tag is read from and written to the file.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public const string TagDatetime = "DateTime";
        public const string TagGpsLatitude = "GPSLatitude";
        public const string TagGpsLongitude = "GPSLongitude";
        public const string TagImageWidth = "ImageWidth";
        public const string TagImageLength = "ImageLength";
        public const int OrientationUndefined = 0;
        public const int OrientationNormal = 1;
        public const int OrientationFlipHorizontal = 2;
        public const int OrientationRotate180 = 3;
        public const int OrientationFlipVertical = 4;
        public const int OrientationTranspose = 5;
        public const int OrientationRotate90 = 6;
        public const int OrientationTransverse = 7;
        public const int OrientationRotate270 = 8;

        readonly string _path;
        readonly Dictionary<string, string> _attributes = new Dictionary<string, string>();

        /// <summary>
        /// Only the Orientation tag is read from the file. Every other tag gives null unless
        /// SetAttribute set it, unlike Android, which reads all tags.
        /// </summary>
        public ExifInterface(string filename)
        {
            _path = filename;
            var orientation = ReadOrientation(filename);
            if (orientation.HasValue)
            {
                _attributes[TagOrientation] = orientation.Value.ToString();
            }
        }

        /// <summary>
        /// No path is kept for a stream, so SaveAttributes on this instance writes nothing.
        /// </summary>
        public ExifInterface(global::System.IO.Stream inputStream)
        {
            var memory = new global::System.IO.MemoryStream();
            inputStream.CopyTo(memory);
            var orientation = ReadOrientation(memory.ToArray());
            if (orientation.HasValue)
            {
                _attributes[TagOrientation] = orientation.Value.ToString();
            }
        }

        static int? ReadOrientation(string path)
        {
            if (path == null || !global::System.IO.File.Exists(path))
            {
                return null;
            }
            return ReadOrientation(global::System.IO.File.ReadAllBytes(path));
        }

        /// <summary>Finds the Orientation tag (0x0112) in the APP1 Exif block of a JPEG.</summary>
        static int? ReadOrientation(byte[] data)
        {
            var offset = FindOrientationOffset(data, out var littleEndian);
            if (offset < 0)
            {
                return null;
            }
            return littleEndian ? data[offset] | (data[offset + 1] << 8) : (data[offset] << 8) | data[offset + 1];
        }

        static int FindOrientationOffset(byte[] data, out bool littleEndian)
        {
            littleEndian = false;
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return -1;
            }
            var pos = 2;
            while (pos + 4 < data.Length && data[pos] == 0xFF)
            {
                var marker = data[pos + 1];
                var length = (data[pos + 2] << 8) | data[pos + 3];
                if (marker == 0xE1 && pos + 10 < data.Length && data[pos + 4] == 'E' && data[pos + 5] == 'x' && data[pos + 6] == 'i' && data[pos + 7] == 'f')
                {
                    var tiff = pos + 10;
                    littleEndian = data[tiff] == 'I';
                    var le = littleEndian;
                    Func<int, int> u16 = i => le ? data[i] | (data[i + 1] << 8) : (data[i] << 8) | data[i + 1];
                    Func<int, int> u32 = i => le ? data[i] | (data[i + 1] << 8) | (data[i + 2] << 16) | (data[i + 3] << 24) : (data[i] << 24) | (data[i + 1] << 16) | (data[i + 2] << 8) | data[i + 3];
                    var ifd = tiff + u32(tiff + 4);
                    var count = u16(ifd);
                    for (var i = 0; i < count; i++)
                    {
                        var entry = ifd + 2 + i * 12;
                        if (entry + 12 > data.Length)
                        {
                            break;
                        }
                        if (u16(entry) == 0x0112)
                        {
                            return entry + 8;
                        }
                    }
                    return -1;
                }
                if (marker == 0xDA)
                {
                    break;
                }
                pos += 2 + length;
            }
            return -1;
        }

        public string GetAttribute(string tag)
        {
            string value;
            return _attributes.TryGetValue(tag, out value) ? value : null;
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            int value;
            return int.TryParse(GetAttribute(tag), out value) ? value : defaultValue;
        }

        public double GetAttributeDouble(string tag, double defaultValue)
        {
            double value;
            return double.TryParse(GetAttribute(tag), global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public void SetAttribute(string tag, string value) => _attributes[tag] = value;

        /// <summary>Writes the orientation back into the file when the file has the tag.</summary>
        public void SaveAttributes()
        {
            // Only the orientation value is written back; other tags set through SetAttribute are
            // not saved, unlike Android, which writes all attributes.
            if (_path == null || !global::System.IO.File.Exists(_path) || !_attributes.ContainsKey(TagOrientation))
            {
                return;
            }
            var data = global::System.IO.File.ReadAllBytes(_path);
            var offset = FindOrientationOffset(data, out var littleEndian);
            if (offset < 0)
            {
                return;
            }
            var orientation = GetAttributeInt(TagOrientation, 0);
            data[offset] = (byte)(littleEndian ? orientation & 0xFF : orientation >> 8);
            data[offset + 1] = (byte)(littleEndian ? orientation >> 8 : orientation & 0xFF);
            global::System.IO.File.WriteAllBytes(_path, data);
        }
    }

    public class MediaScannerConnection : Java.Lang.Object
    {
        /// <summary>
        /// Scans nothing and never calls the callback, whereas Android scans the files and reports
        /// each one through OnScanCompleted.
        /// </summary>
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
        }

        public interface IOnScanCompletedListener : IJavaObject
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }
    }

    public class AudioManager : Java.Lang.Object
    {
        /// <summary>
        /// Always 7 for every stream here, not the device's current volume.
        /// </summary>
        public int GetStreamVolume(AudioStream streamType) => 7;

        /// <summary>
        /// Always 15 for every stream here.
        /// </summary>
        public int GetStreamMaxVolume(AudioStream streamType) => 15;

        /// <summary>
        /// Ignored in this stub, so GetStreamVolume still reports the same value afterwards.
        /// </summary>
        public void SetStreamVolume(AudioStream streamType, int index, VolumeNotificationFlags flags)
        {
        }
    }

    [Flags]
    public enum VolumeNotificationFlags
    {
        None = 0,
        ShowUi = 1,
        PlaySound = 4,
    }
}
