using System;
using Android.Runtime;

namespace Pub.Devrel.Easypermissions
{
	/// <summary>
	/// Binding of the library's pub.devrel.easypermissions.PermissionRequest, the request that
	/// EasyPermissions.RequestPermissions(PermissionRequest) takes.
	/// </summary>
	[global::Android.Runtime.Register ("pub/devrel/easypermissions/PermissionRequest", DoNotGenerateAcw=true)]
	public sealed class PermissionRequest : global::Java.Lang.Object
	{
		internal PermissionRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
