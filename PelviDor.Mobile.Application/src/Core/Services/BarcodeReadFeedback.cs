/*
 * Plays a sound for a barcode read result and, when vibration is configured, follows it with a
 * vibration pattern chosen by the sound type. The vibration setting is read from the general
 * configuration on each call, and the sound always plays first.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;

namespace PelviDor.Mobile.Application.Core.Services
{
    public class BarcodeReadFeedback : IBarcodeReadFeedback
    {
        /// <summary>
        /// Resolved from the IoC container on every access, unlike GeneralConfiguration, which is
        /// resolved once and then kept.
        /// </summary>
        protected IDevice Device => Mvx.IoCProvider.Resolve<IDevice>();

        private IGeneralConfiguration _generalConfiguration;
        protected IGeneralConfiguration GeneralConfiguration => _generalConfiguration ?? (_generalConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>());
        public void Dispose()
        {

        }

        public async Task FeedbackAsync(SoundTypeEnum soundType)
        {
            // Vibration is on only when the stored vibration type string equals the string value
            // of VibrationTypeEnum.Vibration.
            var isvibrationActivated = await GeneralConfiguration.GetVibrationTypeAsync()
                                 == VibrationTypeEnum.Vibration.GetStringVal();
            var vibrationsNumber = 0;
            var vibrationsTime = 0;
            var vibrationDelay = 0;
            // Any other sound type leaves the count at zero, so it plays the sound without
            // vibrating.
            switch (soundType)
            {
                case SoundTypeEnum.Ok: vibrationsNumber = 1;
                    vibrationDelay = 0;
                    vibrationsTime = 1000;
                    break;

                case SoundTypeEnum.Repetition: vibrationsNumber = 2;
                    vibrationDelay = 330;
                    vibrationsTime = 200;
                    break;
                case SoundTypeEnum.Error: vibrationsNumber = 4;
                    vibrationDelay = 200;
                    vibrationsTime = 100;
                    break;
            }
            Device.PlaySound(soundType);
            if (isvibrationActivated)
            {
                // The delay is awaited after every pulse, including the last. For example, Error
                // gives four 100 ms pulses and 4 × 200 ms of awaited delay.
                for (int i = 1; i <= vibrationsNumber; i++)
                {
                    Xamarin.Essentials.Vibration.Vibrate(TimeSpan.FromMilliseconds(vibrationsTime));
                    await Task.Delay(vibrationDelay);
                }
            }
        }
    }
}
