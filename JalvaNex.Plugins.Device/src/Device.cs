using JalvaNex.Plugins.Device.Core;
using MvvmCross;

namespace JalvaNex.Plugins.Device
{
    /// <summary>
    /// Static access to the registered <see cref="IDevice"/> for code that holds no reference to
    /// it.
    /// </summary>
    public static class Device
    {
        public static void PlaySound(SoundTypeEnum soundType) => Mvx.IoCProvider.Resolve<IDevice>().PlaySound(soundType);
    }
}
