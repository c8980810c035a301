// Stand-in for Mono.Android written for this project: java.lang as plain managed classes.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    /// <summary>Base of every Java peer: it has a handle in the stand-in's handle table.</summary>
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        IntPtr _handle;
        readonly bool _managedPeer;

        public Object()
        {
            _managedPeer = true;
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
            {
                SetHandle(handle, transfer);
            }
        }

        /// <summary>
        /// The object's handle. A peer made in managed code gets its handle the first time it is
        /// asked for (then it stays in the handle table); a bound object gets it from its constructor.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero && _managedPeer)
                {
                    _handle = JNIEnv.Add(this);
                }
                return _handle;
            }
        }

        public JniObjectReference PeerReference => new JniObjectReference(Handle);

        public virtual JniPeerMembers JniPeerMembers => null;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual System.Type ThresholdType => GetType();

        public IntPtr JniIdentityHashCode => Handle;

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            _handle = value;
            if (value != IntPtr.Zero && !(JNIEnv.GetManaged(value) is Object))
            {
                // The "Java" object made by a bound constructor gets this wrapper as its peer;
                // what the Java side stored stays reachable through the peer's handle.
                JNIEnv.Bind(value, this);
            }
        }

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            return JNIEnv.GetPeer(handle, typeof(T), transfer) as T;
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            return JNIEnv.GetPeer(handle, typeof(T), transfer) as T;
        }

        public static Object GetObject(IntPtr handle, JniHandleOwnership transfer)
        {
            return JNIEnv.GetManaged(handle) as Object;
        }

        public Class Class => new Class(GetType());

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>Java's finalize(); there is no Java collector here, so it is not called.</summary>
        protected virtual void JavaFinalize()
        {
        }

        /// <summary>
        /// Notify, NotifyAll and both Wait overloads take the lock themselves, so a caller that
        /// does not hold the monitor gets no error, unlike Java, which throws
        /// IllegalMonitorStateException; the monitor here is the .NET lock on this object, not a
        /// Java one.
        /// </summary>
        public void Notify()
        {
            lock (this)
            {
                System.Threading.Monitor.Pulse(this);
            }
        }

        public void NotifyAll()
        {
            lock (this)
            {
                System.Threading.Monitor.PulseAll(this);
            }
        }

        public void Wait()
        {
            lock (this)
            {
                System.Threading.Monitor.Wait(this);
            }
        }

        public void Wait(long millis)
        {
            lock (this)
            {
                System.Threading.Monitor.Wait(this, TimeSpan.FromMilliseconds(millis));
            }
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(long value) => new Long(value);

        public static implicit operator Object(bool value) => new Boolean(value);

        public static implicit operator Object(double value) => new Double(value);

        public static implicit operator Object(float value) => new Float(value);

        public static implicit operator Object(Object[] value) => value == null ? null : new Android.Runtime.JavaObjectWrapper(value);

        public static explicit operator Object[](Object value) => value is Android.Runtime.JavaObjectWrapper wrapper ? wrapper.Instance as Object[] : null;

        public static explicit operator string(Object value) => value?.ToString();

        public static explicit operator int(Object value) => Convert.ToInt32(((IValueHolder)value).Value);

        public static explicit operator long(Object value) => Convert.ToInt64(((IValueHolder)value).Value);

        public static explicit operator bool(Object value) => Convert.ToBoolean(((IValueHolder)value).Value);

        public static explicit operator double(Object value) => Convert.ToDouble(((IValueHolder)value).Value);

        public static explicit operator float(Object value) => Convert.ToSingle(((IValueHolder)value).Value);
    }

    internal interface IValueHolder
    {
        object Value { get; }
    }

    /// <summary>Boxes a managed value, as Java.Lang.Object boxes of Xamarin.Android do.</summary>
    public abstract class Box<T> : Object, IValueHolder, System.IComparable
    {
        protected Box(T value)
        {
            Value = value;
        }

        public T Value { get; }

        object IValueHolder.Value => Value;

        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is Box<T> other && EqualityComparer<T>.Default.Equals(Value, other.Value);

        public override int GetHashCode() => EqualityComparer<T>.Default.GetHashCode(Value);

        public int CompareTo(object obj) => Comparer<T>.Default.Compare(Value, ((Box<T>)obj).Value);
    }

    [Register("java/lang/Integer", DoNotGenerateAcw = true)]
    public sealed class Integer : Box<int>
    {
        public const int MaxValue = int.MaxValue;

        public const int MinValue = int.MinValue;

        public Integer(int value) : base(value)
        {
        }

        public int IntValue() => Value;

        /// <summary>
        /// Bad input throws .NET's FormatException or OverflowException, not Java's
        /// NumberFormatException, and int.Parse allows leading and trailing white space that Java
        /// rejects.
        /// </summary>
        public static int ParseInt(string s) => int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Always a new box, unlike Java, which caches small values (-128 to 127), so two calls
        /// never return the same reference here.
        /// </summary>
        public static Integer ValueOf(int value) => new Integer(value);
    }

    [Register("java/lang/Long", DoNotGenerateAcw = true)]
    public sealed class Long : Box<long>
    {
        public Long(long value) : base(value)
        {
        }

        public long LongValue() => Value;
    }

    [Register("java/lang/Boolean", DoNotGenerateAcw = true)]
    public sealed class Boolean : Box<bool>
    {
        public Boolean(bool value) : base(value)
        {
        }

        public bool BooleanValue() => Value;

        public override string ToString() => Value ? "true" : "false";
    }

    [Register("java/lang/Double", DoNotGenerateAcw = true)]
    public sealed class Double : Box<double>
    {
        public Double(double value) : base(value)
        {
        }

        public double DoubleValue() => Value;
    }

    [Register("java/lang/Float", DoNotGenerateAcw = true)]
    public sealed class Float : Box<float>
    {
        public Float(float value) : base(value)
        {
        }

        public float FloatValue() => Value;
    }

    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);

        int Length();

        ICharSequence SubSequenceFormatted(int start, int end);

        string ToString();
    }

    [Register("java/lang/String", DoNotGenerateAcw = true)]
    public sealed class String : Object, ICharSequence, System.IComparable
    {
        readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public char CharAt(int index) => _value[index];

        public int Length() => _value.Length;

        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String other ? other._value == _value : obj is string text && text == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public int CompareTo(object obj) => string.CompareOrdinal(_value, obj?.ToString());

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _value.GetEnumerator();

        public static string ValueOf(object value) => value?.ToString() ?? "null";
    }

    public static class ICharSequenceExtensions
    {
        public static string ToString(this ICharSequence sequence) => sequence?.ToString();
    }

    public sealed class Class : Object
    {
        public Class(System.Type type)
        {
            Type = type;
        }

        public System.Type Type { get; }

        public string Name => JNIEnv_JavaName(Type).Replace('/', '.');

        public string SimpleName => Type.Name;

        public string CanonicalName => Name;

        static string JNIEnv_JavaName(System.Type type)
        {
            var register = (RegisterAttribute)Attribute.GetCustomAttribute(type, typeof(RegisterAttribute), false);
            return register != null ? register.Name : type.FullName;
        }

        public static Class FromType(System.Type type) => new Class(type);

        /// <summary>
        /// The name is looked up as a .NET type name in the loaded assemblies, unlike Java, which
        /// resolves Java class names, so "java.lang.String" is not found here.
        /// </summary>
        public static Class ForName(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(name, false);
                if (type != null)
                {
                    return new Class(type);
                }
            }
            throw new ClassNotFoundException(name);
        }

        public override string ToString() => "class " + Name;
    }

    [Register("java/lang/Throwable", DoNotGenerateAcw = true)]
    public class Throwable : System.Exception, IJavaObject
    {
        readonly IntPtr _handle;

        public Throwable()
        {
            _handle = JNIEnv.Add(this);
        }

        public Throwable(string message) : base(message)
        {
            _handle = JNIEnv.Add(this);
        }

        public Throwable(string message, System.Exception cause) : base(message, cause)
        {
            _handle = JNIEnv.Add(this);
        }

        public Throwable(IntPtr handle, JniHandleOwnership transfer)
        {
            _handle = handle;
        }

        public IntPtr Handle => _handle;

        public virtual string LocalizedMessage => Message;

        public Throwable Cause => InnerException as Throwable;

        public void PrintStackTrace() => Console.Error.WriteLine(ToString());

        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);

        /// <summary>
        /// Does nothing here, while Mono.Android's Throwable.Dispose releases the peer's Java
        /// reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    [Register("java/lang/Exception", DoNotGenerateAcw = true)]
    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, System.Exception cause) : base(message, cause)
        {
        }

        public Exception(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }

        public RuntimeException(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException()
        {
        }

        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException()
        {
        }

        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException()
        {
        }

        public SecurityException(string message) : base(message)
        {
        }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException()
        {
        }

        public NullPointerException(string message) : base(message)
        {
        }
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }

    public class InterruptedException : Exception
    {
        public InterruptedException()
        {
        }

        public InterruptedException(string message) : base(message)
        {
        }
    }

    public class Error : Throwable
    {
        public Error()
        {
        }

        public Error(string message) : base(message)
        {
        }
    }

    /// <summary>Thrown when "Java" code is called that nothing in this process implements.</summary>
    public class UnsatisfiedLinkError : Error
    {
        public UnsatisfiedLinkError(string message) : base(message)
        {
        }
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    /// <summary>A runnable made of a delegate.</summary>
    public sealed class Runnable : Object, IRunnable
    {
        readonly Action _handler;

        public Runnable(Action handler)
        {
            _handler = handler;
        }

        public void Run() => _handler?.Invoke();
    }

    [Register("java/lang/Thread", DoNotGenerateAcw = true)]
    public class Thread : Object, IRunnable
    {
        readonly Action _action;
        System.Threading.Thread _thread;

        public Thread()
        {
        }

        public Thread(Action action)
        {
            _action = action;
        }

        public Thread(IRunnable runnable)
        {
            _action = runnable.Run;
        }

        public virtual void Run() => _action?.Invoke();

        public void Start()
        {
            // Each call starts a new .NET thread, unlike Java, which throws
            // IllegalThreadStateException on a second Start; as a background thread it does not
            // keep the process alive, where a Java thread is non-daemon by default.
            _thread = new System.Threading.Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>
        /// An interrupted wait or sleep fails with .NET's ThreadInterruptedException, not
        /// Java.Lang.InterruptedException.
        /// </summary>
        public void Interrupt() => _thread?.Interrupt();

        public void Join() => _thread?.Join();

        public static void Sleep(long millis) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));

        /// <summary>
        /// Returns a fresh, unstarted Thread on each call, unlike Java, which returns the object of
        /// the running thread.
        /// </summary>
        public static Thread CurrentThread() => new Thread();

        public interface IUncaughtExceptionHandler : IJavaObject
        {
            void UncaughtException(Thread t, Throwable e);
        }

        /// <summary>
        /// Only stored; nothing in this stub calls it when an exception goes uncaught.
        /// </summary>
        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public static long NanoTime() => System.Diagnostics.Stopwatch.GetTimestamp() * (1000000000L / System.Diagnostics.Stopwatch.Frequency);

        /// <summary>
        /// Reads an environment variable, unlike Java's System.getProperty, which reads the system
        /// properties (such as line.separator), so such keys give null here unless they are set in
        /// the environment.
        /// </summary>
        public static string GetProperty(string key) => Environment.GetEnvironmentVariable(key);

        public static string LineSeparator() => "\n";

        public static void Exit(int status) => Environment.Exit(status);

        public static void Gc() => GC.Collect();
    }

    public sealed class JavaRuntime : Object
    {
        static readonly JavaRuntime _runtime = new JavaRuntime();

        public static JavaRuntime GetRuntime() => _runtime;

        public long TotalMemory() => GC.GetTotalMemory(false);

        public long FreeMemory() => System.Math.Max(0, MaxMemory() - GC.GetTotalMemory(false));

        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        public int AvailableProcessors() => Environment.ProcessorCount;
    }

    public interface IComparable : IJavaObject
    {
        int CompareTo(Object o);
    }

    public interface IIterable : IJavaObject
    {
    }

    public interface ICloneable : IJavaObject
    {
    }

    public interface IAutoCloseable : IJavaObject
    {
        void Close();
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
            {
                return null;
            }
            if (instance is TResult result)
            {
                return result;
            }
            var managed = JNIEnv.GetManaged(instance.Handle) as TResult;
            if (managed != null)
            {
                return managed;
            }
            throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType() + "' to type '" + typeof(TResult) + "'.");
        }
    }
}
