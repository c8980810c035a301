/*
 * Exposes the Java PermissionRequest and its Builder to C# through JNI. The Builder constructor
 * creates the Java builder from an activity, a request code and permission names. Each setter
 * passes one string to the matching Java method and returns the builder for chaining. Build calls
 * the Java build() and wraps the returned object as a PermissionRequest through the internal
 * handle constructor.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Pub.Devrel.Easypermissions
{
	/// <summary>
	/// Binding of the library's pub.devrel.easypermissions.PermissionRequest, the request that
	/// EasyPermissions.RequestPermissions(PermissionRequest) takes.
	/// </summary>
	[global::Android.Runtime.Register ("pub/devrel/easypermissions/PermissionRequest", DoNotGenerateAcw=true)]
	public sealed class PermissionRequest : global::Java.Lang.Object
	{
		/// <summary>
		/// Wraps a Java object that already exists, as when Build returns one. transfer says
		/// whether this wrapper takes over the given reference.
		/// </summary>
		internal PermissionRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Binding of pub.devrel.easypermissions.PermissionRequest.Builder: the host, request code and
		/// permissions are fixed at construction, the dialog texts are set with the chained setters,
		/// and Build() makes the request.
		/// </summary>
		[global::Android.Runtime.Register ("pub/devrel/easypermissions/PermissionRequest$Builder", DoNotGenerateAcw=true)]
		public sealed class Builder : global::Java.Lang.Object
		{
			/// <summary>
			/// Looks up the Java class's members by its JNI name. Every call below goes through it,
			/// using ids of the form name.signature.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("pub/devrel/easypermissions/PermissionRequest$Builder", typeof (Builder));

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Together with JniPeerMembers, these tell the runtime which Java class and which
			/// managed type the members belong to.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			internal Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			[Register (".ctor", "(Landroid/app/Activity;I[Ljava/lang/String;)V", "")]
			public unsafe Builder (global::Android.App.Activity activity, int requestCode, params string[] perms) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				const string __id = "(Landroid/app/Activity;I[Ljava/lang/String;)V";

				// When a handle is already set, the Java object exists and no second one is made.
				if (Handle != IntPtr.Zero)
					return;

				// The permission array is a local reference of its own, freed once the Java
				// constructor has copied it.
				IntPtr native_perms = global::Android.Runtime.JNIEnv.NewArray (perms);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					// A null activity is passed as a null Java reference.
					__args [0] = new JniArgumentValue (activity == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
					__args [1] = new JniArgumentValue (requestCode);
					__args [2] = new JniArgumentValue (native_perms);
					// The steps run in this order: StartCreateInstance obtains the Java object,
					// SetHandle binds it to this wrapper and takes over its local reference, and
					// FinishCreateInstance completes the construction.
					var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					if (perms != null) {
						// CopyArray writes the Java array's elements back into perms before the
						// local reference is freed.
						global::Android.Runtime.JNIEnv.CopyArray (native_perms, perms);
						global::Android.Runtime.JNIEnv.DeleteLocalRef (native_perms);
					}
					// KeepAlive stops the collector from reclaiming activity and perms until the
					// native call has finished with them.
					global::System.GC.KeepAlive (activity);
					global::System.GC.KeepAlive (perms);
				}
			}

			[Register ("build", "()Lpub/devrel/easypermissions/PermissionRequest;", "")]
			public unsafe global::Pub.Devrel.Easypermissions.PermissionRequest Build ()
			{
				const string __id = "build.()Lpub/devrel/easypermissions/PermissionRequest;";

				// A null argument pointer, because build() takes no arguments.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef hands the returned local reference over to the wrapper.
				return global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.PermissionRequest> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			[Register ("setNegativeButtonText", "(Ljava/lang/String;)Lpub/devrel/easypermissions/PermissionRequest$Builder;", "")]
			public unsafe global::Pub.Devrel.Easypermissions.PermissionRequest.Builder SetNegativeButtonText (string negativeButtonText)
			{
				return CallStringSetter ("setNegativeButtonText.(Ljava/lang/String;)Lpub/devrel/easypermissions/PermissionRequest$Builder;", negativeButtonText);
			}

			[Register ("setPositiveButtonText", "(Ljava/lang/String;)Lpub/devrel/easypermissions/PermissionRequest$Builder;", "")]
			public unsafe global::Pub.Devrel.Easypermissions.PermissionRequest.Builder SetPositiveButtonText (string positiveButtonText)
			{
				return CallStringSetter ("setPositiveButtonText.(Ljava/lang/String;)Lpub/devrel/easypermissions/PermissionRequest$Builder;", positiveButtonText);
			}

			[Register ("setRationale", "(Ljava/lang/String;)Lpub/devrel/easypermissions/PermissionRequest$Builder;", "")]
			public unsafe global::Pub.Devrel.Easypermissions.PermissionRequest.Builder SetRationale (string rationale)
			{
				return CallStringSetter ("setRationale.(Ljava/lang/String;)Lpub/devrel/easypermissions/PermissionRequest$Builder;", rationale);
			}

			/// <summary>
			/// The setters return the same Java builder, so the wrapper handed back is this one.
			/// </summary>
			unsafe global::Pub.Devrel.Easypermissions.PermissionRequest.Builder CallStringSetter (string __id, string value)
			{
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				// The finally block frees the Java string even when the call throws.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Pub.Devrel.Easypermissions.PermissionRequest.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
	}
}
