// Stand-in for Xamarin.Essentials written for this project: no vibrator here, so a pulse is
// written to the trace output.
using System;
using System.Diagnostics;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration)
        {
            Trace.WriteLine($"Vibration: {duration.TotalMilliseconds} ms");
        }
    }
}
