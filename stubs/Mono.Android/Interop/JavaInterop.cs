// Stand-in for Mono.Android written for this project: Java.Interop peer members over the
// stand-in's JNI handle table (see Android.Runtime.JNIEnv).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Interop
{
    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public bool IsValid => Handle != IntPtr.Zero;
    }

    /// <summary>One argument of a Java.Interop call: a primitive or a handle.</summary>
    public struct JniArgumentValue
    {
        internal JValue Value;

        public JniArgumentValue(bool value)
        {
            Value = new JValue(value);
        }

        public JniArgumentValue(int value)
        {
            Value = new JValue(value);
        }

        public JniArgumentValue(long value)
        {
            Value = new JValue(value);
        }

        public JniArgumentValue(float value)
        {
            Value = new JValue(value);
        }

        public JniArgumentValue(double value)
        {
            Value = new JValue(value);
        }

        public JniArgumentValue(IntPtr value)
        {
            Value = new JValue(value);
        }

        public JniArgumentValue(JniObjectReference value)
        {
            Value = new JValue(value.Handle);
        }
    }

    public sealed class JniType
    {
        internal JniType(string name)
        {
            Name = name;
            PeerReference = new JniObjectReference(JNIEnv.FindClass(name));
        }

        public string Name { get; }

        public JniObjectReference PeerReference { get; }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType) : this(jniPeerTypeName, managedPeerType, false)
        {
        }

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
        }

        public string JniPeerTypeName { get; }

        public Type ManagedPeerType { get; }

        public JniType JniPeerType { get; }

        public JniInstanceMethods InstanceMethods { get; }

        public JniStaticMethods StaticMethods { get; }

        internal static unsafe object[] Args(string id, JniArgumentValue* args)
        {
            var signature = id.Substring(id.IndexOf('.') + 1);
            var count = JNIEnv.CountParameters(signature);
            var result = new object[count];
            for (var i = 0; i < count; i++)
            {
                result[i] = args == null ? null : args[i].Value.ToObject();
            }
            return result;
        }

        internal static JavaMethodInfo Method(string className, string id, bool isStatic)
        {
            var dot = id.IndexOf('.');
            return new JavaMethodInfo(className, id.Substring(0, dot), id.Substring(dot + 1), isStatic);
        }
    }

    public sealed class JniInstanceMethods
    {
        readonly JniPeerMembers _members;

        internal JniInstanceMethods(JniPeerMembers members)
        {
            _members = members;
        }

        public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
        {
            var className = declaringType == _members.ManagedPeerType ? _members.JniPeerTypeName : JNIEnv.JavaNameOf(declaringType);
            return new JniObjectReference(JNIEnv.CreateInstance(className, constructorSignature, JniPeerMembers.Args("<init>." + constructorSignature, parameters)));
        }

        /// <summary>
        /// Empty in this stub, since StartCreateInstance already builds the object with its
        /// constructor arguments. In Java.Interop this call runs the Java constructor whenever the
        /// start call only allocated the object.
        /// </summary>
        public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
        {
        }

        public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            JNIEnv.Invoke(JNIEnv.GetManaged(self.PeerReference.Handle) ?? self, JniPeerMembers.Method(_members.JniPeerTypeName, encodedMember, false), JniPeerMembers.Args(encodedMember, parameters));
        }

        public unsafe bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            return Convert.ToBoolean(JNIEnv.Invoke(JNIEnv.GetManaged(self.PeerReference.Handle) ?? self, JniPeerMembers.Method(_members.JniPeerTypeName, encodedMember, false), JniPeerMembers.Args(encodedMember, parameters)) ?? false);
        }

        public unsafe int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            return Convert.ToInt32(JNIEnv.Invoke(JNIEnv.GetManaged(self.PeerReference.Handle) ?? self, JniPeerMembers.Method(_members.JniPeerTypeName, encodedMember, false), JniPeerMembers.Args(encodedMember, parameters)) ?? 0);
        }

        public unsafe JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            var result = JNIEnv.Invoke(JNIEnv.GetManaged(self.PeerReference.Handle) ?? self, JniPeerMembers.Method(_members.JniPeerTypeName, encodedMember, false), JniPeerMembers.Args(encodedMember, parameters));
            return new JniObjectReference(JNIEnv.Add(result));
        }
    }

    public sealed class JniStaticMethods
    {
        readonly JniPeerMembers _members;

        internal JniStaticMethods(JniPeerMembers members)
        {
            _members = members;
        }

        unsafe object Invoke(string encodedMember, JniArgumentValue* parameters)
        {
            return JNIEnv.Invoke(null, JniPeerMembers.Method(_members.JniPeerTypeName, encodedMember, true), JniPeerMembers.Args(encodedMember, parameters));
        }

        public unsafe void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters)
        {
            Invoke(encodedMember, parameters);
        }

        public unsafe bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters)
        {
            return Convert.ToBoolean(Invoke(encodedMember, parameters) ?? false);
        }

        public unsafe int InvokeInt32Method(string encodedMember, JniArgumentValue* parameters)
        {
            return Convert.ToInt32(Invoke(encodedMember, parameters) ?? 0);
        }

        public unsafe JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters)
        {
            return new JniObjectReference(JNIEnv.Add(Invoke(encodedMember, parameters)));
        }
    }

    public interface IJavaPeerable : IDisposable
    {
        JniObjectReference PeerReference { get; }

        JniPeerMembers JniPeerMembers { get; }
    }

    public static class TypeManager
    {
        static readonly List<KeyValuePair<string[], Converter<string, Type>[]>> _packages = new List<KeyValuePair<string[], Converter<string, Type>[]>>();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (_packages)
            {
                _packages.Add(new KeyValuePair<string[], Converter<string, Type>[]>(packages, lookups));
            }
        }

        /// <summary>Mappings are pairs "java/name:Managed.Type, Assembly", sorted by the Java name.</summary>
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            // The scan is linear and stops at the first match, so unsorted arrays also work here.
            // Mono.Android's TypeManager does a binary search and depends on the sort order the
            // summary names.
            if (mappings == null)
            {
                return null;
            }
            foreach (var mapping in mappings)
            {
                var colon = mapping.IndexOf(':');
                if (colon > 0 && mapping.Substring(0, colon) == javaType)
                {
                    return mapping.Substring(colon + 1);
                }
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string SuperArgumentsString { get; set; }

        public Type[] Throws { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public static class JavaObjectExtensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            return Android.Runtime.Extensions.JavaCast<TResult>(instance);
        }
    }
}
