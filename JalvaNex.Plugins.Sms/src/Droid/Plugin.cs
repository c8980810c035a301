/*
 * On load, registers one shared Android SmsManager instance as the ISmsManager singleton in the
 * MvvmCross container.
 */
namespace JalvaNex.Plugins.Sms.Droid
{
    using MvvmCross.Plugin;

    using Core;

    using MvvmCross;

    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<ISmsManager>(new SmsManager());
        }
    }
}
