/*
 * Lets managed code create the Java class android/barcode/BarCodeJni through JNI and call its two
 * static methods, setReadTimeout and stopScan. Each call first resolves the Java class through
 * class_ref. On first use it looks up the JNI method ID and caches it in a static field. It then
 * packs the arguments into a stack-allocated JValue array and invokes the Java method.
 */
using System;
using Android.Runtime;

namespace Android.Barcode {
	/// <java-name>
	/// android/barcode/BarCodeJni
	/// </java-name>
	[global::Android.Runtime.Register ("android/barcode/BarCodeJni", DoNotGenerateAcw=true)]
	public class BarCodeJni : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// FindClass receives java_class_handle by ref, so the looked-up class handle is
				// stored there and later reads of class_ref reuse it.
				return JNIEnv.FindClass ("android/barcode/BarCodeJni", ref java_class_handle);
			}
		}

		protected BarCodeJni (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BarCodeJni); }
		}


		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='android.barcode']/class[@name='BarCodeJni']/constructor[@name='BarCodeJni' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BarCodeJni () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java handle is already attached, the constructor returns without creating a
			// second Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass must create an instance of its own Java type, so this branch
				// builds the object from the runtime type rather than from class_ref and the
				// cached constructor ID.
				if (GetType () != typeof (BarCodeJni)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V", new JValue[]{}),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V", new JValue[]{});
					return;
				}

				// The no-argument constructor ID is looked up once and then reused by every later
				// construction of the exact base type.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue[]{}),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue[]{});
			} finally {
			}
		}

		static IntPtr id_setReadTimeout_Landroid_content_Context_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='android.barcode']/class[@name='BarCodeJni']/method[@name='setReadTimeout' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("setReadTimeout", "(Landroid/content/Context;I)V", "")]
		public static unsafe void SetReadTimeout (global::Android.Content.Context p0, int p1)
		{
			if (id_setReadTimeout_Landroid_content_Context_I == IntPtr.Zero)
				id_setReadTimeout_Landroid_content_Context_I = JNIEnv.GetStaticMethodID (class_ref, "setReadTimeout", "(Landroid/content/Context;I)V");
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallStaticVoidMethod  (class_ref, id_setReadTimeout_Landroid_content_Context_I, __args);
			} finally {
				// Keeps the Context wrapper alive until the Java call has finished using the
				// handle taken from it.
				GC.KeepAlive (p0);
			}
		}

		static IntPtr id_stopScan_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='android.barcode']/class[@name='BarCodeJni']/method[@name='stopScan' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register ("stopScan", "(I)I", "")]
		public static unsafe int StopScan (int p0)
		{
			if (id_stopScan_I == IntPtr.Zero)
				id_stopScan_I = JNIEnv.GetStaticMethodID (class_ref, "stopScan", "(I)I");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// The Java int is returned unchanged.
				int __result = JNIEnv.CallStaticIntMethod  (class_ref, id_stopScan_I, __args);
				return __result;
			} finally {
			}
		}

	}
}
