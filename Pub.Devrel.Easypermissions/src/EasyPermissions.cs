/*
 * Exposes a Java permissions helper class to managed code through JNI. Each public static method
 * turns its managed arguments into JNI references, calls the Java static method of the same name
 * through one shared peer-member table, then releases those references. For array parameters it
 * also copies the Java array contents back into the caller's array. Two nested invoker classes go
 * the other way: they wrap a Java object that implements one of the callback interfaces so managed
 * code can call it, and they hold static n_ entry points through which calls from Java reach a
 * managed implementation. The two nested interfaces declare those callbacks, and their Register
 * attributes name the handler getters that connect each Java method to its n_ entry point.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Pub.Devrel.Easypermissions
{
	/// <summary>
	/// Managed peer of the Java class named in the attribute. DoNotGenerateAcw tells the build not
	/// to create a Java wrapper for it, because the Java class already exists and this type only
	/// forwards to it.
	/// </summary>
	[global::Android.Runtime.Register ("pub/devrel/easypermissions/EasyPermissions", DoNotGenerateAcw=true)]
	public class EasyPermissions : global::Java.Lang.Object
	{

		/// <summary>
		/// Table shared by every member of this class. It resolves the Java class once and caches
		/// JNI method ids, keyed by the name-plus-signature strings held in each method's __id
		/// constant.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("pub/devrel/easypermissions/EasyPermissions", typeof (EasyPermissions));

		/// <summary>
		/// JNI handle of the Java class. Inside the nested invokers an instance field of the same
		/// name hides this property, so class_ref there means something else.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// The base Java.Lang.Object uses this table for its own member lookups on instances of
		/// this type.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the base class which Java class and managed type
		/// this binding stands for. When an instance's runtime type differs from ThresholdType, as
		/// with a managed subclass, the base class can tell the object is not a plain instance of
		/// this binding.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an already existing Java object; transfer says whether this
		/// peer takes over the passed reference.
		/// </summary>
		protected EasyPermissions (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register (".ctor", "()V", "")]
		public unsafe EasyPermissions () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means a Java object is already bound to this peer, so a
			// second one must not be created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Creation is split in two steps. The start call builds the Java object for
				// GetType(), so a managed subclass is taken into account. SetHandle with
				// TransferLocalRef makes the peer own that reference, and the finish call
				// completes binding this peer to the object.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Boolean query on a Context for one or more permission names. Because of params, a call
		/// like HasPermissions(ctx, a, b) builds a two-element managed array, which becomes a Java
		/// String[] below.
		/// </summary>
		[Register ("hasPermissions", "(Landroid/content/Context;[Ljava/lang/String;)Z", "")]
		public static unsafe bool HasPermissions (global::Android.Content.Context context, params string[] perms)
		{
			const string __id = "hasPermissions.(Landroid/content/Context;[Ljava/lang/String;)Z";

			// The Java array is a separate copy held only as a local reference until the finally
			// block releases it.
			IntPtr native_perms = global::Android.Runtime.JNIEnv.NewArray (perms);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null context is passed to Java as a null reference instead of failing here;
				// the Java method decides what happens then.
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (native_perms);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);

				// Keeping context and perms reachable until after the call stops the collector
				// from finalizing them while Java still uses their handles.
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (perms);
				return __rm;
			} finally {
				// Runs on success and on exceptions alike. The Java contents are copied back so
				// any change the Java method makes shows up in perms. The local reference is then
				// freed so repeated calls do not fill the JNI local reference table.
				if (perms != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_perms, perms);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_perms);
				}
			}
		}

		/// <summary>
		/// Hands permission results to Java together with the objects that should be told about
		/// them. The JNI signature takes int, String[], int[] and Object[], so grantResults stays
		/// as raw ints here and receivers travel as a Java Object array.
		/// </summary>
		[Register ("onRequestPermissionsResult", "(I[Ljava/lang/String;[I[Ljava/lang/Object;)V", "")]
		public static unsafe void OnRequestPermissionsResult (int requestCode, string[] permissions, int[] grantResults, params global::Java.Lang.Object[] receivers)
		{
			const string __id = "onRequestPermissionsResult.(I[Ljava/lang/String;[I[Ljava/lang/Object;)V";

			// All three local array references are created before the try, and each is released in
			// finally only when its managed array is non-null.
			IntPtr native_permissions = global::Android.Runtime.JNIEnv.NewArray (permissions);
			IntPtr native_grantResults = global::Android.Runtime.JNIEnv.NewArray (grantResults);
			IntPtr native_receivers = global::Android.Runtime.JNIEnv.NewArray (receivers);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (requestCode);
				__args [1] = new JniArgumentValue (native_permissions);
				__args [2] = new JniArgumentValue (native_grantResults);
				__args [3] = new JniArgumentValue (native_receivers);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Same copy-back-then-free step for each array, so edits made on the Java side
				// reach the caller's arrays.
				if (permissions != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_permissions, permissions);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_permissions);
				}

				if (grantResults != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_grantResults, grantResults);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_grantResults);
				}

				if (receivers != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_receivers, receivers);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_receivers);
				}

				// Here the KeepAlive calls sit in finally, so they also run when the Java call
				// throws.
				global::System.GC.KeepAlive (permissions);
				global::System.GC.KeepAlive (grantResults);
				global::System.GC.KeepAlive (receivers);

			}
		}

		/// <summary>
		/// Checks one permission for an Activity host. The name becomes a Java String local
		/// reference, which finally deletes whatever the outcome; nothing is copied back for a
		/// single string.
		/// </summary>
		[Register ("permissionPermanentlyDenied", "(Landroid/app/Activity;Ljava/lang/String;)Z", "")]
		public static unsafe bool PermissionPermanentlyDenied (global::Android.App.Activity host, string deniedPermission)
		{
			const string __id = "permissionPermanentlyDenied.(Landroid/app/Activity;Ljava/lang/String;)Z";

			IntPtr native_deniedPermission = global::Android.Runtime.JNIEnv.NewString (deniedPermission);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (host == null ? IntPtr.Zero : ((global::Java.Lang.Object) host).Handle);
				__args [1] = new JniArgumentValue (native_deniedPermission);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);

				global::System.GC.KeepAlive (host);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_deniedPermission);
			}
		}

		/// <summary>
		/// Same call as the Activity overload but for a support-library Fragment host. Which
		/// overload runs is chosen at compile time from the static type of host.
		/// </summary>
		[Register ("permissionPermanentlyDenied", "(Landroid/support/v4/app/Fragment;Ljava/lang/String;)Z", "")]
		public static unsafe bool PermissionPermanentlyDenied (global::Android.Support.V4.App.Fragment host, string deniedPermission)
		{
			const string __id = "permissionPermanentlyDenied.(Landroid/support/v4/app/Fragment;Ljava/lang/String;)Z";

			IntPtr native_deniedPermission = global::Android.Runtime.JNIEnv.NewString (deniedPermission);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (host == null ? IntPtr.Zero : ((global::Java.Lang.Object) host).Handle);
				__args [1] = new JniArgumentValue (native_deniedPermission);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);

				global::System.GC.KeepAlive (host);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_deniedPermission);
			}
		}

		/// <summary>
		/// Starts a permission request from an Activity. rationale becomes a Java String,
		/// requestCode is passed through unchanged as a Java int, and the permission names become a
		/// Java String[].
		/// </summary>
		[Register ("requestPermissions", "(Landroid/app/Activity;Ljava/lang/String;I[Ljava/lang/String;)V", "")]
		public static unsafe void RequestPermissions (global::Android.App.Activity host, string rationale, int requestCode, params string[] perms)
		{
			const string __id = "requestPermissions.(Landroid/app/Activity;Ljava/lang/String;I[Ljava/lang/String;)V";

			IntPtr native_rationale = global::Android.Runtime.JNIEnv.NewString (rationale);
			IntPtr native_perms = global::Android.Runtime.JNIEnv.NewArray (perms);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (host == null ? IntPtr.Zero : ((global::Java.Lang.Object) host).Handle);
				__args [1] = new JniArgumentValue (native_rationale);
				__args [2] = new JniArgumentValue (requestCode);
				__args [3] = new JniArgumentValue (native_perms);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// The rationale string is always released. The array is released and copied back
				// into perms only when perms is non-null.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_rationale);
				if (perms != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_perms, perms);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_perms);
				}

				global::System.GC.KeepAlive (host);
				global::System.GC.KeepAlive (perms);

			}
		}

		/// <summary>
		/// Fragment-host version of the request above, with the same marshalling and cleanup.
		/// </summary>
		[Register ("requestPermissions", "(Landroid/support/v4/app/Fragment;Ljava/lang/String;I[Ljava/lang/String;)V", "")]
		public static unsafe void RequestPermissions (global::Android.Support.V4.App.Fragment host, string rationale, int requestCode, params string[] perms)
		{
			const string __id = "requestPermissions.(Landroid/support/v4/app/Fragment;Ljava/lang/String;I[Ljava/lang/String;)V";

			IntPtr native_rationale = global::Android.Runtime.JNIEnv.NewString (rationale);
			IntPtr native_perms = global::Android.Runtime.JNIEnv.NewArray (perms);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (host == null ? IntPtr.Zero : ((global::Java.Lang.Object) host).Handle);
				__args [1] = new JniArgumentValue (native_rationale);
				__args [2] = new JniArgumentValue (requestCode);
				__args [3] = new JniArgumentValue (native_perms);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_rationale);
				if (perms != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_perms, perms);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_perms);
				}

				global::System.GC.KeepAlive (host);
				global::System.GC.KeepAlive (perms);

			}
		}

		/// <summary>
		/// Overload taking one PermissionRequest object. No temporary JNI references are made, so
		/// there is nothing to free and no try/finally. The request only needs to stay reachable
		/// until the call returns.
		/// </summary>
		[Register ("requestPermissions", "(Lpub/devrel/easypermissions/PermissionRequest;)V", "")]
		public static unsafe void RequestPermissions (global::Pub.Devrel.Easypermissions.PermissionRequest request)
		{
			const string __id = "requestPermissions.(Lpub/devrel/easypermissions/PermissionRequest;)V";

			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (request == null ? IntPtr.Zero : ((global::Java.Lang.Object) request).Handle);
			_members.StaticMethods.InvokeVoidMethod (__id, __args);

			global::System.GC.KeepAlive (request);
		}

		/// <summary>
		/// Boolean query over several permissions for an Activity host. Its marshalling matches
		/// HasPermissions, including copying perms back after the call.
		/// </summary>
		[Register ("somePermissionDenied", "(Landroid/app/Activity;[Ljava/lang/String;)Z", "")]
		public static unsafe bool SomePermissionDenied (global::Android.App.Activity host, params string[] perms)
		{
			const string __id = "somePermissionDenied.(Landroid/app/Activity;[Ljava/lang/String;)Z";

			IntPtr native_perms = global::Android.Runtime.JNIEnv.NewArray (perms);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (host == null ? IntPtr.Zero : ((global::Java.Lang.Object) host).Handle);
				__args [1] = new JniArgumentValue (native_perms);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);

				global::System.GC.KeepAlive (host);
				global::System.GC.KeepAlive (perms);
				return __rm;
			} finally {
				if (perms != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_perms, perms);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_perms);
				}
			}
		}

		/// <summary>
		/// Fragment-host version of the query above.
		/// </summary>
		[Register ("somePermissionDenied", "(Landroid/support/v4/app/Fragment;[Ljava/lang/String;)Z", "")]
		public static unsafe bool SomePermissionDenied (global::Android.Support.V4.App.Fragment host, params string[] perms)
		{
			const string __id = "somePermissionDenied.(Landroid/support/v4/app/Fragment;[Ljava/lang/String;)Z";

			IntPtr native_perms = global::Android.Runtime.JNIEnv.NewArray (perms);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (host == null ? IntPtr.Zero : ((global::Java.Lang.Object) host).Handle);
				__args [1] = new JniArgumentValue (native_perms);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);

				global::System.GC.KeepAlive (host);
				global::System.GC.KeepAlive (perms);
				return __rm;
			} finally {
				if (perms != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_perms, perms);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_perms);
				}
			}
		}

		/// <summary>
		/// Takes a list instead of an array. ToLocalJniHandle produces a Java List reference for
		/// the IList. Unlike the array overloads, nothing is copied back into deniedPermissions
		/// afterward.
		/// </summary>
		[Register ("somePermissionPermanentlyDenied", "(Landroid/app/Activity;Ljava/util/List;)Z", "")]
		public static unsafe bool SomePermissionPermanentlyDenied (global::Android.App.Activity host, global::System.Collections.Generic.IList<string> deniedPermissions)
		{
			const string __id = "somePermissionPermanentlyDenied.(Landroid/app/Activity;Ljava/util/List;)Z";

			IntPtr native_deniedPermissions = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (deniedPermissions);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (host == null ? IntPtr.Zero : ((global::Java.Lang.Object) host).Handle);
				__args [1] = new JniArgumentValue (native_deniedPermissions);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);

				global::System.GC.KeepAlive (host);
				global::System.GC.KeepAlive (deniedPermissions);
				return __rm;
			} finally {
				// Only the local list reference needs freeing; the managed list is left as it was.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_deniedPermissions);
			}
		}

		/// <summary>
		/// Fragment-host version of the list query above.
		/// </summary>
		[Register ("somePermissionPermanentlyDenied", "(Landroid/support/v4/app/Fragment;Ljava/util/List;)Z", "")]
		public static unsafe bool SomePermissionPermanentlyDenied (global::Android.Support.V4.App.Fragment host, global::System.Collections.Generic.IList<string> deniedPermissions)
		{
			const string __id = "somePermissionPermanentlyDenied.(Landroid/support/v4/app/Fragment;Ljava/util/List;)Z";

			IntPtr native_deniedPermissions = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (deniedPermissions);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (host == null ? IntPtr.Zero : ((global::Java.Lang.Object) host).Handle);
				__args [1] = new JniArgumentValue (native_deniedPermissions);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);

				global::System.GC.KeepAlive (host);
				global::System.GC.KeepAlive (deniedPermissions);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_deniedPermissions);
			}
		}

		// This extra __IPermissionCallbacksInvoker nested class is used to "proxy" java calls to C#.
		[Register ("pub/devrel/easypermissions/EasyPermissions$PermissionCallbacks", DoNotGenerateAcw=true)]
		internal class IPermissionCallbacksInvoker : global::Java.Lang.Object, global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks, global::Android.Support.V4.App.ActivityCompat.IOnRequestPermissionsResultCallback {
			/// <summary>
			/// Peer table for the Java callback interface. java_class_ref, the interface's class
			/// handle, is what Validate checks objects against, while the instance field class_ref
			/// holds the concrete class of the wrapped object.
			/// </summary>
			internal static readonly JniPeerMembers _members = new JniPeerMembers ("pub/devrel/easypermissions/EasyPermissions$PermissionCallbacks", typeof (IPermissionCallbacksInvoker));
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the wrapped object's own class rather than the interface, since the invoker
			/// stands for whatever Java class implements it.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's concrete class. It is set in the
			/// constructor, released in Dispose, and used for every method id lookup below.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed peer for handle typed as the interface, with transfer saying who
			/// owns the passed reference.
			/// </summary>
			public static new global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks> (handle, transfer);
			}

			/// <summary>
			/// Called before the base constructor, so a handle whose object does not implement the
			/// Java interface is rejected with an InvalidCastException naming its real class before
			/// any peer is bound.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "pub.devrel.easypermissions.EasyPermissions.PermissionCallbacks"));
				return handle;
			}

			/// <summary>
			/// The global class reference is deleted and the field zeroed, so a second Dispose does
			/// not delete it again; the base then releases the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// The class obtained from the object is only a local reference, so it is promoted to a
			/// global one that outlives this call, and the local one is freed.
			/// </summary>
			public IPermissionCallbacksInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Delegate for the Java-to-managed path of onPermissionsDenied, built on first request
			/// and then reused.
			/// </summary>
			static Delegate cb_onPermissionsDenied_ILjava_util_List_;
#pragma warning disable 0169
			/// <summary>
			/// The interface method's Register attribute names this getter, which is how the
			/// runtime finds the delegate to bind to the Java method. CreateDelegate wraps the n_
			/// method with the runtime's handling for exceptions on calls coming from Java.
			/// </summary>
			static Delegate GetOnPermissionsDenied_ILjava_util_List_Handler ()
			{
				if (cb_onPermissionsDenied_ILjava_util_List_ == null)
					cb_onPermissionsDenied_ILjava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr>) n_OnPermissionsDenied_ILjava_util_List_);
				return cb_onPermissionsDenied_ILjava_util_List_;
			}

			/// <summary>
			/// Entry point Java calls with its JNI environment, its this and the arguments. It
			/// finds the managed object behind native__this and turns the Java List into an IList,
			/// without taking ownership of either reference since Java still holds them, then runs
			/// the managed implementation.
			/// </summary>
			static void n_OnPermissionsDenied_ILjava_util_List_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
			{
				global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks __this = global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::System.Collections.Generic.IList<string> p1 = global::Android.Runtime.JavaList<string>.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
				__this.OnPermissionsDenied (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method id cached per instance, with IntPtr.Zero meaning not yet looked up. The
			/// lookup uses class_ref, so it resolves on the wrapped object's class.
			/// </summary>
			IntPtr id_onPermissionsDenied_ILjava_util_List_;
			/// <summary>
			/// Managed-to-Java direction: p1 becomes a temporary Java List, the Java method runs on
			/// the wrapped object, and the temporary reference is deleted afterward.
			/// </summary>
			public unsafe void OnPermissionsDenied (int p0, global::System.Collections.Generic.IList<string> p1)
			{
				if (id_onPermissionsDenied_ILjava_util_List_ == IntPtr.Zero)
					id_onPermissionsDenied_ILjava_util_List_ = JNIEnv.GetMethodID (class_ref, "onPermissionsDenied", "(ILjava/util/List;)V");
				IntPtr native_p1 = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (p1);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				JNIEnv.CallVoidMethod  (Handle, id_onPermissionsDenied_ILjava_util_List_, __args);
				JNIEnv.DeleteLocalRef (native_p1);
			}

			/// <summary>
			/// Delegate for the Java-to-managed path of onPermissionsGranted, built once on first
			/// request.
			/// </summary>
			static Delegate cb_onPermissionsGranted_ILjava_util_List_;
#pragma warning disable 0169
			static Delegate GetOnPermissionsGranted_ILjava_util_List_Handler ()
			{
				if (cb_onPermissionsGranted_ILjava_util_List_ == null)
					cb_onPermissionsGranted_ILjava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr>) n_OnPermissionsGranted_ILjava_util_List_);
				return cb_onPermissionsGranted_ILjava_util_List_;
			}

			/// <summary>
			/// Mirrors the denied entry point: finds the managed peer, converts the Java List
			/// without taking ownership, and calls OnPermissionsGranted.
			/// </summary>
			static void n_OnPermissionsGranted_ILjava_util_List_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
			{
				global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks __this = global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::System.Collections.Generic.IList<string> p1 = global::Android.Runtime.JavaList<string>.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
				__this.OnPermissionsGranted (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache for the onPermissionsGranted method id; zero until the first
			/// call.
			/// </summary>
			IntPtr id_onPermissionsGranted_ILjava_util_List_;
			/// <summary>
			/// Same marshalling as OnPermissionsDenied, for the granted callback.
			/// </summary>
			public unsafe void OnPermissionsGranted (int p0, global::System.Collections.Generic.IList<string> p1)
			{
				if (id_onPermissionsGranted_ILjava_util_List_ == IntPtr.Zero)
					id_onPermissionsGranted_ILjava_util_List_ = JNIEnv.GetMethodID (class_ref, "onPermissionsGranted", "(ILjava/util/List;)V");
				IntPtr native_p1 = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (p1);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				JNIEnv.CallVoidMethod  (Handle, id_onPermissionsGranted_ILjava_util_List_, __args);
				JNIEnv.DeleteLocalRef (native_p1);
			}

			/// <summary>
			/// Delegate for the result callback this interface inherits from ActivityCompat, built
			/// once on first request.
			/// </summary>
			static Delegate cb_onRequestPermissionsResult_IarrayLjava_lang_String_arrayI;
#pragma warning disable 0169
			static Delegate GetOnRequestPermissionsResult_IarrayLjava_lang_String_arrayIHandler ()
			{
				if (cb_onRequestPermissionsResult_IarrayLjava_lang_String_arrayI == null)
					cb_onRequestPermissionsResult_IarrayLjava_lang_String_arrayI = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr, IntPtr>) n_OnRequestPermissionsResult_IarrayLjava_lang_String_arrayI);
				return cb_onRequestPermissionsResult_IarrayLjava_lang_String_arrayI;
			}

			/// <summary>
			/// Java passes the results as String[] and int[]. Both become managed arrays, with the
			/// grant results read as Permission enum values. The implementation is then called
			/// through the ActivityCompat callback interface.
			/// </summary>
			static void n_OnRequestPermissionsResult_IarrayLjava_lang_String_arrayI (IntPtr jnienv, IntPtr native__this, int requestCode, IntPtr native_permissions, IntPtr native_grantResults)
			{
				global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks __this = global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.EasyPermissions.IPermissionCallbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				string[] permissions = (string[]) JNIEnv.GetArray (native_permissions, JniHandleOwnership.DoNotTransfer, typeof (string));
				global::Android.Content.PM.Permission[] grantResults = (global::Android.Content.PM.Permission[]) JNIEnv.GetArray (native_grantResults, JniHandleOwnership.DoNotTransfer, typeof (global::Android.Content.PM.Permission));
				((global::Android.Support.V4.App.ActivityCompat.IOnRequestPermissionsResultCallback) __this).OnRequestPermissionsResult (requestCode, permissions, grantResults);
				// After the call the managed arrays are copied back into the Java arrays, so edits
				// made by the implementation reach the Java caller; a null array is skipped.
				if (permissions != null)
					JNIEnv.CopyArray (permissions, native_permissions);
				if (grantResults != null)
					JNIEnv.CopyArray (grantResults, native_grantResults);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache for the result method id, resolved on the wrapped object's class.
			/// </summary>
			IntPtr id_onRequestPermissionsResult_IarrayLjava_lang_String_arrayI;
			/// <summary>
			/// Reverse path: the managed arrays become a Java String[] and an int[], where
			/// Permission values travel as plain ints. After the Java method runs, the Java
			/// contents are copied back into permissions and grantResults and both local references
			/// are freed.
			/// </summary>
			public unsafe void OnRequestPermissionsResult (int requestCode, string[] permissions, [global::Android.Runtime.GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
			{
				if (id_onRequestPermissionsResult_IarrayLjava_lang_String_arrayI == IntPtr.Zero)
					id_onRequestPermissionsResult_IarrayLjava_lang_String_arrayI = JNIEnv.GetMethodID (class_ref, "onRequestPermissionsResult", "(I[Ljava/lang/String;[I)V");
				IntPtr native_permissions = JNIEnv.NewArray (permissions);
				IntPtr native_grantResults = JNIEnv.NewArray (grantResults);
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (requestCode);
				__args [1] = new JValue (native_permissions);
				__args [2] = new JValue (native_grantResults);
				JNIEnv.CallVoidMethod  (Handle, id_onRequestPermissionsResult_IarrayLjava_lang_String_arrayI, __args);
				if (permissions != null) {
					JNIEnv.CopyArray (native_permissions, permissions);
					JNIEnv.DeleteLocalRef (native_permissions);
				}
				if (grantResults != null) {
					JNIEnv.CopyArray (native_grantResults, grantResults);
					JNIEnv.DeleteLocalRef (native_grantResults);
				}
			}

		}

		// This extra __IRationaleCallbacksInvoker nested class is used to "proxy" java calls to C#.
		[Register ("pub/devrel/easypermissions/EasyPermissions$RationaleCallbacks", DoNotGenerateAcw=true)]
		internal class IRationaleCallbacksInvoker : global::Java.Lang.Object, global::Pub.Devrel.Easypermissions.EasyPermissions.IRationaleCallbacks {
			/// <summary>
			/// Peer table for the rationale callback interface; it plays the same role as the one
			/// in the permission callbacks invoker.
			/// </summary>
			internal static readonly JniPeerMembers _members = new JniPeerMembers ("pub/devrel/easypermissions/EasyPermissions$RationaleCallbacks", typeof (IRationaleCallbacksInvoker));
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the wrapped object's concrete class, not the interface class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's class, held from construction until
			/// Dispose.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed peer for handle typed as the rationale callback interface.
			/// </summary>
			public static new global::Pub.Devrel.Easypermissions.EasyPermissions.IRationaleCallbacks GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.EasyPermissions.IRationaleCallbacks> (handle, transfer);
			}

			/// <summary>
			/// Rejects, before the base constructor runs, any object that does not implement the
			/// Java rationale callback interface.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "pub.devrel.easypermissions.EasyPermissions.RationaleCallbacks"));
				return handle;
			}

			/// <summary>
			/// Deletes the global class reference once and zeroes it, so the base disposal can
			/// follow safely on repeat calls.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Promotes the object's class to a global reference and drops the local one, as in the
			/// other invoker.
			/// </summary>
			public IRationaleCallbacksInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Delegate for the Java-to-managed path of onRationaleAccepted, built once on first
			/// request.
			/// </summary>
			static Delegate cb_onRationaleAccepted_I;
#pragma warning disable 0169
			static Delegate GetOnRationaleAccepted_IHandler ()
			{
				if (cb_onRationaleAccepted_I == null)
					cb_onRationaleAccepted_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_OnRationaleAccepted_I);
				return cb_onRationaleAccepted_I;
			}

			/// <summary>
			/// Only the managed peer needs looking up here, since the single int argument arrives
			/// as is.
			/// </summary>
			static void n_OnRationaleAccepted_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Pub.Devrel.Easypermissions.EasyPermissions.IRationaleCallbacks __this = global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.EasyPermissions.IRationaleCallbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnRationaleAccepted (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache for the onRationaleAccepted method id; zero means not yet looked
			/// up.
			/// </summary>
			IntPtr id_onRationaleAccepted_I;
			/// <summary>
			/// No reference arguments are created, so nothing needs freeing after the Java call.
			/// </summary>
			public unsafe void OnRationaleAccepted (int p0)
			{
				if (id_onRationaleAccepted_I == IntPtr.Zero)
					id_onRationaleAccepted_I = JNIEnv.GetMethodID (class_ref, "onRationaleAccepted", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_onRationaleAccepted_I, __args);
			}

			/// <summary>
			/// Delegate for the Java-to-managed path of onRationaleDenied, built once on first
			/// request.
			/// </summary>
			static Delegate cb_onRationaleDenied_I;
#pragma warning disable 0169
			static Delegate GetOnRationaleDenied_IHandler ()
			{
				if (cb_onRationaleDenied_I == null)
					cb_onRationaleDenied_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_OnRationaleDenied_I);
				return cb_onRationaleDenied_I;
			}

			/// <summary>
			/// Finds the managed peer and passes the int straight through to OnRationaleDenied.
			/// </summary>
			static void n_OnRationaleDenied_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Pub.Devrel.Easypermissions.EasyPermissions.IRationaleCallbacks __this = global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.EasyPermissions.IRationaleCallbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnRationaleDenied (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache for the onRationaleDenied method id.
			/// </summary>
			IntPtr id_onRationaleDenied_I;
			/// <summary>
			/// Calls the Java method on the wrapped object with a single int, so no cleanup is
			/// needed.
			/// </summary>
			public unsafe void OnRationaleDenied (int p0)
			{
				if (id_onRationaleDenied_I == IntPtr.Zero)
					id_onRationaleDenied_I = JNIEnv.GetMethodID (class_ref, "onRationaleDenied", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_onRationaleDenied_I, __args);
			}

		}

		/// <summary>
		/// Managed view of the Java callback interface. The third Register argument names the
		/// invoker used to wrap Java objects that implement it. Extending the ActivityCompat result
		/// callback means implementers also receive the raw permission results.
		/// </summary>
		[Register ("pub/devrel/easypermissions/EasyPermissions$PermissionCallbacks", "", "Pub.Devrel.Easypermissions.EasyPermissions/IPermissionCallbacksInvoker")]
		public interface IPermissionCallbacks : global::Android.Support.V4.App.ActivityCompat.IOnRequestPermissionsResultCallback
		{
			/// <summary>
			/// The third argument names the handler getter, its class and its assembly, linking the
			/// Java onPermissionsDenied to n_OnPermissionsDenied.
			/// </summary>
			[Register ("onPermissionsDenied", "(ILjava/util/List;)V", "GetOnPermissionsDenied_ILjava_util_List_Handler:Pub.Devrel.Easypermissions.EasyPermissions/IPermissionCallbacksInvoker, EasyPermissions.Xamarin.Android")]
			void OnPermissionsDenied (int p0, global::System.Collections.Generic.IList<string> p1);

			/// <summary>
			/// Linked the same way to n_OnPermissionsGranted through its handler getter.
			/// </summary>
			[Register ("onPermissionsGranted", "(ILjava/util/List;)V", "GetOnPermissionsGranted_ILjava_util_List_Handler:Pub.Devrel.Easypermissions.EasyPermissions/IPermissionCallbacksInvoker, EasyPermissions.Xamarin.Android")]
			void OnPermissionsGranted (int p0, global::System.Collections.Generic.IList<string> p1);

		}

		/// <summary>
		/// Extends no Java interface, only IJavaObject and IDisposable, so implementers must expose
		/// a Java handle; Java objects implementing it are wrapped by IRationaleCallbacksInvoker.
		/// </summary>
		[Register ("pub/devrel/easypermissions/EasyPermissions$RationaleCallbacks", "", "Pub.Devrel.Easypermissions.EasyPermissions/IRationaleCallbacksInvoker")]
		public interface IRationaleCallbacks : IJavaObject, IDisposable
		{

			/// <summary>
			/// Linked to n_OnRationaleAccepted through the named handler getter.
			/// </summary>
			[Register ("onRationaleAccepted", "(I)V", "GetOnRationaleAccepted_IHandler:Pub.Devrel.Easypermissions.EasyPermissions/IRationaleCallbacksInvoker, EasyPermissions.Xamarin.Android")]
			void OnRationaleAccepted (int p0);

			/// <summary>
			/// Linked to n_OnRationaleDenied through the named handler getter.
			/// </summary>
			[Register ("onRationaleDenied", "(I)V", "GetOnRationaleDenied_IHandler:Pub.Devrel.Easypermissions.EasyPermissions/IRationaleCallbacksInvoker, EasyPermissions.Xamarin.Android")]
			void OnRationaleDenied (int p0);

		}

	}
}
