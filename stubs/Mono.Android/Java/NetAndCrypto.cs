// Stand-in for Mono.Android written for this project: java.net URLs, java.security and
// javax.crypto MACs over .NET's own classes, gesture detection, text spans, and the few types of
// android.telephony, android.telecom, android.webkit and android.app.assist the app names.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Java.Net
{
    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message)
        {
        }
    }

    public class URISyntaxException : Java.Lang.Exception
    {
        public URISyntaxException(string input, string reason) : base(reason + ": " + input)
        {
        }
    }

    /// <summary>A URL split into its parts as java.net.URL does.</summary>
    public class URL : Java.Lang.Object
    {
        readonly Uri _uri;

        public URL(string spec)
        {
            // Any scheme .NET can parse as absolute is accepted, unlike java.net.URL, which throws
            // MalformedURLException for a protocol it has no handler for.
            if (!Uri.TryCreate(spec, UriKind.Absolute, out _uri) || string.IsNullOrEmpty(_uri.Scheme))
            {
                throw new MalformedURLException("no protocol: " + spec);
            }
        }

        internal URL(Uri uri)
        {
            _uri = uri;
        }

        public string Protocol => _uri.Scheme;

        public string Host => _uri.Host;

        public int Port => _uri.IsDefaultPort ? -1 : _uri.Port;

        public string Path => _uri.AbsolutePath;

        public string Query => _uri.Query.Length > 1 ? _uri.Query.Substring(1) : null;

        public string Ref => _uri.Fragment.Length > 1 ? _uri.Fragment.Substring(1) : null;

        public string UserInfo => string.IsNullOrEmpty(_uri.UserInfo) ? null : _uri.UserInfo;

        public string File => _uri.PathAndQuery;

        public string Authority => _uri.Authority;

        public override string ToString() => _uri.OriginalString;
    }

    /// <summary>A URI built from its parts, quoting what must be quoted, as java.net.URI does.</summary>
    public class URI : Java.Lang.Object
    {
        readonly Uri _uri;

        public URI(string str)
        {
            // Parsing uses .NET's Uri, which is more lenient than java.net.URI's parser, so some
            // strings Java rejects may pass here.
            if (!Uri.TryCreate(str, UriKind.RelativeOrAbsolute, out _uri))
            {
                throw new URISyntaxException(str, "Illegal character");
            }
        }

        public URI(string scheme, string userInfo, string host, int port, string path, string query, string fragment)
        {
            var builder = new UriBuilder(scheme, host, port)
            {
                Path = path ?? string.Empty,
                Query = query ?? string.Empty,
                Fragment = fragment ?? string.Empty,
            };
            if (!string.IsNullOrEmpty(userInfo))
            {
                var colon = userInfo.IndexOf(':');
                builder.UserName = colon < 0 ? userInfo : userInfo.Substring(0, colon);
                builder.Password = colon < 0 ? string.Empty : userInfo.Substring(colon + 1);
            }
            _uri = builder.Uri;
        }

        public URL ToURL()
        {
            if (!_uri.IsAbsoluteUri)
            {
                throw new Java.Lang.IllegalArgumentException("URI is not absolute");
            }
            return new URL(_uri);
        }

        public override string ToString() => _uri.IsAbsoluteUri ? _uri.AbsoluteUri : _uri.OriginalString;
    }
}

namespace Java.Security
{
    public class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException(string message) : base(message)
        {
        }
    }

    public class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException(string message) : base(message)
        {
        }
    }

    public class InvalidKeyException : GeneralSecurityException
    {
        public InvalidKeyException(string message) : base(message)
        {
        }
    }

    public interface IKey : IJavaObject
    {
        string Algorithm { get; }

        byte[] GetEncoded();
    }

    /// <summary>Message digests (MD5, SHA-1, SHA-256) over .NET.</summary>
    public class MessageDigest : Java.Lang.Object
    {
        readonly System.Security.Cryptography.HashAlgorithm _hash;
        readonly List<byte> _data = new List<byte>();

        MessageDigest(System.Security.Cryptography.HashAlgorithm hash)
        {
            _hash = hash;
        }

        public static MessageDigest GetInstance(string algorithm)
        {
            switch (algorithm.ToUpperInvariant().Replace("-", string.Empty))
            {
                case "MD5": return new MessageDigest(System.Security.Cryptography.MD5.Create());
                case "SHA1": return new MessageDigest(System.Security.Cryptography.SHA1.Create());
                case "SHA256": return new MessageDigest(System.Security.Cryptography.SHA256.Create());
                // Only these three are known here; other names Android supports, such as SHA-512,
                // throw NoSuchAlgorithmException.
                default: throw new NoSuchAlgorithmException(algorithm + " MessageDigest not available");
            }
        }

        public void Update(byte[] input) => _data.AddRange(input);

        public byte[] Digest()
        {
            var result = _hash.ComputeHash(_data.ToArray());
            _data.Clear();
            return result;
        }

        public byte[] Digest(byte[] input)
        {
            Update(input);
            return Digest();
        }
    }
}

namespace Javax.Crypto
{
    public interface ISecretKey : Java.Security.IKey
    {
    }

    /// <summary>A message authentication code (HmacSHA1, HmacSHA256, HmacMD5) over .NET.</summary>
    public class Mac : Java.Lang.Object
    {
        readonly string _algorithm;
        System.Security.Cryptography.HMAC _hmac;
        readonly List<byte> _data = new List<byte>();

        Mac(string algorithm)
        {
            _algorithm = algorithm;
        }

        public string Algorithm => _algorithm;

        public static Mac GetInstance(string algorithm)
        {
            switch (algorithm.ToUpperInvariant())
            {
                case "HMACSHA1":
                case "HMACSHA256":
                case "HMACMD5":
                    return new Mac(algorithm);
                default:
                    // Only three HMACs are known here; others Android offers, such as HmacSHA512,
                    // throw NoSuchAlgorithmException.
                    throw new Java.Security.NoSuchAlgorithmException("Algorithm " + algorithm + " not available");
            }
        }

        public void Init(Java.Security.IKey key)
        {
            var bytes = key.GetEncoded();
            switch (_algorithm.ToUpperInvariant())
            {
                case "HMACSHA1":
                    _hmac = new System.Security.Cryptography.HMACSHA1(bytes);
                    break;
                case "HMACSHA256":
                    _hmac = new System.Security.Cryptography.HMACSHA256(bytes);
                    break;
                default:
                    _hmac = new System.Security.Cryptography.HMACMD5(bytes);
                    break;
            }
            _data.Clear();
        }

        /// <summary>
        /// Data is buffered even before Init, unlike Java, which throws IllegalStateException; Init
        /// then discards it.
        /// </summary>
        public void Update(byte[] input) => _data.AddRange(input);

        public byte[] DoFinal()
        {
            if (_hmac == null)
            {
                throw new Java.Lang.IllegalStateException("MAC not initialized");
            }
            var result = _hmac.ComputeHash(_data.ToArray());
            _data.Clear();
            return result;
        }

        public byte[] DoFinal(byte[] input)
        {
            Update(input);
            return DoFinal();
        }
    }
}

namespace Javax.Crypto.Spec
{
    public class SecretKeySpec : Java.Lang.Object, Javax.Crypto.ISecretKey
    {
        readonly byte[] _key;

        public SecretKeySpec(byte[] key, string algorithm)
        {
            if (key == null || key.Length == 0)
            {
                throw new Java.Lang.IllegalArgumentException("Empty key");
            }
            _key = (byte[])key.Clone();
            Algorithm = algorithm;
        }

        public string Algorithm { get; }

        public byte[] GetEncoded() => (byte[])_key.Clone();
    }
}

namespace Android.Views
{
    /// <summary>Detects taps, double taps and long presses from the touch events it is given.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        const long DoubleTapTimeout = 300;
        readonly IOnGestureListener _listener;
        MotionEvent _down;
        MotionEvent _lastUp;

        public GestureDetector(IOnGestureListener listener)
        {
            _listener = listener;
        }

        public GestureDetector(Context context, IOnGestureListener listener) : this(listener)
        {
        }

        /// <summary>
        /// Only Down and Up are handled: no long press, scroll, fling, show press or confirmed
        /// single tap is ever reported, unlike Android's GestureDetector.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _down = e;
                    return _listener.OnDown(e);
                case MotionEventActions.Up:
                    var handled = false;
                    // A double tap is two Up events at most 300 ms apart, with no distance check,
                    // and OnDoubleTap gets the second Up, while Android times from the first up to
                    // the second down and reports the double tap on that down; the second tap here
                    // gets no OnSingleTapUp.
                    if (_lastUp != null && e.EventTime - _lastUp.EventTime <= DoubleTapTimeout && _listener is IOnDoubleTapListener doubleTap)
                    {
                        handled = doubleTap.OnDoubleTap(e);
                        _lastUp = null;
                    }
                    else
                    {
                        handled = _listener.OnSingleTapUp(e);
                        _lastUp = e;
                    }
                    return handled;
                default:
                    return false;
            }
        }

        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            void OnLongPress(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            void OnShowPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);
        }

        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);

            bool OnDoubleTapEvent(MotionEvent e);

            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

            public virtual void OnLongPress(MotionEvent e)
            {
            }

            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

            public virtual void OnShowPress(MotionEvent e)
            {
            }

            public virtual bool OnSingleTapUp(MotionEvent e) => false;

            public virtual bool OnDoubleTap(MotionEvent e) => false;

            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;

            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    public class TextAppearanceSpan : CharacterStyle
    {
        public TextAppearanceSpan(Context context, int appearance)
        {
            Appearance = appearance;
        }

        public int Appearance { get; }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Android.Graphics.Color color)
        {
            ForegroundColor = color;
        }

        public Android.Graphics.Color ForegroundColor { get; }
    }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style)
        {
            Style = style;
        }

        public Android.Graphics.TypefaceStyle Style { get; }
    }
}

namespace Android.Telephony
{
    /// <summary>The phone's telephony service: its call state, which the host sets, told to the listeners.</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        private readonly List<PhoneStateListener> _callStateListeners = new List<PhoneStateListener>();

        /// <summary>
        /// A fixed, settable default instead of the registered carrier's name that Android reports.
        /// </summary>
        public string NetworkOperatorName { get; set; } = "StandIn";

        public CallState CallState { get; private set; }

        /// <summary>A listener of the call state is told the state at once, and each change after.</summary>
        public void Listen(PhoneStateListener listener, PhoneStateListenerFlags events)
        {
            lock (_callStateListeners)
            {
                _callStateListeners.Remove(listener);
                if ((events & PhoneStateListenerFlags.CallState) == 0)
                {
                    return;
                }
                _callStateListeners.Add(listener);
            }
            listener.OnCallStateChanged(CallState, string.Empty);
        }

        /// <summary>The host: the phone's call begins (Offhook) or ends (Idle).</summary>
        public void SetHostCallState(CallState state, string phoneNumber = "")
        {
            CallState = state;
            List<PhoneStateListener> listeners;
            lock (_callStateListeners)
            {
                listeners = new List<PhoneStateListener>(_callStateListeners);
            }
            foreach (var listener in listeners)
            {
                listener.OnCallStateChanged(state, phoneNumber);
            }
        }
    }

    public class PhoneStateListener : Java.Lang.Object
    {
        public virtual void OnCallStateChanged([GeneratedEnum] CallState state, string phoneNumber)
        {
        }
    }

    public enum CallState
    {
        Idle = 0,
        Ringing = 1,
        Offhook = 2
    }

    [Flags]
    public enum PhoneStateListenerFlags
    {
        None = 0,
        CallState = 32
    }
}

namespace Android.Telecom
{
    /// <summary>The phone's telecom service (the app names the namespace only).</summary>
    public class TelecomManager : Java.Lang.Object
    {
    }
}

namespace Android.Webkit
{
    /// <summary>MIME types by file extension.</summary>
    public class MimeTypeMap : Java.Lang.Object
    {
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension)
        {
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case "jpg":
                case "jpeg": return "image/jpeg";
                case "png": return "image/png";
                case "pdf": return "application/pdf";
                case "txt": return "text/plain";
                // Only these five extensions are known; any other gives null, where Android's
                // table covers many more types.
                default: return null;
            }
        }
    }
}

namespace Android.App.Assist
{
    /// <summary>Content an activity offers the assistant (the app names the namespace only).</summary>
    public class AssistContent : Java.Lang.Object
    {
        public Android.Net.Uri WebUri { get; set; }
    }
}
