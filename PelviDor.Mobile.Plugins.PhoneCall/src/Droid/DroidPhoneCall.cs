using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Telephony;

namespace PelviDor.Mobile.Plugins.PhoneCall.Droid
{
    /// <summary>
    /// The Android phone: the call is placed with the dialer's call intent, and the telephony
    /// service's call state tells when it begins (off hook) and ends (idle again).
    /// </summary>
    public class DroidPhoneCall : IPhoneCall
    {
        protected Context Context => Application.Context;

        public Task<double> MakePhoneCallAsync(string phoneNumber)
        {
            var telephony = (TelephonyManager)Context.GetSystemService(Context.TelephonyService);
            var listener = new CallEndListener(telephony);
            telephony.Listen(listener, PhoneStateListenerFlags.CallState);

            var callIntent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + phoneNumber));
            // Started from the application context, the call needs a task of its own.
            callIntent.AddFlags(ActivityFlags.NewTask);
            Context.StartActivity(callIntent);

            return listener.Duration;
        }

        /// <summary>
        /// Waits for the call to go off hook and back to idle, and answers the seconds between.
        /// </summary>
        private sealed class CallEndListener : PhoneStateListener
        {
            private readonly TelephonyManager _telephony;

            private readonly TaskCompletionSource<double> _duration = new TaskCompletionSource<double>();

            private DateTime? _offhookAt;

            public CallEndListener(TelephonyManager telephony)
            {
                _telephony = telephony;
            }

            public Task<double> Duration => _duration.Task;

            public override void OnCallStateChanged(CallState state, string phoneNumber)
            {
                if (state == CallState.Offhook && _offhookAt == null)
                {
                    _offhookAt = DateTime.UtcNow;
                }
                else if (state == CallState.Idle && _offhookAt != null)
                {
                    _telephony.Listen(this, PhoneStateListenerFlags.None);
                    _duration.TrySetResult((DateTime.UtcNow - _offhookAt.Value).TotalSeconds);
                }
            }
        }
    }
}
