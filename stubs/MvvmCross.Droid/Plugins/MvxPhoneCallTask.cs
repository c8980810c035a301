// Replacement for MvvmCross written for this project: the phone call plugin's Android half, which
// hands the number to the phone's dialer.
using Android.Content;
using MvvmCross.Platforms.Android;

namespace MvvmCross.Plugin.PhoneCall.Platforms.Android
{
    public class MvxPhoneCallTask : MvxAndroidTask, IMvxPhoneCallTask
    {
        public void MakePhoneCall(string name, string number)
        {
            StartActivity(new Intent(Intent.ActionDial, global::Android.Net.Uri.Parse("tel:" + number)));
        }
    }
}
