using MvvmCross;
using MvvmCross.Plugin;

namespace PelviDor.Mobile.Plugins.PhoneCall.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // One shared phone, built on first resolve, once the application context exists.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPhoneCall, DroidPhoneCall>();
        }
    }
}
