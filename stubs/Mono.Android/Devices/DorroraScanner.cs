// Stand-in for the Dorrora scanner's system library written for this project: the Java side of
// android/barcode/BarCodeJni (bound by the project's 001 part) and the scanner's broadcasts. The host
// example scans with DorroraScanner.Scan; the barcode reaches the app as the device sends it, in the
// "com.barcode.sendBroadcast" broadcast with the "BARCODE" extra.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Barcode.Device
{
    public static class DorroraScanner
    {
        public const string BarcodeAction = "com.barcode.sendBroadcast";
        public const string SoftTriggerAction = "com.barcode.sendBroadcastScan";
        public const string BarcodeExtra = "BARCODE";

        static int _readTimeout = 15000;

        /// <summary>True between a soft trigger and a read, a stop or the read timeout.</summary>
        public static bool IsScanning { get; private set; }

        /// <summary>The read timeout the app set (setReadTimeout), in milliseconds.</summary>
        public static int ReadTimeout => _readTimeout;

        static DorroraScanner()
        {
            JavaClasses.Register("android/barcode/BarCodeJni", "setReadTimeout", "(Landroid/content/Context;I)V", (target, args) =>
            {
                _readTimeout = Convert.ToInt32(args[1]);
                return null;
            });
            JavaClasses.Register("android/barcode/BarCodeJni", "stopScan", "(I)I", (target, args) =>
            {
                IsScanning = false;
                return 0;
            });
            JavaClasses.Register("android/barcode/BarCodeJni", "<init>", "()V", (target, args) => null);
        }

        /// <summary>Makes the device's library answer calls (called by the stand-in's JNI layer on start).</summary>
        internal static void Install()
        {
        }

        /// <summary>The device reads a barcode (its hardware trigger or the app's soft trigger).</summary>
        public static void Scan(string barcode)
        {
            IsScanning = false;
            var intent = new Intent(BarcodeAction);
            intent.PutExtra(BarcodeExtra, barcode);
            Android.App.Application.Context.SendBroadcast(intent);
        }

        internal static void SoftTrigger() => IsScanning = true;
    }
}
