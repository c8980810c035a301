// Stand-in for Mono.Android written for this project: the JNI layer without a Java VM.
// Handles are keys of a table of managed objects (strings, arrays, peers, classes, method ids).
// Calls into "Java" code go to the implementations registered in JavaClasses (by the host example
// or by another stand-in); a call that nobody implements throws Java.Lang.UnsatisfiedLinkError.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    /// <summary>
    /// Gives the JNI calls of bindings a managed-only runtime. Every handle is a key into a table
    /// of managed objects: strings, arrays, peers, class infos, method ids and JavaInstance records
    /// for objects made by bound constructors. A method id records a class, name and signature. A
    /// call looks up the body registered in JavaClasses for that key, then a method on the managed
    /// peer whose [Register] name or own name matches, and throws UnsatisfiedLinkError when neither
    /// exists. Constructors run when the instance is started, not when it is finished.
    /// </summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; set; }

        public string Signature { get; set; }

        public string Connector { get; set; }

        public bool DoNotGenerateAcw { get; set; }

        public int ApiSince { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;

        public bool Conditional;
    }

    /// <summary>A Java class as the stand-in knows it: its name.</summary>
    public sealed class JavaClassInfo
    {
        public JavaClassInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A Java method (or constructor) id: class, name and signature.</summary>
    public sealed class JavaMethodInfo
    {
        public JavaMethodInfo(string className, string name, string signature, bool isStatic)
        {
            ClassName = className;
            Name = name;
            Signature = signature;
            IsStatic = isStatic;
        }

        public string ClassName { get; }

        public string Name { get; }

        public string Signature { get; }

        public bool IsStatic { get; }
    }

    /// <summary>A Java object that has no managed peer (made by a bound constructor).</summary>
    public sealed class JavaInstance
    {
        public JavaInstance(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }

        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// The "Java side" of bound libraries: code registered per class, method name and signature.
    /// The body gets the target (null for static calls) and the arguments as managed objects.
    /// </summary>
    public static class JavaClasses
    {
        static readonly Dictionary<string, Func<object, object[], object>> _methods = new Dictionary<string, Func<object, object[], object>>();
        static bool _devicesInstalled;

        /// <summary>The device libraries this stand-in carries register their Java side on first use.</summary>
        static void InstallDevices()
        {
            if (_devicesInstalled)
            {
                return;
            }
            _devicesInstalled = true;
            Android.Barcode.Device.DorroraScanner.Install();
            Android.JavaLibraries.EasyPermissionsJava.Install();
        }

        public static void Register(string className, string methodName, string signature, Func<object, object[], object> body)
        {
            lock (_methods)
            {
                _methods[Key(className, methodName, signature)] = body;
            }
        }

        public static bool TryInvoke(string className, string methodName, string signature, object target, object[] args, out object result)
        {
            InstallDevices();
            Func<object, object[], object> body;
            lock (_methods)
            {
                if (!_methods.TryGetValue(Key(className, methodName, signature), out body))
                {
                    _methods.TryGetValue(Key(className, methodName, null), out body);
                }
            }
            if (body == null)
            {
                result = null;
                return false;
            }
            result = body(target, args);
            return true;
        }

        static string Key(string className, string methodName, string signature)
        {
            return className.Replace('.', '/') + "." + methodName + (signature == null ? string.Empty : signature);
        }
    }

    /// <summary>One argument of a JNI call: a primitive or a handle.</summary>
    public struct JValue
    {
        public long J;
        public double D;
        public IntPtr L;
        public byte Kind; // 0 primitive integral, 1 floating, 2 reference

        public static JValue Zero => new JValue();

        public JValue(bool value) : this()
        {
            J = value ? 1 : 0;
        }

        public JValue(sbyte value) : this()
        {
            J = value;
        }

        public JValue(char value) : this()
        {
            J = value;
        }

        public JValue(short value) : this()
        {
            J = value;
        }

        public JValue(int value) : this()
        {
            J = value;
        }

        public JValue(long value) : this()
        {
            J = value;
        }

        public JValue(float value) : this()
        {
            D = value;
            Kind = 1;
        }

        public JValue(double value) : this()
        {
            D = value;
            Kind = 1;
        }

        public JValue(IntPtr value) : this()
        {
            L = value;
            Kind = 2;
        }

        public JValue(IJavaObject value) : this()
        {
            L = value == null ? IntPtr.Zero : value.Handle;
            Kind = 2;
        }

        internal object ToObject()
        {
            switch (Kind)
            {
                case 1: return D;
                case 2: return JNIEnv.GetManaged(L);
                default: return J;
            }
        }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// The delegate comes back unchanged, unlike Mono.Android, which wraps it so that an
        /// exception thrown by managed code during a callback from Java is caught and reported
        /// instead of crossing the JNI boundary.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg)
        {
            return dlg;
        }
    }

    public static class JNIEnv
    {
        static readonly object _lock = new object();
        static readonly Dictionary<IntPtr, object> _objects = new Dictionary<IntPtr, object>();
        static readonly Dictionary<object, IntPtr> _handles = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, IntPtr> _classes = new Dictionary<string, IntPtr>();
        static readonly Dictionary<IntPtr, JavaInstance> _javaSide = new Dictionary<IntPtr, JavaInstance>();
        static long _next = 0x1000;

        /// <summary>
        /// Always zero in this stub, unlike Mono.Android, where JNIEnv.Handle is the JNIEnv pointer
        /// of the calling thread.
        /// </summary>
        public static IntPtr Handle => IntPtr.Zero;

        #region Handle table

        internal static IntPtr Add(object value)
        {
            if (value == null)
            {
                return IntPtr.Zero;
            }
            lock (_lock)
            {
                IntPtr handle;
                if (_handles.TryGetValue(value, out handle))
                {
                    return handle;
                }
                handle = new IntPtr(_next++);
                _objects[handle] = value;
                _handles[value] = handle;
                return handle;
            }
        }

        internal static void Bind(IntPtr handle, object value)
        {
            lock (_lock)
            {
                object old;
                if (_objects.TryGetValue(handle, out old))
                {
                    _handles.Remove(old);
                    if (old is JavaInstance javaSide)
                    {
                        // The Java object stays reachable: its managed wrapper now answers for the handle.
                        _javaSide[handle] = javaSide;
                    }
                }
                _objects[handle] = value;
                _handles[value] = handle;
            }
        }

        internal static void Remove(IntPtr handle)
        {
            lock (_lock)
            {
                object old;
                if (_objects.TryGetValue(handle, out old))
                {
                    _objects.Remove(handle);
                    _handles.Remove(old);
                }
            }
        }

        /// <summary>The managed object behind a handle (peer, string, array, class, ...).</summary>
        public static object GetManaged(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            lock (_lock)
            {
                object value;
                _objects.TryGetValue(handle, out value);
                return value;
            }
        }

        /// <summary>
        /// The managed peer of a handle: for a Java object that already has a wrapper, that wrapper;
        /// for one that has none yet, a new wrapper of the given type made with its
        /// (IntPtr, JniHandleOwnership) constructor, as the runtime does for objects Java returns.
        /// </summary>
        internal static object GetPeer(IntPtr handle, Type type, JniHandleOwnership transfer)
        {
            var value = GetManaged(handle);
            if (!(value is JavaInstance instance))
            {
                return value;
            }
            lock (_lock)
            {
                foreach (var javaSide in _javaSide)
                {
                    object peer;
                    if (ReferenceEquals(javaSide.Value, instance) && _objects.TryGetValue(javaSide.Key, out peer))
                    {
                        return peer;
                    }
                }
            }
            var constructor = type.IsAbstract || type.IsInterface ? null : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            return constructor == null ? value : constructor.Invoke(new object[] { handle, transfer });
        }

        #endregion

        #region Classes and ids

        public static IntPtr FindClass(string classname)
        {
            lock (_lock)
            {
                IntPtr handle;
                if (!_classes.TryGetValue(classname, out handle))
                {
                    handle = Add(new JavaClassInfo(classname));
                    _classes[classname] = handle;
                }
                return handle;
            }
        }

        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
            {
                cachedJniClassHandle = FindClass(classname);
            }
            return cachedJniClassHandle;
        }

        public static IntPtr FindClass(Type type)
        {
            return FindClass(JavaNameOf(type));
        }

        internal static string JavaNameOf(Type type)
        {
            var register = type.GetCustomAttribute<RegisterAttribute>(false);
            return register != null ? register.Name : (type.Namespace ?? string.Empty).ToLowerInvariant().Replace('.', '/') + "/" + type.Name;
        }

        static string ClassName(IntPtr classHandle)
        {
            var info = GetManaged(classHandle) as JavaClassInfo;
            return info == null ? string.Empty : info.Name;
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            return Add(new JavaMethodInfo(ClassName(kls), name, signature, false));
        }

        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature)
        {
            return Add(new JavaMethodInfo(ClassName(kls), name, signature, true));
        }

        public static IntPtr GetObjectClass(IntPtr jobject)
        {
            return FindClass(GetClassNameFromInstance(jobject));
        }

        public static string GetClassNameFromInstance(IntPtr jobject)
        {
            var value = GetManaged(jobject);
            if (value is JavaInstance instance)
            {
                return instance.ClassName;
            }
            return value == null ? "null" : JavaNameOf(value.GetType());
        }

        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz)
        {
            var value = GetManaged(obj);
            var name = ClassName(clazz);
            if (value == null)
            {
                return false;
            }
            if (value is JavaInstance instance)
            {
                return instance.ClassName == name;
            }
            for (var type = value.GetType(); type != null; type = type.BaseType)
            {
                if (JavaNameOf(type) == name)
                {
                    return true;
                }
            }
            return value.GetType().GetInterfaces().Any(i => JavaNameOf(i) == name);
        }

        #endregion

        #region References

        /// <summary>
        /// Returns the same handle instead of creating a new global reference as JNI does. Because
        /// DeleteGlobalRef below does nothing, a handle stays valid for as long as its entry in the
        /// handle table stays.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr jobject)
        {
            return jobject;
        }

        public static void DeleteGlobalRef(IntPtr jobject)
        {
        }

        /// <summary>
        /// Only strings and arrays leave the handle table here, and peers, class infos and method
        /// ids stay. Mono.Android releases every local reference it is given.
        /// </summary>
        public static void DeleteLocalRef(IntPtr jobject)
        {
            var value = GetManaged(jobject);
            if (value is Array || value is string)
            {
                Remove(jobject);
            }
        }

        public static IntPtr ToLocalJniHandle(IJavaObject value)
        {
            return value == null ? IntPtr.Zero : value.Handle;
        }

        #endregion

        #region Instances

        /// <summary>
        /// No constructor runs for this overload. The other StartCreateInstance overloads run a
        /// registered "&lt;init&gt;" body right away, whereas Mono.Android only allocates the
        /// object here and leaves the constructor to FinishCreateInstance.
        /// </summary>
        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] constructorParameters)
        {
            return Add(new JavaInstance(JavaNameOf(type)));
        }

        public static IntPtr StartCreateInstance(IntPtr jniClass, IntPtr constructorId, params JValue[] constructorParameters)
        {
            var instance = new JavaInstance(ClassName(jniClass));
            var handle = Add(instance);
            var ctor = GetManaged(constructorId) as JavaMethodInfo;
            if (ctor != null)
            {
                object ignored;
                JavaClasses.TryInvoke(instance.ClassName, "<init>", ctor.Signature, instance, Args(constructorParameters), out ignored);
            }
            return handle;
        }

        public static unsafe IntPtr StartCreateInstance(IntPtr jniClass, IntPtr constructorId, JValue* constructorParameters)
        {
            var instance = new JavaInstance(ClassName(jniClass));
            var handle = Add(instance);
            var ctor = GetManaged(constructorId) as JavaMethodInfo;
            if (ctor != null)
            {
                object ignored;
                JavaClasses.TryInvoke(instance.ClassName, "<init>", ctor.Signature, instance, Args(constructorParameters, ctor.Signature), out ignored);
            }
            return handle;
        }

        /// <summary>Creates the Java object of a class and runs its constructor with the given arguments.</summary>
        internal static IntPtr CreateInstance(string className, string signature, object[] args)
        {
            var instance = new JavaInstance(className);
            var handle = Add(instance);
            object ignored;
            JavaClasses.TryInvoke(className, "<init>", signature, instance, args, out ignored);
            return handle;
        }

        /// <summary>The Java object behind a managed wrapper (null when the wrapper is a managed peer).</summary>
        internal static JavaInstance JavaSideOf(object target)
        {
            if (target is JavaInstance instance)
            {
                return instance;
            }
            var javaObject = target as IJavaObject;
            if (javaObject == null)
            {
                return null;
            }
            lock (_lock)
            {
                JavaInstance javaSide;
                _handles.TryGetValue(target, out var handle);
                return handle != IntPtr.Zero && _javaSide.TryGetValue(handle, out javaSide) ? javaSide : null;
            }
        }

        /// <summary>
        /// The FinishCreateInstance overloads do nothing in this stub. In Mono.Android they call
        /// the Java constructor on the object that StartCreateInstance allocated.
        /// </summary>
        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters)
        {
        }

        public static void FinishCreateInstance(IntPtr instance, IntPtr jniClass, IntPtr constructorId, params JValue[] constructorParameters)
        {
        }

        public static unsafe void FinishCreateInstance(IntPtr instance, IntPtr jniClass, IntPtr constructorId, JValue* constructorParameters)
        {
        }

        #endregion

        #region Calls

        static object[] Args(JValue[] args)
        {
            return args == null ? new object[0] : args.Select(a => a.ToObject()).ToArray();
        }

        static unsafe object[] Args(JValue* args, string signature)
        {
            var count = CountParameters(signature);
            var result = new object[count];
            for (var i = 0; i < count; i++)
            {
                result[i] = args == null ? null : args[i].ToObject();
            }
            return result;
        }

        /// <summary>Counts the parameters of a JNI method signature such as "(ILjava/lang/String;)V".</summary>
        internal static int CountParameters(string signature)
        {
            if (string.IsNullOrEmpty(signature) || signature[0] != '(')
            {
                return 0;
            }
            var count = 0;
            var i = 1;
            while (i < signature.Length && signature[i] != ')')
            {
                while (signature[i] == '[')
                {
                    i++;
                }
                if (signature[i] == 'L')
                {
                    i = signature.IndexOf(';', i);
                }
                i++;
                count++;
            }
            return count;
        }

        internal static object Invoke(object target, JavaMethodInfo method, object[] args)
        {
            object result;
            var className = method.ClassName;
            var javaSide = JavaSideOf(target);
            if (javaSide != null)
            {
                className = javaSide.ClassName;
            }
            if (JavaClasses.TryInvoke(className, method.Name, method.Signature, (object)javaSide ?? target, args, out result))
            {
                return result;
            }
            if (target != null && !(target is JavaInstance))
            {
                // A managed peer implements the Java method itself: find it by its [Register] name.
                foreach (var candidate in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var register = candidate.GetCustomAttribute<RegisterAttribute>(true);
                    var matches = register != null
                        ? register.Name == method.Name && (register.Signature == null || register.Signature == method.Signature)
                        : string.Equals(candidate.Name, method.Name, StringComparison.OrdinalIgnoreCase);
                    if (matches && candidate.GetParameters().Length == args.Length)
                    {
                        var parameters = candidate.GetParameters();
                        var converted = new object[args.Length];
                        for (var i = 0; i < args.Length; i++)
                        {
                            converted[i] = Convert(args[i], parameters[i].ParameterType);
                        }
                        return candidate.Invoke(target, converted);
                    }
                }
            }
            throw new Java.Lang.UnsatisfiedLinkError(method.ClassName + "." + method.Name + method.Signature);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, System.Convert.ToInt64(value));
            }
            if (value is Array array && type.IsArray)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Convert(array.GetValue(i), type.GetElementType()), i);
                }
                return copy;
            }
            if (value is System.Collections.IEnumerable items && type.IsGenericType && type.GetGenericArguments().Length == 1)
            {
                var listType = typeof(List<>).MakeGenericType(type.GetGenericArguments()[0]);
                if (type.IsAssignableFrom(listType))
                {
                    var list = (System.Collections.IList)Activator.CreateInstance(listType);
                    foreach (var item in items)
                    {
                        list.Add(item);
                    }
                    return list;
                }
            }
            return System.Convert.ChangeType(value, type);
        }

        static unsafe object Call(IntPtr jobject, IntPtr jmethod, JValue* args)
        {
            var method = (JavaMethodInfo)GetManaged(jmethod);
            return Invoke(GetManaged(jobject), method, Args(args, method.Signature));
        }

        static unsafe object CallStatic(IntPtr jclass, IntPtr jmethod, JValue* args)
        {
            var method = (JavaMethodInfo)GetManaged(jmethod);
            return Invoke(null, method, Args(args, method.Signature));
        }

        static object CallArray(IntPtr jobject, IntPtr jmethod, JValue[] args, bool isStatic)
        {
            var method = (JavaMethodInfo)GetManaged(jmethod);
            return Invoke(isStatic ? null : GetManaged(jobject), method, Args(args));
        }

        public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            Call(jobject, jmethod, parms);
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            CallArray(jobject, jmethod, parms, false);
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod)
        {
            CallArray(jobject, jmethod, null, false);
        }

        public static unsafe int CallIntMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            return System.Convert.ToInt32(Call(jobject, jmethod, parms) ?? 0);
        }

        public static unsafe bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            return System.Convert.ToBoolean(Call(jobject, jmethod, parms) ?? false);
        }

        public static unsafe IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
            return Add(Call(jobject, jmethod, parms));
        }

        public static unsafe void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            CallStatic(jclass, jmethod, parms);
        }

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            CallArray(jclass, jmethod, parms, true);
        }

        public static unsafe int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            return System.Convert.ToInt32(CallStatic(jclass, jmethod, parms) ?? 0);
        }

        public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            return System.Convert.ToInt32(CallArray(jclass, jmethod, parms, true) ?? 0);
        }

        public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod)
        {
            return System.Convert.ToInt32(CallArray(jclass, jmethod, null, true) ?? 0);
        }

        public static unsafe bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            return System.Convert.ToBoolean(CallStatic(jclass, jmethod, parms) ?? false);
        }

        public static unsafe IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            return Add(CallStatic(jclass, jmethod, parms));
        }

        #endregion

        #region Strings and arrays

        public static IntPtr NewString(string text)
        {
            return text == null ? IntPtr.Zero : Add(new Java.Lang.String(text));
        }

        /// <summary>
        /// The transfer argument is ignored. With TransferLocalRef, Mono.Android deletes the local
        /// reference after reading the string, but here the handle stays in the table.
        /// </summary>
        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            var managed = GetManaged(value);
            return managed == null ? null : managed.ToString();
        }

        public static IntPtr NewArray<T>(T[] array)
        {
            return array == null ? IntPtr.Zero : Add((T[])array.Clone());
        }

        public static IntPtr NewArray(string[] array)
        {
            return array == null ? IntPtr.Zero : Add((string[])array.Clone());
        }

        public static IntPtr NewArray(int[] array)
        {
            return array == null ? IntPtr.Zero : Add((int[])array.Clone());
        }

        public static IntPtr NewArray(byte[] array)
        {
            return array == null ? IntPtr.Zero : Add((byte[])array.Clone());
        }

        public static IntPtr NewArray(Java.Lang.Object[] array)
        {
            return array == null ? IntPtr.Zero : Add((Java.Lang.Object[])array.Clone());
        }

        /// <summary>
        /// The elementType argument is ignored, so the copy keeps the element type of the managed
        /// array it was cloned from.
        /// </summary>
        public static IntPtr NewArray(Array array, Type elementType)
        {
            return array == null ? IntPtr.Zero : Add(array.Clone());
        }

        public static void CopyArray(IntPtr src, Array dest)
        {
            var source = GetManaged(src) as Array;
            if (source == null || dest == null)
            {
                return;
            }
            for (var i = 0; i < Math.Min(source.Length, dest.Length); i++)
            {
                dest.SetValue(Convert(source.GetValue(i), dest.GetType().GetElementType()), i);
            }
        }

        public static void CopyArray(Array src, IntPtr dest)
        {
            var target = GetManaged(dest) as Array;
            if (target == null || src == null)
            {
                return;
            }
            for (var i = 0; i < Math.Min(src.Length, target.Length); i++)
            {
                target.SetValue(Convert(src.GetValue(i), target.GetType().GetElementType()), i);
            }
        }

        public static void CopyArray(IntPtr src, string[] dest)
        {
            CopyArray(src, (Array)dest);
        }

        public static void CopyArray(IntPtr src, int[] dest)
        {
            CopyArray(src, (Array)dest);
        }

        public static void CopyArray(IntPtr src, Java.Lang.Object[] dest)
        {
            CopyArray(src, (Array)dest);
        }

        /// <summary>
        /// The transfer argument is ignored here as it is in GetString, so the array handle is
        /// never released by this call.
        /// </summary>
        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            var source = GetManaged(array_ptr) as Array;
            if (source == null)
            {
                return null;
            }
            var result = Array.CreateInstance(element_type, source.Length);
            CopyArray(array_ptr, result);
            return result;
        }

        public static T[] GetArray<T>(IntPtr array_ptr)
        {
            return (T[])GetArray(array_ptr, JniHandleOwnership.DoNotTransfer, typeof(T));
        }

        public static int GetArrayLength(IntPtr array_ptr)
        {
            var source = GetManaged(array_ptr) as Array;
            return source == null ? 0 : source.Length;
        }

        #endregion
    }

    /// <summary>Peer member table of Xamarin.Android bindings.</summary>
    public class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType)
        {
        }

        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface) : base(jniPeerTypeName, managedPeerType, isInterface)
        {
        }
    }

    /// <summary>A managed list handed to Java as a java.util.List.</summary>
    public class JavaList<T> : Java.Lang.Object, IList<T>
    {
        readonly List<T> _items;

        public JavaList()
        {
            _items = new List<T>();
        }

        public JavaList(IEnumerable<T> items)
        {
            _items = new List<T>(items);
        }

        /// <summary>
        /// Java receives a copy of the items as a plain managed List, where Mono.Android would
        /// build a java.util.ArrayList. JavaList instances themselves keep their items in a managed
        /// list and not in a Java object.
        /// </summary>
        public static IntPtr ToLocalJniHandle(IList<T> list)
        {
            return list == null ? IntPtr.Zero : JNIEnv.Add(new List<T>(list));
        }

        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var value = JNIEnv.GetManaged(handle) as System.Collections.IEnumerable;
            return value == null ? null : new List<T>(value.Cast<T>());
        }

        public T this[int index] { get => _items[index]; set => _items[index] = value; }

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public void Add(T item) => _items.Add(item);

        public void Clear() => _items.Clear();

        public bool Contains(T item) => _items.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        public int IndexOf(T item) => _items.IndexOf(item);

        public void Insert(int index, T item) => _items.Insert(index, item);

        public bool Remove(T item) => _items.Remove(item);

        public void RemoveAt(int index) => _items.RemoveAt(index);

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public class JavaList : JavaList<object>
    {
    }

    public class JavaDictionary<K, V> : Java.Lang.Object
    {
        public Dictionary<K, V> Items { get; } = new Dictionary<K, V>();
    }

    public class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Lets the handlers of UnhandledExceptionRaiser see an exception; false when none handled it.</summary>
        public static bool RaiseThrowable(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }
}
